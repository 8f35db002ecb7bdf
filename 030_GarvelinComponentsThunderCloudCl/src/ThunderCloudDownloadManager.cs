/*
 * Runs feed downloads on background tasks with at most MaxSimultaneousDownloads workers, keeping a
 * FIFO queue of waiting downloads and a list of running ones. Download builds the POST parameters,
 * then either reuses a matching active download or hands a new one to EnqueueFeedDownload, which
 * starts a worker or queues it. Each worker runs its first download, then keeps dequeuing until
 * the queue is empty. Every started download raises Began and then either Failed or Completed;
 * files land in the temp folder, and an optional MD5 check deletes a mismatching file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class ThunderCloudDownloadManager : IThunderCloudDownloadManager
    {
        private readonly Queue<Download> _queuedDownloads;
        private readonly List<Download> _activeDownloads;
        private readonly IThunderCloudWebClient _webClient;
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly ITalnotixLogManager _logger;
        private readonly Guid _appInstallationId;

        /// <summary>
        /// Read only when a download is enqueued, so changing it leaves running workers alone; at
        /// zero or below, new downloads are only queued and run only if a worker is already going.
        /// </summary>
        public int MaxSimultaneousDownloads { get; set; }
        /// <summary>
        /// Both snapshot properties copy the collection under its lock, so callers can iterate
        /// while workers keep changing the originals.
        /// </summary>
        public IList<Download> ActiveDownloads {
            get
            {
                lock (_activeDownloads)
                    return _activeDownloads.ToList();
            }
        }
        public IList<Download> QueuedDownloads {
            get
            {
                lock (_queuedDownloads)
                    return _queuedDownloads.ToList();
            }
        }
        public IList<Download> ActiveAndQueuedDownloads => ActiveDownloads.Combine(QueuedDownloads);

        public event EventHandler<DownloadEventArgs> DownloadBegan;
        public event EventHandler<DownloadEventArgs> DownloadCompleted;
        public event EventHandler<DownloadEventArgs> DownloadFailed;
        public event EventHandler<DownloadEventArgs> DownloadQueued;
        public event EventHandler<DownloadEventArgs> DownloadDequeued;

        public ThunderCloudDownloadManager(Guid appInstallationId, IThunderCloudWebClient webClient, ITalnotixSettingsManager settingsManager, ITalnotixLogManager logger)
        {
            _appInstallationId = appInstallationId;
            _webClient = webClient;
            _settingsManager = settingsManager;
            _logger = logger;

            _queuedDownloads = new Queue<Download>();
            _activeDownloads = new List<Download>();
            MaxSimultaneousDownloads = 2;
        }

        /// <summary>
        /// Handles the feeds in the subscription's order; entries may be existing active downloads,
        /// or unstarted ones for feeds without a file or with an already installed chart.
        /// </summary>
        public IList<Download> Download(int userId, SubscriptionInfo.Subscription subscription)
        {
            var downloads = new List<Download>(subscription.Feeds.Count);
            foreach (var feed in subscription.Feeds)
			{
                downloads.Add(Download(userId, feed));
			}
            return downloads;
        }

        public Download Download(int userId, SubscriptionInfo.Feed feed)
        {
            NameValueCollection requestParams;
            var url = GetFeedDownloadUrl(userId, feed.Id, out requestParams);

            // Only active downloads are matched, by URL and feed id; a feed still waiting in the
            // queue gets a second Download.
            lock (_activeDownloads)
                foreach (var d in _activeDownloads)
                    if (d.Url == url && d.Feed.Id == feed.Id)
                        return d;

            return EnqueueFeedDownload(url, requestParams, feed);
        }

        public IList<Download> GetActiveAndQueuedDownloads(SubscriptionInfo.FeedType feedType)
        {
            return 
                (from d in ActiveAndQueuedDownloads where d.Feed?.Type == feedType select d).ToList();
        }

        /// <summary>
        /// The parameters are userid, feedid and instid; the returned URL carries none of them, so
        /// the caller has to send postParams with the request.
        /// </summary>
        public string GetFeedDownloadUrl(int userId, int feedId, out NameValueCollection postParams)
        {
            postParams = new CompatNameValueCollection();
            postParams.Add("userid", userId.ToString()); 
            postParams.Add("feedid", feedId.ToString());
            postParams.Add("instid", _appInstallationId.ToString());
            return GetEndpointUrl("FeedHandler.ashx");
        }

        /// <summary>
        /// Same pattern for a feed that is named rather than numbered, sent without a user id.
        /// </summary>
        public string GetAnonymousFeedDownloadUrl(string feedName, out NameValueCollection postParams)
        {
            postParams = new CompatNameValueCollection();
            postParams.Add("feedname", feedName);
            postParams.Add("instid", _appInstallationId.ToString());
            return GetEndpointUrl("AnonymousFeedHandler.ashx");
        }

        /// <summary>
        /// Returns the MD5 as 32 lowercase hex characters, two per byte. Any failure is logged,
        /// along with the file's attributes when a FileInfo exists, and yields an empty string,
        /// which never equals a non-empty expected hash.
        /// </summary>
        public string GetMd5HashFromFile(string path)
        {
            var builder = new StringBuilder();
            FileInfo info = null;

            try
            {
                info = new FileInfo(path);
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var md5 = new MD5CryptoServiceProvider();
                    var hash = md5.ComputeHash(stream);

                    foreach (var b in hash)
                        builder.Append(b.ToString("x2"));
                }
            }
            catch (Exception e)
            {
                _logger.LogError<ThunderCloudDownloadManager>("Failed to read file: " + path, e, "GetMd5HashFromFile");

                if (info != null)
                {
                    var fileDetails =
                       $"Exists: {info.Exists}\n" +
                       $"Read Only: {info.IsReadOnly}\n" +
                       $"Attributes: {info.Attributes}\n" +
                       $"Creation Time: {info.CreationTime}\n" +
                       $"Last Access Time: {info.LastAccessTime}\n" +
                       $"Last Write Time: {info.LastWriteTime}\n" +
                       $"Size: {info.Length} bytes\n";

                    _logger.LogInformation<ThunderCloudDownloadManager>(fileDetails, null, "GetMd5HashFromFile");
                }

                return string.Empty;
            }

            return builder.ToString();
        }

        /// <summary>
        /// DownloadFile's AbortChanged handler cancels the token once it sees Abort true. The
        /// download is then dropped from the active list and, if it is waiting, from the queue with
        /// the others kept in order; the worker's later removal finds nothing left to remove.
        /// </summary>
        public void CancelDownload(Download download)
        {
            download.Abort = true;

            lock (_activeDownloads)
                _activeDownloads.Remove(download);

            lock (_queuedDownloads)
            {
                if (_queuedDownloads.Contains(download))
                {
                    // sadly we can't simply remove - we can only dequeue - remove all - and add all except...
                    var remaining = _queuedDownloads.ToList();
                    if (remaining.Remove(download))
                    {
                        _queuedDownloads.Clear();
                        foreach (var d in remaining)
                            _queuedDownloads.Enqueue(d);
                    }
                }
            }
        }

        /// <summary>
        /// Plain concatenation, so BaseServerUrl must end with a slash for "FeedHandler.ashx" to
        /// form its own path segment.
        /// </summary>
        private string GetEndpointUrl(string path)
        {
            return _settingsManager.BaseServerUrl + path;
        }

        private Download EnqueueFeedDownload(string url, NameValueCollection requestParams, SubscriptionInfo.Feed feed)
        {
            var download = new Download(url, requestParams)
            {
                FileName = feed.File,
                Feed = feed
            };

            // Without a file name, or when the chart is already installed, the Download is
            // returned unstarted: it is never queued and raises no events.
            if (string.IsNullOrEmpty(feed.File))
            {
                return download;
            }

            if (feed.Type == SubscriptionInfo.FeedType.Chart)
            {
                // We don't download the chart again if it's already downloaded.
                var chartsDirectory = _settingsManager.ChartsDirectory;
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(feed.File); // "NINAC_FV_Image.ddf" -> "NINAC_FV_Image
                // The installed marker is ChartsDirectory/name/name.abxa, for example
                // NINAC_FV_Image/NINAC_FV_Image.abxa.
                var chartDirectory = Path.Combine(chartsDirectory, fileNameWithoutExtension + "/" + fileNameWithoutExtension + ".abxa");

                if (File.Exists(chartDirectory))
                {
                    return download;
                }
            }

            // Under the limit, a new worker starts with this download. Otherwise the download
            // waits until a running worker dequeues it. The check and the enqueue hold the queue
            // lock, under which a worker finds the queue empty and ends, so a queued download
            // always has a worker left to take it.
            var startWorker = false;
            lock (_queuedDownloads)
            {
                if (_activeDownloads.Count < MaxSimultaneousDownloads)
                {
                    // Locks nest queue first, then active list, the same order
                    // ProcessDownloadQueue uses.
                    lock (_activeDownloads)
                        _activeDownloads.Add(download);
                    startWorker = true;
                }
                else
                    _queuedDownloads.Enqueue(download);
            }

            if (startWorker)
            {
                // The worker runs on the thread pool and starts with the download already placed
                // in the active list.
                Task.Run(() => ProcessDownloadQueue(download));
            }
            else
            {
                // Raised after the lock is released, so handlers run without holding it.
                DownloadQueued?.Invoke(this, new DownloadEventArgs(download));
            }
            
            return download;
        }

        private void ProcessDownloadQueue(Download initialDownload)
        {
            DownloadQueuedItem(initialDownload);

            Download item = null;

            // The loop ends on the first pass that finds the queue empty; until then each pass
            // moves one download from the queue to the active list.
            do
            {
                lock (_queuedDownloads)
                {
                    if (_queuedDownloads.Count > 0)
                    {
                        item = _queuedDownloads.Dequeue();
                        lock (_activeDownloads)
                            _activeDownloads.Add(item);
                    }
                    else
                    {
                        item = null;
                    }
                }

                if (item != null)
                {
                    // Dequeued is raised before Began for the same download.
                    DownloadDequeued?.Invoke(this, new DownloadEventArgs(item));
                    DownloadQueuedItem(item);
                }
            } while (item != null);
        }

        private void DownloadQueuedItem(Download download)
        {
            DownloadBegan?.Invoke(this, new DownloadEventArgs(download));

            var failed = false;

            try
            {
                // DownloadFile rethrows every error, cancellation included, so a cancelled
                // download also ends in DownloadFailed.
                DownloadFile(download);
            }
            catch (Exception e)
            {
                failed = true;
                _logger.LogError<ThunderCloudDownloadManager>("download failed for url=" + download.Url, e, "DownloadQueuedItem");
            }

            if (failed)
            {
                // Failed handlers still see the download in ActiveDownloads, while Completed
                // handlers run after it has been removed.
                DownloadFailed?.Invoke(this, new DownloadEventArgs(download));
            }

            lock (_activeDownloads)
                _activeDownloads.Remove(download);

            if (!failed)
            {
                DownloadCompleted?.Invoke(this, new DownloadEventArgs(download));
            }
        }

        private string DownloadFile(Download download)
        {
            // Throws InvalidOperationException when FileName resolves outside the temp folder.
            // That happens before the try, so DownloadFile does not log it, but DownloadQueuedItem
            // still logs it and raises DownloadFailed.
            var path = GetPathInDirectory(Path.GetTempPath(), download.FileName);
            var url = download.Url;
            var cancellationTokenSource = new CancellationTokenSource();
            // Bridges the Download's Abort flag to the token passed to the web client; the handler
            // is detached in finally, so later Abort changes no longer reach this token source.
            EventHandler abortChangedHandler = (sender, args) =>
            {
                var d = sender as Download;
                if (d != null && d.Abort)
                {
                    cancellationTokenSource.Cancel();
                }
            };

            download.FilePath = path;
            download.AbortChanged += abortChangedHandler;

            try
            {
                // The download itself is passed as user state, which is how OnDownloadFileProgress
                // finds it again.
                var feedDownloadResultTask = _webClient.ObbetixAnonymousDownloadFile(url, path, download.RequestParams, download, false, true, cancellationTokenSource.Token,
                    OnDownloadFileProgress);

#pragma warning disable CS0618 // Type or member is obsolete
                // Blocks the worker thread until the web client's task finishes, then checks the
                // response with ThrowIfError.
                feedDownloadResultTask.ConfigureAwait(false).GetAwaiter().GetResult().ThrowIfError();
#pragma warning restore CS0618 // Type or member is obsolete

                // With an expected hash, a mismatch deletes the file and fails; a read error
                // yields an empty hash and so also counts as a mismatch.
                if (!string.IsNullOrEmpty(download.Feed.Md5))
                {
                    var md5 = GetMd5HashFromFile(path);
                    Console.WriteLine($"MD5: {download.Feed.Md5}, {md5}");

                    if (md5 != download.Feed.Md5)
                    {
                        File.Delete(path);
                        throw new Exception($"Download failed: MD5 mismatch: path={path}");
                    }
                }

                return path;
            }
            catch (TaskCanceledException e)
            {
                _logger.LogInformation<ThunderCloudDownloadManager>("Cancelled for url=" + download.Url, null, "DownloadFile");
                throw e;
            }
            catch (Exception e)
            {
                _logger.LogError<ThunderCloudDownloadManager>("Failed for url=" + download.Url, e, "DownloadFile");
                throw e;
            }
            finally
            {
                download.AbortChanged -= abortChangedHandler;
            }
        }

        /// <summary>
        /// The same containment check as in the demo data manager, except that an escaping name
        /// throws instead of yielding null: "chart.ddf" maps into the temp folder, while
        /// "../chart.ddf" throws.
        /// </summary>
        private static string GetPathInDirectory(string baseDirectory, string fileName)
        {
            var basePath = Path.GetFullPath(baseDirectory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException($"Download failed: invalid file name: {fileName}");

            return fullPath;
        }

        /// <summary>
        /// UserState is the Download given to the web client; the progress goes to it with a null
        /// sender and its Feed attached.
        /// </summary>
        private void OnDownloadFileProgress(IThunderCloudWebClientProgress progress)
        {
            var download = progress.UserState as Download;
            var e = new DownloadProgressEventArgs(progress.Current, progress.Total)
            {
                Feed = download.Feed
            };
            download.OnDownloadProgressed(null, e);
        }
    }
}
