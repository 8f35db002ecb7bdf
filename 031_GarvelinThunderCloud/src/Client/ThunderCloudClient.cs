/*
 * Wraps a set of web handlers on a remote service behind static methods. Each call appends a
 * handler name to one shared base URL and packs its arguments into a single encrypted "key" post
 * field with GenerateKey. It then downloads or uploads through ObbetixWebClient and turns the
 * reply into a string, a deserialised object or a ThunderCloudResponse. Replies that arrive zipped
 * are decoded by UnzipContent, and GetResponseForUrl and UploadWithResponse turn lost
 * connectivity, HTTP errors and other exceptions into error fields on the response object. Most
 * operations also have a form that runs on PlatformDispatch and reports through a callback on that
 * worker, and InitInstance has to set the base URL before any other call builds an absolute URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

using ICSharpCode.SharpZipLib.Zip;
using Garvelin.Common;
using Garvelin.Components.ThunderCloud.Client;
using SubscriptionInfo = Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;
using Garvelin.Core;
using Garvelin.IO.Serialisation;
using Garvelin.ThunderCloud.Client.ResponseWrapper;
using Garvelin.ThunderCloud.WebService.Classes;
using Garvelin.Components.Common;
using Garvelin.Threading;

namespace Garvelin.ThunderCloud.Client
{
    /// <summary>
    /// The Obsolete attribute makes every use of this type raise a compiler warning that names the
    /// replacement interface. Only ServiceUrl and GetToken are instance members. Everything else is
    /// static and reads the shared base URL directly, so an instance is needed only for those two
    /// members and for the interface the class implements.
    /// </summary>
    [Obsolete("Will be removed soon. Use Garvelin.Components.ThunderCloud.Client.IThunderCloudService implementation instead.")]
    public class ThunderCloudClient : Renmeza.ServiceInterface.ITalnotixTcClient
    {
        /// <summary>
        /// Base URL shared by every static method and by the ServiceUrl property. Handler file
        /// names are appended to it by plain string concatenation, so it needs a trailing '/' to
        /// form a proper path: a base ending in "/svc/" plus "Ping.ashx" gives ".../svc/Ping.ashx".
        /// Until InitInstance runs it is null, and in C# concatenating null with a handler name
        /// yields just the handler name.
        /// </summary>
        private static string s_serviceUrl;
        /// <summary>
        /// A compile-time constant separate from the configurable service base. Changing ServiceUrl
        /// at run time does not move the pages built from this root, such as the forgotten-password
        /// page.
        /// </summary>
        internal const String USER_SITE_URL = "https://users.service.example/";
        /// <summary>
        /// Guards only the check-and-create in InitInstance, so two threads cannot both see
        /// Instance as null and each construct one. Reads and writes of the base URL elsewhere take
        /// no lock.
        /// </summary>
        private static readonly object s_instanceLock = new object();
        private static readonly List<String> s_filesQueuedForUpload = new List<String>();

        /// <summary>
        /// Private, so instances come only from InitInstance. It writes the static base URL rather
        /// than any per-instance state, which means constructing an instance changes the URL seen
        /// by every static method.
        /// </summary>
        private ThunderCloudClient(string url)
        {
            s_serviceUrl = url;
        }

        /// <summary>
        /// Null until InitInstance has run once. The private setter keeps assignment inside this
        /// class.
        /// </summary>
        public static ThunderCloudClient Instance { get; private set; }



        /// <summary>
        /// Creates the single instance and records its URL. A second call logs an error and returns
        /// without touching the stored URL: InitInstance(a) followed by InitInstance(b) leaves the
        /// base at a. A later change of base has to go through ServiceUrl instead.
        /// </summary>
        public static void InitInstance(string url)
        {
            lock (s_instanceLock)
            {
                if (Instance != null)
                {
                    Logging.Instance.LogError("ThunderCloudClient already created");
                    return;
                }

                // Runs inside the lock, so the constructor's write to the static URL also happens
                // at most once through this path.
                Instance = new ThunderCloudClient(url);
            }
        }

        /// <summary>
        /// An instance property over a static field. Setting it through any instance changes the
        /// base URL for every static method at once, including dispatched work that has not yet
        /// built its URL string.
        /// </summary>
        public string ServiceUrl
        {
            get { return s_serviceUrl; }
            set { s_serviceUrl = value; }
        }

        ///<summary>Generate a URL for downloading a feed as an XML string.</summary>
        ///<param name="userId">The ID of the user on ThunderCloud.</param>
        ///<param name="feedId">The ID of the feed (track, weather or RSS).</param>
        ///<param name="postParams">to be used for upload.</param>
        public static String GetFeedDownloadUrl(int userId, int feedId, out NameValueCollection postParams)
        {
            // Unlike most requests in this class, these fields are added as plain name/value pairs
            // and do not go through GenerateKey. The handler therefore receives userid, feedid and
            // instid as separate post values rather than inside the encrypted key. No request is
            // made here: the caller sends the request with the returned URL and these parameters.
            postParams = new NameValueCollection();
            postParams.Add("userid", userId.ToString());
            postParams.Add("feedid", feedId.ToString());
            postParams.Add("instid", SettingsManager.Identifier.ToString());

            return s_serviceUrl + @"FeedHandler.ashx";
        }

        /// <summary>
        /// Generate a URL for downloading an anonymous feed as an XML string.
        /// </summary>
        /// <param name="feedName">The name of the feed file.</param>
        /// <param name="postParams">to be used for upload.</param>
        /// <returns></returns>
        public static String GetAnonymousFeedDownloadUrl(string feedName, out NameValueCollection postParams)
        {
            // Same plain-field scheme as GetFeedDownloadUrl, except the feed is chosen by its file
            // name instead of user and feed ids. instid again carries SettingsManager.Identifier.
            postParams = new NameValueCollection();
            postParams.Add("feedname", feedName);
            postParams.Add("instid", SettingsManager.Identifier.ToString());
            return s_serviceUrl + @"AnonymousFeedHandler.ashx";
        }

        /// <summary>
        /// Get ThunderCloud anonymous feeds with post-parameters
        /// </summary>
        /// <param name="postParams"></param>
        /// <returns></returns>
        private static IList<SubscriptionInfo.Feed> GetAnonymousFeeds(NameValueCollection postParams)
        {
            try
            {
                // The reply is read as uncompressed UTF-8 XML, with no unzip step. The user-data
                // and group handlers, by contrast, are asked for zipped replies.
                Byte[] bytes = ObbetixWebClient.ObbetixDownloadData(
                    s_serviceUrl + @"GetAnonymousFeedsHandler.ashx",
                    postParams);

                // XmlSerialisationSupport turns the decoded text into the AnonymousFeeds wrapper,
                // and only its Feeds list is handed back.
                SubscriptionInfo.AnonymousFeeds feeds = XmlSerialisationSupport.DeserialiseFromString<SubscriptionInfo.AnonymousFeeds>(
                    Encoding.UTF8.GetString(bytes));

                return feeds.Feeds;
            }
            catch (Exception e)
            {
                // Any failure here, whether from the network, decoding or deserialisation, is
                // logged together with the parameter string and replaced by an empty list. Callers
                // therefore get the same result for an error as for a server with no feeds.
                Logging.Instance.LogError("Failed to GetAnonymousFeeds: " + ObbetixWebClient.GetParamsStr(postParams),
                                          e.Message);
                return new List<SubscriptionInfo.Feed>();
            }
        }

        /// <summary>
        /// See <see cref="GetAnonymousFeeds(NameValueCollection)"/>
        /// </summary>
        /// <returns></returns>
        public static IList<SubscriptionInfo.Feed> GetAnonymousFeeds()
        {
            // Passes null as the parameter collection. The two-argument overload instead sends the
            // app name, version and identifier inside an encrypted key.
            return GetAnonymousFeeds((NameValueCollection) null);
        }

        /// <summary>
        /// See <see cref="GetAnonymousFeeds(NameValueCollection)"/>
        /// </summary>
        /// <param name="appname"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static IList<SubscriptionInfo.Feed> GetAnonymousFeeds(String appname, String version)
        {
            // All three values travel inside one encrypted key field, not as the separate post
            // values used by GetAnonymousFeedDownloadUrl.
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<String, String>("appname", appname),
                new KeyValuePair<String, String>("appversion", version),
                new KeyValuePair<String, String>("instid", SettingsManager.Identifier.ToString()));

            return GetAnonymousFeeds(postParams);
        }

        /// <summary>
        /// Unzips bytes into XML string.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        internal static string UnzipContent(byte[] bytes)
        {
            // Null input, such as from a download that never happened, gives an empty string
            // instead of an exception. Callers read that empty string as "no data".
            if (bytes != null)
            {
                using (Stream memoryStream = new MemoryStream(bytes))
                using (ZipInputStream zipInputStream = new ZipInputStream(memoryStream))
                {
                    // Only the first entry of the archive is read; any later entries are ignored.
                    // The buffer is sized from the size recorded for that entry.
                    var entry = zipInputStream.GetNextEntry();
                    var data = new byte[entry.Size];
                    // A single Read call has to return the whole entry, and a shorter count
                    // throws. For example, a 1200-byte entry read as 1100 bytes raises "Invalid
                    // read: 1100". GetLegacyAuthTokenResponse and GetToken catch ZipException from
                    // this method, so they can log a non-archive body as text.
                    var size = zipInputStream.Read(data, 0, data.Length);
                    if (size != entry.Size)
                    {
                        throw new Exception("Invalid read: " + size);
                    }

                    // The entry bytes are decoded as UTF-8, which matches the uncompressed paths
                    // elsewhere in the class.
                    return Encoding.UTF8.GetString(data);
                }
            }

            // Null input ends here with an empty string. GetUserSubscriptions and
            // GetResponseForUrl both treat an empty string as a missing reply.
            return "";
        }

        /// <summary>
        /// Get a specified anonymous feed from ThunderCloud. If more than one file matches the first is given.
        /// </summary>
        /// <param name="filename">filename of the feed</param>
        /// <param name="appname">Expected app-name (case insensitive)</param>
        /// <param name="version">Expected app-version</param>
        /// <returns>Result from <see cref="GetAnonymousFeeds(String,String)"/> that matches the <paramref name="filename"/>,
        /// <paramref name="appname"/> and <paramref name="version"/> - null if there was no match.</returns>
        public static SubscriptionInfo.Feed GetAnonymousFeed(String filename, String appname, String version)
        {
            // The app name and version only shape the server request and are not compared locally.
            // Any failure inside GetAnonymousFeeds already comes back as an empty list.
            IList<SubscriptionInfo.Feed> feeds = GetAnonymousFeeds(appname, version);
            if (feeds == null || feeds.Count == 0)
            {
                return null;
            }

            // Matching uses the File property alone, with ordinal, case-sensitive string equality.
            // A file named "Feed.xml" therefore does not match "feed.xml".
            return feeds.Find(f => f.File == filename);
        }

        /// <summary>
        /// Get user subscriptions from ThunderCloud
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private static string GetUserDataXml(string username, string password)
        {
            // The compress field asks the handler for a zipped reply, and UnzipContent below
            // depends on that. The field and the unzip call have to change together.
            string serviceUrl = s_serviceUrl + @"UserValidationHandler.ashx";
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("compress", "true"),
                new KeyValuePair<string, string>("instid", SettingsManager.Identifier.ToString())
                );
            try
            {
                // Every failure here, including a reply that is not a valid archive or a short
                // read, is logged and becomes an empty string. GetUserSubscriptions turns that
                // empty string into its "Failed to obtain subscription data" result.
                byte[] bytes = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);

                return UnzipContent(bytes);
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("GetUserDataXml Error: " + e.Message);
                return "";
            }
        }

        ///<summary>Get the user's subscriptions from ThunderCloud.</summary>
        ///<param name="username">The user's username.</param>
        ///<param name="password">The user's password.</param>
        ///<returns>The user's subscription details, or null if there was a problem.</returns>
        private static SubscriptionInfo.UserSubscriptions GetUserSubscriptions(string username, string password)
        {
            const string logTag = "GetUserSubscriptions:";

            string xml = GetUserDataXml(username, password);
            // An empty XML string skips deserialisation and falls through to the generic failure
            // object below. That path returns an object with Error set rather than null.
            if (!string.IsNullOrEmpty(xml))
            {
                SubscriptionInfo.UserSubscriptions result;
                try
                {
                    // Deserialisation failures jump to the catch below, which logs the start of
                    // the XML and returns an error object.
                    result = XmlSerialisationSupport.DeserialiseFromString<SubscriptionInfo.UserSubscriptions>(xml);
                    if (result != null)
                    {
                        // RemoveExpiredSubscriptions runs on each successfully deserialised result
                        // before its Error is checked and before the result is returned.
                        result.RemoveExpiredSubscriptions();

                        // An Error value that came back in the XML is only logged here; the object
                        // is still returned. The background overload then skips its visibility
                        // filter, because Error is not empty.
                        if (!string.IsNullOrEmpty(result.Error))
                        {
                            Logging.Instance.LogError(logTag, result.Error);
                        }
                    }
                }
                catch (Exception)
                {
                    Logging.Instance.LogError(logTag + " Failed to deserialise XML");
                    // Only the text up to the first newline is logged, which keeps a large reply
                    // out of the log. When there is no newline at all, the whole string is logged.
                    var firstLineIdx = xml.IndexOf('\n');
                    Logging.Instance.LogError("XML starts", firstLineIdx < 0 ? xml : xml.Substring(0, firstLineIdx));

                    // A fresh object with Error set replaces the failed result, so callers can
                    // test Error instead of catching exceptions.
                    result = new SubscriptionInfo.UserSubscriptions
                    {
                        Error = "Failed to deserialise subscription data"
                    };
                }

                return result;
            }

            // Reached only when GetUserDataXml returned an empty string, which covers network,
            // unzip and empty-reply failures alike.
            Logging.Instance.LogError(logTag + " Failed to get subscriptions");

            return new SubscriptionInfo.UserSubscriptions()
            {
                Error = "Failed to obtain subscription data"
            };
        }
        ///<summary>Get the user's subscriptions from ThunderCloud, using a background thread.</summary>
        ///<param name="username">The user's username.</param>
        ///<param name="password">The user's password.</param>
        ///<param name="visibleOnAwareOnly">If true, return only subscriptions that are defined as visible-on-aware.</param>
        ///<param name="resultCallback">Delegate to be invoked when results are available.  If there was a problem,
        ///the result will be null.</param>
        public static void GetUserSubscriptions(string username, string password, bool visibleOnAwareOnly, Action<SubscriptionInfo.UserSubscriptions> resultCallback)
        {
            // Runs at low priority on the dispatcher. resultCallback is called on that worker, not
            // on the thread that called this method.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
            {
                try
                {
                    SubscriptionInfo.UserSubscriptions subscription = GetUserSubscriptions(username, password);

                    // Filtering happens only when the fetch succeeded. An object that carries an
                    // Error is passed on unfiltered.
                    if (visibleOnAwareOnly && String.IsNullOrEmpty(subscription.Error))
                    {
                        for (int i = 0; i < subscription.Subscriptions.Items.Count; i++)
                        {
                            if (!subscription.Subscriptions.Items[i].VisibleOnAware)
                            {
                                // RemoveAt(i--) steps the index back, so the element that slides
                                // into the freed slot is checked next. Example with items A
                                // (visible), B and C (both hidden): at i=1, B is removed and i
                                // drops to 0. The loop raises i to 1, where C now sits, so C is
                                // removed too and only A is left.
                                subscription.Subscriptions.Items.RemoveAt(i--);
                            }
                        }
                    }

                    resultCallback(subscription);
                }
                catch (Exception e)
                {
                    // Any exception in the try block is logged here. It is then reported by
                    // calling resultCallback with a new object whose Error holds the exception
                    // message.
                    Logging.Instance.LogError(@"ThunderCloudClient.GetUserSubscriptions()", e.Message);
                    var subs = new SubscriptionInfo.UserSubscriptions();
                    subs.Error = e.Message;
                    resultCallback(subs);
                }
            });
        }

        /// <summary>
        /// Create a key from a set of key-value pairs.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static NameValueCollection GenerateKey(params KeyValuePair<string, string>[] items)
        {
            // Builds a query-style string of name=value pairs joined by '&', in the order given.
            // Only the values are URL-encoded; the keys are written as they are. Example:
            // (username, "a b") and (compress, "true") become "username=a+b&compress=true".
            // HttpUtility.UrlEncode returns null for a null value, and appending null adds
            // nothing, so the pair comes out as "name=".
            var postParams = new NameValueCollection();
            var sb = new StringBuilder();
            for (int i = 0; i < items.Length; i++)
            {
                // The '&' goes before every pair except the first, so the string has no leading or
                // trailing separator. With no pairs at all, an empty string is encrypted.
                if (i > 0)
                {
                    sb.Append('&');
                }
                var kvp = items[i];
                sb.Append(kvp.Key);
                sb.Append('=');
                sb.Append(HttpUtility.UrlEncode(kvp.Value));
            }

            // The whole string is passed through Crypto.Encrypt and stored under the single name
            // "key". The individual names and values are not added to the collection, so the
            // handler can only read them from that one encrypted field.
            string encryptedKey = Crypto.Encrypt(sb.ToString());
            postParams.Add("key", encryptedKey);
            return postParams;
        }

        /// <summary>
        /// Create a key from a set of key-value pairs.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string GenerateKeyString(params KeyValuePair<string, string>[] items)
        {
            // Same encoding as GenerateKey, but it returns the encrypted string itself instead of
            // a post collection. This suits callers that put the key into a URL, such as GetUrl.
            var sb = new StringBuilder();
            for (int i = 0; i < items.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append('&');
                }
                var kvp = items[i];
                sb.Append(kvp.Key);
                sb.Append('=');
                sb.Append(HttpUtility.UrlEncode(kvp.Value));
            }

            return Crypto.Encrypt(sb.ToString());
        }

        /// <summary>
        /// Convenience overload that uses the shared base URL as the base.
        /// </summary>
        internal static string GetUrl(string subUrl, params KeyValuePair<string, string>[] items)
        {
            return GetUrl(s_serviceUrl, subUrl, items);
        }

        internal static string GetUrl(string baseUrl, string subUrl, params KeyValuePair<string, string>[] items)
        {
            // The encrypted key is URL-encoded a second time because it goes into a query string;
            // the values inside it were already encoded before encryption. Example: a base ending
            // in "/svc/" plus "x.ashx" gives ".../svc/x.ashx?key=" followed by the encoded
            // ciphertext.
            return string.Format("{0}?key={1}",
                                 baseUrl + subUrl,
                                 HttpUtility.UrlEncode(GenerateKeyString(items)));
        }



        /// <summary>
        /// No request is made here; the method only joins the base URL and the handler name, as
        /// does the purchase-URL getter below.
        /// </summary>
        internal static string GetAppStoreSubscriptionsUrl()
        {
            return s_serviceUrl + "getappstoresubscriptions.ashx";
        }

        internal static string GetAppStoreRegisterPurchaseUrl()
        {
            return s_serviceUrl + "registerpurchase.ashx";
        }
        /// <summary>
        /// Create a new user account on ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="email"></param>
        /// <param name="title"></param>
        /// <param name="firstName"></param>
        /// <param name="familyName"></param>
        /// <param name="sex"></param>
        /// <param name="phone"></param>
        /// <param name="licence"></param>
        /// <param name="countryCode">2-letter country code</param>
        /// <param name="emailOptOut"></param>
        /// <returns></returns>
        public static CreateUserResponse CreateUserAccount(string username, string password, string email, string title,
                                                    string firstName, string familyName, Sex sex, string phone,
                                                    string licence, string countryCode, bool emailOptOut = true)
        {
            // Every field, the password included, goes into the encrypted key. Only WebException
            // is caught below, so any exception from CreateUserResponse.FromXml reaches the
            // caller.
            string serviceUrl = s_serviceUrl + "CreateAccount.ashx";
            // Sex is sent as "M" for Male and "F" for any other value. emailOptOut is sent through
            // bool.ToString, so as "True" or "False", and instid carries
            // SettingsManager.Identifier.
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("email", email),
                new KeyValuePair<string, string>("title", title),
                new KeyValuePair<string, string>("firstNames", firstName),
                new KeyValuePair<string, string>("familyName", familyName),
                new KeyValuePair<string, string>("sex", (sex == Sex.Male) ? "M" : "F"),
                new KeyValuePair<string, string>("licence", licence),
                new KeyValuePair<string, string>("phone", phone),
                new KeyValuePair<string, string>("emailOptOut", emailOptOut.ToString()),
                new KeyValuePair<string, string>("country", countryCode),
                new KeyValuePair<string, string>("instid", SettingsManager.Identifier.ToString())
                );
            try
            {
                byte[] result = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);
                // No compress field is sent, and the reply is decoded as plain UTF-8 before
                // parsing.
                return CreateUserResponse.FromXml(Encoding.UTF8.GetString(result));
            }
            catch (WebException webException)
            {
                // A network failure is logged and returned as a response whose Error starts with
                // "Network error: ". Callers can therefore handle it without a try block.
                Logging.Instance.LogError(@"ThunderCloudClient.CreateUserAccount() - network error", webException);
                return new CreateUserResponse { Error = "Network error: " + webException.Message };
            }
        }

        public static void CreateUserAccountAsync(Action<CreateUserResponse> completedAction, string username, string password, string email, string title,
                                                    string firstName, string familyName, Sex sex, string phone,
                                                    string licence, string countryCode, bool emailOptOut = true)
        {
            // Runs CreateUserAccount on the dispatcher and hands its result to completedAction on
            // that worker. Nothing here catches exceptions, so a failure other than a WebException
            // never reaches completedAction.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
            {
                completedAction(CreateUserAccount(username, password, email, title, firstName,
                                                    familyName, sex, phone, licence, countryCode, emailOptOut));
            });
        }

        /// <summary>
        /// Get the ThunderCloud forgotten password URL.
        /// </summary>
        /// <returns></returns>
        public static string GetForgottenPasswordUrl()
        {
            // Built from the fixed user-site root, not from the service base URL.
            return USER_SITE_URL + @"ForgottenPassword.aspx";
        }

        /// <summary>
        /// Log the start/end of an application's livetime on ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="appName"></param>
        /// <param name="version"></param>
        /// <param name="responseCallback"></param>
        public static void LogStartup(string username, string password, string appName, string version,
                                      Action<ThunderCloudResponse> responseCallback)
        {
            // Dispatched at High priority, while most fetches in this class use Low or Default.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.High, () =>
            {
                string serviceUrl = s_serviceUrl + @"logon.ashx";
                NameValueCollection postParams = GenerateKey(
                    new KeyValuePair<string, string>("username", username),
                    new KeyValuePair<string, string>("password", password),
                    new KeyValuePair<string, string>("appname", appName),
                    new KeyValuePair<string, string>("appversion", version),
                    new KeyValuePair<string, string>("instid", SettingsManager.Identifier.ToString())
                    );
                // compressed is false and no compress field is sent, so the logon reply is read as
                // plain UTF-8 XML. The response, error or not, goes to responseCallback on the
                // worker.
                var response = GetResponseForUrl(serviceUrl, postParams, false);
                responseCallback(response);
            });
        }

        /// <summary>
        /// Get response for a given URL on ThunderCloud.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="postParams"></param>
        /// <param name="compressed"></param>
        /// <param name="dumpResponse"></param>
        /// <returns></returns>
        private static ThunderCloudResponse GetResponseForUrl(string url, NameValueCollection postParams, bool compressed, bool dumpResponse = false)
        {
            // Central request path for most handlers. Each branch below assigns a response object
            // instead of letting the failure escape. ErrorCode 1 marks failures detected on the
            // client side, while HTTP failures carry the real status code.
            ThunderCloudResponse response;

            try
            {
                // Connectivity is checked before any request. When offline, the method returns "No
                // Internet connectivity" with ErrorCode 1 and never touches the network.
                if (InternetConnectionStatus.HasInternetConnection)
                {
                    string xmlResponse;
                    // The flag only chooses how the reply is decoded: through UnzipContent, or
                    // straight from UTF-8. It adds no compress field to the request; callers put
                    // that in through GenerateKey where the handler needs it.
                    if (compressed)
                    {
                        Byte[] compressedData = ObbetixWebClient.ObbetixDownloadData(url, postParams);
                        Console.WriteLine(@"Downloaded {0} compressed bytes", compressedData.Length);

                        xmlResponse = UnzipContent(compressedData);

                        Console.WriteLine(@"Unzipped {0} compressed bytes", compressedData.Length);
                    }
                    else
                    {
                        byte[] bytes = ObbetixWebClient.ObbetixDownloadData(url, postParams);
                        xmlResponse = Encoding.UTF8.GetString(bytes);
                        // This count is of characters in the decoded string, not bytes, so
                        // multi-byte UTF-8 text reports fewer than were downloaded.
                        Console.WriteLine(@"Downloaded {0} bytes", xmlResponse.Length);
                    }

                    // When true, the whole decoded reply is written to the information log before
                    // it is parsed. The parameter defaults to false.
                    if (dumpResponse)
                    {
                        Logging.Instance.LogInformation("GetResponseForUrl: Response follows...");
                        Logging.Instance.LogInformation(xmlResponse);
                    }

                    // An empty body becomes "No results returned" with ErrorCode 1 and is never
                    // handed to the deserialiser.
                    if (!String.IsNullOrEmpty(xmlResponse))
                    {
                        response = XmlSerialisationSupport.DeserialiseFromString<ThunderCloudResponse>(xmlResponse);
                    }
                    else
                    {
                        Logging.Instance.LogError("ThunderCloudClient.GetResponseForUrl() - returned no XML");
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
            catch (WebException webException)
            {
                response = new ThunderCloudResponse();
                // Falls back to a fixed text when the exception message is empty, so Error is
                // never left blank on this path.
                response.Error = !string.IsNullOrEmpty(webException.Message)
                                         ? webException.Message
                                         : "WebException in response handling";
                if (webException.Response != null)
                {
                    // The HTTP status becomes ErrorCode, such as 404 or 500, and the response body
                    // read by GetResponse becomes Status. Callers can therefore see the text of
                    // the server's error reply.
                    response.ErrorCode = (int) ((HttpWebResponse) webException.Response).StatusCode;
                    response.Status = GetResponse(webException.Response);
                }
                else
                {
                    // A WebException with no Response means no HTTP reply arrived at all, as with
                    // a failed connection or name lookup. That case is reported as ErrorCode 1.
                    response.ErrorCode = 1;
                    response.Status = "No Response returned";
                }
            }
            catch (Exception ex)
            {
                // Any other exception, such as an unzip or deserialisation failure, leaves
                // ErrorCode at the response object's default. The inner exception's message, when
                // there is one, goes into Status.
                response = new ThunderCloudResponse();
                response.Error = !string.IsNullOrEmpty(ex.Message)
                                         ? ex.Message
                                         : "General exception in response handling";
                if (ex.InnerException != null)
                {
                    response.Status = ex.InnerException.Message;
                }
            }

            return response;
        }

        ///<summary>Upload to ThunderCloud.</summary>
        ///<param name="url">URL of service.</param>
        ///<param name="postParams"></param>
        ///<param name="data">data to be uploaded.</param>
        private static ThunderCloudResponse UploadWithResponse(string url, NameValueCollection postParams, byte[] data)
        {
            // Same error mapping as GetResponseForUrl, with two differences: the given bytes are
            // sent as the request body, and the reply always goes through UnzipContent. These
            // upload handlers are therefore expected to answer with a zip archive.
            ThunderCloudResponse response;

            try
            {
                // Offline calls are answered locally with ErrorCode 1, exactly as in
                // GetResponseForUrl.
                if (InternetConnectionStatus.HasInternetConnection)
                {
                    // Upload the Data
                    Byte[] compressedData = ObbetixWebClient.ObbetixUploadData(
                        url,
                        postParams,
                        data);

                    Console.WriteLine(@"Upload Downloaded {0} response bytes", compressedData.Length);

                    // A reply that is not an archive, or is read short, throws inside UnzipContent
                    // and ends in the general catch below, without an HTTP code.
                    var xmlResponse = UnzipContent(compressedData);

                    // Decompress the returned data
                    if (!String.IsNullOrEmpty(xmlResponse))
                    {
                        response = XmlSerialisationSupport.DeserialiseFromString<ThunderCloudResponse>(xmlResponse);
                    }
                    else
                    {
                        Logging.Instance.LogError("ThunderCloudClient.GetResponseForUrl() - returned no XML");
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
            catch (WebException webException)
            {
                // WebException handling mirrors GetResponseForUrl: the HTTP status goes into
                // ErrorCode and the body into Status, or ErrorCode 1 with "No Response returned"
                // when no reply arrived.
                response = new ThunderCloudResponse();
                response.Error = !string.IsNullOrEmpty(webException.Message)
                                         ? webException.Message
                                         : "WebException exception in upload response handling";
                if (webException.Response != null)
                {
                    response.ErrorCode = (int) ((HttpWebResponse) webException.Response).StatusCode;
                    response.Status = GetResponse(webException.Response);
                }
                else
                {
                    response.ErrorCode = 1;
                    response.Status = "No Response returned";
                }
            }
            catch (Exception ex)
            {
                // Other failures keep the default ErrorCode and copy any inner exception message
                // into Status.
                response = new ThunderCloudResponse();
                response.Error = !string.IsNullOrEmpty(ex.Message)
                                         ? ex.Message
                                         : "General exception in upload response handling";
                if (ex.InnerException != null)
                {
                    response.Status = ex.InnerException.Message;
                }
            }

            return response;
        }


        #region User Locator

        public static void GetUserDetailsAsync(string username, string password, IEnumerable<int> userIds,
                                               Action<PeerUserInfoList> completedAction)
        {
            // The id list is joined inside the dispatched lambda, so userIds is enumerated on the
            // worker after this method has returned. If the caller changes the collection in the
            // meantime, the later state is what gets read.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.High, () =>
                {
                    StringBuilder sb = new StringBuilder();
                    bool first = true;
                    // Builds a comma-separated list with no trailing comma: ids 3, 7 and 12 give
                    // "3,7,12". An empty sequence gives an empty string, which is still sent.
                    foreach (var id in userIds)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            sb.Append(',');
                        }

                        sb.Append(id);
                    }
                    string serviceUrl = s_serviceUrl + @"UserDetails.ashx";
                    NameValueCollection postParams = GenerateKey(
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("userlist", sb.ToString()),
                        new KeyValuePair<string, string>("instid", SettingsManager.Identifier.ToString())
                        );
                    PeerUserInfoList results = null;
                    // With network traffic disabled, no request is made and completedAction
                    // receives null. A failed request, by contrast, produces the empty list below.
                    if (!SettingsManager.DisableNetworkTraffic)
                    {
                        try
                        {
                            // The reply is read as plain UTF-8 XML; no compress field is sent and
                            // nothing is unzipped.
                            Byte[] result = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);

                            results = XmlSerialisationSupport.DeserialiseFromString<PeerUserInfoList>(
                                Encoding.UTF8.GetString(result));
                        }
                        catch (Exception e)
                        {
                            Logging.Instance.LogError("ThunderCloudClient.GetUserDetailsAync()", e.Message);
                            // A failed request or parse yields a list with an empty Users
                            // collection rather than null.
                            results = new PeerUserInfoList { Users = new List<PeerUserInfo>() };
                        }
                    }

                    completedAction(results);
                });
        }
        #endregion


        #region Tracker details

        public static void GetTrackerDetailsAsync(string username, string password, IEnumerable<string> trackerIds,
                                                  Action<TrackerInfoList> completedAction)
        {
            // Tracker ids are joined with commas on the worker, exactly as user ids are in
            // GetUserDetailsAsync. Unlike that method there is no DisableNetworkTraffic check and
            // no catch here, so a failed download or parse ends the dispatched work without
            // calling completedAction.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.High, () =>
                {
                    StringBuilder sb = new StringBuilder();
                    bool first = true;
                    foreach (var id in trackerIds)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            sb.Append(',');
                        }

                        sb.Append(id);
                    }
                    string serviceUrl = s_serviceUrl + @"TrackerDetails.ashx";
                    NameValueCollection postParams = GenerateKey(
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("trackerlist", sb.ToString()),
                        new KeyValuePair<string, string>("instid", SettingsManager.Identifier.ToString())
                        );

                    // The reply is decoded as plain UTF-8 and deserialised directly into
                    // TrackerInfoList.
                    Byte[] result = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);

                    TrackerInfoList results = XmlSerialisationSupport.DeserialiseFromString<TrackerInfoList>(
                        Encoding.UTF8.GetString(result));
                    completedAction(results);
                });
        }

        #endregion


        /// <summary>
        /// Get user filesets from ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="resultCallback"></param>
        /// <param name="category"></param>
        public static void GetUserFilesets(string username, string password, Action<UserFilesets> resultCallback,
                                           string category = "")
        {
            // Despite the callback, this overload runs synchronously on the caller's thread.
            // resultCallback is called before the method returns, and only when the fetch does not
            // throw.
            try
            {
                UserFilesets userfiles = GetUserFilesets(username, password, category);
                resultCallback(userfiles);
            }
            catch (Exception e)
            {
                // Exceptions from the fetch, including malformed XML, and exceptions thrown by the
                // callback itself are logged here and go no further.
                Logging.Instance.LogError(@"ThunderCloudClient.GetUserFilesets()", e);
            }
        }

        /// <summary>
        /// Get user filesets from ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public static UserFilesets GetUserFilesets(string username, string password, string category)
        {
            string serviceUrl = s_serviceUrl + @"UserFilesHandler.ashx";
            // isrhd is the bool text "True" or "False", depending on whether
            // SettingsManager.Product equals Product.RHD. category defaults to an empty string in
            // the callback overload.
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("category", category),
                new KeyValuePair<string, string>("instid", SettingsManager.Identifier.ToString()),
                new KeyValuePair<string, string>("isrhd", (SettingsManager.Product == Product.RHD).ToString())
                );

            // Starts empty, so any failure below falls through to an empty UserFilesets instead of
            // null.
            string xmlResult = "";

            try
            {
                Byte[] result = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);
                xmlResult = Encoding.UTF8.GetString(result);
            }
            catch (WebException webException)
            {
                // For an HTTP failure the status description is logged. Otherwise the log gets the
                // response body, which GetResponse returns empty when there is no response,
                // followed by the exception message.
                if (webException.Response is HttpWebResponse)
                {
                    Logging.Instance.LogError("GetUserFilesets() failed with HttpWebResponse: ",
                                              ((HttpWebResponse) webException.Response).StatusDescription);
                }
                else
                {
                    Logging.Instance.LogError("GetUserFilesets() failed: " + GetResponse(webException.Response) + " : " + webException.Message);
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("GetUserFilesets() failed with: ", e.Message);
            }


            // Deserialisation sits outside the try blocks, so malformed XML throws to the caller.
            // The callback overload catches that and logs it.
            UserFilesets results = string.IsNullOrEmpty(xmlResult)
                                       ? new UserFilesets()
                                       : XmlSerialisationSupport.DeserialiseFromString<UserFilesets>(xmlResult);

            return results;
        }

        /// <summary>
        /// Get the URL for getting a user file from ThunderCloud.
        /// </summary>
        /// <returns></returns>
        public static string GetUserFileHandlerUrl()
        {
            // This getter and the two after it only join the base URL with a handler name. They
            // make no request and carry no parameters.
            return s_serviceUrl + "GetUserFile.ashx";
        }

        /// <summary>
        /// Get the URL for uploading a file to ThunderCloud.
        /// </summary>
        /// <returns></returns>
        public static string GetUploadFileHandlerUrl()
        {
            return s_serviceUrl + "Upload.ashx";
        }

        /// <summary>
        /// Get the URL for uploading a route to ThunderCloud.
        /// </summary>
        /// <returns></returns>
        public static string GetUploadRouteHandlerUrl()
        {
            return s_serviceUrl + "UploadRoute.ashx";
        }


        /// <summary>
        /// Share a user file on ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="category"></param>
        /// <param name="categoryLocation"></param>
        /// <param name="filename"></param>
        /// <param name="permanentFail"></param>
        /// <returns></returns>
        public static bool ShareUserFile(string username, string password, string category,
                                         string categoryLocation, string filename, out bool permanentFail)
        {
            // permanentFail is cleared first so every return path leaves it set. It becomes true
            // only when the reply contains the "already shared" text.
            permanentFail = false;
            bool succeeded = false;
            try
            {
                string serviceUrl = s_serviceUrl + @"ShareFile.ashx";
                NameValueCollection postParams = GenerateKey(
                    new KeyValuePair<string, string>("username", username),
                    new KeyValuePair<string, string>("password", password),
                    new KeyValuePair<string, string>("category", category),
                    new KeyValuePair<string, string>("path", categoryLocation),
                    new KeyValuePair<string, string>("filename", filename),
                    new KeyValuePair<string, string>("instid", SettingsManager.Identifier.ToString())
                    );

                // The request carries the category, the path within it, the file name and instid
                // inside the encrypted key.
                Byte[] result = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);

                // Decoded with Encoding.Default, the system code page, rather than the UTF-8 used
                // elsewhere. The text is only searched for a fixed phrase and logged to the
                // console.
                string response = Encoding.Default.GetString(result);
                Console.WriteLine(@"Response from web call: {0}", response);
                // Any body that does not contain "File already shared", an empty one included,
                // counts as success.
                if (response.Contains(@"File already shared"))
                {
                    permanentFail = true;
                    succeeded = false;
                }
                else
                {
                    succeeded = true;
                }
            }
            catch (WebException webException)
            {
                // Exceptions leave succeeded false and permanentFail false, which keeps them apart
                // from the already-shared case.
                Logging.Instance.LogError(@"ThunderCloudClient.ShareUserFile()", GetResponse(webException.Response));
            }
            catch (Exception e)
            {
                Logging.Instance.LogError(@"ThunderCloudClient.ShareUserFile()", e);
            }

            return succeeded;
        }

        /// <summary>
        /// Delete a file from ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="category"></param>
        /// <param name="path"></param>
        /// <param name="filename"></param>
        public static void DeleteFileAsync(string username, string password, string category,
                                     string path,
                                     string filename, Action<ThunderCloudResponse> completeCallback)
        {
            // Runs at Default priority. completeCallback may be null, in which case the delete
            // still runs and its response is dropped.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    ThunderCloudResponse response = DeleteFile(username, password, category, path, filename);

                    if (completeCallback != null)
                    {
                        completeCallback(response);
                    }
                });
        }

        public static ThunderCloudResponse DeleteFile(string username, string password, string category,
                             string path,
                             string filename)
        {
            // Unlike ShareUserFile, this request carries no instid field. Its reply goes through
            // GetResponseForUrl as compressed, so failures come back inside the response rather
            // than as exceptions.
            string serviceUrl = s_serviceUrl + @"DeleteFile2.ashx";
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("path", path),
                new KeyValuePair<string, string>("category", category),
                new KeyValuePair<string, string>("filename", filename)
                );

            Console.WriteLine(@"DeleteFile: - category: {0}, path: {1}, file: {2}", category, path, filename);
            return GetResponseForUrl(serviceUrl, postParams, true);
        }
        
        /// <summary>
        /// Get a response from a web response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static string GetResponse(WebResponse response)
        {
            // A null response, as for a WebException with no HTTP reply, gives an empty string.
            if (response != null)
            {
                Stream responseStream = response.GetResponseStream();
                // The whole body is read until the end of the stream, without relying on its
                // Length.
                using (var reader = new StreamReader(responseStream, Encoding.Default, false))
                {
                    // Disposing the reader also closes the response stream it wraps.
                    return reader.ReadToEnd();
                }
            }
            return "";
        }

        //#################################
        // Shared Points of Interest
        //#################################
        /// <summary>
        /// Get shared PoIs from ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="resultCallback"></param>
        /// <param name="groupId"></param>
        public static void GetSharedPointsOfInterestXmlAsync3(string username, string password, int groupId, Action<String> resultCallback)
        {
            // The XML string is passed to resultCallback on the dispatch worker; it is empty after
            // any failure.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    resultCallback(GetSharedPointsOfInterestXml3(username, password, groupId));
                });
        }

        /// <summary>
        /// Get shared PoIs from ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public static String GetSharedPointsOfInterestXml3(string username, string password, int groupId)
        {
            string serviceUrl = s_serviceUrl + @"GetSharedPois3.ashx";
            // groupid is sent as the integer's default text, so 42 becomes "42". No compress field
            // is sent, yet the reply is unzipped below.
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("groupid", groupId.ToString())
                );
            // Stays null when the download fails. That skips the unzip step, and the method
            // returns an empty string.
            Byte[] compressedData = null;

            try
            {
                compressedData = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);
                Console.WriteLine(@"Download Compressed poi 3 data = {0}", compressedData.Length);
            }
            catch (WebException webException)
            {
                // For an HTTP failure, the status description replaces the body read just before,
                // so the log shows text like "HttpWebResponse: Not Found". With no HTTP reply the
                // body is empty, and the exception message is logged instead.
                var response = webException.Response as HttpWebResponse;
                string webResponse = GetResponse(webException.Response);
                if (response != null)
                {
                    webResponse = string.Format("HttpWebResponse: {0}", response.StatusDescription);
                }

                if (String.IsNullOrEmpty(webResponse))
                {
                    webResponse = webException.Message;
                }

                Logging.Instance.LogError(@"GetSharedPointsOfInterestXml3 Failed:", webResponse);
            }
            catch (Exception e)
            {
                Logging.Instance.LogError(@"GetSharedPointsOfInterestXml3 Failed", e);
            }

            string result = "";

            if (compressedData != null)
            {
                // Unzip failures are caught separately, so the log tells them apart from download
                // failures. Both end with an empty string.
                try
                {
                    result = UnzipContent(compressedData);
                }
                catch (Exception e)
                {
                    Logging.Instance.LogError(@"GetSharedPointsOfInterestXml3 Failed to unzip data", e.Message);
                }
            }

            // Callers cannot tell an empty PoI set from a failure by the return value alone; only
            // the log records the difference.
            return result;
        }

        /// <summary>
        /// Get shared moving PoIs from ThunderCloud.
        /// </summary>
        public static void GetSharedMovingPointsOfInterestXmlAsync3(string username, string password,
                                                                    Action<String> resultCallback)
        {
            // Same pattern as the fixed-PoI async form: the string goes to resultCallback on the
            // worker and is empty on failure.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    resultCallback(GetSharedMovingPointsOfInterestXml3(username, password));
                });
        }

        //###################################
        // Shared Moving Points of Interest
        //###################################
        /// <summary>
        /// Get shared moving PoIs from ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static String GetSharedMovingPointsOfInterestXml3(string username, string password)
        {
            string serviceUrl = s_serviceUrl + @"GetSharedMovingPois3.ashx";
            // Only the credentials go into the key; this request has no group filter.
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password)
                );
            Byte[] compressedData = null;

            try
            {
                compressedData = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);
                Console.WriteLine(@"Download Compressed moving poi data = {0}", compressedData.Length);
            }
            catch (WebException ex)
            {
                // Picks the message as GetSharedPointsOfInterestXml3 does, with one difference:
                // when there is no HTTP reply, the empty body is logged as it is, without falling
                // back to the exception message.
                var response = ex.Response as HttpWebResponse;
                string webResponse = GetResponse(ex.Response);
                if (response != null)
                {
                    webResponse = string.Format("HttpWebResponse: {0}", response.StatusDescription);
                }
                
                Logging.Instance.LogError(@"GetSharedMovingPointsOfInterestXml3 Failed:", webResponse);
            }
            catch (Exception e)
            {
                Logging.Instance.LogError(@"GetSharedMovingPointsOfInterestXml3 Failed", e);
            }

            string result = "";
            if (compressedData != null)
            {
                try
                {
                    // As with fixed PoIs, an unzip failure is logged on its own line and leaves
                    // the result empty.
                    result = UnzipContent(compressedData);
                }
                catch (Exception e)
                {
                    Logging.Instance.LogError(@"GetSharedMovingPointsOfInterestXml3 Failed to unzip data", e.Message);
                }
            }

            return result;
        }



        //#########################
        // User Points of Interest
        //#########################
        /// <summary>
        /// Get user shared PoIs from ThunderCloud in the background.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="resultCallback"></param>
        public static void GetUserPointsOfInterestXmlAsync2(string username, string password,
                                                            Action<ThunderCloudResponse> resultCallback)
        {
            // Dispatches GetUserPointsOfInterestXml2 and passes its response, errors included, to
            // resultCallback.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    resultCallback(GetUserPointsOfInterestXml2(username, password));
                });
        }

        /// <summary>
        /// Get user shared PoIs from ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static ThunderCloudResponse GetUserPointsOfInterestXml2(string username, string password)
        {
            string serviceUrl = s_serviceUrl + @"GetPois2.ashx";
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password)
                );

            // compressed is true, so the reply is unzipped before deserialising even though no
            // compress field is sent.
            return GetResponseForUrl(serviceUrl, postParams, true);
        }

        /// <summary>
        /// Share user PoIs on ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="poiXml"></param>
        /// <param name="completeCallback"></param>
        [Obsolete]
        public static void SharePointsOfInterestXmlAsync2(string username, string password, string poiXml,
                                                          Action<ThunderCloudResponse> completeCallback)
        {
            // completeCallback may be null, in which case the share still runs and its response is
            // dropped.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    ThunderCloudResponse response = SharePointsOfInterestXml2(username, password, poiXml);
                    if (completeCallback != null)
                    {
                        completeCallback(response);
                    }
                });
        }

        /// <summary>
        /// Share user PoIs on ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="poiXml"></param>
        /// <returns></returns>
        [Obsolete]
        public static ThunderCloudResponse SharePointsOfInterestXml2(string username, string password, string poiXml)
        {
            // Credentials are checked before anything else. The error text names
            // SettingsManager.ThunderCloudUserId, not the username argument.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return new ThunderCloudResponse { Error = "Username or password not specified for user " + SettingsManager.ThunderCloudUserId };
            }

            string serviceUrl = s_serviceUrl + @"SharePois2.ashx";
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password)
                );

            // An empty payload returns an error response without contacting the server.
            if (string.IsNullOrEmpty(poiXml))
                return new ThunderCloudResponse
                {
                    Error = "POI XML is empty"
                };
            // TextZipper.ZipContent packs the XML with "xml" as its second argument, where
            // UploadGARAsync passes a full file name. UploadWithResponse then sends those bytes as
            // the request body.
            Byte[] data = TextZipper.ZipContent(poiXml, "xml");

            // The reply is unzipped and parsed by UploadWithResponse, so network and parse
            // failures come back inside the response object.
            return UploadWithResponse(serviceUrl, postParams, data);
        }

        /// <summary>
        /// Share user PoIs on ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="groupId"></param>
        /// <param name="poiXml"></param>
        /// <param name="completeCallback"></param>
        public static void SharePointsOfInterestXmlAsync3(string username, string password, int groupId, string poiXml,
                                                          Action<ThunderCloudResponse> completeCallback)
        {
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    // Same dispatch wrapper as the version-2 share; a null completeCallback just
                    // drops the response.
                    ThunderCloudResponse response = SharePointsOfInterestXml3(username, password, groupId, poiXml);
                    if (completeCallback != null)
                    {
                        completeCallback(response);
                    }
                });
        }

        /// <summary>
        /// Share user PoIs on ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="groupId"></param>
        /// <param name="poiXml"></param>
        /// <returns></returns>
        public static ThunderCloudResponse SharePointsOfInterestXml3(string username, string password, int groupId,
                                                                     string poiXml)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return new ThunderCloudResponse { Error = "Username or password not specified for user " + SettingsManager.ThunderCloudUserId };
            }

            string serviceUrl = s_serviceUrl + @"SharePois3.ashx";
            // Version 3 adds groupid to the key. Otherwise the flow matches
            // SharePointsOfInterestXml2: credential check, empty-XML check, zip, then upload.
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("groupid", groupId.ToString())
                );

            if (string.IsNullOrEmpty(poiXml))
                return new ThunderCloudResponse
                {
                    Error = "POI XML is empty"
                };
            Byte[] data = TextZipper.ZipContent(poiXml, "xml");

            return UploadWithResponse(serviceUrl, postParams, data);
        }

        public static void UploadUserPointsOfInterestXmlAsync2(string username, string password, string poiXml,
                                                               Action<ThunderCloudResponse> completeCallback)
        {
            // Callback overload: dispatches the synchronous overload of the same name and passes
            // on its result when a callback was given.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    var response = UploadUserPointsOfInterestXmlAsync2(username, password, poiXml);
                    if (completeCallback != null)
                    {
                        completeCallback(response);
                    }
                });
        }

        /// <summary>
        /// This overload is synchronous and runs on the caller's thread. Unlike the share methods,
        /// it runs no credential or empty-XML checks before zipping and uploading.
        /// </summary>
        public static ThunderCloudResponse UploadUserPointsOfInterestXmlAsync2(string username, string password,
                                                                               string poiXml)
        {
            string serviceUrl = s_serviceUrl + @"UploadPois2.ashx";
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password)
                );

            Byte[] data = TextZipper.ZipContent(poiXml, "xml");

            return UploadWithResponse(serviceUrl, postParams, data);
        }

        #region Group asynchronous methods

        public static void GetGroupInfo(string username, string password, Action<ThunderCloudResponse> resultCallback, int groupTypeId = -1)
        {
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    // groupTypeId defaults to -1. Any negative value sends an empty grouptype
                    // field, while 0 and above are sent as their number, so 3 becomes "3".
                    string gType = "";
                    if (groupTypeId >= 0)
                    {
                        gType = groupTypeId.ToString();
                    }
                    string serviceUrl = s_serviceUrl + @"GetGroup.ashx";
                    NameValueCollection postParams = GenerateKey(
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("grouptype", gType),
                        new KeyValuePair<string, string>("compress", "true")
                        );

                    // compress is sent and compressed is true, so the reply is unzipped and parsed
                    // into a ThunderCloudResponse before resultCallback receives it on the worker.
                    var response = GetResponseForUrl(serviceUrl, postParams, true);
                    resultCallback(response);
                });
        }

        #endregion

        #region Group membership

        public static void GetGroupMembership(string username, string password, string groupList,
                                              Action<GroupMembership> resultCallback)
        {
            // Runs at low priority. The reply is unzipped and deserialised here instead of through
            // GetResponseForUrl, so resultCallback receives a GroupMembership.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
            {
                try
                {
                    string serviceUrl = s_serviceUrl + @"GetGroupUsers.ashx";
                    NameValueCollection postParams = GenerateKey(
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("grouplist", groupList),
                        new KeyValuePair<string, string>("compress", "true")
                        );

                    Byte[] result;
                    result = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);

                    // An empty or null download gives an empty string from UnzipContent;
                    // deserialising that happens inside the same try block.
                    string xmlResult = UnzipContent(result);

                    var results = XmlSerialisationSupport.DeserialiseFromString<GroupMembership>(xmlResult);
                    resultCallback(results);
                }
                catch (Exception e)
                {
                    // On any exception only a log entry is written. resultCallback is not called,
                    // so a caller waiting on it gets no answer.
                    Logging.Instance.LogError(@"ThunderCloudClient.GetGroupMembership()", e);
                }
            });
        }

        #endregion


        #region User Group Collection

        public static void GetUserGroupCollection(string username, string password, Int32? parentId,
                                                  Action<UserGroupCollection> resultCallback)
        {
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
            {
                try
                {
                    string parentIdStr = "";
                    // A null parentId sends an empty parent field; a value such as 5 is sent as
                    // "5".
                    if (parentId != null)
                    {
                        parentIdStr = parentId.Value.ToString();
                    }
                    string serviceUrl = s_serviceUrl + @"GetContainers.ashx";
                    NameValueCollection postParams = GenerateKey(
                        new KeyValuePair<string, string>("username", username),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("parent", parentIdStr),
                        new KeyValuePair<string, string>("compress", "true")
                        );

                    // Handled as in GetGroupMembership: an explicit unzip and deserialise, the
                    // callback only on success, and failures only logged.
                    Byte[] result = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);
                    string xmlResult = UnzipContent(result);

                    var results = XmlSerialisationSupport.DeserialiseFromString<UserGroupCollection>(xmlResult);

                    resultCallback(results);
                }
                catch (Exception e)
                {
                    Logging.Instance.LogError(@"ThunderCloudClient.GetUserGroupInfo()", e);
                }
            });
        }

        #endregion


        /// <summary>
        /// Rename a user file on ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="category"></param>
        /// <param name="categoryLocation"></param>
        /// <param name="filename"></param>
        /// <param name="newFilename"></param>
        /// <param name="resultCallback"></param>
        public static void RenameUserFile(string username, string password, string category, string categoryLocation, string filename, string newFilename, Action<ThunderCloudResponse> resultCallback)
        {
            // Runs synchronously on the caller's thread. resultCallback gets the response from
            // GetResponseForUrl before the method returns. Any exception, including one thrown by
            // the callback, is only logged.
            try
            {
                string serviceUrl = s_serviceUrl + @"RenameFile2.ashx";
                NameValueCollection postParams = GenerateKey(
                    new KeyValuePair<string, string>("username", username),
                    new KeyValuePair<string, string>("password", password),
                    new KeyValuePair<string, string>("category", category),
                    new KeyValuePair<string, string>("path", categoryLocation),
                    new KeyValuePair<string, string>("filename", filename),
                    new KeyValuePair<string, string>("newfilename", newFilename)
                    );

                var response = GetResponseForUrl(serviceUrl, postParams, true);
                resultCallback(response);
            }
            catch (Exception e)
            {
                Logging.Instance.LogError(@"ThunderCloudClient.RenameUserFile()", e);
            }
        }

        /// <summary>
        /// Move a user file from one folder to another on ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="category"></param>
        /// <param name="categoryLocation"></param>
        /// <param name="filename"></param>
        /// <param name="newPath"></param>
        /// <returns></returns>
        public static bool MoveUserFile(string username, string password, string category,
                                        string categoryLocation, string filename, string newPath)
        {
            // The result stays false unless the download call returns normally.
            bool succeeded = false;
            try
            {
                string serviceUrl = s_serviceUrl + @"MoveFile.ashx";
                NameValueCollection postParams = GenerateKey(
                    new KeyValuePair<string, string>("username", username),
                    new KeyValuePair<string, string>("password", password),
                    new KeyValuePair<string, string>("category", category),
                    new KeyValuePair<string, string>("path", categoryLocation),
                    new KeyValuePair<string, string>("filename", filename),
                    new KeyValuePair<string, string>("destinationpath", newPath)
                    );

                // The reply body is discarded; returning without an exception is what counts as
                // success.
                ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);
                succeeded = true;
            }
            catch (WebException webException)
            {
                // A WebException is logged at information level with the response body, and the
                // method returns false.
                Logging.Instance.LogInformation(GetResponse(webException.Response));
            }
            catch (Exception e)
            {
                // Any other exception is logged as an error and also leads to false.
                Logging.Instance.LogError(@"ThunderCloudClient.MoveUserFile()", e);
            }

            return succeeded;
        }

        /// <summary>
        /// Get breadcrumbs from ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="resultCallback"></param>
        public static void GetBreadcrumbs(string username, string password, Action<ThunderCloudResponse> resultCallback)
        {
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"GetBreadcrumbs.ashx";
                        // syncdate is the current UTC time minus 24 hours, in the round-trip "o"
                        // format. For a UTC DateTime that format ends in "Z".
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", username),
                            new KeyValuePair<string, string>("password", password),
                            new KeyValuePair<string, string>("syncdate", (DateTime.UtcNow - new TimeSpan(24, 0, 0)).ToString("o"))
                            );

                        // The reply is unzipped and parsed through GetResponseForUrl. Only
                        // exceptions that escape it, or that the callback throws, reach the catch
                        // below.
                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.GetBreadcrumbs()", e);
                    }
                });
        }

        /// <summary>
        /// Get the ORBAT.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="resultCallback"></param>
        public static void GetOrbat(string username, string password, Action<ThunderCloudResponse> resultCallback)
        {
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"GetOrbat.ashx";
                        // compress is sent and compressed is true, so the reply is unzipped before
                        // deserialising.
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", username),
                            new KeyValuePair<string, string>("password", password),
                            new KeyValuePair<string, string>("compress", "true")
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);

                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.GetOrbat()", e);
                    }
                });
        }


        /// <summary>
        /// Upload a log file.
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="logfileUploadedAction"></param>
        public static void UploadLogFile(string caption, Action<LogfileUploadStatus> logfileUploadedAction)
        {
            // The caption is logged on the calling thread, before the upload work is dispatched.
            Logging.Instance.LogInformation("User caption: " + caption);
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    // Starts as Unknown. A WebException or any other unexpected exception leaves
                    // it there, while the paths below set OK, NotFound or ReadError.
                    // logfileUploadedAction is called with the final value once the try and its
                    // catches are done.
                    LogfileUploadStatus result = LogfileUploadStatus.Unknown;
                    try
                    {
                        string userName = SettingsManager.ThunderCloudUsername;
                        string passWord = SettingsManager.ThunderCloudPassword;
                        // The log is expected as log.txt directly inside the local application
                        // data folder.
                        string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"log.txt");
                        // The entry name is the user id, the local time with dots in place of
                        // colons, the app name and "Log.txt". The dots matter because colons are
                        // not allowed in Windows file names.
                        var zippedFileName = string.Format("{0} {1} {2} Log.txt", SettingsManager.ThunderCloudUserId, DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss"), SettingsManager.AppName);

                        if (File.Exists(logPath))
                        {
                            var logFileInfo = new FileInfo(logPath);
                            // Refresh makes the attributes, including Length, be read from disk
                            // now.
                            logFileInfo.Refresh();

                            byte[] rawdata;
                            // 20 * 1024 * 1024 = 20,971,520 bytes. Example: a 25 MiB file gives a
                            // seek offset of 5 MiB (5,242,880 bytes), so only the tail is read.
                            const int readLength = 20 * 1024 * 1024;
                            if (logFileInfo.Length > readLength)
                            {
                                // Only read the last readLength bytes as the cloud can't handle a Big file.
                                rawdata = new byte[readLength];
                                using (var sourceStream = File.OpenRead(logPath))
                                {
                                    sourceStream.Seek((int)sourceStream.Length - readLength, SeekOrigin.Begin);
                                    sourceStream.Read(rawdata, 0, readLength);
                                }
                            }
                            else
                            {
                                // Files at or under the limit are read whole.
                                rawdata = File.ReadAllBytes(logPath);
                            }

                            using (Stream memoryStream = new MemoryStream())
                            {
                                using (ZipOutputStream zipOutputStream = new ZipOutputStream(memoryStream))
                                {
                                    // Level 9 is SharpZipLib's strongest deflate setting; it
                                    // spends CPU time to make the upload smaller.
                                    zipOutputStream.SetLevel(9);
                                    ZipEntry entry = new ZipEntry(zippedFileName);
                                    var fi = new FileInfo(logPath);
                                    fi.Refresh();
                                    // The entry carries the log's last write time in UTC, so the
                                    // archive records when the log was last written, not when it
                                    // was zipped.
                                    entry.DateTime = fi.LastWriteTimeUtc;
                                    zipOutputStream.PutNextEntry(entry);
                                    zipOutputStream.Write(rawdata, 0, rawdata.Length);
                                    // Finish writes the archive's closing records into
                                    // memoryStream without closing it. That has to happen before
                                    // the bytes are copied out, or the copy would be an incomplete
                                    // archive.
                                    zipOutputStream.Finish();
                                    var zippedLog = new byte[memoryStream.Length];
                                    // Writing leaves the position at the end, so the stream is
                                    // rewound before the whole archive is copied into zippedLog.
                                    memoryStream.Seek(0, SeekOrigin.Begin);
                                    memoryStream.Read(zippedLog, 0, zippedLog.Length);
                                    zipOutputStream.Close();

                                    string serviceUrl = s_serviceUrl + @"UploadLog.ashx";
                                    // Only the credentials, read from SettingsManager, go into the
                                    // key; the zipped log is the request body.
                                    NameValueCollection postParams = GenerateKey(
                                        new KeyValuePair<string, string>("username", userName),
                                        new KeyValuePair<string, string>("password", passWord)
                                    );

                                    // The reply from the upload is not inspected; finishing
                                    // without an exception is what counts as success.
                                    ObbetixWebClient.ObbetixUploadData(serviceUrl, postParams, zippedLog);
                                    result = LogfileUploadStatus.OK;
                                    // The local log is deleted only after the upload returns
                                    // without an exception. Any failure leaves the file in place.
                                    Logging.Instance.DeleteLogFile();
                                }
                            }
                        }
                        else
                        {
                            // A missing log is reported as NotFound rather than as an error.
                            Logging.Instance.LogInformation("UploadLogFile: Logfile not found");
                            result = LogfileUploadStatus.NotFound;
                        }
                    }
                    catch (WebException webException)
                    {
                        // An HTTP failure logs the response body, and the status stays Unknown.
                        Logging.Instance.LogInformation(GetResponse(webException.Response));
                    }
                    catch (IOException e)
                    {
                        // Problems accessing the log file map to ReadError.
                        var msg = string.Format("UploadLogFile: Error reading log.txt");
                        Logging.Instance.LogError(msg, e);
                        result = LogfileUploadStatus.ReadError;
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError("UploadLogFile", e);
                    }

                    logfileUploadedAction(result);
                });
        }


        #region ICS 214 Situational Data
        
        /// <summary>
        /// Get situational data from ThunderCloud.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="resultCallback"></param>
        public static void GetSituationalData(string username, string password, Action<ThunderCloudResponse> resultCallback)
        {
            // Sends command "0" to the same handler that DeleteControlMeasures sends "1" to; the
            // number picks the operation there. The credentials come from the arguments.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"SituationalDataHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", username),
                            new KeyValuePair<string, string>("password", password),
                            new KeyValuePair<string, string>("command", "0"),
                            new KeyValuePair<string, string>("compress", "true")
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.GetSituationalData()", e);
                    }
                });
        }

        /// <summary>
        /// Delete control measures on ThunderCloud.
        /// </summary>
        /// <param name="resultCallback"></param>
        public static void DeleteControlMeasures(Action<ThunderCloudResponse> resultCallback)
        {
            // Uses the credentials stored in SettingsManager instead of arguments. Errors are
            // logged under the GetSituationalData tag.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"SituationalDataHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("command", "1"),
                            new KeyValuePair<string, string>("compress", "true")
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.GetSituationalData()", e);
                    }
                });
        }
        
        #endregion

        #region Supergroup/missions

        // GetSupergroupFull => SuperGroup.xml (2)
        // CreateMission => MissionID (3)
        // AddUserToMission (4)
        // AddAllUsersToMission (5)
        // RemoveUserFromMission (6)
        // RemoveAllUsersFromMission (7)
        // SetAsSuperuser (8)
        // SetMemberProperties (9)
        // CreateClass (10)
        // SetMissionName (12)


        /// <summary>
        /// Get a supergroup from ThunderCloud.
        /// </summary>
        /// <param name="supergroupId"></param>
        /// <param name="resultCallback"></param>
        public static void GetSupergroup(int supergroupId,
                                   Action<ThunderCloudResponse> resultCallback)
        {
            // Along with the supergroup id it sends getfolders "true". Every MissionHandler call
            // below takes its credentials from SettingsManager, not from arguments, and its
            // numbers belong to that handler alone: MissionFolderHandler has its own numbering.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "2";

                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        var postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("getfolders", "true"),
                            new KeyValuePair<string, string>("supergroupid", supergroupId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.GetSupergroup.()", e);
                    }
                });
        }

        /// <summary>
        /// Create a new mission tagged with a class in ThunderCloud.
        /// </summary>
        /// <param name="supergroupId"></param>
        /// <param name="missionName"></param>
        /// <param name="className"></param>
        /// <param name="resultCallback"></param>
        public static void CreateMission(int supergroupId, string missionName,
                                   string className, Action<ThunderCloudResponse> resultCallback)
        {
            // The mission name and class name are sent as given, with the supergroup id as its
            // decimal text.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "3";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";

                        var postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("supergroupid", supergroupId.ToString()),
                            new KeyValuePair<string, string>("classname", className),
                            new KeyValuePair<string, string>("missionname", missionName)
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.CreateMission()", e);
                    }
                });
        }

        /// <summary>
        /// Command "13": the same fields as CreateMission plus folderid, so the new mission goes
        /// into a given folder.
        /// </summary>
        public static void CreateMissionInFolder(int supergroupId, string missionName, int folderId,
                           string className, Action<ThunderCloudResponse> resultCallback)
        {
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "13";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";

                        var postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("supergroupid", supergroupId.ToString()),
                            new KeyValuePair<string, string>("folderid", folderId.ToString()),
                            new KeyValuePair<string, string>("classname", className),
                            new KeyValuePair<string, string>("missionname", missionName)
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.CreateMissionInFolder()", e);
                    }
                });
        }

        /// <summary>
        /// Add a user to a mission on ThunderCloud.
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="userId"></param>
        /// <param name="resultCallback"></param>
        public static void AddUserToMission(int missionId, int userId, Action<ThunderCloudResponse> resultCallback)
        {
            // Sends a single numeric user id under userid, plus the mission id.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "4";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("userid", userId.ToString()),
                            new KeyValuePair<string, string>("missionid", missionId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.AddUserToMission()", e);
                    }
                });
        }

        /// <summary>
        /// Add multiple users to a mission on ThunderCloud.
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="userIds"></param>
        /// <param name="resultCallback"></param>
        public static void AddUsersToMission(int missionId, string userIds, Action<ThunderCloudResponse> resultCallback)
        {
            // Command "14": userIds is a prebuilt string passed through unchanged under userlist.
            // AddUserToMission, by contrast, sends a single numeric id.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "14";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("userlist", userIds),
                            new KeyValuePair<string, string>("missionid", missionId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.AddUsersToMission()", e);
                    }
                });
        }

        /// <summary>
        /// Add all users to a mission on ThunderCloud.
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="resultCallback"></param>
        public static void AddAllUsersToMission(int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            // Sends only the mission id besides the command and credentials.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "5";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("missionid", missionId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.AddAllUsersToMission()", e);
                    }
                });
        }

        /// <summary>
        /// Remove a user from a mission on ThunderCloud.
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="userId"></param>
        /// <param name="resultCallback"></param>
        public static void RemoveUserFromMission(int missionId, int userId, Action<ThunderCloudResponse> resultCallback)
        {
            // The single-user counterpart of RemoveUsersFromMission, with the same userid and
            // missionid fields as AddUserToMission.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "6";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("userid", userId.ToString()),
                            new KeyValuePair<string, string>("missionid", missionId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.RemoveUserFromMission()", e);
                    }
                });
        }

        /// <summary>
        /// Remove multiple users from a mission on ThunderCloud.
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="userIds"></param>
        /// <param name="resultCallback"></param>
        public static void RemoveUsersFromMission(int missionId, string userIds, Action<ThunderCloudResponse> resultCallback)
        {
            // Command "15" takes the same prebuilt userlist string as AddUsersToMission.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "15";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("userlist", userIds),
                            new KeyValuePair<string, string>("missionid", missionId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.RemoveUsersFromMission()", e);
                    }
                });
        }

        /// <summary>
        /// Remove all users from a mission on ThunderCloud.
        /// </summary>
        /// <param name="missionId"></param>
        /// <param name="resultCallback"></param>
        public static void RemoveAllUsersFromMission(int missionId, Action<ThunderCloudResponse> resultCallback)
        {
            // Sends only the mission id besides the command and credentials, as
            // AddAllUsersToMission does.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "7";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("missionid", missionId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.RemoveAllUsersFromMission()", e);
                    }
                });
        }

        /// <summary>
        /// Set whether a user is a superuser in a mission on ThunderCloud.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="superuser"></param>
        /// <param name="resultCallback"></param>
        public static void SetAsSuperuser(int userId, bool superuser, Action<ThunderCloudResponse> resultCallback)
        {
            // issuperuser is sent through bool.ToString, so as "True" or "False". No mission id is
            // included.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "8";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("userid", userId.ToString()),
                            new KeyValuePair<string, string>("issuperuser", superuser.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.SetAsSuperuser()", e);
                    }
                });
        }

        /// <summary>
        /// Get whether a user is a superuser in a mission on ThunderCloud.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="resultCallback"></param>
        public static void GetSuperuser(int userId, Action<ThunderCloudResponse> resultCallback)
        {
            // Command "1" on MissionHandler, sending only the user id.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "1";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("userid", userId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.GetSuperuser()", e);
                    }
                });
        }

        /// <summary>
        /// Create a new group/class on ThunderCloud.
        /// </summary>
        /// <param name="supergroupId"></param>
        /// <param name="className"></param>
        /// <param name="resultCallback"></param>
        public static void CreateClass(int supergroupId, string className, Action<ThunderCloudResponse> resultCallback)
        {
            // Sends the supergroup id and class name; the reply arrives through resultCallback
            // like the other mission calls.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "10";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("supergroupid", supergroupId.ToString()),
                            new KeyValuePair<string, string>("classname", className)
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.CreateClass()", e);
                    }
                });
        }

        /// <summary>
        /// Set member properties on ThunderCloud.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="superuser"></param>
        /// <param name="classId"></param>
        /// <param name="resultCallback"></param>
        public static void SetMemberProperties(int userId, bool superuser, int classId, Action<ThunderCloudResponse> resultCallback)
        {
            // Changes a user's class id and superuser flag in a single request.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "9";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("userid", userId.ToString()),
                            new KeyValuePair<string, string>("classid", classId.ToString()),
                            new KeyValuePair<string, string>("issuperuser", superuser.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.SetMemberProperties()", e);
                    }
                });
        }

        /// <summary>
        /// Rename a mission on ThunderCloud.
        /// </summary>
        /// <param name="superuserId"></param>
        /// <param name="missionId"></param>
        /// <param name="newName"></param>
        /// <param name="resultCallback"></param>
        /// <param name="isrestore"></param>
        public static void RenameMission(int superuserId, int missionId, string newName, Action<ThunderCloudResponse> resultCallback, bool isrestore = false)
        {
            // isrestore defaults to false and is sent as "True" or "False". The superuserId
            // argument goes out under the field name userid.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "12";
                        var serviceUrl = s_serviceUrl + @"MissionHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("userid", superuserId.ToString()),
                            new KeyValuePair<string, string>("isrestore", isrestore.ToString()),
                            new KeyValuePair<string, string>("missionid", missionId.ToString()),
                            new KeyValuePair<string, string>("missionname", newName)
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.RenameMission()", ex.Message);
                    }
                });
        }

        /// <summary>
        /// Get shared classes.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="resultCallback"></param>
        public static void GetSupergroupSharedClasses(string username, string password, Action<ThunderCloudResponse> resultCallback)
        {
            // Uses its own handler rather than a MissionHandler command, and takes the credentials
            // as arguments instead of reading SettingsManager.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"GetSupergroupSharedClasses.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", username),
                            new KeyValuePair<string, string>("password", password),
                            new KeyValuePair<string, string>("compress", "true")
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.GetSupergroupSharedClasses()", e);
                    }
                });
        }

        /// <summary>
        /// Create a new root mission folder on ThunderCloud.
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="resultCallback"></param>
        public static void CreateRootMissionFolder(int classId, Action<ThunderCloudResponse> resultCallback)
        {
            // MissionFolderHandler command "8". It is separate from MissionHandler's "8"
            // (SetAsSuperuser), because each handler reads its own numbering.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "8";
                        var serviceUrl = s_serviceUrl + @"MissionFolderHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("classid", classId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.CreateRootMissionFolder()", ex.Message);
                    }
                });
        }

        /// <summary>
        /// Create a new mission folder on ThunderCloud.
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="folderName"></param>
        /// <param name="parentFolderId"></param>
        /// <param name="resultCallback"></param>
        public static void CreateMissionFolder(int classId, string folderName, int parentFolderId,
                                               Action<ThunderCloudResponse> resultCallback)
        {
            // Command "1" on the folder handler; parentFolderId goes out as parentid.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "1";
                        var serviceUrl = s_serviceUrl + @"MissionFolderHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("classid", classId.ToString()),
                            new KeyValuePair<string, string>("foldername", folderName),
                            new KeyValuePair<string, string>("parentid", parentFolderId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.CreateMissionFolder()", ex.Message);
                    }
                });
        }

        /// <summary>
        /// Delete a mission folder on ThunderCloud.
        /// </summary>
        /// <param name="folderId"></param>
        /// <param name="resultCallback"></param>
        public static void DeleteMissionFolder(int folderId, Action<ThunderCloudResponse> resultCallback)
        {
            // Command "2", with the folder id as the only argument.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "2";
                        var serviceUrl = s_serviceUrl + @"MissionFolderHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("folderid", folderId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.DeleteMissionFolder()", ex.Message);
                    }
                });
        }

        /// <summary>
        /// Move a mission folder on ThunderCloud.
        /// </summary>
        /// <param name="folderId"></param>
        /// <param name="parentFolderId"></param>
        /// <param name="resultCallback"></param>
        public static void MoveMissionFolder(int folderId, int parentFolderId, Action<ThunderCloudResponse> resultCallback)
        {
            // Command "3" moves folderId under parentFolderId.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "3";
                        var serviceUrl = s_serviceUrl + @"MissionFolderHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("parentid", parentFolderId.ToString()),
                            new KeyValuePair<string, string>("folderid", folderId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.MoveMissionFolder()", ex.Message);
                    }
                });
        }

        /// <summary>
        /// Rename a mission folder on ThunderCloud.
        /// </summary>
        /// <param name="folderId"></param>
        /// <param name="folderName"></param>
        /// <param name="resultCallback"></param>
        public static void RenameMissionFolder(int folderId, string folderName, Action<ThunderCloudResponse> resultCallback)
        {
            // Command "4" renames by folder id; the new name is sent as given.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "4";
                        var serviceUrl = s_serviceUrl + @"MissionFolderHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("foldername", folderName),
                            new KeyValuePair<string, string>("folderid", folderId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);

                        resultCallback(response);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.RenameMissionFolder()", ex.Message);
                    }
                });
        }

        /// <summary>
        /// Set a mission folder for a mission on ThunderCloud.
        /// </summary>
        /// <param name="folderId"></param>
        /// <param name="classId"></param>
        /// <param name="missionId"></param>
        /// <param name="resultCallback"></param>
        public static void SetFolderForMission(int folderId, int classId, int missionId,
                                        Action<ThunderCloudResponse> resultCallback)
        {
            // Command "5" sends mission, class and folder ids together.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "5";
                        var serviceUrl = s_serviceUrl + @"MissionFolderHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("missionid", missionId.ToString()),
                            new KeyValuePair<string, string>("classid", classId.ToString()),
                            new KeyValuePair<string, string>("folderid", folderId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.SetFolderForMission()", ex.Message);
                    }
                });
        }

        /// <summary>
        /// Archive a mission on ThunderCloud.
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="missionId"></param>
        /// <param name="resultCallback"></param>
        public static void ArchiveMission(int classId, int missionId,
                                   Action<ThunderCloudResponse> resultCallback)
        {
            // Command "6". RestoreMission sends the same class and mission fields with "7".
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "6";
                        var serviceUrl = s_serviceUrl + @"MissionFolderHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("classid", classId.ToString()),
                            new KeyValuePair<string, string>("missionid", missionId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.ArchiveMission()", ex.Message);
                    }
                });
        }

        /// <summary>
        /// Restore a mission on ThunderCloud.
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="missionId"></param>
        /// <param name="resultCallback"></param>
        public static void RestoreMission(int classId, int missionId,
                                   Action<ThunderCloudResponse> resultCallback)
        {
            // Command "7", with the same fields as ArchiveMission.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        const string commandId = "7";
                        var serviceUrl = s_serviceUrl + @"MissionFolderHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("command", commandId),
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("classid", classId.ToString()),
                            new KeyValuePair<string, string>("missionid", missionId.ToString())
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.RestoreMission()", ex.Message);
                    }
                });
        }

        #endregion

        #region Group functionality

        /// <summary>
        /// Get group invites from ThunderCloud.
        /// </summary>
        /// <param name="resultCallback"></param>
        public static void GetGroupInvites(Action<ThunderCloudResponse> resultCallback)
        {
            // Invite commands on GroupInviteHandler: "0" here, "1" in ProcessGroupInvite, "2" in
            // SendGroupInvite, "3" in GetInviteInfo and "4" in SendGroupInvites. This call sends
            // credentials only.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"GroupInviteHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("command", "0")
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.GetGroupInvites()", e);
                    }
                });
        }

        /// <summary>
        /// Process a group invite on ThunderCloud.
        /// </summary>
        /// <param name="inviteId"></param>
        /// <param name="accept"></param>
        /// <param name="resultCallback"></param>
        public static void ProcessGroupInvite(int inviteId, bool accept, Action<ThunderCloudResponse> resultCallback)
        {
            // accept is sent as "True" or "False" next to the invite id.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"GroupInviteHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("inviteid", inviteId.ToString()),
                            new KeyValuePair<string, string>("accept", accept.ToString()),
                            new KeyValuePair<string, string>("command", "1")
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.ProcessGroupInvite()", e);
                    }
                });
        }

        /// <summary>
        /// Send group invite to ThunderCloud.
        /// </summary>
        /// <param name="recipientId"></param>
        /// <param name="setId"></param>
        /// <param name="resultCallback"></param>
        public static void SendGroupInvite(int recipientId, int setId, Action<ThunderCloudResponse> resultCallback)
        {
            // Single-recipient form: the recipient id goes out as a number under recipientid.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"GroupInviteHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("recipientid", recipientId.ToString()),
                            new KeyValuePair<string, string>("setid", setId.ToString()),
                            new KeyValuePair<string, string>("command", "2")
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.SendGroupInvite()", e);
                    }
                });
        }

        /// <summary>
        /// Send group invites to ThunderCloud.
        /// </summary>
        /// <param name="recipientIds"></param>
        /// <param name="setId"></param>
        /// <param name="resultCallback"></param>
        public static void SendGroupInvites(string recipientIds, int setId, Action<ThunderCloudResponse> resultCallback)
        {
            // recipientIds is a prebuilt string passed through unchanged under the plural field
            // name recipientids.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"GroupInviteHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("recipientids", recipientIds),
                            new KeyValuePair<string, string>("setid", setId.ToString()),
                            new KeyValuePair<string, string>("command", "4")
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.SendGroupInvites()", e);
                    }
                });
        }

        /// <summary>
        /// Get group invite from ThunderCloud.
        /// </summary>
        /// <param name="recipientId"></param>
        /// <param name="senderId"></param>
        /// <param name="setId"></param>
        /// <param name="resultCallback"></param>
        public static void GetInviteInfo(int recipientId, int senderId, int setId, Action<ThunderCloudResponse> resultCallback)
        {
            // Identifies the invite by recipient, sender and set ids together.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"GroupInviteHandler.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("recipientid", recipientId.ToString()),
                            new KeyValuePair<string, string>("senderid", senderId.ToString()),
                            new KeyValuePair<string, string>("setid", setId.ToString()),
                            new KeyValuePair<string, string>("command", "3")
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.GetInviteInfo()", e);
                    }
                });
        }

        #endregion

        /// <summary>
        /// Set alias on ThunderCloud.
        /// </summary>
        /// <param name="alias"></param>
        /// <param name="resultCallback"></param>
        public static void SetAlias(String alias, Action<ThunderCloudResponse> resultCallback)
        {
            // Uses the stored credentials, and the alias is sent as given. The reply is unzipped
            // and parsed through GetResponseForUrl.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"SetAlias.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("alias", alias)
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.SetAlias()", e);
                    }
                });
        }

        /// <summary>
        /// Set the user icon on ThunderCloud.
        /// </summary>
        /// <param name="imageName"></param>
        /// <param name="resultCallback"></param>
        public static void SetUserIcon(String imageName, Action<ThunderCloudResponse> resultCallback)
        {
            // Same shape as SetAlias, with imagename instead of alias.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
                {
                    try
                    {
                        string serviceUrl = s_serviceUrl + @"SetIcon.ashx";
                        NameValueCollection postParams = GenerateKey(
                            new KeyValuePair<string, string>("username", SettingsManager.ThunderCloudUsername),
                            new KeyValuePair<string, string>("password", SettingsManager.ThunderCloudPassword),
                            new KeyValuePair<string, string>("imagename", imageName)
                            );

                        var response = GetResponseForUrl(serviceUrl, postParams, true);
                        resultCallback(response);
                    }
                    catch (Exception e)
                    {
                        Logging.Instance.LogError(@"ThunderCloudClient.SetUserIcon()", e);
                    }
                });
        }

        #region Ground Activity Returns
        /// <summary>
        /// Callback form: it runs the synchronous UploadGARAsync on the dispatcher and skips the
        /// callback when it is null.
        /// </summary>
        public static void UploadGAR(string username, string password, string xml, Action<ThunderCloudResponse> completeCallback)
        {
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
            {
                var response = UploadGARAsync(username, password, xml);
                if (completeCallback != null)
                {
                    completeCallback(response);
                }
            });
        }

        /// <summary>
        /// Synchronous and run on the caller's thread. It checks neither credentials nor empty XML
        /// before zipping and uploading.
        /// </summary>
        public static ThunderCloudResponse UploadGARAsync(string username, string password, string xml)
        {
            string serviceUrl = s_serviceUrl + @"UploadGar.ashx";
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password)
                );

            // The entry name is "GAR-" plus the user id and a UTC timestamp in yyyyMMdd-HHmmss
            // format, then ".xml". This differs from the log upload, which uses local time.
            string zippedFilename = string.Format("GAR-{0} {1}.xml", SettingsManager.ThunderCloudUserId, DateTime.UtcNow.ToString(@"yyyyMMdd-HHmmss"));

            Byte[] data = TextZipper.ZipContent(xml, zippedFilename);

            return UploadWithResponse(serviceUrl, postParams, data);
        }

        /// <summary>
        /// Callback form of CancelGARAsync, dispatched at Default priority; a null callback drops
        /// the response.
        /// </summary>
        public static void CancelGAR(string username, string password, string id, string reason, Action<ThunderCloudResponse> completeCallback)
        {
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
            {
                var response = CancelGARAsync(username, password, id, reason);
                if (completeCallback != null)
                {
                    completeCallback(response);
                }
            });
        }

        /// <summary>
        /// Synchronous. garid and reason are sent as given, and the reply is unzipped and parsed
        /// through GetResponseForUrl.
        /// </summary>
        public static ThunderCloudResponse CancelGARAsync(string username, string password, string id, string reason)
        {
            string serviceUrl = s_serviceUrl + @"CancelGar.ashx";
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("garid", id),
                new KeyValuePair<string, string>("reason", reason)
                );

            return GetResponseForUrl(serviceUrl, postParams, true);
        }

        /// <summary>
        /// Sends null parameters to the ping handler and returns true only when the body, decoded
        /// as UTF-8, equals "ping" ignoring case. "PING" passes, but "ping" followed by a newline
        /// does not. Any exception is logged and gives false.
        /// </summary>
        public static bool Ping()
        {
            bool succeeded = false;

            try
            {
                Byte[] bytes = ObbetixWebClient.ObbetixDownloadData(s_serviceUrl + @"Ping.ashx", null);

                if (string.Compare(Encoding.UTF8.GetString(bytes), @"ping", true) == 0)
                {
                    succeeded = true;
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError(@"Ping failed: ", e.Message);
            }

            return succeeded;
        }

        /// <summary>
        /// Used for legacy authentication - don't use this if new authentication service will work
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static GetLegacyAuthenticationTokenResponse GetLegacyAuthTokenResponse(string username, string password)
        {
            String serviceUrl = s_serviceUrl + @"GetAuthenticationToken.ashx";
            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password)
                );

            try
            {
                byte[] result = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);
                try
                {
                    // A ZipException here means the body was not an archive. It is then logged as
                    // UTF-8 text, and an empty response object is returned.
                    return GetLegacyAuthenticationTokenResponse.FromXml(UnzipContent(result));
                }
                catch (ZipException)
                {
                    var errorContent = Encoding.UTF8.GetString(result);
                    Logging.Instance.LogError("GetLegacyAuthTokenResponse TC Error: " + errorContent);
                    return new GetLegacyAuthenticationTokenResponse();
                }
            }
            catch (Exception e)
            {
                // Network and other failures also produce an empty response object, so callers
                // have to inspect its contents rather than catch.
                Logging.Instance.LogError("GetLegacyAuthTokenResponse Error: " + e.Message);
                return new GetLegacyAuthenticationTokenResponse();
            }
        }

        /// <summary>
        /// Instance method that follows GetLegacyAuthTokenResponse step for step. It deserialises
        /// the unzipped XML into the interface's token type instead of using FromXml.
        /// </summary>
        public Renmeza.ServiceInterface.TalnotixGetTokenResponse GetToken(string username, string password)
        {
            // Created up front so every failure path returns this default object instead of null.
            var tokenResp = new Renmeza.ServiceInterface.TalnotixGetTokenResponse();
            string serviceUrl = s_serviceUrl + @"GetAuthenticationToken.ashx";

            NameValueCollection postParams = GenerateKey(
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password)
                );

            try
            {
                byte[] result = ObbetixWebClient.ObbetixDownloadData(serviceUrl, postParams);
                try
                {
                    tokenResp = XmlSerialisationSupport.DeserialiseFromString<Renmeza.ServiceInterface.TalnotixGetTokenResponse>(UnzipContent(result));
                }
                catch (ZipException)
                {
                    var errorContent = Encoding.UTF8.GetString(result);
                    Logging.Instance.LogError("GetLegacyAuthTokenResponse TC Error: " + errorContent);
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("GetLegacyAuthTokenResponse Error: " + e.Message);
            }

            return tokenResp;
        }

        #endregion
        /// <summary>
        /// CreateUserAccount sends Male as "M" and every other value as "F".
        /// </summary>
        public enum Sex
        {
            Male,
            Female
        }

        /// <summary>
        /// UploadLogFile in this class reports OK, NotFound, ReadError or Unknown through its
        /// callback.
        /// </summary>
        public enum LogfileUploadStatus
        {
            OK,
            TooLarge,
            NotFound,
            ReadError,
            Unknown
        };
    }
}
