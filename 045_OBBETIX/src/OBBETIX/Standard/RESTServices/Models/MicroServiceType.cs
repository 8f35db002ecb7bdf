/*
 * Holds the dotted names of backend services as public static strings. The fields are not
 * readonly, so any code can reassign them. The names are not all distinct: two weather fields
 * share one value.
 */
namespace OBBETIX.Standard.RESTServices.Models
{
    public static class MicroServiceType
    {
        /// <summary>
        /// Naming style varies, with some fields in PascalCase and others in lower case with
        /// underscores; a field's name does not always match the end of its string.
        /// </summary>
        public static string GarvelinTaskManager = "garvelin.taskmanager";
        public static string garvelin_locationmanagement = "garvelin.locationmanagement";
        public static string garvelin_datapersistence = "garvelin.datapersistence";
        /// <summary>
        /// Holds the same string as the weather field further down, so a comparison cannot tell the
        /// two apart.
        /// </summary>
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
        public static string garvelin_task = "garvelin.task";
        public static string garvelin_locationstate = "garvelin.locationstate";
        public static string garvelin_assetmanager = "garvelin.assetmanager";

        public static string garvelin_ukrainradar = "garvelin.ukrainradar";
        public static string garvelin_eyesend = "garvelin.eyesend";
        public static string garvelin_alerting = "garvelin.alerting";
        public static string garvelin_weather = "garvelin.weather";
        public static string garvelin_alertdatareceiver = "garvelin.alertdatareceiver";
        public static string GarvelinRainRadar = "garvelin.rainradar";
        public static string garvelin_assetdatareceiver = "garvelin.assetdatareceiver";
        public static string garvelin_servicediscovery = "garvelin.servicediscovery";
        /// <summary>
        /// Distinct from the locationmanagement string near the top; the two differ only in their
        /// endings.
        /// </summary>
        public static string garvelin_locationmanager = "garvelin.locationmanager";
        public static string garvelin_videomanager = "garvelin.videomanager";
        public static string garvelin_notificationmanager = "garvelin.notificationmanager";
        public static string garvelin_flightplanservice = "garvelin.flightplanservice";
    }
}
