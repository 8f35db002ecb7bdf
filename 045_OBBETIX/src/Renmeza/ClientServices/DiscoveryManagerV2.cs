/*
 * Resolves service endpoint URLs. On first use it gets a bearer token and a discovery URL from the
 * TC client, using credentials from the supplied getter. It then downloads a JSON list of services
 * with their addresses and endpoint paths, and builds a lookup table keyed by lowercase service
 * name. GetAddress triggers this setup lazily and then joins a service's primary address with a
 * named endpoint path, substituting {key} placeholders. GetAuth caches the token holder and is
 * handed to network requests as a callback, including the discovery download itself. Status moves
 * NotReady, GettingReady, Ready under a lock, and OnReady is invoked when Ready is reached.
 */
using Garvelin.Components.Common.Extensions;
using Renmeza.ClientServices.TransportJson;
using Renmeza.ServiceInterface;
using Talnotix.Core;
using Talnotix.Core.Extensions;
using Garvelin.Components.Common;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;

namespace Renmeza.ClientServices
{
    [Obsolete("Will be removed soon. Use Garvelin.Components.Microservice.IDiscoveryService implementation instead.")]
    public class DiscoveryManagerV2 : ITalnotixDiscoveryManager
    {
        /// <summary>
        /// Per-service entry. Name keeps the casing of the JSON entry that created it, while
        /// Primary and Addresses are lowercased. If a service name appears in several JSON entries,
        /// they merge into one ServiceInfo, and Primary ends up as the first address of the last
        /// such entry.
        /// </summary>
        private class ServiceInfo
        {
            public string Name;
            public string Primary;
            public HashSet<string> Addresses = new HashSet<string>();
            public Dictionary<string, string> Endpoints = new Dictionary<string, string>();
        }

        private enum Status { NotReady = 0, GettingReady, Ready }

        /// <summary>
        /// _statusLock serializes initialization attempts; _addressesLock guards swapping and
        /// reading the _services table.
        /// </summary>
        private object _statusLock = new object();
        private object _addressesLock = new object();
        private readonly ITalnotixContext _actx;
        /// <summary>
        /// Replaced as a whole by InitAddresses rather than edited in place, so a reader holding
        /// _addressesLock sees either the old table or the complete new one.
        /// </summary>
        private Dictionary<string, ServiceInfo> _services = new Dictionary<string, ServiceInfo>();

        /// <summary>
        /// Item1 and Item2 of the returned tuple are passed as the two arguments of GetToken.
        /// </summary>
        private readonly Func<Tuple<string, string>> _credGetter;
        private Status _status;
        /// <summary>
        /// Latest token response, overwritten on every GetAuth fetch even when validation then
        /// fails; Init reads ConfigDiscoveryUrl from it.
        /// </summary>
        private TalnotixGetTokenResponse _info;
        /// <summary>
        /// Cached auth holder returned by GetAuth(false); set by a successful GetAuth and again
        /// once the discovery reply passes the error check.
        /// </summary>
        private TalnotixAuthHolder _auth;
        public Action OnReady { get; set; }
        /// <summary>
        /// Reads _status without taking the lock.
        /// </summary>
        public bool IsReady { get { return _status == Status.Ready; } }
        public string Tag { get; }
        public bool DebugModule { get; set; }

        public DiscoveryManagerV2(ITalnotixContext actx, Func<Tuple<string, string>> credGetter, string tag = "DiscoMgr")
        {
            _actx = actx ?? throw new ArgumentException();
            _credGetter = credGetter ?? throw new ArgumentException();
            Tag = tag;
            _actx.ValidateService<ITalnotixNetworkManager>();
            _actx.ValidateService<ITalnotixJsonManager>();
            _actx.ValidateService<ITalnotixTcClient>();
        }

