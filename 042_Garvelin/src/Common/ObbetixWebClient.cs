/*
 * Downloads HTTP bodies into memory or into a file, and uploads byte data, through one shared
 * HttpClient whose default headers disable caching. Each transfer has a blocking method that
 * drives a private async helper through AsyncHelpers.RunSync, plus an Async form that only queues
 * the blocking method on PlatformDispatch at high priority. SetupRequestForDownload and
 * SetupRequestForUpload build every request and choose between a body and a query string from
 * paramsOnUrl and UsePOSTAlways. Response bodies are read in BUFFER_SIZE chunks and checked
 * against Content-Length, with progress reported whenever the rounded percentage rises. Results
 * reach callers through callback_complete, or through a rethrown exception when no callback is
 * given.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Garvelin.Common;
using Garvelin.Threading;

namespace Garvelin.Common
{
    /// <summary>
    /// Static HTTP helper. Each public method goes to ObbetixWebClientOld while UseOLD is set. The
    /// synchronous variants block on async work through AsyncHelpers.RunSync, and callbacks always
    /// get userState back as their first argument.
    /// </summary>
    public class ObbetixWebClient
    {
         /// <summary>
         /// Shared by every request, so anything set on its defaults affects all calls; the static
         /// constructor adds a no-cache Cache-Control header.
         /// </summary>
         private static HttpClient _httpClient;
        /// <summary>
        /// Chunk size for reading response streams and for writing file data.
        /// </summary>
        private const int BUFFER_SIZE = 8192;
        /// <summary>
        /// Default timeout in milliseconds (30 s), applied through
        /// CancellationTokenSource.CancelAfter.
        /// </summary>
        private const int TIMEOUT_DEFAULT = 30000;


         /// <summary>
         /// Consulted only when paramsOnUrl is null: true puts the parameters in the request body,
         /// false puts them on the query string.
         /// </summary>
         public static bool UsePOSTAlways;
        /// <summary>
        /// Checked on entry to every public transfer method, including the blocking call that each
        /// Async form dispatches, so a later change affects queued calls too.
        /// </summary>
        public static bool UseOLD;

         /// <summary>
         /// Both flags start as true, so every transfer goes to ObbetixWebClientOld until a caller
         /// clears UseOLD.
         /// </summary>
         static ObbetixWebClient()
         {
           UsePOSTAlways = true;
           UseOLD = true;

           _httpClient = new HttpClient();
           _httpClient.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue() {NoCache = true};
         }
         /// <summary>
         /// Returns at once; the transfer and both callbacks run later, wherever PlatformDispatch
         /// runs the action. On the UseOLD path only url through paramsOnUrl are forwarded, so
         /// timeoutMS and headers are not passed.
         /// </summary>
         public static void ObbetixDownloadDataAsync(string url, NameValueCollection requestParams, object userState, Action<object, int, int> callback_progress, Action<object, Exception, bool, byte[]> callback_complete, bool? paramsOnUrl = null, int timeoutMS = TIMEOUT_DEFAULT, NameValueCollection headers = null)
         {
            if (UseOLD)
             {
               ObbetixWebClientOld.ObbetixDownloadDataAsync(url, requestParams, userState, callback_progress, callback_complete, paramsOnUrl);
               return;
            }
            
            // Inside the dispatched action, ObbetixDownloadData rethrows only when
            // callback_complete is null; with a callback, a failure reaches the caller as its
            // Exception argument.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.High, () =>
            {
                ObbetixDownloadData(url, requestParams, userState, callback_progress, callback_complete, paramsOnUrl, timeoutMS, headers);
            });
         }
         
        /// <summary>
        /// Blocks until the whole body is in memory and returns it. On failure it returns null once
        /// callback_complete has been told, because rh.Result is then never set.
        /// </summary>
        public static byte[] ObbetixDownloadData(string url, NameValueCollection requestParams = null, object userState = null, Action<object, int, int> callback_progress = null, Action<object, Exception, bool, byte[]> callback_complete = null, bool? paramsOnUrl = null, int timeoutMS = TIMEOUT_DEFAULT, NameValueCollection headers = null)
        {
            if (UseOLD)
             {
               return ObbetixWebClientOld.ObbetixDownloadData(url, requestParams, userState, callback_progress, callback_complete, paramsOnUrl);
             }
            
            // Receives the body from DownloadDataAsync so it can be returned after the synchronous
            // wait.
            var rh = new ResultHolder();
            try
            {
                // The request is disposed only after RunSync returns, that is, after
                // DownloadDataAsync has finished with it.
                using (var request = SetupRequestForDownload(url, requestParams, paramsOnUrl, headers))
                {
                    AsyncHelpers.RunSync(async () =>
                    {
                        await DownloadDataAsync(request, rh, userState, callback_progress, timeoutMS);
                    });
                }

                // Success is reported with a null exception, false as the third argument and the
                // downloaded bytes.
                callback_complete?.Invoke(userState, null, false, rh.Result);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("ObbetixDownloadData: exception: " + ex.Message + " , during download from: " + url);
                callback_complete?.Invoke(userState, ex, false, null);

                // With a callback the exception counts as delivered and null is returned; without
                // one, throw passes the original exception to the caller with its stack intact.
                if (callback_complete == null) // send throw only if didn't send exception
                {
                    throw;
                }
            }
            return rh.Result;
        }
        
        /// <summary>
        /// Fills rh.Result and fails on a non-success status or on a missing Content-Length, so a
        /// response without that header cannot be downloaded this way. The timeout token goes only
        /// to SendAsync, so it limits the wait for headers and not the body reads in ReadResponse.
        /// </summary>
        private static async Task DownloadDataAsync(HttpRequestMessage request, ResultHolder rh, object userState, Action<object, int, int> callback_progress, int timeoutMS)
        {
            using (var ct = new CancellationTokenSource())
            {
                ct.CancelAfter(timeoutMS);

                // ResponseHeadersRead returns once the headers arrive, so ReadResponse streams the
                // body instead of HttpClient buffering it all first.
                using (HttpResponseMessage response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct.Token))
                {
                    response.EnsureSuccessStatusCode();
                    long? contentLen = response.Content.Headers.ContentLength;
                    if (contentLen == null) { throw new ArgumentException("content length null 1"); }
                    long fullSize = contentLen.GetValueOrDefault();
                    
                    using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                    {
                        var data = await ReadResponse(contentStream, fullSize, userState, callback_progress);
                        rh.Result = data;
                    }
                }
            }
        }

        /// <summary>
        /// Queues ObbetixDownloadFile, whose resume and cancellation rules apply unchanged.
        /// </summary>
        public static void ObbetixDownloadFileAsync(string url, string filename, NameValueCollection requestParams = null, object userState = null, Action<object, int, int> callback_progress = null, Action<object, Exception, bool, byte[]> callback_complete = null, bool? paramsOnUrl = null, bool resumable = false, Func<object, bool> get_cancel = null, int timeoutMS = TIMEOUT_DEFAULT, NameValueCollection headers = null)
        {
          if (UseOLD)
             {
               ObbetixWebClientOld.ObbetixDownloadFileAsync(url, filename, requestParams, userState, callback_progress, callback_complete, paramsOnUrl, resumable, get_cancel);
               return;
            }
            
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.High, () =>
            {
                ObbetixDownloadFile(url, filename, requestParams, userState, callback_progress, callback_complete, paramsOnUrl, resumable, get_cancel, timeoutMS, headers);
            });
         }
        
        /// <summary>
        /// Writes the body to filename. callback_complete always receives null as its data
        /// argument. A download that stops short of the expected size, for instance because the
        /// stream closed early, is reported to the callback as an ArgumentException but is never
        /// thrown. Cancellation and other failures go through the catch block.
        /// </summary>
        public static void ObbetixDownloadFile(string url, string filename, NameValueCollection requestParams = null, object userState = null, Action<object, int, int> callback_progress = null, Action<object, Exception, bool, byte[]> callback_complete = null, bool? paramsOnUrl = null, bool resumable = false, Func<object, bool> get_cancel = null, int timeoutMS = TIMEOUT_DEFAULT, NameValueCollection headers = null)
        {
            if (UseOLD)
            {
                ObbetixWebClientOld.ObbetixDownloadFile(url, filename, requestParams, userState, callback_progress, callback_complete, paramsOnUrl, resumable, get_cancel);
                return;
            }
         
            var rh = new ResultHolder();
            try
            {
                AsyncHelpers.RunSync(async () =>
                {
                    await DownloadFileAsync(rh, url, filename, requestParams, userState, callback_progress, callback_complete, paramsOnUrl, resumable, get_cancel, timeoutMS, headers);
                });

                // IsComplete compares the bytes now in the file with the expected full size; for
                // example 900 of 1000 gives false and the size-mismatch error.
                if (rh.IsComplete)
                {
                    callback_complete?.Invoke(userState, null, false, null);
                }
                else
                {
                    callback_complete?.Invoke(userState, new ArgumentException("Downloaded size does not match content length"), false, null);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("ObbetixDownloadFile: exception: " + ex.Message + " , during download from: " + url);
                callback_complete?.Invoke(userState, ex, false, null);

                if (callback_complete == null) // send throw only if didn't send exception
                {
                    throw;
                }
            }
        }
        
        /// <summary>
        /// position counts the bytes in the file, including any resumed part, and fullSize is the
        /// length of the whole resource. Progress and the final IsComplete check therefore refer to
        /// the complete file even when only its tail is fetched.
        /// </summary>
        private static async Task DownloadFileAsync(ResultHolder rh, string url, string filename, NameValueCollection requestParams, object userState, Action<object, int, int> callback_progress, Action<object, Exception, bool, byte[]> callback_complete, bool? paramsOnUrl, bool resumable, Func<object, bool> get_cancel, int timeoutMS, NameValueCollection headers)
        {
            long position = 0;
            long fullSize = 0;
            var runDownload = true;
            long rangeStart = 0;
            
            // Without resumable, or with no file yet, rangeStart stays 0 and FileMode.Create below
            // truncates the file.
            if (resumable && File.Exists(filename))
            {
                // Item1 says whether a ranged probe came back shorter than the full body; Item2 is
                // the full length, used as the resume target.
                var acceptRanges = await DoesUrlAcceptRanges(url, requestParams, paramsOnUrl, headers);
                bool doesAcceptRange = acceptRanges.Item1;
                fullSize = acceptRanges.Item2;

                if (doesAcceptRange)
                {
                    var fi = new FileInfo(filename);
                    fi.Refresh();
                    position = (int) fi.Length;
                    // An empty file, or one longer than the resource, is deleted and the download
                    // restarts at byte 0. For fullSize 1000: a 400-byte file resumes at 400, a
                    // 1000-byte file is already done, and a 1200-byte file restarts.
                    if (position <= 0 || position > fullSize)
                    {
                        Logging.Instance.LogInformation("ObbetixDownloadFile: Download cannot be continued, has invalid size: " + filename);
                        File.Delete(filename);
                        position = 0;
                    }
                    else if (position == fullSize)
                    {
                        Logging.Instance.LogInformation("ObbetixDownloadFile: Download has finished already: " + filename);
                        // Reports position of position so listeners see 100 percent with nothing
                        // fetched; position equal to fullSize then makes IsComplete true.
                        callback_progress?.Invoke(userState, (int) position, (int) position);
                        runDownload = false;
                    }
                    else
                    {
                        Logging.Instance.LogInformation($"ObbetixDownloadFile: Continuing download of: {filename} , at pos: {position}");
                        rangeStart = position;
                    }
                }
                else
                {
                    Logging.Instance.LogInformation("ObbetixDownloadFile: Server does not support ranges: " + url);
                    // The partial file is dropped because a server that ignores Range would resend
                    // the body from the start.
                    File.Delete(filename);
                    position = 0;
                }
            }

            if (runDownload)
            {
                using (HttpRequestMessage request = SetupRequestForDownload(url, requestParams, paramsOnUrl, headers))
                {
                    using (var ct = new CancellationTokenSource())
                    {
                        ct.CancelAfter(timeoutMS);

                        // An open-ended range (bytes=rangeStart-) requests only the missing tail.
                        if (rangeStart > 0)
                        {
                            request.Headers.Range = new RangeHeaderValue(rangeStart, null);
                        }
                        
                        Logging.Instance.LogInformation($"ObbetixDownloadFile: DownloadFile: start: {rangeStart} , URI: {request.RequestUri.AbsoluteUri} , filename: {filename}");

                        using (HttpResponseMessage response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct.Token))
                        {
                            response.EnsureSuccessStatusCode();

                            // When resuming, Content-Length covers only the tail, so the fullSize
                            // from the probe is kept; a fresh download takes its target from this
                            // response.
                            if (rangeStart == 0)
                            {
                                var contentLen = response.Content.Headers.ContentLength; // if ranes are requested, this is size of download (not full size)
                                if (contentLen == null) { throw new ArgumentException("content length null 2"); }
                                fullSize = contentLen.GetValueOrDefault();
                            }

                            using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                            {
                                // OpenOrCreate keeps the resumed bytes, while Create empties the
                                // file for a fresh download.
                                using (FileStream fileStream = File.Open(filename, rangeStart > 0 ? FileMode.OpenOrCreate : FileMode.Create))
                                {
                                    byte[] buffer = new byte[BUFFER_SIZE];

                                    // Seeking to the end makes every write an append after the
                                    // existing content.
                                    fileStream.Seek(0, SeekOrigin.End);

                                    var lastPercent = 0;
                                    var cancelled = false;
                                    do
                                    {
                                        var count = await contentStream.ReadAsync(buffer, 0, BUFFER_SIZE);
                                        // If the stream ends before fullSize, the loop exits with
                                        // position short, and IsComplete later reports that.
                                        if (count == 0)
                                        {
                                            break;
                                        }
                                        await fileStream.WriteAsync(buffer, 0, count);

                                        position += count;
                                        if (callback_progress != null)
                                        {
                                            // Progress fires only when the rounded percentage
                                            // rises. With fullSize 10000000 and full 8192-byte
                                            // reads, nothing is reported until 57344 bytes (0.57
                                            // rounds to 1).
                                            var percent = (int) Math.Round((double) position / fullSize * 100);
                                            if (percent > lastPercent)
                                            {
                                                callback_progress(userState, (int) position, (int) fullSize);
                                                lastPercent = percent;
                                            }
                                        }
                                        // Stops at exactly the expected size without waiting for
                                        // the server to close the stream.
                                        if (position == fullSize)
                                        {
                                            break;
                                        }

                                        // More bytes than expected ends the download with an
                                        // exception; the bytes already written stay in the file.
                                        if (position > fullSize)
                                        {
                                            throw new ArgumentException($"fullSize exceeded 2: {position} of {fullSize}");
                                        }

                                        // get_cancel is polled after each chunk with userState.
                                        // When it returns true, the loop ends and the throw below
                                        // follows, leaving the partial file for a later resumable
                                        // call.
                                        cancelled = (get_cancel != null) && get_cancel(userState);
                                    } while (!cancelled);

                                    if (cancelled)
                                    {
                                        throw new ArgumentException("file download cancelled");
                                    }
                                }
                            }

                            // A last call at 100 percent, even when rounding had already reached
                            // 100 before the final bytes arrived; it is skipped when the stream
                            // ended short.
                            if ((callback_progress != null) && (position == fullSize))
                            {
                                callback_progress(userState, (int) position, (int) fullSize);
                            }
                        }
                    }
                }
            }

            // Also true when the download was skipped because the file was already complete.
            rh.IsComplete = position == fullSize;
        }

        /// <summary>
        /// Queues ObbetixUploadData at high priority and returns at once.
        /// </summary>
        public static void ObbetixUploadDataAsync(string url, NameValueCollection requestParams, byte[] data, object userState, Action<object, int, int> callback_progress, Action<object, Exception, bool, byte[]> callback_complete, bool? paramsOnUrl = null, NameValueCollection headers = null)
        {
          if (UseOLD)
             {
               ObbetixWebClientOld.ObbetixUploadDataAsync(url, requestParams, data, userState, callback_progress, callback_complete, paramsOnUrl);
               return;
            }
            
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.High, () =>
            {
                ObbetixUploadData(url, requestParams, data, userState, callback_progress, callback_complete, paramsOnUrl, headers);
            });
         }
        /// <summary>
        /// Returns the response body. The callback and rethrow rules are the same as in
        /// ObbetixDownloadData.
        /// </summary>
        public static byte[] ObbetixUploadData(string url, NameValueCollection requestParams, byte[] data, object userState = null, Action<object, int, int> callback_progress = null, Action<object, Exception, bool, byte[]> callback_complete = null, bool? paramsOnUrl = null, NameValueCollection headers = null)
        {
            if (UseOLD)
             {
               return ObbetixWebClientOld.ObbetixUploadData(url, requestParams, data, userState, callback_progress, callback_complete, paramsOnUrl);
             }
            
            var rh = new ResultHolder();
            try
            {
                // The response body comes back through rh.Result because the async work runs
                // inside RunSync.
                AsyncHelpers.RunSync(async () =>
                {
                    await UploadDataAsync(rh, url, requestParams, data, userState, callback_progress, callback_complete, paramsOnUrl, headers);
                });
                callback_complete?.Invoke(userState, null, false, rh.Result);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("ObbetixUploadData: exception: " + ex.Message + " , during upload to: " + url);
                callback_complete?.Invoke(userState, ex, false, null);

                if (callback_complete == null) // send throw only if didn't send exception
                {
                    throw;
                }
            }
            return rh.Result;
        }
        
        /// <summary>
        /// Sends the prepared upload and reads the response body. No cancellation token is passed
        /// here, so the wait is bounded only by HttpClient.Timeout.
        /// </summary>
        private static async Task UploadDataAsync(ResultHolder rh, string url, NameValueCollection requestParams, byte[] data, object userState, Action<object, int, int> callback_progress, Action<object, Exception, bool, byte[]> callback_complete, bool? paramsOnUrl, NameValueCollection headers)
        {
            using (HttpRequestMessage request = SetupRequestForUpload(url, requestParams, data, userState, callback_progress, paramsOnUrl, headers))
            {
                using (HttpResponseMessage response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    long? contentLen = response.Content.Headers.ContentLength;
                    // A response without Content-Length fails the call even though the data has
                    // already been sent.
                    if (contentLen == null) { throw new ArgumentException("content length null 4"); }
                    long fullSize = contentLen.GetValueOrDefault();
                    
                    using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                    {
                        // Called without a progress callback, so progress during an upload comes
                        // only from ProgressableByteContent while the body is sent.
                        var data_response = await ReadResponse(contentStream, fullSize);

                        rh.Result = data_response;
                    }
                }
            }
        }
        
        /// <summary>
        /// Joins entries as key=value pairs separated by '&amp;', URL-encoding the values but not
        /// the keys; null or empty input gives an empty string. For example, a="1 2" and
        /// b="x&amp;y" give a=1+2&amp;b=x%26y. A key with several values is sent once, with its
        /// values comma-joined by the indexer.
        /// </summary>
        public static string GetParamsStr(NameValueCollection postParams)
        {
            string paramsStr = string.Empty;

            if ((postParams != null) && (postParams.Count > 0))
            {
                var sb = new StringBuilder();
                var first = true;
                foreach (var key in postParams.AllKeys)
                {
                    if (!first)
                    {
                        sb.Append("&");
                    }
                    sb.Append(key);
                    sb.Append("=");
                    sb.Append(HttpUtility.UrlEncode(postParams[key]));
                    first = false;
                }
                paramsStr = sb.ToString();
            }

            return paramsStr;
        }

        /// <summary>
        /// Builds a form-encoded POST when paramsOnUrl is false, or when it is null and
        /// UsePOSTAlways is set; otherwise it builds a GET with the parameters on the query string.
        /// For example, paramsOnUrl null with UsePOSTAlways false gives GET url?a=1.
        /// </summary>
        private static HttpRequestMessage SetupRequestForDownload(string url, NameValueCollection requestParams, bool? paramsOnUrl, NameValueCollection headers = null)
        {
            HttpRequestMessage request;
            // && binds tighter than ||, so this reads as (null and UsePOSTAlways) or explicitly
            // false.
            if ((paramsOnUrl == null) && (UsePOSTAlways) || (paramsOnUrl == false))
            {
                request = CreateRequest(url);
                request.Method = HttpMethod.Post;
                var postParams = GetParamsStr(requestParams);
                var bytes_data = Encoding.UTF8.GetBytes(postParams);
                request.Content = new ByteArrayContent(bytes_data);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            else
            {
                var getParams = GetParamsStr(requestParams);
                // '?' is appended even when there are no parameters, which leaves a trailing '?'
                // on the URL.
                request = CreateRequest(url + "?" + getParams);
                request.Method = HttpMethod.Get;
            }

            if ((headers != null) && (headers.Count > 0))
            {
                foreach (var key in headers.AllKeys)
                {
                    // Extra headers go to the content headers when a body exists and to the
                    // request headers otherwise; HttpClient throws if a header name belongs to the
                    // other collection.
                    if (request.Content != null)
                    {
                        request.Content.Headers.Add(key, headers[key]);
                    }
                    else
                    {
                        request.Headers.Add(key, headers[key]);
                    }
                }
            }

            return request;
        }

        /// <summary>
        /// Always sends a POST whose body is wrapped in ProgressableByteContent, so
        /// callback_progress follows the send. In the body branch, the parameters and data are
        /// packed into a multipart form with a boundary from MultiPartFormUpload. In the query
        /// branch, the raw data is sent as application/zip with the parameters on the URL.
        /// </summary>
        private static HttpRequestMessage SetupRequestForUpload(string url, NameValueCollection requestParams, byte[] data, object userState, Action<object, int, int> callback_progress, bool? paramsOnUrl, NameValueCollection headers)
        {
            HttpRequestMessage request;
            byte[] content_data;
            if ((paramsOnUrl == null) && (UsePOSTAlways) || (paramsOnUrl == false))
            {
                request = CreateRequest(url);

                var multi = new MultiPartFormUpload();
                content_data = multi.SetupMultipartRequest(requestParams, data, out var form_boundary);
                request.Content = new ProgressableByteContent(content_data, userState, callback_progress);
                request.Content.Headers.Add("Content-Type", "multipart/form-data; boundary="+form_boundary);
            }
            else
            {
                var getParams = GetParamsStr(requestParams);
                request = CreateRequest(url + "?" + getParams);
                content_data = data;
                request.Content = new ProgressableByteContent(content_data, userState, callback_progress);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
            }

            request.Method = HttpMethod.Post;
            // Content-Length is set to the final buffer size, which for multipart includes the
            // form framing around the data.
            request.Content.Headers.Add("Content-Length", content_data.Length.ToString());

            if ((headers != null) && (headers.Count > 0))
            {
                foreach (var key in headers.AllKeys)
                {
                    // Every extra header goes to the content here, since an upload always has a
                    // body.
                    request.Content.Headers.Add(key, headers[key]);
                }
            }

            return request;
        }

        /// <summary>
        /// new Uri throws for a relative or malformed URL before anything is sent, and the public
        /// methods' catch blocks report that like any other failure.
        /// </summary>
        private static HttpRequestMessage CreateRequest(string url)
        {
            return new HttpRequestMessage()
            {
                RequestUri = new Uri(url)
            };
        }

        /// <summary>
        /// Makes two requests with the same method and parameters as the real download: a full one
        /// for the length, then one asking for bytes from offset 8. A server that honours ranges
        /// answers the second with a shorter Content-Length (1000 versus 992), so Item1 is true. A
        /// server that ignores Range resends 1000, so Item1 is false.
        /// </summary>
        private static async Task<Tuple<bool, long>> DoesUrlAcceptRanges(string url, NameValueCollection requestParams = null, bool? paramsOnUrl = null, NameValueCollection headers = null)
        {
            // get file size
            long fullSize = 0;
            using (HttpRequestMessage request = SetupRequestForDownload(url, requestParams, paramsOnUrl, headers))
            {
                using (var ct = new CancellationTokenSource())
                {
                    ct.CancelAfter(TIMEOUT_DEFAULT);
                    using (HttpResponseMessage response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();

                        var contentLen = response.Content.Headers.ContentLength;
                        if (contentLen == null) { throw new ArgumentException("content length null 5"); }
                        fullSize = contentLen.GetValueOrDefault();
                    }
                }
            }

            // get partial file size
            long partialSize = 0;
            using (HttpRequestMessage request = SetupRequestForDownload(url, requestParams, paramsOnUrl, headers))
            {
                request.Headers.Range = new RangeHeaderValue(8, null);  // just do some short range

                using (var ct = new CancellationTokenSource())
                {
                    ct.CancelAfter(TIMEOUT_DEFAULT);
                    using (HttpResponseMessage response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                    {
                        // For a body of 8 bytes or fewer, a server that honours ranges answers
                        // 416, so this throws and the file download fails.
                        response.EnsureSuccessStatusCode();
                        
                        var contentLen = response.Content.Headers.ContentLength; // response to range request has file size 
                        if (contentLen == null) { throw new ArgumentException("content length null 6"); }
                        partialSize = contentLen.GetValueOrDefault();
                    }
                }
            }

            var returnVal = new Tuple<bool, long>((fullSize > partialSize), fullSize);

            return returnVal;
        }

        /// <summary>
        /// Copies the stream into memory, never asking for more than the bytes still expected, and
        /// stops at fullSize or at end of stream. A stream that ends early returns the shorter
        /// array without an error. When fullSize is 0, a zero-length read ends the loop and an
        /// empty array is returned.
        /// </summary>
        private static async Task<byte[]> ReadResponse(Stream contentStream, long fullSize, object userState = null, Action<object, int, int> callback_progress = null)
        {
            // read response.  Note => ASP.Net WebClient does this for us and returns value from UploadDataCompleted event, but null if error (due to timeout etc). 
            long position = 0;
            byte[] buffer = new byte[BUFFER_SIZE];
            var lastPercent = 0;
            using (var received = new MemoryStream())
            {
            do
            {
                // adjust the read size so that we don't go out of  bounds of the buffer
                long numToRead = 8192;
                // Clamps the last read to what remains; for fullSize 10000 the reads ask for 8192
                // and then 1808.
                if ((fullSize - position) < numToRead)
                {
                    numToRead = fullSize - position;
                }

                var count = await contentStream.ReadAsync(buffer, 0, (int)numToRead);
                if (count == 0)
                {
                    break;
                }

                received.Write(buffer, 0, count);
                
                position += count;
                if (callback_progress != null)
                {
                    // Uses the same rising-percentage rule as the file download, so small chunks
                    // of a large body are not all reported.
                    var percent = (int) Math.Round((double) position / fullSize * 100);
                    if (percent > lastPercent)
                    {
                        callback_progress(userState, (int) position, (int) fullSize);
                        lastPercent = percent;
                    }
                }

                if (position == fullSize)
                {
                    break;
                }

                if (position > fullSize)
                {
                    throw new ArgumentException($"fullSize exceeded 3: {position} of {fullSize}");
                }
            } while (true);

            // Ensures a final full-size report; a stream that ended short gets no final call.
            if ((callback_progress != null) && (position == fullSize))
            {
                callback_progress(userState, (int) position, (int) fullSize);
            }

            return received.ToArray();
            }
        }

        /// <summary>
        /// Mutable carrier written by the async helpers and read by the blocking callers after
        /// RunSync returns.
        /// </summary>
        private class ResultHolder
        {
            public byte[] Result;
            /// <summary>
            /// Set only by DownloadFileAsync; the other paths use Result.
            /// </summary>
            public bool IsComplete;
        }
    }
}
