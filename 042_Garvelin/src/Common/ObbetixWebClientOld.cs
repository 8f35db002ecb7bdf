/*
 * Performs HTTP downloads and uploads over HttpWebRequest, reporting progress and completion
 * through callbacks, and also provides a WebClient subclass that applies a timeout. The download,
 * file-download and upload entry points build a request through SetupRequest or CreateRequest,
 * move the body in 8192-byte blocks through ReadFromStream or WriteToStream, and then call
 * callback_complete. Each Async variant only queues its synchronous counterpart on
 * Threading.PlatformDispatch at high priority. The static UsePOSTAlways flag is shared state: when
 * paramsOnUrl is null, it chooses between a POST form body and a GET query string. Errors are
 * logged and passed to callback_complete, and they are rethrown only when no completion callback
 * was given.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Garvelin.Common
{
    /// <summary>
    /// WebClient subclass that sets a per-request timeout and replaces a localhost proxy with the
    /// same port on 127.0.0.1.
    /// </summary>
    public class ObbetixWebClientOld : WebClient
    {
        /// <summary>
        /// Milliseconds, since it is copied into WebRequest.Timeout; values of zero or below leave
        /// the framework default in place.
        /// </summary>
        private int _timeout;

        public ObbetixWebClientOld(int timeout = -1)
        {
            this._timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri originalUri)
        {
            // Check for proxies specifying 127.0.0.1:$port. IE will set that for localhost which actually causes errors on loopback calls.
            Uri p = Proxy.GetProxy(originalUri);
            // GetProxy returns the destination itself when the proxy is bypassed, so the Equals
            // check skips direct connections.
            if (p != null && !p.Equals(originalUri))
            {
                if (p.Host.ToLower() == "localhost")
                {
                    WebProxy webProxy = new WebProxy(new Uri(String.Format("http://127.0.0.1:{0}/", p.Port)), false)
                    {
                        UseDefaultCredentials = true
                    };

                    Proxy = null;
                    Proxy = webProxy;
                }
            }
            var request = base.GetWebRequest(originalUri);
            // Only positive values overwrite the timeout, so the default constructor argument of
            // -1 keeps the framework's value.
            if (request != null && _timeout > 0)
            {
                request.Timeout = _timeout;
            }
            return request;
        }

        /// <summary>
        /// Read by SetupRequest and ObbetixUploadData when paramsOnUrl is null: true sends
        /// parameters in a POST body, and false puts them on the query string.
        /// </summary>
        public static bool UsePOSTAlways = true;
        /// <summary>
        /// Creates the request with a 30000 ms default timeout and applies the same localhost proxy
        /// rewrite to this one request. new Uri throws on a malformed url before any request
        /// exists.
        /// </summary>
        public static HttpWebRequest CreateRequest(string url, int timeoutMS = 30 * 1000)
        {
            var uri = new Uri(url);
            var request = (HttpWebRequest) WebRequest.Create(url);
            request.Timeout = timeoutMS;
            // Check for proxies specifying 127.0.0.1:$port. IE will set that for localhost which actually causes errors on loopback calls.
            Uri proxyUri = request.Proxy.GetProxy(uri);
            if (proxyUri != null && !proxyUri.Equals(uri))
            {
                if (proxyUri.Host.ToLower() == "localhost")
                {
                    WebProxy webProxy = new WebProxy( new Uri( String.Format("http://127.0.0.1:{0}/", proxyUri.Port)), false)
                    {
                        UseDefaultCredentials = true
                    };
                    
                    request.Proxy = null;
                    request.Proxy = webProxy;
                }
            }
            return request;
        }

        /// <summary>
        /// Returns at once, so the byte array from ObbetixDownloadData is dropped and results
        /// arrive only through the callbacks.
        /// </summary>
        public static void ObbetixDownloadDataAsync(string url, System.Collections.Specialized.NameValueCollection requestParams, object userState,
            Action<object, int, int> callback_progress, Action<object, Exception, bool, Byte[]> callback_complete, bool? paramsOnUrl = null)
        {
            Threading.PlatformDispatch.DispatchAsync(Threading.PlatformDispatchPriority.High, (() =>
            {
                ObbetixDownloadData(url, requestParams, userState, callback_progress, callback_complete, paramsOnUrl);
            }));
        }
        /// <summary>
        /// Buffers the whole response in memory and returns it. callback_complete receives
        /// userState, the error or null, a flag that is always false here, and the data. A missing
        /// Content-Length gives -1, which makes ReadFromStream read to end of stream.
        /// </summary>
        public static Byte[] ObbetixDownloadData(string url, System.Collections.Specialized.NameValueCollection requestParams = null, object userState = null,
            Action<object, int, int> callback_progress = null, Action<object, Exception, bool, Byte[]> callback_complete = null, bool? paramsOnUrl = null)
        {
            Byte[] data = null;
            try
            {
                var request = SetupRequest(url, requestParams, paramsOnUrl);
                using (var response = request.GetResponse())
                {
                    using (var resStream = response.GetResponseStream())
                    {
                        data = ReadFromStream(resStream, (int)response.ContentLength, userState, callback_progress);
                    }
                }
                // Invoked after both using blocks, so the response is already closed when the
                // callback runs.
                callback_complete?.Invoke(userState, null, false, data);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("ObbetixDownloadData: exception " + ex.Message + " during download from " + url);
                callback_complete?.Invoke(userState, ex, false, null);
                // With a completion callback, the exception is reported through it and swallowed,
                // and null is returned.
                if(callback_complete == null)
                    throw;
            }
            return data;

        }

        public static void ObbetixDownloadFileAsync(string url, string filename, System.Collections.Specialized.NameValueCollection requestParams = null, 
            object userState = null, Action<object, int, int> callback_progress = null, Action<object, Exception, bool, Byte[]> callback_complete = null, 
            bool? paramsOnUrl = null, bool resumable = false, Func<object, bool> get_cancel = null)
        {
            Threading.PlatformDispatch.DispatchAsync(Threading.PlatformDispatchPriority.High, (() =>
            {
                ObbetixDownloadFile(url, filename, requestParams, userState, callback_progress, callback_complete, paramsOnUrl, resumable, get_cancel);
            }));
        }
        /// <summary>
        /// Streams the response into filename. With resumable set and the file present,
        /// DoesUrlAcceptRanges decides whether to restart, skip, or continue from the file's
        /// length.
        /// </summary>
        public static void ObbetixDownloadFile(string url, string filename, System.Collections.Specialized.NameValueCollection requestParams = null, 
            object userState = null, Action<object, int, int> callback_progress = null, Action<object, Exception, bool, Byte[]> callback_complete = null, 
            bool? paramsOnUrl = null, bool resumable = false, Func<object, bool> get_cancel = null)
        {
            try
            {
                int bytesDownloaded = 0;
                bool do_download = true;
                // Without resumable, bytesDownloaded stays 0, so FileMode.Create truncates any
                // existing file.
                if (resumable && System.IO.File.Exists(filename))
                {
                    int fullsize;
                    if (DoesUrlAcceptRanges(url, requestParams, paramsOnUrl, out fullsize))
                    {
                        var fi = new System.IO.FileInfo(filename);
                        fi.Refresh();
                        // For example, a full size of 10000 and a 4000-byte file continue with a
                        // Range request starting at byte 4000.
                        bytesDownloaded = (int)fi.Length;
                        // An empty file, or one longer than the server's full size, cannot be a
                        // prefix of the download, so it is deleted and fetched from zero.
                        if (bytesDownloaded <=0 || bytesDownloaded > fullsize)
                        {
                            Logging.Instance.LogInformation("ObbetixDownloadFile: Download cannot be continued, has invalid size: " + url);
                            System.IO.File.Delete(filename);
                            bytesDownloaded = 0;
                        }
                        else if (bytesDownloaded == fullsize)
                        {
                            Logging.Instance.LogInformation("ObbetixDownloadFile: Download has finished already: " + url);
                            // Reports progress with both values equal to the file length, then
                            // success with null data.
                            callback_progress?.Invoke(userState, bytesDownloaded, bytesDownloaded);
                            callback_complete?.Invoke(userState, null, false, null);
                            do_download = false;
                        }
                        else
                        {
                            Logging.Instance.LogInformation("ObbetixDownloadFile: Continuing download {0} at {1}", filename, bytesDownloaded);
                        }
                    }
                    else
                    {
                        // Without range support a partial file cannot be extended, so it is
                        // removed and the whole body is fetched.
                        Logging.Instance.LogInformation("ObbetixDownloadFile: Server does not support ranges: " + url);
                        System.IO.File.Delete(filename);
                        bytesDownloaded = 0;
                    }
                }
                if (do_download)
                {
                    Logging.Instance.LogInformation("ObbetixDownloadFile: DownloadFile: start: " + bytesDownloaded.ToString() + " URL: " + url + " filename: " + filename);
                    var request = SetupRequest(url, requestParams, paramsOnUrl, bytesDownloaded);
                    using (var response = request.GetResponse())
                    {
                        using (var resStream = response.GetResponseStream())
                        {
                            // A range response's Content-Length counts only the remaining bytes,
                            // so the offset is added: 6000 remaining plus 4000 on disk gives
                            // 10000. -1 marks an unknown length.
                            int contentLength = response.ContentLength < 0 ? -1 : (int)response.ContentLength + bytesDownloaded;
                            byte[] dataRead = new byte[8192];
                            // Append when resuming so existing bytes are kept; otherwise Create
                            // starts a fresh file.
                            using (var fs = new System.IO.FileStream(filename, bytesDownloaded > 0 ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write))
                            {
                                fs.Seek(0, System.IO.SeekOrigin.End);// very important, continue from previous offset
                                int bytesRead;
                                do
                                {
                                    bytesRead = resStream.Read(dataRead, 0, dataRead.Length);
                                    if (bytesRead > 0)
                                    {
                                        fs.Write(dataRead, 0, bytesRead);
                                        bytesDownloaded += bytesRead;
                                        callback_progress?.Invoke(userState, bytesDownloaded, contentLength);
                                    }
                                    // Polled after every block, including the final zero-byte
                                    // read. Breaking leaves the partial file on disk, where a
                                    // later resumable call can continue it.
                                    if (get_cancel != null)
                                    {
                                        if (get_cancel(userState))
                                            break;
                                    }
                                } while (bytesRead > 0);
                                // With an unknown length, a stream that ran to its end counts as
                                // complete. A cancelled transfer keeps -1 and is reported as a
                                // mismatch.
                                if (contentLength < 0 && bytesRead <= 0)
                                    contentLength = bytesDownloaded;
                            }

                            // A short transfer or a cancellation is reported through
                            // callback_complete as an ArgumentException rather than thrown.
                            if (bytesDownloaded == contentLength)
                            {
                                callback_complete?.Invoke(userState, null, false, null);
                            }
                            else
                            {
                                callback_complete?.Invoke(userState, new ArgumentException("Downloaded size does not match content length"), false, null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("ObbetixDownloadFile: exception " + ex.Message + " during download from " + url);
                callback_complete?.Invoke(userState, ex, false, null);
                if (callback_complete == null)
                    throw;
            }
        }

        public static void ObbetixUploadDataAsync(string url, System.Collections.Specialized.NameValueCollection requestParams, Byte[] data,
            object userState, Action<object, int, int> callback_progress, Action<object, Exception, bool, Byte[]> callback_complete, bool? paramsOnUrl = null)
        {
            Threading.PlatformDispatch.DispatchAsync(Threading.PlatformDispatchPriority.High, (() =>
            {
                ObbetixUploadData(url, requestParams, data, userState, callback_progress, callback_complete, paramsOnUrl);
            }));
        }
        /// <summary>
        /// Sends either a multipart form that holds both the parameters and the data, or the raw
        /// data as application/zip with the parameters on the query string. Returns the response
        /// body.
        /// </summary>
        public static Byte[] ObbetixUploadData(string url, System.Collections.Specialized.NameValueCollection requestParams, Byte[] data,
            object userState = null, Action<object, int, int> callback_progress = null, Action<object, Exception, bool, Byte[]> callback_complete = null, bool? paramsOnUrl = null)
        {
            Byte[] res = null;
            try
            {
                byte[] outputBytes;
                HttpWebRequest request;
                // Same selection as SetupRequest: an explicit false, or null while UsePOSTAlways
                // is set, chooses the multipart body.
                if (paramsOnUrl == false || (paramsOnUrl == null && UsePOSTAlways))
                {
                    request = CreateRequest(url);
                    MultiPartFormUpload m = new MultiPartFormUpload();
                    String boundry;
                    // The body and boundary come back together, and the Content-Type header must
                    // carry that same boundary.
                    outputBytes = m.SetupMultipartRequest(requestParams, data, out boundry);
                    request.ContentType = "multipart/form-data; boundary=" + boundry;
                }
                else
                {
                    String paramsStr = ObbetixWebClientOld.GetParamsStr(requestParams);
                    request = CreateRequest(url + "?" + paramsStr);
                    request.ContentType = "application/zip";
                    outputBytes = data;
                }

                request.Method = "POST";
                // ContentLength must be set before GetRequestStream is called, and the body
                // written must match it exactly.
                request.ContentLength = outputBytes.Length;

                using (System.IO.Stream requestStream = request.GetRequestStream())
                {
                    // Progress here covers only the upload bytes; the response read below passes
                    // no callback.
                    WriteToStream(requestStream, outputBytes, userState, callback_progress);
                }

                using (var response = request.GetResponse())
                {
                    using (var resStream = response.GetResponseStream())
                    {
                        res = ReadFromStream(resStream, (int)response.ContentLength);
                    }
                }
                callback_complete?.Invoke(userState, null, false, res);
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("ObbetixUploadData: exception " + e.Message + " during upload to " + url);
                callback_complete?.Invoke(userState, e, false, null);
                if (callback_complete == null)
                    throw;
            }
            return res;
        }

        /// <summary>
        /// Joins entries as key=value pairs separated by &amp;, URL-encoding only the values, so
        /// {a:"x y", b:"1"} becomes "a=x+y&amp;b=1". A null or empty collection yields an empty
        /// string.
        /// </summary>
        public static string GetParamsStr(System.Collections.Specialized.NameValueCollection postParams)
        {
            string paramsStr = String.Empty;

            if (postParams != null)
            {
                if (postParams.Count > 0)
                {
                    System.Text.StringBuilder postParamBuilder = new System.Text.StringBuilder();
                    bool first = true;
                    foreach (String paramKey in postParams.AllKeys)
                    {
                        if (!first)
                            postParamBuilder.Append("&");
                        postParamBuilder.Append(paramKey);
                        postParamBuilder.Append("=");
                        // For a key with several values, the NameValueCollection indexer returns
                        // them joined by commas before encoding.
                        postParamBuilder.Append(System.Web.HttpUtility.UrlEncode(postParams[paramKey]));
                        first = false;
                    }
                    paramsStr = postParamBuilder.ToString();
                }
            }
            return paramsStr;
        }

        /// <summary>
        /// Returns a request ready for GetResponse. In the POST branch the form body is already
        /// written; rangeFrom above zero adds a Range header starting at that byte.
        /// </summary>
        private static HttpWebRequest SetupRequest(string url, System.Collections.Specialized.NameValueCollection requestParams, bool? paramsOnUrl, int rangeFrom = 0)
        {
            HttpWebRequest request;
            if (paramsOnUrl == false || (paramsOnUrl == null && UsePOSTAlways))
            {
                request = CreateRequest(url);
                if (rangeFrom > 0)
                    request.AddRange(rangeFrom);
                request.Method = "POST";
                //params in body format
                String paramsStr = GetParamsStr(requestParams);
                // ContentLength is the UTF-8 byte count, not the character count.
                Byte[] bytesToSend = System.Text.Encoding.UTF8.GetBytes(paramsStr);

                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = bytesToSend.Length;

                // For POST the form body is written here, before the caller adds anything. Callers
                // cannot add headers or change the body afterwards, so a Range is applied above.
                using (System.IO.Stream requestStream = request.GetRequestStream())
                {
                    WriteToStream(requestStream, bytesToSend);
                }
            }
            else
            {
                String paramsStr = GetParamsStr(requestParams);
                // The "?" is appended even when there are no parameters, leaving a URL that ends
                // in "?".
                request = CreateRequest(url + "?" + paramsStr);
                request.Method = "GET";
                if (rangeFrom > 0)
                    request.AddRange(rangeFrom);
            }
            return request;
        }

        /// <summary>
        /// Reads up to length bytes, or to end of stream when length is negative; a length of 0
        /// returns an empty array without reading. Initial capacity is capped at 16 blocks (131072
        /// bytes), so a large declared length does not preallocate all of it.
        /// </summary>
        private static Byte[] ReadFromStream(System.IO.Stream stream, int length, object userState = null, Action<object, int, int> callback_progress = null)
        {
            const int blockSize = 8192;
            byte[] buffer = new byte[blockSize];

            int totalReadBytes = 0;
            using (var ms = new System.IO.MemoryStream(length > 0 ? Math.Min(length, blockSize * 16) : 0))
            {
                while (length < 0 || totalReadBytes < length)
                {
                    // With length 20000, the reads request 8192, 8192, then 3616 bytes.
                    int toRead = length < 0 ? buffer.Length : Math.Min(buffer.Length, length - totalReadBytes);
                    int readBytes = stream.Read(buffer, 0, toRead);
                    // A stream that ends early returns the bytes read so far without an error.
                    if (readBytes <= 0)
                        break;
                    ms.Write(buffer, 0, readBytes);
                    totalReadBytes += readBytes;
                    callback_progress?.Invoke(userState, totalReadBytes, length);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Copies data to the request stream in 8192-byte blocks and reports cumulative progress;
        /// 20000 bytes report 8192, 16384, then 20000.
        /// </summary>
        private static void WriteToStream(System.IO.Stream request_stream, Byte[] data, object userState = null, Action<object, int, int> callback_progress = null)
        {
            using (var ms = new System.IO.MemoryStream(data))
            {
                ms.Seek(0, System.IO.SeekOrigin.Begin);

                const int blockSize = 8192;
                byte[] buffer = new byte[blockSize];
                int written = 0;
                
                while (written < data.Length)
                {
                    int read = ms.Read(buffer, 0, blockSize);
                    written += read;
                    request_stream.Write(buffer, 0, read);
                    callback_progress?.Invoke(userState, written, data.Length);
                }
            }
        }

        /// <summary>
        /// Makes two requests, one for the whole resource and one starting at byte 8, and closes
        /// both without reading their bodies. A server that honours ranges answers the second with
        /// a length 8 bytes shorter, for example 10000 against 9992, which gives true. A server
        /// that ignores ranges returns equal lengths, and two unknown lengths of -1 also compare as
        /// false.
        /// </summary>
        private static bool DoesUrlAcceptRanges(string url, System.Collections.Specialized.NameValueCollection requestParams, bool? paramsOnUrl, out int fullsize)
        {
            fullsize = 0;
            int partsize = 0;
            //get full size
            using (var response = SetupRequest(url, requestParams, paramsOnUrl).GetResponse())
            {
                fullsize = (int)response.ContentLength;
            }
            //Get size of the range starting at byte 8 => if server accepts ranges it will be shorter than the full size
            var request = SetupRequest(url, requestParams, paramsOnUrl, 8);
            using (var response = request.GetResponse())
            {
                partsize = (int)response.ContentLength;
            }
            return fullsize > partsize; //shorter response => range support
        }
    }
}
