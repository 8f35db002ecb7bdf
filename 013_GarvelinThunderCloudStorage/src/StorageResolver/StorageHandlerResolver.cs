/*
 * Chooses and builds the storage handlers for user files, downloadable content and historical
 * records, each backed either by local directories or by an S3 bucket. BuildResolver reads app
 * settings to create the extension validators and passes two config factories to the constructor.
 * The constructor invokes only the factories that its two locations need, so the S3 client and
 * settings are built only when some location is Cloud. The resulting configs and validators are
 * held in fields and shared by every handler the Resolve methods create, and each Resolve call
 * returns a new handler instance.
 */
using System;
using System.Configuration;
using Garvelin.ThunderCloud.Storage.Archives;
using Garvelin.ThunderCloud.Storage.Historical;
using Garvelin.ThunderCloud.Storage.StorageResolver.Config;
using Garvelin.ThunderCloud.Storage.StorageResolver.StorageHandlers;
using Garvelin.ThunderCloud.Storage.Utilities;
using Amazon;
using Amazon.S3;
using Amazon.S3.Transfer;
using NLog;

namespace Garvelin.ThunderCloud.Storage.StorageResolver
{
	public class StorageHandlerResolver : IStorageHandlerResolver
	{
		/// <summary>
		/// Set only when at least one of the two locations is OnPrem; otherwise it stays null.
		/// </summary>
		private readonly LocalStorageConfig _localStorageConfig;
		/// <summary>
		/// Set only when at least one of the two locations is Cloud; otherwise it stays null.
		/// </summary>
		private readonly S3StorageConfig _s3StorageConfig;
		private readonly IArchiveManifestGenerator _archiveManifestGenerator;
		private readonly IFileExtensionValidator _fileExtensionValidator;
		private readonly IFileExtensionValidator _archiveFileExtensionValidator;
		/// <summary>
		/// Used only by the S3 historical handler.
		/// </summary>
		private readonly IFileExtensionValidator _auditFileExtensionValidator;
		private readonly ILogger _logger;

		public IFileExtensionValidator FileExtensionValidator => _fileExtensionValidator;

		private readonly StorageLocation _userFilesStorageLocation;
		private readonly StorageLocation _downloadableContentStorageLocation;

		public StorageLocation UserFilesStorageLocation => _userFilesStorageLocation;

		public StorageLocation DownloadableContentStorageLocation => _downloadableContentStorageLocation;

		/// <summary>
		/// Parses both strings with ParseStorageLocation, so an unrecognised value throws before
		/// any other check; for example " s3 " becomes Cloud and "Local" becomes OnPrem.
		/// </summary>
		public StorageHandlerResolver(
			string userFilesStorageLocation,
			string downloadableContentStorageLocation,
			IArchiveManifestGenerator archiveManifestGenerator,
			IFileExtensionValidator fileExtensionValidator,
			IFileExtensionValidator archiveFileExtensionValidator,
			IFileExtensionValidator auditFileExtensionValidator,
			ILogger logger,
			Func<LocalStorageConfig> localStorageConfigFunc = null,
			Func<S3StorageConfig> s3StorageConfigFunc = null)
			: this(
				ParseStorageLocation(userFilesStorageLocation),
				ParseStorageLocation(downloadableContentStorageLocation),
				archiveManifestGenerator,
				fileExtensionValidator,
				archiveFileExtensionValidator,
				auditFileExtensionValidator,
				logger,
				localStorageConfigFunc,
				s3StorageConfigFunc)
		{
		}

