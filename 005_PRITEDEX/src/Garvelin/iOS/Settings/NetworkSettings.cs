/*
 * Holds the set of server configurations and the active one, which every address and port property
 * reads through. The static constructor loads saved settings into Current. It rebuilds the
 * defaults when the stored Version is older than the internal version or the list is empty, then
 * selects a configuration by name. ApplicationMode.Product decides which default servers are
 * built. SetConfiguration is the one place that sets the active configuration and ConfigName, and
 * it saves on every call.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

using Garvelin.IO;
using Garvelin.Common;
using Garvelin.Core;
using PRITEDEX.Freedom.Settings;
using Garvelin.iOS.Settings;


namespace Garvelin.iOS.Settings
{
	public class NetworkSettings : SettingsBase
	{
		/// <summary>
		/// Raising this value makes the next load rebuild the server list and both custom
		/// configurations, replacing what was saved. Example: a stored 9.1 is below 9.2, so the
		/// defaults are rebuilt.
		/// </summary>
		private float _internalVersion = 9.2f;

		public float Version { get; set; }
		public string ConfigName { get; set; }
		/// <summary>
		/// This and the following getters return "" or 0 when no configuration is active, instead
		/// of throwing.
		/// </summary>
		public string LiveServicesServerUrl
		{
			get
			{
				if (_currentConfig == null)
					return "";

				return _currentConfig.LiveServicesServerUrl;
			}
		}
		public string LiveServicesServerIp
		{
			get
			{
				if (_currentConfig == null)
					return "";

				return _currentConfig.LiveServicesServerIp;
			}
		}
		public string VideoServerHostname
		{
			get
			{
				if (_currentConfig == null)
					return "";

				return _currentConfig.VideoServerHostname;
			}
		}
		public string NotamUpdateUrl
		{
			get
			{
				if (_currentConfig == null)
					return "";

				return _currentConfig.NotamUpdateUrl;
			}
		}
		public string OAuth2AuthorityUrl
		{
			get
			{
				if (_currentConfig == null)
					return string.Empty;

				return _currentConfig.OAuth2AuthorityUrl;
			}
		}
		public string SingleSignOnIdpAlias
		{
			get
			{
				if (_currentConfig == null)
					return "";

				return _currentConfig.SingleSignOnIdpAlias;
			}
		}
		public int PeerTrackingPort
		{
			get
			{
				if (_currentConfig == null)
					return 0;

				return _currentConfig.PeerTrackingPort;
			}
		}
		public int PeerTrackingUdpPort
		{
			get
			{
				if (_currentConfig == null)
					return 0;

				return _currentConfig.PeerTrackingUdpPort;
			}
		}
		public int MapAnnotationsPort
		{
			get
			{
				if (_currentConfig == null)
					return 0;

				return _currentConfig.MapAnnotationsPort;
			}
		}
		public int AnnotationPort
		{
			get
			{
				if (_currentConfig == null)
					return 0;

				return _currentConfig.AnnotationPort;
			}
		}
		public int AwesPort
		{
			get
			{
				if (_currentConfig == null)
					return 0;

				return _currentConfig.AwesPort;
			}
		}


		public int ConfigurationCount
		{
			get { return _configurations.Count; }
		}
		/// <summary>
		/// Unlike the getters above, this reads the active configuration without a null check, so
		/// SetConfiguration must have found one.
		/// </summary>
		public bool Ssl
		{
			get { return _currentConfig.Ssl; }
		}

		public List<ServerConfig> Configurations
		{
			get { return _configurations; }
		}

		/// <summary>
		/// Assigned only in the static constructor. If that constructor throws, the type fails to
		/// initialize and cannot be used for the rest of the process.
		/// </summary>
		[Garvelin.Components.Common.NotNull]
		public static readonly NetworkSettings Current;

		/// <summary>
		/// Compared exactly and case-sensitively with LiveServicesServerUrl after its trailing
		/// slashes are trimmed, so the slashed and unslashed forms of an entry both match.
		/// </summary>
		public static readonly string[] SIGNALR_BLOCKED_URLS = new string[] { "https://ops-a.example:443", "https://ops-a.example", "https://ops-b.example", "https://ops-c.example", "https://ops-d.example", "https://ops-e.example" };

		/// <summary>
		/// These two names bypass the configuration list in SetConfiguration and select
		/// CustomConfig or CustomConfigSSL.
		/// </summary>
		public static readonly string CUSTOM_CONFIG_NAME = "Custom";
		public static readonly string CUSTOM_SSL_CONFIG_NAME = "Custom (SSL)";
		/// <summary>
		/// Base names of the built-in configurations. Each SSL variant adds " (SSL)", and
		/// TASMAN_CONFIG_NAME exists only in that form.
		/// </summary>
		public static readonly string RUNWAYHD_CONFIG_NAME = "Garvelin Server 1";
		public static readonly string PITON_CONFIG_NAME = "Garvelin Server 2";
		public static readonly string BREWSTER_CONFIG_NAME = "Garvelin Server 3";
		public static readonly string ESPIN_CONFIG_NAME = "UK ES Server";
		public static readonly string TASMAN_CONFIG_NAME = "Regional";

		/// <summary>
		/// Set on every start, through SetConfiguration, from ConfigName or from a default.
		/// </summary>
		ServerConfig _currentConfig;

		#region CustomConfiguration

		/// <summary>
		/// Replaced with fixed values whenever CreateDefaultSettings runs, so edits survive only
		/// until the next rebuild.
		/// </summary>
		public ServerConfig CustomConfig { get; set; }
		public ServerConfig CustomConfigSSL { get; set; }

		#endregion


		static NetworkSettings()
		{
			try
			{
				// A null result gets a new instance flagged as an initial creation. Its Version of
				// 0 and empty list force the default path below.
				Current = Load<NetworkSettings>(createIfNotExists: true);

				if (Current == null)
					Current = new NetworkSettings(true);

				// Read before CreateDefaultSettings, because that call selects a default and
				// overwrites ConfigName.
				string config = Current.ConfigName;

				if (Current.Version < Current.GetInternalVersion() || Current.ConfigurationCount == 0)
				{
					//create and use the default settings
					Current.CreateDefaultSettings();

					//check if there was an old config before this settings file was renewed 
					if (!string.IsNullOrEmpty(config) && ApplicationMode.Product != Product.Civil)
					{
						// Only non-Civil products get their earlier choice back; Civil keeps the
						// default. Example: a saved PITON_CONFIG_NAME becomes PITON_CONFIG_NAME +
						// " (SSL)" because that entry exists.
						config = GetSSLConfigName(config); //update config name to most recent

						Current.SetConfiguration(config);
					}
				}
				else
				{
					Current.SetConfiguration(Current.ConfigName);
				}
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Error loading settings", ex);
				throw;
			}
		}

		/// <summary>
		/// Matches case-insensitively against Current.Configurations, so it must run after Current
		/// is assigned and its list is built. A name already ending in "(ssl)", in any case, is
		/// returned unchanged, and a name with no SSL counterpart is returned as given.
		/// </summary>
		static string GetSSLConfigName(string oldConfigName)
		{
			if (oldConfigName.ToLower().EndsWith("(ssl)"))
				return oldConfigName;

			//lets look for an ssl config

			var newConfigName = oldConfigName;

			foreach (var newConfig in Current.Configurations)
			{
				if ((oldConfigName.ToLower() + " (ssl)") == newConfig.ConfigName.ToLower())
				{
					newConfigName = newConfig.ConfigName;
					break;
				}
			}

			return newConfigName;
		}

		/// <summary>
		/// With no active configuration the URL is "", which is not in the list, so the result is
		/// true.
		/// </summary>
		public bool IsSignalrAllowed()
		{
			if (SIGNALR_BLOCKED_URLS.Contains(this.LiveServicesServerUrl.TrimEnd('/')))
				return false;

			return true;
		}


		/// <summary>
		/// XmlIgnore keeps these flags out of the saved file, so they describe only the current
		/// run.
		/// </summary>
		[XmlIgnore]
		public bool IsInitialCreation { get; private set; }

		[XmlIgnore]
		public bool IsNewConfigVersion { get; private set; }

		/// <summary>
		/// Reads ConfigName from Current rather than from this instance, while the version flag
		/// comes from this instance.
		/// </summary>
		[XmlIgnore]
		public bool IsNewCustomConfigVersion
		{
			get
			{
				bool isCustomCfg = Current.ConfigName == CUSTOM_CONFIG_NAME || Current.ConfigName == CUSTOM_SSL_CONFIG_NAME;
				return this.IsNewConfigVersion && isCustomCfg;
			}
		}

		List<ServerConfig> _configurations = new List<ServerConfig>();
		/// <summary>
		/// Private, and called only from the static constructor when Load returns null.
		/// </summary>
		NetworkSettings(bool isInitialCreation)
			: base(createIfNotExists: true)
		{
			this.IsInitialCreation = isInitialCreation;
		}

		public NetworkSettings()
			: base(createIfNotExists: true)
		{
		}

		public float GetInternalVersion()
		{
			return this._internalVersion;
		}

		/// <summary>
		/// Appends without checking names. SetConfiguration takes the first enabled match, so a
		/// later duplicate is never selected.
		/// </summary>
		public void AddConfiguration(ServerConfig config)
		{
			_configurations.Add(config);
		}

		/// <summary>
		/// Clears the list, records whether the version changed, builds the servers for the product
		/// and both custom configurations, then selects the product's default. Example: a first run
		/// has Version 0, so IsNewConfigVersion becomes true and Version becomes 9.2.
		/// </summary>
		public void CreateDefaultSettings()
		{
			_configurations.Clear();

			this.IsNewConfigVersion = !(this.Version == _internalVersion);

			this.Version = this._internalVersion;

			ServerConfig defaultConfig = null;

			// Civil builds two servers and defaults to the SSL one; each block below runs only for
			// other products.
			if (ApplicationMode.Product == Product.Civil)
			{

				// standard server address

				var serverHD = new ServerConfig()
				{
					ConfigName = RUNWAYHD_CONFIG_NAME,
					LiveServicesServerUrl = "http://service.example/",
					LiveServicesServerIp = "203.0.113.10",
					VideoServerHostname = "video-server1.example",
					NotamUpdateUrl = "http://update.example",
					PeerTrackingPort = 60003,
					MapAnnotationsPort = 60004,
					AnnotationPort = 60005,
					AwesPort = 60009,
					Enabled = true,

				};

				var serverHDSSL = new ServerConfig()
				{
					ConfigName = RUNWAYHD_CONFIG_NAME + " (SSL)",
					LiveServicesServerUrl = "https://service.example/",
					VideoServerHostname = "video-server1.example",
					LiveServicesServerIp = "service.example",
					NotamUpdateUrl = "https://update.example",
					PeerTrackingUdpPort = 60002,
					PeerTrackingPort = 60013,
					MapAnnotationsPort = 60014,
					AnnotationPort = 60015,
					AwesPort = 60009,
					Ssl = true,
					Enabled = true
				};


				this._configurations.Add(serverHD);
				this._configurations.Add(serverHDSSL);
				defaultConfig = serverHDSSL;

			}

			// For non-Civil products the default is the SSL entry built here; the later blocks
			// only add entries.
			if (ApplicationMode.Product != Product.Civil)
			{
				var serverRunway = new ServerConfig()
				{
					ConfigName = PITON_CONFIG_NAME,
					LiveServicesServerUrl = "http://server2.example/",
					VideoServerHostname = "video-server2.example",
					LiveServicesServerIp = "203.0.113.20",
					OAuth2AuthorityUrl = string.Empty,
					SingleSignOnIdpAlias = "",
					NotamUpdateUrl = "http://update.example",
					PeerTrackingUdpPort = 60002,
					PeerTrackingPort = 60003,
					MapAnnotationsPort = 60004,
					AnnotationPort = 60005,
					AwesPort = 60009,
					Enabled = true,
				};

				var serverRunwaySSL = new ServerConfig()
				{
					ConfigName = PITON_CONFIG_NAME + " (SSL)",
					LiveServicesServerUrl = "https://server2.example/",
					VideoServerHostname = "video-server2.example",
					LiveServicesServerIp = "server2.example",
					OAuth2AuthorityUrl = string.Empty,
					SingleSignOnIdpAlias = "",
					NotamUpdateUrl = "https://update.example",
					PeerTrackingUdpPort = 60002,
					PeerTrackingPort = 60013,
					MapAnnotationsPort = 60014,
					AnnotationPort = 60015,
					AwesPort = 60019,
					Ssl = true,
					Enabled = true,
				};


				this._configurations.Add(serverRunway);
				this._configurations.Add(serverRunwaySSL);
				defaultConfig = serverRunwaySSL;
			}

            if (ApplicationMode.Product != Product.Civil)
            {
                var serverBrewster = new ServerConfig()
                {
                    ConfigName = BREWSTER_CONFIG_NAME,
                    LiveServicesServerUrl = "http://203.0.113.30:60012/",
                    VideoServerHostname = "video-server3.example",
                    LiveServicesServerIp = "203.0.113.30",
					OAuth2AuthorityUrl = string.Empty,
					SingleSignOnIdpAlias = "",
					NotamUpdateUrl = "http://update.example",
					PeerTrackingUdpPort = 60002,
					PeerTrackingPort = 60003,
					MapAnnotationsPort = 60004,
					AnnotationPort = 60005,
					AwesPort = 60009,
					Enabled = true
                };

                var serverBrewsterSSL = new ServerConfig()
                {
                    ConfigName = BREWSTER_CONFIG_NAME + " (SSL)",
                    LiveServicesServerUrl = "https://ops-c.example/",
                    VideoServerHostname = "video-server3.example",
                    LiveServicesServerIp = "ops-c.example",
					OAuth2AuthorityUrl = string.Empty,
					SingleSignOnIdpAlias = "",
					NotamUpdateUrl = "https://update.example",
					PeerTrackingUdpPort = 60002,
					PeerTrackingPort = 60013,
					MapAnnotationsPort = 60014,
					AnnotationPort = 60015,
					AwesPort = 60019,
					Ssl = true,
					Enabled = true

				};

                // The SSL entry is added before the plain one here, unlike the other pairs; this
                // only changes list order.
                this._configurations.Add(serverBrewsterSSL);
                this._configurations.Add(serverBrewster);
            }


			if (ApplicationMode.Product != Product.Civil)
			{
				var serverUKES = new ServerConfig()
				{
					ConfigName = ESPIN_CONFIG_NAME,
					LiveServicesServerUrl = "http://" + "ops-a.example" + "/",
					VideoServerHostname = "video-ops-a.example",
					LiveServicesServerIp = "203.0.113.40",
					OAuth2AuthorityUrl = string.Empty,
					SingleSignOnIdpAlias = "",
					NotamUpdateUrl = "http://update.example",
					PeerTrackingUdpPort = 60002,
					PeerTrackingPort = 60003,
					MapAnnotationsPort = 60004,
					AnnotationPort = 60005,
					AwesPort = 60009,
					Enabled = true,
				};

				var serverUKESSSL = new ServerConfig()
				{
					ConfigName = ESPIN_CONFIG_NAME + " (SSL)",
					LiveServicesServerUrl = "https://" + "ops-a.example" + ":443/",
					VideoServerHostname = "video-ops-a.example",
					LiveServicesServerIp = "ops-a.example",
					OAuth2AuthorityUrl = string.Empty,
					SingleSignOnIdpAlias = "",
					NotamUpdateUrl = "https://update.example",
					PeerTrackingUdpPort = 60002,
					PeerTrackingPort = 60013,
					MapAnnotationsPort = 60014,
					AnnotationPort = 60015,
					AwesPort = 60019,
					Enabled = true,
					Ssl = true

				};

				this._configurations.Add(serverUKES);
				this._configurations.Add(serverUKESSSL);
			}

			if (ApplicationMode.Product != Product.Civil)
			{
				var serverTASMAN = new ServerConfig()
				{
					ConfigName = TASMAN_CONFIG_NAME + " (SSL)",
					LiveServicesServerUrl = "https://" + "ops-f.example" + ":443/",
					VideoServerHostname = "video-ops-f.example",
					LiveServicesServerIp = "ops-f.example",
					OAuth2AuthorityUrl = string.Empty,
					SingleSignOnIdpAlias = "",
					NotamUpdateUrl = "https://update.example",
					PeerTrackingUdpPort = 60002,
					PeerTrackingPort = 60013,
					MapAnnotationsPort = 60014,
					AnnotationPort = 60015,
					AwesPort = 60019,
					Enabled = true,
					Ssl = true

				};

				// Has no plain variant, so a saved TASMAN_CONFIG_NAME maps to this entry through
				// GetSSLConfigName.
				this._configurations.Add(serverTASMAN);

			}




			this.CustomConfig = new ServerConfig()
			{
				ConfigName = CUSTOM_CONFIG_NAME,
				LiveServicesServerUrl = "http://server2.example/",
				VideoServerHostname = "",
				LiveServicesServerIp = "203.0.113.20",
				OAuth2AuthorityUrl = string.Empty,
				SingleSignOnIdpAlias = "",
				NotamUpdateUrl = "http://update.example",
				PeerTrackingPort = 60003,
				MapAnnotationsPort = 60004,
				AnnotationPort = 60005,
				AwesPort = 60009,
				Enabled = true,
				Ssl = false
			};

			this.CustomConfigSSL = new ServerConfig()
			{
				ConfigName = CUSTOM_SSL_CONFIG_NAME,
				LiveServicesServerUrl = "https://server2.example/",
				VideoServerHostname = "",
				LiveServicesServerIp = "server2.example",
				OAuth2AuthorityUrl = string.Empty,
				SingleSignOnIdpAlias = "",
				NotamUpdateUrl = "https://update.example",
				PeerTrackingPort = 60013,
				MapAnnotationsPort = 60014,
				AnnotationPort = 60015,
				AwesPort = 60019,
				Enabled = true,
				Ssl = true
			};


			// One of the two product branches always sets defaultConfig, so this selection always
			// runs and saves.
			if (defaultConfig != null)
			{
				this.SetConfiguration(defaultConfig.ConfigName);
			}

		}

		/// <summary>
		/// Names match exactly and case-sensitively. An unknown or disabled name falls back to the
		/// first enabled entry, and ConfigName takes that entry's name; with no enabled entry,
		/// reading its ConfigName throws. Custom names skip the Enabled check.
		/// </summary>
		public void SetConfiguration(string name)
		{
			if (name == NetworkSettings.CUSTOM_CONFIG_NAME)
			{
				this._currentConfig = this.CustomConfig;
				this.ConfigName = name;

			}
			else if (name == NetworkSettings.CUSTOM_SSL_CONFIG_NAME)
			{
				this._currentConfig = this.CustomConfigSSL;
				this.ConfigName = name;
			}
			else
			{
				this._currentConfig = this._configurations.Where(sc => sc.ConfigName == name && sc.Enabled == true).FirstOrDefault();

				if (this._currentConfig != null)
				{
					this.ConfigName = name;

				}
				else
				{
					// when there are no valid configurations, then force to use the first valid configuration
					this._currentConfig = this._configurations.Where(sc => sc.Enabled == true).FirstOrDefault();
					this.ConfigName = this._currentConfig.ConfigName;
				}

			}

			this.Save();
		}


		public string LiveServicesIpOrDomain
		{
			get
			{
				if (!this.Ssl)
				{
					return this.LiveServicesServerIp;
				}
				else {
					var index = LiveServicesServerUrl.LastIndexOf(":");
					if (index < 6)
					{
						if (LiveServicesServerUrl.EndsWith("/"))
						{
							index = LiveServicesServerUrl.Length - 1;
						}
						else
						{
							index = LiveServicesServerUrl.Length;
						}
					}
					return LiveServicesServerUrl.Substring("https://".Length, index - "https://".Length);
				}
			}
		}


	}



	/// <summary>
	/// Plain data for one server. Clone uses MemberwiseClone, and every member is a string, int or
	/// bool, so the copy shares nothing that can change.
	/// </summary>
	public class ServerConfig
	{
		public string ConfigName { get; set; }
		public string LiveServicesServerUrl { get; set; }
		public string LiveServicesServerIp { get; set; }




		public int PeerTrackingPort { get; set; }
		public int PeerTrackingUdpPort { get; set; }
		public int MapAnnotationsPort { get; set; }
		public int AnnotationPort { get; set; }
		public int AwesPort { get; set; }


		public bool Enabled { get; set; }
		public bool Ssl { get; set; }


		public string VideoServerHostname { get; set; }
		public string NotamUpdateUrl { get; set; }
		public string OAuth2AuthorityUrl { get; set; }
		public string SingleSignOnIdpAlias { get; set; }

		public ServerConfig Clone()
		{
			return (ServerConfig)this.MemberwiseClone();
		}
	}
}
