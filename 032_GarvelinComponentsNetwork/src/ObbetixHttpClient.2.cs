/*
 * Builds request descriptions from URLs, form fields or raw bytes, sends them through HttpClient
 * instances chosen by each request's timeout, and reads each reply into a byte array or into a
 * file. CreateRequest fills an ObbetixHttpRequestMessage. Send passes it to UploadRequestContent,
 * which converts it with GetHttpRequestMessage and returns as soon as the headers arrive. One of
 * four download helpers is then chosen by whether FilePath is set and whether Content-Length is
 * positive. Clients are shared: one default client with a 20 second timeout, plus one cached
 * client per distinct millisecond timeout.
 */
using Garvelin.Components.Network.Factories;
using Garvelin.Components.Common;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using OBBETIX.Standard.RESTServices;
using OBBETIX.Standard.RESTServices.Extensions;
using System.Collections.Concurrent;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talnotix.Core;

namespace Garvelin.Components.Network
{
    /// <summary>
    /// Sends requests built from IObbetixHttpWebRequest through pooled HttpClient instances and
    /// reads replies into memory or into a file.
    /// </summary>
    public class ObbetixHttpClient : IObbetixWebClient
    {
        /// <summary>
        /// Also supplies the proxy settings read by GetProxy and creates the per-timeout clients.
        /// </summary>
        private readonly IHttpClientFactory _clientFactory;
        private const int STREAM_BUFFER_SIZE = 8192;
        /// <summary>
        /// Used for every request whose Timeout is null; it is created once, with a 20 second
        /// timeout.
        /// </summary>
        private HttpClient _httpClient;
        private readonly ITalnotixLogManager _logger;
        private readonly bool _usePostAlways;

