/*
 * Runs feed downloads on background tasks with at most MaxSimultaneousDownloads at once, keeping
 * running ones in an active list and the rest in a first-in, first-out queue. Download builds the
 * POST parameters and endpoint URL, reuses a matching active download, and otherwise hands over to
 * EnqueueFeedDownload. That method either starts a worker task or queues the item. Each worker
 * runs its first download, then keeps dequeuing until the queue is empty, so workers act as the
 * concurrency slots. DownloadFile saves into the temp folder and checks the MD5 when the feed has
 * one. Where both locks are held, the queue lock is taken before the active-list lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Talnotix.Core;
using OBBETIX.Standard.RESTServices.Extensions;
using Garvelin.Components.Common;


namespace Garvelin.Components.ThunderCloud.Client
{
    public class ThunderCloudDownloadManager : IThunderCloudDownloadManager
    {
        #region Fields

        /// <summary>
        /// Downloads waiting for a free slot, in arrival order. The queue is read and changed only
        /// under its own lock.
        /// </summary>
        private readonly Queue<Download> _queuedDownloads;
        /// <summary>
        /// Downloads counted against MaxSimultaneousDownloads. Every change and copy of this list
        /// happens under its lock.
        /// </summary>
        private readonly List<Download> _activeDownloads;
        private readonly IThunderCloudWebClient _webClient;
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly ITalnotixLogManager _logger;
        /// <summary>
        /// Sent as the "instid" parameter with every feed request.
        /// </summary>
        private readonly Guid _appInstallationId;

        public ThunderCloudDownloadManager(
            Guid appInstallationId,
            IThunderCloudWebClient webClient,
            ITalnotixSettingsManager settingsManager,
            ITalnotixLogManager logger)
        {
            _appInstallationId = appInstallationId;
            _webClient = webClient;
            _settingsManager = settingsManager;
            _logger = logger;

            _queuedDownloads = new Queue<Download>();
            _activeDownloads = new List<Download>();

            // Two downloads run at once unless a caller changes this. A change only affects later
            // starts; running workers keep draining the queue.
            MaxSimultaneousDownloads = 2;
        }

        #endregion

        #region Properties

        public int MaxSimultaneousDownloads { get; set; }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while workers change
        /// the list.
        /// </summary>
        public IList<Download> ActiveDownloads
        {
            get
            {
                lock (_activeDownloads)
                {
                    return _activeDownloads.ToList();
                }
            }
        }

        public IList<Download> QueuedDownloads
        {
            get
            {
                lock (_queuedDownloads)
                {
                    return _queuedDownloads.ToList();
                }
            }
        }

        /// <summary>
        /// The two copies are taken at different moments under separate locks, not as one snapshot.
        /// </summary>
        public IList<Download> ActiveAndQueuedDownloads
        {
            get { return ActiveDownloads.Combine(QueuedDownloads); }
        }

        #endregion

        #region Events

        public event EventHandler<DownloadEventArgs> DownloadBegan;
        public event EventHandler<DownloadEventArgs> DownloadCompleted;
        public event EventHandler<DownloadEventArgs> DownloadFailed;
        public event EventHandler<DownloadEventArgs> DownloadQueued;
        public event EventHandler<DownloadEventArgs> DownloadDequeued;

        #endregion

        #region Public Methods

        public IList<Download> Download(int userId, SubscriptionInfo.Subscription subscription)
        {
            // Each feed is queued and its download is added to the returned list.
            var result = new List<Download>(subscription.Feeds.Count);

            foreach (var feed in subscription.Feeds)
            {
                // A feed that is already downloading yields its running download rather than a new
                // one.
                result.Add(Download(userId, feed));
            }

            return result;
        }

        public Download Download(int userId, SubscriptionInfo.Feed feed)
        {
            NameValueCollection postParams;
            var url = GetFeedDownloadUrl(userId, feed.Id, out postParams);
            // Only active downloads are checked for a match, so a feed already waiting in the
            // queue is queued again. The URL is the same FeedHandler endpoint for every feed, so
            // the match rests on the feed id.
            lock (_activeDownloads)
            {
                foreach (var activeDownload in _activeDownloads)
                {
                    if (activeDownload.Url == url && activeDownload.Feed.Id == feed.Id)
                    {
                        return activeDownload;
                    }
                }
            }

            var queuedDownload = EnqueueFeedDownload(url, postParams, feed);
            return queuedDownload;
        }

        public IList<Download> GetActiveAndQueuedDownloads(SubscriptionInfo.FeedType feedType)
        {
            // A download whose Feed is null never matches, because the lifted comparison with null
            // is false.
            return ActiveAndQueuedDownloads.Where(download => download.Feed?.Type == feedType).ToList();
        }

        /// <summary>
        /// The user, feed and installation ids travel as POST parameters. The returned URL is the
        /// same for every feed.
        /// </summary>
        public string GetFeedDownloadUrl(
            int userId,
            int feedId,
            out NameValueCollection postParams)
        {
            postParams = new NameValueCollection
            {
                {"userid", userId.ToString()},
                {"feedid", feedId.ToString()},
                {"instid", _appInstallationId.ToString()}
            };
            return GetEndpointUrl("FeedHandler.ashx");
        }

        /// <summary>
        /// Uses the same scheme as GetFeedDownloadUrl, but identifies the feed by name and sends no
        /// user id.
        /// </summary>
        public string GetAnonymousFeedDownloadUrl(
            string feedName,
            out NameValueCollection postParams)
        {
            postParams = new NameValueCollection
            {
                {"feedname", feedName},
                {"instid", _appInstallationId.ToString()}
            };
            return GetEndpointUrl("AnonymousFeedHandler.ashx");
        }

        /// <summary>
        /// Returns the MD5 of the file's bytes as 32 lowercase hex digits, two per byte; for
        /// example, byte 0x0A becomes "0a". DownloadFile compares this to Feed.Md5 with ordinal
        /// string equality, so an uppercase feed hash never matches.
        /// </summary>
        public string GetMd5HashFromFile(string path)
        {
            //get md5 hash
            byte[] hash;
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                var md5 = new MD5CryptoServiceProvider();
                hash = md5.ComputeHash(fileStream);
            }
            //concatenate the hexadecimal values to build a string.
            var sb = new StringBuilder();
            for (var i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Abort is set first; DownloadFile cancels its transfer when AbortChanged reports Abort as
        /// true. The download is then dropped from whichever collection holds it. Removing an item
        /// that is not in the active list does nothing, and the worker's own later removal likewise
        /// finds nothing.
        /// </summary>
        public void CancelDownload(Download download)
        {
            download.Abort = true;

            lock (_activeDownloads)
            {
                _activeDownloads.Remove(download);
            }

            lock (_queuedDownloads)
            {
                // Queue has no Remove, so the queue is rebuilt from a list without the item,
                // keeping the others in order.
                if (_queuedDownloads.Contains(download))
                {
                    var downloadList = _queuedDownloads.ToList();
                    if (downloadList.Remove(download))
                    {
                        _queuedDownloads.Clear();
                        foreach (var o in downloadList)
                        {
                            _queuedDownloads.Enqueue(o);
                        }
                    }
                }
            }
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// This is plain concatenation: BaseServerUrl must end with "/" or it runs straight into
        /// the handler name.
        /// </summary>
        private string GetEndpointUrl(string path)
        {
            return _settingsManager.BaseServerUrl + path;
        }

        /// <summary>
        /// Downloads returned early from here are never started or queued, and no event is raised
        /// for them.
        /// </summary>
        private Download EnqueueFeedDownload(string url, NameValueCollection requestParams, SubscriptionInfo.Feed feed)
        {
            var queuedDownload = new Download(url, requestParams)
            {
                FileName = feed.File,
                Feed = feed
            };

            // A feed with no file name is returned unstarted.
            if (string.IsNullOrEmpty(feed.File))
            {
                return queuedDownload;
            }


            // A chart counts as installed when ChartsDirectory holds a folder and a file named
            // after feed.File without its extension. For example, "Area.zip" is checked as
            // "Area/Area.abxa".
            if (feed.Type == SubscriptionInfo.FeedType.Chart)
            {
                var folder = _settingsManager.ChartsDirectory;
                var file = Path.GetFileNameWithoutExtension(feed.File);
                if (File.Exists(Path.Combine(folder, string.Format("{0}/{0}.abxa", file))))
                {
                    return queuedDownload;
                }
            }

            // The count is read and the download queued under the queue lock, under which a
            // worker finds the queue empty and ends, so a queued download always has a worker.
            var startWorker = false;
            lock (_queuedDownloads)
            {
                // Below the limit, the download is marked active here, before its task runs, so
                // the next caller already counts it.
                if (_activeDownloads.Count < MaxSimultaneousDownloads)
                {
                    lock (_activeDownloads)
                    {
                        _activeDownloads.Add(queuedDownload);
                    }
                    startWorker = true;
                }
                else
                {
                    _queuedDownloads.Enqueue(queuedDownload);
                }
            }

            if (startWorker)
            {
                // The worker starts with this download and then drains the queue. No
                // DownloadQueued event is raised for it.
                Task.Run(() => { ProcessDownloadQueue(queuedDownload); });
            }
            else
            {
                DownloadQueued?.Invoke(this, new DownloadEventArgs(queuedDownload));
            }

            return queuedDownload;
        }

        /// <summary>
        /// Each call is one slot. It runs its first download, then pulls queued ones one at a time
        /// until it finds the queue empty and ends.
        /// </summary>
        private void ProcessDownloadQueue(Download initialDownload)
        {
            DownloadQueuedItem(initialDownload);

            Download download = null;
            do
            {
                lock (_queuedDownloads)
                {
                    // Moving an item to active happens under the queue lock, and the active list
                    // is changed under its own lock.
                    if(_queuedDownloads.Count > 0)
                    { 
                        download = _queuedDownloads.Dequeue();
                        lock (_activeDownloads)
                        {
                            _activeDownloads.Add(download);
                        }
                    }
                    else
                    {
                        download = null;
                    }
                }

                if (download != null)
                {
                    // DownloadDequeued is raised only for items taken from the queue, after they
                    // are already in the active list.
                    DownloadDequeued?.Invoke(this, new DownloadEventArgs(download));
                    DownloadQueuedItem(download);
                }
            } while (download != null);
        }

        /// <summary>
        /// Failures do not escape: they are logged and reported through DownloadFailed, so the
        /// worker loop goes on to the next item. DownloadFailed fires while the download is still
        /// in the active list; DownloadCompleted fires only after it has been removed.
        /// </summary>
        private void DownloadQueuedItem(Download download)
        {
            DownloadBegan?.Invoke(this, new DownloadEventArgs(download));

            var failed = false;
            try
            {
                DownloadFile(download);
            }
            catch (Exception exc )
            {
                failed = true;
                _logger.LogError<ThunderCloudDownloadManager>("download failed for url=" + download.Url, exc, "DownloadQueuedItem");
            }

            if (failed)
            {
                DownloadFailed?.Invoke(this, new DownloadEventArgs(download));
            }

            lock (_activeDownloads)
            {
                _activeDownloads.Remove(download);
            }

            if (!failed)
            {
                DownloadCompleted?.Invoke(this, new DownloadEventArgs(download));
            }

        }

        /// <summary>
        /// The file goes into the temp folder under download.FileName. A name that resolves outside
        /// that folder, such as "..\x", is refused before any request is made.
        /// </summary>
        private string DownloadFile(Download download)
        {
            var path = GetPathInsideFolder(Path.GetTempPath(), download.FileName);
            if (path == null)
            {
                throw new Exception("Download failed: invalid file name: " + download.FileName);
            }
            var url = download.Url;

            // The token is cancelled from the AbortChanged handler when Abort becomes true, which
            // ends the transfer inside the web client.
            var cancellationTokenSource = new CancellationTokenSource();
            EventHandler onAbortChanged = (sender, args) =>
            {
                var sendingDownload = sender as Download;
                if (sendingDownload != null && sendingDownload.Abort)
                {
                    cancellationTokenSource.Cancel();
                }
            };

            // FilePath is set before the transfer starts, whether or not the transfer later
            // succeeds.
            download.FilePath = path;
            download.AbortChanged += onAbortChanged;

            try
            {
                // The download itself is passed as user state, and OnDownloadFileProgress reads it
                // back from each progress report.
                var runAsync = _webClient.ObbetixAnonymousDownloadFile(
                    url,
                    path,
                    download.RequestParams,
                    download,
                    false,
                    true,
                    cancellationTokenSource.Token,
                    OnDownloadFileProgress);

                // Blocks this background worker until the transfer finishes, so the worker holds
                // its slot for the whole download.
                runAsync
                    .ConfigureAwait(false)
                    .GetAwaiter()
                    .GetResult()
                    .ThrowIfError();

                // test md5
                if (!string.IsNullOrEmpty(download.Feed.Md5))
                {
                    var md5 = GetMd5HashFromFile(path);
                    Console.WriteLine("MD5: {0}, {1}", download.Feed.Md5, md5);

                    // A mismatched file is deleted before failing, so it does not stay in the temp
                    // folder.
                    if (md5 != download.Feed.Md5)
                    {
                        File.Delete(path);
                        throw new Exception("Download failed: MD5 mismatch: path=" + path);
                    }
                }

                return path;
            }
            catch (TaskCanceledException exc)
            {
                _logger.LogInformation<ThunderCloudDownloadManager>(
                    "Cancelled for url=" + url, null, "DownloadFile");
                throw exc;
            }
            catch (Exception exc)
            {
                _logger.LogError<ThunderCloudDownloadManager>("Failed for url=" + url, exc, "DownloadFile");
                throw exc;
            }
            finally
            {
                // The handler is removed on every exit, so a later Abort on this download no
                // longer reaches this call's token.
                download.AbortChanged -= onAbortChanged;
            }
        }

        /// <summary>
        /// Resolves relativePath against folder and returns null if the result leaves it. For
        /// example, with base "C:\Temp\", "..\a" resolves to "C:\a" and fails. The trailing
        /// separator also makes "C:\TempX\a" fail.
        /// </summary>
        private static string GetPathInsideFolder(string folder, string relativePath)
        {
            var basePath = Path.GetFullPath(folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            return fullPath.StartsWith(basePath, StringComparison.Ordinal) ? fullPath : null;
        }

        /// <summary>
        /// Wraps the web client's counts in DownloadProgressEventArgs tagged with the feed, and
        /// forwards them to the download with a null sender. Path and DisplayText stay unset.
        /// </summary>
        private void OnDownloadFileProgress(IThunderCloudWebClientProgress progress)
        {
            var download = progress.UserState as Download;
            var progressEventArgs = new DownloadProgressEventArgs(progress.Current, progress.Total)
            {
                Feed = download.Feed
            };
            download.OnDownloadProgressed(null, progressEventArgs);
        }

        #endregion
    }
}