        /// <summary>
        /// Returns early without locking once Ready. Otherwise, concurrent callers queue on
        /// _statusLock, and a caller entering after another thread succeeded finds Ready and does
        /// nothing.
        /// </summary>
        private void Init()
        {
            if (_status == Status.Ready) return;

            //beware! this can be pretty slow!
            try
            {
                lock (_statusLock)
                {
                    if (_status == Status.NotReady)
                    {
                        _status = Status.GettingReady;
                        // An unreachable network logs a warning and leads to the reset below, so
                        // the next call tries again.
                        if (_actx.GetNetManager().IsReachable())
                        {
                            //get auth -> get disco url
                            var auth = GetAuth(false);
                            if (auth != null && _info != null)
                            {
                                _actx.Info($"GetAuth OK with token: {_info.Token?.Length}, url: {_info.ConfigDiscoveryUrl}", Tag);
                                //hit disco url -> get addr list
                                var json = _actx.GetNetManager().SendRequest(_info.ConfigDiscoveryUrl, null, HttpMethod.Get, GetAuth);
                                if (!string.IsNullOrEmpty(json))
                                {
                                    // The check is case-insensitive: a reply beginning with
                                    // {"code" is treated as an error object. Example: a reply
                                    // starting {"Code":401 is logged as an error, and the status
                                    // drops back to NotReady.
                                    if (!json.ToLower().StartsWith("{\"code\""))
                                    {
                                        _auth = auth;
                                        //parse addr list
                                        if (InitAddresses(json))
                                        {
                                            _actx.Info($"DiscoveryUrl  OK, count: {_services.Count}", Tag);
                                            _status = Status.Ready;
                                            // Handlers run while _statusLock is held, so other
                                            // threads calling Init wait until the handler returns.
                                            OnReady?.Invoke();
                                        }
                                        else
                                        {
                                            _actx.Error("Discovery failed to init: " + json, Tag);
                                        }
                                    }
                                    else
                                    {
                                        _actx.Error("DiscoveryUrl returned error: " + json, Tag);
                                    }
                                }
                                else
                                {
                                    _actx.Error("DiscoveryUrl returned null/empty json", Tag);
                                }
                            }
                            else
                            {
                                _actx.Error("GetAuth failed to validate info", Tag);
                            }
                        }
                        else
                        {
                            _actx.Warn("called when not reachable", Tag);
                        }
                    }
                    // When an attempt returns without reaching Ready, the status goes back to
                    // NotReady so a later GetAddress or EnsureInit tries again.
                    if (_status == Status.GettingReady)
                    {
                        //previous attempt failed - retry later
                        _status = Status.NotReady;
                    }
                }
            }
            catch (Exception x)
            {
                // Exceptions are reported under the name "EnsureInit", whichever public method
                // triggered the initialization.
                if (!_actx.HandleUnexpected("EnsureInit", x, Tag)) { throw; }
            }
        }

        /// <summary>
        /// Builds a fresh table from the JSON and swaps it in only when the list has at least one
        /// entry. A zero-entry list logs an error and leaves the previous table in place. If
        /// deserialization yields null, Count throws, and the exception reaches Init's catch.
        /// </summary>
        private bool InitAddresses(string json)
        {
            bool result = false;
            var list = _actx.GetJson().DeserializeObject<List<DiscoveryServiceAddress>>(json);
            if (list.Count > 0)
            {
                var services = new Dictionary<string, ServiceInfo>();
                foreach (var addr in list)
                {
                    // Service keys are lowercased so GetAddress lookups ignore case; endpoint
                    // names below are not, so they stay case-sensitive.
                    var name = addr.Name.ToLowerInvariant();
                    if (!services.TryGetValue(name, out var info))
                    {
                        info = new ServiceInfo { Name = addr.Name };
                        services.Add(name, info);
                    }
                    var first = true;
                    foreach (var maybeAlias in addr.Addresses)
                    {
                        var alias = maybeAlias.ToLowerInvariant();
                        if (first)
                        {
                            info.Primary = alias;
                            first = false;
                        }
                        if (!info.Addresses.Contains(alias))
                        {
                            info.Addresses.Add(alias);
                        }
                        else
                        {
                            _actx.Warn("Ignored repeat address for name: '" + addr.Name + "', address: " + maybeAlias, Tag);
                        }
                    }
                    foreach (var endp in addr.Endpoints)
                    {
                        var endpName = endp.Name;
                        // On a duplicate endpoint name, the first path is kept and later ones only
                        // produce a warning.
                        if (!info.Endpoints.ContainsKey(endpName))
                        {
                            info.Endpoints.Add(endpName, endp.Path);
                        }
                        else
                        {
                            _actx.Warn("Ignored repeat endpoint for name: '" + addr.Name + "', endpoint: " + endp.Name, Tag);
                        }
                    }
                }
                // The swap and the true result happen under the same lock that GetAddress takes
                // for lookups.
                lock (_addressesLock)
                {
                    _services = services;
                    result = true;
                    if (DebugModule)
                    {
                        LogAddressesInfo();
                    }
                }
            }
            else
            {
                _actx.Error("json has zero entries: " + json, Tag);
            }
            return result;
        }

