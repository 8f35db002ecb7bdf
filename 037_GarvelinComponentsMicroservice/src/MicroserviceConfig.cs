/*
 * Holds one microservice's name, its address list and a case-insensitive map from endpoint names
 * to paths, plus string keys for known services. The discovery service caches these objects by
 * lowercased name, so the all-lowercase keys below match lookups directly.
 */
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Components.Microservice
{
    public class MicroserviceConfig
    {
        /// <summary>
        /// Service-name keys passed as microserviceName to ResolveEndpointUrl; each must match a
        /// name returned by the discovery service, ignoring case.
        /// </summary>
        public static string GarvelinAssetManager = "garvelin.assetmanager";
        public static string GarvelinVideoManager = "garvelin.videomanager";
        public static string GarvelinNotificationManager = "garvelin.notificationmanager";
        public static string GarvelinTaskManager = "garvelin.taskmanager";
        public static string GarvelinLocationManagement = "garvelin.locationmanagement";
        public static string GarvelinDataPersistence = "garvelin.datapersistence";
        public static string GarvelinUKWeather = "garvelin.weather";
        public static string GarvelinIconManager = "garvelin.iconmanager";
        public static string GarvelinOverlay = "garvelin.overlay";
        public static string GarvelinIdentityServer = "garvelin.identityserver";
        public static string GarvelinMosaicWrapper = "garvelin.mosaicwrapper";
        public static string GarvelinDutchWeather = "garvelin.dutchweather";
        public static string GarvelinOrtusDataFetcher = "garvelin.ortusdatafetcher";

        public static string GarvelinDevice = "garvelin.device";
        public static string GarvelinUser = "garvelin.user";
        public static string GarvelinAuth = "garvelin.auth";
        public static string GarvelinTask = "garvelin.task";
        public static string GarvelinLocationState = "garvelin.locationstate";
        public static string GarvelinUkRainRadar = "garvelin.ukrainradar";
        public static string GarvelinEyesend = "garvelin.eyesend";
        public static string GarvelinAlerting = "garvelin.alerting";
        /// <summary>
        /// Same value as GarvelinUKWeather, so both resolve to the same cache entry.
        /// </summary>
        public static string GarvelinWeather = "garvelin.weather";
        public static string GarvelinAlertDataReceiver = "garvelin.alertdatareceiver";
        public static string GarvelinRainRadar = "garvelin.rainradar";
        public static string GarvelinAssetDataReceiver = "garvelin.assetdatareceiver";
        public static string GarvelinLocationManager = "garvelin.locationmanager";
        public static string GarvelinAppLocationService = "garvelin.applocation";
        public static string GarvelinProductAnalytics = "garvelin.productanalytics";
        public static string GarvelinAudit = "garvelin.auditserver";
        public static string GarvelinFlightplanService = "garvelin.flightplanservice";

        /// <summary>
        /// Same value as GarvelinAppLocationService, so both resolve to the same cache entry.
        /// </summary>
        public static string GarvelinAppLocationManager = "garvelin.applocation";
        /// <summary>
        /// These keys use a different prefix from the rest and are resolved the same way.
        /// </summary>
        public static string GarvelinKmlWebfeed = "abxkmz.kml_webfeed";
        public static string GarvelinKmzDrones = "abxkmz.drones";
        public static string GarvelinKmzGis = "abxkmz.gis";

        /// <summary>
        /// Keys are lowercased endpoint names; values are the paths appended to Url.
        /// </summary>
        private readonly IDictionary<string, string> _endpoints;

        /// <summary>
        /// A null name becomes empty and null urls an empty list; the list is copied, so later
        /// changes to the caller's list do not affect this object.
        /// </summary>
        public MicroserviceConfig(string name, List<string> urls)
        {
            Name = name ?? string.Empty;
            Urls = urls?.ToList() ?? new List<string>();
            // The first address is the one endpoint paths are appended to; it is null when there
            // are no addresses.
            Url = Urls.FirstOrDefault();
            _endpoints = new Dictionary<string, string>();
        }

        public System.Collections.Generic.List<string> Urls { get; }

        public string Name { get; }
        
        public string Url { get; }
        
        /// <summary>
        /// Returns a snapshot list, so callers cannot change the map through it.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> Endpoints => _endpoints.ToList();

        /// <summary>
        /// Returns false and keeps the existing path when a name matching without regard to case is
        /// already present, so the first path wins; a null name throws.
        /// </summary>
        public bool AddEnpointPath(string endpointName, string endpointPath)
        {
            if (!_endpoints.ContainsKey(endpointName.ToLowerInvariant()))
            {
                _endpoints.Add(endpointName.ToLowerInvariant(), endpointPath);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns null for an unknown name; a null name throws.
        /// </summary>
        public string GetEndpointPath(string endpointName)
        {
            if (_endpoints.TryGetValue(endpointName.ToLowerInvariant(), out string endpointPath))
            {
                return endpointPath;
            }
            return null;
        }
    }
}