		/// <summary>
		/// Each location must be OnPrem or Cloud. The config factory for each location in use must
		/// be non-null and must return non-null, else ArgumentNullException is thrown, so a mixed
		/// setup such as Cloud user files with OnPrem downloadable content needs both factories.
		/// </summary>
		public StorageHandlerResolver(
			StorageLocation userFilesStorageLocation,
			StorageLocation downloadableContentStorageLocation,
			IArchiveManifestGenerator archiveManifestGenerator,
			IFileExtensionValidator fileExtensionValidator,
			IFileExtensionValidator archiveFileExtensionValidator,
			IFileExtensionValidator auditFileExtensionValidator,
			ILogger logger,
			Func<LocalStorageConfig> localStorageConfigFunc = null,
			Func<S3StorageConfig> s3StorageConfigFunc = null)
		{
			if (userFilesStorageLocation != StorageLocation.OnPrem && userFilesStorageLocation != StorageLocation.Cloud)
				throw new ArgumentOutOfRangeException($"Unknown storage location {userFilesStorageLocation}");
			_userFilesStorageLocation = userFilesStorageLocation;
			_downloadableContentStorageLocation = downloadableContentStorageLocation;
			_archiveManifestGenerator = archiveManifestGenerator;
			_fileExtensionValidator = fileExtensionValidator;
			_archiveFileExtensionValidator = archiveFileExtensionValidator;
			_auditFileExtensionValidator = auditFileExtensionValidator;
			_logger = logger;
			// The downloadable content config is resolved first. When both locations share a
			// backend, the same factory is called again below and its second result replaces the
			// first.
			if (downloadableContentStorageLocation == StorageLocation.OnPrem)
			{
				if (localStorageConfigFunc == null)
					throw new ArgumentNullException(nameof(localStorageConfigFunc));
				_localStorageConfig = localStorageConfigFunc() ?? throw new ArgumentNullException(nameof(localStorageConfigFunc), "Function produced unexpected null value");
			}
			else if (downloadableContentStorageLocation == StorageLocation.Cloud)
			{
				if (s3StorageConfigFunc == null)
					throw new ArgumentNullException(nameof(s3StorageConfigFunc));
				_s3StorageConfig = s3StorageConfigFunc() ?? throw new ArgumentNullException(nameof(s3StorageConfigFunc), "Function produced unexpected null value");
			}
			else
			{
				throw new ArgumentOutOfRangeException(nameof(downloadableContentStorageLocation), "Unknown storage location");
			}

			if (userFilesStorageLocation == StorageLocation.OnPrem)
			{
				if (localStorageConfigFunc == null)
					throw new ArgumentNullException(nameof(localStorageConfigFunc));
				_localStorageConfig = localStorageConfigFunc() ?? throw new ArgumentNullException(nameof(localStorageConfigFunc), "Function produced unexpected null value");
			}
			else if (userFilesStorageLocation == StorageLocation.Cloud)
			{
				if (s3StorageConfigFunc == null)
					throw new ArgumentNullException(nameof(s3StorageConfigFunc));
				_s3StorageConfig = s3StorageConfigFunc() ?? throw new ArgumentNullException(nameof(s3StorageConfigFunc), "Function produced unexpected null value");
			}
			else
			{
				throw new ArgumentOutOfRangeException(nameof(userFilesStorageLocation), "Unknown storage location");
			}
		}

		/// <summary>
		/// All-OnPrem shortcut; no S3 factory is supplied, so the S3 config stays null.
		/// </summary>
		public StorageHandlerResolver(
			IArchiveManifestGenerator archiveManifestGenerator,
			IFileExtensionValidator fileExtensionValidator,
			IFileExtensionValidator archiveFileExtensionValidator,
			IFileExtensionValidator auditFileExtensionValidator,
			ILogger logger,
			Func<LocalStorageConfig> localStorageConfigFunc)
			: this(
				StorageLocation.OnPrem,
				StorageLocation.OnPrem,
				archiveManifestGenerator,
				fileExtensionValidator,
				archiveFileExtensionValidator,
				auditFileExtensionValidator,
				logger,
				localStorageConfigFunc)
		{
		}


		/// <summary>
		/// All-Cloud shortcut; the local factory is passed as null and never invoked.
		/// </summary>
		public StorageHandlerResolver(IArchiveManifestGenerator archiveManifestGenerator, IFileExtensionValidator fileExtensionValidator, IFileExtensionValidator archiveFileExtensionValidator, IFileExtensionValidator auditFileExtensionValidator, ILogger logger, Func<S3StorageConfig> s3StorageConfigFunc)
			: this(
				StorageLocation.Cloud,
				StorageLocation.Cloud,
				archiveManifestGenerator,
				fileExtensionValidator,
				archiveFileExtensionValidator,
				auditFileExtensionValidator,
				logger,
				null,
				s3StorageConfigFunc)
		{
		}

		/// <summary>
		/// Builds a fresh handler on each call from the shared config and validators; only the S3
		/// handler also receives the logger.
		/// </summary>
		public IStorageHandler ResolveUserFilesStorageHandler()
		{
			switch (_userFilesStorageLocation)
			{
				case StorageLocation.OnPrem:
					return new LocalStorageHandler(
						_localStorageConfig,
						_archiveManifestGenerator,
						_fileExtensionValidator,
						_archiveFileExtensionValidator);
				case StorageLocation.Cloud:
					return new S3StorageHandler(
						_s3StorageConfig,
						_archiveManifestGenerator,
						_fileExtensionValidator,
						_archiveFileExtensionValidator,
						_logger);

				default:
					throw new ArgumentOutOfRangeException($"Unknown storage location {_userFilesStorageLocation}");
			}
		}

