/*
 * Resolves microservice endpoint URLs from a service name, an optional endpoint name and optional
 * path parameters. It first downloads a zipped XML web service config from the base server URL,
 * which supplies both the discovery service URL and an access token. The discovery service is then
 * queried with that token wrapped as a bearer auth holder, and its JSON reply is translated into
 * MicroserviceConfig objects. The first ResolveEndpointUrl call that finds the cache empty fills
 * it, keyed by lowercased name, while a one-slot semaphore makes other callers wait, then sets
 * IsReady and invokes OnReady. GetAddresses only reads this cache, so it returns empty lists until
 * a resolve has filled it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.ThunderCloud.Client;

namespace Garvelin.Components.Microservice
{
    public partial class DiscoveryService: IDiscoveryService
    {
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly ITalnotixNetworkManager _networkManager;
        private readonly ITalnotixJsonManager _jsonSerialiser;
        private readonly ITalnotixLogManager _logger;
        private readonly IThunderCloudWebClient _webClient;
        private readonly IXmlSerialisationService _xmlSerialiser;
        /// <summary>
        /// Keys are lowercased service names, so lookups ignore case; only ResolveEndpointUrl fills
        /// it, and only while it is empty.
        /// </summary>
        private readonly IDictionary<string, MicroserviceConfig> _microserviceConfigCache;
        /// <summary>
        /// Initial and maximum count of one, so only one ResolveEndpointUrl runs its
        /// fill-and-lookup section at a time.
        /// </summary>
        private readonly SemaphoreSlim _resolveEndpointSemaphore;
        
        public DiscoveryService(ITalnotixSettingsManager settingsManager, 
            IThunderCloudWebClient webClient,
            IXmlSerialisationService xmlSerialiser,
            ITalnotixNetworkManager networkManager,
            ITalnotixLogManager logManager,
            ITalnotixJsonManager jsonSerialiser)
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

        /// <summary>
        /// Becomes true after the first cache fill attempt and is never set back to false here.
        /// </summary>
        public bool IsReady { get; private set; }

        /// <summary>
        /// Downloads the web service config again on every call; returns null and logs when the
        /// config or its discovery URL is missing.
        /// </summary>
        public async Task<string> GetDiscoveryServiceUrl(CancellationToken cancellationToken)
        {
            var webServiceConfig = await GetWebServiceConfig(cancellationToken);
            if (string.IsNullOrEmpty(webServiceConfig?.DiscoveryServiceUrl))
            {
                _logger.LogError<DiscoveryService>("Failed to get dicovery service Url", null, nameof(GetDiscoveryServiceUrl));
                return null;
            }

            return webServiceConfig.DiscoveryServiceUrl;
        }

        /// <summary>
        /// Returns a copy of the cached Urls list, or an empty list when the cache is empty, the
        /// name is empty or no entry matches; for example "Garvelin.User" is looked up as
        /// "garvelin.user".
        /// </summary>
        public List<string> GetAddresses(string name)
        {
            var addresses = new List<string>();
            if (_microserviceConfigCache.Count == 0)
            {
                _logger.LogError<DiscoveryService>($"{nameof(GetAddresses)} no cache", null, nameof(GetAddresses));
                return addresses;
            }

            if (string.IsNullOrEmpty(name))
            {
                _logger.LogError<DiscoveryService>($"{nameof(GetAddresses)} no name", null, nameof(GetAddresses));
                return addresses;
            }

            if (_microserviceConfigCache.TryGetValue(name.ToLowerInvariant(), out var microService))
            {
                addresses = microService.Urls?.ToList() ?? new List<string>();
            }

            return addresses;
        }

        /// <summary>
        /// Passes null parameters, so any "{key}" placeholders in the path are left as they are.
        /// </summary>
        public Task<string> ResolveEndpointUrl(string microserviceName, string endpointName, CancellationToken cancellationToken)
        {
            return ResolveEndpointUrl(microserviceName, endpointName, null, cancellationToken);
        }

        public async Task<string> ResolveEndpointUrl(string microserviceName, string endpointName, NameValueCollection endpointParams, CancellationToken cancellationToken)
        {
            // An empty name or no internet connection returns null straight away, before the
            // semaphore is taken.
            if (string.IsNullOrEmpty(microserviceName))
            {
                return null;
            }

            if (!_settingsManager.HasInternetConnection)
            {
                return null;
            }

            // The flag lets the finally block release only when WaitAsync succeeded; a cancelled
            // wait throws before the flag is set, is caught below and yields null.
            var semaphoreAcquired = false;
            try
            {
                await _resolveEndpointSemaphore.WaitAsync(cancellationToken);
                semaphoreAcquired = true;
                string endpointUrl = null;
                // If the fetch yields no configs, the cache stays empty, so the next call fetches
                // again and invokes OnReady again.
                if (_microserviceConfigCache.Count == 0)
                {
                    var configs = await GetMicroserviceConfigs(cancellationToken);
                    foreach (var config in configs)
                    {
                        // Names are compared after lowercasing, so two configs differing only in
                        // case count as duplicates and the first one is kept.
                        if (!_microserviceConfigCache.ContainsKey(config.Name.ToLowerInvariant()))
                        {
                            _microserviceConfigCache.Add(config.Name.ToLowerInvariant(), config);                            
                        }
                        else
                        {
                            _logger.LogDebug<DiscoveryService>(
                                $"Duplicate microservice config, microserviceName={config.Name}",
                                null, 
                                nameof(ResolveEndpointUrl));
                        }
                    }

                    IsReady = true;
                    OnReady?.Invoke();
                }
                
                if (_microserviceConfigCache.TryGetValue(microserviceName.ToLowerInvariant(), out var microservice))
                {
                    if (string.IsNullOrEmpty(endpointName))
                    {
                        endpointUrl = microservice.Url;
                    }
                    else
                    {
                        // GetEndpointPath returns null for an unknown endpoint, and concatenating
                        // null adds nothing, so the service's base Url comes back; a known path
                        // "/items" on base Url "X" gives "X/items".
                        endpointUrl = microservice.Url + microservice.GetEndpointPath(endpointName);
                    }
                }

                // endpointUrl stays null when the service is unknown or has no addresses, and then
                // no substitution is attempted.
                if (!string.IsNullOrEmpty(endpointUrl))
                {
                    endpointUrl = ReplaceEndpointUrlParams(endpointParams, endpointUrl);
                }
                return endpointUrl;
            }
            catch (Exception e)
            {
                // Any failure, including cancellation, is logged and turned into a null result
                // instead of propagating.
                _logger.LogError<DiscoveryService>(
                    $"Failed to resolve Url for microserviceName={microserviceName}, endpointName={endpointName}", e,
                    nameof(ResolveEndpointUrl));
                return null;
            }
            finally
            {
                if (semaphoreAcquired)
                {
                    _resolveEndpointSemaphore.Release();
                }
            }
        }
        
        /// <summary>
        /// Get the legacy authentication holder which contains the static token
        /// </summary>
        /// <returns></returns>
        public TalnotixAuthHolder GetAuth(bool reauthentiate)
        {
            // Runs GetLegacyAuthHolder on the thread pool and blocks the caller until it
            // completes; the result is null when no token could be obtained.
            return Task.Run(() => { return GetLegacyAuthHolder(CancellationToken.None); }).
                ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The handler name is appended directly to BaseServerUrl, so that setting must end with a
        /// path separator. The response is error-checked, unzipped and parsed as XML; any exception
        /// along the way is logged and gives null.
        /// </summary>
        public async Task<WebServiceConfigDTO> GetWebServiceConfig(CancellationToken cancellationToken)
        {
            try
            {
                var url = $"{_settingsManager.BaseServerUrl}GetAuthenticationToken.ashx";
                var response = await _webClient.ObbetixDownloadData(url);
                response.ThrowIfError();
                var unzippedData = ZipUtility.UnzipContent(response.Data);
                return _xmlSerialiser.DeserialiseFromString<WebServiceConfigDTO>(unzippedData);
            }
            catch (Exception e)
            {
                _logger.LogError<DiscoveryService>("Failed to get Web service config", e, nameof(GetWebServiceConfig));
                return null;
            }
        }

        /// <summary>
        /// Each failure path returns an empty list, never null, so the caching loop simply adds
        /// nothing. The auth callback ignores its force-refresh flag and downloads the web service
        /// config again each time it runs, blocking until the token is read.
        /// </summary>
        private async Task<IEnumerable<MicroserviceConfig>> GetMicroserviceConfigs(CancellationToken cancellationToken)
        {
            var discoveryServiceUrl = await GetDiscoveryServiceUrl(cancellationToken);
            if (string.IsNullOrEmpty(discoveryServiceUrl))
            {
                _logger.LogError<DiscoveryService>("Failed to get microservice configs due to null discovery service Url", null, nameof(GetMicroserviceConfigs));
                return new List<MicroserviceConfig>();
            }
                
            // Call service-discovery to query list of resolved endpoints. We want it always
            // to throw exception on errors to avoid hiding of network issues or service failures.
            var response = _networkManager.SendRequest(discoveryServiceUrl, null, HttpMethod.Get, 
                (forceRefresh) => { return Task.Run(() => GetLegacyAuthHolder(cancellationToken)).ConfigureAwait(false).GetAwaiter().GetResult(); });
            if (string.IsNullOrEmpty(response))
            {
                _logger.LogError<DiscoveryService>("Failed to get microservice configs due to unexpected response from discovery service", null, nameof(GetMicroserviceConfigs));
                return new List<MicroserviceConfig>();
            }

            // A body starting with {"code" (checked after lowercasing) is treated as an error
            // object rather than a list of configs.
            if (response.ToLower().StartsWith("{\"code\""))
            {
                _logger.LogError<DiscoveryService>($"Failed to get microservice configs due to error returned from discovery service: {response}", null, nameof(GetMicroserviceConfigs));
                return new List<MicroserviceConfig>();
            }
            
            // Entries that fail to translate are dropped and logged by the translator, so the
            // result can be shorter than the JSON list.
            return _jsonSerialiser.DeserializeObject<List<MicroserviceConfigDTO>>(response).ToMicroserviceConfig(_logger);
        }

        /// <summary>
        /// Returns null when the config download fails or has an empty token; otherwise a bearer
        /// holder carrying that token.
        /// </summary>
        private async Task<TalnotixAuthHolder> GetLegacyAuthHolder(CancellationToken cancellationToken)
        {
            var webServiceConfig = await GetWebServiceConfig(cancellationToken);
            if (string.IsNullOrEmpty(webServiceConfig?.AccessToken))
            {
                _logger.LogError<DiscoveryService>("Failed to get microservice access token", null, nameof(GetLegacyAuthHolder));
                return null;
            }

            return new TalnotixAuthHolder(TalnotixAuthKind.Bearer, webServiceConfig.AccessToken);
        }

        /// <summary>
        /// Replaces every "{key}" occurrence with its value: with key "id" mapped to "42",
        /// "/items/{id}" becomes "/items/42". Keys that are absent from the URL change nothing, and
        /// placeholders without a matching key stay in the URL.
        /// </summary>
        private string ReplaceEndpointUrlParams(NameValueCollection endpointParams, string url)
        {
            if (endpointParams == null)
            {
                return url;
            }

            foreach (var key in endpointParams.AllKeys)
            {
                var value = endpointParams[key];
                url = url.Replace("{" + key + "}", value);
            }
            
            return url;
        }
        
        /// <summary>
        /// Writes each config's name, base URL and every endpoint name and path at debug level.
        /// </summary>
        private void LogMicroserviceConfigs(IEnumerable<MicroserviceConfig> configs)
        {
            foreach (var c in configs)
            {
                _logger.LogDebug<DiscoveryService>($"'{c.Name}'", null, nameof(LogMicroserviceConfigs));
                _logger.LogDebug<DiscoveryService>($"'{c.Name}' -> {c.Url}", null, nameof(LogMicroserviceConfigs));
                foreach (var kvp in c.Endpoints)
                {
                    _logger.LogDebug<DiscoveryService>($"'{c.Name}' -> '{kvp.Key}' -> {kvp.Value}", null, nameof(LogMicroserviceConfigs));
                }
            } 
        }
    }
}
