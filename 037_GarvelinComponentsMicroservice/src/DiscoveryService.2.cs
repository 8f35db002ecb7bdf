using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.Extensions;
using Renmeza.ServiceInterface;
using Talnotix.Core;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Components.Microservice
{
    /// <summary>
    /// Resolves microservice endpoint addresses from a cache filled once from the discovery
    /// service, and supplies the access token for requests.
    /// </summary>
    public class DiscoveryService : IDiscoveryService, ITalnotixDiscoveryManager
    {
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly ITalnotixNetworkManager _networkManager;
        private readonly ITalnotixJsonManager _jsonSerialiser;
        private readonly ITalnotixLogManager _logger;
        private readonly IThunderCloudWebClient _webClient;
        private readonly IXmlSerialisationService _xmlSerialiser;

        /// <summary>
        /// Keyed by lower-cased microservice name; only read or written while holding the
        /// semaphore.
        /// </summary>
        private readonly IDictionary<string, MicroserviceConfig> _microserviceConfigCache;
        /// <summary>
        /// One permit, so only one caller fills or reads the cache at a time and the discovery
        /// service is asked once.
        /// </summary>
        private readonly SemaphoreSlim _resolveEndpointSemaphore;

        public DiscoveryService(ITalnotixSettingsManager settingsManager, IThunderCloudWebClient webClient,
            IXmlSerialisationService xmlSerialiser, ITalnotixNetworkManager networkManager,
            ITalnotixLogManager logManager, ITalnotixJsonManager jsonSerialiser)
        {
            _settingsManager = settingsManager;
            _webClient = webClient;
            _xmlSerialiser = xmlSerialiser;
            _networkManager = networkManager;
            _logger = logManager;
            _jsonSerialiser = jsonSerialiser;

            _microserviceConfigCache = new Dictionary<string, MicroserviceConfig>();
            _resolveEndpointSemaphore = new SemaphoreSlim(1, 1);
        }

        #region IDiscoveryService

        /// <summary>
        /// Returns null when the main server call fails or gives no discovery address; the failure
        /// is logged here.
        /// </summary>
        public async Task<string> GetDiscoveryServiceUrl(CancellationToken cancellationToken)
        {
            var webServiceConfigDto = await GetWebServiceConfig(cancellationToken);
            if (string.IsNullOrEmpty(webServiceConfigDto?.DiscoveryServiceUrl))
            {
                _logger.LogError<DiscoveryService>(exception: null, message: "Failed to get dicovery service Url");
                return null;
            }
            return webServiceConfigDto.DiscoveryServiceUrl;
        }

        public Task<string> ResolveEndpointUrl(string microserviceName, string endpointName, CancellationToken cancellationToken)
        {
            return ResolveEndpointUrl(microserviceName, endpointName, null, cancellationToken);
        }

        public async Task<string> ResolveEndpointUrl(string microserviceName, string endpointName, NameValueCollection endpointParams, CancellationToken cancellationToken)
        {
            // Null rather than an exception lets callers treat a missing name like an unknown
            // service.
            if (string.IsNullOrEmpty(microserviceName) || string.IsNullOrEmpty(endpointName))
            {
                return null;
            }

            // Checked before taking the semaphore, so offline calls neither wait nor try to fill
            // the cache.
            if (!_settingsManager.HasInternetConnection)
            {
                return null;
            }

            try
            {
                // Awaited inside the try, so the finally releases even when the wait itself never
                // gave a permit; the cancellation token is not passed to the wait.
                await _resolveEndpointSemaphore.WaitAsync();

                string endpointUrl = null;

                // An empty cache means not yet filled, so a failed or empty fetch leads to another
                // fetch on the next call.
                if (_microserviceConfigCache.Count == 0)
                {
                    // cache not populated yet, so do it now
                    var configs = await GetMicroserviceConfigs(cancellationToken);
                    foreach (var microserviceConfig in configs)
                    {
                        // The first config for a name wins; later ones with the same name are only
                        // logged.
                        if (!_microserviceConfigCache.ContainsKey(microserviceConfig.Name.ToLowerInvariant()))
                        {
                            _microserviceConfigCache.Add(microserviceConfig.Name.ToLowerInvariant(),
                                microserviceConfig);
                        }
                        else
                        {
                            // duplicate service so log it
                            _logger.LogDebug<DiscoveryService>(exception: null, message: $"Duplicate microservice config, microserviceName={microserviceConfig.Name}");
                        }

                        // does the endpoint we're resolving match this config?
                        if (microserviceConfig.Name.Equals(microserviceName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A missing endpoint gives a null path, so the result is just the
                            // service address; a missing service leaves the URL null.
                            endpointUrl = microserviceConfig.Url + microserviceConfig.GetEndpointPath(endpointName);
                        }
                    }

                    LogMicroserviceConfigs(_microserviceConfigCache.Select(kvp => kvp.Value).ToList());
                    // Set even when no configs came back, so ready only means a fill was
                    // attempted.
                    IsReady = true;
                    OnReady?.Invoke();
                }
                else
                {
                    if (_microserviceConfigCache.TryGetValue(microserviceName.ToLowerInvariant(),
                        out var microserviceConfig))
                    {
                        endpointUrl = microserviceConfig.Url + microserviceConfig.GetEndpointPath(endpointName);
                    }
                }

                // Substitution runs on both the first-fill and cached paths.
                if (!string.IsNullOrEmpty(endpointUrl))
                {
                    // Sort out any URL substitutions
                    endpointUrl = ReplaceEndpointUrlParams(endpointParams, endpointUrl);
                }
                return endpointUrl;
            }
            catch (Exception ex)
            {
                _logger.LogError<DiscoveryService>(exception: ex, message: $"Failed to resolve Url for microserviceName={microserviceName}, endpointName={endpointName}");
                return null;
            }
            finally
            {
                _resolveEndpointSemaphore.Release();
            }
        }

        public bool IsReady { get; private set; }

        public Action OnReady { get; set; }

        #endregion IDiscoveryService

        #region ITalnotixDiscoveryManager

        /// <summary>
        /// Uses placeholder names that match no service; the call only forces the cache to be
        /// filled.
        /// </summary>
        public void EnsureInit()
        {
            GetAddress("initMicroserviceConfigs", "initMicroserviceEndpointConfigs", null);
        }

        /// <summary>
        /// Blocks the caller until resolving ends; Task.Run keeps the await off the caller's
        /// synchronisation context to avoid deadlock.
        /// </summary>
        public string GetAddress(string microserviceKey, string endpointName, NameValueCollection endpointParams)
        {
            return Task.Run(() => ResolveEndpointUrl(microserviceKey, endpointName, endpointParams, CancellationToken.None)).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The flag is ignored; every call fetches the token from the main server again.
        /// </summary>
        public TalnotixAuthHolder GetAuth(bool reauthentiate)
        {
            // returns the legacy auth token
            return Task.Run(() => GetLegacyAuthHolder(CancellationToken.None)).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        #endregion ITalnotixDiscoveryManager

        #region Legacy

        /// <summary>
        /// The response is zipped XML; any failure, including a bad response, is logged and returns
        /// null. The cancellation token is not passed to the download.
        /// </summary>
        public async Task<WebServiceConfigDTO> GetWebServiceConfig(CancellationToken cancellationToken)
        {
            try
            {
                string webServiceConfigUrl = _settingsManager.BaseServerUrl + "GetAuthenticationToken.ashx";
                var response = await _webClient.ObbetixDownloadData(webServiceConfigUrl, null, null, false,
                    default(CancellationToken), null);
                response.ThrowIfError();

                var xmlPacked = response.Data;
                var xmlUnpacked = ZipUtility.UnzipContent(xmlPacked);

                return _xmlSerialiser.DeserialiseFromString<WebServiceConfigDTO>(xmlUnpacked, false);
            }
            catch (Exception ex)
            {
                _logger.LogError<DiscoveryService>(exception: ex, message: "Failed to get Web service config");
                return null;
            }
        }

        /// <summary>
        /// Every failure returns an empty list, which leaves the cache empty so the next resolve
        /// tries again.
        /// </summary>
        private async Task<IEnumerable<MicroserviceConfig>> GetMicroserviceConfigs(CancellationToken cancellationToken)
        {
            string discoveryServiceUrl = await GetDiscoveryServiceUrl(cancellationToken);
            if (string.IsNullOrEmpty(discoveryServiceUrl))
            {
                _logger.LogError<DiscoveryService>(exception: null, message: "Failed to get microservice configs due to null discovery service Url");
                return new List<MicroserviceConfig>();
            }
            var jsonStr = _networkManager.SendRequest(discoveryServiceUrl, null, HttpMethod.Get,
                    canReauth => GetLegacyAuthHolder(cancellationToken).ConfigureAwait(false).GetAwaiter().GetResult());
            if (string.IsNullOrEmpty(jsonStr))
            {
                _logger.LogError<DiscoveryService>(exception: null, message: "Failed to get microservice configs due to unexpected response from discovery service");
                return new List<MicroserviceConfig>();
            }
            // A body starting with a "code" field is treated as an error object, not a service
            // list.
            if (jsonStr.ToLower().StartsWith("{\"code\""))
            {
                _logger.LogError<DiscoveryService>(exception: null, message: $"Failed to get microservice configs due to error returned from discovery service: {jsonStr}");
                return new List<MicroserviceConfig>();
            }
            var microserviceConfigDtos = _jsonSerialiser.DeserializeObject<List<MicroserviceConfigDTO>>(jsonStr);

            var configs = microserviceConfigDtos.ToMicroserviceConfig(_logger);
            return configs;
        }

        private async Task<TalnotixAuthHolder> GetLegacyAuthHolder(CancellationToken cancellationToken)
        {
            var webServiceConfigDto = await GetWebServiceConfig(cancellationToken);
            if (string.IsNullOrEmpty(webServiceConfigDto?.AccessToken))
            {
                _logger.LogError<DiscoveryService>(exception: null, message: "Failed to get microservice access token");
                return null;
            }
            return new TalnotixAuthHolder(TalnotixAuthKind.GarvelinToken, webServiceConfigDto.AccessToken);
        }

        #endregion Legacy

        #region Private

        /// <summary>
        /// Replaces each "{key}" with its value, e.g. "api/{id}" with id=5 gives "api/5";
        /// placeholders without a key stay as they are.
        /// </summary>
        private string ReplaceEndpointUrlParams(NameValueCollection endpointParams, string url)
        {
            if (endpointParams != null)
            {
                foreach (string key in endpointParams.AllKeys)
                {
                    var value = endpointParams[key];
                    url = url.Replace("{" + key + "}", value);
                }
            }
            return url;
        }

        private void LogMicroserviceConfigs(IEnumerable<MicroserviceConfig> configs)
        {
            foreach (var microserviceConfig in configs)
            {
                _logger.LogDebug<DiscoveryService>(exception: null, message: $"'{microserviceConfig.Name}'");
                _logger.LogDebug<DiscoveryService>(exception: null, message: $"'{microserviceConfig.Name}' -> {microserviceConfig.Url}");
                foreach (var endpointDict in microserviceConfig.Endpoints)
                {
                    _logger.LogDebug<DiscoveryService>(exception: null, message: $"'{microserviceConfig.Name}' -> '{endpointDict.Key}' -> {endpointDict.Value}");
                }
            }
        }

        #endregion Private
    }
}