		/// <summary>
		/// Same construction as for user files, but keyed on the downloadable content location, so
		/// the two handlers may use different backends.
		/// </summary>
		public IStorageHandler ResolveDownloadableContentStorageHandler()
		{
			switch (_downloadableContentStorageLocation)
			{
				case StorageLocation.OnPrem:
					return new LocalStorageHandler(
						_localStorageConfig,
						_archiveManifestGenerator,
						_fileExtensionValidator,
						_archiveFileExtensionValidator);
				case StorageLocation.Cloud:
					return new S3StorageHandler(
						_s3StorageConfig,
						_archiveManifestGenerator,
						_fileExtensionValidator,
						_archiveFileExtensionValidator,
						_logger);

				default:
					throw new ArgumentOutOfRangeException($"Unknown storage location {_userFilesStorageLocation}");
			}
		}

		public IHistoricalStorageHandler ResolveHistoricalStorageHandler()
		{
			// The enableAuditing setting is read on every call. A missing value, or anything
			// bool.TryParse rejects (it accepts "true" in any letter case), counts as false and
			// yields the stub handler.
			var auditingEnabled = bool.TryParse(ConfigurationManager.AppSettings["enableAuditing"], out bool enableAuditing) && enableAuditing;
			if (!auditingEnabled)
			{
				return new StubHistoricalStorageHandler();
			}

			// Historical storage follows the user files location, not the downloadable content
			// location.
			switch (_userFilesStorageLocation)
			{
				case StorageLocation.OnPrem:
					return new LocalHistoricalStorageHandler(_logger);
				case StorageLocation.Cloud:
					return new S3HistoricalStorageHandler(_s3StorageConfig, _auditFileExtensionValidator, _logger);
				default:
					throw new ArgumentOutOfRangeException($"Unknown storage location {_userFilesStorageLocation}");
			}
		}

		private static StorageLocation ParseStorageLocation(string storageLocation)
		{
			// Trims and upper-cases before matching, so " local ", "Local" and "LOCAL" all map to
			// OnPrem and "s3" maps to Cloud; any other text throws ArgumentOutOfRangeException.
			switch (storageLocation.Trim().ToUpper())
			{
				case "ONPREM":
				case "LOCAL":
					return StorageLocation.OnPrem;
				case "CLOUD":
				case "S3":
					return StorageLocation.Cloud;
				default:
					throw new ArgumentOutOfRangeException("Unknown storage location " + storageLocation);
			}
		}

		/// <summary>
		/// Wires the resolver from app settings: storageType picks the user files location and
		/// AppDownloadableContentStorageType picks the downloadable content location. The two
		/// config builders are passed as method groups, so they run only if the constructor needs
		/// them.
		/// </summary>
		public static IStorageHandlerResolver BuildResolver(ILogger logger)
		{
			var validateExtensions = new FileExtensionValidator(ConfigurationManager.AppSettings["uploadSupportedExtensions"]);
			var archiveExtensions = new FileExtensionValidator(ConfigurationManager.AppSettings["archiveExtensions"]);
			archiveExtensions.AllowAll();
			var auditExtensions = ConfigurationManager.AppSettings["auditExtensions"];
			// A missing or empty auditExtensions setting falls back to JPG and PDF only.
			if (string.IsNullOrEmpty(auditExtensions))
			{
				auditExtensions = ".jpg;.pdf";
			}
			var auditFileExtensionValidator = new FileExtensionValidator(auditExtensions);


			return new StorageHandlerResolver(
				ConfigurationManager.AppSettings["storageType"],
				ConfigurationManager.AppSettings["AppDownloadableContentStorageType"],
				new ArchiveManifestGenerator(new ZipHelper()),
				validateExtensions,
				archiveExtensions,
				auditFileExtensionValidator,
				logger,
				BuildLocalStorageConfig,
				BuildS3StorageConfig);
		}

		/// <summary>
		/// Both directories are copied from app settings as they are, without normalisation or
		/// checks.
		/// </summary>
		private static LocalStorageConfig BuildLocalStorageConfig()
		{
			return new LocalStorageConfig
			{
				UserFilesRootDir = ConfigurationManager.AppSettings["userfilepath"],
				FeedFilesRootDir = ConfigurationManager.AppSettings["feedpath"]
			};
		}

