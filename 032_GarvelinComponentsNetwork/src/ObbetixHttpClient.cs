/*
 * Builds HTTP requests, sends them with HttpClient and reads the reply into memory or into a file.
 * The CreateRequest overloads produce an ObbetixHttpRequestMessage with one of three bodies:
 * URL-encoded form fields, a multipart form with an attached byte array, or raw bytes. Send and
 * GetContentSize pass that request to UploadRequestContent, which picks an HttpClient by the
 * request's timeout, converts the request through GetHttpRequestMessage and returns once the
 * headers arrive. Send then reads the body with one of four download helpers, chosen by whether
 * FilePath is set and whether the server sent a positive Content-Length. Clients are cached per
 * timeout and shared by all calls on the instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Network.Factories;

namespace Garvelin.Components.Network
{
    /// <summary>
    /// Every transfer reports progress through an optional callback that receives (total,
    /// transferred).
    /// </summary>
    public class ObbetixHttpClient : IObbetixWebClient
    {
        /// <summary>
        /// Kept after construction so that GetProxy and clients for per-request timeouts can be
        /// created later.
        /// </summary>
        private readonly IHttpClientFactory _clientFactory;
        private const int STREAM_BUFFER_SIZE = 8192;
        /// <summary>
        /// Default client with a 20-second timeout, used for any request whose Timeout is null.
        /// </summary>
        private HttpClient _httpClient;
        /// <summary>
        /// One client per distinct timeout in milliseconds, created on first use and reused after
        /// that; see GetClientForRequest.
        /// </summary>
        private readonly ConcurrentDictionary<int, HttpClient> _clients = new ConcurrentDictionary<int, HttpClient>();
        private readonly ITalnotixLogManager _logger;
        /// <summary>
        /// When true, requests start as POST with an empty body instead of GET.
        /// </summary>
        private readonly bool _usePostAlways;

        public ObbetixHttpClient(IHttpClientFactory clientFactory, ITalnotixLogManager logger,
            bool usePostAlways)
        {
            _httpClient = clientFactory.CreateClient(TimeSpan.FromSeconds(20d));
            _logger = logger;
            _usePostAlways = usePostAlways;
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// Non-empty params turn the request into a URL-encoded form POST. With null or empty
        /// params the request keeps the method and body chosen by the private CreateRequest.
        /// </summary>
        public IObbetixHttpWebRequest CreateRequest(string url, IDictionary<string, string> requestParams)
        {
            IObbetixHttpWebRequest webRequest = CreateRequest(url);

            if (requestParams != null && requestParams.Any())
            {
                // The class is named in full, presumably to avoid a clash with another
                // DictionaryExtensions type in scope.
                string contentString = Common.Extensions.DictionaryExtensions.ToQueryString(requestParams);
                webRequest.Content = Encoding.UTF8.GetBytes(contentString);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
            }

            return webRequest;
        }

        /// <summary>
        /// The request is always POST. With params, the fields and data are sent as a multipart
        /// form. Without params, data is sent as the raw body labelled application/zip.
        /// </summary>
        public IObbetixHttpWebRequest CreateRequest(string url, byte[] data, IDictionary<string, string> requestParams)
        {
            IObbetixHttpWebRequest webRequest = CreateRequest(url);

            if (requestParams != null && requestParams.Any())
            {
                string boundary;
                // The boundary returned here must match the one in the Content-Type header,
                // because the parts in the body are delimited by it.
                byte[] multipartData = CreateMultipartRequestContent(requestParams, data, out boundary);
                webRequest.Content = multipartData;
                webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
            }
            else
            {
                webRequest.Content = data;
                webRequest.ContentType = "application/zip";
            }

            webRequest.Method = "POST";
            return webRequest;
        }

        /// <summary>
        /// Returns only the body bytes. For a request with FilePath the body goes to disk, so the
        /// value returned is null.
        /// </summary>
        public async Task<byte[]> SendRequest(IObbetixHttpWebRequest request, CancellationToken cancellationToken,
            Action<long, long> progressCallback)
        {
            IObbetixHttpWebResponse response = await Send(request, cancellationToken, progressCallback);
            return response.Content;
        }

        /// <summary>
        /// The order matters for file downloads: a failure status throws before any file is opened,
        /// so an error body never overwrites or extends the target file. In-memory downloads read
        /// the body first, so the exception at the end can include it.
        /// </summary>
        public async Task<IObbetixHttpWebResponse> Send(IObbetixHttpWebRequest request, CancellationToken cancellationToken,
            Action<long, long> progressCallback)
        {
            using (HttpResponseMessage responseMessage = await UploadRequestContent(request, cancellationToken, progressCallback))
            {
                ObbetixHttpResponseMessage response = new ObbetixHttpResponseMessage
                {
                    StatusCode = (int)responseMessage.StatusCode,
                    IsSuccessStatusCode = responseMessage.IsSuccessStatusCode,
                    ContentLength = responseMessage.Content.Headers.ContentLength.GetValueOrDefault()
                };

                if (!string.IsNullOrEmpty(request.FilePath) && !responseMessage.IsSuccessStatusCode) // download as file
                {
                    throw new HttpRequestException($"{responseMessage.StatusCode}");
                }

                if (string.IsNullOrEmpty(request.FilePath) && response.ContentLength > 0) // download as memorystream
                {
                    response.Content = await DownloadResponseContent(responseMessage, cancellationToken, progressCallback);
                }
                else if (string.IsNullOrEmpty(request.FilePath)) // download as memorystream but no response content length
                {
                    byte[] downloadedBytes = await DownloadResponseContentWithoutLength(responseMessage, cancellationToken);
                    response.Content = downloadedBytes;
                    // The length is recomputed from the bytes actually read, because the header
                    // gave none.
                    response.ContentLength = downloadedBytes.Length;
                }
                else if (response.ContentLength > 0) // download as file
                {
                    await DownloadResponseContentAsFile(responseMessage, cancellationToken, progressCallback, request.FilePath);
                }
                else // download as file but no response content length
                {
                    // The byte count written to disk becomes the reported length.
                    response.ContentLength = await DownloadResponseContentAsFileWithoutLength(responseMessage, cancellationToken, request.FilePath);
                }

                if (!responseMessage.IsSuccessStatusCode)
                {
                    // The body is decoded as UTF-8 text and appended to the status. For example, a
                    // 500 reply with a text body gives "InternalServerError <body text>".
                    string infoMessage = response?.Content?.Length > 0 ? System.Text.Encoding.UTF8.GetString(response.Content) : "";
                    throw new HttpRequestException($"{responseMessage.StatusCode} {infoMessage}");
                }

                return response;
            }
        }

        /// <summary>
        /// Sends the full request but reads only the response headers. The body is never read and
        /// is discarded when the response is disposed. Returns 0 if the server sends no
        /// Content-Length.
        /// </summary>
        public async Task<long> GetContentSize(IObbetixHttpWebRequest request, CancellationToken cancellationToken)
        {
            using (HttpResponseMessage responseMessage = await UploadRequestContent(request, cancellationToken, null))
            {
                if (!responseMessage.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"{responseMessage.StatusCode}");
                }

                return responseMessage.Content.Headers.ContentLength.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Builds the base request that the public CreateRequest overloads then adjust. With
        /// _usePostAlways set, the body is an empty array rather than null, because
        /// GetHttpRequestMessage wraps the Content of POST requests in a ByteArrayContent. The Uri
        /// constructor throws on a URL that is not absolute or is malformed.
        /// </summary>
        private IObbetixHttpWebRequest CreateRequest(string url)
        {
            Uri uri = new Uri(url);
            HttpMethod httpMethod = _usePostAlways ? HttpMethod.Post : HttpMethod.Get;
            IObbetixHttpWebRequest webRequest = new ObbetixHttpRequestMessage(uri)
            {
                Method = httpMethod.Method,
                Content = _usePostAlways ? Encoding.UTF8.GetBytes(string.Empty) : null
            };
            return webRequest;
        }

        /// <summary>
        /// Builds the body as one text part per form field, followed by an optional binary part.
        /// Each part is its header, its data and CRLF, and the body ends with the closing boundary
        /// "--boundary--\r\n". If anything throws, the error is logged, the part streams are
        /// disposed and null is returned, leaving boundary as set so far.
        /// </summary>
        private byte[] CreateMultipartRequestContent(IDictionary<string, string> requestParams, byte[] data, out string boundary)
        {
            byte[] result = null;
            List<MimePart> mimeFormParts = new List<MimePart>();
            boundary = string.Empty;

            try
            {
                if (requestParams != null)
                {
                    foreach (string key in requestParams.Keys)
                    {
                        MimePart mimeFormPart = new MimePart
                        {
                            Headers = { ["Content-Disposition"] = "form-data; name=\"" + key + "\"" },
                            Data = new MemoryStream(Encoding.UTF8.GetBytes(requestParams[key]))
                        };
                        mimeFormParts.Add(mimeFormPart);
                    }
                }

                if (data != null)
                {
                    MimePart mimeFormPart = new MimePart();
                    string name = "dat";
                    string fileName = "data";
                    mimeFormPart.Headers["Content-Disposition"] = "form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"";
                    mimeFormPart.Headers["Content-Type"] = "application/octet-stream";
                    mimeFormPart.Data = new MemoryStream(data);
                    mimeFormParts.Add(mimeFormPart);
                }

                // Generate a random boundary.
                string boundaryPrefix = "----------";
                // The boundary is derived from the current clock ticks in hex, so two calls in the
                // same tick produce the same boundary.
                boundary = boundaryPrefix + DateTime.Now.Ticks.ToString("x");

                long totalContentLength = 0;
                byte[] boundaryBytes = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");

                foreach (MimePart formPart in mimeFormParts)
                {
                    // Runs for every part before the write loop, which reads each part's Header.
                    totalContentLength += formPart.GenerateHeaderFooterData(boundary);
                }

                // Write out the form data.
                byte[] streamBuffer = new byte[STREAM_BUFFER_SIZE];
                int bytesRead = 0;

                byte[] lineBreakBytes = Encoding.UTF8.GetBytes("\r\n");
                using (MemoryStream memStream = new MemoryStream())
                {
                    foreach (MimePart mimePost in mimeFormParts)
                    {
                        memStream.Write(mimePost.Header, 0, mimePost.Header.Length);

                        // Copies the part's data in 8 KB chunks until Read returns 0.
                        while ((bytesRead = mimePost.Data.Read(streamBuffer, 0, streamBuffer.Length)) > 0)
                        {
                            memStream.Write(streamBuffer, 0, bytesRead);
                        }
                        // Each data stream is disposed right after it is copied. The catch block
                        // disposes the streams when a failure occurs earlier.
                        mimePost.Data.Dispose();
                        memStream.Write(lineBreakBytes, 0, lineBreakBytes.Length);
                    }

                    // Add the end of the request.
                    memStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                    result = memStream.ToArray();
                }
            }
            catch (Exception e)
            {
                _logger.LogError<ObbetixHttpClient>("Failed to create multipart form", e, nameof(CreateMultipartRequestContent));

                foreach (MimePart mimeFormPart in mimeFormParts)
                {
                    if (mimeFormPart.Data != null)
                    {
                        mimeFormPart.Data.Dispose();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// ResponseHeadersRead makes SendAsync complete once the headers arrive, with the body left
        /// unread on the connection for the download helpers. The progressCallback call with (0, 0)
        /// marks that point. The caller owns the returned response and must dispose it.
        /// </summary>
        private async Task<HttpResponseMessage> UploadRequestContent(IObbetixHttpWebRequest request, CancellationToken cancellationToken, Action<long, long> progressCallback)
        {
            HttpClient httpClient = GetClientForRequest(request);
            HttpRequestMessage webRequest = GetHttpRequestMessage(request);
            HttpResponseMessage responseMessage = await httpClient.SendAsync(webRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            progressCallback?.Invoke(0, 0);
            return responseMessage;
        }

        /// <summary>
        /// Fills a buffer sized exactly to Content-Length. Each read is limited to the space left,
        /// so bytes past the declared length are never read. A stream that ends early throws. For
        /// example, a 10000-byte body arrives as reads of up to 10000, then up to the remainder,
        /// with progress reported after each read.
        /// </summary>
        private async Task<byte[]> DownloadResponseContent(HttpResponseMessage response, CancellationToken cancellationToken, Action<long, long> progressCallback)
        {
            long bytesToDownload = response.Content.Headers.ContentLength.GetValueOrDefault();

            using (Stream responseStream = await response.Content.ReadAsStreamAsync())
            {
                byte[] result = new byte[bytesToDownload];
                int bytesDownloaded = 0;
                while (bytesDownloaded < bytesToDownload)
                {
                    int bytesRead = await responseStream.ReadAsync(result, bytesDownloaded, result.Length - bytesDownloaded, cancellationToken);
                    if (bytesRead == 0)
                    {
                        throw new ArgumentException("Downloaded size does not match content length");
                    }
                    bytesDownloaded += bytesRead;
                    progressCallback?.Invoke(bytesToDownload, bytesDownloaded);
                }
                
                return result;
            }
        }

        /// <summary>
        /// Used when the length is unknown. Appends each 8 KB chunk byte by byte to a growing list
        /// until a read returns 0, then copies the list to an array. The token is checked after
        /// every read.
        /// </summary>
        private async Task<byte[]> DownloadResponseContentWithoutLength(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            List<byte> resultBytes = new List<byte>();
            byte[] buffer = new byte[STREAM_BUFFER_SIZE];

            using (Stream responseStream = await response.Content.ReadAsStreamAsync())
            {
                int count;

                do
                {
                    count = await responseStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);

                    if (count > 0)
                    {
                        for (int index = 0; index < count; index++)
                        {
                            resultBytes.Add(buffer[index]);
                        }
                    }
                    cancellationToken.ThrowIfCancellationRequested();

                } while (count > 0);
                
                return resultBytes.ToArray();
            }
        }

        /// <summary>
        /// A 206 Partial Content reply is appended to the existing file, so a ranged request
        /// resumes a download. Any other status replaces the file.
        /// </summary>
        private static FileStream OpenDownloadFile(HttpResponseMessage response, string filePath)
        {
            return response.StatusCode == HttpStatusCode.PartialContent
                ? new FileStream(filePath, FileMode.Append, FileAccess.Write)
                : File.Create(filePath);
        }

        /// <summary>
        /// For a partial reply, Content-Length counts only the remaining bytes, so the total is
        /// Content-Range.From plus that length. Example: resuming from byte 1000 with 500 bytes
        /// left gives a total of 1500. The count starts at 1000 and must reach exactly 1500 once
        /// the stream ends, otherwise the method throws after the file is closed.
        /// </summary>
        private async Task DownloadResponseContentAsFile(HttpResponseMessage response, CancellationToken cancellationToken, Action<long, long> progressCallback, string filePath)
        {
            using (Stream stream = await response.Content.ReadAsStreamAsync())
            {
                long bytesFromServer = response.Content.Headers.ContentLength.GetValueOrDefault();
                long bytesTransferred = response.Content.Headers.ContentRange?.From ?? 0L;
                long bytesToDownload = bytesFromServer + bytesTransferred; // downloaded or remaining
                byte[] buffer = new byte[STREAM_BUFFER_SIZE];

                using (FileStream fileStream = OpenDownloadFile(response, filePath))
                {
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

                if (bytesTransferred != bytesToDownload)
                {
                    throw new ArgumentException("Downloaded size does not match content length");
                }
            }
        }

        /// <summary>
        /// Copies the whole stream to the file and returns how many bytes were written in this
        /// call. For an appended 206 reply, that count does not include bytes already in the file.
        /// </summary>
        private async Task<long> DownloadResponseContentAsFileWithoutLength(HttpResponseMessage response, CancellationToken cancellationToken, string filePath)
        {
            long totalBytesRead = 0;
            byte[] buffer = new byte[STREAM_BUFFER_SIZE];

            using (Stream stream = await response.Content.ReadAsStreamAsync())
            using (FileStream fileStream = OpenDownloadFile(response, filePath))
            {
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
                
                return totalBytesRead;
            }
        }

        /// <summary>
        /// Converts the request data into an HttpRequestMessage. Only POST and PUT carry a body,
        /// and other methods send none even if Content is set.
        /// </summary>
        private HttpRequestMessage GetHttpRequestMessage(IObbetixHttpWebRequest webRequest)
        {
            HttpRequestMessage request = new HttpRequestMessage
            {
                RequestUri = webRequest.Uri,
                Method = new HttpMethod(webRequest.Method),
            };

            switch (webRequest.Method.ToUpperInvariant())
            {
                case "POST" :
                case "PUT" :
                    request.Content = new ByteArrayContent(webRequest.Content);
                    break;
                default :
                    request.Content = null;
                    break;
            }

            foreach (KeyValuePair<string, string> header in webRequest.Headers)
            {
                // Headers that HttpClient keeps on the content, such as Content-Type, are not
                // accepted by request.Headers. The block below takes a Content-Type header from
                // the list so that it still reaches the content.
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            if (string.IsNullOrEmpty(webRequest.ContentType))
            {
                // The header name is matched case-insensitively and the last match wins. The value
                // found is written back into the caller's request object.
                KeyValuePair<string, string>? contentTypeHeader = webRequest.Headers?.LastOrDefault(c => c.Key.ToLowerInvariant() == "content-type");
                if (contentTypeHeader != null && !string.IsNullOrEmpty(contentTypeHeader.Value.Value))
                {
                    webRequest.ContentType = contentTypeHeader.Value.Value;
                }
            }

            if (!string.IsNullOrEmpty(webRequest.ContentType))
            {
                // Depends on request.Content being set, which the switch above does only for POST
                // and PUT. The default content type is removed first so that exactly one value is
                // sent.
                request.Content.Headers.Remove("Content-Type");
                request.Content.Headers.TryAddWithoutValidation("Content-Type", webRequest.ContentType);
            }

            return request;
        }

        /// <summary>
        /// Returns null when the factory has no proxy, because null != false is true, and also when
        /// the proxy bypasses this URL. Otherwise returns the proxy's address for the URL.
        /// </summary>
        public Uri GetProxy(Uri url)
        {
            IWebProxy proxy = _clientFactory.GetProxy();
            if (proxy?.IsBypassed(url) != false)
            {
                return null;
            }

            return proxy.GetProxy(url);
        }

        /// <summary>
        /// A Timeout of 5000 creates one client with a 5-second timeout on first use and returns
        /// that same client for later 5000 ms requests. GetOrAdd makes concurrent first calls
        /// return a single stored client.
        /// </summary>
        private HttpClient GetClientForRequest(IObbetixHttpWebRequest webRequest)
        {
            return webRequest.Timeout.HasValue
                ? _clients.GetOrAdd(webRequest.Timeout.GetValueOrDefault(),
                    timeout => _clientFactory.CreateClient(TimeSpan.FromMilliseconds(timeout)))
                : _httpClient;
        }
    }
}
