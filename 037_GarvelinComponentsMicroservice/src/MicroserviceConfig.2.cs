/*
 * Holds one microservice's name, base URL and a case-insensitive table of endpoint paths, plus the
 * shared string keys that identify known microservices. Instances are built by the translator from
 * discovery DTOs and then queried by endpoint name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.Components.Microservice
{
	public class MicroserviceConfig
	{
		/// <summary>
		/// The endpoint table starts empty and is filled only through AddEnpointPath.
		/// </summary>
		public MicroserviceConfig(string name, string url)
		{
			Name = name;
			Url = url;
			_endpoints = new Dictionary<string, string>();
		}

		#region Microservice constants

		// Keys
		public static string GarvelinAssetManager = "garvelin.assetmanager";
		/// <summary>
		/// Each key is plain lowercase dotted text. Two constants holding the same text refer to
		/// the same service.
		/// </summary>
		public static string GarvelinVideoManager = "garvelin.videomanager";
		public static string GarvelinNotificationManager = "garvelin.notificationmanager";
		public static string GarvelinTaskManager = "garvelin.taskmanager";
		public static string GarvelinLocationManagement = "garvelin.locationmanagement";
		public static string GarvelinDataPersistence = "garvelin.datapersistence";
		/// <summary>
		/// Shares the value "garvelin.weather" with GarvelinWeather, so both keys resolve to the
		/// same service.
		/// </summary>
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
		public static string GarvelinWeather = "garvelin.weather";
		public static string GarvelinAlertDataReceiver = "garvelin.alertdatareceiver";
		public static string GarvelinRainRadar = "garvelin.rainradar";
		public static string GarvelinAssetDataReceiver = "garvelin.assetdatareceiver";
		public static string GarvelinLocationManager = "garvelin.locationmanager";

		#endregion

		/// <summary>
		/// Keys are stored lowercased, so "MapTiles" and "maptiles" count as one entry.
		/// </summary>
		private readonly IDictionary<string, string> _endpoints;

		// name of the microservice e.g. 'garvelin.rainradar'
		public string Name { get; }

		// url of the microservice e.g. 'http://192.168.1.181:8910/'
		public string Url { get; }

		// name/value endpoints e.g. 'managedMapTilesResource' contains append path 'api/maptiles'
		public IEnumerable<KeyValuePair<string, string>> Endpoints => _endpoints.ToList();

		/// <summary>
		/// Lowercases the name before checking and storing, and keeps the first path on a clash.
		/// Adding "Foo"→"a" returns true, then adding "foo"→"b" returns false and "a" stays. A null
		/// name throws.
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
		/// Lookup is case-insensitive in the same way. An unknown name gives null rather than an
		/// exception, so callers must check for null.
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
