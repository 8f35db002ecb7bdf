/*
 * Works out which subscription feeds are present on disk, installs downloaded feed archives, and
 * fetches remote configuration. ThunderCloudResFileManager subscribes to the download manager's
 * DownloadCompleted event in its constructor. Each completed download is handled on a thread-pool
 * task: the zip is extracted into a temp folder, its contents are moved into a directory chosen by
 * feed type, and the extraction events are raised. RemoveInstalledSubscriptions derives each
 * subscription's status from per-feed checks, which use GetFeedInstallPath to pick a directory and
 * compare manifest entries against the files there. RemoteConfigService builds a request URL,
 * unzips the response and deserialises it to return its Config part.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Network;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;

namespace Garvelin.Components.ThunderCloud.Client
{
    // =============================================================================
    // File: ThunderCloudResFileManager.cs
    // =============================================================================

    public class ThunderCloudResFileManager : IThunderCloudResFileManager
    {
        private readonly IThunderCloudDownloadManager _downloadManager;
        private readonly IThunderCloudDemoDataManager _demoDataManager;
        private readonly IThunderCloudResFileHandler _fileHandler;
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly ITalnotixLogManager _logger;
        /// <summary>
        /// Counts downloads whose processing has started but not finished. It is raised in the
        /// DownloadCompleted handler and lowered in the finally block of ProcessDownloadedFeed.
        /// </summary>
        private int _numberOfFilesExtracting;

        public ThunderCloudResFileManager(IThunderCloudDownloadManager downloadManager, IThunderCloudDemoDataManager demoDataMamanger, IThunderCloudResFileHandler fileHandler, Garvelin.Components.Common.ITalnotixSettingsManager settingsManager, Garvelin.Components.Common.ITalnotixLogManager logger)
        {
            _downloadManager = downloadManager;
            _demoDataManager = demoDataMamanger;
            _fileHandler = fileHandler;
            _settingsManager = settingsManager;
            _logger = logger;
            // From here on, every download this download manager completes starts processing in
            // this class. The shown code never removes the subscription.
            _downloadManager.DownloadCompleted += DownloadManager_DownloadCompleted;
        }

        public int NumberOfFilesExtracting => _numberOfFilesExtracting;

        public event EventHandler<DownloadProgressEventArgs> ExtractionBegan;
        public event EventHandler<DownloadProgressEventArgs> ExtractionProgressed;
        public event EventHandler<DownloadProgressEventArgs> ExtractionCompleted;
        public event EventHandler<DownloadProgressEventArgs> ExtractionFailed;
        public event EventHandler<ChartInstallationEventArgs> ChartInstallationCompleted;

        /// <summary>
        /// Remove any already-installed subscriptions.
        /// </summary>
        /// <param name="userSubscriptions"></param>
        public void RemoveInstalledSubscriptions(UserSubscriptions userSubscriptions)
        {
            // Nothing is removed from the list. Each subscription's Status is reset and then
            // recomputed from its feeds, and each feed's Installed flag is also updated.
            Console.WriteLine("RemoveInstalledSubscriptions()");

            // iterate through each sub - check whether installed
            // Add / remove subscription based on installation status
            for (int count = 0; count < userSubscriptions.Subscriptions.Items.Count; count++)
            {
                Subscription sub = userSubscriptions.Subscriptions.Items[count];
                // The reset comes before the feed loop, so a status from an earlier call never
                // carries over when no feed changes it.
                sub.Status = SubscriptionStatus.NotInstalled;

                Console.WriteLine("");
                Console.WriteLine("Checking subscription {0}", sub.Name);

                // Get the ActiveAndQueuedDownloads
                IList<Download> downloads = _downloadManager.ActiveAndQueuedDownloads;

                // The subscription becomes Installed only when this equals Feeds.Count. For
                // example, with three feeds, one with no File and two Installed, the count reaches
                // 3 and the status ends Installed.
                int numFeedsProcessed = 0;

                // Now go through each feed in the subscription
                for (int i = 0; i < sub.Feeds.Count; i++)
                {
                    Feed feed = sub.Feeds[i];

                    Console.WriteLine(" - Checking feed {0}", feed.Name);

                    // Skip feeds without a file
                    if (string.IsNullOrEmpty(feed.File))
                    {
                        // A feed with no file counts as processed, so it never blocks the
                        // Installed result.
                        numFeedsProcessed += 1;
                        continue;
                    }

                    FeedInstallStatus feedStatus = IsFeedInstalled(feed, sub);
                    feed.Installed = (feedStatus == FeedInstallStatus.Installed);

                    // IsFeedInstalled has already run for this feed. The unsupported feed itself
                    // is not counted, so the count can never reach Feeds.Count and the check after
                    // the loop leaves Unsupported in place.
                    if (!IsFeedTypeSupported(feed.Type))
                    {
                        // At least one of the feeds has a feed type that isn't supported:
                        sub.Status = SubscriptionStatus.Unsupported;
                        break;
                    }

                    // A feed that is queued or downloading enters this branch even when its status
                    // is NotInstalled. It is then counted and skipped by the final continue, so a
                    // subscription whose missing feeds are all in the download queue can still end
                    // Installed.
                    if (downloads.ContainsMatch(d => d.Feed.Id == feed.Id) ||
                        feedStatus == FeedInstallStatus.Installed ||
                        feedStatus == FeedInstallStatus.Partial ||
                        feedStatus == FeedInstallStatus.OutOfDate)
                    {
                        // A Partial feed is never counted, so one partly present feed keeps the
                        // subscription at Partial.
                        if (feedStatus != FeedInstallStatus.Partial)
                        {
                            numFeedsProcessed += 1;
                        }

                        if (feedStatus == FeedInstallStatus.Partial ||
                            feedStatus == FeedInstallStatus.Installed)
                        {
                            sub.Status = SubscriptionStatus.Partial;
                            continue;
                        }

                        // OutOfDate ends the feed loop, and the check after it keeps OutOfDate
                        // whatever the count is.
                        if (feedStatus == FeedInstallStatus.OutOfDate)
                        {
                            sub.Status = SubscriptionStatus.OutOfDate;
                            break;
                        }

                        continue;
                    }

                    // A feed that is neither on disk nor downloading is not counted, and the
                    // status set by earlier feeds stays.
                    Console.WriteLine("   - ** feed not installed **");
                }

                if (sub.Status != SubscriptionStatus.OutOfDate && sub.Feeds.Count == numFeedsProcessed)
                {
                    Console.WriteLine(" - all feeds installed => Subscription installed");
                    sub.Status = SubscriptionStatus.Installed;
                }

                Console.WriteLine("Subscription status: {0}", sub.Status);
            }
        }

        /// <summary>
        /// Determine whether the specified feed type is supported
        /// </summary>
        /// <param name="feedType">The feed type</param>
        /// <returns>True if supported, false otherwise</returns>
        public bool IsFeedTypeSupported(FeedType feedType)
        {
            // Any type not listed returns false, which makes RemoveInstalledSubscriptions mark the
            // whole subscription Unsupported.
            switch (feedType)
            {
                case FeedType.Chart:
                case FeedType.VectorFiles:
                case FeedType.Terrain:
                case FeedType.CustomDocument:
                case FeedType.Postcodes:
                case FeedType.UncategorisedFiles:
                case FeedType.Overlays:
                case FeedType.SubscriptionDocuments:
                case FeedType.Navigation:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true if all of the files for a feed are contained in the specified root path.
        /// </summary>
        /// <param name="feed">The feed to check</param>
        /// <param name="rootPaths">The root path where the feed is located.</param>
        /// <returns>True if all files are found in path, false otherwise</returns>
        public FeedInstallStatus AreFeedFilesInstalled(Feed feed, string rootPaths)
        {
            // The result is NotInstalled when there is no manifest or no file is found. It is
            // Partial once any file exists and Installed when the tally matches the manifest size.
            // It is OutOfDate as soon as one file is older than its manifest timestamp. rootPaths
            // is a semicolon-separated list.
            FeedInstallStatus status = FeedInstallStatus.NotInstalled;

            // Skipped hidden names add one each, and each existing file adds one per root it is
            // found under. Entries with an empty File add nothing, so a manifest that contains one
            // can never reach Installed.
            int count = 0;
            if (feed.Manifest != null)
            {
                foreach (var manifestFile in feed.Manifest.Files)
                {
                    if (!string.IsNullOrEmpty(manifestFile.File))
                    {
                        // Replace Windows path separator with platform separator e.g. '/'
                        // That will fix problem with feeds being downloaded twice on OSx
                        string relativePath = manifestFile.File.Replace('\\', System.IO.Path.DirectorySeparatorChar);

                        string fileName = Path.GetFileName(relativePath);

                        // Names starting with "." or "_" and desktop.ini are counted as present
                        // without any disk check.
                        if((fileName.StartsWith(".") || fileName.StartsWith("_") || fileName == "desktop.ini"))
                        {
                            count++;
                            continue;
                        }

                        // Empty segments are dropped. A null rootPaths gives no roots, so no file
                        // is found and the status stays NotInstalled.
                        foreach (var rootPath in rootPaths?.Split(';').Where(path => !string.IsNullOrEmpty(path)) ?? Enumerable.Empty<string>())
                        {
                            string filePath = System.IO.Path.Combine(rootPath, relativePath);

                            // This avoids doubling the folder name when the manifest path starts
                            // with the root's own last folder. With rootPath "/data/Charts" and
                            // relativePath "Charts/A/x.dat", the names match, the root becomes
                            // "/data/", and the check uses "/data/Charts/A/x.dat". A root with a
                            // trailing separator has an empty last segment and is not adjusted.
                            var rootPathFolder = rootPath.Split(System.IO.Path.DirectorySeparatorChar).LastOrDefault();
                            var installDirName = relativePath.Split(System.IO.Path.DirectorySeparatorChar).FirstOrDefault();
                            if (!string.IsNullOrEmpty(rootPathFolder) &&
                                !string.IsNullOrEmpty(installDirName) &&
                                string.Equals(rootPathFolder, installDirName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Replace removes every occurrence of the folder name in the root
                                // path, not only the last segment.
                                filePath = System.IO.Path.Combine(rootPath.Replace(rootPathFolder, string.Empty), relativePath);
                            }

                            if (System.IO.File.Exists(filePath))
                            {
                                count += 1;
                                // Any file found sets Partial. Only the OutOfDate branch below, or
                                // the tally check after the loop, moves it on.
                                status = FeedInstallStatus.Partial;

                                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);

                                // A file created before the manifest timestamp makes the whole
                                // feed OutOfDate. This stops the search over the remaining roots
                                // and, through the check below, over the remaining manifest
                                // entries. A manifest time with a zone marker is parsed as
                                // local time, so it is taken back to UTC before the compare.
                                var timestamp = manifestFile.Timestamp.Kind == DateTimeKind.Local ? manifestFile.Timestamp.ToUniversalTime() : manifestFile.Timestamp;
                                if (fileInfo.CreationTimeUtc < timestamp)
                                {
                                    Console.WriteLine("    - {0} is out of date", fileName);
                                    status = FeedInstallStatus.OutOfDate;
                                    break;
                                }
                            }

                        }

                        if (status == FeedInstallStatus.OutOfDate)
                        {
                            break;
                        }
                    }
                }

                // For example, with four entries where one is named "_meta" and three are found
                // under a single root, count is 4, so the result is Installed.
                if (status == FeedInstallStatus.Partial)
                {
                    if (count == feed.Manifest.Files.Count)
                    {
                        status = FeedInstallStatus.Installed;
                    }
                }
            }

            return status;
        }


        /// <summary>
        /// Gets the relevant install path for the specified feed. This is dervied from the type of the feed.
        /// </summary>
        /// <param name="feed">The feed</param>
        /// <returns>The path where the feed was installed or should be installed.</returns>
        public string GetFeedInstallPath(Feed feed)
        {
            // A non-navigation feed with no manifest has no path. Navigation has no case in the
            // switch, so it also gets null through the default branch.
            if (feed.Type != FeedType.Navigation)
            {
                if (feed.Manifest == null || feed.Manifest.Files == null)
                {
                    return null;
                }
            }

            switch (feed.Type)
            {
                case FeedType.Chart:
                    {
                        // Chart feeds that the demo data manager recognises go to its own
                        // directory instead of the configured charts directory.
                        if(_demoDataManager.IsDemoChartFeed(feed))
                        {
                            return _demoDataManager.DemoChartsDirectoryPath;
                        }
                        else
                        {
                            return _settingsManager.ChartsDirectory;
                        }
                    }
                    
                case FeedType.VectorFiles:
                    {
                        return _settingsManager.VectorDataDirectory;
                    }

               case FeedType.Postcodes:
                    {
                        return _settingsManager.PostcodesDirectory;
                    }

                case FeedType.Terrain:
                    {
                        return _settingsManager.TerrainDirectory;
                    }

                case FeedType.CustomDocument:
                // Both types share the user data directory.
                case FeedType.UncategorisedFiles:
                    {
                        return _settingsManager.UserDataDirectory;
                    }
                case FeedType.Overlays:
                    {
                        return _settingsManager.SubscriptionOverlaysDirectory;
                    }
                case FeedType.SubscriptionDocuments:
                    {
                        return _settingsManager.SubscriptionDocumentsDirectory;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        private void DownloadManager_DownloadCompleted(object sender, DownloadEventArgs args)
        {
            // extract the file zip...

            Download download = args.Download;

            // The counter is raised before the task is queued, so NumberOfFilesExtracting already
            // includes this download when the handler returns. The task is not awaited, and
            // ProcessDownloadedFeed catches its own exceptions.
            _numberOfFilesExtracting += 1;

            Task.Run(() => ProcessDownloadedFeed(download));
        }

        private async Task ProcessDownloadedFeed(Download download)
        {
            try
            {
                // A demo feed is registered with the demo data manager before any extraction is
                // attempted.
                if(_demoDataManager.IsDemoChartFeed(download.Feed))
                {
                    _demoDataManager.AddFeed(download.Feed);
                    _logger.LogInformation<ThunderCloudResFileManager>($"Processing demo feed: {download.Feed.Name}");
                }

                // Listeners are told by name, with a progress of 0 of 100, before the temp folder
                // is created.
                ExtractionBegan?.Invoke(this, new DownloadProgressEventArgs(0, 100, Path.GetFileNameWithoutExtension(download.FileName))
                {
                    Feed = download.Feed
                });

                // 1. Extract the contents (zip) to the temp folder
                string extractToPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(download.FileName)) + "_tmp";
                // For example, a file name of "charts_uk.zip" gives a folder named "charts_uk_tmp"
                // under the system temp path. CreateDirectory does nothing if that folder already
                // exists.
                Directory.CreateDirectory(extractToPath);

                // The local copy supplies the name used inside the progress callback below.
                string zipPath = download.FilePath;

                try
                {
                    // Each progress report raises ExtractionProgressed with the handler's percent
                    // out of 100. The path argument of the callback is not used.
                    await _fileHandler.ExtractZipToPath(download.FilePath, extractToPath,
                        (path, percent) => ExtractionProgressed?.Invoke(this, new DownloadProgressEventArgs(percent, 100, Path.GetFileNameWithoutExtension(zipPath))
                        {
                            Path = download.FilePath,
                            Feed = download.Feed
                        }));
                }
                catch (Exception)
                {
                    // A failed extraction raises ExtractionFailed and ends processing, so the
                    // archive is kept and nothing extracted is moved.
                    ExtractionFailed?.Invoke(this, new DownloadProgressEventArgs(0, 0, Path.GetFileNameWithoutExtension(zipPath))
                    {
                        Path = download.FilePath,
                        Feed = download.Feed
                    });
                    return;
                }

                // The downloaded archive is deleted once extraction has succeeded.
                File.Delete(download.FilePath);

                // How the extracted tree is installed depends on the feed type. Only chart feeds
                // raise ChartInstallationCompleted, once per chart folder.
                switch (download.Feed.Type)
                {
                    case FeedType.Chart:
                        {
                            // Only subfolders of a "Charts" folder inside the extracted tree are
                            // installed. Each one is moved under the same name in the chart
                            // install directory.
                            foreach (var chartSubFolder in Directory.GetDirectories(Path.Combine(extractToPath, "Charts")))
                            {
                                string newChartPath = Path.Combine(GetFeedInstallPath(download.Feed), Path.GetFileName(chartSubFolder));

                                if (Directory.Exists(newChartPath))
                                {
                                    // The old copy is deleted first, so files from a previous
                                    // version of that chart are not left mixed with the new ones.
                                    Directory.Delete(newChartPath, true);
                                }

                                DirectoryHelper.MoveDirectoriesAndFilesInDirectory(chartSubFolder, newChartPath, false);
                                ChartInstallationCompleted?.Invoke(this, new ChartInstallationEventArgs(newChartPath));
                            }
                            break;
                        }
                    case FeedType.Terrain:
                    case FeedType.Postcodes:
                        {
                            // Terrain and postcode feeds move only the files at the top of the
                            // temp folder, into a directory created here when it is absent.
                            if (!Directory.Exists(GetFeedInstallPath(download.Feed)))
                            {
                                Directory.CreateDirectory(GetFeedInstallPath(download.Feed));
                            }
                            DirectoryHelper.MoveFilesInDirectory(extractToPath, GetFeedInstallPath(download.Feed));
                            break;
                        }
                    case FeedType.CustomDocument:
                    case FeedType.UncategorisedFiles:
                    case FeedType.VectorFiles:
                    case FeedType.Overlays:
                    case FeedType.SubscriptionDocuments:
                        {
                            DirectoryHelper.MoveDirectoriesAndFilesInDirectory(extractToPath, GetFeedInstallPath(download.Feed), false);
                            break;
                        }

                    default:
                        {
                            // Every other type, Navigation included, ends in the outer catch and
                            // raises ExtractionFailed. The delete below is then skipped, so the
                            // temp folder stays in place.
                            throw new NotSupportedException("Unsupported feed type: " + download.Feed.Type.ToString());
                        }
                }

                // The temp folder is removed only after everything has been moved out of it.
                Directory.Delete(extractToPath, true);

                ExtractionCompleted?.Invoke(this, new DownloadProgressEventArgs(100, 100, Path.GetFileNameWithoutExtension(download.FilePath))
                {
                    Path = download.FilePath,
                    Feed = download.Feed
                });
            }
            catch (Exception ex)
            {
                // Every other failure in processing ends here. It is logged and reported to
                // listeners through ExtractionFailed, like an extraction error.
                _logger.LogError<ThunderCloudResFileManager>("Failed", ex);
                ExtractionFailed?.Invoke(this, new DownloadProgressEventArgs(0, 0, Path.GetFileNameWithoutExtension(download.FilePath))
                {
                    Path = download.FilePath,
                    Feed = download.Feed
                });
            }
            finally
            {
                // The finally block also runs after the early return on extraction failure, so
                // each increment in the handler is matched by one decrement.
                _numberOfFilesExtracting -= 1;
            }
        }

        /// <summary>
        /// Navigation feeds are always reported Installed without any file check. Every other
        /// supported type is checked by AreFeedFilesInstalled against its install path. A null path
        /// there means no file is found.
        /// </summary>
        private FeedInstallStatus IsFeedInstalled(Feed feed, Subscription sub)
        {
            // navigation feeds don't have a manifest so can't check the files
            if (feed.Type != FeedType.Navigation)
            {
                if (feed.Manifest == null || feed.Manifest.Files == null)
                {
                    return FeedInstallStatus.NotInstalled;
                }
            }

            switch (feed.Type)
            {
                case FeedType.Chart:
                case FeedType.Terrain:
                case FeedType.Postcodes:
                case FeedType.CustomDocument:
                case FeedType.UncategorisedFiles:
                case FeedType.VectorFiles:
                case FeedType.Overlays:
                case FeedType.SubscriptionDocuments:
                    {
                        string path = GetFeedInstallPath(feed);

                        return AreFeedFilesInstalled(feed, path);
                    }
                case FeedType.Navigation:
                    {
                        return FeedInstallStatus.Installed;
                    }
                default:
                    {
                        // Types outside the switch are logged to the console and treated as not
                        // installed.
                        Console.WriteLine("Unhandled feed {0} type {1}", feed, feed.Type);
                        return FeedInstallStatus.NotInstalled;
                    }
            }
        }
    }

    // =============================================================================
    // File: RemoteConfigService.cs
    // =============================================================================

    public class RemoteConfigService : IRemoteConfigService
    {
        private readonly IObbetixWebClient _webClient;
        private readonly IXmlSerialisationService _serialisationService;

        public RemoteConfigService(IObbetixWebClient webClient, IXmlSerialisationService serialisaionService)
        {
            _webClient = webClient;
            _serialisationService = serialisaionService;
        }

        /// <summary>
        /// The base URL is joined by plain concatenation, so it must end with a separator before
        /// "GetConfigSettings.ashx" is appended.
        /// </summary>
        public async Task<RemoteConfigDTO> GetConfig(string serviceBaseUrl, System.Threading.CancellationToken cancellationToken)
        {
            var uri = serviceBaseUrl + "GetConfigSettings.ashx";

            var webRequest = _webClient.CreateRequest(uri, null);
            // The response body is passed through ZipUtility.UnzipContent, and the resulting
            // string is what gets deserialised.
            var xmlDocument = ZipUtility.UnzipContent(await _webClient.SendRequest(webRequest, cancellationToken, null));

            var rootObject = _serialisationService.DeserialiseFromString<RemoteConfigSettingsDTO>(xmlDocument, true);

            // Only the Config part of the settings document is returned to the caller.
            return rootObject.Config;
        }
    }
}
