/*
 * Holds the application's folder names and paths and the string keys of individual settings. The
 * host paths are built from DatabaseConnector.ApplicationDirectory when the class is first used,
 * so that directory must be available by then, and a failure during initialization surfaces as a
 * TypeInitializationException. The device paths are rooted at the device's root folder instead.
 * ChartsPath is the only value chosen at run time; it is looked up on first read and then cached.
 */
using System.IO;
using PRITEDEX.Freedom.Connection;

namespace PRITEDEX.Freedom.DataAccess
{
	public class Settings
	{
		public const string ApplicationDataDirName = "Garvelin Fast Plan";
		public const string DeviceDeployApplicationName = "PRITEDEX.Freedom.PocketPC.UI.exe";

		public static readonly string ImagesPath = Path.Combine(DatabaseConnector.ApplicationDirectory, "Images");
		/// <summary>
		/// Stays null until ChartsPath is first read; after that it does not change for the life of
		/// the process, so a Charts folder created later is not picked up.
		/// </summary>
		static string _chartsPath = null;
		
		public static string ChartsPath
		{
			get
			{
				// Example: if the application directory has a Charts subfolder, ChartsPath is that
				// subfolder; otherwise it is the application directory itself.
				if (_chartsPath == null)
				{
					// Check to see if charts are on an SD card
					string sdCardPath = Path.Combine(DatabaseConnector.ApplicationDirectory, "Charts");
					if (Directory.Exists(sdCardPath))
					{
						_chartsPath = sdCardPath;
					}
					else
					{
						// otherwise, just use the default location
						_chartsPath = DatabaseConnector.ApplicationDirectory;
					}
				}
				
				return _chartsPath;
			}
		}

		/// <summary>
		/// Subfolders of the application directory, fixed once when the class is initialized.
		/// </summary>
		public static readonly string DataPath = Path.Combine(DatabaseConnector.ApplicationDirectory, "Data");
		public static readonly string UserDataPath = Path.Combine(DatabaseConnector.ApplicationDirectory, "User");
		public static readonly string DeviceDeployFilesPath = Path.Combine(DatabaseConnector.ApplicationDirectory, "Device");
        public static readonly string DownloadsPath = Path.Combine(DatabaseConnector.ApplicationDirectory, "Downloads");
		/// <summary>
		/// A single backslash, the root of the device's file system; Path.Combine with "Data" gives
		/// "\Data".
		/// </summary>
		public static readonly string DeviceApplicationPath = "\\";
		public static readonly string DeviceDataPath = Path.Combine(DeviceApplicationPath, "Data");

	}

	/// <summary>
	/// Key names for individual settings. Each value is the same as its constant's name, so
	/// changing a value changes the key every caller uses, while renaming only the constant does
	/// not. Being sealed with a private constructor, the class can neither be created nor derived
	/// from.
	/// </summary>
	public sealed class SettingsCodes
	{
		// These are settings which would be managed in the ApplicationSettings class.
		public const string SET_COORD_FORMAT		= "SET_COORD_FORMAT";
		public const string SET_SNAP_TO				= "SET_SNAP_TO";
		public const string SET_TRACKING			= "SET_TRACKING";
		public const string SET_BEARING				= "SET_BEARING";
		public const string SET_ROUTEDISPLAY		= "SET_ROUTEDISPLAY";
		public const string SET_AIRFIELDS			= "SET_AIRFIELDS";
		public const string SET_GROUNDSPEED			= "SET_GROUNDSPEED";
		public const string SET_DESTINATION			= "SET_DESTINATION";
		public const string SET_ALTITUDE			= "SET_ALTITUDE";
		public const string SET_RELATIVEPOSITION	= "SET_RELATIVEPOSITION";
		public const string SET_STATUS_BAR			= "SET_STATUS_BAR";
		public const string SET_CENTRELINES			= "SET_CENTRELINES";
		public const string SET_APPROACHCHARTS		= "SET_APPROACHCHARTS";
// ReSharper disable InconsistentNaming
		public const string SET_GSM_CONNECTION		= "SET_GSM_CONNECTION";
// ReSharper restore InconsistentNaming
		public const string SET_FLIGHT_LOG_INTERVAL	= "SET_FLIGHT_LOG_INTERVAL";
		public const string SET_AIRCRAFT_ID			= "SET_AIRCRAFT_ID";
		public const string SET_DISTANCE_RING_RADIUS = "SET_DISTANCE_RING_RADIUS";
		public const string SET_MINUTES_FOR_LINE	= "SET_MINUTES_FOR_LINE";
		public const string SET_HOME_WAYPOINT		= "SET_HOME_WAYPOINT";
		public const string SET_HOME_TYPE			= "SET_HOME_TYPE";
		