        private void LogAddressesInfo()
        {
            foreach (var keyPair in _services)
            {
                var info = keyPair.Value;
                if (info.Addresses != null)
                {
                    foreach (var address in info.Addresses)
                    {
                    }
                }
                if (info.Endpoints != null)
                {
                    foreach (var kp in info.Endpoints)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Public way to run initialization ahead of the first GetAddress; it has the same retry
        /// behaviour, since it only calls Init.
        /// </summary>
        public void EnsureInit()
        {
            Init();
        }

        /// <summary>
        /// Returns null after logging an error whenever the service, its primary address or the
        /// endpoint is missing or blank, or when discovery is not ready. The result is plain
        /// concatenation of Primary and the substituted path, so any separating slash must come
        /// from the discovery data. Example: Primary "P" and path "/x/{assetId}" with assetId 7
        /// give "P/x/7".
        /// </summary>
        public string GetAddress(string microserviceKey, string endpointName, NameValueCollection endpointParams = null)
        {
            _actx.ValidateParamStr(microserviceKey, nameof(microserviceKey));
            _actx.ValidateParamStr(endpointName, nameof(endpointName));

            string result = null;
            Init();
            try
            {
                // Checked after Init, which may have just failed; an unready state yields null and
                // no exception.
                if (_status == Status.Ready)
                {
                    var key = microserviceKey.ToLowerInvariant();
                    lock (_addressesLock)
                    {
                        if (_services.TryGetValue(key, out var info))
                        {
                            if (!string.IsNullOrWhiteSpace(info.Primary))
                            {
                                if (info.Endpoints.TryGetValue(endpointName, out var path))
                                {
                                    if (!string.IsNullOrWhiteSpace(path))
                                    {
                                        path = CheckReplaceEndpointParams(endpointParams, path);
                                        result = info.Primary + path;
                                    }
                                    else
                                    {
                                        _actx.Error("endpoint blank: " + microserviceKey + ", " + endpointName, Tag);
                                    }
                                }
                                else
                                {
                                    _actx.Error("no such endpoint: " + microserviceKey + ", " + endpointName, Tag);
                                }
                            }
                            else
                            {
                                _actx.Error("no primary address: " + microserviceKey, Tag);
                            }
                        }
                        else
                        {
                            _actx.Error("no service entry for: " + microserviceKey, Tag);
                        }
                    }
                }
                else
                {
                    _actx.Error("disco not ready: " + microserviceKey + ", " + endpointName, Tag);
                }
            }
            catch (Exception x)
            {
                if (!_actx.HandleUnexpected("GetAddress", x, Tag)) { throw; }
            }
            return result;
        }

        /// <summary>
        /// Replaces every "{key}" with its value as given, with no encoding. Keys not present in
        /// the path are ignored, and placeholders with no matching key remain in the URL. A key
        /// holding several values inserts them comma-joined, as NameValueCollection's indexer
        /// returns them.
        /// </summary>
        private string CheckReplaceEndpointParams(NameValueCollection endpointParams, string path)
        {
            if (endpointParams != null)
            {
                foreach (var key in endpointParams.AllKeys)
                {
                    var val = endpointParams[key];
                    path = path.Replace("{" + key + "}", val);
                }
            }
            return path;
        }

        /// <summary>
        /// Without reauthentication, any cached holder is returned immediately. Otherwise, a new
        /// token is fetched and accepted only if both a token and a discovery URL are present. A
        /// failed fetch returns null but leaves the previous _auth cached.
        /// </summary>
        public TalnotixAuthHolder GetAuth(bool reauthentiate = false)
        {
            if (!reauthentiate && _auth != null) return _auth;
            TalnotixAuthHolder result = null;
            try
            {
                if (_credGetter != null)
                {
                    var credentials = _credGetter.Invoke();
                    _info = _actx.GetTcClient().GetToken(credentials.Item1, credentials.Item2);
                    if (_info != null)
                    {
                        if (!string.IsNullOrWhiteSpace(_info.ConfigDiscoveryUrl))
                        {
                            if (!string.IsNullOrWhiteSpace(_info.Token))
                            {
                                // Only a holder built here is cached; the Bearer kind is fixed
                                // regardless of the response.
                                result = new TalnotixAuthHolder(TalnotixAuthKind.Bearer, _info.Token);
                                _auth = result;
                                _actx.Info("auth info OK", Tag);
                            }
                            else
                            {
                                _actx.Error("auth info has no token", Tag);
                            }
                        }
                        else
                        {
                            _actx.Error("auth info has no discovery url", Tag);
                        }
                    }
                    else
                    {
                        _actx.Error("auth info null", Tag);
                    }
                }
                else
                {
                    _actx.Error("no cred getter", Tag);
                }
            }
            catch (Exception x)
            {
                if (!_actx.HandleUnexpected("GetAuth", x, Tag)) { throw; }
            }
            return result;
        }
    }
}
