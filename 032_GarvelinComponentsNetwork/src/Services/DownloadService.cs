/*
 * Performs string uploads, string and raw-byte downloads, and file downloads over
 * IObbetixWebClient. Each async method builds a request with CreateRequest, sets the method, body
 * or file path, awaits Send and then inspects the response. The blocking DownloadRawData and
 * DownloadFile wait on their async counterparts through Result.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Network;

namespace Garvelin.Components.Network.Services
{
    /// <summary>
    /// Thin wrapper over IObbetixWebClient. Every method checks IsSuccessStatusCode and throws a
    /// WebException whose message is the status code plus the response body decoded as UTF-8.
    /// </summary>
    public class DownloadService : IDownloadService
    {
        /// <summary>
        /// This client is the only state the service holds, and every call goes through it.
        /// </summary>
        private readonly IObbetixWebClient _webClient;

        public DownloadService(IObbetixWebClient webClient)
        {
            _webClient = webClient;
        }

        public async Task<string> UploadStringTaskAsync(string address, string data, string mimeType = null,
            CancellationToken? cancellationToken = null)
        {
            var request = _webClient.CreateRequest(address);

            // The data is encoded as UTF-8; a null data makes GetBytes throw before anything is
            // sent.
            request.Content = Encoding.UTF8.GetBytes(data);
            // A null mimeType falls back to text/plain.
            request.ContentType = mimeType ?? "text/plain";
            request.Method = HttpMethod.Post.Method;

            // A null token is replaced by CancellationToken.None, so that call cannot be
            // cancelled.
            var response = await _webClient.Send(request, cancellationToken ?? CancellationToken.None);

            // The body is decoded before the status check so the same text serves as either the
            // return value or the error message.
            var text = Encoding.UTF8.GetString(response.Content);

            if (!response.IsSuccessStatusCode)
            {
                throw new WebException($"{response.StatusCode}: {text}");
            }

            return text;
        }

        public async Task<string> DownloadStringTaskAsync(string address,
            CancellationToken? cancellationToken = null)
        {
            var request = _webClient.CreateRequest(address);
            request.Method = HttpMethod.Get.Method;

            var response = await _webClient.Send(request, cancellationToken ?? CancellationToken.None);

            var text = Encoding.UTF8.GetString(response.Content);

            if (!response.IsSuccessStatusCode)
            {
                throw new WebException($"{response.StatusCode}: {text}");
            }

            return text;
        }

        /// <summary>
        /// Because this waits on Result, a WebException thrown by the async path reaches the caller
        /// wrapped in an AggregateException.
        /// </summary>
        public byte[] DownloadRawData(string url, Action<long, long> progressCallback = null) =>
            DownloadRawDataAsync(url, progressCallback).Result;

        public async Task<byte[]> DownloadRawDataAsync(string url, Action<long, long> progressCallback = null)
        {
            var request = _webClient.CreateRequest(url);
            request.Method = HttpMethod.Get.Method;

            // With no callback the two-argument Send is used; with one, the callback is forwarded.
            // Both paths pass a token that cannot be cancelled.
            var response = progressCallback == null
                ? await _webClient.Send(request, default)
                : await _webClient.Send(request, CancellationToken.None, progressCallback);

            if (!response.IsSuccessStatusCode)
            {
                throw new WebException($"{response.StatusCode}: {Encoding.UTF8.GetString(response.Content)}");
            }

            // The bytes are returned as received, without decoding.
            return response.Content;
        }

        public async Task<IObbetixHttpWebResponse> DownloadFileAsync(string url, string filename, 
            IDictionary<string, string> requestParams = null, Action<long, long> progressCallback = null)
        {
            IObbetixHttpWebRequest request = _webClient.CreateRequest(url, requestParams);

            // Method is not set here, so the request keeps whatever CreateRequest gave it.
            request.FilePath = filename;

            var response = await _webClient.Send(request, CancellationToken.None, progressCallback);

            if (!response.IsSuccessStatusCode)
            {
                throw new WebException($"{response.StatusCode}: {Encoding.UTF8.GetString(response.Content)}");
            }

            // The whole response is returned so callers can read the status code and length.
            return response;
        }

        public IObbetixHttpWebResponse DownloadFile(string url, string filename, 
            IDictionary<string, string> requestParams = null, Action<long, long> progressCallback = null)
        {
            // Blocks on DownloadFileAsync, so errors arrive wrapped in an AggregateException.
            return DownloadFileAsync(url, filename, requestParams, progressCallback).Result;
        }
    }
}
