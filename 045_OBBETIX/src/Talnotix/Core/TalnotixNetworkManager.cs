/*
 * Runs blocking HTTP calls, keeping one reusable client per lowercased host, made by a swappable
 * factory under a lock. SendRequest fetches text, or hands raw bytes and headers to an extras
 * object. PostApi, DeleteApi and PatchApi go through ExecuteApiRequest, which sends an optional
 * JSON body and returns the status and text. Both paths check reachability, attach auth to each
 * request, make at most two attempts, and ask authGetter again with true after a 401. Each public
 * call waits on a pool task, and failures are logged through the context, whose HandleUnexpected
 * decides whether an exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Talnotix.Core;
using Garvelin.Components.Common;
using OBBETIX.Standard.RESTServices.Extensions;

namespace Talnotix.Core
{
    public class TalnotixNetworkManager : ITalnotixNetworkManager
    {
        #region private member variables
        
        /// <summary>
        /// Shared context for logging, parameter validation and JSON serialization, and for the
        /// HandleUnexpected decision on whether an exception is rethrown.
        /// </summary>
        private readonly ITalnotixContext _actx;
        /// <summary>
        /// Optional; when it is null, IsReachable always reports true.
        /// </summary>
        private readonly Func<bool> _reachabilityGetter;
        /// <summary>
        /// Builds the client for each new host; when none is given, the constructor falls back to
        /// DefaultHttpClientGetter.
        /// </summary>
        private readonly Func<ITalnotixHttpClient> _httpClientGetter;
        /// <summary>
        /// Guards the check-then-add in GetOrCreateHttpClient, so two threads asking for the same
        /// host get one client.
        /// </summary>
        private object _hostClientsLock = new object();
        /// <summary>
        /// Keyed by lowercased host only. Entries are only added, so each client lives as long as
        /// this manager and is reused by every request to that host.
        /// </summary>
        private readonly Dictionary<string, ITalnotixHttpClient> _hostClients;
        /// <summary>
        /// Total attempts, counting the first: tryCount starts at 1 and the loops stop once it
        /// would pass 2, so a request is sent at most twice.
        /// </summary>
        private const int MAX_RETRY = 2;

        #endregion

        // NOTE, REACHABLITY IS MANAGED SOLELY BY THE NETWORK APP CONTROLLER, ALTHOUGH THE LIB DEPENDENT CAN USE THE GETTER (OUR NETWORK IS STUPID)
        // SO IS NOT OBSERVING REACHABILITY STUFF IN HERE
        #region constructors

        public TalnotixNetworkManager(ITalnotixContext actx, Func<bool> reachabilityGetter = null, Func<ITalnotixHttpClient> httpClientGetter = null, string tag = "NetMgr")
        {
            // The context is required because every path logs through it; the reachability getter
            // and the client factory may be null.
            _actx = actx ?? throw new ArgumentException();
            _reachabilityGetter = reachabilityGetter;
            _httpClientGetter = httpClientGetter ?? DefaultHttpClientGetter;
            Tag = tag;

            _hostClients = new Dictionary<string, ITalnotixHttpClient>();
        }

        #endregion
        #region private functions
        
        /// <summary>
        /// Result of ExecuteApiRequest before it reaches callers: the status, the success flag and
        /// the decoded body of the last reply.
        /// </summary>
        private class TalnotixResponseMessage
        {
            public HttpStatusCode StatusCode { get; set; }
            public bool IsSuccessStatusCode { get; set; }
            public string Content { get; set; }

            /// <summary>
            /// Puts Content in ResultData on success and in ErrorData otherwise, so only one of
            /// them is set; for example, a 404 body ends up as ErrorData.
            /// </summary>
            public ITalnotixResponse ToResponse()
            {
                var response = new TalnotixResponse { IsSuccess = IsSuccessStatusCode };

                if (IsSuccessStatusCode)
                {
                    response.ResultData = Content;
                }
                else
                {
                    response.ErrorData = Content;
                }

                return response;

            }
        }

        private class TalnotixResponse : ITalnotixResponse
        {
            public bool IsSuccess { get; set; }
            public string ErrorData { get; set; }
            public string ResultData { get; set; }
        }

        /// <summary>
        /// The client's own timeout is turned off, so only the per-attempt CancellationTokenSource
        /// limits a request; with a timeoutMs of -1 nothing times out.
        /// </summary>
        private ITalnotixHttpClient DefaultHttpClientGetter() => new RealHttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        // internal wrapper so we can mock stuff
        private class RealHttpClient : HttpClient, ITalnotixHttpClient
        {
            /// <summary>
            /// Auth is set on the one request, not on the client shared by every caller of the
            /// host; an auth of any other kind sends no Authorization header.
            /// </summary>
            public void ProcessAuth(HttpRequestMessage request, TalnotixAuthHolder auth)
            {
                if (auth.Kind == TalnotixAuthKind.Bearer)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", auth.BearerToken);
                }
                else if (auth.Kind == TalnotixAuthKind.Basic)
                {
                    // The two credentials are joined with a colon, UTF-8 encoded and base64
                    // encoded; for example, BasicV1 "a" and BasicV2 "b" give "a:b" and then
                    // "YTpi".
                    var plainTextBytes = System.Text.Encoding.UTF8.GetBytes($"{auth.BasicV1}:{auth.BasicV2}");
                    var base64 = Convert.ToBase64String(plainTextBytes);
                    request.Headers.Authorization = new AuthenticationHeaderValue("BASIC", base64);
                }
            }

            public void SetCacheHeader(bool noCache)
            {
                // This is set on DefaultRequestHeaders, so it applies to every request this client
                // sends; GetOrCreateHttpClient calls it once with true at creation.
                DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = noCache };
            }

            /// <summary>
            /// Explicit interface member that forwards to HttpClient.SendAsync, so callers can work
            /// through ITalnotixHttpClient alone.
            /// </summary>
            Task<HttpResponseMessage> ITalnotixHttpClient.SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken) => SendAsync(request, completionOption, cancellationToken);
        }
        
        // called after headers received
        private void SetExtras(TalnotixResponseExtras extras, HttpResponseMessage response, byte[] data, Encoding enc)
        {
            // The raw bytes and the chosen encoding go to extras undecoded, and SendRequest then
            // returns an empty string as its success value.
            extras.Data = data;
            extras.Encoding = enc;

            if (response.Headers != null)
            {
                NameValueCollection outHdrs = new NameValueCollection();
                // Only response.Headers are copied; content headers such as Content-Type and
                // Content-Length live on response.Content.Headers and are left out.
                foreach (var kvp in response.Headers)
                {
                    bool first = true;
                    foreach (var val in kvp.Value)
                    {
                        // Keeps the first value of each header and logs the rest; for example,
                        // when two Set-Cookie values arrive, only the first is kept.
                        if (first)
                        {
                            outHdrs.Add(kvp.Key, val);
                        }
                        else
                        {
                            _actx.Warn("response has duplicate header, ignored: " + kvp.Key, Tag);
                        }
                        first = false;
                    }
                }
                extras.Headers = outHdrs;
            }
        }

        private Encoding GetEncoding(HttpResponseMessage response)
        {
            // UTF-8 is used unless the Content-Type charset names another encoding; for example,
            // charset=iso-8859-1 gives Latin-1.
            var dec = Encoding.UTF8;
            var cst = response?.Content?.Headers?.ContentType?.CharSet;

            if (!string.IsNullOrWhiteSpace(cst))
            {
                try
                {
                    var defTxt = Encoding.GetEncoding(cst);
                    if (defTxt != null)
                    {
                        dec = defTxt;
                    }
                }
                catch (Exception e)
                {
                    // Encoding.GetEncoding throws for an unknown name, so the warning is logged
                    // and UTF-8 is kept.
                    _actx.Warn($"Bad charset: {cst}, using UTF8. {e.Message}", Tag);
                }
            }

            return dec;
        }

        private ITalnotixHttpClient GetOrCreateHttpClient(string url)
        {
            ITalnotixHttpClient httpClient = null;
            try
            {
                // A malformed or relative URL throws here, and the catch below lets
                // HandleUnexpected decide. A swallowed error returns null, which both request
                // paths check.
                var uri = new Uri(url);
                var key = uri.Host.ToLowerInvariant();

                lock (_hostClientsLock)
                {
                    if (!_hostClients.TryGetValue(key, out httpClient))
                    {
                        httpClient = _httpClientGetter();
                        httpClient.SetCacheHeader(noCache: true);

                        _hostClients.Add(key, httpClient);

                        _actx.Info($"new HttpClient for '{key}', count: {_hostClients.Count}", Tag);
                    }
                }

            }
            catch (Exception e)
            {
                if (!_actx.HandleUnexpected("GetOrCreateHttpClient", e, Tag))
                {
                    throw;
                }
            }

            return httpClient;
        }

        #endregion
        #region public properties

        public string Tag { get; }
        public bool DebugModule { get; set; }

        /// <summary>
        /// Number of distinct hosts that have received a client so far.
        /// </summary>
        public int HttpClientCount => _hostClients.Count;

        #endregion
        #region public functions

        public bool IsReachable()
        {
            // Defaults to reachable, so requests still go out when there is no getter, or when
            // HandleUnexpected swallows a getter exception.
            var isReachable = true;

            // reachability is an OS internal network function, 
            // if the device Reachability misses, it still can connect the wan.
            if (_reachabilityGetter != null)
            {
                try
                {
                    isReachable = _reachabilityGetter();
                }
                catch (Exception e)
                {
                    if (!_actx.HandleUnexpected("IsReachable", e, Tag))
                    {
                        throw;
                    }
                }
            }

            return isReachable;
        }

        // Download
        public string SendRequest(
            string url,
            NameValueCollection requestParams = null,
            HttpMethod verb = null,
            Func<bool, TalnotixAuthHolder> authGetter = null,
            int timeoutMs = -1,
            NameValueCollection headers = null,
            bool paramsInBody = false,
            TalnotixResponseExtras extras = null,
            string bodyText = null)
        {
            // A timeoutMs of -1 means no limit; it is passed straight to CancellationTokenSource,
            // which treats -1 as infinite.
            _actx.ValidateParamStr(url, nameof(url), allowEmpty: false);
            _actx.ValidateParam(timeoutMs, nameof(timeoutMs), -1, int.MaxValue);

            // Stays null when the network is unreachable, when no client was made, or when every
            // attempt failed; an empty string means success with extras.
            string result = null;

            // The work runs on a pool task while the caller blocks on Wait, so awaits inside
            // resume on pool threads. An exception that escapes the task reaches the caller
            // wrapped in an AggregateException.
            Task.Run(async () =>
            {
                try
                {
                    if (IsReachable())
                    {
                        var httpClient = GetOrCreateHttpClient(url);

                        // Auth is fetched once with false and reused for every attempt unless a
                        // 401 replaces it.
                        var auth = authGetter?.Invoke(false);

                        int tryCount = 1;
                        // Every exit sets tryCount to 0, and a null client skips the loop and
                        // leaves result null.
                        while (tryCount > 0 && httpClient != null)
                        {
                            try
                            {
                                // The token and the request are both made per attempt, so each
                                // retry gets the full timeout and no HttpRequestMessage is sent
                                // twice.
                                using (var ct = new CancellationTokenSource(timeoutMs))
                                using (var request = SetupRequestForDownload(url, requestParams, verb, paramsInBody, headers, bodyText))
                                {
                                    if (auth != null)
                                    {
                                        httpClient.ProcessAuth(request, auth);
                                    }

                                    // ResponseHeadersRead makes SendAsync return once the headers
                                    // arrive; the body is read in the success branch.
                                    using var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct.Token);
                                    switch (response.StatusCode)
                                    {
                                        case HttpStatusCode _ when response.IsSuccessStatusCode:
                                            // Any success (2xx) reply is read and returned.
                                            var data = await response.Content.ReadAsByteArrayAsync();
                                            var enc = GetEncoding(response);

                                            // With extras, result becomes "" so the caller can
                                            // tell success from failure while the body itself
                                            // lives in extras.
                                            if (extras != null)
                                            {
                                                SetExtras(extras, response, data, enc);

                                                result = "";
                                            }
                                            else
                                            {
                                                result = enc.GetString(data);
                                            }

                                            tryCount = 0;               // out of here!
                                            continue;

                                        // have to check against login availability here because if use is not logged in then we get back empty response which is a catch-22
                                        case HttpStatusCode.Unauthorized:

                                            // if this happens we must resend the request with the new token, but no more than once
                                            if (auth != null && authGetter != null)
                                            {
                                                // authGetter is asked again with true for the next
                                                // attempt. A second 401 raises tryCount to 3, past
                                                // MAX_RETRY, and the loop stops with result null.
                                                auth = authGetter.Invoke(true);

                                                if (++tryCount <= MAX_RETRY && IsReachable()) continue;

                                                tryCount = 0;           // out of here!
                                                continue;
                                            }
                                            else
                                            {
                                                // A 401 without auth or authGetter is logged and
                                                // falls through to the common retry below, like any
                                                // other failure.
                                                this._actx.Warn($"bad response, try: {tryCount}, status: {response.StatusCode}, url: {url}", Tag);
                                            }

                                            break;
                                        default:
                                            // Any non-2xx status other than 401, such as 404 or
                                            // 500, is logged and retried once through the check
                                            // below.
                                            _actx.Warn($"bad response, try: {tryCount}, status: {response.StatusCode}, url: {url}", Tag);
                                            break;
                                    }

                                    // Shared retry rule: from tryCount 1 the increment gives 2 and
                                    // the request is retried; from 2 it gives 3, past MAX_RETRY,
                                    // and the loop ends. The loop also ends when the network has
                                    // become unreachable.
                                    if (++tryCount > MAX_RETRY || !IsReachable()) tryCount = 0; // out of here!
                                }
                            }
                            catch (TaskCanceledException) // THIS IS TIMEOUT! (yes, really) https://stackoverflow.com/questions/10547895/how-can-i-tell-when-httpclient-has-timed-out/48215350#48215350
                            {
                                // A fired CancellationTokenSource usually surfaces as this
                                // subclass of OperationCanceledException, so it is caught first; a
                                // timeout counts as one attempt, like a bad status.
                                _actx.Error($"timed out [tc] : {timeoutMs}ms, try: {tryCount}, url: {url}", null, Tag);
                                if (++tryCount > MAX_RETRY || !IsReachable()) tryCount = 0; // out of here!
                            }
                            catch (OperationCanceledException)
                            {
                                // Catches the base cancellation type not matched above, with the
                                // same retry rule.
                                _actx.Error($"timed out [oc] : {timeoutMs}ms, try: {tryCount}, url: {url}", null, Tag);
                                if (++tryCount > MAX_RETRY || !IsReachable()) tryCount = 0; // out of here!
                            }
                            catch (Exception ex)
                            {
                                // When HandleUnexpected returns false, the exception leaves the
                                // loop and reaches the outer catch, where HandleUnexpected is
                                // consulted again before the exception escapes Wait. A duplicate
                                // parameter from GetParamsStr also lands here and is retried if
                                // swallowed.
                                if (!_actx.HandleUnexpected($"unexpected network, try: {tryCount}, url: {url}", ex, Tag))
                                {
                                    throw;
                                }

                                if (++tryCount > MAX_RETRY || !IsReachable()) tryCount = 0; // out of here!
                            }
                        }
                    }
                    else
                    {
                        // No request is sent, and result stays null.
                        _actx.Warn("called when not reachable", Tag);
                    }
                }
                catch (Exception e)
                {
                    if (!_actx.HandleUnexpected("SendRequest", e, Tag))
                    {
                        throw;
                    }
                }
            })
            .Wait();

            return result;
        }

        /// <summary>
        /// Blocks until ExecuteApiRequest finishes. Unless an exception is rethrown, a response is
        /// always returned, and it is a 503 failure when nothing was received.
        /// </summary>
        public ITalnotixResponse PostApi(string url, object body, NameValueCollection requestParams, NameValueCollection headers, Func<bool, TalnotixAuthHolder> authGetter, int timeoutMs)
        {
            ITalnotixResponse result = null;

            Task.Run(async () =>
            {
                var response = await ExecuteApiRequest(HttpMethod.Post, url, body, requestParams, headers, authGetter, timeoutMs);

                result = response.ToResponse();
            }).Wait();

            return result;
        }

        /// <summary>
        /// Same path as PostApi but with DELETE; a non-null body is still sent as JSON.
        /// </summary>
        public ITalnotixResponse DeleteApi(string url, object body, NameValueCollection requestParams, NameValueCollection headers, Func<bool, TalnotixAuthHolder> authGetter, int timeoutMs)
        {
            ITalnotixResponse result = null;

            Task.Run(async () =>
            {
                var response = await ExecuteApiRequest(HttpMethod.Delete, url, body, requestParams, headers, authGetter, timeoutMs);

                result = response.ToResponse();
            }).Wait();

            return result;
        }

        public ITalnotixResponse PatchApi(string url, object body, NameValueCollection requestParams, NameValueCollection headers, Func<bool, TalnotixAuthHolder> authGetter, int timeoutMs)
        {
            ITalnotixResponse result = null;

            Task.Run(async () =>
            {
                // PATCH is built from its method name; the rest matches PostApi.
                var response = await ExecuteApiRequest(new HttpMethod("PATCH"), url, body, requestParams, headers, authGetter, timeoutMs);

                result = response.ToResponse();
            }).Wait();

            return result;
        }

        #endregion

        #region private functions

        /// <summary>
        /// Builds the download request: the verb defaults to GET, the parameters go to the query
        /// string or to a form body, and then the caller's headers are added.
        /// </summary>
        private static HttpRequestMessage SetupRequestForDownload(string url, NameValueCollection requestParams, HttpMethod verb, bool paramsInBody, NameValueCollection headers = null, string bodyText = null)
        {
            if (verb == null)
            {
                verb = HttpMethod.Get;
            }

            HttpRequestMessage request;

            // In query-string mode the parameters are appended after '?', and bodyText, when
            // given, becomes a StringContent body, which is plain text in UTF-8 by default.
            if (!paramsInBody)
            {
                if (requestParams != null && requestParams.Count > 0)
                {
                    var qryStr = GetParamsStr(requestParams);
                    request = CreateRequest($"{url}?{qryStr}", verb);
                }
                else
                {
                    request = CreateRequest(url, verb);
                }

                if (bodyText != null)
                {
                    request.Content = new StringContent(bodyText);
                }
            }
            else
            {
                // In form mode the parameters become an application/x-www-form-urlencoded body;
                // for example, a="1 2" and b="x" give a=1+2&b=x. bodyText is ignored.
                request = CreateRequest(url, verb);

                if (requestParams != null && requestParams.Count > 0)
                {
                    var requestParamsStr = GetParamsStr(requestParams);
                    var paramBytes = System.Text.Encoding.UTF8.GetBytes(requestParamsStr);

                    request.Content = new ByteArrayContent(paramBytes);
                    request.Content.Headers.ContentType =
                        new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
            }

            if (headers != null && headers.Count > 0)
            {
                foreach (var key in headers.AllKeys)
                {
                    // A content-type header replaces the content's own only when a body exists.
                    // Otherwise it is offered to the request headers, which reject content
                    // headers, so it is dropped without error.
                    if (request.Content != null && string.Equals(key, "content-type", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(key);
                        request.Content.Headers.TryAddWithoutValidation(key, headers[key]);
                    }
                    else
                    {
                        // The indexer joins repeated values with commas, so two values for one key
                        // become a single header value.
                        request.Headers.TryAddWithoutValidation(key, headers[key]);
                    }
                }
            }

            return request;
        }

        /// <summary>
        /// Builds key=value pairs joined by '&amp;', URL-encoding the values but not the keys; for
        /// example, q="a b" and n="1" give q=a+b&amp;n=1. An empty or null collection gives an
        /// empty string.
        /// </summary>
        private static string GetParamsStr(NameValueCollection nvc)
        {
            var str = string.Empty;

            if (nvc != null && nvc.Count > 0)
            {
                var sb = new StringBuilder();
                var first = true;
                foreach (var key in nvc.AllKeys)
                {
                    var firstVal = true;
                    foreach (var val in nvc.GetValues(key))
                    {
                        // A key added twice carries two values and throws here rather than sending
                        // both.
                        if (!firstVal)
                            throw new ArgumentException($"duplicate param: {key}");
                        if (!first)
                            sb.Append("&");
                        sb.Append(key);
                        sb.Append("=");
                        sb.Append(System.Web.HttpUtility.UrlEncode(val));
                        first = false;
                        firstVal = false;
                    }
                }

                str = sb.ToString();
            }

            return str;
        }

        private static HttpRequestMessage CreateRequest(string url, HttpMethod verb)
        {
            // new Uri throws for a malformed or relative URL, and the callers' catches handle it.
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = verb
            };

            return request;
        }

        /// <summary>
        /// Sends one API call with up to MAX_RETRY attempts and returns the last status and decoded
        /// body. Unlike SendRequest, it returns a non-null result unless an exception escapes.
        /// </summary>
        private async Task<TalnotixResponseMessage> ExecuteApiRequest(HttpMethod httpMethod, string url, object body = null, NameValueCollection requestParams = null, NameValueCollection headers = null, Func<bool, TalnotixAuthHolder> authGetter = null, int timeoutMs = -1)
        {
            _actx.ValidateParamStr(url, nameof(url), allowEmpty: false);
            _actx.ValidateParam(timeoutMs, nameof(timeoutMs), -1, int.MaxValue);

            // The default answer, a non-success 503, is returned when the network is unreachable,
            // when no client was made, or when every attempt failed before a reply.
            var result = new TalnotixResponseMessage { StatusCode = HttpStatusCode.ServiceUnavailable, IsSuccessStatusCode = false };

            try
            {
                if (!IsReachable())
                {
                    _actx.Warn("called when not reachable", Tag);
                    return result;
                }

                var httpClient = GetOrCreateHttpClient(url);

                if (httpClient == null)
                {
                    return result;
                }

                var auth = authGetter?.Invoke(false);

                int tryCount = 1;
                // The condition has no client null check because a null client has already
                // returned above.
                while (tryCount > 0)
                {
                    try
                    {
                        using (var ct = new CancellationTokenSource(timeoutMs))
                        using (var request = CreateApiRequest(httpMethod, url, requestParams, headers, body))
                        {
                            if (auth != null)
                            {
                                httpClient.ProcessAuth(request, auth);
                            }

                            using var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct.Token);
                            // get the response
                            var reloaded = await response.Content.ReadAsByteArrayAsync();
                            var encoding = GetEncoding(response);

                            // The body is read and stored for every status and overwritten on each
                            // attempt, so error text reaches ErrorData and the last reply wins.
                            result.StatusCode = response.StatusCode;
                            result.IsSuccessStatusCode = response.IsSuccessStatusCode;
                            result.Content = encoding.GetString(reloaded);

                            switch (response.StatusCode)
                            {
                                // Any success status ends the loop.
                                case HttpStatusCode.OK:
                                    tryCount = 0;               // out of here!
                                    continue;

                                // have to check against login availability here because if use is not logged in then we get back empty response which is a catch-22
                                case HttpStatusCode.Unauthorized:

                                    // if this happens we must resend the request with the new token, but no more than once
                                    if (auth != null && authGetter != null)
                                    {
                                        // A refreshed auth is requested with true. A second 401
                                        // pushes tryCount to 3, and the loop stops with that 401
                                        // and its body in result.
                                        auth = authGetter.Invoke(true);

                                        if (++tryCount <= MAX_RETRY && IsReachable()) continue;

                                        tryCount = 0;           // out of here!
                                        continue;
                                    }
                                    else
                                    {
                                        // Without auth, a 401 is logged and falls through to the
                                        // common retry, like other failures.
                                        this._actx.Warn($"api bad response, try: {tryCount}, status: {response.StatusCode}, url: {url}", Tag);
                                    }

                                    break;

                                default:
                                    if (response.IsSuccessStatusCode)
                                    {
                                        tryCount = 0;           // out of here!
                                        continue;
                                    }
                                    // Non-2xx statuses other than 401, such as 500, are logged and
                                    // retried once.
                                    _actx.Warn($"api bad response, try: {tryCount}, status: {response.StatusCode}, url: {url}", Tag);
                                    break;
                            }

                            // Same rule as in SendRequest: the second failed attempt, or an
                            // unreachable network, ends the loop.
                            if (++tryCount > MAX_RETRY || !IsReachable()) tryCount = 0; // out of here!
                        }
                    }
                    catch (TaskCanceledException) // THIS IS TIMEOUT! (yes, really) https://stackoverflow.com/questions/10547895/how-can-i-tell-when-httpclient-has-timed-out/48215350#48215350
                    {
                        // A timeout counts as one attempt; result keeps whatever an earlier
                        // attempt stored, or the default 503.
                        _actx.Error($"api timed out [tc] : {timeoutMs}ms, try: {tryCount}, url: {url}", null, Tag);
                        if (++tryCount > MAX_RETRY || !IsReachable()) tryCount = 0; // out of here!
                    }
                    catch (OperationCanceledException)
                    {
                        _actx.Error($"api timed out [oc] : {timeoutMs}ms, try: {tryCount}, url: {url}", null, Tag);
                        if (++tryCount > MAX_RETRY || !IsReachable()) tryCount = 0; // out of here!
                    }
                    catch (Exception ex)
                    {
                        // A rethrown exception reaches the outer catch, where HandleUnexpected is
                        // asked again before the exception escapes PostApi and the others as an
                        // AggregateException from Wait.
                        if (!_actx.HandleUnexpected($"api unexpected network, try: {tryCount}, url: {url}", ex, Tag))
                        {
                            throw;
                        }
                        if (++tryCount > MAX_RETRY || !IsReachable()) tryCount = 0; // out of here!
                    }
                }
            }
            catch (Exception e)
            {
                // If the exception is swallowed here, result is returned as it stood when the
                // exception was thrown.
                if (!_actx.HandleUnexpected("ExecuteApiRequest", e, Tag))
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// The JSON body gets application/json; a caller content-type header overrides it. Without
        /// a body such a header is dropped.
        /// </summary>
        private HttpRequestMessage CreateApiRequest(HttpMethod httpMethod, string url, NameValueCollection requestParams, NameValueCollection requestHeaders, object requestBody)
        {
            HttpRequestMessage request;

            if (requestParams != null && requestParams.Count > 0)
            {
                var qryStr = GetParamsStr(requestParams);
                request = CreateRequest($"{url}?{qryStr}", httpMethod);
            }
            else
            {
                request = CreateRequest(url, httpMethod);
            }

            if (requestBody != null)
            {
                // The body is serialized by the context's JSON serializer. StringContent encodes
                // it as UTF-8, and the next line replaces its text/plain type with
                // application/json without a charset.
                var content = _actx.GetJson().SerializeObject(requestBody);
                request.Content = new StringContent(content);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }

            if (requestHeaders != null && requestHeaders.Count > 0)
            {
                foreach (string key in requestHeaders.Keys)
                {
                    // The name is compared case-insensitively. MediaTypeHeaderValue.Parse throws a
                    // FormatException for a malformed value, and the retry catch in
                    // ExecuteApiRequest handles it.
                    if (key.ToLowerInvariant().Equals("content-type") && request.Content != null)
                    {
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(requestHeaders[key]);
                    }
                    else
                    {
                        // Other headers are added without validation; repeated values for one key
                        // arrive comma-joined from the indexer.
                        request.Headers.TryAddWithoutValidation(key, requestHeaders[key]);
                    }
                }
            }

            return request;
        }

        #endregion
    }
}
