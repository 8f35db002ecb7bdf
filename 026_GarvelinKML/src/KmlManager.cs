/*
 * Keeps one process-wide set of KML overlay documents. It scans the overlay, subscription and
 * search directories for .kml and .kmz files, builds KmlFile objects from them, and stores them in
 * a main list plus separate hospital and landing-site lists. Loading waits in a background task
 * for the secrets service, then runs on a low-priority dispatch that adds and reads the files,
 * starts feed refresh and raises KmlWasRefreshed. Feeds registered through UpdateFeedRefreshTime
 * are re-downloaded by a one-second timer while the app is active. The main list is guarded by
 * locking the list itself, and the feed lists by _refreshLock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Secrets;
using Garvelin.Core;
using Garvelin.iOS.UpdateService;
using Garvelin.Threading;
using UIKit;

namespace Garvelin.KML
{
    /// <summary>
    /// Single instance, created by the static initializer of s_instance. All loading, lookup and
    /// feed refresh goes through Instance.
    /// </summary>
    public class KmlManager
    {
        /// <summary>
        /// Guards _autoRefreshFeedList and _feedsToRefresh. The timer thread and the load and
        /// unload paths all take it.
        /// </summary>
        readonly object _refreshLock = new object();
        TimeSpan refreshInterval = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Runs once, from the static field initializer. It builds the default style, makes sure
        /// the overlay and search directories exist, and resolves its services from UIContext.Actx.
        /// </summary>
        private KmlManager()
        {
            KmlFile.DefaultStyleIcon = UIImage.FromBundle(System.IO.Path.Combine("Images", "poi_greenmarkericon.png"));

            // The style id and the icon href are both DEFAULT_STYLE_ICON. AddStyle attaches this
            // one instance to every KmlFile this class adds.
            _defaultStyle = new KMLib.Style
            {
                Id = DEFAULT_STYLE_ICON,
                Lists = new List<KMLib.Style>()
            };

            var defaultIconStyle = new KMLib.IconStyle
            {
                Icon = new KMLib.Icon { href = DEFAULT_STYLE_ICON },
                scale = 0.75f
            };

            _defaultStyle.Lists.Add(defaultIconStyle);

            // Both directories are created up front, so that the scans in ReloadAllInner always
            // find a folder.
            if (!System.IO.Directory.Exists(DocumentManager.Instance.OverlaysDirectoryPath))
                System.IO.Directory.CreateDirectory(DocumentManager.Instance.OverlaysDirectoryPath);

            if (!System.IO.Directory.Exists(DocumentManager.Instance.SearchDirectoryPath))
                System.IO.Directory.CreateDirectory(DocumentManager.Instance.SearchDirectoryPath);

            _kmlFiles = new List<KmlFile>();
            _kmlFilesLandingSites = new List<KmlFile>();
            _kmlFilesHospitals = new List<KmlFile>();
            _autoRefreshFeedList = new List<KmlManager.FeedRefreshInfo>();
            _kmlDownloader = UIContext.Actx.GetService<IKmlDownloader>(false);
            _appLifecycle = UIContext.Actx.GetService<Components.Common.Services.IAppLifecycleEventsSource>(false);
            _taskLauncher = UIContext.Actx.GetService<Components.Common.Services.ITaskLauncherService>(false);
            _secretsService = UIContext.Actx.GetService<ISecretsService>(false);
            // Seeds the active flag from the current lifecycle state. After this, only the two
            // handlers below change it.
            _isAppActive = _appLifecycle.CurrentState == Components.Common.Services.AppLifecycleState.Activated;
            // The flag set by these handlers is read on the refresh timer's thread. While it is
            // false, RefreshFeedsAsync returns before touching any feed.
            _appLifecycle.Deactivated += OnAppDeactivated;
            _appLifecycle.Activated += OnAppActivated;
            SettingsManager.ListAllEnabled("KML");
        }

        private void OnAppActivated(object sender, EventArgs e)
        {
            _isAppActive = true;
        }

        private void OnAppDeactivated(object sender, EventArgs e)
        {
            _isAppActive = false;
        }

        internal const string DEFAULT_STYLE_ICON = "__DEFAULT";

        static KmlManager s_instance = new KmlManager();

        public static KmlManager Instance
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Returns every file under path, searched recursively, whose lower-cased name ends with
        /// extension. Files in subdirectories come before the directory's own files. A missing
        /// directory yields an empty list. For example, "Hospitals_North.KMZ" with extension ".kmz"
        /// and startsWith "Hospital" matches, because both sides are lower-cased.
        /// </summary>
        public static List<string> GetAllOverlays(string path, string extension, string startsWith = "")
        {
            if (!System.IO.Directory.Exists(path))
                return new List<string>();

            extension = extension.ToLower();
            if (!string.IsNullOrEmpty(startsWith))
                startsWith = startsWith.ToLower();

            var allPaths = new List<string>();

            // Recursive calls pass only the extension. So the startsWith filter applies just to
            // files directly in path, and files in subfolders match on extension alone.
            var directories = System.IO.Directory.GetDirectories(path);
            foreach (var directory in directories)
                allPaths.AddRange(GetAllOverlays(directory, extension));

            foreach (var file in System.IO.Directory.EnumerateFiles(path))
            {
                var name = System.IO.Path.GetFileName(file).ToLower();

                if (name.EndsWith(extension))
                    if (string.IsNullOrEmpty(startsWith) || (!string.IsNullOrEmpty(startsWith) && name.StartsWith(startsWith)))
                        allPaths.Add(file);
            }

            return allPaths;
        }

        /// <summary>
        /// Returns at once. The actual reload runs as a background task that polls the secrets
        /// service once a second until it reports prepared, then calls ReloadAllInner.
        /// </summary>
        public void ReloadAll()
        {
            _taskLauncher.LaunchTask(async () =>
            {
                Logging.Instance.LogInformation("Waiting to load KML..");

                while (!_secretsService.IsPrepared)
                {
                    await Task.Delay(1000);
                }

                Logging.Instance.LogInformation("Loading KML..");

                ReloadAllInner();
            }, Components.Common.TaskLaunchOption.Background);
        }

        /// <summary>
        /// Collects all candidate paths on the calling thread and empties the three lists. It then
        /// does the loading on a low-priority platform dispatch. Between the clear and that
        /// dispatch, readers see empty lists.
        /// </summary>
        private void ReloadAllInner()
        {
            var kmlPaths = GetAllOverlays(DocumentManager.Instance.OverlaysDirectoryPath, ".kml");
            kmlPaths.AddRange(GetAllOverlays(DocumentManager.Instance.SubscriptionOverlaysDirectoryPath, ".kml"));

            var kmzPaths = GetAllOverlays(DocumentManager.Instance.OverlaysDirectoryPath, ".kmz");
            kmzPaths.AddRange(GetAllOverlays(DocumentManager.Instance.SubscriptionOverlaysDirectoryPath, ".kmz"));

            var kmlPathsHospitals = GetAllOverlays(DocumentManager.Instance.SearchDirectoryPath, ".kml", "Hospital");
            var kmzPathsHospitals = GetAllOverlays(DocumentManager.Instance.SearchDirectoryPath, ".kmz", "Hospital");

            var kmlPathsLandingSites = GetAllOverlays(DocumentManager.Instance.SearchDirectoryPath, ".kml", "Landing");
            var kmzPathsLandingSites = GetAllOverlays(DocumentManager.Instance.SearchDirectoryPath, ".kmz", "Landing");

            lock (_kmlFiles)
                _kmlFiles.Clear();
            lock (_kmlFilesLandingSites)
                _kmlFilesLandingSites.Clear();
            lock (_kmlFilesHospitals)
                _kmlFilesHospitals.Clear();

            // The steps inside run in a fixed order: add plain KML files, expand archives, read
            // the main list, add and read the search files, start feed refresh, and finally raise
            // the update event with the overlay directory path.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Low, () =>
            {
                foreach (var kmlPath in kmlPaths)
                {
                    Console.WriteLine("Processing KML {0}", DocumentManager.StripPath(kmlPath));

                    // A file is added if it is marked always-loaded, is hidden from the layers
                    // toggle, or is enabled in the "KML" settings under its file name without
                    // extension.
                    if (KmlFile.ShouldAlwayBeLoaded(kmlPath) ||
                        KmlFile.ShouldBeHiddenFromLayersToggle(kmlPath) ||
                        SettingsManager.IsEnabled("KML", System.IO.Path.GetFileNameWithoutExtension(kmlPath)))
                    {
                        Console.WriteLine(" -> Adding KML {0}", DocumentManager.StripPath(kmlPath));

                        var kmlFile = KmlFile.FromPath(kmlPath, this);

                        if (kmlFile != null)
                            AddKmlFile(kmlFile);
                    }
                }

                ExpandKmzFiles(kmzPaths);

                // Reads every file then in the main list with initializing set. The hospital and
                // landing-site files added below are read later, by ReadLandingSitesAndHospitals.
                Read(true);

                // Search-directory KML files skip the settings check and go straight into their
                // own lists.
                foreach (var kmlPath in kmlPathsHospitals)
                {
                    var kmlFile = KmlFile.FromPath(kmlPath, this);

                    if (kmlFile != null)
                        AddHlsKmlFile(kmlFile, true);
                }


                foreach (var kmlPath in kmlPathsLandingSites)
                {
                    var kmlFile = KmlFile.FromPath(kmlPath, this);

                    if (kmlFile != null)
                        AddHlsKmlFile(kmlFile, false);
                }

                // These archives go through ExpandKmzFiles. That function applies the settings
                // filter and puts the resulting documents into the main list, not into the
                // hospital or landing-site lists.
                ExpandKmzFiles(kmzPathsHospitals);
                ExpandKmzFiles(kmzPathsLandingSites);

                ReadLandingSitesAndHospitals();

                // Each call creates a new one-second timer and stores it in _refreshTimer.
                StartRefreshingFeeds();

                FireKmlUpdatedEvent(DocumentManager.Instance.OverlaysDirectoryPath);
            });
        }

        /// <summary>
        /// Loads a single .kml or .kmz file into the main list. When a file marked DisableUnloading
        /// is already loaded, it is only made renderable again and loadedAction runs synchronously.
        /// Otherwise the work runs on a high-priority dispatch. The callback then also runs each
        /// time the file raises NetworkDataDownloaded. Passing enabled as true clears IsDisabled.
        /// Passing false leaves IsDisabled unchanged.
        /// </summary>
        public void LoadKml(string path, Action<KmlFile> loadedAction, bool enabled = false)
        {
            var kml = GetKmlByPath(path);

            if (kml != null && kml.DisableUnloading)
            {
                kml.IsRenderable = true;
                if (loadedAction != null)
                    loadedAction(kml);
                return;
            }

            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.High, () =>
            {
                // Uses the lookup made before dispatching. A file that is already loaded returns
                // here without calling loadedAction.
                if (kml != null)
                {
                    Console.WriteLine("****** Already loaded {0}", path);
                    return;
                }

                // The extension is compared in lower case. Any extension other than .kml and .kmz
                // does nothing and never calls loadedAction.
                string ext = System.IO.Path.GetExtension(path).ToLower();

                if (ext == ".kml")
                {
                    var kmlFile = KmlFile.FromPath(path, this);

                    if (kmlFile != null)
                    {
                        kmlFile.NetworkDataDownloaded += (s, e) =>
                        {
                            if (loadedAction != null)
                                loadedAction(kmlFile);
                        };

                        // AddKmlFile replaces any entry with the same Path, so reloading a path
                        // swaps in the new object. The file is added before Read(false) is called.
                        AddKmlFile(kmlFile);
                        kmlFile.Read(false);

                        if (enabled)
                            kmlFile.IsDisabled = false;

                        if (loadedAction != null)
                            loadedAction(kmlFile);
                    }
                }
                else if (ext == ".kmz")
                {
                    var kmlBytes = System.IO.File.ReadAllBytes(path);

                    // ExpandKmz adds the archive's document to the main list itself, through
                    // AddKmlFile with the archive path. A null result means extraction or
                    // processing failed, and in that case loadedAction is not called.
                    var kmlFile = ExpandKmz(path, kmlBytes, null);

                    if (kmlFile == null)
                        return;

                    kmlFile.NetworkDataDownloaded += (s, e) =>
                    {
                        if (loadedAction != null)
                            loadedAction(kmlFile);
                    };

                    kmlFile.Read(false);

                    if (enabled)
                        kmlFile.IsDisabled = false;

                    if (loadedAction != null)
                        loadedAction(kmlFile);
                }
            });
        }

        /// <summary>
        /// Files marked DisableUnloading stay in memory and are only hidden. Any other file is
        /// removed together with its children and its feed entries.
        /// </summary>
        public void UnloadKml(string path)
        {
            var kmlFile = GetKmlByPath(path);

            if (kmlFile != null)
            {
                if (kmlFile.DisableUnloading)
                {
                    kmlFile.IsRenderable = false;
                    return;
                }

                RemoveKml(kmlFile);
            }
        }

        /// <summary>
        /// Matches on the exact Path string, with no normalisation. The first match in list order
        /// is returned.
        /// </summary>
        public KmlFile GetKmlByPath(string path)
        {
            lock (_kmlFiles)
            {
                return _kmlFiles.FirstOrDefault(kmlFile => kmlFile.Path == path);
            }
        }

        KmlFile GetHlsKmlByPath(string path, bool isHospital)
        {
            if (isHospital)
                foreach (var kmlFile in _kmlFilesHospitals.Where(kmlFile => kmlFile.Path == path))
                    return kmlFile;
            else
                foreach (var kmlFile in _kmlFilesLandingSites.Where(kmlFile => kmlFile.Path == path))
                    return kmlFile;

            return null;
        }

        /// <summary>
        /// Depth-first. It removes the children before the file itself, then drops every refresh
        /// entry tied to that KmlFile from both the due list and the auto-refresh list.
        /// </summary>
        private void RemoveKml(KmlFile kmlFile)
        {
            for (var i = 0; i < kmlFile.Children.Count; i++)
                RemoveKml(kmlFile.Children[i]);

            lock (_kmlFiles)
            {
                // Removes only this file. Unloading a child leaves its parent chain in _kmlFiles.
                _kmlFiles.Remove(kmlFile);
            }

            lock (_refreshLock)
            {
                _feedsToRefresh?.RemoveAll(f => f.KmlFile == kmlFile);
                _autoRefreshFeedList.RemoveAll(f => f.KmlFile == kmlFile);
            }
        }

        /// <summary>
        /// For each archive path that passes the same filter as plain KML files, it reads the
        /// archive from disk and builds its document with no parent. It does not call Read on it.
        /// </summary>
        void ExpandKmzFiles(List<string> kmzPaths)
        {
            foreach (var kmzFile in kmzPaths)
            {
                System.Console.WriteLine("Processing KMZ {0}", DocumentManager.StripPath(kmzFile));

                if (KmlFile.ShouldAlwayBeLoaded(kmzFile) ||
                    KmlFile.ShouldBeHiddenFromLayersToggle(kmzFile) ||
                    SettingsManager.IsEnabled("KML", System.IO.Path.GetFileNameWithoutExtension(kmzFile)))
                {
                    var zipContents = CompressedFileHandler.ExtractZipToMemory(kmzFile);

                    var kmlFile = ProcessZipContent(kmzFile, zipContents, null);

                    if (kmlFile != null)
                    {
                        // Visibility follows the setting. Files hidden from the layers toggle are
                        // then forced to be enabled and renderable whatever the setting says.
                        kmlFile.IsDisabled = !SettingsManager.IsEnabled("KML", System.IO.Path.GetFileNameWithoutExtension(kmzFile));
                        if (KmlFile.ShouldBeHiddenFromLayersToggle(kmzFile))
                        {
                            kmlFile.IsDisabled = false;
                            kmlFile.IsRenderable = true;
                        }

                        Console.WriteLine(" -> Adding KMZ {0}", DocumentManager.StripPath(kmzFile));
                    }
                    else
                    {
                        Logging.Instance.LogError("Failed to load KMZ " + kmzFile);
                    }
                }
            }
        }

        /// <summary>
        /// Same result as ProcessZipContent, but it works from archive bytes in memory. Any
        /// exception from extraction or processing is logged, and null is returned.
        /// </summary>
        internal KmlFile ExpandKmz(string path, byte[] kmzBytes, KmlFile parentKmlFile)
        {
            using (var memoryStream = new System.IO.MemoryStream(kmzBytes))
            {
                try
                {
                    var zipContent = CompressedFileHandler.ExtractZipToMemory(memoryStream);
                    return ProcessZipContent(path, zipContent, parentKmlFile);
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError("KmlManager:ExpandKmz failed for " + path, ex.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Turns the archive entries into one KmlFile keyed by zipPath. Image entries are
        /// registered on it as icons under their entry names. Returns null for an empty archive,
        /// for an archive with no .kml entry, or if an exception is thrown.
        /// </summary>
        KmlFile ProcessZipContent(string zipPath, IDictionary<string, byte[]> zipContent, KmlFile parentKmlFile)
        {
            try
            {
                if (zipContent.Count > 0)
                {
                    KmlFile kmlFile = null;

                    var images = new List<string>();

                    foreach (var name in zipContent.Keys)
                    {
                        switch (System.IO.Path.GetExtension(name).ToLower())
                        {
                            case ".kml":
                                // Every .kml entry uses the same zipPath. So a second .kml entry
                                // in one archive finds the first through AddKmlFile's path lookup
                                // and reloads it with its own text, instead of adding a new
                                // document. Which text ends up in the document depends on the
                                // order of the keys.
                                kmlFile = AddKmlFile(System.Text.Encoding.UTF8.GetString(zipContent[name]), parentKmlFile, zipPath);
                                break;
                            case ".jpg":
                            case ".jpeg":
                            case ".gif":
                            case ".png":
                            case ".bmp":
                                images.Add(name);
                                break;
                            default:
                                break;
                        }
                    }

                    // Icons are only attached once a document exists. If there is none, the images
                    // in the archive are ignored.
                    if (kmlFile != null)
                    {
                        foreach (var name in images)
                        {
                            kmlFile.AddIcon(name, UIImage.LoadFromData(Foundation.NSData.FromArray(zipContent[name])));
                        }
                    }

                    return kmlFile;
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError(string.Format("Failed to process zip contents for {0}", zipPath), ex);
            }
            return null;
        }

        /// <summary>
        /// Creates a KmlFile from KML text, or reuses the one already stored under path. A reused
        /// entry is reloaded in place, and the existing instance is returned. If path is left null,
        /// an entry whose Path is also null is reused. If the constructor throws, the error is
        /// logged and null is returned, and nothing is added.
        /// </summary>
        internal KmlFile AddKmlFile(string kml, KmlFile parent, string path = null)
        {
            KmlFile kmlFile = null;

            lock (_kmlFiles)
            {
                kmlFile = _kmlFiles.Where(k => k.Path == path).FirstOrDefault();
                if (kmlFile != null)
                {
                    kmlFile.ReloadKml(kml);
                    return kmlFile;
                }

                try
                {
                    kmlFile = new KmlFile(kml, this, parent)
                    {
                        Path = path
                    };

                    kmlFile.AddStyle(_defaultStyle);

                    _kmlFiles.Add(kmlFile);
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError("KmlFile.AddKmlFile " + ex.Message);
                }
            }

            return kmlFile;
        }

        /// <summary>
        /// Replaces the first entry with the same Path, if there is one. The new file goes to the
        /// end of the list, so a replaced file changes position.
        /// </summary>
        private void AddKmlFile(KmlFile kmlFile)
        {
            lock (_kmlFiles)
            {
                var existing = _kmlFiles.Where(k => k.Path == kmlFile.Path).FirstOrDefault();
                if (existing != null)
                {
                    _kmlFiles.Remove(existing);
                    existing = null;
                }
                kmlFile.AddStyle(_defaultStyle);

                _kmlFiles.Add(kmlFile);
            }
        }

        /// <summary>
        /// Appends without checking for duplicates. Adding the same search file twice therefore
        /// lists its placemarks twice in the nearest-site queries.
        /// </summary>
        internal void AddHlsKmlFile(KmlFile kmlFile, bool isHospital)
        {
            kmlFile.AddStyle(_defaultStyle);

            if (isHospital)
                lock (_kmlFilesHospitals)
                {
                    _kmlFilesHospitals.Add(kmlFile);
                }
            else
                lock (_kmlFilesLandingSites)
                {
                    _kmlFilesLandingSites.Add(kmlFile);
                }
        }

        /// <summary>
        /// Removes only this instance. Unlike RemoveKml, it leaves children and feed refresh
        /// entries in place.
        /// </summary>
        internal void RemoveKmlFile(KmlFile kmlFile)
        {
            lock (_kmlFiles)
            {
                _kmlFiles.Remove(kmlFile);
            }
        }

        /// <summary>
        /// Holds the main list lock for the whole pass. Other code that locks _kmlFiles waits until
        /// every file has been read.
        /// </summary>
        public void Read(bool initializing = false)
        {
            lock (_kmlFiles)
            {
                for (var i = 0; i < _kmlFiles.Count; i++)
                {
                    var kml = _kmlFiles[i];
                    Console.WriteLine("Reading KML {0}", Garvelin.IO.FileHelper.ShortPath(kml.Path));
                    kml.Read(initializing);
                }
            }
        }

        /// <summary>
        /// Registers a feed, or updates one, keyed by URL. A new entry is first due interval
        /// seconds after refreshTime. For example, refreshTime 12:00:00 with interval 60 gives
        /// 12:01:00. An existing entry takes refreshTime exactly as passed and keeps its original
        /// KmlFile.
        /// </summary>
        public void UpdateFeedRefreshTime(KmlFile kmlFile, float interval, string url, DateTime refreshTime)
        {
            lock (_refreshLock)
            {
                var existing = _autoRefreshFeedList.FirstOrDefault(f => f.Url == url);

                if (existing != null)
                {
                    existing.Interval = interval;
                    existing.Url = url;
                    existing.RefreshTime = refreshTime;
                }
                else
                {
                    _autoRefreshFeedList.Add(new FeedRefreshInfo(kmlFile, interval, url, refreshTime.AddSeconds(interval)));
                }
            }
        }

        void StartRefreshingFeeds()
        {
            // The timer fires every second from the start and blocks its pool thread until all due
            // feeds finish. A tick that finds the previous one still running returns at once.
            _refreshTimer = new System.Threading.Timer(_ =>
            {
                if (!System.Threading.Monitor.TryEnter(_refreshTickLock))
                    return;
                try
                {
                    RefreshFeedsAsync(null).Wait();
                }
                finally
                {
                    System.Threading.Monitor.Exit(_refreshTickLock);
                }
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Does nothing while the app is inactive or no feed is due. A feed is due once
        /// DateTime.Now reaches its RefreshTime. The due feeds are downloaded concurrently, and
        /// NetworkLinkAction is invoked with null after they all finish.
        /// </summary>
        async Task RefreshFeedsAsync(object state)
        {
            try
            {
                if (!_isAppActive)
                    return;

                List<FeedRefreshInfo> feedsToRefresh;

                lock (_refreshLock)
                {
                    if (_autoRefreshFeedList.Count == 0)
                        return;

                    // Determine which feeds are due for refresh
                    _feedsToRefresh = _autoRefreshFeedList
                        .Where(feed => DateTime.Now >= feed.RefreshTime)
                        .ToList();

                    if (!_feedsToRefresh.Any())
                        return;

                    // The downloads iterate this copy. RemoveKml and the removal after repeated
                    // failures can then change _feedsToRefresh and _autoRefreshFeedList under the
                    // lock while downloads are still running.
                    feedsToRefresh = _feedsToRefresh.ToList();
                }

                // Perform concurrent refreshing of due feeds
                await Task.WhenAll(feedsToRefresh.Select(feed => RefreshFeedAsync(feed)));

                NetworkLinkAction?.Invoke(null);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during feed refresh: " + ex.Message);
                Logging.Instance.LogError("Error during feed refresh", ex);
            }
        }


        /// <summary>
        /// Catches its own failures so that one failing feed does not fail the whole WhenAll round.
        /// It updates the entry's timing fields without taking _refreshLock.
        /// </summary>
        async Task RefreshFeedAsync(FeedRefreshInfo feedToRefresh)
        {
            try
            {
                Console.WriteLine("Refreshing feed: " + feedToRefresh.Url);

                await _kmlDownloader.DownloadKmlFileAsync(feedToRefresh.Url, feedToRefresh.KmlFile);

                // Successfully refreshed, reset failed attempts and update the refresh time
                feedToRefresh.FailedAttempts = 0;
                feedToRefresh.RefreshTime = DateTime.Now.AddSeconds(feedToRefresh.Interval);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error refreshing feed " + feedToRefresh.Url + ": " + ex.Message);

                // Failed to refresh, increment failed attempts and adjust the refresh time
                feedToRefresh.FailedAttempts++;
                // The retry delay grows by 20 seconds per consecutive failure, capped at 120
                // extra. With an interval of 30 seconds, the first failure gives 50, the second
                // 70, the third 90, the fourth 110. The fifth failure sets 130 and then removes
                // the feed.
                feedToRefresh.RefreshTime = DateTime.Now.AddSeconds(feedToRefresh.Interval + Math.Min(feedToRefresh.FailedAttempts * 20, 120));

                // Remove from auto-refresh list after 5 failed attempts
                if (feedToRefresh.FailedAttempts >= 5)
                {
                    lock (_refreshLock)
                    {
                        _autoRefreshFeedList.Remove(feedToRefresh);
                        Logging.Instance.LogError("Feed removed from auto refresh: " + feedToRefresh.Url);
                    }
                }
            }
        }

        /// <summary>
        /// Reads every hospital and landing-site file without taking the list locks.
        /// </summary>
        public void ReadLandingSitesAndHospitals()
        {
            foreach (var kmlFile in _kmlFilesLandingSites)
                kmlFile.Read();

            foreach (var kmlFile in _kmlFilesHospitals)
                kmlFile.Read();
        }

        /// <summary>
        /// Returns the live list, not a copy. Code that iterates it should lock it, as
        /// GetPlacemarkAltitudeFromLocation does, or use KmlFilesSnapshot.
        /// </summary>
        public IList<KmlFile> KmlFiles
        {
            get { return _kmlFiles; }
        }

        public IList<KmlFile> KmlFilesSnapshot
        {
            get
            {
                lock (_kmlFiles)
                {
                    return _kmlFiles.ToList(); // Create a copy of the list
                }
            }
        }

        /// <summary>
        /// Documents with no ParentKmlFile, that is, top-level files as opposed to their children.
        /// The result is a new list.
        /// </summary>
        public IList<KmlFile> RootKmlFiles
        {
            get
            {
                lock (_kmlFiles)
                {
                    return _kmlFiles.Where(k => k.ParentKmlFile == null).ToList();
                }
            }
        }

        /// <summary>
        /// Filters on the root-level disabled and renderable checks of each KmlFile. The result is
        /// a copy taken under the list lock.
        /// </summary>
        public IList<KmlFile> GetKmlFilesForRendering()
        {
            lock (_kmlFiles)
            {
                return _kmlFiles.Where(kf => !kf.IsRootDisabled() && kf.IsRootRenderable()).ToList();
            }
        }

        public IList<KmlFile> GetKmlFilesForObstacleWarnings()
        {
            lock (_kmlFiles)
            {
                return _kmlFiles.Where(k => k.ObstacleWarnings).ToList();
            }
        }

        readonly KMLib.Style _defaultStyle;

        internal KMLib.Style DefaultStyle { get { return _defaultStyle; } }

        List<KmlFile> _kmlFiles;
        List<KmlFile> _kmlFilesHospitals;
        List<KmlFile> _kmlFilesLandingSites;

        List<FeedRefreshInfo> _autoRefreshFeedList;
        List<FeedRefreshInfo> _feedsToRefresh;

        /// <summary>
        /// Mutable timing state for one refreshed feed. FailedAttempts starts at 0, is reset on
        /// success and is raised on each failure by RefreshFeedAsync.
        /// </summary>
        public class FeedRefreshInfo
        {
            public KmlFile KmlFile { get; set; }
            public float Interval { get; set; }
            public string Url { get; set; }
            public DateTime RefreshTime { get; set; }
            public int FailedAttempts { get; set; }

            public FeedRefreshInfo(KmlFile kmlFile, float interval, string url, DateTime refreshTime)
            {
                KmlFile = kmlFile;
                Interval = interval;
                Url = url;
                RefreshTime = refreshTime;
            }
        }

        /// <summary>
        /// Rebuilt from disk on every read. It covers the overlay and subscription directories for
        /// both extensions, by case-insensitive suffix match, and does not include the search
        /// directory.
        /// </summary>
        public IList<string> Paths
        {
            get
            {
                var allPaths = GetAllOverlays(DocumentManager.Instance.OverlaysDirectoryPath, ".kml");
                allPaths.AddRange(GetAllOverlays(DocumentManager.Instance.OverlaysDirectoryPath, "kmz"));
                allPaths.AddRange(GetAllOverlays(DocumentManager.Instance.SubscriptionOverlaysDirectoryPath, "kml"));
                allPaths.AddRange(GetAllOverlays(DocumentManager.Instance.SubscriptionOverlaysDirectoryPath, "kmz"));
                return allPaths;
            }
        }

        /// <summary>
        /// Collects placemarks and their shapes from every file flagged for obstacle warnings. Each
        /// file appends to the two shared lists, which are passed by ref. The list of files is a
        /// snapshot, so files added during the scan are not checked.
        /// </summary>
        public IList<KMLib.Feature.Placemark> GetObstaclesInPath(Location currentLocation, Distance currentAltitude, Bearing bearing, Speed speed, out IList<IList<PointF>> obstacleShapes)
        {
            IList<KMLib.Feature.Placemark> matchingPlacemarks = new List<KMLib.Feature.Placemark>(32);
            obstacleShapes = new List<IList<PointF>>(32);

            var kmlFiles = GetKmlFilesForObstacleWarnings();

            foreach (var kmlFile in kmlFiles)
                kmlFile.GetObstaclesInPath(currentLocation, currentAltitude, bearing, speed, ref matchingPlacemarks, ref obstacleShapes);

            return matchingPlacemarks;
        }

        /// <summary>
        /// A KMLImages folder under the platform's internet cache folder. The path is recomputed on
        /// each access.
        /// </summary>
        public static string KmlImageCachePath { get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), "KMLImages"); } }

        /// <summary>
        /// Deletes the whole cache folder, including everything in it. When the folder is absent,
        /// it does nothing.
        /// </summary>
        public void ClearCachedImages()
        {
            if (System.IO.Directory.Exists(KmlImageCachePath))
                System.IO.Directory.Delete(KmlImageCachePath, true);
        }

        internal void FireKmlUpdatedEvent(string path)
        {
            if (KmlWasRefreshed != null)
                KmlWasRefreshed(this, new EventArgs<string>(path));
        }

        /// <summary>
        /// Static, so handlers stay attached for the life of the process. The event argument
        /// carries the directory or file path that was refreshed.
        /// </summary>
        public static event EventHandler<EventArgs<string>> KmlWasRefreshed;

        /// <summary>
        /// Keeps list sorted by ascending distance and at most maxResultCount long. A new element
        /// goes before the first element at the same or a greater distance. For example, with max 3
        /// and distances 1, 4, 9, adding 5 gives 1, 4, 5, 9, and the trim then leaves 1, 4, 5. The
        /// first element is always added, whatever maxResultCount is.
        /// </summary>
        private bool InsertIntoListByDistance(List<PlacemarkArrayElement> list, KMLib.Feature.Placemark placemark, Location loc, int maxResultCount)
        {
            var inserted = false;

            var distance = CalculationService.DistanceBetween(loc, new Location(placemark.Point.Latitude, placemark.Point.Longitude));

            var e = new PlacemarkArrayElement();
            e.Distance = distance;
            e.Placemark = placemark;

            if (list.Count == 0)
            {
                list.Add(e);

                inserted = true;
            }
            else
            {
                // The list grows to maxResultCount plus one at most before the trim below. So once
                // the list is full, an element farther than all the others is inserted at the end
                // and immediately removed again.
                if (list.Count <= maxResultCount ||
                    (list.Count > maxResultCount && list[list.Count - 1].Distance > distance))
                {
                    var i = 0;
                    for (i = 0; i < list.Count; i++)
                        if (list[i].Distance >= distance)
                            break;

                    list.Insert(i, e);

                    inserted = true;

                    if (list.Count > maxResultCount)
                        list.RemoveAt(list.Count - 1);
                }
            }

            return inserted;
        }

        /// <summary>
        /// Scans every placemark in every hospital file, without taking locks, and keeps the
        /// nearest ones in ascending order of distance. Each placemark must have a Point, because
        /// the distance is computed from its coordinates.
        /// </summary>
        public List<PlacemarkArrayElement> GetNearestHospitals(Location currentLocation, int maxResultCount)
        {
            var list = new List<PlacemarkArrayElement>();

            foreach (var kml in _kmlFilesHospitals)
            {
                foreach (var placemark in kml.Placemarks)
                {
                    InsertIntoListByDistance(list, placemark, currentLocation, maxResultCount);
                }
            }

            return list;
        }

        /// <summary>
        /// Same nearest-first selection as GetNearestHospitals, but over the landing-site files.
        /// </summary>
        public List<PlacemarkArrayElement> GetNearestLandingSites(Location currentLocation, int maxResultCount)
        {
            var list = new List<PlacemarkArrayElement>();

            foreach (var kml in _kmlFilesLandingSites)
            {
                foreach (var placemark in kml.Placemarks)
                {
                    InsertIntoListByDistance(list, placemark, currentLocation, maxResultCount);
                }
            }

            return list;
        }

        /// <summary>
        /// Finds the first placemark, in main-list order, within 0.035 degrees of loc in both
        /// latitude and longitude, and returns its altitude rounded up to whole meters. For
        /// example, latitude 10.00 matches a placemark at 10.03 but not one at 10.04. The LookAt
        /// altitude is preferred. The point altitude is used when there is no LookAt or it rounds
        /// to 0.
        /// </summary>
        public bool GetPlacemarkAltitudeFromLocation(Location loc, out Distance altitude)
        {
            var result = false;

            altitude = Distance.FromMeters(0);

            try
            {
                // KmlFiles returns _kmlFiles, so this takes the same lock that the add, remove and
                // read methods use.
                lock (KmlFiles)
                {
                    foreach (var kmlFile in KmlFiles)
                    {
                        lock (kmlFile.Placemarks)
                        {
                            foreach (var placemark in kmlFile.Placemarks)
                            {
                                if (placemark?.Point == null)
                                    continue;

                                if (Math.Abs(placemark.Point.Latitude - loc.Latitude) < 0.035 && Math.Abs(placemark.Point.Longitude - loc.Longitude) < 0.035)
                                {
                                    if (placemark.LookAt != null)
                                    {
                                        altitude = Distance.FromMeters((float)Math.Ceiling(placemark.LookAt.altitude));
                                    }

                                    if (altitude.Metres == 0)
                                    {
                                        altitude = Distance.FromMeters((float)Math.Ceiling(placemark.Point.Altitude));
                                    }

                                    result = true;
                                    break;
                                }
                            }
                        }

                        // Exits the outer loop as well, so later files cannot override the first
                        // match.
                        if (result)
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error on index " + ex.Message);
            }

            return result;
        }

        readonly Garvelin.Components.Common.Services.IAppLifecycleEventsSource _appLifecycle;

        /// <summary>
        /// Holding this lock marks a tick as running, so that the next tick can skip instead of
        /// stacking.
        /// </summary>
        System.Threading.Timer _refreshTimer;
        readonly object _refreshTickLock = new object();
        bool _isAppActive;

        readonly IKmlDownloader _kmlDownloader;
        private readonly Garvelin.Components.Common.Services.ITaskLauncherService _taskLauncher;
        private readonly ISecretsService _secretsService;

        /// <summary>
        /// Checks the main list only. Hospital and landing-site files never count as loaded here.
        /// </summary>
        public bool IsLoaded(string path)
        {
            return GetKmlByPath(path) != null;
        }

        /// <summary>
        /// A public field rather than an event. It is called with null after each refresh round
        /// that downloaded at least one due feed.
        /// </summary>
        public Action<KmlFile> NetworkLinkAction;
    }
}
