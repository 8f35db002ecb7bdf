using System;
using System.IO;
using System.Xml.Serialization;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Settings
{
	/// <summary>
	/// Where the program keeps its files and which servers it reads data from. Shared data sits
	/// under this machine's program-data folder, per-user data under the user's local data folder
	/// and files shipped with the program beside it. A SystemSettings.xml in the machine settings
	/// directory overrides any value (for example the server addresses, which default to this
	/// machine). A directory, or the folder of a file, is created the first time it is asked for.
	/// </summary>
	public class SystemSettings : SettingsBase
	{
		private const string COMPANY_FOLDER = "Garvelin";
		private const string PRODUCT_FOLDER = "Mission Control";

		[NotNull]
		public static readonly SystemSettings Current;

		static SystemSettings()
		{
			var defaults = new SystemSettings();
			Current = Load<SystemSettings>(Path.Combine(defaults._machineSettingsDirectory, GetFileName(typeof(SystemSettings)))) ?? defaults;
		}

		private string _programDataDirectory;
		private string _localUserDataDirectory;
		private string _roamingUserDataDirectory;
		private string _userDataDirectory;
		private string _userDirectory;
		private string _userSurveyDataDirectory;
		private string _settingsDirectory;
		private string _machineSettingsDirectory;
		private string _dataDirectory;
		private string _vectorDataDirectory;
		private string _internalVectorDataDirectory;
		private string _chartsDirectory;
		private string _imageDirectory;
		private string _vocabDirectory;
		private string _flightLogsDirectory;
		private string _streamedTilesDirectory;
		private string _terrainDirectory;
		private string _postcodesDirectory;
		private string _aircraftDirectoryPath;
		private string _airfieldWeatherDirectory;
		private string _checklistDirectory;
		private string _defaultChecklistDirectory;
		private string _downloadsPath;
		private string _flightLogsSummaryFile;
		private string _mapViewFilePath;
		private string _deviceLicencePath;
		private string _userLicencePath;

		/// <summary>
		/// The default layout of this machine.
		/// </summary>
		public SystemSettings() : base(true)
		{
			ApplicationDirectory = AppDomain.CurrentDomain.BaseDirectory;
			_programDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), COMPANY_FOLDER, PRODUCT_FOLDER);
			_localUserDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), COMPANY_FOLDER, PRODUCT_FOLDER);
			_roamingUserDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), COMPANY_FOLDER, PRODUCT_FOLDER);

			// Shipped with the program
			_imageDirectory = Path.Combine(ApplicationDirectory, "Images");
			_vocabDirectory = Path.Combine(ApplicationDirectory, "Vocab");
			_internalVectorDataDirectory = Path.Combine(ApplicationDirectory, "Data");
			_defaultChecklistDirectory = Path.Combine(ApplicationDirectory, "Checklists");

			// Shared by every user of this machine
			_machineSettingsDirectory = Path.Combine(_programDataDirectory, "Settings");
			_dataDirectory = Path.Combine(_programDataDirectory, "Data");
			_vectorDataDirectory = _dataDirectory;
			_chartsDirectory = Path.Combine(_programDataDirectory, "Charts");
			_terrainDirectory = Path.Combine(_dataDirectory, "Terrain");
			_postcodesDirectory = Path.Combine(_dataDirectory, "Postcodes");
			_airfieldWeatherDirectory = Path.Combine(_dataDirectory, "AirfieldWeather");
			_downloadsPath = Path.Combine(_programDataDirectory, "Downloads");
			_deviceLicencePath = Path.Combine(_programDataDirectory, "Device.lic");

			// This user's; SettingsManager moves the user data into a folder per signed-in user
			_settingsDirectory = Path.Combine(_localUserDataDirectory, "Settings");
			_userDataDirectory = _localUserDataDirectory;
			_userDirectory = _localUserDataDirectory;
			_userSurveyDataDirectory = Path.Combine(_userDataDirectory, "Survey");
			_flightLogsDirectory = Path.Combine(_userDataDirectory, "FlightLogs");
			_flightLogsSummaryFile = Path.Combine(_flightLogsDirectory, "Summary.abfls");
			_streamedTilesDirectory = Path.Combine(_localUserDataDirectory, "StreamedTiles");
			_aircraftDirectoryPath = Path.Combine(_localUserDataDirectory, "Aircraft");
			_checklistDirectory = Path.Combine(_localUserDataDirectory, "Checklists");
			_mapViewFilePath = Path.Combine(_localUserDataDirectory, "MapView.txt");
			_userLicencePath = Path.Combine(_localUserDataDirectory, "User.lic");

			// Servers: this machine (the web service stand-in's port) unless the settings file names another
			WindDataUrl = "http://127.0.0.1/WindData/";
			HttpNewsUrl = "http://127.0.0.1:60080/News/";
			What3WordsUrl = "http://127.0.0.1:60080/what3words/v3/";
			GfsForecastsUrl = "http://127.0.0.1:60080/cgi-bin/filter_gfs_1p00.pl";

			DesktopDeviceSyncAppName = "Garvelin.DeviceSync.exe";
			DefaultLanguage = LanguageCode.EnGb;
			DeviceVersion = new DeviceVersion(DeviceType.Desktop);
			PageLength = 50;
		}

		#region Directories

		/// <summary>
		/// The folder the program runs from.
		/// </summary>
		public string ApplicationDirectory { get; set; }

		public string ProgramDataDirectory { get { return Created(_programDataDirectory); } set { _programDataDirectory = value; } }
		public string LocalUserDataDirectory { get { return Created(_localUserDataDirectory); } set { _localUserDataDirectory = value; } }
		public string RoamingUserDataDirectory { get { return Created(_roamingUserDataDirectory); } set { _roamingUserDataDirectory = value; } }
		public string UserDataDirectory { get { return Created(_userDataDirectory); } set { _userDataDirectory = value; } }
		public string UserDirectory { get { return Created(_userDirectory); } set { _userDirectory = value; } }
		public string UserSurveyDataDirectory { get { return Created(_userSurveyDataDirectory); } set { _userSurveyDataDirectory = value; } }
		public string SettingsDirectory { get { return Created(_settingsDirectory); } set { _settingsDirectory = value; } }
		public string MachineSettingsDirectory { get { return Created(_machineSettingsDirectory); } set { _machineSettingsDirectory = value; } }
		public string DataDirectory { get { return Created(_dataDirectory); } set { _dataDirectory = value; } }
		public string VectorDataDirectory { get { return Created(_vectorDataDirectory); } set { _vectorDataDirectory = value; } }
		public string InternalVectorDataDirectory { get { return Created(_internalVectorDataDirectory); } set { _internalVectorDataDirectory = value; } }
		public string ChartsDirectory { get { return Created(_chartsDirectory); } set { _chartsDirectory = value; } }
		public string ImageDirectory { get { return Created(_imageDirectory); } set { _imageDirectory = value; } }
		public string VocabDirectory { get { return Created(_vocabDirectory); } set { _vocabDirectory = value; } }
		public string FlightLogsDirectory { get { return Created(_flightLogsDirectory); } set { _flightLogsDirectory = value; } }
		public string StreamedTilesDirectory { get { return Created(_streamedTilesDirectory); } set { _streamedTilesDirectory = value; } }
		public string TerrainDirectory { get { return Created(_terrainDirectory); } set { _terrainDirectory = value; } }
		public string PostcodesDirectory { get { return Created(_postcodesDirectory); } set { _postcodesDirectory = value; } }
		public string AircraftDirectoryPath { get { return Created(_aircraftDirectoryPath); } set { _aircraftDirectoryPath = value; } }
		public string AirfieldWeatherDirectory { get { return Created(_airfieldWeatherDirectory); } set { _airfieldWeatherDirectory = value; } }
		public string ChecklistDirectory { get { return Created(_checklistDirectory); } set { _checklistDirectory = value; } }
		public string DefaultChecklistDirectory { get { return Created(_defaultChecklistDirectory); } set { _defaultChecklistDirectory = value; } }
		public string DownloadsPath { get { return Created(_downloadsPath); } set { _downloadsPath = value; } }

		#endregion

		#region Files

		public string FlightLogsSummaryFile { get { return InCreatedFolder(_flightLogsSummaryFile); } set { _flightLogsSummaryFile = value; } }
		public string MapViewFilePath { get { return InCreatedFolder(_mapViewFilePath); } set { _mapViewFilePath = value; } }
		public string DeviceLicencePath { get { return InCreatedFolder(_deviceLicencePath); } set { _deviceLicencePath = value; } }
		public string UserLicencePath { get { return InCreatedFolder(_userLicencePath); } set { _userLicencePath = value; } }

		/// <summary>
		/// The device synchronisation program, beside this one.
		/// </summary>
		public string DesktopDeviceSyncAppName { get; set; }

		#endregion

		#region Servers

		/// <summary>
		/// Where the wind forecast archives are read from; an archive's file name is appended.
		/// </summary>
		public string WindDataUrl { get; set; }

		public string HttpNewsUrl { get; set; }

		/// <summary>
		/// The what3words service; the method name (convert-to-coordinates) is appended.
		/// </summary>
		public string What3WordsUrl { get; set; }

		/// <summary>
		/// The filter service of the GFS wind forecasts (filter_gfs_1p00.pl); the query naming the
		/// forecast hour's file, its levels and variables is appended.
		/// </summary>
		public string GfsForecastsUrl { get; set; }

		#endregion

		public LanguageCode DefaultLanguage { get; set; }

		/// <summary>
		/// The most results one search returns (a page of the search list).
		/// </summary>
		public int PageLength { get; set; }

		[XmlIgnore]
		public DeviceVersion DeviceVersion { get; set; }

		private static string Created(string directory)
		{
			if (!Directory.Exists(directory))
				Directory.CreateDirectory(directory);

			return directory;
		}

		private static string InCreatedFolder(string file)
		{
			Created(Path.GetDirectoryName(file));
			return file;
		}
	}
}
