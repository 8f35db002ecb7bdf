/*
 * Holds the string keys used to look up services by name during discovery. Each key is a lowercase
 * dotted name under one shared prefix, and callers read the static fields instead of repeating the
 * literals.
 */
namespace Renmeza.ServiceInterface
{
    /// <summary>
    /// Lookup keys for service discovery. Fields are mutable statics, and GarvelinUKWeather and
    /// garvelin_weather share the same value.
    /// </summary>
    public class TalnotixDiscoveryKey
    {
        /// <summary>
        /// Instances hold nothing, since every key is static and can be read without one.
        /// </summary>
        public TalnotixDiscoveryKey()
        {
        }

        public static string GarvelinAssetManager = "garvelin.assetmanager";

        public static string GarvelinVideoManager = "garvelin.videomanager";

        public static string GarvelinNotificationManager = "garvelin.notificationmanager";

        public static string GarvelinTaskManager = "garvelin.taskmanager";

        /// <summary>
        /// This is distinct from garvelin_locationmanager further down: the two values differ in
        /// their last segment, so the keys are not interchangeable.
        /// </summary>
        public static string garvelin_locationmanagement = "garvelin.locationmanagement";

        public static string garvelin_datapersistence = "garvelin.datapersistence";

        public static string GarvelinUKWeather = "garvelin.weather";

        public static string garvelin_iconmanager = "garvelin.iconmanager";

        public static string garvelin_overlay = "garvelin.overlay";

        public static string garvelin_identityserver = "garvelin.identityserver";

        public static string garvelin_mosaicwrapper = "garvelin.mosaicwrapper";

        public static string garvelin_dutchweather = "garvelin.dutchweather";

        public static string garvelin_ortusdatafetcher = "garvelin.ortusdatafetcher";

        public static string garvelin_device = "garvelin.device";

        public static string garvelin_user = "garvelin.user";

        public static string garvelin_auth = "garvelin.auth";

        /// <summary>
        /// garvelin_task and GarvelinTaskManager hold different values, unlike the two weather
        /// fields.
        /// </summary>
        public static string garvelin_task = "garvelin.task";

        public static string garvelin_locationstate = "garvelin.locationstate";

        public static string garvelin_ukrainradar = "garvelin.ukrainradar";

        public static string garvelin_eyesend = "garvelin.eyesend";

        public static string garvelin_alerting = "garvelin.alerting";

        public static string garvelin_weather = "garvelin.weather";

        public static string garvelin_alertdatareceiver = "garvelin.alertdatareceiver";

        public static string GarvelinRainRadar = "garvelin.rainradar";

        public static string garvelin_assetdatareceiver = "garvelin.assetdatareceiver";

        public static string garvelin_locationmanager = "garvelin.locationmanager";
    }
}
