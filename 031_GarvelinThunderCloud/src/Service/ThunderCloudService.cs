/*
 * Fetches the user's subscriptions and installs their missing feeds one download at a time.
 * ValidateUserAsync fills UserSubscriptions and reports through UserValidated.
 * DownloadAvailableFeeds then asks GetFeedsToInstall for the feeds not yet installed, builds one
 * FeedInstaller per feed, all sharing one HttpClient, and starts the first installer that is
 * waiting for its feed. Every installer's Update event lands in installer_Update, which keeps the
 * installed, failed and remaining counters, starts the next waiting installer and raises the
 * public events. Status moves between Idle, Pending and Busy through a setter that announces each
 * change.
 */
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;
using Garvelin.Core;
using Garvelin.Desktop.IO.Common;
using Garvelin.ThunderCloud.Downloader;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;

namespace Garvelin.ThunderCloud.Service
{
    public class ThunderCloudService : IDisposable
    {
        /// <summary>
        /// In the code below, Idle means nothing is left to install, Pending means installers exist
        /// but none has just started, and Busy follows a StartDownload call or an installer
        /// reporting Started.
        /// </summary>
        public enum ThunderCloudServiceStatus { Idle, Busy, Pending };
        /// <summary>
        /// Assigned by ValidateUserAndNotify and read by GetSubscription, GetFeedsToInstall and
        /// installer_Update.
        /// </summary>
        private UserSubscriptions _userSubscriptions;
        private ThunderCloudServiceStatus _status = ThunderCloudServiceStatus.Idle;
        /// <summary>
        /// Batch counters: GetFeedsToInstall resets all three, and installer_Update decrements the
        /// remaining count and increments installed or failed as each installer finishes.
        /// </summary>
        private int _feedsToInstallCount;
        private int _feedsInstalled;
        private int _feedsFailed;

        private readonly IThunderCloudService _thunderCloudService;
        private readonly IXmlSerialisationService _xmlSerialiser;
        /// <summary>
        /// One client for the whole service, handed to every FeedInstaller, so its one-hour timeout
        /// applies to each feed download.
        /// </summary>
        private readonly HttpClient _httpClient;

        public event EventHandler<ThunderCloudValidationCompletedEventArgs> UserValidated;
        public event EventHandler InstallerUpdate;
        public event EventHandler<InstallCompleteEventArgs> InstallerComplete;
        public event EventHandler InstallerFailed;
        public event EventHandler InstallerInstalled;
        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Page names are appended directly to SettingsManager.LiveServicesServerUrl with no
        /// separator, so that setting must end with a slash.
        /// </summary>
        private const string UserValidationHandlerServicePage = "UserValidationHandler.ashx";
        private const string FeedHandlerServicePage = "FeedHandler.ashx";
        private const string LogonServicePage = "Logon.ashx";

        public UserSubscriptions UserSubscriptions { get { return _userSubscriptions; } set { _userSubscriptions = value; } }

        /// <summary>
        /// Assigning Idle here raises no StatusChanged, because _status already starts as Idle and
        /// the setter only fires on a change.
        /// </summary>
        public ThunderCloudService()
        {
            UserId = -1;
            Status = ThunderCloudServiceStatus.Idle;
            _thunderCloudService = UIContext.Actx.GetService<IThunderCloudService>(false);
            _xmlSerialiser = UIContext.Actx.GetService<IXmlSerialisationService>(false);
            _httpClient = new HttpClient();
            _httpClient.Timeout = new TimeSpan(1, 0, 0);
        }

        public int UserId { get; private set; }
        public string Error { get; private set; }

        /// <summary>
        /// StatusChanged is raised on the thread that sets the value, and only when the value
        /// actually differs from the current one.
        /// </summary>
        public ThunderCloudServiceStatus Status
        {
            get { return _status; }
            private set
            {
                if (_status != value)
                {
                    _status = value;
                    if (StatusChanged != null)
                        StatusChanged(this, new StatusChangedEventArgs(_status));
                }
            }
        }

        public string GetFeedDownloadUrl(int feedId)
        {
            // Builds the plain, unencrypted download link, for example userid 5 and feedid 12 give
            // the server URL followed by FeedHandler.ashx?userid=5&feedid=12.
            return string.Format("{2}{3}?userid={0}&feedid={1}", UserId, feedId, SettingsManager.LiveServicesServerUrl, FeedHandlerServicePage);
        }

        /// <summary>
        /// Exceptions from the subscription service propagate to the caller here; only the
        /// notifying wrapper below catches them.
        /// </summary>
        public async Task<UserSubscriptions> ValidateUser()
        {
            return await _thunderCloudService.GetUserSubscriptions();
        }