		/// <summary>
		/// Resolves the region, builds one S3 client wrapped in a TransferUtility, and normalises
		/// the configured paths; a missing region throws ConfigurationErrorsException before any
		/// client is created.
		/// </summary>
		private static S3StorageConfig BuildS3StorageConfig()
		{
			var regionStr = GetS3Region();
			if (string.IsNullOrEmpty(regionStr))
			{
				throw new ConfigurationErrorsException("Could not determine S3 region to use");
			}
			var region = RegionEndpoint.GetBySystemName(regionStr);
			var s3Config = new AmazonS3Config { RegionEndpoint = region };
			IAmazonS3 s3Client = new AmazonS3Client(s3Config);

			var s3UploadLimit = ConfigurationManager.AppSettings["s3UploadLimit"];
			// An absent s3UploadLimit yields a null UploadLimit, while a non-numeric value or 0
			// throws. For example "104857600" becomes 104857600, but "10MB" fails.
			if (!ParseLongOrDefault(s3UploadLimit, out long? s3UploadLimitLong) || s3UploadLimitLong == 0)
				throw new ArgumentException("Upload limit is not a valid number: " + s3UploadLimit, nameof(s3UploadLimit));

			// Missing, non-integer, zero or negative values fall back to 60 minutes and log an
			// error instead of throwing.
			if (!int.TryParse(ConfigurationManager.AppSettings["S3_AppDownloadableContentPresignedUrlExpiryMinutes"], out var downloadableContentExpiryMins) || downloadableContentExpiryMins <= 0)
			{
				downloadableContentExpiryMins = 60;
				LogManager.GetLogger("file").Error($"S3_AppDownloadableContentPresignedUrlExpiryMinutes is not set or is invalid, defaulting to {downloadableContentExpiryMins} minutes.");
			}

			// The user files path goes through the drive-letter handling of GetUserFilesPath. The
			// feed and historical paths only get slash normalisation and may end up empty.
			return new S3StorageConfig
			{
				BucketName = ConfigurationManager.AppSettings["s3BucketName"],
				UploadLimit = s3UploadLimitLong,
				TransferUtility = new TransferUtility(s3Client),
				UserFilesPath = GetUserFilesPath(ConfigurationManager.AppSettings["userfilepath"]),
				FeedFilesPath = GetNormalisedPath(ConfigurationManager.AppSettings["S3_AppsDownloadableContentPath"]),
				HistoricalOperationFilesPath = GetNormalisedPath(ConfigurationManager.AppSettings["S3_HistoricalOperationFilesPath"]),
				HistoricalUserFilesPath = GetNormalisedPath(ConfigurationManager.AppSettings["S3_HistoricalUserFilesPath"]),
				S3AppDownloadableContentPresignedUrlExpiryMinutes = downloadableContentExpiryMins
			};
		}

		/// <summary>
		/// Turns Windows-style separators into forward slashes and ensures a trailing slash, so
		/// content\apps becomes content/apps/. Doubled backslashes are collapsed first, so
		/// content\\apps gives the same result. Null or whitespace-only input returns an empty
		/// string.
		/// </summary>
		private static string GetNormalisedPath(string rootDir)
		{
			if (string.IsNullOrWhiteSpace(rootDir))
			{
				return string.Empty;
			}
			//Normalise path
			rootDir = rootDir
				.Replace("\\\\", "\\")
				.Replace("\\", "/");

			//Add Trailing slash
			if (!rootDir.EndsWith("/"))
			{
				rootDir += "/";
			}

			return rootDir;
		}

		private static string GetUserFilesPath(string basePath)
		{
			if (string.IsNullOrEmpty(basePath))
				throw new ConfigurationErrorsException("User files path is not set");

			//Normalise path
			basePath = basePath
				.Replace("\\\\", "\\")
				.Replace("\\", "/");

			//Add Trailing slash
			if (!basePath.EndsWith("/"))
				basePath += "/";

			// Checked after the trailing slash is added, so a bare "C:" passes as "C:/" and yields
			// "/".
			if (basePath.Length < 3 || !char.IsLetter(basePath[0]) || basePath[1] != ':' || basePath[2] != '/')
				throw new ConfigurationErrorsException("User files path must start with a drive letter");

			//Remove drive letter and colon
			return basePath.Substring(2);
		}

		/// <summary>
		/// Lookup order is the AWSREGION environment variable, then the s3Region app setting, then
		/// an AWSREGION app setting; returns null if all three are empty.
		/// </summary>
		private static string GetS3Region()
		{
			// Check ENV variable first.
			string regionStr = Environment.GetEnvironmentVariable("AWSREGION");
			if (!string.IsNullOrEmpty(regionStr))
				return regionStr;

			// fallback to app setting.
			regionStr = ConfigurationManager.AppSettings.Get("s3Region");
			if (!string.IsNullOrEmpty(regionStr))
				return regionStr;
			// fallback to alt app setting.
			regionStr = ConfigurationManager.AppSettings.Get("AWSREGION");
			if (!string.IsNullOrEmpty(regionStr))
				return regionStr;
			return null;
		}

		/// <summary>
		/// Returns false only for non-empty text that long.TryParse rejects. Null or empty text
		/// counts as success with a null value, which lets the caller tell an unset value apart
		/// from a malformed one.
		/// </summary>
		private static bool ParseLongOrDefault(string str, out long? val)
		{
			if (string.IsNullOrEmpty(str))
			{
				// Return that no parsing error occured but val was also null
				// i.e a non existant value for s3UploadLimit in app.config
				val = null;
				return true;
			}

			if (long.TryParse(str, out long longVal))
			{
				val = longVal;
				return true;
			}

			val = null;
			return false;
		}
	}
}
