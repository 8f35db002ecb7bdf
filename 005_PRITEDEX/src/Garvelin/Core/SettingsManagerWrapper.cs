/*
 * Exposes the static settings stores through instance interfaces and builds the OAuth service
 * profile used for sign-in. The operation uid and id are read from the store once in the
 * constructor, cached in fields and written back only when they change. ReloadNetworkSettings
 * reloads network settings and then resolves the OAuth2 authority for the current server config.
 * It applies a fallback from a map built at construction, then overrides it with the remote
 * config's value when connected, and saves. GetProfile reads the authority and runs that same
 * resolution synchronously first when none is known yet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.Network;
using Garvelin.iOS;
using Garvelin.iOS.Settings;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Core
{
	public class SettingsManagerWrapper : ITalnotixSettingsManager, IOAuthServiceProfileManager
	{
        /// <summary>
        /// Fixed OAuth client values copied into every profile that GetOAuthServiceProfile builds.
        /// </summary>
        private const string REDIRECT_URL = "panda:/authenticated";
        private const string LOGOUT_REDIRECT_URL = "panda:/signout-callback-oidc";
        private const string CLIENT_ID = "YOUR_CLIENT_ID";
        private const string SCOPE = "openid profile email offline_access";

        private readonly IRemoteConfigService _remoteConfigService;
        private readonly INetworkStatusService _networkStatusService;
        private readonly ITalnotixLogManager _logger;
		private readonly IDictionary<string, string> _fallbackAuthTokenUrl;
		/// <summary>
		/// Key names under which the operation uid, operation id and timeline time are kept in
		/// SettingsManager.
		/// </summary>
		private const string THUNDERCLOUD_OPERATION_UID = "THUNDERCLOUD_OPERATION_UID";
		private Guid _thunderCloudOperationUid;
		private const string THUNDERCLOUD_OPERATION_ID = "THUNDERCLOUD_OPERATION_ID";
		private int _thunderCloudOperationId;
		private const string TIMELINE_READ = "TIMELINE_READ";

		public SettingsManagerWrapper(
            IRemoteConfigService remoteConfigService,
            INetworkStatusService networkStatusService,
            ITalnotixLogManager logger)
		{
			_remoteConfigService = remoteConfigService;
			_networkStatusService = networkStatusService;
            _logger = logger;

            // The map is built once, so it reflects only the configurations present when this
            // instance is created.
            _fallbackAuthTokenUrl = CreateFallbackAuthTokenUrlMap();

			// If the stored text is missing or not a Guid, TryParse sets the field to Guid.Empty.
			Guid.TryParse(SettingsManager.GetString(THUNDERCLOUD_OPERATION_UID), out _thunderCloudOperationUid);
			_thunderCloudOperationId = SettingsManager.GetInt(THUNDERCLOUD_OPERATION_ID);

			// Created once; its properties read the current display settings on every access, so
			// values stay live.
			DisplaySettings = new DisplaySettingsWrapper();
		}

		public Guid OrganisationId
		{
			get
			{
				// Parsed on every read; a missing or malformed id yields Guid.Empty rather than an
				// exception.
				if (Guid.TryParse(SettingsManager.ThunderCloudOrganisationId, out Guid organisationId))
				{
					return organisationId;
				}

				return Guid.Empty;
			}
		}

		public Guid OperationUid
		{
			get => _thunderCloudOperationUid;
			set
			{
				// Skips the store write when the value is unchanged; the Guid is stored as text so
				// the constructor can parse it back.
				if (_thunderCloudOperationUid == value)
					return;

				_thunderCloudOperationUid = value;

				SettingsManager.SetString(THUNDERCLOUD_OPERATION_UID, value.ToString());
			}
		}

		public int OperationId
		{
			get => _thunderCloudOperationId;
			set
			{
				// Same write-only-on-change rule as OperationUid, stored as an int.
				if (_thunderCloudOperationId == value)
					return;

				_thunderCloudOperationId = value;

				SettingsManager.SetInt(THUNDERCLOUD_OPERATION_ID, value);
			}
		}

		public string OperationName => SettingsManager.ThunderCloudGroupFriendlyName;
		public int UserId => SettingsManager.ThunderCloudUserId;

		public Guid UserUid
		{
			get
			{
				// Like OrganisationId, an unparsable stored uid gives Guid.Empty.
				if (!Guid.TryParse(SettingsManager.ThunderCloudUserUid, out Guid userUid))
				{
					return Guid.Empty;
				}

				return userUid;
			}
		}

		public string Username => SettingsManager.ThunderCloudUsername;
		public string UserAlias => SettingsManager.ThunderCloudAlias;
		public Distance DefaultWaypointAltitude => SettingsManager.DefaultWaypointAltitude;
		public bool ObstructionsInstalled => SettingsManager.ObstructionsInstalled;
		public bool ShowObstructions => SettingsManager.ShowObstructions;
		public float ObstructionRoutePlanWidthMetres => SettingsManager.ObstructionRoutePlanWidthMetres;
		public float ObstructionMinHeightMetres => SettingsManager.ObstructionMinHeightMetres;
		public bool ShowTerrainShading => SettingsManager.ShowTerrainShading;
		public AppScope AppScope => SettingsManager.AppScope;
		public IDisplaySettings DisplaySettings { get; }
		
		public string VideoServerHostname => SettingsManager.VideoServerHostname;
		public string BaseServerUrl => NetworkSettings.Current.LiveServicesServerUrl;	
		public bool DisableNetworkTraffic => SettingsManager.DisableNetworkTraffic;
		public bool HasInternetConnection => InternetConnectionStatus.HasInternetConnection;
		
		public bool NavigationValid => SettingsManager.NavigationValid;
		public bool TrialMode => SettingsManager.TrialMode;
		public string ChartsDirectory => SystemSettings.Current.ChartsDirectory;
		public string TerrainDirectory => SystemSettings.Current.TerrainDirectory;
		public string PostcodesDirectory => SystemSettings.Current.PostcodesDirectory;
		public string DataDirectory => SystemSettings.Current.DataDirectory;
		public string UserDataDirectory => SystemSettings.Current.UserDataDirectory;
		public string RoamingUserDataDirectory => SystemSettings.Current.RoamingUserDataDirectory;
		public string VectorDataDirectory => SystemSettings.Current.DataDirectory;
		/// <summary>
		/// Appends a fixed folder name to the data directory; nothing here creates the folder.
		/// </summary>
		public string SubscriptionOverlaysDirectory => Path.Combine(SettingsManager.DataDirectory, "Subscription Overlays");
		public string SubscriptionDocumentsDirectory => Path.Combine(SettingsManager.DataDirectory, "Subscription Documents");
		public string SettingsDirectory => SystemSettings.Current.SettingsDirectory;
		public bool IsEventsHotkeysEnabled
		{
			get => SettingsManager.IsEventsHotkeysEnabled;
			set => SettingsManager.IsEventsHotkeysEnabled = value;
		}

		public bool PreventNextValidation
		{
			get => SettingsManager.PreventNextValidation;
			set => SettingsManager.PreventNextValidation = value;
        }

		/// <summary>
		/// Persisted through SettingsManager under the TIMELINE_READ key.
		/// </summary>
		public DateTime TimelineRead
		{
			get => SettingsManager.GetDateTime(TIMELINE_READ);
			set => SettingsManager.SetDateTime(TIMELINE_READ, value);
		}

        /// <summary>
        /// Errors from reloading, resolving or saving reach callers wrapped in an Exception whose
        /// inner exception is the original. Remote fetch failures, including cancellation, are
        /// caught and logged inside ReloadRemoteSettings, so they do not surface here.
        /// </summary>
        public async Task ReloadNetworkSettings(CancellationToken cancellationToken)
        {
            try
            {
                SettingsManager.ReloadNetworkSettings();
                await ReloadRemoteSettings(cancellationToken);
            }
            catch (Exception ex)
            {
                throw new Exception("Network Configuration Failed", ex);
            }
            finally
            {
                // Raised in finally, so subscribers are told after every attempt, including failed
                // ones.
                ProfileChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handlers receive this instance as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler ProfileChanged;

        public IOAuthServiceProfile GetProfile()
        {
            return GetOAuthServiceProfile();
        }

        /// <summary>
        /// Both lookups return a completed task with an empty string and ignore their arguments and
        /// the token.
        /// </summary>
        public Task<string> GetRemoteAuthUrlFromConfig(string configName, CancellationToken cancellationToken)
        {
            return Task.FromResult(string.Empty);
        }

        public Task<string> GetRemoteAuthUrlFromLiveServicesUrl(string liveServicesServerUrl, CancellationToken cancellationToken)
        {
            return Task.FromResult(string.Empty);
        }

        private async Task ReloadRemoteSettings(CancellationToken cancellationToken)
		{
			// The candidate list is the stored configurations plus the two custom configs appended
			// at the end.
			var serverConfigs = new List<ServerConfig>(NetworkSettings.Current.Configurations)
				{
					NetworkSettings.Current.CustomConfig,
					NetworkSettings.Current.CustomConfigSSL
				};

			// The first config whose name equals the current config name wins; the custom configs
			// are matched only when no stored one does.
			var currentServerConfig = serverConfigs.FirstOrDefault(
				sc => sc.ConfigName == NetworkSettings.Current.ConfigName);

            if (currentServerConfig == null)
            {
                _logger.LogError<SettingsManagerWrapper>("Current server config '" + NetworkSettings.Current.ConfigName + "' not found.");
                // Returns without saving, so the authority stays as it was.
                return;
            }

            // use a fallback auth token until we get one from the server
            var fallbackAuthTokenUrl = GetFallbackAuthTokenUrlFor(currentServerConfig);
            // Applying the fallback before the network step means an offline device or a failed
            // fetch still ends with a usable authority.
            if (fallbackAuthTokenUrl != null)
            {
                currentServerConfig.OAuth2AuthorityUrl = fallbackAuthTokenUrl;
            }

            try
            {
                if (_networkStatusService.IsConnected)
                {                    
                    // The fetch only happens when the network service reports a connection.
                    var authTokenUrl = (await _remoteConfigService.GetConfig(SettingsManager.LiveServicesServerUrl, cancellationToken)).AuthTokenUrl;

                    // A null or empty remote value keeps whatever the authority held before, the
                    // fallback or the earlier value.
                    if (!string.IsNullOrEmpty(authTokenUrl))
                    {
                        currentServerConfig.OAuth2AuthorityUrl = authTokenUrl;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception here, including cancellation, is logged and swallowed, and the
                // method still saves.
                _logger.LogError<SettingsManagerWrapper>("Failed to download remote settings: " + ex.Message, ex);
            }

			_logger.LogInformation<SettingsManagerWrapper>("OAuth2AuthorityUrl set to: " + currentServerConfig.OAuth2AuthorityUrl);

			// The authority was written onto the matched config object; Save is then called on the
			// current network settings.
			NetworkSettings.Current.Save();
        }

        private IOAuthServiceProfile GetOAuthServiceProfile()
        {
			// Blocks on the async reload when no authority is known; the reload runs on the
			// thread pool so its continuations do not need the calling thread.
			if (string.IsNullOrEmpty(NetworkSettings.Current.OAuth2AuthorityUrl))
			{
				Task.Run(() => ReloadRemoteSettings(CancellationToken.None)).Wait();
			}

			// Each call returns a new profile. AuthorityUrl can still be empty if the reload found
			// no config or no URL. If the reload itself throws, Wait rethrows it wrapped in an
			// AggregateException. IdpRedirectUrl is left null.
			return new ServiceProfile
			{
				AuthorityUrl = NetworkSettings.Current.OAuth2AuthorityUrl,
				ClientId = CLIENT_ID,
				RedirectUrl = REDIRECT_URL,
				PostLogoutRedirectUrl = LOGOUT_REDIRECT_URL,
				Scope = SCOPE,
				KcIdpHint = NetworkSettings.Current.SingleSignOnIdpAlias,
				ClientSecret = null // keep null for mobile ⚠️
			};
        }

        /// <summary>
        /// Maps each stored config name to a realm host path by name prefix. The branches are
        /// checked in order and the first match wins. Names matching no prefix map to an empty
        /// string, which GetFallbackAuthTokenUrlFor treats as having no fallback. ToDictionary
        /// throws if two configurations share a name, which would fail the constructor.
        /// </summary>
        private IDictionary<string, string> CreateFallbackAuthTokenUrlMap()
        {
            var entries = NetworkSettings.Current.Configurations
                .Select(serverConfig =>
                {
                    var authTokenUrl = string.Empty;
                    if (serverConfig.ConfigName.StartsWith(NetworkSettings.PITON_CONFIG_NAME))
                    {
                        authTokenUrl = "keycloak.piton.example/realms/piton";
                    }
                    else if (serverConfig.ConfigName.StartsWith(NetworkSettings.BREWSTER_CONFIG_NAME))
                    {
                        authTokenUrl = "keycloak.brewster.example/realms/brewster";
                    }
                    else if (serverConfig.ConfigName.StartsWith(NetworkSettings.ESPIN_CONFIG_NAME))
                    {
                        authTokenUrl = "keycloak.espin.example/realms/espin";
                    }
                    else if (serverConfig.ConfigName.StartsWith(NetworkSettings.TASMAN_CONFIG_NAME))
                    {
                        authTokenUrl = "keycloak.tasman.example/realms/tasman";
                    }
 

                    return new
                    {
                        ConfigName = serverConfig.ConfigName,
                        AuthTokenUrl = authTokenUrl
                    };
                });
            return entries.ToDictionary(pair => pair.ConfigName, pair => pair.AuthTokenUrl);
        }

        private string GetFallbackAuthTokenUrlFor(ServerConfig serverConfig)
        {
            string authTokenUrl;
            if (_fallbackAuthTokenUrl.TryGetValue(serverConfig?.ConfigName, out authTokenUrl)
            && !string.IsNullOrEmpty(authTokenUrl))
            {
                return (serverConfig.Ssl ? "https" : "http")
                    + "://" + authTokenUrl;
            }
            else
            {
                // Null means no fallback; the caller then keeps the existing OAuth2AuthorityUrl.
                return null;
            }
        }

        /// <summary>
        /// Plain property bag handed out by GetProfile; UseInteractiveLogin is fixed at false.
        /// </summary>
        private class ServiceProfile : IOAuthServiceProfile
        {
            public string AuthorityUrl { get; set; }
            public string ClientId { get; set; }
            public string RedirectUrl { get; set; }
            public string PostLogoutRedirectUrl { get; set; }
            public string IdpRedirectUrl { get; set; }
            public string Scope { get; set; }
            public string KcIdpHint { get; set; }
            public string ClientSecret { get; set; }
            public bool UseInteractiveLogin { get { return false; } }
        }

		private class DisplaySettingsWrapper : IDisplaySettings
		{
			public int PredictionLineLength => PRITEDEX.Freedom.Settings.DisplaySettings.Current.PredictionLineLength;

			/// <summary>
			/// URDD maps to URDD; every other source mode maps to Staged.
			/// </summary>
			public PredictionMode PredictionLineMode => PRITEDEX.Freedom.Settings.DisplaySettings.Current.PredictionLineMode == PRITEDEX.Freedom.Domain.PredictionModeType.URDD ? PredictionMode.URDD : PredictionMode.Staged;
		}
	}
}
