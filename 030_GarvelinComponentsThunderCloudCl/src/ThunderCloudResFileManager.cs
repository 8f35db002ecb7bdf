/*
 * Installs downloaded feed archives. The constructor subscribes to the download manager's
 * DownloadCompleted event, and each completed download is counted as extracting and processed on a
 * background task. Processing registers demo chart feeds with the demo data manager, extracts the
 * zip into a temporary folder, deletes the archive and moves the contents into a directory chosen
 * by feed type. Progress and outcome are reported through the Extraction events, and each
 * installed chart folder raises ChartInstallationCompleted. The extracting counter rises when a
 * download completes and falls when its processing ends.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using OBBETIX.Standard.RESTServices.Extensions;
using Talnotix.Core;
using Garvelin.Components.Common;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class ThunderCloudResFileManager : IThunderCloudResFileManager
    {
        #region Fields

        private readonly IThunderCloudDemoDataManager _demoDataManager;
        private readonly IThunderCloudResFileHandler _fileHandler;
        private readonly ITalnotixSettingsManager _settingsManager;
        private readonly ITalnotixLogManager _logger;

        /// <summary>
        /// Number of downloads whose processing has started but not yet ended; read through
        /// NumberOfFilesExtracting.
        /// </summary>
        private int _numberOfFilesExtracting;

        #endregion

        #region Constructors

        /// <summary>
        /// The download manager is not stored; only its DownloadCompleted event is subscribed to,
        /// so downloads it completes after construction are processed here.
        /// </summary>
        public ThunderCloudResFileManager(
            IThunderCloudDownloadManager downloadManager,
            IThunderCloudDemoDataManager demoDataMamanger,
            IThunderCloudResFileHandler fileHandler,
            ITalnotixSettingsManager settingsManager,
            ITalnotixLogManager logger)
        {
            _demoDataManager = demoDataMamanger;
            _fileHandler = fileHandler;
            _settingsManager = settingsManager;
            _logger = logger;
            downloadManager.DownloadCompleted += DownloadManager_DownloadCompleted;
        }

        #endregion


        #region Properties

        public int NumberOfFilesExtracting
        {
            get { return _numberOfFilesExtracting; }
        }

        #endregion


        #region Events

        public event EventHandler<DownloadProgressEventArgs> ExtractionBegan;
        public event EventHandler<DownloadProgressEventArgs> ExtractionProgressed;
        public event EventHandler<DownloadProgressEventArgs> ExtractionCompleted;
        public event EventHandler<DownloadProgressEventArgs> ExtractionFailed;
        public event EventHandler<ChartInstallationEventArgs> ChartInstallationCompleted;

        #endregion


        #region Methods

        private void DownloadManager_DownloadCompleted(object sender, DownloadEventArgs args)
        {
            Download download = args.Download;
            // Incremented before the task starts, so the count includes this download as soon as
            // the handler returns; ProccessDownloadedFeed's finally block decrements it.
            _numberOfFilesExtracting++;
            // Runs in the background so the download manager's event is not held up; failures are
            // logged and reported through ExtractionFailed inside ProccessDownloadedFeed.
            Task.Run(() => ProccessDownloadedFeed(download));
        }

        /// <summary>
        /// Performs the full install for one download; exceptions from the install steps are logged
        /// by the outer catch and reported as ExtractionFailed rather than left on the background
        /// task.
        /// </summary>
        private async Task ProccessDownloadedFeed(Download download)
        {
            try
            {
                bool isDemoChart = false;
                // A demo chart feed is added to the demo data manager and later installed under
                // its demo charts directory instead of the configured charts directory.
                if (_demoDataManager.IsDemoChartFeed(download.Feed))
                {
                    _demoDataManager.AddFeed(download.Feed);
                    Console.WriteLine("Processing demo feed: {0}", download.Feed.Name);
                    isDemoChart = true;
                }

                // Progress is a value out of 100, starting at 0, labelled with the download's file
                // name without extension.
                ExtractionBegan?.Invoke(this, new DownloadProgressEventArgs(0, 100, Path.GetFileNameWithoutExtension(download.FileName)) { Feed = download.Feed });

                // The temporary folder is the system temp path, the file name without extension
                // and a "_tmp" suffix; for example "north.zip" extracts to "<temp>/north_tmp".
                string extractToPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(download.FileName)) + "_tmp";
                Directory.CreateDirectory(extractToPath);

                string zipPath = download.FilePath;

                try
                {
                    // The callback's path argument is ignored; each progress event carries the
                    // archive path and feed, with percentComplete as the value out of 100.
                    await _fileHandler.ExtractZipToPath(download.FilePath, extractToPath,
                        (path, percentComplete) =>
                            ExtractionProgressed?.Invoke(this,
                                new DownloadProgressEventArgs(percentComplete, 100,
                                        Path.GetFileNameWithoutExtension(zipPath))
                                    { Path = download.FilePath, Feed = download.Feed }));
                }
                catch
                {
                    // A failed extraction raises ExtractionFailed and ends processing, so the
                    // archive is kept and nothing extracted is moved.
                    ExtractionFailed?.Invoke(this, new DownloadProgressEventArgs(0, 0, Path.GetFileNameWithoutExtension(zipPath)) { Path = download.FilePath, Feed = download.Feed });
                    return;
                }

                // Reached only after extraction succeeded, so the zip is removed before its
                // contents are moved into place.
                File.Delete(download.FilePath);

                // The feed type picks the destination; apart from Chart, each branch moves the
                // whole temporary folder's content into a single settings directory.
                switch (download.Feed.Type)
                {
                    case SubscriptionInfo.FeedType.Chart:
                        // Chart archives must contain a "Charts" folder; if it is absent,
                        // GetDirectories throws and the outer catch logs it and raises ExtractionFailed.
                        foreach (string chartDirectory in Directory.GetDirectories(Path.Combine(extractToPath, "Charts")))
                        {
                            // Each chart subfolder keeps its own name under the demo or configured
                            // charts directory; for example Charts/Area1 goes to
                            // <ChartsDirectory>/Area1.
                            string targetChartDirectory = Path.Combine(isDemoChart ? _demoDataManager.DemoChartsDirectoryPath : _settingsManager.ChartsDirectory, Path.GetFileName(chartDirectory));
                            // An existing installation of the same chart is deleted recursively
                            // first, so the new one replaces it rather than merging with it.
                            if (Directory.Exists(targetChartDirectory))
                            {
                                Directory.Delete(targetChartDirectory, true);
                            }
                            DirectoryHelper.MoveDirectoriesAndFilesInDirectory(chartDirectory, targetChartDirectory);
                            ChartInstallationCompleted?.Invoke(this, new ChartInstallationEventArgs(targetChartDirectory));
                        }
                        break;
                    case SubscriptionInfo.FeedType.Terrain:
                        // Unlike the Postcodes branch, the terrain directory is not created here
                        // before moving.
                        DirectoryHelper.MoveFilesInDirectory(extractToPath, _settingsManager.TerrainDirectory); //Terrain files do not have directories
                        break;
                    case SubscriptionInfo.FeedType.Postcodes:
                        if (!Directory.Exists(_settingsManager.PostcodesDirectory))
                        {
                            Directory.CreateDirectory(_settingsManager.PostcodesDirectory);
                        }
                        DirectoryHelper.MoveFilesInDirectory(extractToPath, _settingsManager.PostcodesDirectory);
                        break;
                    // Custom documents and uncategorised files both go to the user data directory.
                    case SubscriptionInfo.FeedType.CustomDocument:
                        DirectoryHelper.MoveDirectoriesAndFilesInDirectory(extractToPath, _settingsManager.UserDataDirectory);
                        break;
                    case SubscriptionInfo.FeedType.UncategorisedFiles:
                        DirectoryHelper.MoveDirectoriesAndFilesInDirectory(extractToPath, _settingsManager.UserDataDirectory);
                        break;
                    case SubscriptionInfo.FeedType.VectorFiles:
                        DirectoryHelper.MoveDirectoriesAndFilesInDirectory(extractToPath, _settingsManager.VectorDataDirectory);
                        break;
                    case SubscriptionInfo.FeedType.Overlays:
                        DirectoryHelper.MoveDirectoriesAndFilesInDirectory(extractToPath, _settingsManager.SubscriptionOverlaysDirectory);
                        break;
                    case SubscriptionInfo.FeedType.SubscriptionDocuments:
                        DirectoryHelper.MoveDirectoriesAndFilesInDirectory(extractToPath, _settingsManager.SubscriptionDocumentsDirectory);
                        break;
                    // An unknown feed type throws into the outer catch, which logs it and raises
                    // ExtractionFailed; by then the archive has already been deleted.
                    default:
                        throw new NotSupportedException("Unsupported feed type: " + download.Feed.Type);
                }

                // The temporary folder is removed only after a successful move; an exception
                // thrown earlier skips this line.
                Directory.Delete(extractToPath, true);

                // Completion reports 100 of 100; the label here comes from FilePath, whereas
                // ExtractionBegan used FileName.
                ExtractionCompleted?.Invoke(this,
                    new DownloadProgressEventArgs(100, 100, Path.GetFileNameWithoutExtension(download.FilePath))
                        { Path = download.FilePath, Feed = download.Feed });
            }
            catch (Exception ex)
            {
                _logger.LogError<ThunderCloudResFileManager>("Failed", ex);
                ExtractionFailed?.Invoke(this, new DownloadProgressEventArgs(0, 0, Path.GetFileNameWithoutExtension(download.FilePath)) { Path = download.FilePath, Feed = download.Feed });
            }
            finally
            {
                // Runs after success, after the early return on a failed extraction and after the
                // outer catch, so the count falls once for each processed download.
                _numberOfFilesExtracting--;
            }
        }

        #endregion
    }
}
