/*
 * Sends HTTP requests synchronously over async HttpClient calls, keeping one shared client per
 * lower-cased host in a locked dictionary. SendRequest builds each attempt with
 * SetupRequestForDownload and returns decoded text or fills TalnotixResponseExtras. PostApi,
 * DeleteApi and PatchApi go through ExecuteApiRequest, which builds JSON requests with
 * CreateApiRequest and wraps the last outcome in a TalnotixResponse. Both paths check IsReachable
 * before and between attempts, attach credentials per request through ProcessAuth, call the auth
 * getter again with true after a 401, and retry timeouts, network errors and bad statuses up to
 * MAX_TRIES. Unexpected exceptions go to HandleUnexpected and are rethrown only when it returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using Garvelin.Components.Common.Extensions;

using Newtonsoft.Json;

using Polly;
using Polly.Contrib.WaitAndRetry;

using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// The host-client dictionary is the only state shared across calls. Entries are added but
    /// never removed here, so HttpClientCount only grows.
    /// </summary>
    public class TalnotixNetworkManager : ITalnotixNetworkManager
    {
        private readonly ITalnotixContext _actx;
        /// <summary>
        /// Optional; when it is null, IsReachable reports true.
        /// </summary>
        private readonly Func<bool> _reachabilityGetter;
        
        /// <summary>
        /// Factory for new per-host clients; the constructor uses DefaultHttpClientGetter when none
        /// is given.
        /// </summary>
        private readonly Func<ITalnotixHttpClient> _httpClientGetter;
        
        /// <summary>
        /// Keyed by lower-cased host name, and read and written under _hostClientsLock in
        /// GetOrCreateHttpClient.
        /// </summary>
        private readonly Dictionary<string, ITalnotixHttpClient> _hostClients;
        
        // Number of attempts to make.
        private const int MAX_TRIES = 2;
        /// <summary>
        /// Guards _hostClients, so concurrent first calls for one host still create a single
        /// client.
        /// </summary>
        private object _hostClientsLock = new object();

        public string Tag { get;  }
        
        public bool DebugModule { get; set; }
        public int HttpClientCount => _hostClients.Count;

        public TalnotixNetworkManager(ITalnotixContext actx, 
            Func<bool> reachabilityGetter = null, 
            Func<ITalnotixHttpClient> httpClientGetter = null,
            string tag = "NetMgr")
        {
            // A null context fails at construction, so later code calls _actx without null checks.
            _actx = actx ?? throw new ArgumentException();
            _reachabilityGetter = reachabilityGetter;

            _httpClientGetter = httpClientGetter ?? DefaultHttpClientGetter;

            Tag = tag;
            _hostClients = new Dictionary<string, ITalnotixHttpClient>();
        }


        private ITalnotixHttpClient DefaultHttpClientGetter()
        {
            // With an infinite client Timeout, the per-attempt CancellationTokenSource is the only
            // time limit on requests.
            return new RealHttpClient {Timeout = Timeout.InfiniteTimeSpan}; 
        }

        public bool IsReachable()
        {
            // Starts as true. With no getter, or when the getter throws and HandleUnexpected
            // returns true, the host counts as reachable.
            var reachable = true;
            if (_reachabilityGetter != null)
            {
                try
                {
                    reachable = _reachabilityGetter();
                }
                catch (Exception ex)
                {
                    if(!_actx.HandleUnexpected("IsReachable", ex, Tag)) throw;
                }
            }
            
            return reachable;
        }
        
        /// <summary>
        /// Blocks until the request finishes, returning decoded text on a success (2xx) reply, an
        /// empty string when extras are filled, and null on any other outcome.
        /// </summary>
        public string SendRequest(string url,
            NameValueCollection requestParams = null, HttpMethod verb = null,
            Func<bool, TalnotixAuthHolder> authGetter = null,
            int timeoutMs = -1, NameValueCollection headers = null, bool paramsInBody = false,
            TalnotixResponseExtras extras = null, string bodyText = null, bool retry = true)
        {
            // Both checks run on the calling thread before any work is scheduled. timeoutMs is
            // checked against the bounds -1 and int.MaxValue, and -1 gives a token that never
            // cancels.
            _actx.ValidateParamStr(url, nameof(url));
            _actx.ValidateParam(timeoutMs, nameof(timeoutMs), -1, int.MaxValue);
            
            // With retry on, a call makes at most two attempts; with it off, one. A 401 then ends
            // the loop at once, because count 1 already reaches maxTries.
            var maxTries = retry ? MAX_TRIES : 1;
            
            // Written inside the task and read only after GetResult returns, so the caller sees
            // the last value set.
            string result = null;
            // The async work runs on a pool thread while the caller blocks on GetResult, so the
            // awaits never need the caller's context. An exception rethrown inside the task
            // surfaces here unwrapped.
            Task.Run(async () =>
            {
                try
                {
                    if (IsReachable())
                    {
                        // Null when the URL cannot be parsed and the failure was handled; the loop
                        // below then never runs and the call returns null.
                        var httpClient = GetOrCreateHttpClient(url);

                        // Credentials are fetched once, with false, before the first attempt and
                        // kept across retries unless a 401 refetches them.
                        var auth = authGetter?.Invoke(false);
                        
                        // count is the current attempt number, and 0 means stop. Each failure path
                        // increments it and stops once it passes maxTries or the host is
                        // unreachable. Example with maxTries 2: a timeout moves count from 1 to 2
                        // and retries, and a second timeout moves it to 3 and ends the loop with
                        // result still null.
                        var count = 1;
                        while (count > 0 && httpClient != null)
                        {
                            try
                            {
                                // A fresh token per attempt gives each try the full timeoutMs.
                                using var ct = new CancellationTokenSource(timeoutMs);
                                // The request is rebuilt on every attempt because HttpClient will
                                // not send the same HttpRequestMessage twice.
                                using var request = SetupRequestForDownload(url, requestParams, verb, paramsInBody, headers, bodyText);
                                if (auth != null)
                                {
                                    // Credentials go on this request only: the host's client is
                                    // shared by every caller of that host.
                                    httpClient.ProcessAuth(request, auth);
                                }
                                
                                // ResponseHeadersRead completes once headers arrive; the body is
                                // read only in the success case.
                                using var response = await httpClient.SendAsync(request, 
                                    HttpCompletionOption.ResponseHeadersRead, ct.Token);
                                
                                
                                switch (response.StatusCode)
                                {
                                    // The guarded pattern matches any 2xx, not one code. A 401
                                    // goes to the next case, and other statuses match neither.
                                    case HttpStatusCode _ when response.IsSuccessStatusCode:
                                        // The whole body is buffered before decoding, so the
                                        // returned text and extras.Data come from the same bytes.
                                        var bytes = await response.Content.ReadAsByteArrayAsync();
                                        var enc = GetEncoding(response);
                                        if (extras == null)
                                        {
                                            result = enc.GetString(bytes);
                                        }
                                        else
                                        {
                                            // With extras, the body reaches the caller only
                                            // through extras, and the empty-string return still
                                            // tells a success apart from the null of a failure.
                                            SetExtras(extras, response, bytes, enc);
                                            result = "";
                                        }

                                        // Setting count to 0 both ends the loop and skips the
                                        // bad-response block below.
                                        count = 0;
                                        break;
                                    
                                    case HttpStatusCode.Unauthorized:
                                        // A 401 with no credentials or no getter falls to the
                                        // bad-response block and is retried like any other
                                        // failure.
                                        if (auth != null && authGetter != null)
                                        {
                                            // Only refetch the auth if we haven't used all our retries
                                            if (count >= maxTries || !IsReachable())
                                            {
                                                count = 0;
                                                break;
                                            }
                                            
                                            // Passing true asks the getter for credentials again
                                            // after a rejection. A null return means the next
                                            // attempt goes without an Authorization header.
                                            auth = authGetter(true);
                                            if (!IsReachable())
                                            {
                                                count = 0;
                                                break;
                                            }
                                            
                                            // continue skips the bad-response block, so a refetch
                                            // uses one attempt without a warning. Sequence: 401,
                                            // refetch (count 2), then a second 401 ends the loop
                                            // because count 2 reaches maxTries.
                                            count++;
                                            continue;
                                        }
                                        
                                        break;
                                }
                                
                                // Any status other than a success, including 401 without a
                                // getter, counts as a failed attempt and is retried until maxTries.
                                if (count > 0)
                                {
                                    _actx.Warn($"bad response, try: {count}, status: {response.StatusCode}, url: {url}", Tag);
                                    
                                    count++;
                                    if (count > maxTries || !IsReachable())
                                        count = 0;
                                }
                            }
                            catch (TaskCanceledException cex)
                            {
                                // TaskCanceledException derives from OperationCanceledException,
                                // so this catch must come before that one. It covers the token
                                // firing after timeoutMs, and logs the inner exception when there
                                // is one.
                                if (cex.InnerException!=null)
                                    _actx.Error($"timed out [tc] : {timeoutMs}ms, try: {count}, {cex.InnerException.Message}, url: {url}", null, Tag);
                                else
                                    _actx.Error($"timed out [tc] : {timeoutMs}ms, try: {count}, url: {url}", null, Tag);
                                
                                count++;
                                if (count > maxTries || !IsReachable())
                                    count = 0;
                            }
                            catch (OperationCanceledException)
                            {
                                // Other cancellations that are not TaskCanceledException land here
                                // and count as a timed-out attempt.
                                _actx.Error($"timed out [oc] : {timeoutMs}ms, try: {count}, url: {url}", null, Tag);
                                
                                count++;
                                if (count > maxTries || !IsReachable())
                                    count = 0;
                            }
                            catch (SocketException sex)
                            {
                                // Socket, web and HTTP-level failures are logged with their inner
                                // message and retried under the same count rule.
                                _actx.Error($"SocketException : {sex.Message}, {sex.InnerException?.Message}, try: {count}, url: {url}", null, Tag);
                                
                                count++;
                                if (count > maxTries || !IsReachable())
                                    count = 0;
                            }
                            catch (WebException wex)
                            {
                                _actx.Error($"WebException : {wex.Message}, {wex.InnerException?.Message}, try: {count}, url: {url}", null, Tag);
                                
                                count++;
                                if (count > maxTries || !IsReachable())
                                    count = 0;
                            }
                            catch (HttpRequestException hex)
                            {
                                _actx.Error($"HttpRequestException : {hex.Message}, {hex.InnerException?.Message}, try: {count}, url: {url}", null, Tag);
                                
                                count++;
                                if (count > maxTries || !IsReachable())
                                    count = 0;
                            }
                            catch (Exception ex)
                            {
                                // Anything else, including the ArgumentException that GetParamsStr
                                // throws for a repeated parameter, is retried only if
                                // HandleUnexpected returns true. Otherwise it goes on to the outer
                                // catch.
                                if (!_actx.HandleUnexpected($"unexpected network, try: {count}, url: {url}", ex, Tag)) throw;
                                
                                count++;
                                if (count > maxTries || !IsReachable())
                                    count = 0;
                            }
                        }
                    }
                    else
                    {
                        // When the host is unreachable, no request is made and null is returned.
                        _actx.Warn("called when not reachable", Tag);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the reachability check, the client lookup or a rethrow in
                    // the loop end the call here. When HandleUnexpected returns true, result keeps
                    // whatever was last set.
                    if (!_actx.HandleUnexpected(nameof(SendRequest), ex, Tag))
                    {
                        throw;
                    }
                }
            }).GetAwaiter().GetResult();

            return result;
        }

        /// <summary>
        /// Blocks the caller like SendRequest. The body object is sent as JSON, and the returned
        /// response carries the final text in ResultData or ErrorData.
        /// </summary>
        public ITalnotixResponse PostApi(string url, object body, NameValueCollection requestParams, NameValueCollection headers, Func<bool, TalnotixAuthHolder> authGetter, int timeoutMs)
        {
            ITalnotixResponse result = null;
            Task.Run(async () => 
                result = (await ExecuteApiRequest(HttpMethod.Post, url, body, requestParams, headers, authGetter, timeoutMs)).ToResponse()).GetAwaiter().GetResult();
            return result;
        }
        
        public ITalnotixResponse DeleteApi(string url, object body, NameValueCollection requestParams, NameValueCollection headers, Func<bool, TalnotixAuthHolder> authGetter, int timeoutMs)
        {
            ITalnotixResponse result = null;
            Task.Run(async () => 
                result = (await ExecuteApiRequest(HttpMethod.Delete, url, body, requestParams, headers, authGetter, timeoutMs)).ToResponse()).GetAwaiter().GetResult();
            return result;
        }

        /// <summary>
        /// PATCH is built from its method name string; otherwise this is the same path as PostApi.
        /// </summary>
        public ITalnotixResponse PatchApi(string url, object body, NameValueCollection requestParams, NameValueCollection headers, Func<bool, TalnotixAuthHolder> authGetter, int timeoutMs)
        {
            ITalnotixResponse result = null;
            Task.Run(async () =>
                    result = (await ExecuteApiRequest(new HttpMethod("PATCH"), url, body, requestParams, headers, authGetter, timeoutMs)).ToResponse())
                .GetAwaiter().GetResult();
            return result;
        }

        /// <summary>
        /// Fills the caller's extras in place. Only response.Headers are copied, so content headers
        /// such as Content-Type stay out of extras.Headers.
        /// </summary>
        private void SetExtras(TalnotixResponseExtras extras, HttpResponseMessage response, byte[] data, Encoding enc)
        {
            extras.Data = data;
            extras.Encoding = enc;
            if (response.Headers != null)
            {
                var headers = new CompatNameValueCollection();
                foreach (var header in response.Headers)
                {
                    var first = true;
                    foreach (var value in header.Value)
                    {
                        // Keeps only the first value of a multi-valued header (two Set-Cookie
                        // values leave just the first) and logs a warning for each extra value.
                        if (first) headers.Add(header.Key, value);
                        else _actx.Warn($"response has duplicate header, ignored: {header.Key}", Tag);
                        
                        first = false;
                    }
                }

                extras.Headers = headers;
            }
        }

        /// <summary>
        /// Decodes using the response charset: Content-Type text/html; charset=iso-8859-1 selects
        /// Latin-1. No charset, a blank one, or a name Encoding.GetEncoding rejects falls back to
        /// UTF-8.
        /// </summary>
        private Encoding GetEncoding(HttpResponseMessage response)
        {
            // Use UTF8 and only use another codepage if the response tells us
            var enc = Encoding.UTF8;
                
            // ReSharper disable once PossibleNullReferenceException
            var charset = response?.Content?.Headers?.ContentType?.CharSet;
            if (!string.IsNullOrWhiteSpace(charset))
            {
                try
                {
                    var charsetEncoding = Encoding.GetEncoding(charset);
                    if (charsetEncoding != null)
                        enc = charsetEncoding;
                }
                catch (Exception ex)
                {
                    _actx.Warn("Bad charset: " + charset + ", using UTF8. " + ex.Message, Tag);
                }
            }

            return enc;
        }
        
        /// <summary>
        /// The HttpClient class is threadsafe and should in theory just be created once and used all the time, 
        /// but this can really have issues with Firewalls and other network changes. 
        ///
        /// From https://tech.zoovu.com/2017/07/26/making-the-most-out-of-httpclient/: For each host, we will need a separate HttpClient.
        ///     (Splitting on the base URI.).
        ///     
        /// Return null iff we failed to create a client (e.g. providing a bad URL).
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private ITalnotixHttpClient GetOrCreateHttpClient(string url)
        {
            // Stays null if parsing or client creation throws and HandleUnexpected returns true.
            ITalnotixHttpClient httpClient = null;
            try
            {
                // This will throw an Exception if the URL is invalid.
                var uri = new Uri(url);
                // Only the host forms the key, so URLs that differ in scheme, port, path or host
                // letter case share one client.
                var host = uri.Host.ToLowerInvariant();
                lock (_hostClientsLock)
                {
                    if (!_hostClients.TryGetValue(host, out httpClient))
                    {
                        httpClient = _httpClientGetter();
                        // Applied to the client's default headers, so every request through this
                        // host's client carries Cache-Control: no-cache.
                        httpClient.SetCacheHeader(true);

                        _hostClients.Add(host, httpClient);

                        _actx.Info($"new HttpClient for '{host}', count: {_hostClients.Count}", Tag);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!_actx.HandleUnexpected(nameof(GetOrCreateHttpClient), ex, Tag)) throw;
            }

            return httpClient;
        }

        // Separate this out from the API requests for simplicity/readability
        // This runs 'outside' of TalnotixHost (e.g. it is used for Downloads) 
        private static HttpRequestMessage SetupRequestForDownload(string url, 
                NameValueCollection requestParams, 
                HttpMethod verb, bool paramsInBody,
                NameValueCollection headers = null, string bodyText = null)
        {
            // Default to GET
            if (verb == null)
                verb = HttpMethod.Get;
            
            // When paramsInBody is false, query params and bodyText can both be used. When it is
            // true, bodyText is ignored and the params become a form body, e.g. {a: "x y"} gives
            // the body a=x+y.
            HttpRequestMessage request;
            if (!paramsInBody)
            {
                // 1. Create request and add params in the URL                
                // This is the more standard thing to do, and generally the safer
                // way to do this. Not all endpoints take params in POST body.
                if (requestParams != null && requestParams.Count>0)
                {
                    var paramsStr = GetParamsStr(requestParams);
                    request = CreateRequest(url + "?" + paramsStr, verb);
                }
                else
                {
                    request = CreateRequest(url, verb);    
                }

                if (bodyText != null)
                {
                    // StringContent defaults to text/plain with UTF-8, which a caller content-type
                    // header below can replace.
                    request.Content = new StringContent(bodyText);    
                }
            }
            else
            {
                // 2. Create request and add params in a POST body with the appropriate content-type header
                request = CreateRequest(url, verb);
                if (requestParams != null && requestParams.Count>0)
                {
                    var paramsStr = GetParamsStr(requestParams);
                    var data = Encoding.UTF8.GetBytes(paramsStr);
                    // Form bytes are UTF-8 with a form-urlencoded type. With no params, the
                    // request has no body at all.
                    request.Content = new ByteArrayContent(data);
                    request.Content.Headers.ContentType =
                        new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
            }

            if (headers != null && headers.Count>0)
            {
                foreach (var name in headers.AllKeys)
                {
                    // Each header is added with its comma-joined value from the collection,
                    // unvalidated. A content-type header goes on the body's headers.
                    if (request.Content != null && string.Equals(name, "content-type", StringComparison.OrdinalIgnoreCase))
                    {
                        // Removing first makes the caller's value replace the default instead of
                        // adding a second Content-Type.
                        request.Content.Headers.Remove(name);
                        request.Content.Headers.TryAddWithoutValidation(name, headers[name]);
                    }
                    else
                        request.Headers.TryAddWithoutValidation(name, headers[name]);
                }
            }
            
            return request;
        }

        /// <summary>
        /// Joins key=value pairs with &amp;, URL-encoding values but not keys: {q: "a b", n: "1"}
        /// yields q=a+b&amp;n=1. A key holding two values throws ArgumentException rather than
        /// sending both. A null or empty collection gives an empty string.
        /// </summary>
        private static string GetParamsStr(NameValueCollection nvc)
        {
            string paramsStr = string.Empty;
            
            if (nvc != null && nvc.Count>0)
            {
                var sb = new StringBuilder();
                var first = true;
                foreach (var key in nvc.AllKeys)
                {
                    var firstValue = true;
                    var values = nvc.GetValues(key);
                    foreach (var value in values)
                    {
                        if (!firstValue)
                            throw new ArgumentException("duplicate param: "+key);

                        if (!first) 
                            sb.Append("&");
                        sb.Append(key);
                        sb.Append("=");
                        sb.Append(HttpUtility.UrlEncode(value));

                        first = false;
                        firstValue = false;
                    }
                }

                paramsStr = sb.ToString();
            }

            return paramsStr;
        }

        // Create a request and add params as GET in the url
        private static HttpRequestMessage CreateRequest(string url, HttpMethod verb)
        {
            // new Uri throws on a malformed URL, so a bad address fails while the request is built
            // inside the retry loops.
            return new HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = verb,
            };
        }

        /// <summary>
        /// Unlike SendRequest, there is no retry flag here; MAX_TRIES always applies.
        /// </summary>
        private async Task<TalnotixResponseMessage> ExecuteApiRequest(HttpMethod httpMethod, string url, 
            object body = null, NameValueCollection requestParams = null, NameValueCollection headers = null,
            Func<bool, TalnotixAuthHolder> authGetter = null, 
            int timeoutMs = -1)
        {
            _actx.ValidateParamStr(url, nameof(url));
            _actx.ValidateParam(timeoutMs, nameof(timeoutMs), -1, int.MaxValue);
            
            // Returned when the host is unreachable, no client exists, or every attempt throws
            // before any response: 503 and not a success.
            var result = new TalnotixResponseMessage
            {
                StatusCode = HttpStatusCode.ServiceUnavailable,
                IsSuccessStatusCode = false                
            };
            
            
            try
            {
                // Check again since we're async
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
                
                var count = 1;
                while (count>0)
                {
                    try
                    {
                        // Each attempt overwrites result with its response, so after retries the
                        // caller sees the last status and body.
                        using (var ct = new CancellationTokenSource(timeoutMs))
                        {
                            using var request = CreateApiRequest(httpMethod, url, requestParams, headers, body);
                            if (auth != null)
                            {
                                httpClient.ProcessAuth(request, auth);
                            }
                            using var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct.Token);

                            // The body is read for every status, so error text reaches ErrorData.
                            var contentBytes = await response.Content.ReadAsByteArrayAsync();
                            var enc = GetEncoding(response);
                                    
                            // Set the response
                            result.StatusCode = response.StatusCode;
                            result.IsSuccessStatusCode = response.IsSuccessStatusCode;
                            result.Content = enc.GetString(contentBytes);

                            // OK and any other 2xx end the loop, the default case catching the
                            // remaining 2xx codes. Any non-2xx other than 401 falls to the
                            // bad-response block.
                            switch (response.StatusCode)
                            {
                                // Any success status ends the loop.
                                case HttpStatusCode.OK:
                                    count = 0;
                                    break;

                                default:
                                    if (response.IsSuccessStatusCode)
                                        count = 0;
                                    break;

                                case HttpStatusCode.Unauthorized:
                                    // Same refetch rule as SendRequest: a first 401 triggers
                                    // authGetter(true), and a second 401 is returned as the
                                    // result.
                                    if (auth != null && authGetter != null)
                                    {
                                        // Only refetch the auth if we haven't used all our retries
                                        if (count >= MAX_TRIES || !IsReachable())
                                        {
                                            count = 0;
                                            break;
                                        }
                                            
                                        auth = authGetter(true);
                                        if (!IsReachable())
                                        {
                                            count = 0;
                                            break;
                                        }
                                            
                                        count++;
                                        continue;
                                    }
                                    
                                    break;
                            }

                            if (count > 0)
                            {
                                _actx.Warn($"api bad response, try: {count}, status: {response.StatusCode}, url: {url}", Tag);
                                
                                count++;
                                if (count > MAX_TRIES || !IsReachable())
                                    count = 0;
                            }
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // If an attempt throws after an earlier one got a response, result keeps
                        // that earlier status and body.
                        _actx.Error($"api timed out [tc] : {timeoutMs}ms, try: {count}, url: {url}", null, Tag);
                        
                        count++;
                        if (count > MAX_TRIES || !IsReachable())
                            count = 0; 
                    }
                    catch (OperationCanceledException)
                    {
                        _actx.Error($"api timed out [oc] : {timeoutMs}ms, try: {count}, url: {url}", null, Tag);
                        
                        count++;
                        if (count > MAX_TRIES || !IsReachable())
                            count = 0; 
                    }
                    catch (Exception ex)
                    {
                        if (!_actx.HandleUnexpected($"api unexpected network, try: {count}, url: {url}", ex, Tag)) throw;
                        
                        count++;
                        if (count > MAX_TRIES || !IsReachable())
                            count = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // When HandleUnexpected returns true, the default or last result is still
                // returned.
                if (!_actx.HandleUnexpected(nameof(ExecuteApiRequest), ex, Tag))
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Holds one response's status and decoded text, so the HttpResponseMessage can be disposed
        /// inside the loop.
        /// </summary>
        private class TalnotixResponseMessage
        {
            public HttpStatusCode StatusCode { get; set; }
            public bool IsSuccessStatusCode { get; set; }
            public string Content { get; set; }

            /// <summary>
            /// Routes Content by success, to ResultData on 2xx and to ErrorData otherwise. For the
            /// unreachable default, both stay null.
            /// </summary>
            public ITalnotixResponse ToResponse()
            {
                var response = new TalnotixResponse
                {
                    IsSuccess = IsSuccessStatusCode
                };
                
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
        /// Adds the interface's auth and cache hooks to HttpClient; here only
        /// DefaultHttpClientGetter creates it.
        /// </summary>
        private class RealHttpClient : HttpClient, ITalnotixHttpClient
        {
            public void ProcessAuth(HttpRequestMessage request, TalnotixAuthHolder auth)
            {
                if (auth.Kind == TalnotixAuthKind.Bearer)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", auth.BearerToken);
                    return;
                }

                if (auth.Kind == TalnotixAuthKind.Basic)
                {
                    // Basic credentials are BasicV1:BasicV2 in UTF-8, then Base64, so parts u and
                    // p give dTpw. Kinds other than Bearer and Basic set no header.
                    var creds = $"{auth.BasicV1}:{auth.BasicV2}";
                    var creds64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(creds));
                    request.Headers.Authorization = new AuthenticationHeaderValue("BASIC", creds64);
                }
            }

            public void SetCacheHeader(bool noCache)
            {
                // DefaultRequestHeaders apply to every request this client sends.
                DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue()
                {
                    NoCache = noCache
                };
            }

            Task<HttpResponseMessage> ITalnotixHttpClient.SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
            {
                // Explicit implementation forwarding to HttpClient.SendAsync, so the manager works
                // only through the interface.
                return base.SendAsync(request, completionOption, cancellationToken);
            }
        }

        /// <summary>
        /// Same query handling as SetupRequestForDownload, but a non-null body is serialized
        /// through the context's JSON serializer and sent as application/json.
        /// </summary>
        private HttpRequestMessage CreateApiRequest(HttpMethod httpMethod, string url, NameValueCollection requestParams, NameValueCollection requestHeaders,
            object requestBody)
        {
            HttpRequestMessage request;
            if (requestParams != null && requestParams.Count > 0)
            {
                var paramsStr = GetParamsStr(requestParams);
                request = CreateRequest(url + "?" + paramsStr, httpMethod);
            }
            else
            {
                request = CreateRequest(url, httpMethod);
            }

            if (requestBody != null)
            {
                // Serialize the request body as JSON.
                var serialized = _actx.GetJson().SerializeObject(requestBody);
                request.Content = new StringContent(serialized);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }

            if (requestHeaders != null && requestHeaders.Count > 0)
            {
                foreach (string name in requestHeaders.Keys)
                {
                    // If we have a content type header,
                    // app it to the content-headers.
                    if (name.ToLowerInvariant().Equals("content-type"))
                    {
                        // A caller content-type replaces the JSON type only when a body exists;
                        // otherwise it is dropped. MediaTypeHeaderValue.Parse throws on a
                        // malformed value, which the retry loop treats as an unexpected error.
                        if (request.Content != null)
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(requestHeaders[name]);
                    }
                    else
                        request.Headers.TryAddWithoutValidation(name, requestHeaders[name]);
                }
            }

            return request;
        }


    }
}
