/*
 * Shared request pipeline for data download, data upload and file download, each offered in an
 * authenticated and an anonymous form that differ only in the isAnonymous flag. Every request
 * follows the same order: the subclass's PreRequestSetup may edit the parameter collection,
 * CreateRequest bakes those parameters into the URL or parameter dictionary, PostRequestSetup may
 * edit the built request, and the wrapped web client sends it while progress is relayed to the
 * caller. Failures are not thrown; they are caught and returned inside the response together with
 * the caller's userState. File downloads can also resume from a partial file already on disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using static Garvelin.Components.Common.Extensions.TalnotixLogManagerExtensions;
using Garvelin.Components.Common;
using Garvelin.Components.Network;

namespace Garvelin.Components.ThunderCloud.Client
{
    public abstract class ThunderCloudWebClient  : IThunderCloudWebClient
    {
        private readonly IObbetixWebClient _webClient;
        private readonly Garvelin.Components.Common.ITalnotixLogManager _logger;

        public ThunderCloudWebClient(IObbetixWebClient webClient, Garvelin.Components.Common.ITalnotixLogManager logger)
        {
            _webClient = webClient;
            _logger = logger;
        }





        /// <summary>
        /// The public overloads fix isAnonymous to false or true and forward to the private
        /// implementation. Subclasses can override the authenticated ones to adjust arguments
        /// first.
        /// </summary>
        public virtual Task<IThunderCloudWebClientResponse> ObbetixDownloadData(string url, NameValueCollection requestParams, object userState, bool paramsOnUrl, CancellationToken cancellationToken, System.Action<IThunderCloudWebClientProgress> progressCallback)
        {
            return ObbetixDownloadData(false, url, requestParams, userState, paramsOnUrl, cancellationToken, progressCallback);
        }
        public virtual Task<IThunderCloudWebClientResponse> ObbetixAnonymousDownloadData(string url, NameValueCollection requestParams, object userState, bool paramsOnUrl, CancellationToken cancellationToken, System.Action<IThunderCloudWebClientProgress> progressCallback)
        {
            return ObbetixDownloadData(true, url, requestParams, userState, paramsOnUrl, cancellationToken, progressCallback);
        }





        public virtual Task<IThunderCloudWebClientResponse> ObbetixUploadData(string url, NameValueCollection requestParams, byte[] data, object userState, bool paramsOnUrl, CancellationToken cancellationToken, System.Action<IThunderCloudWebClientProgress> progressCallback)
        {
            return ObbetixUploadData(false, url, requestParams, data, userState, paramsOnUrl, cancellationToken, progressCallback);
        }
        public virtual Task<IThunderCloudWebClientResponse> ObbetixAnonymousUploadData(string url, NameValueCollection requestParams, byte[] data, object userState, bool paramsOnUrl, CancellationToken cancellationToken, System.Action<IThunderCloudWebClientProgress> progressCallback)
        {
            return ObbetixUploadData(true, url, requestParams, data, userState, paramsOnUrl, cancellationToken, progressCallback);
        }





        public virtual Task<IThunderCloudWebClientResponse> ObbetixDownloadFile(string url, string filename, NameValueCollection requestParams, object userState, bool paramsOnUrl, bool resumable, CancellationToken cancellationToken, System.Action<IThunderCloudWebClientProgress> progressCallback)
        {
            return ObbetixDownloadFile(false, url, filename, requestParams, userState, paramsOnUrl, resumable, cancellationToken, progressCallback);
        }
        public virtual Task<IThunderCloudWebClientResponse> ObbetixAnonymousDownloadFile(string url, string filename, NameValueCollection requestParams, object userState, bool paramsOnUrl, bool resumable, CancellationToken cancellationToken, System.Action<IThunderCloudWebClientProgress> progressCallback)
        {
            return ObbetixDownloadFile(true, url, filename, requestParams, userState, paramsOnUrl, resumable, cancellationToken, progressCallback);
        }







        /// <summary>
        /// Resumption happens only when resumable is set and the file exists. Otherwise the
        /// download starts at offset zero, and the web client is handed the target path through
        /// request.FilePath.
        /// </summary>
        private async Task<IThunderCloudWebClientResponse> ObbetixDownloadFile(bool isAnonymous, string url, string filename, NameValueCollection requestParams, object userState, bool paramsOnUrl, bool resumable, CancellationToken cancellationToken, System.Action<IThunderCloudWebClientProgress> progressCallback)
        {
            try
            {
                await PreRequestSetup(isAnonymous, url, requestParams, userState, cancellationToken);
                var request = CreateRequest(url, null, requestParams, paramsOnUrl);

                request.FilePath = filename;

                await PostRequestSetup(isAnonymous, request, userState, cancellationToken);


                // Byte offset to resume from.
                long start = 0;
                // Example: with 500 bytes on disk and a server size of 1000, the request asks for
                // bytes from 500 on. With exactly 1000 bytes, the method returns at once after
                // reporting progress 1000/1000. With 0 or 1200 bytes, the file is deleted and
                // fetched whole.
                if (resumable && File.Exists(filename))
                {
                    // This probe sends two extra size requests before the main request, and each
                    // one passes through both setup hooks.
                    var (acceptsRanges, expectedSize) = await CheckUrlAcceptRanges(isAnonymous, url, requestParams, paramsOnUrl, cancellationToken);
                    if (acceptsRanges)
                    {

                        var fileInfo = new FileInfo(filename);
                        // Refresh makes Length read the file's current size on disk.
                        fileInfo.Refresh();
                        start = fileInfo.Length;
                        if (start <= 0  || start > expectedSize)
                        {
                            _logger.LogInformation<ThunderCloudWebClient>("Download cannot be continued, has invalid size for url=" + url);
                            File.Delete(filename);
                            start = 0;
                        }
                        else if (start == expectedSize)
                        {
                            _logger.LogInformation<ThunderCloudWebClient>("Download has finished already for url=" + url);
                            progressCallback?.Invoke(new ThunderCloudWebClientProgress { UserState = userState, Total = (int) start, Current = (int) start});
                            // The early return carries neither Data nor Exception; the complete
                            // file already on disk is the result.
                            return new ThunderCloudWebClientResponse
                            {
                                UserState = userState
                            };
                        }
                        else
                        {
                            _logger.LogInformation<ThunderCloudWebClient>($"Continuing download {filename} at {start}");
                            request.AddRange(start);
                        }

                    }
                    else
                    {
                        _logger.LogInformation<ThunderCloudWebClient>("Server does not support ranges for url=" + url);
                        // Without range support a partial file cannot be continued, so it is
                        // discarded and the whole resource is fetched again.
                        File.Delete(filename);
                        start = 0;
                    }

                }


                _logger.LogInformation<ThunderCloudWebClient>($"Download file: start: {start} URL: {url} filename: {filename}");
                // The web client reports total and current as longs; each report is turned into a
                // progress object that carries the caller's userState.
                var result = await _webClient.SendRequest(request, cancellationToken, (total, current) =>
                {
                    ProgressCallbackWrapper(progressCallback, total, current, userState);
                });


                return new ThunderCloudWebClientResponse
                {
                    UserState = userState,
                    Exception = null,
                    Data = result
                };
            }
            catch (Exception ex)
            {
                // Unlike the data download and upload paths, this path logs the failure before
                // returning it inside the response.
                _logger.LogError<ThunderCloudWebClient>("Failed during download from url={url}", ex);
                return new ThunderCloudWebClientResponse
                {
                    UserState = userState,
                    Exception = ex
                };
            }

        }






        /// <summary>
        /// Sends a request without body data and returns the web client's result bytes as Data. Any
        /// exception from setup, request creation or sending becomes the response's Exception, with
        /// Data null.
        /// </summary>
        private async Task<IThunderCloudWebClientResponse> ObbetixDownloadData(bool isAnonymous, string url, NameValueCollection requestParams, object userState, bool paramsOnUrl, CancellationToken cancellationToken, Action<IThunderCloudWebClientProgress> progressCallback)
        {
            try
            {
                await PreRequestSetup(isAnonymous, url, requestParams, userState, cancellationToken);
                var request = CreateRequest(url, null, requestParams, paramsOnUrl);
                await PostRequestSetup(isAnonymous, request, userState, cancellationToken);


                var result = await _webClient.SendRequest(request, cancellationToken, (total, current) =>
                {
                    ProgressCallbackWrapper(progressCallback, total, current, userState);
                });

                return new ThunderCloudWebClientResponse
                {
                    UserState = userState,
                    Exception = null,
                    Data = result
                };
            }
            catch (Exception ex)
            {
                return new ThunderCloudWebClientResponse
                {
                    UserState = userState,
                    Exception = ex,
                    Data = null
                };
            }
        }

        /// <summary>
        /// Same flow as data download, except that the data array is passed to CreateRequest as the
        /// request body.
        /// </summary>
        private async Task<IThunderCloudWebClientResponse> ObbetixUploadData(bool isAnonymous, string url, NameValueCollection requestParams, byte[] data, object userState, bool paramsOnUrl, CancellationToken cancellationToken, Action<IThunderCloudWebClientProgress> progressCallback)
        {
            try
            {
                await PreRequestSetup(isAnonymous, url, requestParams, userState, cancellationToken);
                var request = CreateRequest(url, data, requestParams, paramsOnUrl);
                await PostRequestSetup(isAnonymous, request,userState, cancellationToken);


                var result = await _webClient.SendRequest(request, cancellationToken, (total, current) =>
                {
                    ProgressCallbackWrapper(progressCallback, total, current, userState);                    
                });

                return new ThunderCloudWebClientResponse
                {
                    UserState = userState,
                    Exception = null,
                    Data = result
                };
            }
            catch (Exception ex)
            {
                return new ThunderCloudWebClientResponse
                {
                    UserState = userState,
                    Exception = ex,
                    Data = null
                };
            }
        }



        /// <summary>
        /// Subclass hooks. The first runs before the request exists and may add to requestParams;
        /// the second runs on the built request and may add headers. Both receive isAnonymous and
        /// decide for themselves whether to act.
        /// </summary>
        protected abstract Task PreRequestSetup(bool isAnonymous, string url, NameValueCollection requestParams, object userState, CancellationToken cancellationToken);
        protected abstract Task PostRequestSetup(bool isAnonymous, IObbetixHttpWebRequest request, object userState, CancellationToken cancellationToken);


        /// <summary>
        /// Detects range support by comparing the content size of a normal request with that of a
        /// request ranged from byte 8. A server that honours ranges reports fewer bytes, for
        /// instance 1000 against 992, giving (true, 1000). A server that ignores the range reports
        /// 1000 both times, giving false. The full size is returned either way for the resume
        /// checks.
        /// </summary>
        private async Task<Tuple<bool, long>> CheckUrlAcceptRanges(bool isAnonymous, string url, NameValueCollection requestParams, bool paramsOnUrl, CancellationToken cancellationToken)
        {
            // Each probe request gets its own pass through both hooks, with a null userState, so
            // it is set up with the same authentication as the real download.
            await PreRequestSetup(isAnonymous, url, requestParams, null, cancellationToken);
            var request = CreateRequest(url, null, requestParams, paramsOnUrl);
            await PostRequestSetup(isAnonymous, request, null, cancellationToken);

            long rangedSize;
            var fullSize = await _webClient.GetContentSize(request, cancellationToken);


            await PreRequestSetup(isAnonymous, url, requestParams, null, cancellationToken);
            var rangedRequest = CreateRequest(url, null, requestParams, paramsOnUrl);
            await PostRequestSetup(isAnonymous, rangedRequest, null, cancellationToken);

            rangedRequest.AddRange(8);
            rangedSize = await _webClient.GetContentSize(rangedRequest, cancellationToken);

            return new Tuple<bool, long>(fullSize > rangedSize, fullSize);
        }


        /// <summary>
        /// With paramsOnUrl, every parameter goes into the query string and the data, when non-null,
        /// is sent as the body. Otherwise the parameters are passed as a dictionary, along with the
        /// data when it is non-null.
        /// </summary>
        private IObbetixHttpWebRequest CreateRequest(string url, byte[] data, NameValueCollection requestParams, bool paramsOnUrl)
        {
            // The "?" is appended unconditionally, including when the collection is empty or the
            // URL already contains a query.
            if (paramsOnUrl)
            {
                url = url + "?" + requestParams.ToQueryString();
                if (data != null)
                {
                    return _webClient.CreateRequest(url, data, new Dictionary<string, string>());
                }
                return _webClient.CreateRequest(url, (IDictionary<string, string>)null);
            }

            if (data != null)
            {
                return _webClient.CreateRequest(url, data, requestParams.ToDictionary());
            }
            else
            {
                return _webClient.CreateRequest(url, requestParams.ToDictionary());
            }
        }



        /// <summary>
        /// Skips creating a progress object when no callback was given; the long values are
        /// narrowed to int for the progress object.
        /// </summary>
        private void ProgressCallbackWrapper(System.Action<IThunderCloudWebClientProgress> callback, long total, long current, object userState)
        {
            if (callback != null)
            {
                callback(new ThunderCloudWebClientProgress
                {
                    UserState = userState,
                    Total = (int) total,
                    Current = (int) current
                });
            }
        }


    }
}