        /// <summary>
        /// Keyed by request Timeout in milliseconds, so requests with the same value reuse one
        /// instance; e.g. two requests with Timeout 5000 share the client created for
        /// TimeSpan.FromMilliseconds(5000).
        /// </summary>
        private readonly ConcurrentDictionary<int, HttpClient> _clients = new ConcurrentDictionary<int, HttpClient>();
        public ObbetixHttpClient(IHttpClientFactory clientFactory, ITalnotixLogManager logger, bool usePostAlways)
        {
            _httpClient = clientFactory.CreateClient(TimeSpan.FromSeconds(20));
            _logger = logger;
            _usePostAlways = usePostAlways;
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// Without parameters the request keeps the defaults from CreateRequest(url). With at least
        /// one parameter, the parameters become a UTF-8 form-encoded body and the method is forced
        /// to POST whatever _usePostAlways says.
        /// </summary>
        public IObbetixHttpWebRequest CreateRequest(string url, IDictionary<string, string> requestParams)
        {
            var request = CreateRequest(url);
            if(requestParams != null && requestParams.Any())
            {
                var queryString = requestParams.ToQueryString();
                request.Content = Encoding.UTF8.GetBytes(queryString);
                request.Method = HttpMethod.Post.Method;
                request.ContentType = "application/x-www-form-urlencoded";
            }
            return request;
        }

        /// <summary>
        /// Always POST. With parameters the body is a multipart form holding each parameter plus
        /// the bytes as a file part; without them the raw bytes are sent as application/zip. If
        /// building the multipart form fails, the helper logs and returns null, so Content is null.
        /// </summary>
        public IObbetixHttpWebRequest CreateRequest(string url, byte[] data, IDictionary<string, string> requestParams)
        {
            var request = CreateRequest(url);
            if(requestParams != null && requestParams.Any())
            {
                // The boundary handed back here is the one written into the body, which is why it
                // goes into the Content-Type header.
                var content = CreateMultipartRequestContent(requestParams, data, out string bondary);
                request.Content = content;
                request.ContentType = "multipart/form-data; boundary=" + bondary;
            }
            else
            {
                request.Content = data;
                request.ContentType = "application/zip";
            }
            request.Method = HttpMethod.Post.Method;
            return request;
        }

        /// <summary>
        /// Returns only the body bytes; when the request has a FilePath the body goes to disk and
        /// Content, and so this result, is null.
        /// </summary>
        public async Task<byte[]> SendRequest(IObbetixHttpWebRequest request, CancellationToken cancellationToken, Action<long, long> progressCallback)
        {
            var response = await Send(request, cancellationToken, progressCallback);
            return response.Content;
        }

        public async Task<IObbetixHttpWebResponse> Send(
            IObbetixHttpWebRequest request,
            CancellationToken cancellationToken,
            Action<long, long> progressCallback)
        {
            using (var responseMessage = await UploadRequestContent(
                request,
                cancellationToken,
                progressCallback))
            {
                // ContentLength is 0 when the reply has no Content-Length header; that 0 selects
                // the read-to-end helpers below, which then store the byte count actually
                // received.
                var response = new ObbetixHttpResponseMessage
                {
                    StatusCode = (int) responseMessage.StatusCode,
                    IsSuccessStatusCode = responseMessage.IsSuccessStatusCode,
                    ContentLength = responseMessage.Content.Headers.ContentLength.GetValueOrDefault()
                };

                if (string.IsNullOrEmpty(request.FilePath))
                {
                    // Exact-length read with progress reports; e.g. Content-Length 20000 allocates
                    // a 20000-byte array and throws if the stream ends before 20000 bytes arrive.
                    if (response.ContentLength > 0)
                    {
                        var contentBytes = await DownloadResponseContent(
                            responseMessage,
                            cancellationToken,
                            progressCallback);
                        response.Content = contentBytes;
                    }
                    else
                    {
                        // Covers both a missing header and an explicit Content-Length of 0; no
                        // progress is reported on this path, and an empty body gives an empty
                        // array, not null.
                        var contentBytes = await DownloadResponseContentWithoutLength(
                            responseMessage,
                            cancellationToken);
                        response.Content = contentBytes;
                        response.ContentLength = contentBytes.Length;
                    }                    
                }
                else
                {
                    // With a file path Content stays null, so an error status below carries empty
                    // body text in its message.
                    if (response.ContentLength > 0)
                    {
                        await DownloadResponseContentAsFile(
                            responseMessage,
                            cancellationToken,
                            progressCallback,
                            request.FilePath);
                    }
                    else
                    {
                        // The stored length becomes the number of bytes written to the file.
                        response.ContentLength = await DownloadResponseContentAsFileWithoutLength(
                            responseMessage,
                            cancellationToken,
                            request.FilePath);
                    }                    
                }

                // Any status other than 200 or 206, including other 2xx codes, throws after
                // the body has been read; the in-memory body text goes into the message.
                if (responseMessage.StatusCode != HttpStatusCode.OK && responseMessage.StatusCode != HttpStatusCode.PartialContent)
                {
                    var responseString = response?.Content?.Length > 0 ? Encoding.UTF8.GetString(response.Content) : "";
                    throw new HttpRequestException(string.Format("{0} {1}", responseMessage.StatusCode, responseString));
                }

                return response;
            }
        }

        /// <summary>
        /// Sends the full request with the request's own method and reports only the Content-Length
        /// header, or 0 when it is absent. The body is never read and the response is disposed at
        /// once. The status code is not checked, so an error reply still yields its header value.
        /// </summary>
        public async Task<long> GetContentSize(IObbetixHttpWebRequest request, CancellationToken cancellationToken)
        {
            using (var responseMessage = await UploadRequestContent(
                request,
                cancellationToken,
                null))
            {
                return responseMessage.Content.Headers.ContentLength.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Base request used by both public CreateRequest overloads. With _usePostAlways it is POST
        /// with an empty byte array, so GetHttpRequestMessage attaches empty content; otherwise it
        /// is GET with null content. new Uri needs an absolute URL and throws on a string it cannot
        /// parse.
        /// </summary>
        private IObbetixHttpWebRequest CreateRequest(string url)
        {
            var uri = new Uri(url);
            var method = _usePostAlways ? HttpMethod.Post : HttpMethod.Get;
            var requestMessage = new ObbetixHttpRequestMessage(uri)
            {
                Method = method.Method,
                Content = _usePostAlways ? Encoding.UTF8.GetBytes(string.Empty) : null
            };
            
            return requestMessage;
        }

        /// <summary>
        /// Builds a multipart/form-data body in memory and hands back the boundary through the out
        /// parameter. Each part is laid out as its Header bytes, its data, then CRLF, and the
        /// closing boundary line follows the last part. On any exception it logs, disposes every
        /// part stream and returns null, leaving boundary at whatever value it had reached.
        /// </summary>
        private byte[] CreateMultipartRequestContent(IDictionary<string, string> requestParams, byte[] data, out string boundary)
        {
            byte[] result = null;
            var mime = new List<MimePart>();

            boundary = string.Empty;
            try
            {
                // Stage 0

                if (requestParams != null)
                {
                    foreach (string key in requestParams.Keys)
                    {
                        // One text part per parameter, named by its key, with the value as UTF-8
                        // bytes.
                        MimePart part = new MimePart();
                        part.Headers["Content-Disposition"] = "form-data; name=\"" + key + "\"";
                        part.Data = new MemoryStream(Encoding.UTF8.GetBytes(requestParams[key]));
                        mime.Add(part);
                    }
                }

                if (data != null)
                {
                    // Setup data stream
                    MimePart part = new MimePart();
                    // The raw bytes travel as a single file part with fixed field and file names
                    // and an octet-stream type, placed after all parameter parts.
                    var name = "dat";
                    var filename = "data";
                    part.Headers["Content-Disposition"] = "form-data; name=\"" + name + "\"; filename=\"" + filename + "\"";
                    part.Headers["Content-Type"] = "application/octet-stream";
                    part.Data = new MemoryStream(data);
                    mime.Add(part);
                }

                // Setup stage 1

                boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                // The boundary above is the local time in ticks as hex, prefixed by ten dashes, so
                // it differs between calls; the closing line wraps it in two dashes on each side
                // as multipart framing requires.
                var dataLength = 0L;
                var end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                // GenerateHeaderFooterData runs for every part before stage 2 writes part.Header,
                // and its results are summed into dataLength.
                foreach (MimePart part in mime)
                {
                    dataLength += part.GenerateHeaderFooterData(boundary);
                }

                // Setup stage 2
                byte[] buffer = new byte[STREAM_BUFFER_SIZE];
                var encoding = Encoding.UTF8.GetBytes("\r\n");
                using (var stream = new MemoryStream())
                {
                    foreach (MimePart part in mime)
                    {
                        stream.Write(part.Header, 0, part.Header.Length);

                        var bytesRead = 0;
                        // Copies the part's stream in 8192-byte chunks until Read returns 0.
                        while ((bytesRead = part.Data.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            stream.Write(buffer, 0, bytesRead);
                        }

                        // Each part stream is disposed as soon as it has been copied; the catch
                        // block disposes them all again if anything fails.
                        part.Data.Dispose();

                        stream.Write(encoding, 0, encoding.Length);
                    }

                    stream.Write(end, 0, end.Length);
                    result = stream.ToArray();
                }
            }
            catch (Exception e)
            {                
                _logger.LogError<ObbetixHttpClient>("Failed to create multipart form", e, "CreateMultipartRequestContent");
                foreach (MimePart part in mime)
                {
                    if (part.Data != null)
                        part.Data.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the request, picks a client by its Timeout and sends it. With
        /// ResponseHeadersRead the task completes once headers arrive, leaving the body unread for
        /// the download helpers. The caller owns the returned response and disposes it.
        /// </summary>
        private async Task<HttpResponseMessage> UploadRequestContent(
            IObbetixHttpWebRequest request, 
            CancellationToken cancellationToken,
            Action<long, long> progressCallback)
        {
            var client = GetClientForRequest(request);
            var httpRequestMessage = GetHttpRequestMessage(request);

            var responseMessage = await client.SendAsync(
                httpRequestMessage,
                HttpCompletionOption.ResponseHeadersRead,
                cancellationToken);        
            // A (0, 0) progress call marks the point where the request has been sent and headers
            // received, before any body bytes are read.
            progressCallback?.Invoke(0, 0);

            return responseMessage;
        }

        /// <summary>
        /// Reads exactly Content-Length bytes into one array sized up front. Progress reports
        /// (total, received so far) after every read; e.g. reads of 8192, 8192 and 3616 bytes for a
        /// 20000-byte body report 8192, 16384 and 20000.
        /// </summary>
        private async Task<byte[]> DownloadResponseContent(
            HttpResponseMessage response,            
            CancellationToken cancellationToken,
            Action<long, long> progressCallback)
        {
            var responseSize = response.Content.Headers.ContentLength.GetValueOrDefault();

            using (var responseStream = await response.Content.ReadAsStreamAsync())
            {
                var buffer = new byte[responseSize];
                var sum = 0;

                // If the stream ends early, ReadAsync returns 0 before sum reaches
                // responseSize, and the download fails.
                while (sum < responseSize)
                {
                    // Each read fills the rest of the array starting at sum, so the bytes land in
                    // order without a separate copy.
                    var r = await responseStream.ReadAsync(buffer, sum, buffer.Length - sum, cancellationToken);
                    if (r == 0)
                    {
                        throw new ArgumentException("Downloaded size does not match content length");
                    }
                    sum += r;
                    progressCallback?.Invoke(responseSize, sum);
                }

                return buffer;
            }
        }

        /// <summary>
        /// Used when the length is unknown: collects bytes into a list in 8192-byte reads until the
        /// stream returns 0, then copies them into an array.
        /// </summary>
        private async Task<byte[]> DownloadResponseContentWithoutLength(
            HttpResponseMessage response,
            CancellationToken cancellationToken)
        {
            var resultBytes = new List<byte>();
            byte[] buffer = new byte[STREAM_BUFFER_SIZE];

            using (var responseStream = await response.Content.ReadAsStreamAsync())
            {
                int bytesRead;
                do
                {
                    bytesRead = await responseStream.ReadAsync(
                        buffer,
                        0,
                        buffer.Length,
                        cancellationToken);

                    if (bytesRead > 0)
                    {
                        for (var i = 0; i < bytesRead; i++)
                        {
                            resultBytes.Add(buffer[i]);
                        }
                    }

                    // Cancellation is checked after every read as well as passed to ReadAsync.
                    cancellationToken.ThrowIfCancellationRequested();

                } while (bytesRead > 0);

                return resultBytes.ToArray();
            }
        }

        /// <summary>
        /// Streams the body to disk and checks the total. ContentRange.From gives the file offset
        /// of this chunk, and bytesToDownload is the file position where the chunk should end. E.g.
        /// Content-Range bytes 1000-1999/5000 with Content-Length 1000 starts writing at offset
        /// 1000 and expects to stop at 2000. Progress is reported as (2000, 1000 + bytes written).
        /// </summary>
        private async Task DownloadResponseContentAsFile(
            HttpResponseMessage response, 
            CancellationToken cancellationToken,
            Action<long, long> progressCallback, 
            string filePath)
        {
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                long contentLength = response.Content.Headers.ContentLength.GetValueOrDefault();
                long bytesTransferred = response.Content.Headers.ContentRange?.From ?? 0;
                long bytesToDownload = contentLength + bytesTransferred;

                byte[] buffer = new byte[STREAM_BUFFER_SIZE];

                // A ranged chunk is written at its start offset in the existing file; a reply
                // starting at 0 replaces the file.
                using (var fileStream = bytesTransferred > 0
                    ? new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write)
                    : File.Create(filePath))
                {
                    // OpenOrCreate keeps the existing bytes, so earlier chunks before the offset
                    // survive and any bytes past the end of this chunk are left as they were.
                    fileStream.Seek(bytesTransferred, SeekOrigin.Begin);
                    int count;
                    do
                    {
                        count = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
                        if (count > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, count, cancellationToken);
                            bytesTransferred += count;
                            progressCallback?.Invoke(bytesToDownload, bytesTransferred);
                        }

                        cancellationToken.ThrowIfCancellationRequested();
                    } while (count > 0);
                }

                // The check runs after the file is closed, so a short download leaves its partial
                // data on disk and then throws.
                if (bytesTransferred != bytesToDownload)
                {
                    throw new ArgumentException("Downloaded size does not match content length");
                }
            }
        }

        /// <summary>
        /// Used when the length is unknown. File.Create truncates or creates the file, so the seek
        /// to the end lands at 0. It writes until the stream ends, reports no progress and returns
        /// the byte count.
        /// </summary>
        private async Task<long> DownloadResponseContentAsFileWithoutLength(
            HttpResponseMessage response,
            CancellationToken cancellationToken,
            string filePath)
        {
            long totalBytesRead = 0;
            byte[] buffer = new byte[STREAM_BUFFER_SIZE];            

            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                using (var fileStream = File.Create(filePath))
                {
                    fileStream.Seek(0, SeekOrigin.End);                    
                    int bytesRead;
                    do
                    {
                        bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
                        if (bytesRead > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, bytesRead, cancellationToken);
                            totalBytesRead += bytesRead;
                        }

                        cancellationToken.ThrowIfCancellationRequested();
                    } while (bytesRead > 0);
                }
            }

            return totalBytesRead;
        }

        /// <summary>
        /// Turns the request description into an HttpRequestMessage. Body bytes are attached only
        /// for POST and PUT, matched ignoring case, so a GET sends no content even if Content is
        /// set.
        /// </summary>
        private HttpRequestMessage GetHttpRequestMessage(IObbetixHttpWebRequest webRequest)
        {
            var httpRequestMessage = new HttpRequestMessage
            {
                RequestUri = webRequest.Uri,
                Method = new HttpMethod(webRequest.Method)
            };

            switch (webRequest.Method.ToUpperInvariant())
            {
                // attach the content for POST and PUT requests only
                case "POST":
                case "PUT":
                    httpRequestMessage.Content = new ByteArrayContent(webRequest.Content);                    
                    break;

                default:
                    httpRequestMessage.Content = null;
                    break;
            }

            // Headers are added without validation; TryAddWithoutValidation returns false rather
            // than throwing for an entry it does not take, and that result is ignored here.
            foreach (var header in webRequest.Headers)
            {
                httpRequestMessage.Headers.TryAddWithoutValidation(header.Key, header.Value);                
            }

            
            // When ContentType is empty, a Content-Type entry in Headers, matched ignoring case,
            // is used instead and written back onto the request object, so it persists for later
            // sends. With no matching entry, LastOrDefault yields a default pair whose Value is
            // null, which the emptiness check rejects.
            if (string.IsNullOrEmpty(webRequest.ContentType))
            {
                var contentType = webRequest.Headers?.LastOrDefault(h => h.Key.ToLowerInvariant() == "content-type");
                if(contentType.HasValue && !string.IsNullOrEmpty(contentType.Value.Value))
                {                    
                    webRequest.ContentType = contentType.Value.Value;
                }
            }

            if (!string.IsNullOrEmpty(webRequest.ContentType) && httpRequestMessage.Content != null)
            {
                // Any existing Content-Type is removed first so the value replaces it instead of
                // being added beside it; adding it unvalidated keeps the string exactly as given,
                // boundary parameter included.
                httpRequestMessage.Content.Headers.Remove("Content-Type");
                httpRequestMessage.Content.Headers.TryAddWithoutValidation("Content-Type", webRequest.ContentType);
            }

            return httpRequestMessage;
        }

        /// <summary>
        /// This function determines which proxy should be used to
        /// connect to a given destination.
        /// </summary>
        public Uri GetProxy(Uri url)
        {
            // Returns null both when the factory has no proxy and when that proxy is bypassed for
            // this URL; otherwise returns the proxy address for the URL.
            var proxyObj = _clientFactory.GetProxy();
            //if none set, skip
            if (proxyObj == null || proxyObj.IsBypassed(url))
                return null;

            return proxyObj.GetProxy(url);
        }

        private HttpClient GetClientForRequest(IObbetixHttpWebRequest webRequest)
        {
            if (!webRequest.Timeout.HasValue)
            {
                return _httpClient;
            }
            
            return _clients.GetOrAdd(
                webRequest.Timeout.GetValueOrDefault(),
                timeout =>
                {
                    return _clientFactory.CreateClient(TimeSpan.FromMilliseconds(timeout));
                });                            
        }
    }
}