		public const string SET_UPDATE_AVAILABLE = "SET_UPDATE_AVAILABLE";
		
		public const string SET_DISTANCE_UNITS = "SET_DISTANCE_UNITS";
		public const string SET_FUEL_CONSUMPTION_UNITS = "SET_FUEL_CONSUMPTION_UNITS";
		public const string SET_AIRSPEED_UNITS = "SET_AIRSPEED_UNITS";
		public const string SET_RATE_OF_DESCENT_UNITS = "SET_RATE_OF_DESCENT_UNITS";
		public const string SET_LEVER_ARM_LENGTH_UNITS = "SET_LEVER_ARM_LENGTH_UNITS";
		public const string SET_LEVER_ARM_WEIGHT_UNITS = "SET_LEVER_ARM_WEIGHT_UNITS";
		
		public const string SET_FUEL_TYPE_UNITS = "SET_FUEL_TYPE_UNITS";
		
		public const string SET_ALTITUDE_UNITS = "SET_ALTITUDE_UNITS";

		public const string SET_HEIGHT_ABOVE_TERRAIN_TRIGGER = "SET_HEIGHT_ABOVE_TERRAIN_TRIGGER";
		public const string SET_TERRAIN_AHEAD_TRIGGER = "SET_TERRAIN_AHEAD_TRIGGER";
		public const string SET_USER_WAYPOINTS = "SET_USER_WAYPOINTS";
		public const string SET_ORIENTATION = "SET_ORIENTATION";
		public const string SET_SCREEN_ORIENTATION = "SET_SCREEN_ORIENTATION";
		
// ReSharper disable InconsistentNaming
		public const string SET_LANGUAGE = "SET_LANGUAGE";
// ReSharper restore InconsistentNaming
		public const string SET_AIRCRAFT_SYMBOL = "SET_AIRCRAFT_SYMBOL";
		public const string SET_BRIGHTNESS = "SET_BRIGHTNESS";
	
		public const string SET_AUTO_DOWNLOAD_WEATHER = "SET_AUTO_DOWNLOAD_WEATHER";
		public const string SET_AUTO_HEIGHT_FEET = "SET_AUTO_HEIGHT_FEET";
		public const string SET_TERRAIN_HEIGHT_FEET = "SET_TERRAIN_HEIGHT_FEET";

		public const string SET_DEFAULT_MAP_SERIES = "SET_DEFAULT_MAP_SERIES";
		public const string SET_AIRSPACE_MILE_ON = "SET_AIRSPACE_MILE_ON";
		public const string SET_OBSTICLE_WARNING = "SET_OBSTICLE_WARNING";
		public const string SET_SIGHTS_ON_MAP = "SET_SIGHTS_ON_MAP";
        public const string SET_AIRFIED_FREQUENCY = "SET_AIRFIED_FREQUENCY";

		public const string SET_GEOID_CORRECTION = "SET_GEOID_CORRECTION";
		public const string SET_LAST_AIRFIELD_ID = "SET_LAST_AIRFIELD_ID";

		public const string SET_CURRENT_POSITION = "SET_CURRENT_POSITION";
		public const string SET_LOADED_ROUTE = "SET_LOADED_ROUTE";

		/// <summary>
		/// Private, so the class only serves as a holder of constants.
		/// </summary>
		private SettingsCodes() {}
	}
}
