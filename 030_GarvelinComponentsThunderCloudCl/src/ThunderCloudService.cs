/*
 * Client for a set of server handlers. Each public operation builds a form-style
 * CompatNameValueCollection, appends a handler path to the settings' base URL and sends both
 * through the injected web client. It then turns the byte response into typed objects, plain text
 * or a ThunderCloudResponse. Most operations are ...Async methods that run on a Task.Run worker
 * and report through a callback; synchronous twins block on AsyncHandlerWrapper.Wrap or directly
 * on the web client's task. Many calls go through GetResponseWrapper, which checks connectivity,
 * optionally unzips, deserialises and turns failures into error responses; the rest deserialise on
 * their own and fall back to empty or null results. The only state shared between calls is the set
 * of readonly dependencies and the installation Guid fixed in the constructor.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using System.Collections.Generic;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;

namespace Garvelin.Components.ThunderCloud.Client
{
    /// <summary>
    /// Every member reads the same readonly fields and builds its parameters per call, so no
    /// mutable data is shared between requests inside this class. Each Async method returns as soon
    /// as its worker is queued and reports its outcome through the callback on a thread-pool
    /// thread, not on the caller's thread.
    /// </summary>
    public class ThunderCloudService : IThunderCloudService
    {
        /// <summary>
        /// Used only by ForgottenPasswordUrl. Unlike every handler address, it does not come from
        /// the settings manager, so changing BaseServerUrl does not move it.
        /// </summary>
        private const string USER_SITE_URL = @"https://portal.example/";
     
        /// <summary>
        /// Transport for every request in this class. Each response it returns has ThrowIfError
        /// called on it, directly or inside GetResponseWrapper, before its Data bytes are decoded.
        /// </summary>
        private readonly IThunderCloudWebClient _webClient; 
        /// <summary>
        /// Turns decoded XML text into the typed result classes; GetResponseWrapper,
        /// GetUserSubscriptions and the direct-deserialising calls all depend on it.
        /// </summary>
        private readonly IXmlSerialisationService _xmlSerialisationService;
        /// <summary>
        /// Supplies BaseServerUrl for GetEndpointUrl and the HasInternetConnection flag that
        /// GetResponseWrapper and GetUserDetailsAsync test; only GetUserDetailsAsync also consults
        /// DisableNetworkTraffic.
        /// </summary>
        private readonly ITalnotixSettingsManager _settingsManager;
        /// <summary>
        /// Failures turned into responses inside GetResponseWrapper are returned rather than
        /// logged, apart from an empty body. So the outer catch blocks of the wrapper-based calls
        /// mostly see errors raised before the wrapper runs, such as from GetEndpointUrl.
        /// </summary>
        private readonly ITalnotixLogManager _logManager;
   
        
        
        /// <summary>
        /// Posted as the instid field, in Guid.ToString's default hyphenated form, by the calls
        /// that identify the installation. The mission, folder and group commands and the delete,
        /// rename and move file calls don't send it.
        /// </summary>
        private readonly Guid _appInstallationId;

        /// <summary>
        /// Stores the dependencies without checking them, so a null argument surfaces only as an
        /// exception inside the first request that uses it, usually caught and reported through
        /// that request's callback.
        /// </summary>
        public ThunderCloudService(Guid appInstallationId, IThunderCloudWebClient webClient, IXmlSerialisationService xmlSerialisationService, ITalnotixSettingsManager settingsManager, ITalnotixLogManager logManager)
        {
            _appInstallationId = appInstallationId;
            _webClient = webClient;
            _xmlSerialisationService = xmlSerialisationService;
            _settingsManager = settingsManager;
            _logManager = logManager;
        }

        // NOTE: Use GetAnonymousFeeds(string appName, string version)

        public IList<Feed> GetAnonymousFeeds()
        {
            // The only one-argument overload is the private one, so null binds there as the
            // parameter collection and the request carries no appname, appversion or instid
            // fields.
            return GetAnonymousFeeds(null);
        }

        /// <summary>
        /// Unlike the parameterless overload, this one always sends the installation id together
        /// with the caller's application name and version; the call itself is synchronous and
        /// blocks until the web client finishes.
        /// </summary>
        public IList<Feed> GetAnonymousFeeds(string appName, string version)
        {
            CompatNameValueCollection postParams = new CompatNameValueCollection
            {
                { "appname", appName},
                { "appversion", version},
                { "instid", _appInstallationId.ToString()}

            };
            return GetAnonymousFeeds(postParams);
        }

        /// <summary>
        /// Downloads the whole feed list on every call, with nothing cached between calls, and then
        /// picks one entry by its File value.
        /// </summary>
        public Feed GetAnonymousFeed(string fileName, string appName, string version)
        {
            var feeds = GetAnonymousFeeds(appName, version);
            // The private overload already returns an empty list on any exception, so the null
            // test only matters when the deserialised AnonymousFeeds object has a null Feeds list.
            if (feeds == null || feeds.Count == 0)
                return null;

            // String equality here is ordinal and case-sensitive, so a request for "Map.xml" does
            // not match a feed whose File is "map.xml".
            return feeds.Find(f => f.File == fileName);
        }
  


        /// <summary>
        /// Rebuilt on each read by appending the page name to the fixed portal address.
        /// </summary>
        public string ForgottenPasswordUrl
        {
            get { return USER_SITE_URL + "ForgottenPassword.aspx"; }
        }

        /// <summary>
        /// Synchronous form of CreateUserAccountAsync: it blocks until that method's callback
        /// delivers a response, which is built on every path, including network and parsing
        /// failures.
        /// </summary>
        public CreateUserResponse CreateUserAccount(string username, string password, string email, string title, string firstName, string familyName,
            UserSex sex, string phone, string licence, string countryCode, bool emailOptOut)
        {
            // The delegate hands Wrap's callback to CreateUserAccountAsync, so the task Wrap
            // returns is wired to complete through that callback.
            var asyncResult = AsyncHandlerWrapper.Wrap<CreateUserResponse>(delegate(Action<CreateUserResponse> callback)
            {
                CreateUserAccountAsync(callback, username, password, email, title, firstName, familyName, sex, phone, licence, countryCode, emailOptOut); return;
            });

            // Blocks the calling thread for the whole network round trip; a UI thread calling this
            // stays unresponsive until the response arrives.
            return asyncResult.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Fire-and-forget entry point: nothing is returned to await, so completedAction is the
        /// only way to learn the outcome. Failures of the request or of parsing reach it as a
        /// CreateUserResponse whose Error is set.
        /// </summary>
        public void CreateUserAccountAsync(Action<CreateUserResponse> completedAction, string username, string password,
            string email, string title, string firstName, string familyName, UserSex sex, string phone, string licence, string countryCode, bool emailOptOut)
        {
            Task.Run(async () =>
            {
                // Assigned on every path, whether by success, network failure or other failure,
                // before the callback runs below.
                CreateUserResponse response;
                try
                {
                    // Computed inside the try, so a failure building the address is reported
                    // through the second catch branch like any other non-network error.
                    string uri = GetEndpointUrl("CreateAccount.ashx");

                    // Keys are the server's wire names, for example firstNames for the first name.
                    // Sex is sent as "M" only for UserSex.Male, and any other value is sent as
                    // "F". emailOptOut uses bool.ToString, giving "True" or "False".
                    CompatNameValueCollection postParams = new CompatNameValueCollection
                    {
                        { "username", username },
                        { "password", password },
                        { "email", email },
                        { "title", title },
                        { "firstNames", firstName },
                        { "familyName", familyName },
                        { "sex", sex == UserSex.Male ? "M" : "F" },
                        { "licence", licence },
                        { "phone", phone },
                        { "emailOptOut", emailOptOut.ToString() },
                        { "country", countryCode},
                        { "instid", _appInstallationId.ToString() }
                    };

                    // Uses the anonymous download call, as the feed lookup does, rather than the
                    // ObbetixDownloadData call used by the other account and file requests.
                    var xhttpresponse = await _webClient.ObbetixAnonymousDownloadData(uri, postParams).ConfigureAwait(false);
                    // If ThrowIfError throws, the body is never decoded: a WebException goes to
                    // the network-error branch, and any other exception type goes to the second
                    // branch.
                    xhttpresponse.ThrowIfError();

                    var data = xhttpresponse.Data;
                    // The body is decoded as UTF-8 with no check of any declared charset, so the
                    // server must send UTF-8 text.
                    var xmlText = Encoding.UTF8.GetString(data);
                        response = CreateUserResponse.FromXml(_xmlSerialisationService, xmlText);
                }
                catch (WebException ex)
                {
                    // The message is prefixed so callers can tell transport failures apart; for
                    // example, a WebException with message "The operation has timed out" yields
                    // Error "Network error: The operation has timed out".
                    _logManager.LogError<ThunderCloudService>("failed: network error", ex, "CreateClassAsync");
                    response = new CreateUserResponse();
                    response.Error = "Network error: " + ex.Message;

                }
                catch (Exception ex)
                {
                    // Every non-WebException, whether from GetEndpointUrl, ThrowIfError, decoding
                    // or FromXml, gets the XML parsing prefix, so that text alone doesn't show the
                    // XML itself was at fault.
                    _logManager.LogError<ThunderCloudService>("failed: network error", ex, "CreateClassAsync");
                    response = new CreateUserResponse();
                    response.Error = "XML parsing error: " + ex.Message;

                }

                // Runs after and outside the try, so anything the callback itself throws isn't
                // turned into an error response; a null callback is skipped.
                completedAction?.Invoke(response);
            });
        }


        /// <summary>
        /// Looks up several users in one request. The callback receives null when network traffic
        /// is disabled or there is no connection, and otherwise a result carrying either the
        /// deserialised list or an error.
        /// </summary>
        public void GetUserDetailsAsync(IEnumerable<int> userIds, Action<ThunderCloudServiceResult<PeerUserInfoList>> completedAction)
        {
            Task.Run(async () =>
            {
                // Builds the comma-separated list by hand, putting a comma before every id except
                // the first: ids 3, 17 and 42 give "3,17,42", one id gives "3", and an empty
                // sequence gives an empty string.
                var userIdsAsString = new StringBuilder();
                var appended = false;
                // The sequence is enumerated here and again by string.Join in the catch block, so
                // a lazily evaluated sequence is run twice when the request fails.
                foreach (var userId in userIds)
                {
                    if (!appended)
                        appended = true;
                    else
                        userIdsAsString.Append(',');
                    
                    userIdsAsString.Append(userId);
                    
                }

                var uri = GetEndpointUrl("UserDetails.ashx");

                CompatNameValueCollection postParams = new CompatNameValueCollection
                {
                    {"userlist", userIdsAsString.ToString()},
                    {"instid", _appInstallationId.ToString()}
                };

                // Stays null when the connectivity test below skips the request, which is how the
                // callback learns nothing was sent.
                ThunderCloudServiceResult<PeerUserInfoList> result = null;
                // Both switches must allow traffic; otherwise no request is made and no error is
                // recorded, so callers have to treat a null result as "not attempted".
                if (!_settingsManager.DisableNetworkTraffic && _settingsManager.HasInternetConnection)
                {
                    try
                    {
                        // Without ConfigureAwait(false); inside Task.Run there is no
                        // synchronisation context, so the continuation resumes on a pool thread
                        // either way.
                        var xhttpresponse = await _webClient.ObbetixDownloadData(uri, postParams);
                        xhttpresponse.ThrowIfError();

                        var data = xhttpresponse.Data;
                        var xmlText = Encoding.UTF8.GetString(data);
                        // The error text and exception are both null on success, which lets
                        // callers test either of them to detect failure.
                        result = new ThunderCloudServiceResult<PeerUserInfoList>(_xmlSerialisationService.DeserialiseFromString<PeerUserInfoList>(xmlText), null, null);
                    }
                    catch (Exception ex)
                    {
                        var error = "failed for user IDs: " + string.Join(",", userIds);
                        _logManager.LogError<ThunderCloudService>(error, ex, "GetUserDetailsAsync");
                        // On failure the result still holds an empty Users list rather than null
                        // Data, together with the same error text that was logged and the
                        // exception, so code that only reads Data sees "no users".
                        result = new ThunderCloudServiceResult<PeerUserInfoList>(new PeerUserInfoList { Users = new List<PeerUserInfo>() }, error, ex);
                    }
                }
                // Reached on both paths, including the skipped case where result is null.
                completedAction?.Invoke(result);

            });
        }

        /// <summary>
        /// Adapter that keeps only Data. A skipped request gives null, and a failure gives the
        /// empty Users list, so this form cannot tell a failure from an empty reply.
        /// </summary>
        public void GetUserDetailsAsync(IEnumerable<int> userIds, Action<PeerUserInfoList> completedAction)
        {
            GetUserDetailsAsync(userIds, result => { completedAction?.Invoke(result?.Data); });
        }

        /// <summary>
        /// Tracker lookup. Unlike GetUserDetailsAsync, it does not check connectivity or
        /// DisableNetworkTraffic, so the request is always attempted and the callback gets null on
        /// any failure.
        /// </summary>
        public void GetTrackerDetailsAsync(IEnumerable<string> trackerIds, Action<TrackerInfoList> completedAction)
        {
            Task.Run(async () =>
            {
                // Same joining as for user ids, applied to strings without escaping: ids "a" and
                // "b" give "a,b", and an id that itself contains a comma cannot be told apart from
                // two ids by the posted text.
                var trackerIdsAsString = new StringBuilder();
                var appended = false;
                foreach (var trackerId in trackerIds)
                {
                    if (!appended)
                        appended = true;
                    else
                        trackerIdsAsString.Append(',');
                    
                    trackerIdsAsString.Append(trackerId);
                  
                }

                var uri = GetEndpointUrl("TrackerDetails.ashx");

                CompatNameValueCollection postParams = new CompatNameValueCollection
                {
                    {"trackerlist", trackerIdsAsString.ToString()},
                    {"instid", _appInstallationId.ToString()}
                
                };

                try
                {
                    var xhttpresponse = await _webClient.ObbetixDownloadData(uri, postParams);
                    xhttpresponse.ThrowIfError();

                    var data = xhttpresponse.Data;
                    var xmlText = Encoding.UTF8.GetString(data);

                    var trackerInfoList = _xmlSerialisationService.DeserialiseFromString<TrackerInfoList>(xmlText);
                    // Invoked inside the try, on the worker thread, with whatever the deserialiser
                    // produced.
                    completedAction?.Invoke(trackerInfoList);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed for IDs " + string.Join(",", trackerIds), ex, "GetTrackerDetailsAsync");
                    // Null covers every failure: transport, ThrowIfError, decoding and
                    // deserialisation.
                    completedAction?.Invoke(null);
                }

            });
        }

        /// <summary>
        /// Posts to the handler shared by many mission and class methods in this class. The command
        /// value is what tells these requests apart there, and every method posting to this handler
        /// uses a different one; superuser goes as "True" or "False".
        /// </summary>
        public void SetAsSuperuserAsync(int userId, bool superuser, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    CompatNameValueCollection postParams = new CompatNameValueCollection
                    {
                        { "command", "8" },
                        { "userid", userId.ToString() },
                        { "issuperuser", superuser.ToString() }
                    };

                    // True makes the wrapper pass the body through ZipUtility.UnzipContent before
                    // deserialising, so the server must return compressed data here even though no
                    // compress field is posted.
                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed setting user {userId} as superuser", ex, "SetAsSuperuserAsync");
                    // Only exceptions raised outside GetResponseWrapper reach this branch, such as
                    // from GetEndpointUrl; failures inside it already come back as a response
                    // object.
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
    
                    

            });
        }

        /// <summary>
        /// Posts to the same mission handler as SetAsSuperuserAsync with a different command value
        /// and only the user id; the reply is unzipped and deserialised by GetResponseWrapper.
        /// </summary>
        public void GetSuperuserAsync(int userId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    CompatNameValueCollection postParams = new CompatNameValueCollection
                    {
                        { "command", "1" },
                        { "userid", userId.ToString() },
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed to get superuser {userId}", ex, "GetSuperuserAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }

            });
        }

        /// <summary>
        /// Passes null for userPiActive, so no userpiactive field is sent and the alias-required
        /// check below never applies.
        /// </summary>
        public void SetAliasAsync(string alias, Action<ThunderCloudResponse> resultCallback)
        {
            SetAliasAsync(alias, null, resultCallback);
        }
        
        /// <summary>
        /// Sets the alias and, when userPiActive has a value, posts that flag too. Validation,
        /// transport and server errors all reach the callback as a ThunderCloudResponse.
        /// </summary>
        public void SetAliasAsync(string alias, bool? userPiActive, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(
                async () =>
                {
                    try
                    {
                        // Validation runs inside the try, so a blank alias with userPiActive true
                        // never reaches the server: the ArgumentException is logged and turned
                        // into an error response. Whitespace counts as blank. With false or null
                        // an empty alias is still sent.
                        if (userPiActive == true && string.IsNullOrWhiteSpace(alias))
                        {
                            throw new ArgumentException("An alias is required to protect your identity.",
                                nameof(alias));
                        }
                        
                        var uri = GetEndpointUrl("SetAlias.ashx");
                        // A null alias is posted as an empty string, so the field is always
                        // present in the request.
                        CompatNameValueCollection postParams = new CompatNameValueCollection
                        {
                            {"alias", alias ?? string.Empty},
                        };
                        // Sent only when the caller chose a value, as lowercase "true" or "false",
                        // unlike the bool.ToString values "True" and "False" that the other calls
                        // post.
                        if (userPiActive != null)
                        {
                            postParams.Add("userpiactive", userPiActive.Value ? "true" : "false");
                        }
                        
                        var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);

                        // GetResponseWrapper reports failures in the response instead of throwing,
                        // so this check is the only place this call logs server or transport
                        // errors; the response still goes to the callback unchanged.
                        if (!string.IsNullOrEmpty(result.Error))
                        {
                            _logManager.LogError<ThunderCloudService>(
                                $"SetAlias failed: code={result.ErrorCode}; status={result.Status}; error={result.Error}",
                                null, "SetAliasAsync");
                        }

                        resultCallback?.Invoke(result);
                    }
                    catch (Exception ex)
                    {
                        _logManager.LogError<ThunderCloudService>("SetAlias failed", ex, "SetAliasAsync");
                        resultCallback?.Invoke(ex.ToThunderCloudResponse());
                    }
                });
        }
        
        /// <summary>
        /// Posts imageName as given, without the empty-string substitution SetAliasAsync applies to
        /// a null alias; the reply is treated as compressed.
        /// </summary>
        public void SetUserIconAsync(string imageName, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("SetIcon.ashx");
                    CompatNameValueCollection postParams = new CompatNameValueCollection
                    {
                        {"imagename", imageName},
                    };
                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed setting user icon " + imageName, ex, "SetUserIconAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
        
        /// <summary>
        /// Asks for breadcrumbs from a window ending at the current time, with no sync point stored
        /// between calls, so calls less than a day apart cover overlapping periods.
        /// </summary>
        public void GetBreadcrumbsAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("GetBreadcrumbs.ashx");

                    // Always exactly 24 hours before the current UTC clock.
                    var fromDate = DateTime.UtcNow - new TimeSpan(24, 0, 0);
                    // "o" is the round-trip ISO 8601 format. UtcNow has Kind Utc, so the text has
                    // seven fractional-second digits and ends in Z.
                    var postParams = new CompatNameValueCollection
                    {
                        {"syncdate", fromDate.ToString("o")},
                    };
                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed to get breadcrumbs", ex, "GetBreadcrumbsAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// The request body is an empty collection, so the user id is not sent to the server; it
        /// appears only in the failure log message.
        /// </summary>
        public void RequestAccountDeletionAsync(int userId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("RequestDeleteAccount.ashx");
                    var postParams = new CompatNameValueCollection();
                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed to request account deletion for {userId}", ex, "RequestAccountDeletionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
       

         
        /// <summary>
        /// Like the two upload addresses below, computed on each read, so a change to BaseServerUrl
        /// shows up on the next access.
        /// </summary>
        public string UserFileHandlerUrl => GetEndpointUrl("GetUserFile.ashx");

        public string UploadFileHandlerUrl => GetEndpointUrl("Upload.ashx");
        public string UploadRouteHandlerUrl => GetEndpointUrl("UploadRoute.ashx");

        /// <summary>
        /// Fetches the user's filesets for one category. Every request failure gives the callback a
        /// new, empty UserFilesets instead of an error object, so callers cannot tell failure from
        /// "no filesets" by the result alone.
        /// </summary>
        public void GetUserFilesetsAsync(Action<UserFilesets> resultCallback, bool isCivil, string category)
        {
            Task.Run(
                async () =>
            {
                // Stays empty on any failure, which selects the empty result below instead of
                // deserialising.
                var xml = string.Empty; // default to empty XML result
                try
                {
                    var path = GetEndpointUrl("UserFilesHandler.ashx");

                    // A null category is sent as an empty string; isCivil is posted under the
                    // isrhd field as "True" or "False".
                    var postParams = new CompatNameValueCollection
                    {
                        {"category", category ?? string.Empty},
                        {"instid", _appInstallationId.ToString()},
                        {"isrhd", isCivil.ToString()}
                    };

                    var xhttpResponse =
                        await _webClient.ObbetixDownloadData(path, postParams).ConfigureAwait(false);

                    // Must run before Data is read, so a failed response lands in the catch blocks
                    // and leaves xml empty.
                    xhttpResponse.ThrowIfError();

                    var data = xhttpResponse.Data;

                     xml = Encoding.UTF8.GetString(data);
                     
                  
                }
                catch (WebException wex)
                {
                    // When the failure carries an HTTP response, only its status description is
                    // logged. Otherwise GetWebResponseAsString reads whatever response object
                    // exists, giving empty text for none, and the exception message is appended.
                    var httpResponse = wex.Response as HttpWebResponse;
                    if (httpResponse != null)
                        _logManager.LogError<ThunderCloudService>("failed with HttpWebResponse: " + httpResponse.StatusDescription);
                    else 
                        _logManager.LogError<ThunderCloudService>("failed: " + GetWebResponseAsString(wex.Response) + " : " + wex.Message);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed", ex);
                }

                UserFilesets results;
                // Empty text, whether from a failure or from an empty body, gives a new
                // UserFilesets; only non-empty text reaches the deserialiser.
                if (string.IsNullOrEmpty(xml))
                    results = new UserFilesets();
                else
                    results = _xmlSerialisationService.DeserialiseFromString<UserFilesets>(xml);
                
                resultCallback?.Invoke(results);
            });
        }

        /// <summary>
        /// Blocks the caller until GetUserFilesetsAsync invokes its callback through Wrap.
        /// </summary>
        public UserFilesets GetUserFilesets(bool isCivil, string category)
        {
            var asyncResult = AsyncHandlerWrapper.Wrap<UserFilesets>(delegate(Action<UserFilesets> callback)
            {
                GetUserFilesetsAsync(callback, isCivil, category); return;
            });

            return asyncResult.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Synchronous share request. It returns true only for a reply without the "already shared"
        /// text. permanentFail reports that one case, so callers can stop retrying it while still
        /// retrying transport failures.
        /// </summary>
        public bool ShareUserFile(string category, string categoryLocation, string filename, out bool permanentFail)
        {
            // Set first so the out parameter is defined on every return path, including both catch
            // blocks.
            permanentFail = false;

            var result = false;
            try
            {
                var path = GetEndpointUrl("ShareFile.ashx");

                var postParams = new CompatNameValueCollection
                {
                    {"category", category},
                    {"path", categoryLocation},
                    {"filename", filename},
                    {"instid", _appInstallationId.ToString()}
                };

                // Blocks the calling thread until the request finishes; there is no timeout here
                // beyond whatever the web client applies.
                var xhttpResponse = _webClient.ObbetixDownloadData(path, postParams).ConfigureAwait(false).GetAwaiter().GetResult();
                xhttpResponse.ThrowIfError();

                var data = xhttpResponse.Data;

                var theResponse = Encoding.UTF8.GetString(data);
                // Math.Min keeps Substring in range: a 12-character reply prints all 12, and a
                // 300-character reply prints the first 50. This goes to the console, not the log
                // manager.
                Console.WriteLine("Response from web call: {0}", theResponse.Substring(0, Math.Min(50, theResponse.Length)));
                // A plain, case-sensitive substring test anywhere in the body. Any other body,
                // even an error message, counts as success once ThrowIfError has passed.
                if (theResponse.Contains("File already shared"))
                {
                    permanentFail = true;
                    result = false;
                }
                else
                {
                    result = true;
                }
            }

            catch (WebException wex)
            {
                // Both failure branches return false with permanentFail still false, which lets a
                // caller treat them as retryable.
                _logManager.LogError<ThunderCloudService>("failed: " + GetWebResponseAsString(wex.Response));
            }
            catch (Exception ex)
            {
                _logManager.LogError<ThunderCloudService>("failed to share user file category=" + category + ", categoryLocation=" + categoryLocation + ", filename=" + filename, ex);
            }
            return result;
        }

        /// <summary>
        /// Deletes a file identified by category, path and name. No installation id is sent, and
        /// the reply is unzipped and deserialised by GetResponseWrapper.
        /// </summary>
        public void DeleteFileAsync(string category, string path, string filename, Action<ThunderCloudResponse> completeCallback)
        {
            Task.Run(async () =>
            {
                   
                try
                {
                    var postUri = GetEndpointUrl("DeleteFile2.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        {"path", path},
                        {"category", category},
                        {"filename", filename},

                    };
                  
                    // Console output only; the log manager records this call only when it fails
                    // outside the wrapper.
                    Console.WriteLine("DeleteFile: - category: {0}, path: {1}, file: {2}",category, path, filename);

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(postUri, postParams), true);
                    completeCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed to delete file category=" + category + ", path=" + path + ", filename=" + filename, ex, "DeleteFileAsync");
                    completeCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
        
     
        /// <summary>
        /// The Wrap overload takes the three inputs plus the method group and supplies the callback
        /// itself, so this blocks until DeleteFileAsync reports.
        /// </summary>
        public ThunderCloudResponse DeleteFile(string category, string path, string filename)
        {
            var asyncResult = AsyncHandlerWrapper.Wrap<string, string, string, ThunderCloudResponse>(
                DeleteFileAsync, category, path, filename);
            return asyncResult.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Renames a file in place. The old and new names are posted under separate fields and the
        /// folder goes under path; the reply goes through GetResponseWrapper as compressed data.
        /// </summary>
        public void RenameUserFileAsync(string category, string categoryLocation, string filename, string newFilename, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("RenameFile2.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        {"category", category},
                        {"path", categoryLocation},
                        {"filename", filename},
                        {"newfilename", newFilename},

                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed to rename file category=" + category + ", categoryLocation=" + categoryLocation + ", filename=" + filename + ", newFilename=" + newFilename, ex, "RenameUserFileAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
        
     
        /// <summary>
        /// Synchronous move. It returns true as soon as ThrowIfError passes, without reading the
        /// reply body, and false after any exception, which is logged.
        /// </summary>
        public bool MoveUserFile(string category, string categoryLocation, string filename, string newPath)
        {
            var result = false;
            try
            {
                var path = GetEndpointUrl("MoveFile.ashx");

                 var postParams = new CompatNameValueCollection
                {
                    {"category", category},
                    {"path", categoryLocation},
                    {"filename", filename},
                    {"destinationpath", newPath },
                };

                var xhttpResponse = _webClient.ObbetixDownloadData(path, postParams).ConfigureAwait(false).GetAwaiter().GetResult();
                xhttpResponse.ThrowIfError();

                 result = true;
            }
            catch (WebException wex)
            {
                // The WebException branch logs the server's response body from
                // GetWebResponseAsString; the other branch logs the exception object instead.
                _logManager.LogError<ThunderCloudService>("failed moving file category=" + category + ", categoruLocation=" + categoryLocation + ", filename=" + filename + ", newPath=" + newPath + " with error: " + GetWebResponseAsString(wex.Response));
            }
            catch (Exception ex)
            {
                _logManager.LogError<ThunderCloudService>("failed moving file category=" + category + ", categoruLocation=" + categoryLocation + ", filename=" + filename + ", newPath=" + newPath, ex, "MoveUserFile");
            }
            return result;
        }
     

        /// <summary>
        /// Uploads the application log as a zip and reports an outcome status. WebException and
        /// unexpected exceptions leave the status Unknown, so only OK, NotFound and ReadError carry
        /// specific meaning.
        /// </summary>
        public void UploadLogFileAsync(string userId, string appName, string caption, Action<LogfileUploadStatus> logfileUploadedAction)
        {
            Task.Run(async () =>
            {
                var logfileUploadStatus = LogfileUploadStatus.Unknown;
                try
                {
                    // Find the file first..
                    var logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "log.txt");
                    // The zip entry name combines the user id, the local date and time and the app
                    // name. Time parts are separated by dots, because colons are not allowed in
                    // Windows file names: user "42" and app "Nav" give "42 <date> <time> Nav
                    // Log.txt".
                    var zipFileName = $"{userId} {DateTime.Now:yyyy-MM-dd HH.mm.ss} {appName} Log.txt";
                    // Looks for log.txt directly under the user's local application data folder;
                    // when it is absent nothing is uploaded and the status becomes NotFound.
                    if (File.Exists(logPath))
                    {
                        var logFileInfo = new FileInfo(logPath);
                        logFileInfo.Refresh();
                        byte[] logFileData;
                        // 20 MiB, that is 20 × 1024 × 1024 = 20,971,520 bytes, is the most that is
                        // ever uploaded.
                        var maxSize = 20 * 1024 * 1024;
                        // Above the cap only the tail is sent: a 25 MiB file (26,214,400 bytes)
                        // seeks to 26,214,400 − 20,971,520 = 5,242,880 and reads the last 20 MiB.
                        // At or below the cap the whole file is read in one call.
                        if (logFileInfo.Length > maxSize)
                        {
                            logFileData = new byte[maxSize];
                            using (var fileStream = File.OpenRead(logPath))
                            {
                                fileStream.Seek(fileStream.Length - maxSize, SeekOrigin.Begin);
                                fileStream.Read(logFileData, 0, maxSize);
                            }
                        }
                        else
                        {
                            logFileData = File.ReadAllBytes(logPath);
                        }

                        var zippedLogData = ZipUtility.ZipFileData(logPath, logFileData, zipFileName);
                        var uri = GetEndpointUrl("UploadLog.ashx");
                        // Sent with null form parameters; the zipped bytes are the whole payload.
                        var logFileResponse = await _webClient.ObbetixUploadData(uri, null, zippedLogData).ConfigureAwait(false);
                        logFileResponse.ThrowIfError();
                        var logFileResult = logFileResponse.Data;
                      
                        // Set only after ThrowIfError passes; the reply data is not examined.
                        logfileUploadStatus = LogfileUploadStatus.OK;
                    }
                    else
                    {
                        _logManager.LogInformation<ThunderCloudService>("UploadLogFile: Logfile not found");
                        logfileUploadStatus = LogfileUploadStatus.NotFound;
                    }

                }
                catch (WebException wex)
                {
                    // Logged at information level rather than as an error, and the status stays
                    // Unknown.
                    _logManager.LogInformation<ThunderCloudService>("log file upload failed with error " + GetWebResponseAsString(wex.Response));
                }
                catch (IOException ex)
                {
                    // Any IOException in the try maps to ReadError, including one raised during
                    // zipping or upload rather than while reading the file.
                    var message = $"UploadLogFile: Error reading log.txt";
                    _logManager.LogError<ThunderCloudService>(message, ex);
                    logfileUploadStatus = LogfileUploadStatus.ReadError;
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("log file upload failed", ex, "UploadLogFileAsync");
                }
                // Called directly rather than with ?., after every branch, with the status decided
                // above.
                logfileUploadedAction.Invoke(logfileUploadStatus);
            });
        }

        /// <summary>
        /// Downloads a group's shared points of interest and hands the callback the unzipped XML
        /// text. Every failure, in download or unzip, is logged and yields an empty string rather
        /// than null.
        /// </summary>
        public void GetSharedPointsOfInterestXmlAsync3(int groupId, Action<string> resultCallback)
        {
            Task.Run(async () =>
            {
                // Stays null on any download failure, which skips the unzip step below.
                byte[] poiData = null;
                try
                {
                    var path = GetEndpointUrl("GetSharedPois3.ashx");
                    var postValue = new CompatNameValueCollection
                    {
                        { "groupid", groupId.ToString() },
                    };

                    var xhttpResponse = await _webClient.ObbetixDownloadData(path, postValue).ConfigureAwait(false);
                    xhttpResponse.ThrowIfError();

                    // Assigned only after ThrowIfError passes, so poiData is never set from a
                    // failed response.
                    poiData = xhttpResponse.Data;
                    Console.WriteLine("Download Compressed poi 3 data = {0}", poiData.Length);
                }
                catch (WebException wex)
                {
                    // Picks the log text in order: the response body, replaced by the status
                    // description when there is an HTTP response, and the exception message if the
                    // text is still empty, for example for a non-HTTP response with an empty body.
                    var httpResponse = wex.Response as HttpWebResponse;
                    var response = GetWebResponseAsString(wex.Response);
                    if (httpResponse != null)
                        response = $"HttpWebResponse: {httpResponse.StatusDescription}";
                    if (string.IsNullOrEmpty(response))
                        response = wex.Message;
                    _logManager.LogError<ThunderCloudService>($"failed to get shared POIs for groupID {groupId} with error: {response}");
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed to get shared POIs for groupID {groupId}", ex, "GetSharedPointsOfInterestXmlAsync3");
                }

                // Starts as an empty string, so both download and unzip failures give the callback
                // empty text.
                string xmlText = string.Empty;
                if (poiData != null)
                {
                    try
                    {
                        // In its own try so a corrupt payload is logged apart from transport
                        // errors, while the callback still runs below.
                        xmlText = ZipUtility.UnzipContent(poiData);
                    }
                    catch (Exception ex)
                    {
                        _logManager.LogError<ThunderCloudService>("failed to unzip data", ex, "GetSharedPointsOfInterestXmlAsync3");
                    }
                }

                resultCallback?.Invoke(xmlText);
            });
        }

        /// <summary>
        /// Blocks until GetSharedPointsOfInterestXmlAsync3 reports; an empty string means the
        /// download or unzip failed.
        /// </summary>
        public string GetSharedPointsOfInterestXml3(int groupId)
        {
            var asyncResult = AsyncHandlerWrapper.Wrap<int, string>(GetSharedPointsOfInterestXmlAsync3, groupId);
            return asyncResult.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same download-then-unzip flow as the group version, but with no form parameters and no
        /// group id.
        /// </summary>
        public void GetSharedMovingPointsOfInterestXmlAsync3(Action<string> resultCallback)
        {
            Task.Run(async () =>
            {
                byte[] poiData = null;
                try
                {
                    var path = GetEndpointUrl("GetSharedMovingPois3.ashx");

                    // Passes null instead of a parameter collection, so the request carries no
                    // form fields.
                    var xhttpResponse =
                        await _webClient.ObbetixDownloadData(path, null).ConfigureAwait(false);

                    xhttpResponse.ThrowIfError();
                    poiData = xhttpResponse.Data;
                    Console.WriteLine("Download Compressed moving poi data = {0}", poiData.Length);

                }
                catch (WebException wex)
                {
                    // Like the group version, but without the fallback to the exception message,
                    // so a non-HTTP failure with an empty body logs only the prefix.
                    var httpResponse = wex.Response as HttpWebResponse;
                    var response = GetWebResponseAsString(wex.Response);
                    if (httpResponse != null)
                        response = $"HttpWebResponse: {httpResponse.StatusDescription}";
                    _logManager.LogError<ThunderCloudService>("failed geting shared moving POIs with error: " + response);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed geting shared moving POIs", ex, "GetSharedMovingPointsOfInterestXmlAsync3");
                }

                string xmlText = string.Empty;
                if (poiData != null)
                {
                    try
                    {
                        xmlText = ZipUtility.UnzipContent(poiData);
                    }
                    catch (Exception ex)
                    {
                        _logManager.LogError<ThunderCloudService>("failed to unzip shared moving POI unzip", ex, "GetSharedMovingPointsOfInterestXmlAsync3");
                    }
                }

                resultCallback?.Invoke(xmlText);
            });
        }

        /// <summary>
        /// Blocks until the moving-POI download finishes; failure gives an empty string.
        /// </summary>
        public string GetSharedMovingPointsOfInterestXml3()
        {
            var asyncResult = AsyncHandlerWrapper.Wrap<string>(GetSharedMovingPointsOfInterestXmlAsync3);
            return asyncResult.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Uses the overload without parameters. Failures outside the wrapper are returned without
        /// being logged, unlike most calls here.
        /// </summary>
        public void GetUserPointsOfInterestXmlAsync2(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("GetPois2.ashx");
                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
     
        /// <summary>
        /// Synchronous twin that blocks through Wrap until GetUserPointsOfInterestXmlAsync2 invokes
        /// its callback.
        /// </summary>
        public ThunderCloudResponse GetUserPointsOfInterestXml2()
        {
            var asyncResult = AsyncHandlerWrapper.Wrap<ThunderCloudResponse>(GetUserPointsOfInterestXmlAsync2);
            return asyncResult.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Uploads zipped POI XML for a group. Null or empty XML is rejected locally, and
        /// everything else goes through GetResponseWrapper, whose reply is also unzipped.
        /// </summary>
        public void SharePointsOfInterestXmlAsync3(int groupId, string poiXml, Action<ThunderCloudResponse> completeCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("SharePois3.ashx");
                    var parameters = new CompatNameValueCollection
                    {
                        { "groupid", groupId.ToString() }
                    };

                    ThunderCloudResponse result;
                    // Answered without any request: the response carries only the Error text, and
                    // ErrorCode keeps its default rather than the 1 the wrapper uses.
                    if (string.IsNullOrEmpty(poiXml))
                    {
                        result = new ThunderCloudResponse
                        {
                            Error = "POI XML is empty",
                        };
                    }
                    else
                    {
                        // The XML string is compressed in memory with "xml" as ZipUtility's second
                        // argument.
                        var compressedPoiXml = ZipUtility.ZipContent(poiXml, "xml");
                        // Unlike most uploads here, the group id travels as form parameters beside
                        // the compressed body.
                        result =
                            await GetResponseWrapper(
                                () => _webClient.ObbetixUploadData(uri, parameters, compressedPoiXml), true);
                    }

                    completeCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    completeCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Blocks until the share completes or is rejected, returning the same response the
        /// callback would receive.
        /// </summary>
        public ThunderCloudResponse SharePointsOfInterestXml3(int groupId, string poiXml)
        {
            var asyncResult = AsyncHandlerWrapper.Wrap<int, string, ThunderCloudResponse>(SharePointsOfInterestXmlAsync3, groupId, poiXml);
            return asyncResult.ConfigureAwait(false).GetAwaiter().GetResult();
        }
   
        /// <summary>
        /// Uploads the user's own POI XML. There is no empty-input check here, unlike the group
        /// share, so null or empty text goes straight to ZipContent.
        /// </summary>
        public void UploadUserPointsOfInterestXmlAsync2(string poiXml, Action<ThunderCloudResponse> completeCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("UploadPois2.ashx");
                    var compressedPoiXml = ZipUtility.ZipContent(poiXml, "xml");
                    var result = await GetResponseWrapper(() => _webClient.ObbetixUploadData(uri, null, compressedPoiXml), true);
                    completeCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    completeCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Synchronous twin that blocks through Wrap on UploadUserPointsOfInterestXmlAsync2.
        /// </summary>
        public ThunderCloudResponse UploadUserPointsOfInterestXml2(string poiXml)
        {
            var asyncResult = AsyncHandlerWrapper.Wrap<string, ThunderCloudResponse>(UploadUserPointsOfInterestXmlAsync2, poiXml);
            return asyncResult.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Synchronous subscription lookup. Failures it catches become a UserSubscriptions with
        /// Error set. Authentication and timeout failures are first rewritten as small XML
        /// documents, so they go through the same deserialisation as a server reply.
        /// </summary>
        public UserSubscriptions GetUserSubscriptions()
        {
            var xml = string.Empty; 
            try
            {
                // Blocks on the private handler, which already maps connection-level WebExceptions
                // to TimeoutException.
                xml = GetUserDataXml_Handler().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (AuthenticationException aex)
            {
                _logManager.LogError<ThunderCloudService>("failed to identify user with error: " + aex.Message);
                // The XML carries the exception type name and the numeric value of aex.Error as
                // status, and is deserialised below like a real reply.
                xml = $"<root><error>{aex.GetType().Name}</error><status>{(int)aex.Error}</status></root>";

            }
            catch (TimeoutException tex)
            {
                _logManager.LogError<ThunderCloudService>("failed to validate user due to request timeout: " + tex.Message);
                // Status is fixed at 0; this also covers the connect, send, receive and
                // closed-connection failures that GetUserDataXml_Handler rewrites as timeouts.
                xml = "<root><error>" + tex.GetType().Name + "</error><status>0</status></root>";
            }
            catch (Exception gex)
            {
                _logManager.LogError<ThunderCloudService>("failed to validate user with error: " + gex.Message);
                // Empty text skips deserialisation and falls through to the "Failed to obtain"
                // result below.
                xml = string.Empty;
            }

            if (!string.IsNullOrEmpty(xml))
            {
                UserSubscriptions subscriptions;
                try
                {
                    subscriptions = _xmlSerialisationService.DeserialiseFromString<UserSubscriptions>(xml);  // may throw if server reports an error
                 
                    // A null from the deserialiser skips these steps and is returned as null.
                    if (subscriptions != null)
                    {
                        // Only logged for a positive UserId, so replies built from error XML do
                        // not produce this entry.
                        if (subscriptions.UserId > 0)
                        {
                            _logManager.LogInformation<ThunderCloudService>(
                                $"GetUserSubscriptions received PI flags: orgpiactive={subscriptions.OrgPiActive}, userpiactive={subscriptions.UserPiActive}");
                        }
                  
                        // Runs before the Error check, so expired entries are also pruned from
                        // replies that report an error.
                        subscriptions.RemoveExpiredSubscriptions();
                        if (!string.IsNullOrEmpty(subscriptions.Error))
                        {
                            _logManager.LogError<ThunderCloudService>("failed with error: " + subscriptions.Error);
                        }
                    }
                }
                catch (Exception)
                {
                    _logManager.LogError<ThunderCloudService>("failed to deserialise XML");
                    // Only the first line is logged: for "<root>\n<error>" the log shows "<root>",
                    // and text without a newline is logged whole.
                    var index = xml.IndexOf('\n');
                    _logManager.LogError<ThunderCloudService>("XML starts " + (index < 0 ? xml : xml.Substring(0, index)));
                    subscriptions = new UserSubscriptions {Error = "Failed to deserialise subscription data"};

                }
                return subscriptions;
            }
            else
            {
                _logManager.LogError<ThunderCloudService>("failed to get subscriptions");

            }
            // Reached only when xml was empty, meaning the catch-all above fired or the handler
            // returned empty text.
            var sub =  new UserSubscriptions {Error = "Failed to obtain subscription data"};
            return sub;

        }

        /// <summary>
        /// Runs the blocking GetUserSubscriptions on a pool thread and optionally filters the
        /// result before handing it to the callback.
        /// </summary>
        public void GetUserSubscriptionsAsync(bool visibleOnAwareOnly, Action<UserSubscriptions> resultCallback)
        {
            Task.Run(() =>
            {
                try
                {
                    var result = GetUserSubscriptions();

                    // Filtering happens only on request and only for results without Error, so
                    // error results reach the callback untouched.
                    if (visibleOnAwareOnly && string.IsNullOrEmpty(result.Error))
                    {
                        // Removes hidden items in place, stepping the index back after RemoveAt so
                        // the element that slid into that slot is checked next. For A shown, B
                        // hidden, C hidden, D shown: B goes at 1, then C, then D stays, leaving A
                        // and D.
                        for (int index = 0; index < result.Subscriptions.Items.Count; index++)
                        {
                            if (!result.Subscriptions.Items[index].VisibleOnAware)
                            {
                                result.Subscriptions.Items.RemoveAt(index--);
                            }
                        }
                    }

                    resultCallback?.Invoke(result);

                }
                catch (Exception e)
                {
                    // A null result, Subscriptions or Items list makes the loop above throw and
                    // lands here, so the callback gets a fresh UserSubscriptions whose Error is
                    // the exception message.
                    _logManager.LogError<ThunderCloudService>("failed getting subscriptions", e, "GetUserSubscriptionsAsync");
                    var result = new UserSubscriptions();
                    result.Error = e.Message;  
                    resultCallback?.Invoke(result);
                }
            });
        }

        /// <summary>
        /// Fetches group information, optionally limited to one group type; the reply is compressed
        /// and parsed by GetResponseWrapper.
        /// </summary>
        public void GetGroupInfoAsync(Action<ThunderCloudResponse> resultCallback, int groupTypeId = -1)
        {
            Task.Run(async () =>
            {
                try
                {
                    // The default −1, or any negative value, sends an empty grouptype; 0 and above
                    // send the number, so 3 becomes "3".
                    var groupTypeString = "";
                    if (groupTypeId >= 0)
                        groupTypeString = groupTypeId.ToString();

                    var postUri = GetEndpointUrl("GetGroup.ashx");

                    // The compress field asks for the zipped reply that the wrapper's compressed
                    // flag then expects.
                    var postParams = new CompatNameValueCollection
                    {
                        { "grouptype", groupTypeString},
                        { "compress", "true" }
                    };
                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(postUri, postParams), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Reads the members of the listed groups. It bypasses GetResponseWrapper, so there is no
        /// HasInternetConnection check, and every failure reaches the callback as a GroupMembership
        /// whose Error is the exception message.
        /// </summary>
        public void GetGroupMembershipAsync(string groupList, Action<GroupMembership> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var postUri = GetEndpointUrl("GetGroupUsers.ashx");
                    // groupList is posted exactly as the caller formatted it; no joining or
                    // validation happens here.
                    var postParams = new CompatNameValueCollection
                    {
                        {"grouplist", groupList},
                        {"compress", "true" }
                    };

                    var result = await _webClient.ObbetixDownloadData(postUri, postParams);
                    result.ThrowIfError();
                    // The reply is expected zipped because compress is requested above; unzip and
                    // deserialise failures fall into the catch like transport errors.
                    var xml = ZipUtility.UnzipContent(result.Data);

                    var membership = _xmlSerialisationService.DeserialiseFromString<GroupMembership>(xml);
                    resultCallback?.Invoke(membership);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed for groupList=" + groupList, ex, "GetGroupMembershipAsync");
                    resultCallback?.Invoke(new GroupMembership {Error = ex.Message});
                }
            });
        }

        /// <summary>
        /// Fetches containers under an optional parent. On any failure the callback receives null,
        /// not an object with an error field.
        /// </summary>
        public void GetUserGroupCollectionAsync(int? parentId, Action<UserGroupCollection> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    // A null parentId sends an empty parent value; any number, including 0, is
                    // sent as its decimal text.
                    var parentIdString = "";
                    if (parentId.HasValue)
                        parentIdString = parentId.Value.ToString();

                    var postUri = GetEndpointUrl("GetContainers.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "parent", parentIdString },
                        { "compress", "true" }
                    };

                    var response = await _webClient.ObbetixDownloadData(postUri, postParams);
                    response.ThrowIfError();

                    var xml = ZipUtility.UnzipContent(response.Data);

                    var result = _xmlSerialisationService.DeserialiseFromString<UserGroupCollection>(xml);

                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed", ex, "GetUserGroupCollectionAsync");
                    resultCallback?.Invoke(null);
                }
            });
        }

        /// <summary>
        /// Mission-handler command that also posts getfolders as "true" along with the supergroup
        /// id.
        /// </summary>
        public void GetSupergroupAsync(int supergroupId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "2" },
                        { "getfolders", "true"},
                        { "supergroupid", supergroupId.ToString() }
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for supergroupId={supergroupId}", ex, "GetSupergroupAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
        
        /// <summary>
        /// Mission-handler command posting the supergroup id and the class name as given; a null
        /// className is not replaced by an empty string.
        /// </summary>
        public void CreateClassAsync(int supergroupId, string className, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "10" },
                        { "supergroupid", supergroupId.ToString() },
                        { "classname", className },
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);


                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for supergorupId={supergroupId}, className={className}", ex, "CreateClassAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }


        /// <summary>
        /// Mission-handler command posting user, class and superuser flag together; the flag goes
        /// as "True" or "False" from bool.ToString.
        /// </summary>
        public void SetMemberPropertiesAsync(int userId, bool superuser, int classId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");
 
                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "9" },
                        { "userid", userId.ToString() },
                        { "classid", classId.ToString() },
                        { "issuperuser", superuser.ToString() }
                    };

                       var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for userId={userId}, superuser={superuser}, classId={classId}", ex, "SetMemberPropertiesAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Posts only compress, so the reply is compressed, as the wrapper's flag requires; the
        /// server decides which supergroup's classes to return.
        /// </summary>
        public void GetSupergroupSharedClassesAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("GetSupergroupSharedClasses.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        {"compress", "true" }
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed", ex, "GetSupergroupSharedClassesAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Uses the separate invite handler, whose requests are told apart by their command values;
        /// this one sends no other fields.
        /// </summary>
        public void GetGroupInvitesAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {

                    var uri = GetEndpointUrl("GroupInviteHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "0" },
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);


                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed", ex, "GetGroupInvitesAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// The accept flag goes as "True" or "False"; the invite id and command travel with it to
        /// the invite handler.
        /// </summary>
        public void ProcessGroupInviteAsync(int inviteId, bool accept, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {

                    var uri = GetEndpointUrl("GroupInviteHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "inviteid", inviteId.ToString()},
                        { "accept", accept.ToString()},
                        { "command", "1" },
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);


                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for invitedId={inviteId}, accept={accept}", ex, "ProcessGroupInviteAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Single-recipient invite; the plural form below posts a caller-built id string under a
        /// different field and command.
        /// </summary>
        public void SendGroupInviteAsync(int recipientId, int setId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("GroupInviteHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "recipientid", recipientId.ToString() },
                        { "setid", setId.ToString()},
                        { "command", "2" },
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);


                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(recipientId)}={recipientId}, {nameof(setId)}={setId}", ex, "SendGroupInviteAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// recipientIds is posted as given, with no joining or checking here, unlike the user-id
        /// list that GetUserDetailsAsync builds.
        /// </summary>
        public void SendGroupInvitesAsync(string recipientIds, int setId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("GroupInviteHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "recipientids", recipientIds },
                        { "setid", setId.ToString()},
                        { "command", "4" },
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(recipientIds)}={recipientIds}, {nameof(setId)}={setId}", ex, "SendGroupInvitesAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
        
        /// <summary>
        /// Sends recipient, sender and set ids together so the server can identify one invite.
        /// </summary>
        public void GetInviteInfoAsync(int recipientId, int senderId, int setId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("GroupInviteHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "recipientid", recipientId.ToString() },
                        { "senderid", senderId.ToString() },
                        { "setid", setId.ToString()},
                        { "command", "3" },
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);


                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(recipientId)}={recipientId}, {nameof(senderId)}={senderId}, {nameof(setId)}={setId}", ex, "GetInviteInfoAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
  
        /// <summary>
        /// Creates a mission from the supergroup id plus class and mission names; the folder
        /// variant below differs only by its command value and the folder id field.
        /// </summary>
        public void CreateMissionAsync(int supergroupId, string missionName, string className, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "3" },
                        { "supergroupid", supergroupId.ToString() },
                        { "classname", className },
                        { "missionname", missionName },
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(supergroupId)}={supergroupId}, {nameof(missionName)}={missionName}, {nameof(className)}={className}" , ex, "CreateMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Same fields as CreateMissionAsync plus folderid, under a different mission-handler
        /// command.
        /// </summary>
        public void CreateMissionInFolderAsync(int supergroupId, string missionName, int folderId, string className, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "13" },
                        { "supergroupid", supergroupId.ToString() },
                        { "folderid", folderId.ToString() },
                        { "classname", className },
                        { "missionname", missionName },
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                  
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(supergroupId)}={supergroupId}, {nameof(missionName)}={missionName}, {nameof(folderId)}={folderId}, {nameof(className)}={className}", ex, "CreateMissionInFolderAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Single-user add; AddUsersToMissionAsync takes a preformatted list under the userlist
        /// field instead.
        /// </summary>
        public void AddUserToMissionAsync(int missionId, int userId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "4" },
                        { "userid", userId.ToString() },
                        { "missionid", missionId.ToString() }
                    };

                    var result = await GetResponseWrapper(() =>_webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(missionId)}={missionId}, {nameof(userId)}={userId}" , ex, "AddUserToMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// userIds is posted unchanged under userlist; its format is left to the caller.
        /// </summary>
        public void AddUsersToMissionAsync(int missionId, string userIds, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "14" },
                        { "userlist", userIds },
                        { "missionid", missionId.ToString() }
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(missionId)}={missionId}, {nameof(userIds)}={userIds}", ex, "AddUsersToMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Only the mission id is sent; which users count as "all" is decided by the server.
        /// </summary>
        public void AddAllUsersToMissionAsync(int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "5" },
                        { "missionid", missionId.ToString() }
                    };

                    var result = await GetResponseWrapper(() =>
                        _webClient.ObbetixDownloadData(uri, postParams), true);

                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(missionId)}={missionId}" , ex, "AddAllUsersToMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Single-user removal, mirroring AddUserToMissionAsync with its own command value.
        /// </summary>
        public void RemoveUserFromMissionAsync(int missionId, int userId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "6" },
                        { "userid", userId.ToString() },
                        { "missionid", missionId.ToString() }
                    };

                    var result = await GetResponseWrapper(() =>
                        _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(missionId)}={missionId}, {nameof(userId)}={userId}" , ex, "RemoveUserFromMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
        
        /// <summary>
        /// Counterpart of AddUsersToMissionAsync, with the caller-formatted list under userlist.
        /// </summary>
        public void RemoveUsersFromMissionAsync(int missionId, string userIds, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "15" },
                        { "userlist", userIds },
                        { "missionid", missionId.ToString() }
                    };

                    var result = await GetResponseWrapper(() =>_webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(missionId)}={missionId}, {nameof(userIds)}={userIds}", ex, "RemoveUsersFromMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Sends only the mission id, like AddAllUsersToMissionAsync, under a different command.
        /// </summary>
        public void RemoveAllUsersFromMissionAsync(int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "7" },
                        { "missionid", missionId.ToString() }
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed for {nameof(missionId)}={missionId}", ex, "RemoveAllUsersFromMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// superuserId is posted under the userid field, and isrestore defaults to false, which
        /// bool.ToString sends as "False".
        /// </summary>
        public void RenameMissionAsync(int superuserId, int missionId, string newName, Action<ThunderCloudResponse> resultCallback, bool isrestore = false)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        {"command", "12"},
                        { "userid", superuserId.ToString() },
                        { "isrestore", isrestore.ToString() },
                        { "missionid", missionId.ToString() },
                        { "missionname", newName}
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(superuserId)}={superuserId}, {nameof(missionId)}={missionId}, {nameof(newName)}={newName}, {nameof(isrestore)}={isrestore}", ex, "RenameMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });

        }

        /// <summary>
        /// First of the calls on the folder handler, which has its own set of command values
        /// separate from the mission handler's.
        /// </summary>
        public void CreateRootMissionFolderAsync(int classId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionFolderHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "8" },
                        { "classid", classId.ToString() }
                    };

                    var result = await GetResponseWrapper(() =>  _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(classId)}={classId}", ex, "CreateRootMissionFolderAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }



        /// <summary>
        /// Creates a folder under parentFolderId within the class; the folder name is posted as
        /// given.
        /// </summary>
        public void CreateMissionFolderAsync(int classId, string folderName, int parentFolderId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionFolderHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "1" },
                        { "classid", classId.ToString() },
                        { "foldername", folderName },
                        { "parentid", parentFolderId.ToString() }
                    };

                    var result = await GetResponseWrapper(() =>  _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(classId)}={classId}, {nameof(folderName)}={folderName}, {nameof(parentFolderId)}={parentFolderId}", ex, "CreateMissionFolderAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Sends only the folder id; any effect on the folder's contents is up to the server.
        /// </summary>
        public void DeleteMissionFolderAsync(int folderId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionFolderHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "2" },
                        { "folderid", folderId.ToString() }
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(folderId)}={folderId}", ex, "DeleteMissionFolderAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Moves folderId under parentFolderId; the two ids travel under separate fields.
        /// </summary>
        public void MoveMissionFolderAsync(int folderId, int parentFolderId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionFolderHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "3" },
                        { "parentid", parentFolderId.ToString() },
                        { "folderid", folderId.ToString() }
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(folderId)}={folderId}, {nameof(parentFolderId)}={parentFolderId}", ex, "MoveMissionFolderAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Posts the folder id and new name to the folder handler with its own command value.
        /// </summary>
        public void RenameMissionFolderAsync(int folderId, string folderName, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionFolderHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "4" },
                        { "foldername", folderName },
                        { "folderid", folderId.ToString() }
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(folderId)}={folderId}, {nameof(folderName)}={folderName}", ex, "RenameMissionFolderAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Sends mission, class and folder ids together so the server can place the mission.
        /// </summary>
        public void SetFolderForMissionAsync(int folderId, int classId, int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionFolderHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "5" },
                        { "missionid", missionId.ToString() },
                        { "classid", classId.ToString() },
                        { "folderid", folderId.ToString() }
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);


                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(folderId)}={folderId}, {nameof(classId)}={classId}, {nameof(missionId)}={missionId}", ex, "SetFolderForMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
        
        /// <summary>
        /// Archive and restore, below, post the same class and mission fields and differ only in
        /// command value.
        /// </summary>
        public void ArchiveMissionAsync(int classId, int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("MissionFolderHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "6" },
                        { "classid", classId.ToString() },
                        { "missionid", missionId.ToString() }
                    };

                    var result = await GetResponseWrapper(() =>_webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(classId)}={classId}, {nameof(missionId)}={missionId}", ex, "ArchiveMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Counterpart of ArchiveMissionAsync with the next command value on the folder handler.
        /// </summary>
        public void RestoreMissionAsync(int classId, int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {

                    var uri = GetEndpointUrl("MissionFolderHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "7" },
                        { "classid", classId.ToString() },
                        { "missionid", missionId.ToString() }
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>($"failed with {nameof(classId)}={classId}, {nameof(missionId)}={missionId}", ex, "RestoreMissionAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
        
        /// <summary>
        /// Zips the XML under a generated entry name and uploads it with no form parameters.
        /// </summary>
        public void UploadGARAsync(int userId, string xml, Action<ThunderCloudResponse> completeCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("UploadGar.ashx");

                    // The name uses the UTC clock: user 7 gives "GAR-7 " followed by the date as
                    // yyyyMMdd, a hyphen, the time as HHmmss, and ".xml".
                    var xmlFileName = string.Format("GAR-{0} {1}.xml", userId, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss"));
                    var xmlData = ZipUtility.ZipContent(xml, xmlFileName);
                    var result = await GetResponseWrapper(() => _webClient.ObbetixUploadData(uri, null, xmlData), true);
                    completeCallback?.Invoke(result) ;

                }
                catch (Exception ex)
                {
                    completeCallback?.Invoke(ex.ToThunderCloudResponse());
                }

            });
        }

        /// <summary>
        /// Blocks through Wrap until UploadGARAsync delivers its response.
        /// </summary>
        public ThunderCloudResponse UploadGAR(int userId, string xml)
        {
            var asyncResult = AsyncHandlerWrapper.Wrap<int, string, ThunderCloudResponse>(UploadGARAsync, userId, xml);
            return asyncResult.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Posts the id and reason as given; failures outside the wrapper are returned without
        /// being logged.
        /// </summary>
        public void CancelGARAsync(string id, string reason, Action<ThunderCloudResponse> completeCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("CancelGar.ashx");
                    var postValue = new CompatNameValueCollection
                    {
                        {"garid", id},
                        {"reason", reason},
                    };
                    var result = await GetResponseWrapper(() =>_webClient.ObbetixDownloadData(uri, postValue), true);
                    completeCallback?.Invoke(result);


                }
                catch (Exception ex)
                {
                    completeCallback?.Invoke(ex.ToThunderCloudResponse());
                }

            });
        }

        /// <summary>
        /// Synchronous twin that blocks through Wrap on CancelGARAsync.
        /// </summary>
        public ThunderCloudResponse CancelGAR(string id, string reason)
        {
            var asyncResult = AsyncHandlerWrapper.Wrap<string, string, ThunderCloudResponse>(CancelGARAsync, id, reason);
            return asyncResult.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Posts only compress and returns the wrapper's parsed reply, or an error response from
        /// the catch.
        /// </summary>
        public void GetOrbatAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("GetOrbat.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        {"compress", "true" }
                    };

                    var result =  await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);

                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed", ex, "GetOrbatAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
                                     
            });
        }

   

        /// <summary>
        /// First of two calls sharing the situational-data handler, told apart by command value;
        /// both request compression.
        /// </summary>
        public void GetSituationalDataAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("SituationalDataHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "0" },
                        { "compress", "true" }
                    };

                        var result =  await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);


                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed", ex, "GetSituationalDataAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }

        /// <summary>
        /// Same handler and fields as GetSituationalDataAsync with the other command value.
        /// </summary>
        public void DeleteControlMeasuresAsync(Action<ThunderCloudResponse> resultCallback)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = GetEndpointUrl("SituationalDataHandler.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "command", "1" },
                        { "compress", "true" }
                    };

                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), true);
                    resultCallback?.Invoke(result);


                }
                catch (Exception ex)
                {
                    _logManager.LogError<ThunderCloudService>("failed", ex, "DeleteControlMeasuresAsync");
                    resultCallback?.Invoke(ex.ToThunderCloudResponse());
                }
            });
        }
        

        /// <summary>
        /// Reports application startup with name, version and installation id. Its reply is read
        /// uncompressed, so the wrapper decodes UTF-8 text instead of unzipping.
        /// </summary>
        public void LogStartupAsync(string appName, string version, Action<ThunderCloudResponse> responseCallback)
        {
            Task.Run(async () =>
            {
                try
                {

                    var uri = GetEndpointUrl("logon.ashx");

                    var postParams = new CompatNameValueCollection
                    {
                        { "appname", appName},
                        { "appversion", version},
                        { "instid", _appInstallationId.ToString()}
                    };
                    var result = await GetResponseWrapper(() => _webClient.ObbetixDownloadData(uri, postParams), false);
                    responseCallback?.Invoke(result);
                }
                catch (Exception ex)
                {
                    responseCallback?.Invoke(ex.ToThunderCloudResponse());
                }
             });
        }

        /// <summary>
        /// Synchronous reachability test that returns true only for an exact "ping" reply and false
        /// on any exception, which is logged.
        /// </summary>
        public bool Ping()
        {
            bool succeeded = false;

            try
            {

                var postUri = GetEndpointUrl("Ping.ashx");

                var xhttpResponse =  _webClient.ObbetixDownloadData(postUri).ConfigureAwait(false).GetAwaiter().GetResult();
                xhttpResponse.ThrowIfError();

                var result = xhttpResponse.Data;

                // The comparison ignores case and uses the current culture: "PING" or "Ping"
                // succeeds, while "ping\n" or " ping" fails because nothing is trimmed.
                if (string.Compare(Encoding.UTF8.GetString(result), "ping", true) == 0)
                {
                    succeeded = true;
                }
            }
            catch (Exception ex)
            {
                _logManager.LogError<ThunderCloudService>("Ping failed", ex, "Ping");
            }
            return succeeded;
        }
        /// <summary>
        /// Plain concatenation, read from settings on every call, so BaseServerUrl must end with a
        /// slash; a base without one runs straight into the handler name.
        /// </summary>
        private string GetEndpointUrl(string path)
        {
            return _settingsManager.BaseServerUrl + path;
        }

        /// <summary>
        /// Shared body of the public feed calls. It blocks on the anonymous download, and every
        /// exception becomes an empty list, so callers never see a thrown error from here.
        /// </summary>
        private IList<Feed> GetAnonymousFeeds(CompatNameValueCollection postParams)
        {
            try
            {
                var uri = GetEndpointUrl("GetAnonymousFeedsHandler.ashx");
                var xhttpResponse =  _webClient.ObbetixAnonymousDownloadData(uri, postParams).ConfigureAwait(false).GetAwaiter().GetResult();
                xhttpResponse.ThrowIfError();

                var data = xhttpResponse.Data;

                var xmlText = Encoding.UTF8.GetString(data);
                var anonymousFeeds =  _xmlSerialisationService.DeserialiseFromString<AnonymousFeeds>(xmlText);
                // Returns the deserialised object's Feeds list directly, which can be null if the
                // reply had none.
                return anonymousFeeds.Feeds;

            }
            catch (Exception ex)
            {
                _logManager.LogError<ThunderCloudService>("failed: " + postParams.ToQueryString(), ex, "GetAnonymousFeeds");
                return new List<Feed>();
            }
        }

        /// <summary>
        /// Fetches and unzips the user validation XML. Connection-level failures are rethrown as
        /// TimeoutException so GetUserSubscriptions can report them with status 0, and every other
        /// exception propagates.
        /// </summary>
        private async Task<string> GetUserDataXml_Handler()
        {
            try
            {
                var endpoint = GetEndpointUrl("UserValidationHandler.ashx");

                CompatNameValueCollection nameValueCollection = new CompatNameValueCollection();
                nameValueCollection.Add("instid", _appInstallationId.ToString());
                nameValueCollection.Add("compress", "true");

                var xhttpresponse = await _webClient.ObbetixDownloadData(endpoint, nameValueCollection);
                xhttpresponse.ThrowIfError();

                return ZipUtility.UnzipContent(xhttpresponse.Data);
           
            }
            catch (WebException wex)
            {
                // Connect, send, receive, closed-connection and timeout statuses are all treated
                // as timeouts, wrapping the original exception as InnerException.
                switch (wex.Status)
                {
                    case WebExceptionStatus.ConnectFailure:
                    case WebExceptionStatus.ReceiveFailure:
                    case WebExceptionStatus.SendFailure:
                    case WebExceptionStatus.ConnectionClosed:
                    case WebExceptionStatus.Timeout:
                        throw new TimeoutException("Web request timeout", wex);

                    case WebExceptionStatus.UnknownError:
                    {
                            // For an unknown error, only a socket TimedOut code found among the
                            // inner exceptions becomes a timeout; anything else is rethrown.
                            var socketException = wex.FindInnerException<System.Net.Sockets.SocketException>();
                            if (socketException != null && socketException.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut)
                            {
                                throw new TimeoutException("Web request timeout", wex);
                            }
                            // A bare throw keeps the original stack trace for the caller.
                            throw;
                    }
                    default:
                        throw;
                }
            }
            catch (TaskCanceledException tce)
            {
                // HttpClient reports its own timeout as a TaskCanceledException whose inner
                // exception is a TimeoutException; other cancellations are rethrown unchanged.
                if (tce.InnerException is TimeoutException)
                {
                    throw new TimeoutException("Web request timeout", tce);
                }
                throw;
            }
            catch (Exception)
            {
                // Rethrows everything else unchanged to GetUserSubscriptions, whose general catch
                // logs it and returns empty text.
                throw;
            }

        }

        /// <summary>
        /// Runs one request and turns the result into a ThunderCloudResponse. compressed selects
        /// unzip or UTF-8 decoding, and dumpResponse logs the decoded text. Failures inside the try
        /// come back as a response with Error and ErrorCode set.
        /// </summary>
        private async Task<ThunderCloudResponse> GetResponseWrapper(Func<Task<IThunderCloudWebClientResponse>> handler,
            bool compressed, bool dumpResponse = false)
        {
            // Let client decide what to do with encapsulated error responses,
            // at least for now, since we have no way to distinguish
            // web exceptions and true server failures (404 not found,
            // 401 not authorised etc.)

            ThunderCloudResponse result;
            try
            {
                // Only HasInternetConnection is tested here, not DisableNetworkTraffic, and the
                // handler is not invoked at all when offline.
                if (_settingsManager.HasInternetConnection)
                {
                    var httpResponse = await handler();

                    httpResponse.ThrowIfError();

                    var resultData = httpResponse.Data;
                    
                    string responseXml;
                    
                    // Must match what the server returns: compressed data read as text, or text
                    // passed to UnzipContent, fails inside the try and becomes an error response.
                    if (compressed)
                    {
                        responseXml = ZipUtility.UnzipContent(resultData);
                    
                        // Reports the compressed byte count; the uncompressed branch reports the
                        // length of the decoded string instead.
                        Console.WriteLine("Downloaded {0} compressed bytes", resultData.Length);
                    }
                    else
                    {
                        responseXml = Encoding.UTF8.GetString(resultData);
                        Console.WriteLine("Downloaded {0} bytes", responseXml.Length);
                    }
                    
                    if (dumpResponse)
                    {
                        _logManager.LogInformation<ThunderCloudService>("Response follows...");
                        _logManager.LogInformation<ThunderCloudService>(responseXml);
                    }

                    // Parse the (uncompressed) XML response
                    if (!string.IsNullOrEmpty(responseXml))
                        result = _xmlSerialisationService.DeserialiseFromString<ThunderCloudResponse>(responseXml);
                    else
                    {
                        // An empty body is the one failure this method logs itself before
                        // returning it.
                        _logManager.LogError<ThunderCloudService>("returned no XML");
                        result = new ThunderCloudResponse {
                            Error = "No results returned",
                            ErrorCode = 1
                        };
                    }
                }
                else
                {
                    // ErrorCode 1 is shared by offline, empty-body and no-response cases, so
                    // callers need the Error or Status text to tell them apart.
                    result = new ThunderCloudResponse
                    {
                        Error = "No Internet connectivity",
                        ErrorCode = 1
                    };
                }
            }
            catch (WebException webEx)
            {
                result = new ThunderCloudResponse
                {
                    Error = !string.IsNullOrEmpty(webEx.Message) ? webEx.Message : "WebException in response handling"
                };

                if (webEx.Response != null)
                {
                    // The HTTP status becomes the error code; for example, a 404 reply gives
                    // ErrorCode 404, and the response body goes into Status.
                    result.ErrorCode = (int)((HttpWebResponse)webEx.Response).StatusCode;

                    result.Status = GetWebResponseAsString(webEx.Response);
                }
                else
                {
                    // No response object means a transport-level failure, marked with the same
                    // code 1 as the offline case.
                    result.ErrorCode = 1;
                    result.Status = "No Response returned";
                }
            }
            catch (Exception ex)
            {
                // Any other exception, such as from unzipping or deserialising, keeps its HResult
                // as the error code, and Status holds the inner exception's message when there is
                // one.
                result = new ThunderCloudResponse
                {
                    Error = !string.IsNullOrEmpty(ex.Message)
                        ? ex.Message
                        : "General exception in response handling",
                    ErrorCode = ex.HResult
                };
                if (ex.InnerException != null)
                {
                    result.Status = ex.InnerException.Message;
                }
            }
            return result;
        }
        
     
        /// <summary>
        /// Reads a failed request's response body as text for logging, returning an empty string
        /// when there is no response.
        /// </summary>
        private string GetWebResponseAsString(WebResponse response)
        {
            if (response != null)
            {
                Stream stream = response.GetResponseStream();
                // The buffer is sized from stream.Length, so this needs a response stream that
                // reports its length.
                var streamBytes = new byte[stream.Length];
                stream.Read(streamBytes, 0, (int)stream.Length);
                // Encoding.Default is UTF-8 on .NET Core and later but the system ANSI code page
                // on .NET Framework, so non-ASCII text can decode differently depending on the
                // runtime.
                return Encoding.Default.GetString(streamBytes);
            }

            return "";
        }
    }
}