        /// <summary>
        /// Returns at once without waiting; the outcome arrives later through the UserValidated
        /// event.
        /// </summary>
        public void ValidateUserAsync()
        {
            ValidateUserAndNotify();
        }

        /// <summary>
        /// Task.Run moves the service call off the caller's thread. If it throws, the assignment
        /// never happens, so UserSubscriptions keeps its earlier value and the exception is passed
        /// on as the event's Error.
        /// </summary>
        private async Task ValidateUserAndNotify()
        {
            Exception error = null;
            try
            {
                UserSubscriptions = await Task.Run(() => ValidateUser());
            }
            catch (Exception ex)
            {
                error = ex;
            }
            // The event always reports not cancelled and a null Result; handlers tell success from
            // failure only by Error.
            UserValidated?.Invoke(this, new ThunderCloudValidationCompletedEventArgs(error, false, null, null));
        }

        /// <summary>
        /// Sends the logon details as one encrypted key parameter and does not wait for the reply.
        /// Any exception thrown while building the URL or starting the request is only logged.
        /// </summary>
        public void RegisterLogon(string username, string password, string appname, string appversion)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    Version appVersion = Assembly.GetEntryAssembly().GetName().Version;
                    string query = string.Format("username={0}&password={1}&appname={2}&appversion={3}", username, password, appname, appversion);
                    string url = CreateUrlWithParams(SettingsManager.LiveServicesServerUrl, LogonServicePage, query);
                    client.DownloadStringAsync(new Uri(url));
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogInformation("Failed to register logon: " + ex.Message);
            }
        }

        /// <summary>
        /// The whole query string is encrypted by CryptoHelper and then URL-encoded, so characters
        /// in the cipher text cannot break the URL. The result has the form base plus page followed
        /// by ?key= and the encoded text.
        /// </summary>
        private static string CreateUrlWithParams(string baseUri, string page, string queryParams)
        {
            string encodedParams = CryptoHelper.Encrypt(queryParams);
            encodedParams = HttpUtility.UrlEncode(encodedParams);
            Uri validationUrl = new Uri(baseUri + page);
            string url = string.Format("{0}?key={1}", validationUrl, encodedParams);
            return url;
        }

        /// <summary>
        /// Linear search that returns the first subscription with a matching Id. It returns null
        /// when the user is not validated, when there are no subscriptions, or when nothing
        /// matches.
        /// </summary>
        public Subscription GetSubscription(int id)
        {
            Subscription result = null;

            if (SettingsManager.ThunderCloudUserValidated && UserSubscriptions != null && UserSubscriptions.Subscriptions != null)
            {
                foreach (Subscription item in UserSubscriptions.Subscriptions.Items)
                {
                    if (item.Id == id)
                    {
                        result = item;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gathers feeds only from valid subscriptions, and keeps a feed only if it is supported
        /// and CheckInstallation returns false for it. Feeds are deduplicated by Id, so feed 7
        /// appearing in two subscriptions is added once.
        /// </summary>
        public List<Feed> GetFeedsToInstall()
        {
            List<Feed> result = new List<Feed>();
            // Add all feeds from user subscriptions
            if (SettingsManager.ThunderCloudUserValidated && UserSubscriptions != null)
            {
                if (UserSubscriptions.Subscriptions != null)
                {
                    foreach (Subscription sub in UserSubscriptions.Subscriptions.Items.Where(s => s.Valid))
                    {
                        foreach (Feed feed in sub.Feeds)
                        {
                            if (feed.IsFeedSupported() && !ListContainsFeed(result, feed.Id) && !feed.CheckInstallation())
                            {
                                result.Add(feed);
                            }
                        }
                    }
                }
            }
            // Counters are reset here, so the totals reported by InstallerComplete cover only the
            // batch built by the latest call.
            _feedsToInstallCount = result.Count;
            Console.WriteLine("Total feeds to install: {0}", _feedsToInstallCount);
            Logging.Instance.LogInformation("ThunderCloud feeds to install: " + _feedsToInstallCount);
            _feedsFailed = 0;
            _feedsInstalled = 0;
            return result;
        }

        /// <summary>
        /// Compares by Id only, so two Feed objects with the same Id count as one.
        /// </summary>
        private bool ListContainsFeed(List<Feed> feeds, int id)
        {
            return feeds.Where(f => f.Id == id).Any();
        }

        /// <summary>
        /// Works through each recorded pending copy. The source folder is deleted and the record
        /// removed only after the copy succeeds; on an exception the record stays, so a later call
        /// tries again.
        /// </summary>
        public void InstallDelayedFeeds()
        {
            DelayedInstallDatabase db = DelayedInstallDatabase.Instance;
            foreach (DelayedInstall delayed in db.GetAll())
            {
                string str = $"Delayed Install: Copying {delayed.Source} to {delayed.Destination}";
                Logging.Instance.LogInformation(str);
                try
                {
                    // Copy to delayed.Destination
                    CopyFolder(delayed.Source, delayed.Destination);
                    // Cleanup
                    if (System.IO.Directory.Exists(delayed.Source))
                        System.IO.Directory.Delete(delayed.Source, true);
                    db.Remove(delayed);
                }
                catch (Exception exDelayed)
                {
                    Logging.Instance.LogError("DelayedInstall error: ", exDelayed);
                }
            }
        }

        /// <summary>
        /// Creates the destination if needed and copies every file at each level, overwriting files
        /// of the same name. Files already in the destination that are not in the source are left
        /// in place.
        /// </summary>
        private static void CopyFolder(string sourceFolder, string destFolder)
        {
            if (!System.IO.Directory.Exists(destFolder))
                System.IO.Directory.CreateDirectory(destFolder);

            // Get Files & Copy  
            string[] files = System.IO.Directory.GetFiles(sourceFolder);
            foreach (string file in files)
            {
                string name = System.IO.Path.GetFileName(file);
                string dest = System.IO.Path.Combine(destFolder, name);
                System.IO.File.Copy(file, dest, true);
            }

            // Get dirs recursively and copy files  
            string[] folders = System.IO.Directory.GetDirectories(sourceFolder);
            foreach (string folder in folders)
            {
                string name = System.IO.Path.GetFileName(folder);
                string dest = System.IO.Path.Combine(destFolder, name);
                CopyFolder(folder, dest);
            }
        }

        /// <summary>
        /// Returns the number of feeds queued. It returns 0 without touching anything while any
        /// installer is still in a state other than Installed, Postponed or Failed.
        /// </summary>
        public int DownloadAvailableFeeds()
        {
            bool busy = false;

            if (_installers.Count > 0)
            {
                foreach (FeedInstaller installer in _installers)
                {
                    if (installer.Status != FeedInstaller.InstallerStatus.Installed && 
                        installer.Status != FeedInstaller.InstallerStatus.Postponed &&
                        installer.Status != FeedInstaller.InstallerStatus.Failed)
                    {
                        busy = true;
                        break;
                    }
                }
            }


            int result = 0;

            if (!busy)
            {
                // Get all feeds to install and start download
                var feedsToDownload = GetFeedsToInstall();
                result = feedsToDownload.Count;
                // Earlier installers are dropped only here, after the busy check has found none
                // still in progress.
                _installers.Clear();
                foreach (Feed feed in feedsToDownload)
                {
                    // Video, award and caption feeds go under the user data directory; every other
                    // feed type goes under the shared data directory.
                    string root = SystemSettings.Current.DataDirectory;
                    if (feed.Type == FeedType.Video  ||  feed.Type == FeedType.Award || feed.Type == FeedType.Captions)
                        root = SystemSettings.Current.UserDataDirectory;
                    var feedInstallFolder = System.IO.Path.Combine(root, feed.GetFeedBaseFolder());

                    var installer = new FeedInstaller(feed, GetFeedDownloadUrl(feed.Id),
                                                      feed.File, feed.Md5, (int)feed.Size, feedInstallFolder,
                                                      feed.GetFeedBaseFolder(), _httpClient);

                    _installers.Add(installer);
                    installer.Update += installer_Update;
                    // The argument is true only when InstallUpdatesAutomatically is On; what that
                    // changes is decided inside FeedInstaller.Wait.
                    installer.Wait(DesktopSettings.Current.InstallUpdatesAutomatically == PRITEDEX.Freedom.Domain.OnOff.On);
                }
            
                // Start downloads
                if (_installers.Count > 0)
                {
                    // Only the first installer in WaitingForFeed is started here. The others are
                    // started one by one from installer_Update as each one finishes, so downloads
                    // run one after another rather than in parallel.
                    Status = ThunderCloudServiceStatus.Pending;
                    for (int c = 0; c < _installers.Count; c++)
                    {
                        if (_installers[c].Status == FeedInstaller.InstallerStatus.WaitingForFeed)
                        {
                            Status = ThunderCloudServiceStatus.Busy;
                            _installers[c].StartDownload();
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Counts every installer not yet in Installed, Postponed or Failed, the same test
        /// DownloadAvailableFeeds uses to decide it is busy.
        /// </summary>
        public int GetRunningInstallers()
        {
            int result = 0;

            foreach (FeedInstaller installer in _installers)
            {
                if (installer.Status != FeedInstaller.InstallerStatus.Installed &&
                    installer.Status != FeedInstaller.InstallerStatus.Postponed &&
                    installer.Status != FeedInstaller.InstallerStatus.Failed)
                {
                    result++;
                }
            }
            Console.WriteLine("Running installer count = {0}", result);
            return result;
        }

        /// <summary>
        /// Counts only installers in Waiting, which is a different state from WaitingForFeed.
        /// </summary>
        public int GetPendingInstallers()
        {
            int result = 0;

            foreach (FeedInstaller installer in _installers)
            {
                if (installer.Status == FeedInstaller.InstallerStatus.Waiting)
                {
                    result++;
                }
            }
            Console.WriteLine("Pending installer count = {0}", result);
            return result;
        }

        /// <summary>
        /// Exposes the live list, so callers see installers added or cleared by later calls.
        /// </summary>
        public List<FeedInstaller> Installers { get { return _installers; } }
        private List<FeedInstaller> _installers = new List<FeedInstaller>();

        /// <summary>
        /// Handles each installer's Update event. A Started installer sets Busy; Installed,
        /// Deferred or Failed trigger the bookkeeping below; any other status is ignored.
        /// </summary>
        private void installer_Update(object sender, EventArgs e)
        {
            FeedInstaller installer = sender as FeedInstaller;
            if (installer != null)
            {
                if (installer.Status == FeedInstaller.InstallerStatus.Started)
                {
                    Status = ThunderCloudServiceStatus.Busy;
                }
                else if (installer.Status == FeedInstaller.InstallerStatus.Installed || 
                         installer.Status == FeedInstaller.InstallerStatus.Deferred || 
                         installer.Status == FeedInstaller.InstallerStatus.Failed)
                {
                    string str = string.Format("Install of {0} finished. Status = {1}", installer.Feed.Name, installer.Status);
                    Logging.Instance.LogInformation(str);
                    // Example: a batch of 3 in which one install fails and two install leaves the
                    // count at 0, with _feedsFailed at 1 and _feedsInstalled at 2.
                    _feedsToInstallCount--;
                    Console.WriteLine("Feeds left to install: {0}", _feedsToInstallCount);

                    if (installer.Status == FeedInstaller.InstallerStatus.Failed)
                    {
                        _feedsFailed++;
                        if (InstallerFailed != null)
                            InstallerFailed(installer, new EventArgs());
                    }
                    else
                    {
                        _feedsInstalled++;
                        if (InstallerInstalled != null)
                            InstallerInstalled(installer, new EventArgs());
                    }

                    // Status follows the remaining count. It may be overwritten below when the
                    // batch has no running installers left.
                    if (_feedsToInstallCount > 0) 
                        Status = ThunderCloudServiceStatus.Pending;
                    else
                        Status = ThunderCloudServiceStatus.Idle;

                    // If there are more feeds to install then start the next
                    foreach (FeedInstaller fi in _installers)
                    {
                        if (fi.Status == FeedInstaller.InstallerStatus.WaitingForFeed)
                        {
                            fi.StartDownload();
                            break;
                        }
                    }
                    if (InstallerUpdate != null)
                        InstallerUpdate(installer, e);

                    // Install was successful then check subscription
                    if (installer.Status == FeedInstaller.InstallerStatus.Installed)
                    {
                        foreach (Subscription sub in UserSubscriptions.Subscriptions.Items)
                        {
                            if (sub.ContainsFeed(installer.Feed))
                            {
                                sub.CheckInstallation();
                            }
                        }
                    }

                    // Once no installer is in progress, InstallerComplete reports the batch
                    // totals, for example (1, 2) for one failure and two installs. Status then
                    // becomes Pending if any installer is still in Waiting, otherwise Idle.
                    if (GetRunningInstallers() <= 0)
                    {
                        if (InstallerComplete != null)
                            InstallerComplete(installer, new InstallCompleteEventArgs(_feedsFailed, _feedsInstalled));

                        if (GetPendingInstallers() > 0)
                        {
                            Status = ThunderCloudServiceStatus.Pending;
                        }
                        else
                        {
                            Status = ThunderCloudServiceStatus.Idle;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches this service from every installer in the current list, so their later updates
        /// no longer reach installer_Update.
        /// </summary>
        public void Dispose()
        {
            foreach(var installer in Installers)
            {
                installer.Update -= installer_Update;
            }
        }
    }

    /// <summary>
    /// Validation result in the standard async-completion shape; the base class carries the
    /// exception and the cancelled flag.
    /// </summary>
    public class ThunderCloudValidationCompletedEventArgs : AsyncCompletedEventArgs
    {
        public string Result { get; set; }

        public ThunderCloudValidationCompletedEventArgs(Exception error, bool cancelled, object userState, string result) : 
            base(error, cancelled, userState)
        {
            Result = result;
        }
    }
}
