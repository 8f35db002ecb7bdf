/*
 * Turns string uploads, string and byte downloads and file downloads into calls on
 * IObbetixWebClient. Each method builds a request with CreateRequest, sets the method or body,
 * awaits Send and checks IsSuccessStatusCode before returning. The synchronous variants block on
 * their async counterparts through Result, so any failure, including the WebException, reaches
 * their callers wrapped in an AggregateException. Only the two string methods take a cancellation
 * token; the byte and file methods always send with CancellationToken.None.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Network.Services
{
    /// <summary>
    /// Wraps IObbetixWebClient; every non-success status becomes a WebException carrying the
    /// status code and the body decoded as UTF-8.
    /// </summary>
    public class DownloadService : IDownloadService
    {
        private readonly IObbetixWebClient _webClient;

        public DownloadService(IObbetixWebClient webClient)
        {
            _webClient = webClient;
        }

        public async Task<string> UploadStringTaskAsync(string address, string data, string mimeType = null, CancellationToken? cancellationToken = null)
        {
            var request = _webClient.CreateRequest(url: address);
            // The body is the UTF-8 encoding of data; a null data makes GetBytes throw before any
            // request is sent.
            request.Content = Encoding.UTF8.GetBytes(data);
            // A null mimeType falls back to text/plain.
            request.ContentType = mimeType ?? "text/plain";
            request.Method = HttpMethod.Post.Method;
            // A null token is replaced by CancellationToken.None, so the send cannot be cancelled.
            var response = await _webClient.Send(request, cancellationToken.GetValueOrDefault(CancellationToken.None));

            // The body is decoded before the status check so that the error message can include
            // it. For example, a 404 with body "Not found" throws a WebException whose message is
            // "404: Not found".
            var result = Encoding.UTF8.GetString(response.Content);

            if (response.IsSuccessStatusCode)
            {
                return result;
            }

            throw new WebException($"{response.StatusCode}: {result}");
        }

        public async Task<string> DownloadStringTaskAsync(string address, CancellationToken? cancellationToken = null)
        {
            var request = _webClient.CreateRequest(url: address);
            request.Method = HttpMethod.Get.Method;
            var response = await _webClient.Send(request, cancellationToken.GetValueOrDefault(CancellationToken.None));

            var result = Encoding.UTF8.GetString(response.Content);

            if (response.IsSuccessStatusCode)
            {
                return result;
            }

            throw new WebException($"{response.StatusCode}: {result}");
        }

        public byte[] DownloadRawData(string url, System.Action<long, long> progressCallback = null)
        {
            // Blocks the calling thread until the async download completes.
            return DownloadRawDataAsync(url, progressCallback).Result;
        }

        public async Task<byte[]> DownloadRawDataAsync(
            string url,
            System.Action<long, long> progressCallback = null)
        {
            var request = _webClient.CreateRequest(url: url);
            request.Method = HttpMethod.Get.Method;

            // Neither branch passes a real cancellation token; the second one only adds forwarding
            // of the progress callback.
            var response = progressCallback == null ?
                await _webClient.Send(request) :
                await _webClient.Send(request, CancellationToken.None, progressCallback);


            if (!response.IsSuccessStatusCode)
            {
                throw new WebException($"{response.StatusCode}: {Encoding.UTF8.GetString(response.Content)}");
            }

            return response.Content;
        }

        public async Task<IObbetixHttpWebResponse> DownloadFileAsync(
            string url,
            string filename,
            IDictionary<string, string> requestParams = null,
            System.Action<long, long> progressCallback = null)
        {
            var request = _webClient.CreateRequest(
                url: url,
                requestParams: requestParams);
            // No Method is set here, so the request uses whatever CreateRequest chose, and the
            // file path tells the client where to write.
            request.FilePath = filename;

            var response = await _webClient.Send(request, CancellationToken.None, progressCallback);

            if (!response.IsSuccessStatusCode)
            {
                throw new WebException($"{response.StatusCode}: {Encoding.UTF8.GetString(response.Content)}");
            }

            // The whole response is returned so callers can read the status and length after the
            // file is written.
            return response;
        }

        public IObbetixHttpWebResponse DownloadFile(
            string url,
            string filename,
            IDictionary<string, string> requestParams = null,
            System.Action<long, long> progressCallback = null)
        {
            // Blocks the calling thread until the async file download completes.
            return DownloadFileAsync(url, filename, requestParams, progressCallback).Result;
        }
    }
}
