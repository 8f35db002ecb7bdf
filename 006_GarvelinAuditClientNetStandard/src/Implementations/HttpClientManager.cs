using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Audit.Client.NetStandard.Exceptions;
using Garvelin.Audit.Client.NetStandard.Http;

namespace Garvelin.Audit.Client.NetStandard.Implementations
{
    /// <summary>
    /// Http client builder for client service to server requests. Allows for easy mocking and generation of client service request specific http clients.
    /// </summary>
    public class HttpClientManager : IHttpClientManager, IDisposable
    {
        /// <summary>
        /// Swapped by the timer under _lock; Post reads it under the lock and counts itself in
        /// _inFlight, and the timer skips a refresh while any request is running.
        /// </summary>
        private HttpClient? _httpClient;
        private int _inFlight;
        private readonly Timer _timer;
        private readonly AuditClientOptions _auditClientOptions;
        private readonly object _lock = new();


        public HttpClientManager(AuditClientOptions auditClientOptions)
        {
            if (auditClientOptions == null) throw new ArgumentNullException(nameof(auditClientOptions));
            if (auditClientOptions.HttpClientBuilder == null) throw new ArgumentNullException(nameof(auditClientOptions.HttpClientBuilder));

            _auditClientOptions = auditClientOptions;
            _httpClient = BuildHttpClient();
            // The first refresh happens after one interval, then it repeats at that interval; the
            // client built above serves until then.
            _timer = new Timer(RefreshClient, null, TimeSpan.FromMinutes(_auditClientOptions.HttpClientRefreshIntervalMinutes), TimeSpan.FromMinutes(_auditClientOptions.HttpClientRefreshIntervalMinutes));
        }


        /// <summary>
        /// Given a post url and request body, will POST to that url and validate response. If response has failed, will throw AuditApiException with response text and status code.
        /// </summary>
        public async Task Post<TRequest>(string url, TRequest? request)
        {
            using var message = new HttpRequestMessage(HttpMethod.Post, url);
            // The token is read on every call, so updates take effect on the next request. A null
            // token sends "Bearer " with nothing after it.
            message.Headers.Add("Authorization", $"Bearer {_auditClientOptions.AccessToken}");
            HttpResponseMessage responseMessage;
            HttpClient client;
            lock (_lock)
            {
                _inFlight++;
                client = _httpClient!;
            }

            try
            {
                if (request is not null)
                {
                    var requestJson = JsonSerializer.Serialize(request);
                    using var httpContent = new StringContent(requestJson, Encoding.UTF8, "application/json");
                    message.Content = httpContent;
                    responseMessage = await client.SendAsync(message);
                }
                else
                {
                    responseMessage = await client.SendAsync(message);
                }
            }
            finally
            {
                lock (_lock)
                {
                    _inFlight--;
                }
            }

            if (!responseMessage.IsSuccessStatusCode)
            {
                var responseObj = await responseMessage.Content.ReadAsStringAsync();
                responseMessage.Dispose();
                // StatusCode is still readable after Dispose, which allows the message to be built
                // here.
                throw new AuditClientApiException($"Request to {url} failed with status code {responseMessage.StatusCode} with response: {responseObj}", responseMessage.StatusCode);
            }

            responseMessage.Dispose();
        }

        private void RefreshClient(object? state)
        {
            HttpClient? oldClient;
            lock (_lock)
            {
                if (_inFlight > 0) return;
                oldClient = _httpClient;
                _httpClient = BuildHttpClient();
            }

            // Disposed outside the lock to keep the critical section short.
            oldClient?.Dispose();
        }

        private HttpClient BuildHttpClient()
        {
            // Lower-cased so "None" and "AUTO" match the keywords. This also lower-cases the whole
            // proxy URL.
            var lowerUrl = _auditClientOptions.ProxyUrl?.ToLowerInvariant() ?? string.Empty;
            var proxy = CreateProxy(lowerUrl);
            // An empty WebProxy has no Address, so "" and "none" both end in no proxy being passed
            // to the builder; the system proxy of "auto" is passed as it is.
            var hasProxy = proxy is WebProxy webProxy ? !string.IsNullOrEmpty(webProxy.Address?.AbsoluteUri) : proxy != null;
            return _auditClientOptions.HttpClientBuilder!.Build(hasProxy ? proxy : null);
        }

        private IWebProxy? CreateProxy(string proxyUrl)
        {
            IWebProxy? proxy = null;
            try
            {
                switch (proxyUrl)
                {
                    case "" or "none":
                        proxy = new WebProxy();
                        break;
                    case "auto":
                        // The system proxy is often not a WebProxy; it is used through IWebProxy,
                        // which picks the proxy (or none) for each address.
                        proxy = WebRequest.GetSystemWebProxy();
                        break;
                    default:
                    {
                        if (!string.IsNullOrWhiteSpace(proxyUrl))
                            proxy = new WebProxy(proxyUrl);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _auditClientOptions.LogError(ex, $"GetAuthenticationToken.Proxy: Error determining proxy settings; requested proxy: \"{proxyUrl}\"");
                // On any error a proxy with no address is used, which the caller treats as no
                // proxy.
                proxy = new WebProxy();
            }

            if (proxy != null)
                _auditClientOptions.LogInformation($"GetAuthenticationToken.Proxy: {(proxy as WebProxy)?.Address?.AbsoluteUri}");
            return proxy;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _httpClient?.Dispose();
                _timer?.Dispose();
            }
        }
    }
}
