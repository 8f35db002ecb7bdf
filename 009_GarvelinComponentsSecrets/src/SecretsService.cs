/*
 * Loads named secrets once from a remote endpoint and serves them from an in-memory dictionary.
 * Prepare or GetSecret calls PrepareInternal, which under a lock marks a load as running and has
 * EnsureCache launch a task through the task launcher. That task runs LoadCache, which checks
 * connectivity and foreground state and resolves the endpoint URL through discovery;
 * FetchAndCacheSecrets then sends an authorized GET and stores each valid key/value pair. On
 * failure the task waits 30 s and tries again unless a newer load started meanwhile; after a
 * success _isPrepared stays true and no further load is made. Failures are logged through
 * LogNoRepeat so identical consecutive errors appear once.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Services;
using Garvelin.Components.Microservice;
using Garvelin.Components.Network;

namespace Garvelin.Components.Secrets
{
    public class SecretsService : ISecretsService
    {
        private readonly ITalnotixLogManager _logger;
        private readonly IAppLifecycleEventsSource _lifecycle;
        private readonly IDiscoveryService _discoveryService;
        private readonly INetworkStatusService _networkStatusService;
        private readonly IObbetixWebClient _webClient;
        private readonly IOidcCredentialsStorage _credentialsStorage;
        private readonly ITaskLauncherService _taskLauncher;
        private readonly ITalnotixJsonManager _json;

        /// <summary>
        /// Secret values by name, written only by FetchAndCacheSecrets and read by GetSecret;
        /// entries are added or overwritten, never removed.
        /// </summary>
        private readonly Dictionary<string, string> _cache;

        /// <summary>
        /// Set while a load is running, so repeated calls start no second load.
        /// </summary>
        private volatile bool _isPreparing;
        /// <summary>
        /// Set once a load succeeds and never cleared, which stops PrepareInternal from loading
        /// again.
        /// </summary>
        private volatile bool _isPrepared;
        public bool IsPrepared => _isPrepared;

        /// <summary>
        /// Counts the loads started; a retry goes on only if no newer load began during its wait.
        /// </summary>
        private volatile int _loadsStarted;

        private readonly object _prepareLock = new object();

        /// <summary>
        /// Last message written by LogNoRepeat; only an exact repeat of the immediately preceding
        /// message is suppressed, so A, A, B, A logs A, B, A.
        /// </summary>
        private string _lastLog;
        
        /// <summary>
        /// Wait before a failed load retries: 30 × 1000 = 30000 ms.
        /// </summary>
        private const int RetryIntervalMs = 30 * 1000; // 30s

        /// <summary>
        /// Service and endpoint names handed to the discovery service to resolve the secrets URL.
        /// </summary>
        private const string ServiceName = "garvelin.appsecret";
        private const string EndpointName = "get app secrets";

        public SecretsService(
            ITalnotixLogManager logger,
            IAppLifecycleEventsSource lifecycle,
            IDiscoveryService discoveryService,
            INetworkStatusService networkStatusService,
            IObbetixWebClient webClient,
            IOidcCredentialsStorage credentialsStorage,
            ITaskLauncherService taskLauncher,
            ITalnotixJsonManager json)
        {
            _logger = logger;
            _lifecycle = lifecycle;
            _discoveryService = discoveryService;
            _networkStatusService = networkStatusService;
            _webClient = webClient;
            _credentialsStorage = credentialsStorage;
            _taskLauncher = taskLauncher;
            _json = json;

            _cache = new Dictionary<string, string>();
        }
        
        public void Prepare()
        {
            PrepareInternal();
        }

        /// <summary>
        /// Starts a load if none has succeeded or is running, then reads _isPrepared straight away,
        /// so until the launched load has finished this returns string.Empty. Every failure (not
        /// prepared, unknown name, empty value) yields string.Empty with a log entry rather than
        /// null or an exception.
        /// </summary>
        public string GetSecret(string name)
        {
            PrepareInternal();

            if (!_isPrepared)
            {
                _logger.Log(TalnotixLogLevel.Warn, "Cannot get secret " + name + ": not prepared");
                return string.Empty;
            }
            
            if (!_cache.TryGetValue(name, out var result))
            {
                _logger.Log(TalnotixLogLevel.Error, "Cannot get secret " + name + ": name not found");
                return string.Empty;
            }
            
            if (string.IsNullOrEmpty(result))
            {
                _logger.Log(TalnotixLogLevel.Error, "Cannot get secret " + name + ": secret null");
                return string.Empty;
            }

            return result;
        }

        
        private void PrepareInternal()
        {
            // Unlocked fast path: once prepared or while a load runs, callers return without
            // taking the lock.
            if (_isPrepared || _isPreparing)
            {
                return;
            }

            lock (_prepareLock)
            {
                // Checked again under the lock so two callers that both passed the first check
                // cannot both start a load.
                if (_isPrepared || _isPreparing)
                {
                    return;
                }
                
                // Cleared again by the launched task when it finishes, whether the load succeeded
                // or failed.
                _isPreparing = true;

                EnsureCache();
            }
        }
        
        private void EnsureCache()
        {
            // Numbers this load; the closure keeps its own copy to compare after the retry wait.
            // Example: load 1 fails and waits, a GetSecret call starts load 2; when load 1 wakes,
            // 1 != 2 and it stops, leaving retries to load 2.
            var load = ++_loadsStarted;
            _taskLauncher.LaunchTask(async () => {

                    if (await LoadCache())
                    {
                        _logger.Log(TalnotixLogLevel.Info, string.Format("Got secrets OK, size {0}", _cache.Count));
                        // _isPrepared is set before _isPreparing is cleared, so a PrepareInternal
                        // check in between still sees one flag set and starts nothing.
                        _isPrepared = true;
                        _isPreparing = false;
                    }
                    else
                    {
                        // Cleared before the delay so a Prepare call during the 30 s wait can
                        // start a fresh attempt; that attempt then retries in place of this one.
                        _isPreparing = false;
                        await Task.Delay(RetryIntervalMs);
                        if (load == _loadsStarted)
                        {
                            PrepareInternal();
                        }
                    }
                });
        }
        
        /// <summary>
        /// Returns true only when every step succeeded; each exception is caught here and turned
        /// into a logged false, so the task in EnsureCache gets a result rather than an exception.
        /// </summary>
        private async Task<bool> LoadCache()
        {
            try
            {
                // Failing either the network or the foreground check goes through the
                // SecretsServiceException catch and so leads to a retry.
                if (!_networkStatusService.IsConnected)
                {
                    throw new SecretsServiceException("network unavailable");
                }

                if (_lifecycle.CurrentState != AppLifecycleState.Activated)
                {
                    throw new SecretsServiceException("app not foreground");
                }
                
                string url;
                // Discovery gets 3 s; if that cancellation surfaces as TaskCanceledException it is
                // logged as a timeout.
                using (var cts = new System.Threading.CancellationTokenSource(3000))
                {
                    url = await _discoveryService.ResolveEndpointUrl(ServiceName, EndpointName, cts.Token);
                }
                if (string.IsNullOrEmpty(url))
                {
                    throw new SecretsServiceException("no discovery url");
                }

                await FetchAndCacheSecrets(url);
                
                return true;
            }
            catch (SecretsServiceException ex)
            {
                LogNoRepeat(TalnotixLogLevel.Error, "SecretsService : " + ex.Message);
            }
            catch (TaskCanceledException)
            {
                LogNoRepeat(TalnotixLogLevel.Error, "SecretsService : timed out");
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its full ToString text, stack trace included.
                LogNoRepeat(TalnotixLogLevel.Error, string.Format("{0} : error: {1}", "SecretsService", ex));
            }

            return false;
        }
        
        
        /// <summary>
        /// Sends an authorized GET to the resolved URL, checks the reply and copies each usable
        /// key/value pair into _cache; any failure is thrown as SecretsServiceException for
        /// LoadCache to log.
        /// </summary>
        private async Task FetchAndCacheSecrets(string url)
        {
            var request = _webClient.CreateRequest(url);
            request.Method = "GET";
            
            // Reading stored credentials gets 1 s; a null credential or token stops the load
            // before any request is sent.
            using (var cts = new System.Threading.CancellationTokenSource(1000))
            {
                var creds = await _credentialsStorage.GetCredentials(cts.Token);
                if (creds == null || creds.AccessToken == null)
                {
                    throw new SecretsServiceException( "no auth");
                }
                var authHeaderVal = new AuthenticationHeaderValue("Bearer", creds.AccessToken);
                // The header value is written out as "Bearer <token>" from the scheme and
                // parameter.
                request.AddHeader("Authorization", authHeaderVal.Scheme + " " + authHeaderVal.Parameter);
            }

            IObbetixHttpWebResponse response;
            // The request itself gets a separate 3 s limit.
            using (var cts = new System.Threading.CancellationTokenSource(3000))
            {
                response = await _webClient.Send(request, cts.Token);
                if (response?.Content == null)
                {
                    throw new SecretsServiceException("response/content null");
                }
            }
            
            // Decoded before the status check so the body of a non-200 reply can go into the error
            // message.
            var jsonContent = Encoding.UTF8.GetString(response.Content);

            if (response.StatusCode != (int)HttpStatusCode.OK)
            {
                throw new SecretsServiceException(string.Format("response error: {0} : {1}", response.StatusCode, jsonContent));
            }

            if (string.IsNullOrEmpty(jsonContent))
            {
                throw new SecretsServiceException("response content empty");
            }
            
            // The body is expected to be a JSON array of objects with key and value fields.
            var secrets = _json.DeserializeObject<SecretsServiceResponse>(jsonContent);

            if (secrets == null)
            {
                throw new SecretsServiceException("response did not parse: " + jsonContent);
            }

            if (secrets.Count == 0)
            {
                throw new SecretsServiceException("response has no entries: " + jsonContent);
            }

            foreach (var pair in secrets)
            {
                // Entries lacking a key or value are skipped with a warning; the remaining entries
                // are still stored.
                if (string.IsNullOrEmpty(pair?.Key) || string.IsNullOrEmpty(pair?.Value))
                {
                    _logger.Log(TalnotixLogLevel.Warn, "Invalid secret entry ignored " + pair?.Key);
                    continue;
                }

                // A value wrapped in single quotes loses them; Trim removes every leading and
                // trailing quote, so ''x'' becomes x and a lone ' becomes empty and is skipped
                // below.
                var saneValue = (pair.Value.StartsWith("'") && pair.Value.EndsWith("'"))
                    ? pair.Value.Trim('\'')
                    : pair.Value;
                
                if (string.IsNullOrEmpty(saneValue))
                {
                    _logger.Log(TalnotixLogLevel.Warn,  "Blank secret entry ignored " + pair.Key);
                    continue;
                }
                
                // Indexer assignment, so a key repeated in the response keeps its last value.
                _cache[pair.Key] = saneValue;
            }
        }
        
        /// <summary>
        /// Logs the message unless it equals the previous LogNoRepeat message, so a load failing
        /// the same way on every 30 s retry is logged once.
        /// </summary>
        private void LogNoRepeat(TalnotixLogLevel level, string message)
        {
            if (_lastLog != message)
            {
                _logger.Log(level, message);
                _lastLog = message;
            }
        }
    }
}
