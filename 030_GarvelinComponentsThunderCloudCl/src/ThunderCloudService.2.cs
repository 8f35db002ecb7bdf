/*
 * Talks to a remote server on behalf of the application. Each public method builds a set of form
 * fields, then either posts them or uploads compressed bytes through the injected web client, to
 * an endpoint formed from the configured base address. It turns the reply into a typed object, an
 * XML string or a success flag. Methods ending in Async start their work with Task.Run and report
 * through a callback on a thread-pool thread, while their blocking twins wait on that same work
 * through AsyncHandlerWrapper or block on the web client directly. Many calls pass through
 * GetResponseWrapper, which unzips or decodes the reply, deserialises it to ThunderCloudResponse
 * and folds every failure into that type, so callers read Error and ErrorCode instead of catching.
 * The only shared state is the injected services and the installation id.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Talnotix.Core;
using OBBETIX.Standard.RESTServices.Extensions;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Holds no per-request state, so concurrent calls share only the injected collaborators.
    /// Callbacks run on pool threads, so a caller that updates a user interface from one must
    /// switch threads itself. Each request's fields are built inside its own task, so arguments are
    /// read when the task runs, not when the method is called.
    /// </summary>
    public class ThunderCloudService : IThunderCloudService
    {
        private readonly IThunderCloudWebClient _webClient;
        private readonly IXmlSerialisationService _xmlSerialisationService;
        /// <summary>
        /// Read on every call rather than cached. BaseServerUrl forms each endpoint,
        /// HasInternetConnection gates GetResponseWrapper, and DisableNetworkTraffic gates only
        /// GetUserDetailsAsync. A settings change therefore applies to the next request without
        /// rebuilding this service.
        /// </summary>
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly ITalnotixLogManager _logManager;
        /// <summary>
        /// Sent as the instid form field by the account, anonymous feed, user detail, tracker,
        /// fileset, share, startup and validation requests. The server receives the same id with
        /// each of them; the group, mission and file-management calls do not send it.
        /// </summary>
        private readonly Guid _appInstallationId;

        /// <summary>
        /// Kept apart from the configurable server address, so ForgottenPasswordUrl does not change
        /// when BaseServerUrl does. The value already ends with a slash, which the page name relies
        /// on.
        /// </summary>
        private const string USER_SITE_URL = "https://users.flightportal.example/";

        /// <summary>
        /// Stores the installation id and the collaborators exactly as given. No request is made
        /// here; the first network traffic happens only when one of the methods below is called.
        /// </summary>
        public ThunderCloudService(
            Guid appInstallationId,
            IThunderCloudWebClient webClient,
            IXmlSerialisationService xmlSerialisationService,
            ITalnotixSettingsManager settingsManager,
            ITalnotixLogManager logManager)
        {
            _appInstallationId = appInstallationId;
            _webClient = webClient;
            _xmlSerialisationService = xmlSerialisationService;
            _settingsManager = settingsManager;
            _logManager = logManager;
        }

        /// <summary>
        /// Delegates to the private overload with null form fields, so this request carries no
        /// application name, version or installation id. A failure still comes back as an empty
        /// list rather than null.
        /// </summary>
        public IList<SubscriptionInfo.Feed> GetAnonymousFeeds()
        {
            return GetAnonymousFeeds(null);
        }

        /// <summary>
        /// Adds the installation id to the application name and version so the feed handler
        /// receives all three fields in one anonymous request. The blocking wait happens inside the
        /// private overload, so this call ties up the caller's thread.
        /// </summary>
        public IList<SubscriptionInfo.Feed> GetAnonymousFeeds(string appName, string version)
        {
            var postParams = new NameValueCollection
            {
                {"appname", appName},
                {"appversion", version},
                {"instid", _appInstallationId.ToString()}
            };
            return GetAnonymousFeeds(postParams);
        }

        /// <summary>
        /// Fetches the whole feed list and picks one entry locally, so every lookup costs a full
        /// request. The early return covers both a null list and the empty list the private
        /// overload returns on failure.
        /// </summary>
        public SubscriptionInfo.Feed GetAnonymousFeed(string fileName, string appName, string version)
        {
            var feeds = GetAnonymousFeeds(appName, version);
            if (feeds == null || feeds.Count == 0)
                return null;
            // The match uses string equality, which is ordinal and case-sensitive, so the file
            // name must match the feed's File value exactly.
            return feeds.Find(f => f.File == fileName);
        }

        /// <summary>
        /// Appends the page name to the fixed user-site constant; no separator is added because the
        /// constant already ends with a slash.
        /// </summary>
        public string ForgottenPasswordUrl
        {
            get
            {
                return USER_SITE_URL + "ForgottenPassword.aspx";
            }
        }

        /// <summary>
        /// Blocking form of CreateUserAccountAsync. The callback-based method is handed to
        /// AsyncHandlerWrapper.Wrap, and the returned task is waited on with
        /// GetAwaiter().GetResult(). That wait ties up the calling thread and rethrows any failure
        /// of the task directly rather than wrapped in an AggregateException.
        /// </summary>
        public CreateUserResponse CreateUserAccount(
            string username,
            string password,
            string email,
            string title,
            string firstName,
            string familyName,
            UserSex sex,
            string phone,
            string licence,
            string countryCode,
            bool emailOptOut)
        {
            return AsyncHandlerWrapper.Wrap<CreateUserResponse>(
            callback => CreateUserAccountAsync(
                callback,
                username,
                password,
                email,
                title,
                firstName,
                familyName,
                sex,
                phone,
                licence,
                countryCode,
                emailOptOut)).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Request and parsing failures never surface as exceptions to the caller. The work runs on
        /// a pool thread, and every outcome reaches completedAction as a CreateUserResponse. On
        /// failure, Error starts with a prefix that tells a network failure from any other kind.
        /// </summary>
        public void CreateUserAccountAsync(
            Action<CreateUserResponse> completedAction,
            string username,
            string password,
            string email,
            string title,
            string firstName,
            string familyName,
            UserSex sex,
            string phone,
            string licence,
            string countryCode,
            bool emailOptOut)
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                CreateUserResponse createUseerResponse;
                try
                {
                    var url = GetEndpointUrl("CreateAccount.ashx");
                    // The field names are the ones sent to the account handler. firstName goes out
                    // under firstNames, and sex is reduced to M for Male and F for every other
                    // value. emailOptOut becomes True or False through bool.ToString, with a
                    // capital first letter.
                    var postParams = new NameValueCollection
                {
                    {"username", username},
                    {"password", password},
                    {"email", email},
                    {"title", title},
                    {"firstNames", firstName},
                    {"familyName", familyName},
                    {"sex", sex == UserSex.Male ? "M" : "F"},
                    {"licence", licence},
                    {"phone", phone},
                    {"emailOptOut", emailOptOut.ToString()},
                    {"country", countryCode},
                    {"instid", _appInstallationId.ToString()}
                };
                    // Uses the web client's anonymous download, the same call GetAnonymousFeeds
                    // uses, rather than the download call the signed-in requests below use.
                    var responseWrapper = await _webClient.ObbetixAnonymousDownloadData(url, postParams);
                    // ThrowIfError is called before Data is read, so a failed reply turns into an
                    // exception handled by the catches below instead of being decoded and parsed.
                    responseWrapper.ThrowIfError();
                    var responseData = responseWrapper.Data;
                    var responseText = Encoding.UTF8.GetString(responseData);
                    // The body is decoded as UTF-8 and handed to CreateUserResponse.FromXml
                    // together with the shared serialisation service.
                    createUseerResponse = CreateUserResponse.FromXml(_xmlSerialisationService, responseText);
                }
                catch (WebException ex)
                {
                    // WebException is caught before the general case, so only transport failures
                    // get the Network error prefix. Anything else, including a failure inside
                    // FromXml, lands in the next block and gets the XML parsing error prefix.
                    _logManager.LogError<ThunderCloudService>("failed: network error", ex);
                    createUseerResponse = new CreateUserResponse()
                    {
                        Error = "Network error: " + ex.Message,
                    };
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed: network error", ex);
                    createUseerResponse = new CreateUserResponse()
                    {
                        Error = "XML parsing error: " + ex.Message,
                    };
                }
                // Reached on every path, because both catch blocks assign the response. A null
                // callback is allowed and simply skipped.
                completedAction?.Invoke(createUseerResponse);
            });
        }

        /// <summary>
        /// Reports through ThunderCloudServiceResult, so the caller receives the parsed list
        /// together with any failure message and exception. The adapter overload below builds on
        /// this one.
        /// </summary>
        public void GetUserDetailsAsync(
            IEnumerable<int> userIds,
            Action<ThunderCloudServiceResult<PeerUserInfoList>> completedAction)
        {
            Task.Run(async () =>
            {
                // Joins the ids with commas and no spaces. Ids 3, 7 and 12 give 3,7,12, a single
                // id gives just its digits, and an empty sequence gives an empty string, which is
                // still sent as the userlist field.
                var idBuilder = new StringBuilder();
                var first = true;
                foreach (var id in userIds)
                {
                    if (first)
                        first = false;
                    else
                        idBuilder.Append(',');
                    idBuilder.Append(id);
                }
                var url = GetEndpointUrl("UserDetails.ashx");
                var postParams = new NameValueCollection
                {
                    {"userlist", idBuilder.ToString()},
                    {"instid", _appInstallationId.ToString()}
                };

                // Stays null when DisableNetworkTraffic is set, so in that case no request is made
                // and the callback receives null rather than an empty result.
                ThunderCloudServiceResult<PeerUserInfoList> result = null;

                // If network traffic is disabled, don't attempt to communicate with the server at all
                if (!_settingsManager.DisableNetworkTraffic)
                {
                    try
                    {
                        // Uses the regular download call directly, not GetResponseWrapper, so
                        // HasInternetConnection is not consulted here. The UTF-8 body is
                        // deserialised straight to PeerUserInfoList, passing false as every
                        // deserialisation in this class does.
                        var responseWrapper = await _webClient.ObbetixDownloadData(url, postParams);
                        responseWrapper.ThrowIfError();
                        var responseData = responseWrapper.Data;
                        var responseXml = Encoding.UTF8.GetString(responseData);
                        result = new ThunderCloudServiceResult<PeerUserInfoList>(
                            _xmlSerialisationService.DeserialiseFromString<PeerUserInfoList>(responseXml,
                                false));
                    }
                    catch (Exception ex)
                    {
                        var message = "failed for user IDs: " + string.Join(",", userIds);
                        _logManager.LogError<ThunderCloudService>(message, ex);
                        // On failure the result still carries an empty Users list, so code that
                        // reads Data.Users does not meet null. The same message that was logged,
                        // with the failing ids joined by commas, and the exception travel with it.
                        result = new ThunderCloudServiceResult<PeerUserInfoList>(
                            new PeerUserInfoList {Users = new List<PeerUserInfo>()}, message, ex);
                    }
                }

                completedAction?.Invoke(result);
            });
        }

        /// <summary>
        /// Adapter for callers that want only the list. It forwards to the overload above and
        /// unwraps Data, passing null when the result is null, which happens when network traffic
        /// is disabled.
        /// </summary>
        public void GetUserDetailsAsync(
            IEnumerable<int> userIds,
            Action<PeerUserInfoList> completedAction)
        {
            // Map into the adapater
            GetUserDetailsAsync(userIds, (result) => completedAction?.Invoke(result?.Data));
        }

        public void GetTrackerDetailsAsync(
            IEnumerable<string> trackerIds,
            Action<TrackerInfoList> completedAction)
        {
            Task.Run(async () =>
            {
                // Builds the tracker list with the same comma joining as the user-id list; tracker
                // ids A1 and B2 become A1,B2, and no ids gives an empty field.
                var trackerIdBuilder = new StringBuilder();
                var first = true;
                foreach (var id in trackerIds)
                {
                    if (first)
                        first = false;
                    else
                        trackerIdBuilder.Append(',');
                    trackerIdBuilder.Append(id);
                }
                var url = GetEndpointUrl("TrackerDetails.ashx");
                var postParams = new NameValueCollection
                {
                    {"trackerlist", trackerIdBuilder.ToString()},
                    {"instid", _appInstallationId.ToString()}
                };
                try
                {
                    // Goes straight to the web client, so this request neither checks
                    // HasInternetConnection nor honours DisableNetworkTraffic.
                    var responseWrapper = await _webClient.ObbetixDownloadData(url, postParams);
                    responseWrapper.ThrowIfError();
                    var responseData = responseWrapper.Data;
                    var responseXml = Encoding.UTF8.GetString(responseData);
                    // The UTF-8 reply is deserialised directly to TrackerInfoList, and that list
                    // is what the callback receives on success.
                    var trackerInfoList = _xmlSerialisationService.DeserialiseFromString<TrackerInfoList>(responseXml, false);
                    completedAction?.Invoke(trackerInfoList);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed for IDs " + string.Join(",", trackerIds), ex);
                    // Any failure, whether in the download, ThrowIfError or deserialisation,
                    // reaches the callback as a null list, so the callback must handle null.
                    completedAction?.Invoke(null);
                }
            });
        }

        /// <summary>
        /// Every MissionHandler.ashx call shares one endpoint and is told apart only by its command
        /// field. The command value and the fields sent with it therefore belong together and must
        /// change together.
        /// </summary>
        public void SetAsSuperuserAsync(int userId, bool superuser, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    var postParams = new NameValueCollection
                {
                    {"command", "8"},
                    {"userid", userId.ToString()},
                    {"issuperuser", superuser.ToString()}
                };
                    // The reply is expected compressed, so GetResponseWrapper unzips before
                    // deserialising. Failures it meets are already folded into the returned
                    // response, so the catch below only sees failures outside it, such as in
                    // building the URL.
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed setting user {userId} as superuser", ex);
                    // Failures outside GetResponseWrapper still reach the caller as a
                    // ThunderCloudResponse, built from the exception by the ToThunderCloudResponse
                    // extension, so the callback has one result type on every path.
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void GetSuperuserAsync(int userId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // Sends only the command and the user id. The reply goes through the same
                    // compressed GetResponseWrapper path as the setter above.
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    var postParams = new NameValueCollection
                {
                    {"command", "1"},
                    {"userid", userId.ToString()}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed to get superuser {userId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }


        public void SetAliasAsync(string alias, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // Only the alias field goes with this request, with no installation id; the
                    // alias is posted exactly as given, null or empty included.
                    var url = GetEndpointUrl("SetAlias.ashx");
                    var postParams = new NameValueCollection
                {
                    {"alias", alias}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed setting the alias " + alias, ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void SetUserIconAsync(string imageName, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // Posts only the image name; this method sends no image data.
                    var url = GetEndpointUrl("SetIcon.ashx");
                    var postParams = new NameValueCollection
                {
                    {"imagename", imageName}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed setting user icon " + imageName, ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void GetBreadcrumbsAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("GetBreadcrumbs.ashx");
                    // syncdate is the time exactly 24 hours before the current UTC time. It is
                    // written with the round-trip o format, which keeps seven fractional digits of
                    // the seconds and ends with Z because UtcNow carries the UTC kind.
                    var postParams = new NameValueCollection
                {
                    {"syncdate", (DateTime.UtcNow - new TimeSpan(24, 0, 0)).ToString("o")}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed to get breadcrumbs", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Like the two properties below, this builds its URL from BaseServerUrl on every read
        /// rather than once, so it follows a changed server setting.
        /// </summary>
        public string UserFileHandlerUrl => GetEndpointUrl("GetUserFile.ashx");

        public string UploadFileHandlerUrl => GetEndpointUrl("Upload.ashx");

        public string UploadRouteHandlerUrl => GetEndpointUrl("UploadRoute.ashx");

        /// <summary>
        /// The isCivil argument is sent under the form field isrhd, and a null category is sent as
        /// an empty string rather than as a missing value.
        /// </summary>
        public void GetUserFilesetsAsync(Action<UserFilesets> resultCallback, bool isCivil, string category)
        {
            Task.Run(async () =>
            {
                // Starts empty and is filled only by a successful download. Any failure therefore
                // falls through to a new, empty UserFilesets rather than to null.
                var xml = string.Empty;
                try
                {
                    var url = GetEndpointUrl("UserFilesHandler.ashx");
                    var postParams = new NameValueCollection
                {
                    {"category", category ?? string.Empty},
                    {"instid", _appInstallationId.ToString()},
                    {"isrhd", isCivil.ToString()}
                };
                    var responseWrapper = await _webClient.ObbetixDownloadData(url, postParams);
                    responseWrapper.ThrowIfError();
                    var responseData = responseWrapper.Data;
                    xml = Encoding.UTF8.GetString(responseData);
                }
                catch (WebException ex)
                {
                    // An HTTP failure logs just its status description. Any other web failure logs
                    // the body read by GetWebResponseAsString, which is empty when there is no
                    // response, followed by the exception message.
                    var errorResponse = ex.Response as HttpWebResponse;
                    if (errorResponse != null)
                        _logManager.LogError<ThunderCloudService>("failed with HttpWebResponse: " + errorResponse.StatusDescription);
                    else
                        _logManager.LogError<ThunderCloudService>("failed: " + GetWebResponseAsString(ex.Response) + " : " + ex.Message);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed", ex);
                }
                // An empty or null string short-circuits to a new UserFilesets. Only real text is
                // deserialised, and that happens after the try block has finished.
                var result = string.IsNullOrEmpty(xml) ? new UserFilesets() : _xmlSerialisationService.DeserialiseFromString<UserFilesets>(xml, false);
                resultCallback?.Invoke(result);
            });
        }

        /// <summary>
        /// Blocking form of GetUserFilesetsAsync, waited on through AsyncHandlerWrapper in the same
        /// way as CreateUserAccount.
        /// </summary>
        public UserFilesets GetUserFilesets(bool isCivil, string category)
        {
            return AsyncHandlerWrapper.Wrap<UserFilesets>(callback =>
            {
                GetUserFilesetsAsync(callback, isCivil, category);
            }).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. It returns true when the reply passes
        /// ThrowIfError and its text lacks the phrase File already shared. That phrase sets
        /// permanentFail and returns false, while any exception returns false with permanentFail
        /// still false, so a caller can tell a repeated share apart from other failures.
        /// </summary>
        public bool ShareUserFile(string category, string categoryLocation, string filename, out bool permanentFail)
        {
            permanentFail = false;
            var retval = false;
            try
            {
                var url = GetEndpointUrl("ShareFile.ashx");
                var postParams = new NameValueCollection
                {
                    {"category", category},
                    {"path", categoryLocation},
                    {"filename", filename},
                    {"instid", _appInstallationId.ToString()}
                };
                // The download task is waited on with GetAwaiter().GetResult(), which blocks until
                // it finishes and rethrows the failure unwrapped, so a WebException reaches its
                // own catch block.
                var responseWrapper = _webClient.ObbetixDownloadData(url, postParams).ConfigureAwait(false).GetAwaiter().GetResult();
                responseWrapper.ThrowIfError();
                var responseData = responseWrapper.Data;
                var responseText = Encoding.UTF8.GetString(responseData);
                Console.WriteLine($"Response from web call: {responseText}");
                // A case-sensitive substring search over the whole reply; any other text, an empty
                // body included, counts as success.
                if (responseText.Contains("File already shared"))
                {
                    permanentFail = true;
                    retval = false;
                }
                else
                {
                    retval = true;
                }
            }
            catch (WebException ex)
            {
                // The web failure entry holds only the response body, so it is empty when the
                // exception carries no response.
                _logManager.LogError<ThunderCloudService>("failed: " + GetWebResponseAsString(ex.Response));
            }
            catch (Exception ex)
            {
                _logManager.LogError<ThunderCloudService>($"failed to share user file category={category}, categoryLocation={categoryLocation}, filename={filename}", ex);
            }
            return retval;
        }

        public void DeleteFileAsync(string category, string path, string filename, Action<ThunderCloudResponse> completeCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // Posts the path, category and file name with no installation id. The reply is
                    // read through the compressed GetResponseWrapper path.
                    var url = GetEndpointUrl("DeleteFile2.ashx");
                    var postParams = new NameValueCollection
                {
                    {"path", path},
                    {"category", category},
                    {"filename", filename}
                };
                    Console.WriteLine("DeleteFile: - category: {0}, path: {1}, file: {2}", category, path, filename);
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    completeCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed to delete file category={category}, path={path}, filename={filename}", ex);
                    completeCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public ThunderCloudResponse DeleteFile(string category, string path, string filename)
        {
            // The generic Wrap overload takes DeleteFileAsync as a method group with its three
            // leading arguments. The argument order here must match category, path and filename in
            // that method.
            return AsyncHandlerWrapper.Wrap<string, string, string, ThunderCloudResponse>(DeleteFileAsync, category, path, filename).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public void RenameUserFileAsync(
            string category,
            string categoryLocation,
            string filename,
            string newFilename,
            Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // Sends the file's current category, location and name along with the new
                    // name. The location is posted under the field path, as ShareUserFile and
                    // MoveUserFile also do.
                    var url = GetEndpointUrl("RenameFile2.ashx");
                    var postParams = new NameValueCollection
                {
                    {"category", category},
                    {"path", categoryLocation},
                    {"filename", filename},
                    {"newfilename", newFilename}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed to rename file category={category}, categoryLocation={categoryLocation}, filename={filename}, newFilename={newFilename}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Synchronous like ShareUserFile. It never reads the reply body, so any reply that passes
        /// ThrowIfError counts as a successful move, and every exception returns false.
        /// </summary>
        public bool MoveUserFile(string category, string categoryLocation, string filename, string newPath)
        {
            var retVal = false;
            try
            {
                var url = GetEndpointUrl("MoveFile.ashx");
                var postParams = new NameValueCollection
                {
                    {"category", category},
                    {"path", categoryLocation},
                    {"filename", filename},
                    {"destinationpath", newPath}
                };
                var responseWrapper = _webClient.ObbetixDownloadData(url, postParams).ConfigureAwait(false).GetAwaiter().GetResult();
                responseWrapper.ThrowIfError();
                retVal = true;
            }
            catch (WebException ex)
            {
                _logManager.LogError<ThunderCloudService>($"failed moving file category={category}, categoruLocation={categoryLocation}, filename={filename}, newPath={newPath} with error: " + GetWebResponseAsString(ex.Response));
            }
            catch (Exception ex)
            {
                _logManager.LogError<ThunderCloudService>($"failed moving file category={category}, categoruLocation={categoryLocation}, filename={filename}, newPath={newPath}", ex);
            }
            return retVal;
        }

        /// <summary>
        /// Uploads the tail of log.txt from the local application-data folder as a zip, then
        /// reports a single LogfileUploadStatus. OK follows an accepted upload, NotFound a missing
        /// file and ReadError an IOException. Unknown is what a web or other failure leaves, since
        /// those paths never change the starting value.
        /// </summary>
        public void UploadLogFileAsync(string userId, string appName, string caption, Action<LogfileUploadStatus> logfileUploadedAction)
        {
            Task.Run(async () =>
            {
                LogfileUploadStatus status = LogfileUploadStatus.Unknown;
                try
                {
                    // The file sits at LocalApplicationData\log.txt; the upload name below is
                    // built separately and does not reuse this file name.
                    var localFolderRoot = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    var filePath = Path.Combine(localFolderRoot, "log.txt");
                    // The upload name is the user id, the local time as yyyy-MM-dd HH.mm.ss and
                    // the app name, then Log.txt, separated by spaces. The time uses periods
                    // rather than colons, which keeps the name valid as a Windows file name.
                    var fileName = $"{userId} {DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss")} {appName} Log.txt";

                    if (File.Exists(filePath))
                    {
                        // Only upload the latest 20 MB of info (or less if the file isn't that big)
                        FileInfo fileInfo = new FileInfo(filePath);
                        fileInfo.Refresh();
                        byte[] logData;
                        // The limit 20 * 1024 * 1024 is 20,971,520 bytes. A 30 MB file of
                        // 31,457,280 bytes is positioned at byte 10,485,760, so only its final
                        // 20,971,520 bytes are kept. A file at or under the limit is read whole.
                        if (fileInfo.Length > 20 * 1024 * 1024)
                        {
                            // Upload last 20 MB
                            logData = new byte[20 * 1024 * 1024];
                            using (var fileStream = File.OpenRead(filePath))
                            {
                                fileStream.Seek(fileStream.Length - 20 * 1024 * 1024, SeekOrigin.Begin);
                                fileStream.Read(logData, 0, 20 * 1024 * 1024);
                            }
                        }
                        else
                        {
                            // Upload everything, up to 20 MB
                            logData = File.ReadAllBytes(filePath);
                        }

                        // Zip the file up 
                        var zip = ZipUtility.ZipFileData(filePath, logData, fileName);

                        // Upload to logfile zipping handler
                        var url = GetEndpointUrl("UploadLog.ashx");
                        // The zip goes up as the request body with null form fields, so no user or
                        // installation id travels beside it.
                        var responseWrapper = await _webClient.ObbetixUploadData(url, null, zip);
                        responseWrapper.ThrowIfError();
                        var responseData = responseWrapper.Data;
                        status = LogfileUploadStatus.OK;
                    }
                    else
                    {
                        _logManager.LogInformation<ThunderCloudService>("UploadLogFile: Logfile not found");
                        status = LogfileUploadStatus.NotFound;
                    }
                }
                catch (WebException ex)
                {
                    // Web failures are logged at information level, not as errors, and leave the
                    // status as Unknown.
                    _logManager.LogInformation<ThunderCloudService>("log file upload failed with error " + GetWebResponseAsString(ex.Response));
                }
                catch(IOException ex)
                {
                    // IOException is caught before the general Exception, so file read problems
                    // map to ReadError instead of Unknown.
                    var msg = string.Format("UploadLogFile: Error reading log.txt");
                    _logManager.LogError<ThunderCloudService>(msg, ex);
                    status = LogfileUploadStatus.ReadError;
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("log file upload failed", ex);
                }

                // Reached once on every path, so the action receives exactly one status per call.
                logfileUploadedAction.Invoke(status);
            });
        }

        /// <summary>
        /// Downloads a group's shared points of interest as compressed bytes and hands back the
        /// unzipped XML text. A download or unzip failure yields an empty string, never null.
        /// </summary>
        public void GetSharedPointsOfInterestXmlAsync3(int groupId, Action<string> resultCallback)
        {
            Task.Run(async () =>
            {
                byte[] poiData = null;
                try
                {
                    var url = GetEndpointUrl("GetSharedPois3.ashx");
                    var postParams = new NameValueCollection
                {
                    {"groupid", groupId.ToString()}
                };
                    var responseWrapper = await _webClient.ObbetixDownloadData(url, postParams);
                    responseWrapper.ThrowIfError();
                    poiData = responseWrapper.Data;
                    Console.WriteLine($"Download Compressed poi 3 data = {poiData.Length}");
                }
                catch (WebException ex)
                {
                    // The logged reason starts as the body text, is replaced by the status
                    // description for an HTTP failure, and falls back to ex.Message when still
                    // empty. A non-HTTP failure with no body therefore logs only the exception
                    // message.
                    var response = ex.Response as HttpWebResponse;
                    var reason = GetWebResponseAsString(ex.Response);
                    if (response != null)
                        reason = $"HttpWebResponse: {response.StatusDescription}";
                    if (string.IsNullOrEmpty(reason))
                        reason = ex.Message;

                    _logManager.LogError<ThunderCloudService>($"failed to get shared POIs for groupID {groupId} with error: {reason}");
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed to get shared POIs for groupID {groupId}", ex);
                }

                var result = string.Empty;
                // Unzipping has its own try block, so a corrupt archive is logged separately and
                // still produces the empty result.
                if (poiData != null)
                {
                    try
                    {
                        result = ZipUtility.UnzipContent(poiData);
                    }
                    catch (Exception ex)
                    {
                        _logManager.LogError<ThunderCloudService>($"failed to unzip data", ex);
                    }
                }

                resultCallback?.Invoke(result);
            });
        }

        public string GetSharedPointsOfInterestXml3(int groupId)
        {
            // Blocking form of the group download, using the Wrap overload that takes the method
            // group and the group id.
            var result = AsyncHandlerWrapper.Wrap<int, string>(GetSharedPointsOfInterestXmlAsync3, groupId).ConfigureAwait(false).GetAwaiter().GetResult();
            return result;
        }

        /// <summary>
        /// Follows the same flow as the group version above, but sends no form fields and has no
        /// fallback to ex.Message, so the logged reason can be empty.
        /// </summary>
        public void GetSharedMovingPointsOfInterestXmlAsync3(Action<string> resultCallback)
        {
            Task.Run(async () =>
            {
                byte[] poiData = null;
                try
                {
                    var url = GetEndpointUrl("GetSharedMovingPois3.ashx");
                    // This download overload takes no form fields, so only the URL identifies the
                    // request.
                    var responseWrapper = await _webClient.ObbetixDownloadData(url);
                    responseWrapper.ThrowIfError();
                    poiData = responseWrapper.Data;
                    Console.WriteLine($"Download Compressed moving poi data = {poiData.Length}");
                }
                catch (WebException ex)
                {
                    var response = ex.Response as HttpWebResponse;
                    var reason = GetWebResponseAsString(ex.Response);
                    if (response != null)
                        reason = $"HttpWebResponse: {response.StatusDescription}";
                    _logManager.LogError<ThunderCloudService>("failed geting shared moving POIs with error: " + reason);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed geting shared moving POIs", ex);
                }

                var result = string.Empty;
                if (poiData != null)
                {
                    try
                    {
                        result = ZipUtility.UnzipContent(poiData);
                    }
                    catch (Exception ex)
                    {
                        _logManager.LogError<ThunderCloudService>("failed to unzip shared moving POI unzip", ex);
                    }
                }
                resultCallback?.Invoke(result);
            });
        }

        public string GetSharedMovingPointsOfInterestXml3()
        {
            return AsyncHandlerWrapper.Wrap<string>(GetSharedMovingPointsOfInterestXmlAsync3).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Passes the download through GetResponseWrapper, so the reply is treated as compressed
        /// and every request error arrives as a ThunderCloudResponse. No failure is logged here,
        /// unlike most calls in this class.
        /// </summary>
        public void GetUserPointsOfInterestXmlAsync2(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("GetPois2.ashx");
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public ThunderCloudResponse GetUserPointsOfInterestXml2()
        {
            return AsyncHandlerWrapper.Wrap<ThunderCloudResponse>(GetUserPointsOfInterestXmlAsync2).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public void SharePointsOfInterestXmlAsync3(int groupId, string poiXml, Action<ThunderCloudResponse> completeCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("SharePois3.ashx");
                    var postParams = new NameValueCollection
                {
                    {"groupid", groupId.ToString()}
                };

                    ThunderCloudResponse response;
                    // A null or empty XML string is refused locally with an Error text and
                    // ErrorCode left at its default, without contacting the server.
                    if (string.IsNullOrEmpty(poiXml))
                    {
                        response = new ThunderCloudResponse();
                        response.Error = "POI XML is empty";
                    }
                    else
                    {
                        // The XML is zipped before upload, and the groupid field travels alongside
                        // the compressed body.
                        var compressedPoiXml = ZipUtility.ZipContent(poiXml, "xml");
                        response = await GetResponseWrapper(() => _webClient.ObbetixUploadData(url, postParams, compressedPoiXml), true);
                    }
                    completeCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    completeCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public ThunderCloudResponse SharePointsOfInterestXml3(int groupId, string poiXml)
        {
            return AsyncHandlerWrapper.Wrap<int, string, ThunderCloudResponse>(SharePointsOfInterestXmlAsync3, groupId, poiXml).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public void UploadUserPointsOfInterestXmlAsync2(string poiXml, Action<ThunderCloudResponse> completeCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("UploadPois2.ashx");
                    // Has no empty-text check, unlike the share call; the text is zipped and
                    // uploaded with no form fields.
                    var compressedPoiXml = ZipUtility.ZipContent(poiXml, "xml");
                    var response = await GetResponseWrapper(() => _webClient.ObbetixUploadData(url, null, compressedPoiXml), true);
                    completeCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    completeCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public ThunderCloudResponse UploadUserPointsOfInterestXml2(string poiXml)
        {
            return AsyncHandlerWrapper.Wrap<string, ThunderCloudResponse>(UploadUserPointsOfInterestXmlAsync2, poiXml).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Synchronous fetch of the user's subscriptions. Timeout and authentication failures
        /// become small XML documents that pass through the same deserialisation as a real reply.
        /// Any other failure leaves the XML empty and produces an object whose Error reads Failed
        /// to obtain subscription data.
        /// </summary>
        public UserSubscriptions GetUserSubscriptions()
        {
            string subscriptionsXml;
            try
            {
                // Blocks on the private validation handler, which turns connection-level web
                // failures into TimeoutException before they reach the catches here.
                subscriptionsXml = GetUserDataXml_Handler().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (AuthenticationException ex)
            {
                // The synthesised document carries the exception type name as error, and the
                // AuthenticationException's Error value cast to int as status.
                _logManager.LogError<ThunderCloudService>("failed to identify user with error: " + ex.Message);
                // Could be caused by trying to login to a local web server. This exception has its own error code, but it's still
                // essentially masking a TimeoutException so route that to the caller as a "result object"
                subscriptionsXml = $"<root><error>{ex.GetType().Name}</error><status>{(int) ex.Error}</status></root>";
            }
            catch (TimeoutException ex)
            {
                // A timeout always gets status 0, which separates it from an authentication
                // failure that carries its own numeric code.
                _logManager.LogError<ThunderCloudService>("failed to validate user due to request timeout: " + ex.Message);
                // Just return this back to the client and let it differentiate as required
                subscriptionsXml = "<root><error>" + ex.GetType().Name + "</error><status>0</status></root>";
            }
            catch (Exception ex)
            {
                _logManager.LogError<ThunderCloudService>("failed to validate user with error: " + ex.Message);
                subscriptionsXml = string.Empty;
            }
            if (!string.IsNullOrEmpty(subscriptionsXml))
            {
                UserSubscriptions result;
                try
                {
                    result = _xmlSerialisationService.DeserialiseFromString<UserSubscriptions>(subscriptionsXml, false);
                    if (!(result == null))
                    {
                        // Expired subscriptions are removed before the result is returned. A
                        // server-side Error inside the document is logged but still returned to
                        // the caller with the object.
                        result.RemoveExpiredSubscriptions();
                        if (!string.IsNullOrEmpty(result.Error))
                            _logManager.LogError<ThunderCloudService>("failed with error: " + result.Error);
                    }
                }
                catch (Exception)
                {
                    _logManager.LogError<ThunderCloudService>("failed to deserialise XML");
                    // Only the first line of the XML is logged. For a body that begins with a
                    // declaration and a newline, just the declaration appears; with no newline,
                    // the whole text is logged.
                    var xmlStart = subscriptionsXml.IndexOf('\n');
                    _logManager.LogError<ThunderCloudService>("XML starts " + (xmlStart < 0 ? subscriptionsXml : subscriptionsXml.Substring(0, xmlStart)));
                    result = new UserSubscriptions()
                    {
                        Error = "Failed to deserialise subscription data"
                    };
                }
                // Null when deserialisation itself returns null, since that case skips both the
                // expiry cleanup and the fallback object.
                return result;
            }
            _logManager.LogError<ThunderCloudService>("failed to get subscriptions");
            return new UserSubscriptions()
            {
                Error = "Failed to obtain subscription data"
            };
        }

        public void GetUserSubscriptionsAsync(bool visibleOnAwareOnly, Action<UserSubscriptions> resultCallback)
        {
            // Runs the blocking GetUserSubscriptions on a pool thread, so its wait happens off the
            // caller's thread; the lambda is synchronous and awaits nothing.
            Task.Run(() =>
            {
                try
                {
                    var retVal = GetUserSubscriptions();
                    // Filtering is skipped whenever Error is set, so error objects reach the
                    // callback untouched.
                    if (visibleOnAwareOnly && string.IsNullOrEmpty(retVal.Error))
                    {
                        // Removing at i and then decrementing makes the loop revisit the same
                        // index, which now holds the next item. With A visible, B hidden and C
                        // hidden, B is removed at index 1, the index drops to 0 and returns to 1,
                        // and C, now at 1, is removed too.
                        for (var i = 0; i < retVal.Subscriptions.Items.Count; ++i)
                        {
                            if (!retVal.Subscriptions.Items[i].VisibleOnAware)
                                retVal.Subscriptions.Items.RemoveAt(i--);
                        }
                    }
                    resultCallback?.Invoke(retVal);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed getting subscriptions", ex);
                    // Any exception, including one thrown while filtering, becomes a new
                    // UserSubscriptions whose Error is the exception message, so the callback
                    // always receives an object.
                    var errorResult = new UserSubscriptions();
                    errorResult.Error = ex.Message;
                    resultCallback?.Invoke(errorResult);
                }
            });
        }

        public void GetGroupInfoAsync(Action<ThunderCloudResponse> resultCallback, int groupTypeId = -1)
        {
            Task.Run(async () =>
            {
                try
                {
                    // A negative groupTypeId, including the default -1, sends an empty grouptype
                    // field; a value of 3 sends the text 3.
                    var typestring = "";
                    if (groupTypeId >= 0)
                        typestring = groupTypeId.ToString();
                    var url = GetEndpointUrl("GetGroup.ashx");
                    var postParams = new NameValueCollection
                {
                    {"grouptype", typestring},
                    {"compress", "true"}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

         /// <summary>
         /// Reads the reply directly rather than through GetResponseWrapper. The body is unzipped
         /// and deserialised to GroupMembership, and any failure becomes a GroupMembership carrying
         /// only the exception message.
         /// </summary>
         public void GetGroupMembershipAsync(string groupList, Action<GroupMembership> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("GetGroupUsers.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"grouplist", groupList},
                        {"compress", "true"}
                    };

                    var responseWrapper = await _webClient.ObbetixDownloadData(url, postParams);
                    responseWrapper.ThrowIfError();
                    var responseXml = ZipUtility.UnzipContent(responseWrapper.Data);
                    var response = _xmlSerialisationService.DeserialiseFromString<GroupMembership>(responseXml, false);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for groupList={groupList}", ex);
                    resultCallback?.Invoke(new GroupMembership(){Error = ex.Message});
                }
            });
         }

        public void GetUserGroupCollectionAsync(int? parentId, Action<UserGroupCollection> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // A null parentId sends an empty parent field, while a value sends its digits.
                    var idString = "";
                    if (parentId != null)
                        idString = parentId.Value.ToString();
                    var url = GetEndpointUrl("GetContainers.ashx");
                    var postParams = new NameValueCollection
                {
                    {"parent", idString},
                    {"compress", "true"}
                };
                    var responseWrapper = await _webClient.ObbetixDownloadData(url, postParams);
                    responseWrapper.ThrowIfError();
                    var xml = ZipUtility.UnzipContent(responseWrapper.Data);
                    var response = _xmlSerialisationService.DeserialiseFromString<UserGroupCollection>(xml, false);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed", ex);
                    // Any failure reaches the callback as null rather than as an empty collection,
                    // unlike the group membership call above.
                    resultCallback?.Invoke(null);
                }
            });
        }

        public void GetSupergroupAsync(int supergroupId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    // Asks for folders as well, through the getfolders field set to true,
                    // alongside the supergroup id.
                    var postParams = new NameValueCollection
                {
                    {"command", "2"},
                    {"getfolders", "true"},
                    {"supergroupid", supergroupId.ToString()}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for supergroupId={supergroupId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void CreateClassAsync(int supergroupId, string className, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    // The class name is posted as given; the server's reply comes back as a
                    // ThunderCloudResponse through the compressed path.
                    var postParams = new NameValueCollection
                {
                    {"command", "10"},
                    {"supergroupid", supergroupId.ToString()},
                    {"classname", className}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for supergorupId={supergroupId}, className={className}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void SetMemberPropertiesAsync(int userId, bool superuser, int classId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    // Sets class membership and the superuser flag in one request. The flag goes
                    // out as True or False from bool.ToString.
                    var postParams = new NameValueCollection
                {
                    {"command", "9"},
                    {"userid", userId.ToString()},
                    {"classid", classId.ToString()},
                    {"issuperuser", superuser.ToString()}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for userId={userId}, superuser={superuser}, classId={classId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }


        public void GetSupergroupSharedClassesAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("GetSupergroupSharedClasses.ashx");
                    var postParams = new NameValueCollection
                {
                    {"compress", "true"}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void GetGroupInvitesAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // GroupInviteHandler.ashx, like MissionHandler.ashx, is one endpoint whose
                    // calls differ only by command. This call sends nothing but its command value.
                    var url = GetEndpointUrl("GroupInviteHandler.ashx");
                    var postParams = new NameValueCollection
                {
                    {"command", "0"},
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void ProcessGroupInviteAsync(int inviteId, bool accept, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("GroupInviteHandler.ashx");
                    // accept is sent as True or False, and the invite id as its decimal digits.
                    var postParams = new NameValueCollection
                {
                    {"inviteid", inviteId.ToString()},
                    {"accept", accept.ToString()},
                    {"command", "1"},
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for invitedId={inviteId}, accept={accept}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void SendGroupInviteAsync(int recipientId, int setId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("GroupInviteHandler.ashx");
                    var postParams = new NameValueCollection
                {
                    {"recipientid", recipientId.ToString()},
                    {"setid", setId.ToString()},
                    {"command", "2"},
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(recipientId)}={recipientId}, {nameof(setId)}={setId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void SendGroupInvitesAsync(string recipientIds, int setId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("GroupInviteHandler.ashx");
                    // recipientIds is posted exactly as the caller formatted it. This method does
                    // no joining, unlike GetUserDetailsAsync, which builds its comma list itself.
                    var postParams = new NameValueCollection
                {
                    {"recipientids", recipientIds},
                    {"setid", setId.ToString()},
                    {"command", "4"},
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(recipientIds)}={recipientIds}, {nameof(setId)}={setId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void GetInviteInfoAsync(int recipientId, int senderId, int setId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("GroupInviteHandler.ashx");
                    var postParams = new NameValueCollection
                {
                    {"recipientid", recipientId.ToString()},
                    {"senderid", senderId.ToString()},
                    {"setid", setId.ToString()},
                    {"command", "3"},
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(recipientId)}={recipientId}, {nameof(senderId)}={senderId}, {nameof(setId)}={setId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void CreateMissionAsync(int supergroupId, string missionName, string className, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "3"},
                        {"supergroupid", supergroupId.ToString()},
                        {"classname", className },
                        {"missionname", missionName }
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(supergroupId)}={supergroupId}, {nameof(missionName)}={missionName}, {nameof(className)}={className}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void CreateMissionInFolderAsync(int supergroupId, string missionName, int folderId, string className, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    // The same as CreateMissionAsync plus a folderid field, under a command of its
                    // own.
                    var postParams = new NameValueCollection
                    {
                        {"command", "13"},
                        {"supergroupid", supergroupId.ToString()},
                        {"folderid", folderId.ToString()},
                        {"classname", className },
                        {"missionname", missionName }
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(supergroupId)}={supergroupId}, {nameof(missionName)}={missionName}, {nameof(folderId)}={folderId}, {nameof(className)}={className}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void AddUserToMissionAsync(int missionId, int userId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "4"},
                        {"userid", userId.ToString()},
                        {"missionid", missionId.ToString()}
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(missionId)}={missionId}, {nameof(userId)}={userId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void AddUsersToMissionAsync(int missionId, string userIds, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    // The user list string is sent unchanged, so its separator format is whatever
                    // the caller supplies.
                    var postParams = new NameValueCollection
                    {
                        {"command", "14"},
                        {"userlist", userIds},
                        {"missionid", missionId.ToString()}
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(missionId)}={missionId}, {nameof(userIds)}={userIds}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void AddAllUsersToMissionAsync(int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "5"},
                        {"missionid", missionId.ToString()}
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(missionId)}={missionId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void RemoveUserFromMissionAsync(int missionId, int userId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "6"},
                        {"userid", userId.ToString()},
                        {"missionid", missionId.ToString()}
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(missionId)}={missionId}, {nameof(userId)}={userId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void RemoveUsersFromMissionAsync(int missionId, string userIds, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "15"},
                        {"userlist", userIds},
                        {"missionid", missionId.ToString()}
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(missionId)}={missionId}, {nameof(userIds)}={userIds}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void RemoveAllUsersFromMissionAsync(int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "7"},
                        {"missionid", missionId.ToString()}
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(missionId)}={missionId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void RenameMissionAsync(int superuserId, int missionId, string newName, Action<ThunderCloudResponse> resultCallback, bool isrestore=false)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionHandler.ashx");
                    // superuserId is sent under the field userid, and isrestore, which defaults to
                    // false, goes out as True or False.
                    var postParams = new NameValueCollection
                    {
                        {"command", "12"},
                        {"userid", superuserId.ToString()},
                        {"isrestore", isrestore.ToString()},
                        {"missionid", missionId.ToString()},
                        {"missionname", newName}
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(superuserId)}={superuserId}, {nameof(missionId)}={missionId}, {nameof(newName)}={newName}, {nameof(isrestore)}={isrestore}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void CreateRootMissionFolderAsync(int classId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionFolderHandler.ashx");
                    // MissionFolderHandler.ashx is another shared endpoint keyed by command; this
                    // call sends only the class id.
                    var postParams = new NameValueCollection
                    {
                        {"command", "8"},
                        {"classid", classId.ToString()}
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(classId)}={classId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void CreateMissionFolderAsync(int classId, string folderName, int parentFolderId,
            Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionFolderHandler.ashx");
                    // A trailing comma inside a collection initializer is allowed in C#, so these
                    // field lists can end with one without changing what is sent.
                    var postParams = new NameValueCollection
                    {
                        {"command", "1"},
                        {"classid", classId.ToString()},
                        {"foldername", folderName},
                        {"parentid", parentFolderId.ToString()},
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(classId)}={classId}, {nameof(folderName)}={folderName}, {nameof(parentFolderId)}={parentFolderId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void DeleteMissionFolderAsync(int folderId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionFolderHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "2"},
                        {"folderid", folderId.ToString()},
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(folderId)}={folderId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void MoveMissionFolderAsync(int folderId, int parentFolderId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionFolderHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "3"},
                        {"parentid", parentFolderId.ToString()},
                        {"folderid", folderId.ToString()},
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(folderId)}={folderId}, {nameof(parentFolderId)}={parentFolderId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void RenameMissionFolderAsync(int folderId, string folderName, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionFolderHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "4"},
                        {"foldername", folderName},
                        {"folderid", folderId.ToString()},
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(folderId)}={folderId}, {nameof(folderName)}={folderName}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void SetFolderForMissionAsync(int folderId, int classId, int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionFolderHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "5"},
                        {"missionid", missionId.ToString()},
                        {"classid", classId.ToString()},
                        {"folderid", folderId.ToString()},
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(folderId)}={folderId}, {nameof(classId)}={classId}, {nameof(missionId)}={missionId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void ArchiveMissionAsync(int classId, int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionFolderHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "6"},
                        {"classid", classId.ToString()},
                        {"missionid", missionId.ToString()},
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(classId)}={classId}, {nameof(missionId)}={missionId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void RestoreMissionAsync(int classId, int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("MissionFolderHandler.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"command", "7"},
                        {"classid", classId.ToString()},
                        {"missionid", missionId.ToString()},
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(classId)}={classId}, {nameof(missionId)}={missionId}", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void UploadGARAsync(int userId, string xml, Action<ThunderCloudResponse> completeCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // The zip's file name is GAR-, the user id, a space and the UTC time as
                    // yyyyMMdd-HHmmss, ending in .xml. User 42 gets a name that starts with GAR-42
                    // and a space.
                    var url = GetEndpointUrl("UploadGar.ashx");
                    var xmlFileName = $"GAR-{userId} {DateTime.UtcNow.ToString("yyyyMMdd-HHmmss")}.xml";
                    var xmlData = ZipUtility.ZipContent(xml, xmlFileName);
                    // The zipped XML is uploaded with no form fields, and the reply is read
                    // through the compressed path.
                    var response = await GetResponseWrapper(() => _webClient.ObbetixUploadData(url, null, xmlData), true);
                    completeCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    completeCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public ThunderCloudResponse UploadGAR(int userId, string xml)
        {
            // Blocking form of UploadGARAsync; the generic arguments must stay in the order of
            // that method's parameters, user id then XML.
            return AsyncHandlerWrapper.Wrap<int, string, ThunderCloudResponse>(UploadGARAsync, userId, xml).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public void CancelGARAsync(string id, string reason, Action<ThunderCloudResponse> completeCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("CancelGar.ashx");
                    // The GAR id and reason are sent as given, and failures are not logged here,
                    // only returned as a ThunderCloudResponse.
                    var postParams = new NameValueCollection
                {
                    {"garid", id},
                    {"reason", reason},
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    completeCallback?.Invoke(response);
                }
                catch(Exception ex)
                {
                    completeCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public ThunderCloudResponse CancelGAR(string id, string reason)
        {
            return AsyncHandlerWrapper.Wrap<string, string, ThunderCloudResponse>(CancelGARAsync, id, reason).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public void GetOrbatAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("GetOrbat.ashx");
                    var postParams = new NameValueCollection
                    {
                        {"compress", "true"}
                    };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void GetSituationalDataAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("SituationalDataHandler.ashx");
                    // Shares its endpoint with DeleteControlMeasuresAsync below; only the command
                    // value separates reading from deleting.
                    var postParams = new NameValueCollection
                {
                    {"command", "0"},
                    {"compress", "true"}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        public void DeleteControlMeasuresAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("SituationalDataHandler.ashx");
                    var postParams = new NameValueCollection
                {
                    {"command", "1"},
                    {"compress", "true"}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), true);
                    resultCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed", ex);
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// The only GetResponseWrapper caller that passes compressed as false, so the startup reply
        /// is decoded as plain UTF-8 text instead of being unzipped.
        /// </summary>
        public void LogStartupAsync(string appName, string version, Action<ThunderCloudResponse> responseCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = GetEndpointUrl("logon.ashx");
                    var postParams = new NameValueCollection
                {
                    {"appname", appName},
                    {"appversion", version},
                    {"instid", _appInstallationId.ToString()}
                };
                    var response = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(url, postParams), false);
                    responseCallback?.Invoke(response);
                }
                catch (Exception ex)
                {
                    responseCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Blocks the caller and succeeds only when the whole reply equals ping, ignoring case.
        /// PING or Ping pass, while ping followed by a newline does not, and every failure is
        /// logged and returns false.
        /// </summary>
        public bool Ping()
        {
            var retVal = false;
            try
            {
                var url = GetEndpointUrl("Ping.ashx");
                var responseWrapper = _webClient.ObbetixDownloadData(url).ConfigureAwait(false).GetAwaiter().GetResult();
                responseWrapper.ThrowIfError();
                var responseData = responseWrapper.Data;
                if (string.Compare(Encoding.UTF8.GetString(responseData), "ping", true) == 0)
                    retVal = true;
            }
            catch(Exception ex)
            {
                _logManager.LogError<ThunderCloudService>("Ping failed", ex);
            }
            return retVal;
        }


        /// <summary>
        /// Plain string concatenation with no separator handling, so BaseServerUrl must end with a
        /// slash. A base ending in /api/ with Ping.ashx gives /api/Ping.ashx, while a base ending
        /// in /api gives /apiPing.ashx.
        /// </summary>
        private string GetEndpointUrl(string path)
        {
            return _settingsManager.BaseServerUrl + path;
        }

        /// <summary>
        /// Shared by both public GetAnonymousFeeds overloads, so postParams may be null. The list
        /// comes from the Feeds property of the deserialised AnonymousFeeds object. Any failure is
        /// logged with the form fields written as a query string and replaced by a new empty list.
        /// </summary>
        private IList<SubscriptionInfo.Feed> GetAnonymousFeeds(NameValueCollection postParams)
        {
            try
            {
                var url = GetEndpointUrl("GetAnonymousFeedsHandler.ashx");
                var responseWrapper = _webClient.ObbetixAnonymousDownloadData(url, postParams).ConfigureAwait(false).GetAwaiter().GetResult();
                responseWrapper.ThrowIfError();
                var responseData = responseWrapper.Data;
                var responseXml = Encoding.UTF8.GetString(responseData);
                var feeds = _xmlSerialisationService.DeserialiseFromString<SubscriptionInfo.AnonymousFeeds>(responseXml, false).Feeds;
                return feeds;
            }
            catch (Exception ex)
            {
                _logManager.LogError<ThunderCloudService>("failed: " + NameValueCollectionExtensions.ToQueryString(postParams), ex);
                return new List<SubscriptionInfo.Feed>();
            }
        }

        /// <summary>
        /// Fetches the compressed validation document and returns it unzipped. Connection-level web
        /// failures are rethrown as TimeoutException, with the original kept as the inner
        /// exception, so GetUserSubscriptions can report them apart from other errors.
        /// </summary>
        private async Task<string> GetUserDataXml_Handler()
        {
            string responseXml;
            try
            {
                var url = GetEndpointUrl("UserValidationHandler.ashx");
                var postParams = new NameValueCollection
                {
                    {"instid", _appInstallationId.ToString()},
                    {"compress", "true"}
                };
                var responseWrapper = await _webClient.ObbetixDownloadData(url, postParams);
                responseWrapper.ThrowIfError();
                var responseData = responseWrapper.Data;
                responseXml = ZipUtility.UnzipContent(responseData);
            }
            catch (WebException ex)
            {
                // Connect, send and receive failures, a closed connection and a real timeout are
                // all treated alike as a timeout.
                switch (ex.Status)
                {
                    case WebExceptionStatus.ConnectFailure:
                    case WebExceptionStatus.ReceiveFailure:
                    case WebExceptionStatus.SendFailure:
                    case WebExceptionStatus.ConnectionClosed:
                    case WebExceptionStatus.Timeout:
                        throw new TimeoutException("Web request timeout", ex);
                    // UnknownError becomes a timeout only when an inner SocketException reports
                    // TimedOut. Otherwise the original exception is rethrown with throw, which
                    // keeps its stack trace.
                    case WebExceptionStatus.UnknownError:
                        // It can be certain forms of socket error that suggest a failed connection State
                        // So attempt to test for that and raise if necessary
                        var socketEx = ex.FindInnerException<SocketException>();
                        if (socketEx != null && socketEx.SocketErrorCode == SocketError.TimedOut)
                        {
                            throw new TimeoutException("Web request timeout", ex);
                        }
                        throw;
                    default:
                        throw;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return responseXml;
        }

        /// <summary>
        /// Takes a function that starts the request, so nothing is sent when HasInternetConnection
        /// is false. The reply is unzipped when compressed is set, otherwise decoded as UTF-8, and
        /// then deserialised to ThunderCloudResponse. Failures are returned, not thrown: no
        /// connection or an empty body give ErrorCode 1, a web failure with a response gives its
        /// HTTP status, and anything else gives the exception's HResult.
        /// </summary>
        private async Task<ThunderCloudResponse> GetResponseWrapper(Func<Task<IThunderCloudWebClientResponse>> handler, bool compressed, bool dumpResponse = false)
        {
            ThunderCloudResponse response;
            try
            {
                if (_settingsManager.HasInternetConnection)
                {
                    var responseWrapper = await handler.Invoke();
                    responseWrapper.ThrowIfError();
                    var responseData = responseWrapper.Data;
                    string responseText;
                    if (compressed)
                    {
                        responseText = ZipUtility.UnzipContent(responseData);
                        // The compressed branch logs the byte count before unzipping, while the
                        // plain branch logs the character count of the decoded text, so the two
                        // numbers measure different things.
                        Console.WriteLine($"Downloaded {responseData.Length} compressed bytes");
                    }
                    else
                    {
                        responseText = Encoding.UTF8.GetString(responseData);
                        Console.WriteLine($"Downloaded {responseText.Length} bytes");
                    }

                    // dumpResponse defaults to false and none of this class's calls pass it, so
                    // they never write the reply body to the log.
                    if (dumpResponse)
                    {
                        _logManager.LogInformation<ThunderCloudService>("Response follows...");
                        _logManager.LogInformation<ThunderCloudService>(responseText);
                    }

                    if (!string.IsNullOrEmpty(responseText))
                    {
                        response = _xmlSerialisationService.DeserialiseFromString<ThunderCloudResponse>(responseText,
                            false);
                    }
                    else
                    {
                        // An empty body is an error here even though the request succeeded;
                        // ErrorCode 1 matches the no-connection case below.
                        _logManager.LogError<ThunderCloudService>("returned no XML");
                        response = new ThunderCloudResponse();
                        response.Error = "No results returned";
                        response.ErrorCode = 1;
                    }
                }
                else
                {
                    response = new ThunderCloudResponse();
                    response.Error = "No Internet connectivity";
                    response.ErrorCode = 1;
                }
            }
            catch (WebException ex)
            {
                response = new ThunderCloudResponse();
                // Error prefers the exception message. With a response, ErrorCode is the HTTP
                // status code, for example 404, and Status holds the body; without one, ErrorCode
                // is 1 and Status notes the missing response.
                response.Error = !string.IsNullOrEmpty(ex.Message) ? ex.Message : "WebException in response handling";
                if (ex.Response != null)
                {
                    response.ErrorCode = (int) ((HttpWebResponse)ex.Response).StatusCode;
                    response.Status = GetWebResponseAsString(ex.Response);
                }
                else
                {
                    response.ErrorCode = 1;
                    response.Status = "No Response returned";
                }

            }
            catch (Exception ex)
            {
                response = new ThunderCloudResponse();
                response.Error = !string.IsNullOrEmpty(ex.Message) ? ex.Message : "General exception in response handling";
                // HResult is negative for most .NET exceptions, which keeps these codes apart from
                // the positive HTTP codes and the 1 used above. Status gets the inner exception's
                // message when there is one.
                response.ErrorCode = ex.HResult;

                if (ex.InnerException != null)
                    response.Status = ex.InnerException.Message;
            }

            return response;
        }

        /// <summary>
        /// Reads the whole response body into a buffer sized from the stream length and decodes it
        /// with Encoding.Default. That encoding is the system ANSI code page on .NET Framework and
        /// UTF-8 on .NET Core. A null response gives an empty string, which callers use as a
        /// no-body marker.
        /// </summary>
        private string GetWebResponseAsString(WebResponse response)
        {
            if (response != null)
            {
                var stream = response.GetResponseStream();
                var buff = new byte[stream.Length];
                stream.Read(buff, 0, (int)stream.Length);
                return System.Text.Encoding.Default.GetString(buff);
            }

            return "";
        }
    }
}
