/*
 * Keeps the app's in-memory list of documents in step with the server's per-user filesets and the
 * local data folders, and moves files between them. A sync goes through a one-shot timer, rebuilds
 * the list from the server reply and from disk, sets each document's status, then starts the
 * delete pass, queues downloads and uploads, and starts the share and rename passes. Downloads and
 * uploads share one concurrency limit, MaxSimultaneousDownloads. Items beyond that limit wait in
 * queues and are promoted as active ones finish. Lists and queues are guarded by locking the
 * collections themselves, and results are reported through events, often from background threads.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Domain;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Garvelin.Common;
using Garvelin.Components.Authentication;
using Garvelin.Components.Storage.Queues;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Components.Common.Services;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Common.IO;
using Garvelin.Threading;
using ICSharpCode.SharpZipLib.Zip;
using UIKit;
using Whiteboard = Garvelin.ThunderCloud.Client.Whiteboard;

namespace Garvelin.Core
{
	/// <summary>
	/// Only Instance is ever created, through the private constructor. Every caller therefore
	/// shares the same document list, queues, failure counters and event subscribers.
	/// </summary>
	public class DocumentManager
	{
        /// <summary>
        /// Launch option handed to the task launcher for sync work, downloads, the resync delay and
        /// route uploads; the LaunchTask call inside Upload is made without it.
        /// </summary>
        const TaskLaunchOption TASK_LAUNCH_OPTION = TaskLaunchOption.Background;

		/// <summary>
		/// Built by the static initializer the first time the class is touched. UIContext.Actx must
		/// already be able to supply the four services the constructor requests, and
		/// SettingsManager must already give a DataDirectory for the delete queue's folder.
		/// </summary>
		public static readonly DocumentManager Instance = new DocumentManager();

		/// <summary>
		/// File name of the shared current route. CheckForNewRoute looks for it in
		/// LocalRoutesDirectory, while UploadRouteInner reads it from DataDirectory and also uses
		/// it as the zip entry name.
		/// </summary>
		const string CURRENT_SHARED_ROUTE_NAME = "CurrentRoute.gpx";
		/// <summary>
		/// Every size check in this class compares with &lt;, so a file of exactly this many bytes
		/// already counts as too big. AddDocumentsInFolder marks such a file TooBig, and
		/// UploadUserFile, UploadRouteInner and UploadFlightLog refuse it.
		/// </summary>
		public const Int64 MAX_UPLOAD_SIZE = 157286400;// 150 * 1024 * 1024;
		/// <summary>
		/// Per-session cap on failed uploads of one RelativeFile. QueueAllForUpload skips a file
		/// once its count in _sessionUploadFails is &gt;= this value, so with 2 the file stops
		/// being queued automatically after its second failure. Direct AddUpload calls do not check
		/// the count.
		/// </summary>
		public const Int64 MAX_UPLOAD_FAIL_COUNT = 2;

		/// <summary>
		/// Values for SettingsManager.SyncFlightLogsDuration. Only "Days" is tested:
		/// FillFromFilesets then skips flight logs whose server Updated time is more than 7 days
		/// old. Any other value, "All" included, keeps every flight log.
		/// </summary>
		public const string FLIGHTLOG_SYNC_DURATION_DAYS = "Days";
		public const string FLIGHTLOG_SYNC_DURATION_ALL = "All";

		/// <summary>
		/// Master list of every known document, both server and local. The list object itself is
		/// the lock for all reads and writes, and FillFromFilesets sorts it at the end with
		/// Document's own ordering.
		/// </summary>
		readonly List<Document> _documents = new List<Document>();
		/// <summary>
		/// Counts failed uploads per Document.RelativeFile for the life of this singleton.
		/// HandleUploadDataCompleted increments it only when an error is reported, not on a plain
		/// cancel. Nothing in this class removes entries.
		/// </summary>
		readonly Dictionary<string, int> _sessionUploadFails = new Dictionary<string, int>();

		/// <summary>
		/// _needResync is set to true if a request to synchronise is made 
		/// while synchronisation is in progress
		/// </summary>
		bool _needResync;
		/// <summary>
		/// Guards _needResync and the _syncNow reset made when a request arrives mid-sync. The only
		/// nested use takes it inside _syncLock.
		/// </summary>
		object _needResyncLock;
		/// <summary>
		/// Guards _syncInProgress and _syncNow while SynchroniseDocumentsInner decides whether to
		/// start a new sync or to flag a resync.
		/// </summary>
		object _syncLock;
		/// <summary>
		/// True while a launched sync action is running; it is cleared at the end of that action,
		/// after GetUserFilesetsAsync has been called. A request arriving meanwhile sets
		/// _needResync instead of starting a second pass.
		/// </summary>
		bool _syncInProgress;
		/// <summary>
		/// Set when a request finds no sync running, telling that same call to launch one. It is
		/// read after _syncLock is released, and cleared again under the lock before launching.
		/// </summary>
		bool _syncNow;

		/// <summary>
		/// Downloads waiting for a free slot, in arrival order; FinishAndDownloadAnother moves them
		/// into _activeDownloads.
		/// </summary>
		readonly Queue<DocumentDownload> _queuedDownloads;
		/// <summary>
		/// Downloads currently running. AddDownload and FinishAndDownloadAnother add to this list
		/// only after checking its count against MaxSimultaneousDownloads.
		/// </summary>
		readonly List<DocumentDownload> _activeDownloads;
		/// <summary>
		/// Uploads that found the active list full. Upload promotes one of them each time an active
		/// upload ends.
		/// </summary>
		readonly Queue<DocumentUpload> _queuedUploads;
		/// <summary>
		/// Uploads handed to Upload. Each one is removed when its UploadUserFile call finishes, or
		/// at once if the user is logged out.
		/// </summary>
		readonly List<DocumentUpload> _activeUploads;
		/// <summary>
		/// Documents to share on the server. ShareAll drains this queue and puts back those whose
		/// failure was not permanent.
		/// </summary>
		readonly Queue<Document> _queuedShares;
		/// <summary>
		/// Pending server deletes, created as a DocumentPersistentQueue in a folder under
		/// DataDirectory. It is locked through its SyncRoot rather than through the queue object
		/// itself.
		/// </summary>
		readonly IPersistentQueue<Document> _queuedDeletes;
		/// <summary>
		/// Documents whose NewName still has to be applied on the server by RenameAll.
		/// </summary>
		readonly Queue<Document> _queuedRenames;
		/// <summary>
		/// Pending moves, each pairing a document with its target path. MoveAll drains this queue
		/// and puts failures back.
		/// </summary>
		readonly Queue<MoveDocument> _queuedMoves;
		/// <summary>
		/// SynchroniseDocuments only resets this timer; the timer's callback is what runs
		/// SynchroniseDocumentsInner.
		/// </summary>
		readonly OneShotTimer _syncOneshot;

		readonly IThunderCloudService _thunderCloudService;
		readonly IThunderCloudWebClient _thunderCloudWebClient;
		readonly ITaskLauncherService _taskLauncherService;
		readonly ITalnotixSettingsManager _settingsManager;
		/// <summary>
		/// Last filesets received from the server; null before the first reply and after
		/// ClearFilesets. The next sync first rebuilds the list from this cached value before
		/// asking the server again.
		/// </summary>
		UserFilesets _filesets;
		
		public UIImage DocumentImage { get; private set; }
		public UIImage PictureImage { get; private set; }
		public UIImage VideoImage { get; private set; }
		/// <summary>
		/// Limit used for both downloads and uploads. It is set to 2 in the constructor and not
		/// changed elsewhere in this class.
		/// </summary>
		public int MaxSimultaneousDownloads { get; private set; }

		// Events
		public event EventHandler<DocumentDownloadEventArgs> DownloadBegan;
        /// <summary>
        /// Fired from the background thread
        /// </summary>
        public event EventHandler<DocumentDownloadEventArgs> DownloadCompleted;
        /// <summary>
        /// Fired from the background thread
        /// </summary>
        public event EventHandler<DocumentDownloadEventArgs> DownloadFailed;
		/// <summary>
		/// Raised by AddDownload only when a download could not start at once and was queued.
		/// DownloadDequeued follows when FinishAndDownloadAnother later starts it.
		/// </summary>
		public event EventHandler<DocumentDownloadEventArgs> DownloadQueued;
		public event EventHandler<DocumentDownloadEventArgs> DownloadDequeued;
		/// <summary>
		/// Upload events pass the DocumentUpload itself as the sender rather than this manager.
		/// </summary>
		public event EventHandler UploadBegan;
        /// <summary>
        /// Fired from the background thread
        /// </summary>
        public event EventHandler UploadCompleted;
        /// <summary>
        /// Fired from the background thread
        /// </summary>
        public event EventHandler UploadFailed;
		public event EventHandler UploadQueued;
		public event EventHandler UploadDequeued;
		/// <summary>
		/// Raised with the failed Document as sender, after ShareFailedAction has run.
		/// </summary>
		public event EventHandler ShareFailed;
		/// <summary>
		/// Raised at the end of every ProcessFilesets call, including when syncing is not allowed
		/// or no internet is available.
		/// </summary>
		public event EventHandler SyncronisationComplete;
		/// <summary>
		/// Sender is the deleted Document. Raised by DeleteLocalFile after a server-deleted file is
		/// removed locally, and by DeleteAll for each document whose DeleteDocument call succeeded.
		/// </summary>
		public event EventHandler DocumentDeleted;
		/// <summary>
		/// Sender is the Document. Raised when DeleteLocalFile cannot remove the file, or when
		/// DeleteDocument gets an error back from the server.
		/// </summary>
		public event EventHandler DocumentDeleteFailed;
		public event EventHandler DocumentRenamed;
		public event EventHandler DocumentMoved;
		/// <summary>
		/// Raised whenever reachability changes while the user is logged in, in both directions.
		/// </summary>
		public event EventHandler LogCurrentPosition;
		/// <summary>
		/// Raised by FillFromFilesets only when the server reports a different group and the
		/// previous group id was above zero.
		/// </summary>
		public event EventHandler<GroupChangeEventArgs> GroupChanged;
        /// <summary>
        /// Raised once at the end of every DeleteAll pass, even when the queue was empty.
        /// </summary>
        public event EventHandler OnDeleteAllCompleted;

		/// <summary>
		/// Sync, downloads, uploads, shares, renames, moves and DeleteDocument all return early
		/// while this is false. Route and flight-log uploads do not check it.
		/// </summary>
		public bool UserLoggedIn { get; set; }

		/// <summary>
		/// Currently just the login flag. ProcessFilesets and the sync task check it before any
		/// server work.
		/// </summary>
		public bool SyncingAllowed => (UserLoggedIn);

		public string DataDirectory => SettingsManager.DataDirectory;

		/// <summary>
		/// For Garvelin and GarvelinPrime, shared data lives in a per-group folder; for example,
		/// group id 12 gives DataDirectory/SharedData/12. Every other product uses DataDirectory
		/// itself. The value follows ThunderCloudGroupId, so it changes when FillFromFilesets
		/// switches group.
		/// </summary>
		public string SharedDataDirectory 
		{
			get 
			{
				if (SettingsManager.Product == Product.Garvelin || SettingsManager.Product == Product.GarvelinPrime) 
				{
					return Path.Combine(DataDirectory, "SharedData" ,SettingsManager.ThunderCloudGroupId.ToString());
				} 
				return DataDirectory;
			}
		}

		/// <summary>
		/// Per-user folders sit directly under DataDirectory. SharedDocumentsDirectoryPath,
		/// RoutesDirectory, PointsOfInterestDirectory and GeofencesDirectory go through
		/// SharedDataDirectory, so they move with the current group.
		/// </summary>
		public string CustomDocumentsDirectoryPath => Path.Combine(DataDirectory, "UserDocuments");
		public string SharedDocumentsDirectoryPath => Path.Combine(SharedDataDirectory,"UserDocuments","Shared");
		public string OverlaysDirectoryPath => Path.Combine(DataDirectory, "Overlays");
		public string SubscriptionOverlaysDirectoryPath => Path.Combine(DataDirectory, "Subscription Overlays");
		public string SubscriptionDocumentsDirectoryPath => Path.Combine(DataDirectory, "Subscription Documents");
		public string SearchDirectoryPath => Path.Combine(DataDirectory, "Search");
		public string PrintsDirectoryPath => Path.Combine(CustomDocumentsDirectoryPath, "Prints");
		public string FlightLogsDirectory => Path.Combine(DataDirectory, "FlightLogs");
		public string RoutesDirectory => Path.Combine(SharedDataDirectory, "Routes");
		public string NotesDirectory => Path.Combine(DataDirectory, "Notes");
		public string FlightLogButtonsDirectory => Path.Combine(DataDirectory, "FlightLogButtons"); 
		public string LocalRoutesDirectory => Path.Combine(DataDirectory, "LocalRoutes");
		public string PointsOfInterestDirectory => Path.Combine(SharedDataDirectory, "PointsOfInterest");

        public string GeofencesDirectory => Path.Combine(SharedDataDirectory, "Geofences");

		// Hidden constructor for singleton
		DocumentManager()
		{
			// Services are requested with allowReturnNull: false; these four references are fixed
			// for the singleton's lifetime.
			_thunderCloudService = UIContext.Actx.GetService<IThunderCloudService>(allowReturnNull: false);
			_thunderCloudWebClient = UIContext.Actx.GetService<IThunderCloudWebClient>(allowReturnNull: false);
            _taskLauncherService = UIContext.Actx.GetService<ITaskLauncherService>(allowReturnNull: false);
            _settingsManager = UIContext.Actx.GetService<ITalnotixSettingsManager>(allowReturnNull: false);

			_queuedDownloads = new Queue<DocumentDownload>();
			_activeDownloads = new List<DocumentDownload>();
			_queuedUploads = new Queue<DocumentUpload>();
			_activeUploads = new List<DocumentUpload>();
			_queuedShares = new Queue<Document>();
			// Built from DataDirectory, so SettingsManager must be ready before Instance is first
			// used. Unlike the other queues, this one is created with a storage folder and a queue
			// name.
			_queuedDeletes = new DocumentPersistentQueue(Path.Combine(DataDirectory, "PersistentQueues"), "document.manager.deletes");
			_queuedRenames = new Queue<Document>();
			_queuedMoves = new Queue<MoveDocument>();

		    // The timer's callback is SynchroniseDocumentsInner; SynchroniseDocuments restarts the
		    // timer instead of syncing directly.
		    _syncOneshot = new OneShotTimer(5000, () => SynchroniseDocumentsInner(), "doc-sync");

			MaxSimultaneousDownloads = 2;

            // Subscribed for the life of the singleton. HandleReachabilityUpdated asks for a sync
            // when connectivity returns.
            Reachability2.Instance.ReachabilityUpdated += HandleReachabilityUpdated;

            _needResync = false;
			_needResyncLock = new object();
            _syncLock = new object();
            _syncInProgress = false;
            // The first SynchroniseDocumentsInner call recomputes _syncNow under _syncLock, so
            // this start value only matters until then.
            _syncNow = true;

			// Icons are loaded once from relative image paths and handed out by GetDocumentIcon.
			DocumentImage = UIImage.FromFile("Images/documents.png");
			PictureImage = UIImage.FromFile ("Images/camerapic.png");
			VideoImage = UIImage.FromFile ("Images/videoimagery.png");
		}

		/// <summary>
		/// True only for the exact, case-sensitive name CurrentRoute.gpx, and only when that file
		/// also exists in LocalRoutesDirectory.
		/// </summary>
		public bool CheckForNewRoute(string fileName)
		{
			return (string.Equals(fileName, CURRENT_SHARED_ROUTE_NAME) &&
				System.IO.File.Exists (Path.Combine (LocalRoutesDirectory, CURRENT_SHARED_ROUTE_NAME)));
		}

		/// <summary>
		/// Checks LocalRoutesDirectory for CurrentFlightLog.gpx, the same name UploadFlightLog uses
		/// for its zip entry.
		/// </summary>
		public bool CheckForNewFligtLog()
		{
			return File.Exists (Path.Combine (LocalRoutesDirectory, "CurrentFlightLog.gpx"));
		}


		/// <summary>
		/// Matches the lower-cased extension including its dot, so ".JPG" gives PictureImage.
		/// Unknown or empty extensions get DocumentImage. ext must not be null, since ToLower is
		/// called on it.
		/// </summary>
		public UIImage GetDocumentIcon(string ext)
		{
			switch (ext.ToLower()) 
			{
			case ".jpg":
			case ".png":
			case ".bmp":
			case ".jpeg":
				return PictureImage;
			case ".mp4":
			case ".mpg":
			case ".mov":
			case ".avi":
				return VideoImage;
			default:
				return DocumentImage;
			}
		}

		/// <summary>
		/// Turns a path under DataDirectory into one relative to it by dropping the prefix and the
		/// separator after it; for example, DataDirectory/Routes/a.gpx gives Routes/a.gpx. Any
		/// other path is returned unchanged. The prefix test is a case-sensitive StartsWith.
		/// </summary>
		string LocalPath(string path)
		{
			string ret = path;
			if(path.StartsWith(DataDirectory))
			{
				ret = path.Substring(DataDirectory.Length + 1);
			}
			return ret;
		}

        /// <summary>
        /// Ignored while logged out. Either change raises LogCurrentPosition. Only a change to a
        /// reachable status also asks for a sync, which then waits for the one-shot timer.
        /// </summary>
        void HandleReachabilityUpdated(object sender, ReachabilityEventArgs e)
        {
            if (!UserLoggedIn)
            {
                return;
            }

            if (e.Status == ReachabilityStatus.NotReachable)
            {
                Logging.Instance.LogInformation("*** DocumentManager has lost internet ***");
                LogCurrentPositionData();
            }
            else
            {
                Logging.Instance.LogInformation("*** DocumentManager has gained internet ***\t");
                LogCurrentPositionData();

                SynchroniseDocuments();
            }
        }

        /// <summary>
        /// Raises LogCurrentPosition with this manager as sender, when there are subscribers.
        /// </summary>
        void LogCurrentPositionData()
        {
            if(LogCurrentPosition != null)
            {
                LogCurrentPosition(this, EventArgs.Empty);
            }
        }

        #region Downloads and Uploads

        /// <summary>
        /// Each list property returns a copy taken under the collection's lock. Callers can iterate
        /// it while downloads and uploads keep changing the live collections, but the copy is not
        /// updated afterwards.
        /// </summary>
        public IList<DocumentDownload> ActiveDownloads
        {
            get
            {
                lock (_activeDownloads)
                {
                    return new List<DocumentDownload>(_activeDownloads);
                }
            }
        }

        public IList<DocumentDownload> QueuedDownloads
        {
            get
            {
                lock (_queuedDownloads)
                {
                    return new List<DocumentDownload>(_queuedDownloads);
                }
            }
        }

        /// <summary>
        /// Joins the active and queued snapshots through the Combine extension. AddDownload uses
        /// the result to spot duplicates.
        /// </summary>
        public IList<DocumentDownload> ActiveAndQueuedDownloads => ActiveDownloads.Combine(QueuedDownloads);

        public IList<DocumentUpload> ActiveUploads
        {
            get
            {
                lock (_activeUploads)
                {
                    return new List<DocumentUpload>(_activeUploads);
                }
            }
        }
        public IList<DocumentUpload> QueuedUploads
        {
            get
            {
                lock (_queuedUploads)
                {
                    return new List<DocumentUpload>(_queuedUploads);
                }
            }
        }

        public IList<DocumentUpload> ActiveAndQueuedUploads => ActiveUploads.Combine(QueuedUploads);

        public IList<Document> QueuedShares
        {
            get
            {
                lock (_queuedShares)
                {
                    return new List<Document>(_queuedShares);
                }
            }
        }

        /// <summary>
        /// Snapshot of every document in _queuedDeletes, taken under its SyncRoot. FillFromFilesets
        /// and EnqueueForDeletion check it to skip documents already waiting for deletion.
        /// </summary>
        public IList<Document> DeletedShares
        {
            get
            {
                lock (_queuedDeletes.SyncRoot)
                {
                    return new List<Document>(_queuedDeletes);
                }
            }
        }

        public IList<Document> QueuedRenames
        {
            get
            {
                lock (_queuedRenames)
                {
                    return new List<Document>(_queuedRenames);
                }
            }
        }

        public IList<MoveDocument> QueuedMoves
        {
            get
            {
                lock (_queuedMoves)
                {
                    return new List<MoveDocument>(_queuedMoves);
                }
            }
        }

        /// <summary>
        /// Merges by location. A document whose CategoryLocation plus RelativeFile already matches
        /// one in the list, ignoring case, is not added; the existing object is returned instead
        /// and may be updated from doc. added is true when doc was inserted or the existing entry
        /// was updated. A null doc is logged and returns null with added false.
        /// </summary>
        public Document Add(Document doc, out bool added)
        {
            added = false;
            if (doc == null)
            {
                Logging.Instance.LogError("DocumentManager.Add with null doc ignored");
                return null;
            }
            Document existingDocument;
            lock (_documents)
            {
                // GetDocumentRelative locks _documents again. C# locks are re-entrant on the same
                // thread, so this nested lock does not block.
                existingDocument = GetDocumentRelative(Path.Combine(doc.CategoryLocation, doc.RelativeFile));
                if (existingDocument == null)
                {
                    _documents.Add(doc);
                    added = true;
                    return doc;
                }

                // A server copy newer than a document marked Deleted brings that document back.
                // For example, an existing Deleted entry changed at 10:00 and an incoming one
                // changed at 10:05 triggers Update.
                if (existingDocument.Status == DocumentStatus.Deleted && doc.LastChangeDate > existingDocument.LastChangeDate)
                {
                    existingDocument.Update(doc);
                    added = true;
                }

                // Together these tests update whenever the incoming Uid or RefUid is non-empty and
                // differs from the stored one; an empty incoming id never replaces a known one.
                // This block and the previous one may both call Update in the same call.
                if ((existingDocument.RefUid == Guid.Empty && doc.RefUid != Guid.Empty)
                    || (existingDocument.RefUid != doc.RefUid && doc.RefUid != Guid.Empty)
                    || (existingDocument.Uid == Guid.Empty && doc.Uid != Guid.Empty)
                    || (existingDocument.Uid != doc.Uid && doc.Uid != Guid.Empty))
                {
                    existingDocument.Update(doc);
                    added = true;
                }

                // Callers must use the returned object rather than their own argument, because
                // only the returned one is in the list.
                return existingDocument;
            }
        }


        /// <summary>
        /// Linear, case-insensitive search on CategoryLocation combined with RelativeFile. Returns
        /// the first match or null. Add uses it to detect duplicates.
        /// </summary>
        public Document GetDocumentRelative(string relativePath)
        {
            Document doc = null;
            lock (_documents)
            {

                foreach (Document d in _documents)
                {
                    if (string.Compare(Path.Combine(d.CategoryLocation, d.RelativeFile), relativePath, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        doc = d;
                        break;
                    }
                }
            }
            return doc;
        }

        /// <summary>
        /// Like GetDocumentRelative, but compares FullPath while ignoring case. Returns null when
        /// no document has that path.
        /// </summary>
        public Document GetDocument(string path)
        {
            Document doc = null;
            lock (_documents)
            {

                foreach (Document d in _documents)
                {
                    if (string.Compare(d.FullPath, path, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        doc = d;
                        break;
                    }
                }
            }
            return doc;
        }

        /// <summary>
        /// Only GarvelinPrime marks documents as orphaned, and only those under the user documents
        /// folder. For other products RemoveOrphans finds no flags set by this method.
        /// </summary>
        void SetAsOrphaned()
        {
            // Documents whose flag FillFromFilesets does not clear again, either in its fileset
            // loop or in AddDocumentsInFolder, are then dropped by RemoveOrphans.
            if (SettingsManager.Product == Product.GarvelinPrime)
            {
                lock (_documents)
                {
                    foreach (var document in _documents)
                    {
                        // Orphaned is only valid for user documents
                        if (document.FullPath.StartsWith(CustomDocumentsDirectoryPath))
                        {
                            document.Orphaned = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes flagged documents from the in-memory list only; files on disk are left alone.
        /// </summary>
        void RemoveOrphans()
        {
            List<Document> removals = new List<Document>();
            lock (_documents)
            {
                foreach (Document d in _documents)
                {
                    if (d.Orphaned)
                    {
                        // An orphaned Documents entry is dropped only when document sync is on and
                        // internet is available under the SyncOn3g setting, so an offline pass
                        // keeps it. Orphans in any other category are always dropped.
                        if (((d.Category == "Documents") &&
                                SettingsManager.SyncDocuments &&
                                Reachability2.Instance.IsInternetAvailable(SettingsManager.SyncOn3g)) 
                            || d.Category != "Documents")
                        {
                            Console.WriteLine(string.Format("Document {0} is orphaned", d.FileName));
                            removals.Add(d);
                        }
                    }
                }
                // Removal happens after the scan, because a List cannot be changed while foreach
                // enumerates it.
                foreach (Document d in removals)
                {
                    _documents.Remove(d);
                }
            }
        }

        /// <summary>
        /// Drops the cached server reply, so the next sync's first pass rebuilds with a null
        /// fileset, from disk only.
        /// </summary>
        public void ClearFilesets()
        {
            _filesets = null;
        }

        /// <summary>
        /// Public entry point for a sync. It only restarts _syncOneshot, whose callback runs
        /// SynchroniseDocumentsInner. The resync path and the reachability handler also come
        /// through here.
        /// </summary>
        public void SynchroniseDocuments()
        {
            _syncOneshot.Reset();
        }

        /// <summary>
        /// Decides under _syncLock whether to start a sync now or flag one for later, then launches
        /// the work on the task launcher. The launched action rebuilds documents from the cached
        /// _filesets, requests fresh filesets when allowed and online, and passes them (or null) to
        /// ProcessFilesets. It then clears _syncInProgress and, if another request came in
        /// meanwhile, schedules SynchroniseDocuments again after one second.
        /// </summary>
        void SynchroniseDocumentsInner(Action syncCallback = null)
        {
            // Checked before the login test, so with network traffic disabled no sync is started
            // at all, not even the local rebuild from disk.
            if (SettingsManager.DisableNetworkTraffic)
            {
                Logging.Instance.LogInformation("*** SynchroniseDocuments - Cancelled. NetworkTrafficDisabled. GroupID = " + SettingsManager.ThunderCloudGroupId);
                return;
            }

            Console.WriteLine("*** SynchroniseDocuments - Enter");

            if (!UserLoggedIn)
            {
                // We changed context, bail out. 
                return;
            }

            // Example: a request that arrives while a sync runs sets _needResync and leaves
            // _syncNow false, so this call launches nothing; the running sync picks up the flag at
            // its end.
            lock (_syncLock)
            {
                if (_syncInProgress)
                {
                    Console.WriteLine(" - sync is in progress, requesting resync");
                    lock (_needResyncLock)
                    {
                        _needResync = true;
                        _syncNow = false;
                    }
                }
                else
                {
                    Console.WriteLine(" - requesting sync");
                    _syncNow = true;
                }
            }

            // Read outside the lock, after the decision above. It is cleared, and _syncInProgress
            // set, together before the task is queued.
            if (_syncNow)
            {
                lock (_syncLock)
                {
                    _syncNow = false;
                    _syncInProgress = true;
                }

                Console.WriteLine(" - starting async task");
                _taskLauncherService.LaunchAction(() =>
                {
                    var fillTimer = Stopwatch.StartNew();
                    // First pass with the previously cached filesets (null on the first sync).
                    // Local files and known server entries are listed even when the server request
                    // below is skipped.
                    Instance.FillFromFilesets(_filesets);
                    fillTimer.Stop();
                    Logging.Instance.LogInformation($"[OBBETIX-16382] FillFromFilesets took: {fillTimer.ElapsedMilliseconds}ms");

                    // Uses IsInternetAvailable(true), so any connection type counts here. The
                    // SyncOn3g setting only limits downloads and uploads inside ProcessFilesets.
                    if (SyncingAllowed &&
                        Reachability2.Instance.IsInternetAvailable(true) &&
                        !SettingsManager.DisableNetworkTraffic)
                    {
                        Console.WriteLine("SynchroniseDocuments - performing sync");
                        // ProcessFilesets runs from this callback; its exceptions are caught and
                        // logged here. The second argument passes whether the product is C2.
                        _thunderCloudService.GetUserFilesetsAsync(filesets =>
                        {
                            var fileProcessTimer = Stopwatch.StartNew();
                            Logging.Instance.LogInformation("[OBBETIX-16382] Starting ProcessFilesets...");
                            try
                            {
                                this.ProcessFilesets(filesets);
                            }
                            catch (Exception exc)
                            {
                                Logging.Instance.LogError("DocumentManager.ProcessFilesets 1", exc);
                            }
                            fileProcessTimer.Stop();
                            Logging.Instance.LogInformation($"[OBBETIX-16382] ProcessFilesets logic took: {fileProcessTimer.ElapsedMilliseconds}ms");
                        }, SettingsManager.Product == Product.C2);
                    }
                    else
                    {
                        Console.WriteLine("SynchroniseDocuments - sync disabled or no internet");
                        Console.WriteLine("SyncingAllowed: {0}", SyncingAllowed);
                        Console.WriteLine("DisableNetworkTraffic: {0}", SettingsManager.DisableNetworkTraffic);

                        // ProcessFilesets still runs, with null. It clears the cached _filesets,
                        // rebuilds from disk, drops orphans by RemoveOrphans' rules and raises
                        // SyncronisationComplete. Its server steps are gated by its own checks.
                        var fileProcessTimer = Stopwatch.StartNew();
                        Logging.Instance.LogInformation("[OBBETIX-16382] Starting ProcessFilesets with null filesets...");
                        try
                        {
                            this.ProcessFilesets(null);
                        }
                        catch (Exception exc)
                        {
                            Logging.Instance.LogError("DocumentManager.ProcessFilesets 2", exc);
                        }
                        fileProcessTimer.Stop();
                        Logging.Instance.LogInformation($"[OBBETIX-16382] ProcessFilesets with null logic took: {fileProcessTimer.ElapsedMilliseconds}ms");
                    }

                    Console.WriteLine(" - sync has finished");

                    // Cleared once this action reaches its end. From then on a new request starts
                    // a fresh sync instead of setting _needResync.
                    lock (_syncLock)
                    {
                        _syncInProgress = false;
                    }

                    // A request that came in while this sync ran is honoured here. The flag is
                    // cleared and, after a 1000 ms Task.Delay, SynchroniseDocuments restarts the
                    // timer, so the extra sync runs after both delays.
                    lock (_needResyncLock)
                    {
                        if (_needResync)
                        {
                            Console.WriteLine(" - starting Resync");
                            _needResync = false;
                            _taskLauncherService.LaunchTask(async () =>
                            {
                                await Task.Delay(1000);
                                SynchroniseDocuments();
                            }, TASK_LAUNCH_OPTION);
                        }
                    }

                }, TASK_LAUNCH_OPTION);
            }
        }

        /// <summary>
        /// Applies one server reply in a fixed order. It caches the reply and flags user documents
        /// as possible orphans. It then rebuilds the list, so every document still present clears
        /// its flag, and drops the rest. When allowed and online, it starts the delete pass, queues
        /// downloads and uploads, and starts the share and rename passes.
        /// </summary>
        void ProcessFilesets(UserFilesets filesets)
        {
            // Stored even when null, so an offline pass also forgets the previous server reply.
            _filesets = filesets;

            SetAsOrphaned();

            Logging.Instance.LogInformation("[OBBETIX-16382] Starting ProcessFilesets -> FillFromFilesets...");
            Instance.FillFromFilesets(filesets);

            RemoveOrphans();

            if (SyncingAllowed)
            {
                if (Reachability2.Instance.IsInternetAvailable(true))
                {
                    Logging.Instance.LogInformation("[OBBETIX-16382] Starting ProcessFilesets -> DeleteAll...");
                    // DeleteAll runs whenever any connection is available. The downloads and
                    // uploads below also require the connection type that SyncOn3g allows.
                    Instance.DeleteAll();

                    if (Reachability2.Instance.IsInternetAvailable(SettingsManager.SyncOn3g))
                    {
                        Logging.Instance.LogInformation("[OBBETIX-16382] Starting ProcessFilesets -> QueueAllForDownload...");
                        Instance.QueueAllForDownload();

                        Logging.Instance.LogInformation("[OBBETIX-16382] Starting ProcessFilesets -> QueueAllForUpload...");
                        Instance.QueueAllForUpload();

                        Logging.Instance.LogInformation("[OBBETIX-16382] ProcessFilesets -> Download & Upload Finished");
                    }
                    else
                    {
                        Console.WriteLine("ProcessFilesets - No Sync on 3G");
                    }

                    Logging.Instance.LogInformation("[OBBETIX-16382] Starting ProcessFilesets -> ShareAll...");
                    // Shares and renames also run on any connection, regardless of SyncOn3g.
                    Instance.ShareAll();

                    Logging.Instance.LogInformation("[OBBETIX-16382] Starting ProcessFilesets -> RenameAll...");
                    Instance.RenameAll();

                    Logging.Instance.LogInformation("[OBBETIX-16382] ProcessFilesets -> Share and Rename Finished.");
                }
                else
                {
                    Console.WriteLine("ProcessFilesets - No Internet available");

                }
            }
            else
            {
                Console.WriteLine("ProcessFilesets - Syncing not allowed");
            }

            if (SyncronisationComplete != null)
            {
                SyncronisationComplete(this, new EventArgs());
            }
        }

        /// <summary>
        /// Removes the user-profile prefix for log output; for example, &lt;home&gt;/Data/x gives
        /// /Data/x, keeping the leading separator. Other paths are returned unchanged.
        /// </summary>
        public static string StripPath(string path)
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (path.StartsWith(home))
            {
                return path.Substring(home.Length);
            }
            return path;
        }

        /// <summary>
        /// Decides whether a fileset reply belongs to the group stored in settings. A null or empty
        /// reply counts as the same group, so an offline or empty sync never triggers a group
        /// switch. Otherwise the ids must match and the names must be equal, with null and empty
        /// treated as equal.
        /// </summary>
        bool IsSameGroup(UserFilesets filesets)
        {
            if (filesets == null || filesets.Filesets == null || filesets.Filesets.Count == 0)
            {
                return true;
            }

            if (filesets.GroupId != SettingsManager.ThunderCloudGroupId)
            {
                return false; // group differs
            }
            // Example: a stored name of null and a reply name of empty string passes. A stored "A"
            // with a reply "a" fails, because == is case-sensitive.
            if ((string.IsNullOrEmpty(filesets.GroupName) && string.IsNullOrEmpty(SettingsManager.ThunderCloudGroupName))
                || filesets.GroupName == SettingsManager.ThunderCloudGroupName)
            {
                return true; // group name empty on both sides, or same
            }

            return false;
        }

        /// <summary>
        /// Rebuilds _documents from one fileset reply (or none) plus the local folders. It handles
        /// a group switch, then turns every server file entry into a Document whose status is
        /// derived from the local copy. It adds local files the reply does not list, reloads
        /// group-bound features if the group changed, scans the user and subscription document
        /// folders, and sorts the list.
        /// </summary>
        void FillFromFilesets(UserFilesets filesets)
        {
            Console.WriteLine("DocumentManager:FillFromFilesets");
            string documentRoot = Instance.DataDirectory;

            // Check the group
            int oldGroupId = SettingsManager.ThunderCloudGroupId;
            // On a switch, the new id and name are written to settings first, so
            // SharedDataDirectory already points at the new group's folder. Thumbnails are purged
            // on every switch. GroupChanged is raised only when the previous id was above zero, so
            // the first group after login causes no reload event.
            if (!IsSameGroup(filesets))
            {
                Console.WriteLine("===================================");
                Console.WriteLine("== DocumentManager.FillFromFilesets");
                Console.WriteLine("== Group Disparity - Group was {0}, Fileset group is {1}", SettingsManager.ThunderCloudGroupId, filesets.GroupId);
                Console.WriteLine("== Group Disparity - Group name was {0}, Fileset group name is {1}", SettingsManager.ThunderCloudGroupName, filesets.GroupName);
                Console.WriteLine("===================================");
                var oldGroup = SettingsManager.ThunderCloudGroupId;

                SettingsManager.ThunderCloudGroupId = filesets.GroupId;
                SettingsManager.ThunderCloudGroupName = filesets.GroupName;

                // Delete mission thumbnails
                ThumbnailManager.PurgeThumbnails();

                // Ignore broadcasts that indicate no valid group for this account,
                // and also ignore them if they're the first group we've had 
                // This prevents us re-loading everything on login.
                if (oldGroup > 0)
                {
                    // Stop and reload anything based on these mission files
                    Console.WriteLine("DocumentManager.FillFromFilesets raising GroupChanged event");
                    GroupChanged?.Invoke(this, new GroupChangeEventArgs(filesets.GroupId, filesets.GroupName));
                }
            }

            // IsSameGroup has already returned true for a null reply, so a null fileset goes
            // straight to the local folder scans.
            if (filesets != null && filesets.Filesets != null)
            {
                foreach (UserFileset set in filesets.Filesets)
                {
                    // Sets with category Overlays never become documents here.
                    if (set.Category == "Overlays")
                    {
                        // Skip overlays - they will be processed elsewhere...
                        continue;
                    }

                    // Flight logs (category compared ignoring case) follow SyncFlightlogs, and
                    // Documents and SharedDocuments follow SyncDocuments. Every other category is
                    // always processed; for example, Routes is handled even with both settings
                    // off.
                    bool isFlightLogs = string.Compare(set.Category, "Flightlogs", true) == 0;
                    bool isDocs = string.Compare(set.Category, "Documents", true) == 0 || string.Compare(set.Category, "SharedDocuments", true) == 0;
                    bool shouldProcessSet = (!isFlightLogs && !isDocs)
                        || (isFlightLogs && SettingsManager.SyncFlightlogs)
                        || (isDocs && SettingsManager.SyncDocuments);
                    if (!shouldProcessSet)
                        continue;

                    Console.WriteLine("**** Processing Fileset: {0} - file count {1}", set.Category, set.Files.Count);

                    // Destination comes from the server reply, so the resulting folder is checked
                    // against documentRoot. A destination that resolves outside DataDirectory
                    // drops the whole set.
                    string folder = Path.Combine(documentRoot, set.Destination);
                    if (!IsInsideFolder(documentRoot, folder))
                    {
                        Logging.Instance.LogError("DocumentManager.FillFromFilesets - ignoring fileset with destination outside the data directory: " + set.Destination);
                        continue;
                    }

                    foreach (UserFile f in set.Files)
                    {
                        // lets not display the _ext_ files... they get moved.
                        if (set.Category == "Routes" && !f.Name.EndsWith(".gpx", StringComparison.OrdinalIgnoreCase))
                        {
                            // In Routes sets, only .gpx files (any case) are listed.
                            continue;
                        }

                        // Names starting with a dot are never listed, matching the dot-file skip
                        // in the folder scans.
                        if (f.Name.StartsWith("."))
                        {
                            continue;
                        }
                        // Example: with "Days", a flight log last updated 8 days ago is skipped
                        // and one updated 6 days ago is kept. Age is measured from
                        // DateTime.UtcNow.
                        if (isFlightLogs && string.Compare(SettingsManager.SyncFlightLogsDuration, FLIGHTLOG_SYNC_DURATION_DAYS) == 0 && DateTime.UtcNow - f.Updated > TimeSpan.FromDays(7))
                        {
                            continue;
                        }
                        string localFilePath;
                        // The file's normalized sub-path, when present, sits between the set
                        // folder and the file name, as in folder/Sub/a.pdf.
                        if (string.IsNullOrEmpty(f.NormalizedPath()))
                        {
                            localFilePath = Path.Combine(folder, f.Name);
                        }
                        else
                        {
                            localFilePath = Path.Combine(folder, f.NormalizedPath(), f.Name);
                        }
                        // The same containment test one level down: the combined sub-path and name
                        // must stay inside this set's folder, otherwise only this file is skipped.
                        if (!IsInsideFolder(folder, localFilePath))
                        {
                            Logging.Instance.LogError("DocumentManager.FillFromFilesets - ignoring file outside its fileset folder: " + f.Name);
                            continue;
                        }
                        Document localFile;
                        try
                        {
                            // Every server entry starts as Unavailable. Add may return the
                            // existing Document instead, and its current status is then the
                            // starting point for the checks below.
                            localFile = new Document(set.Category, documentRoot, set.Destination, f.NormalizedPath(), f.Name, DocumentStatus.Unavailable, f.Uid, f.RefUid);
                        }
                        catch (Exception ex)
                        {
                            Logging.Instance.LogError("Error attempting to load document: " + f.Name, ex);
                            continue; // just move on to the next one, no need to bail...
                        }

                        // Compares with DocumentFileComparer against the pending-delete snapshot.
                        // A file already queued for deletion is therefore not recreated or
                        // downloaded again before DeleteAll has run.
                        if (DeletedShares.Contains(localFile, new DocumentFileComparer()))
                        {
                            Console.WriteLine($"Skipping filename={localFile.FileName} status={localFile.Status} because it is pending deletion");
                            continue;
                        }

                        bool added;
                        // From here on, localFile is the object held in _documents. The server
                        // fields are copied onto it, and clearing Orphaned keeps it through
                        // RemoveOrphans.
                        localFile = Add(localFile, out added);
                        localFile.Shared = f.Shared;
                        localFile.Orphaned = false;
                        if (!string.IsNullOrEmpty(f.OriginatorName))
                        {
                            localFile.SharedBy = f.OriginatorName;
                        }
                        else
                        {
                            // Without an originator name, Originator's ToString() is stored.
                            // QueueAllForUpload compares SharedBy with the username to decide
                            // ownership.
                            localFile.SharedBy = f.Originator.ToString();
                        }
                        localFile.ShareDate = f.SharedDate;
                        localFile.LastChangeDate = f.Updated;
                        localFile.Deleted = f.Deleted;

                        // Status depends on three things: whether the file is on disk at the
                        // computed path, whether the server marks it deleted, and, for a live
                        // file, how its last-write time compares with the server's Updated time.
                        if (System.IO.File.Exists(localFilePath))
                        {
                            if (!f.Deleted)
                            {
                                bool isSharedDoc = string.Compare(set.Category, "SharedDocuments", true) == 0;
                                FileInfo info = new FileInfo(localFilePath);
                                // Seconds by which the server copy is newer than the local file.
                                // Values within plus or minus 2 count as equal. Example: server
                                // 10:00:05 and local 10:00:00 give 5, so the status is OutOfDate
                                // and QueueAllForDownload later picks it up.
                                var diff = (f.Updated - info.LastWriteTimeUtc).TotalSeconds;
                                bool isGeofence = string.Equals(set.Category, "Geofences", StringComparison.OrdinalIgnoreCase);
                                localFile.LastChangeDate = f.Updated;
                                if (diff > 2)
                                {
                                    localFile.Status = DocumentStatus.OutOfDate;
                                }
                                else if (diff < -2)
                                {
                                    // The local file is newer by more than 2 seconds. It becomes
                                    // NotUploaded only if it is not a shared document, is not
                                    // TooBig or already in the upload pipeline, and its MD5
                                    // differs from the server's. Otherwise the status is left as
                                    // it was.
                                    if (!isSharedDoc &&
                                        localFile.Status != DocumentStatus.TooBig &&
                                        localFile.Status != DocumentStatus.Uploading &&
                                        localFile.Status != DocumentStatus.QueuedUpload &&
                                        localFile.Status != DocumentStatus.Uploaded &&
                                        localFile.GetMd5() != f.Md5)
                                    {
                                        localFile.Status = DocumentStatus.NotUploaded;
                                    }
                                }
                                else
                                {
                                    // Timestamps agree, so the copy counts as current. Geofences
                                    // also compare MD5, and a mismatch marks them NotUploaded.
                                    localFile.Status = DocumentStatus.Available;

                                    if (isGeofence 
                                        && localFile.GetMd5() != f.Md5
                                        && localFile.Status != DocumentStatus.TooBig
                                        && localFile.Status != DocumentStatus.Uploading
                                        && localFile.Status != DocumentStatus.QueuedUpload
                                        && localFile.Status != DocumentStatus.Uploaded)
                                    {
                                        localFile.Status = DocumentStatus.NotUploaded;
                                    }
                                }
                            }
                            else
                            {
                                // The server says deleted but the file is still here. The helper
                                // decides whether the local copy is the deleted file or a
                                // different one that should stay.
                                HandleLocalFileForDeletedDbRecord(localFilePath, localFile, f);
                            }
                        }
                        else if (f.Deleted)
                        {
                            // No local file and a deleted server entry, so nothing will be
                            // downloaded.
                            localFile.Status = DocumentStatus.Deleted;
                        }
                        else if (localFile.Status == DocumentStatus.Deleted || localFile.Status == DocumentStatus.Unknown)
                        {
                            // No local file and not deleted: a Deleted or Unknown status becomes
                            // Unavailable so that QueueAllForDownload picks it up. Other statuses,
                            // such as QueuedDownload, are kept.
                            localFile.Status = DocumentStatus.Unavailable;
                        }
                    }
                    // After the listed files, any real files in the set folder that the reply does
                    // not list are added as local documents.
                    if (Directory.Exists(folder))
                    {
                        AddDocumentsInFolder(set, documentRoot, folder);
                    }
                }
            }

            // Compares with the id captured before IsSameGroup, so these reloads happen only on a
            // group switch within this call.
            if (oldGroupId != SettingsManager.ThunderCloudGroupId)
            {
                // Initialise geofences when login complete and mission changes sent last
                GeofenceManager.Shared.Reload();

                // Ensure terrain map is re-created
                if (Whiteboard.WhiteboardClient.Instance != null)
                {
                    // Playback is only requested when a whiteboard client exists.
                    Whiteboard.WhiteboardClient.Instance.Playback();
                }
            }

            // Now process local files...
            AddDocumentsFromFileSystem(documentRoot, "Documents", "UserDocuments", null);
            // We want an icon on subscribed documents until we have synchronised them... they will be marked orphans until the initial sync.
            AddDocumentsFromFileSystem(documentRoot, "SubscriptionDocuments", "Subscription Documents", null);



            // Sort by date.
            lock (_documents)
            {
                // Sorting uses Document's own comparison, and runs after both folder scans so
                // their documents are ordered too.
                _documents.Sort();
            }

            Console.WriteLine("DocumentManager:FillFromFilesets - end");
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath and adds a trailing separator to each before a
        /// case-insensitive prefix test. A sibling such as Data/Routes2 therefore does not pass as
        /// inside Data/Routes, while the folder itself does. An empty base means the current
        /// directory, and any exception while resolving gives false.
        /// </summary>
        private static bool IsInsideFolder(string basePath, string path)
        {
            try
            {
                string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(path)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Called for server entries marked deleted whose file exists at the computed path. Either
        /// the local copy is removed through DeleteLocalFile, or it is kept and only logged as a
        /// same-name file.
        /// </summary>
        private void HandleLocalFileForDeletedDbRecord(string localFilePath, Document localFile, UserFile userFile)
        {
            Console.WriteLine("{0} - flagged for deletion", userFile.Name);
            if (!System.IO.File.Exists(localFile.FullPath))
            {
                Console.WriteLine("DocumentManager.HandleLocalFileForDeletedDbRecord - local file does not exist!");
                return;
            }
            // ShouldDeleteLocalFile reads the file's MD5 and creation time, so it must run while
            // the file still exists.
            if (ShouldDeleteLocalFile(localFile, userFile))
            {
                DeleteLocalFile(localFilePath, localFile);
                return;
            }

            Logging.Instance.LogInformation("DocumentManager same-name file found for " + localFile.RelativeFile);
        }

        /// <summary>
        /// True when the local file is the one the server deleted. GUID-named geofence files always
        /// qualify. Any other file must have the same MD5 as the server record and a creation time
        /// no later than the server's Updated time. Example: created 09:00, deleted on the server
        /// at 10:00, equal MD5 gives true; a file created at 11:00 gives false and is kept.
        /// </summary>
        private bool ShouldDeleteLocalFile(Document localFile, UserFile serverFile)
        {
            if (string.Equals(localFile.Category, "Geofences", StringComparison.OrdinalIgnoreCase)
                && IsGuidNamedGeofenceFile(localFile))
            {
                return true;
            }

            string localFileMd5 = localFile.GetMd5();
            string serverFileMd5 = serverFile.Md5;
            bool isMatch = localFileMd5 == serverFileMd5;

            Console.WriteLine("{0} server update time = {1}", serverFile.Name, serverFile.Updated);
            FileInfo fileInfo = new FileInfo(localFile.FullPath);
            bool isCreatedBeforeDeleteOnTc = fileInfo.CreationTimeUtc <= serverFile.Updated;
            Console.WriteLine("{0} creation time = {1}", fileInfo.Name, fileInfo.CreationTimeUtc);

            return isMatch && isCreatedBeforeDeleteOnTc;
        }

        /// <summary>
        /// Accepts only names of the form &lt;guid&gt; followed by Geofence.FileExtension, with the
        /// extension compared ignoring case. A null document or path gives an empty name and so
        /// false.
        /// </summary>
        private static bool IsGuidNamedGeofenceFile(Document localFile)
        {
            var fileName = Path.GetFileName(localFile?.FullPath);
            if (string.IsNullOrEmpty(fileName) ||
                !fileName.EndsWith(Geofence.FileExtension, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // The part before the extension must parse as a Guid; the parsed value itself is
            // discarded.
            var geofenceIdPart = fileName.Substring(0, fileName.Length - Geofence.FileExtension.Length);
            return Guid.TryParse(geofenceIdPart, out _);
        }

        /// <summary>
        /// Sets Deleted first, so the in-memory entry reads as deleted even if File.Delete then
        /// fails. Success raises DocumentDeleted; failure is logged and raises
        /// DocumentDeleteFailed. Both events use the Document as sender.
        /// </summary>
        private void DeleteLocalFile(string localFilePath, Document localFile)
        {
            localFile.Status = DocumentStatus.Deleted;
            try
            {
                File.Delete(localFilePath);
                DocumentDeleted?.Invoke(localFile, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("DocumentManager.DeleteLocalFile()", ex);
                DocumentDeleteFailed?.Invoke(localFile, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Find any real files that don't appear on the fileset - these are orphans, which we'll deal with later
        /// </summary>
        /// <param name="fileset"></param>
        /// <param name="rootPath"></param>
        /// <param name="folderPath"></param>
        void AddDocumentsInFolder(UserFileset fileset, string rootPath, string folderPath)
        {
            // Only folders inside the set's own destination are scanned. The recursive calls keep
            // passing subfolders of that root, so this holds at every level.
            string fsRoot = Path.Combine(rootPath, fileset.Destination);
            if (folderPath.StartsWith(fsRoot, StringComparison.InvariantCultureIgnoreCase))
            {
                // Look for user documents that don't appear on the fileset - orphans, to be synced soon
                foreach (string file in Directory.GetFiles(folderPath))
                {
                    if (Path.GetFileName(file).StartsWith("."))
                    {
                        continue;
                    }
                    // The .tmp test is exact and case-sensitive. It skips the FullPath + ".tmp"
                    // files that DocumentDownloaded writes while unpacking.
                    if (Path.GetExtension(file) == ".tmp")
                    {
                        continue;
                    }
                    bool foundFile = false;

                    // Path relative to rootPath; for example, rootPath/Routes/a.gpx gives
                    // Routes/a.gpx. This is the same shape as idealPath below, so the two can be
                    // compared.
                    string filePath = file.Substring(rootPath.Length + 1);
                    if (fileset != null)
                    {
                        foreach (UserFile f in fileset.Files)
                        {
                            // A deleted server entry never counts as a match, so a local file
                            // whose only entry is deleted is treated as unlisted here.
                            if (f.Deleted)
                            {
                                continue; // don't mind missing at this point, we're deleting it soon!
                            }
                            string idealPath;
                            if (string.IsNullOrEmpty(f.NormalizedPath()))
                            {
                                idealPath = Path.Combine(fileset.Destination, f.Name);
                            }
                            else
                            {
                                idealPath = Path.Combine(fileset.Destination, f.NormalizedPath(), f.Name);
                            }
                            // Case-insensitive match of destination, sub-path and name against the
                            // file's relative path.
                            if (string.Compare(idealPath, filePath, true) == 0)
                            {
                                foundFile = true;
                                break;
                            }
                        }
                    }
                    if (!foundFile)
                    {
                        Console.WriteLine("AddDocumentsInFolder - Didn't Find {0} - {1} - {2} - {3} ", fileset.Category, StripPath(rootPath), fileset.Destination, StripPath(file));
                        Document localFile;
                        try
                        {
                            // Unlisted files start as NotUploaded. Add returns the existing object
                            // if the file is already known, and the size check below sets the
                            // final status.
                            localFile = new Document(fileset.Category, rootPath, fileset.Destination, file, DocumentStatus.NotUploaded);
                        }
                        catch (Exception ex)
                        {
                            Logging.Instance.LogError("Error attempting to load document: " + file, ex);
                            continue; // just move on to the next one, no need to bail...
                        }
                        bool added;
                        localFile = Add(localFile, out added);
                        localFile.Orphaned = false;

                        Console.WriteLine("AddDocumentsInFolder - Added orphan doc {0}/{1}", localFile.CategoryLocation, localFile.RelativeFile);


                        FileInfo info = new FileInfo(file);
                        // Under the limit, a file becomes NotUploaded unless an upload is already
                        // queued or running. At or above the limit it is TooBig, which AddUpload
                        // then refuses.
                        if (info.Length < MAX_UPLOAD_SIZE)
                        {
                            if (localFile.Status != DocumentStatus.Uploading && localFile.Status != DocumentStatus.QueuedUpload)
                            {
                                localFile.Status = DocumentStatus.NotUploaded;
                            }
                        }
                        else
                        {
                            localFile.Status = DocumentStatus.TooBig;
                        }
                    }
                }

                // And then loop through the sub folders
                foreach (string subDir in Directory.GetDirectories(folderPath))
                {
                    // Skips only a direct subfolder named Shared, in any case, because the
                    // remainder after folderPath must be exactly "/Shared". This relies on "/"
                    // being the separator.
                    if (string.Compare(subDir.Substring(folderPath.Length), "/Shared", true) == 0)
                    {
                        continue;
                    }

                    AddDocumentsInFolder(fileset, rootPath, subDir);
                }
            }
        }

        /// <summary>
        /// Adds every file under documentRoot/categoryLocation, recursing with folder set to the
        /// subfolder path relative to that base. Files with illegal characters are renamed on disk
        /// first. Documents that Add newly inserts or updates are marked Available, while known
        /// ones keep their status.
        /// </summary>
        public void AddDocumentsFromFileSystem(string documentRoot, string category, string categoryLocation, string folder)
        {
            Console.WriteLine("DocumentManager:AddDocumentsFromFileSystem - {0} -- {1}", categoryLocation, folder);
            string docFolder;
            if (string.IsNullOrEmpty(folder))
            {
                docFolder = Path.Combine(documentRoot, categoryLocation);
            }
            else
            {
                docFolder = Path.Combine(documentRoot, categoryLocation, folder);
            }
            if (Directory.Exists(docFolder))
            {
                foreach (string file in Directory.GetFiles(docFolder))
                {

                    if (Path.GetFileName(file).StartsWith("."))
                    {
                        continue;
                    }
                    if (Path.GetExtension(file) == ".tmp")
                    {
                        continue;
                    }

                    var cat = category;
                    // Files in a folder whose name ends in "shared", in any case, get the category
                    // SharedDocuments; UserDocuments/Shared/a.pdf is one example.
                    if (Path.GetDirectoryName(file).ToLower().EndsWith("shared"))
                    {
                        cat = "SharedDocuments";
                    }

                    string fileName = Path.GetFileName(file);
                    // Renames the actual file before the Document is built, so later syncs see the
                    // cleaned name. cleanedPath equals the original path when nothing changed.
                    string cleared = Garvelin.IO.FileHelper.RemoveIllegalCharsFromNameForS3(fileName);
                    string cleanedPath = Path.Combine(Path.GetDirectoryName(file), cleared);
                    if (fileName != cleared)
                    {
                        Logging.Instance.LogInformation("DocumentManager:AddDocumentsFromFileSystem - Illegal characters found in file name " + fileName + ". Renaming to " + cleared);
                        System.IO.File.Move(file, cleanedPath);
                    }

                    Document localFile;
                    try
                    {
                        localFile = new Document(cat, documentRoot, categoryLocation, cleanedPath, DocumentStatus.Available);
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.LogError("Error attempting to load document: " + cleanedPath, ex);
                        continue; // just move on to the next one, no need to bail...
                    }
                    localFile.SharedBy = "";
                    FileInfo info = new FileInfo(cleanedPath);
                    // The local last-write time becomes the change date that GetDocumentsForFolder
                    // orders by.
                    localFile.LastChangeDate = info.LastWriteTimeUtc;
                    bool added;
                    localFile = Add(localFile, out added);
                    if (added)
                    {
                        localFile.Status = DocumentStatus.Available;
                    }
                }

                foreach (string subDir in Directory.GetDirectories(docFolder))
                {
                    // Example: with base DataDirectory/UserDocuments and subDir
                    // DataDirectory/UserDocuments/Prints/Old, the recursive call gets folder
                    // Prints/Old.
                    string newFolder = subDir.Substring(Path.Combine(documentRoot, categoryLocation).Length + 1);
                    AddDocumentsFromFileSystem(documentRoot, category, categoryLocation, newFolder);
                }
            }
        }

        /// <summary>
        /// Returns documents directly in folder, not in its subfolders, matched on the lower-cased
        /// directory of FullPath and ordered newest change first.
        /// </summary>
        public List<Document> GetDocumentsForFolder(string folder)
        {
            List<Document> ret = new List<Document>();
            lock (_documents)
            {

                foreach (Document doc in _documents)
                {
                    if (Path.GetDirectoryName(doc.FullPath).ToLower() == folder.ToLower())
                    {
                        ret.Add(doc);
                    }
                }
            }
            return OrderDocumentsByDateModified(ret);
        }

        /// <summary>
        /// Insertion sort into descending LastChangeDate. Example: dates 3, 5, 4 (as hours) give
        /// [3]; then 5 is inserted before 3; then 4 goes before 3, ending 5, 4, 3. Equal dates keep
        /// their input order, because only a strictly later date is inserted ahead.
        /// </summary>
        List<Document> OrderDocumentsByDateModified(List<Document> documents)
        {
            List<Document> ret = new List<Document>(documents.Count);
            if (documents.Count == 0)
            {
                return ret;
            }
            ret.Add(documents[0]);
            for (int n = 1; n < documents.Count; n++)
            {
                Document add = documents[n];
                for (int m = 0; m < ret.Count; m++)
                {
                    if (add.LastChangeDate > ret[m].LastChangeDate)
                    {
                        ret.Insert(m, add);
                        add = null;
                        break;
                    }
                }
                if (add != null)
                {
                    ret.Add(add);
                }
            }
            return ret;
        }

        /// <summary>
        /// Debug listing of the document list to the console. It skips the bulky categories
        /// FlightLogs, Geofences, LocalRoutes, Routes and Documents.
        /// </summary>
        public void Dump()
        {
            Console.WriteLine("vvvvvvvv DocumentManager:Dump");
            lock (_documents)
            {
                foreach (Document doc in _documents)
                {
                    if (doc.Category == "FlightLogs" || doc.Category == "Geofences" || doc.Category == "LocalRoutes" || doc.Category == "Routes" || doc.Category == "Documents")
                    {
                        // Don't log flightlogs or these tonnes of documents...
                        continue;
                    }
                    Console.WriteLine("DUMP Document {0}/{1}: Status {2} Shared: {3} Cat: {4}  FullPath: {5}", doc.CategoryLocation, doc.RelativeFile, doc.Status, doc.Shared, doc.Category, doc.FullPath);
                }
            }
            Console.WriteLine("^^^^^^^^ DocumentManager:Dump");
        }

        #region Downloads

        /// <summary>
        /// Queues all documents for download as necessary
        /// </summary>
        public void QueueAllForDownload()
        {
            // Documents that failed, are out of date, or are known only on the server are passed
            // to AddDownload, which drops duplicates of active or queued downloads.
            lock (_documents)
            {
                foreach (Document doc in _documents)
                {
                    if (doc.Status == DocumentStatus.DownloadFailed || doc.Status == DocumentStatus.OutOfDate || doc.Status == DocumentStatus.Unavailable)
                    {
                        AddDownload(doc);
                    }
                }
            }
        }


        /// <summary>
        /// Adds the specified document to the download queue and begins downloading it if necessary. Records the
        /// download in <see cref="ActiveAndQueuedDownloads"/>.
        /// </summary>
        /// <param name="doc">The document to start downloading</param>
        public void AddDownload(Document doc)
        {
            if (doc == null)
            {
                Logging.Instance.LogError("DocumentManager.AddDownload null doc ignored");
                return;
            }
            // Duplicates are found with Document.CompareTo against the combined active and queued
            // snapshots; null entries in the snapshot are skipped.
            DocumentDownload download = new DocumentDownload(doc);

            // Don't add a download if there's already a download running for the same path
            bool downloading = false;
            foreach (DocumentDownload d in ActiveAndQueuedDownloads)
            {
                if (d == null)
                {
                    continue;
                }
                if (download.Document.CompareTo(d.Document) == 0)
                {
                    downloading = true;
                    break;
                }
            }

            if (!downloading)
            {
                bool actived = false;
                lock (_activeDownloads)
                {
                    // Starting or queueing is decided under _activeDownloads, so the count check
                    // and the add happen together. With the limit 2 and two downloads running, a
                    // third call is queued.
                    if (_activeDownloads.Count < MaxSimultaneousDownloads)
                    {
                        actived = true;
                        _activeDownloads.Add(download);
                        _taskLauncherService.LaunchTask(async () => await Download(download), TASK_LAUNCH_OPTION);
                    }
                }
                if (!actived)
                {
                    lock (_queuedDownloads)
                    {
                        _queuedDownloads.Enqueue(download);
                    }

                    // Only queued downloads get a status here; a started one is set to Downloading
                    // inside Download.
                    download.Document.Status = DocumentStatus.QueuedDownload;
                    if (DownloadQueued != null)
                    {
                        DownloadQueued(this, new DocumentDownloadEventArgs(download));
                    }
                }
            }
        }

        /// <summary>
        /// An exception from DownloadFile is only logged, then FinishAndDownloadAnother frees the
        /// download's slot.
        /// </summary>
        async Task<bool> Download(DocumentDownload download)
        {
            // Runs one download. It marks the download Downloading, raises DownloadBegan and
            // awaits DownloadFile, whose completion handler both reports the result and frees the
            // slot. Returns true once started, including after a logged failure.
            Console.WriteLine("DocumentManager:Download - {0}", download.Document.FileName);
            // When the user is logged out or traffic is disabled this returns before any status
            // change, and the download leaves _activeDownloads.
            if (!UserLoggedIn || SettingsManager.DisableNetworkTraffic)
            {
                lock (_activeDownloads)
                {
                    _activeDownloads.Remove(download);
                }
                return false;
            }
            download.Document.Status = DocumentStatus.Downloading;
            // Begin downloading the file
            DownloadBegan?.Invoke(this, new DocumentDownloadEventArgs(download));
            try
            {
                await DownloadFile(download);

            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("DocumentManager.Download()", ex);
                FinishAndDownloadAnother(download);
            }
            return true;
        }

        // Actually downloads the file
        async Task<bool> DownloadFile(DocumentDownload download)
        {
            // Requests the file from the service's user-file URL, sending the category, file name,
            // relative path and the current user id as owner. Progress is reported to the
            // Document. The result goes to HandleDownloadDataCompleted, where a
            // TaskCanceledException counts as cancelled and any other exception as an error.
            Console.WriteLine("DocumentManager:DownloadFile IN - Category:{0} File:{1} to {2}", download.Document.Category, download.Document.FileName, StripPath(download.Document.FullPath));
            string downloadUrl = _thunderCloudService.UserFileHandlerUrl;
            int userId = SettingsManager.ThunderCloudUserId;

            var variables = new CompatNameValueCollection
            {
                {"category", download.Document.Category},
                {"filename", download.Document.FileName},
                {"path", download.Document.RelativePath},
                {"owner", userId.ToString()},
            };

            var resp = await _thunderCloudWebClient.ObbetixDownloadData(
                url: downloadUrl,
                requestParams: variables,
                userState: download,
                progressCallback: progress => HandleDownloadProgressChanged(null, progress.UserState, progress.Current, progress.Total)
            );

            // resp.UserState is the download passed in as userState above. The handler ends by
            // calling FinishAndDownloadAnother.
            HandleDownloadDataCompleted(null, resp.UserState, resp.Exception, resp.Exception is TaskCanceledException, resp.Data);

            return true;
        }

        /// <summary>
        /// Frees the finished download's slot, then starts queued downloads until the active count
        /// reaches MaxSimultaneousDownloads or the queue is empty. Example: limit 2, one download
        /// still active after removal, three queued: one is dequeued and started, and the loop
        /// stops at 2. A null download frees nothing but still fills free slots.
        /// </summary>
        void FinishAndDownloadAnother(DocumentDownload download)
        {
            int active = 0;
            lock (_activeDownloads)
            {
                if (download != null)
                {
                    _activeDownloads.Remove(download);
                }
                active = _activeDownloads.Count;
            }
            while (active < MaxSimultaneousDownloads)
            {
                DocumentDownload queuedDownload = null;
                lock (_queuedDownloads)
                {
                    // Special case - if we've paused downloads, pretend there's nothing to download
                    if (_queuedDownloads.Count > 0 && !SettingsManager.DisableNetworkTraffic)
                    {
                        // With traffic disabled nothing is dequeued, so queued downloads stay
                        // queued until a later call finds traffic enabled.
                        queuedDownload = _queuedDownloads.Dequeue();
                    }
                }
                if (queuedDownload == null)
                {
                    break;
                }
                DownloadDequeued?.Invoke(this, new DocumentDownloadEventArgs(queuedDownload));
                lock (_activeDownloads)
                {
                    _activeDownloads.Add(queuedDownload);
                    active = _activeDownloads.Count;
                }
                // Each promoted download runs on its own launched task, and its completion calls
                // back into this method.
                _taskLauncherService.LaunchTask(async () => await Download(queuedDownload), TASK_LAUNCH_OPTION);
            }
        }

        /// <summary>
        /// Forwards byte counts to the Document's Progress handler; user states that are not a
        /// DocumentDownload are ignored.
        /// </summary>
        void HandleDownloadProgressChanged(object sender, object eUserState, int eBytesReceived, int eTotalBytesToReceive)
        {
            DocumentDownload download = eUserState as DocumentDownload;
            if (download != null)
            {
                download.Document.Progress(this, new DocumentProgressEventArgs(eBytesReceived, eTotalBytesToReceive));
            }
        }

        /// <summary>
        /// Sets the final status. It is Available after a successful unpack, UnpackFailed when
        /// unpacking fails, and DownloadFailed on an error, a cancellation or an exception here.
        /// The matching event is raised on whatever thread calls this. FinishAndDownloadAnother
        /// always runs last, even for an unknown user state.
        /// </summary>
        void HandleDownloadDataCompleted(object sender, object eUserState, Exception eError, bool eCancelled, byte[] eResult)
        {
            DocumentDownload download = eUserState as DocumentDownload;
            if (download != null)
            {
                try
                {
                    Console.WriteLine("HandleDownloadDataCompleted for " + StripPath(download.Document.FullPath));

                    if (!eCancelled && eError == null)
                    {
                        download.Data = eResult;
                        if (DocumentDownloaded(download))
                        {
                            download.Document.Status = DocumentStatus.Available;
                            if (DownloadCompleted != null)
                            {
                                DownloadCompleted(this, new DocumentDownloadEventArgs(download));
                            }

                            // The Document's TransferCompleteAction runs only after a successful
                            // unpack and after the DownloadCompleted handlers.
                            if (download.Document.TransferCompleteAction != null)
                            {
                                download.Document.TransferCompleteAction();
                            }
                        }
                        else
                        {
                            Console.WriteLine(" - failed to unpack");
                            download.Document.Status = DocumentStatus.UnpackFailed;
                            if (DownloadFailed != null)
                            {
                                DownloadFailed(this, new DocumentDownloadEventArgs(download));
                            }
                        }
                    }
                    else
                    {
                        if (eError != null)
                        {
                            Console.WriteLine(" - error is {0}", eError.Message);
                            Console.WriteLine(" - stack is {0}", eError.StackTrace);
                            if (eError.InnerException != null)
                            {
                                Console.WriteLine(" - error is {0}", eError.InnerException.Message);
                            }
                            // The error log receives the message passed through Truncate(20); the
                            // full message and stack trace are written only to the console.
                            Logging.Instance.LogError("Failed to download file " + download.Document.RelativeFile + ":", eError.Message.Truncate(20));
                        }
                        download.Document.Status = DocumentStatus.DownloadFailed;
                        if (DownloadFailed != null)
                        {
                            DownloadFailed(this, new DocumentDownloadEventArgs(download));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    download.Document.Status = DocumentStatus.DownloadFailed;
                    if (DownloadFailed != null)
                    {
                        DownloadFailed(this, new DocumentDownloadEventArgs(download));
                    }
                }
            }

            // Reached even when unpacking or an event handler threw, since the try above catches
            // every exception.
            FinishAndDownloadAnother(download);
        }
        /// <summary>
        /// Unpacks the downloaded zip into the document's FullPath. Only the first entry is read.
        /// Its bytes go to FullPath + ".tmp", which then replaces any existing file, so a failed
        /// extraction leaves the old file in place. Returns false on missing data or any exception.
        /// </summary>
        static bool DocumentDownloaded(DocumentDownload download)
        {
            Console.WriteLine(" DocumentManager:DocumentDownloaded - {0} ", download.Document.FileName);
            bool success = false;
            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(download.Document.FullPath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(download.Document.FullPath));
                }

                string finalPath = download.Document.FullPath + ".tmp";

                // With neither in-memory bytes nor a file path there is nothing to unpack, and
                // returning false makes the caller mark UnpackFailed.
                if (download.Data == null && download.DataPath == null)
                {
                    Logging.Instance.LogInformation($"{nameof(DocumentManager)}.{nameof(DocumentDownloaded)} - no data available for {download}");
                    return success;
                }

                using (var source = GetStream(download))
                using (ZipInputStream input = new ZipInputStream(source))
                {
                    try
                    {
                        ZipEntry entry = input.GetNextEntry();
                        byte[] bytes = new byte[8192];
                        using (BinaryWriter output = new BinaryWriter(File.Create(finalPath)))
                        {
                            int _bytesCount;
                            // Read returns 0 at the end of the current entry, so this copies that
                            // one entry in 8192-byte chunks.
                            while ((_bytesCount = input.Read(bytes, 0, bytes.Length)) > 0)
                            {
                                output.Write(bytes, 0, _bytesCount);
                            }

                        }

                        // The zip entry's timestamp becomes the file's last-write time.
                        // FillFromFilesets later compares that time with the server's Updated time
                        // to choose OutOfDate or NotUploaded.
                        File.SetLastWriteTimeUtc(finalPath, entry.DateTime);

                        // Delete comes before Move because File.Move with two arguments does not
                        // overwrite an existing target.
                        if (File.Exists(download.Document.FullPath))
                        {
                            File.Delete(download.Document.FullPath);
                        }
                        File.Move(finalPath, download.Document.FullPath);

                        success = true;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Failed to extract {0}: Exception {1}", download.Document.FullPath, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError($"{nameof(DocumentManager)}.{nameof(DocumentDownloaded)} failed for {download}", ex);
            }
            return success;
        }

        /// <summary>
        /// Reads a WebException response body as text, using Encoding.Default, for logging; a null
        /// response gives an empty string. It reads the stream's Length in one call and throws
        /// IOException if fewer bytes arrive.
        /// </summary>
        static string GetWebResponse(WebResponse response)
        {

            if (response != null)
            {
                Stream source = response.GetResponseStream();
                byte[] b = new byte[source.Length];
                if (source.Read(b, 0, (int)source.Length) != source.Length)
                {
                    throw new IOException("Unexpected end of stream");
                }

                return Encoding.Default.GetString(b);
            }
            return "";
        }

        /// <summary>
        /// A file path, when set, wins over in-memory Data. DownloadFile itself only fills Data.
        /// </summary>
        static Stream GetStream(DocumentDownload dl)
        {
            if (dl.DataPath != null)
            {
                return File.OpenRead(dl.DataPath);
            }
            return new MemoryStream(dl.Data);
        }

        #endregion

        #region Uploads

        /// <summary>
        /// Queues all documents for upload as necessary
        /// </summary>
        public void QueueAllForUpload()
        {
            // Scans under _documents and hands eligible documents that failed or were not yet
            // uploaded to AddUpload, which applies its own checks.
            lock (_documents)
            {
                foreach (Document doc in _documents)
                {
                    if (doc.Status == DocumentStatus.UploadFailed || doc.Status == DocumentStatus.NotUploaded)
                    {
                        //Only Upload the file if it's a geofence or if the user owns it
                        bool isGeofence = string.Equals(doc.Category, "Geofences", StringComparison.OrdinalIgnoreCase);
                        // SharedBy empty, or equal to the username ignoring case, means the
                        // current user owns the document. Geofences are uploaded regardless of
                        // owner.
                        bool isOwnDocument = (string.IsNullOrEmpty(doc.SharedBy) || (string.Equals(doc.SharedBy, _settingsManager.Username, StringComparison.CurrentCultureIgnoreCase)));
                        if (isGeofence || isOwnDocument)
                        {
                            // Subscription documents and names ending in .tmp (any case here) are
                            // never uploaded.
                            if (doc.Category == "SubscriptionDocuments" || Path.GetExtension(doc.FileName).ToLower() == ".tmp")
                            {
                                // Don't upload subscription documents....
                                continue;

                            }
                            int count;
                            // Example: a file that has failed twice this session has count 2,
                            // which reaches MAX_UPLOAD_FAIL_COUNT, so it is no longer queued.
                            // After only one failure it is queued again.
                            if (_sessionUploadFails.TryGetValue(doc.RelativeFile, out count))
                            {
                                if (count >= MAX_UPLOAD_FAIL_COUNT)
                                {
                                    continue;
                                }
                            }
                            AddUpload(doc);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Validates the document, then starts or queues its upload. Rejected without a status
        /// change: null documents, empty paths, missing or empty files, geofences outside Garvelin
        /// and GarvelinPrime, names with characters the S3 cleaner would change, and files that
        /// FileValidationHelper refuses.
        /// </summary>
        public void AddUpload(Document doc)
        {
            if (doc == null)
            {
                Logging.Instance.LogError("AddUpload: Ignoring null file");
                return;
            }
            if (string.IsNullOrWhiteSpace(doc.FullPath))
            {
                Logging.Instance.LogError("AddUpload: Ignoring document with empty full path");
                return;
            }
            if (!File.Exists(doc.FullPath))
            {
                Logging.Instance.LogError("AddUpload: Ignoring document which does not exist");
                return;
            }
            if (!(SettingsManager.Product == Product.Garvelin || SettingsManager.Product == Product.GarvelinPrime) && doc.Category == "Geofences")
            {
                return;
            }

            if (new FileInfo(doc.FullPath).Length == 0)
            {
                Logging.Instance.LogInformation("AddUpload: Ignoring empty file {0}", doc.FileName);
                return;
            }

            // Don't want to upload a file with an unsanitized name...
            bool hasIllegalChars = false;
            // Each "/"-separated segment is tested on its own. The separator itself is allowed,
            // while a character that RemoveIllegalCharsFromNameForS3 would change in any segment
            // rejects the file.
            if (doc.FileName.Contains("/"))
            {
                string[] parts = doc.FileName.Split('/');
                foreach (string part in parts)
                {
                    if (part != Garvelin.IO.FileHelper.RemoveIllegalCharsFromNameForS3(part))
                    {
                        hasIllegalChars = true;
                    }
                }
            }
            else
            {
                if (doc.FileName != Garvelin.IO.FileHelper.RemoveIllegalCharsFromNameForS3(doc.FileName))
                {
                    hasIllegalChars = true;
                }
            }
            if (hasIllegalChars)
            {
                Logging.Instance.LogInformation("AddUpload: Ignoring file with illegal characters {0}", doc.FileName);
                return;
            }

			// Don't want to upload temporary presentation file
			if (!FileValidationHelper.IsFileAllowedToBeUploaded(doc.FullPath))
			{
				Logging.Instance.LogInformation("AddUpload(Document doc) File " + doc.FullPath + " is not allowed to be uploaded onto Garvelin Server, skipping!");
				return;
			}

            DocumentUpload upload = new DocumentUpload(doc, false);

            // Don't add an upload if there's already a upload running for the same path	
            bool uploading = false;
            // Same duplicate rule as downloads: CompareTo against the combined active and queued
            // uploads.
            foreach (DocumentUpload u in ActiveAndQueuedUploads)
            {
                if (upload.Document.CompareTo(u.Document) == 0)
                {
                    uploading = true;
                    break;
                }
            }

            // TooBig documents are never queued. A duplicate leaves the existing upload and its
            // status alone.
            if (!uploading && upload.Document.Status != DocumentStatus.TooBig)
            {
                // QueuedUpload is set even when the upload starts at once; UploadUserFile later
                // changes it to Uploading.
                upload.Document.Status = DocumentStatus.QueuedUpload;
                bool active = false;
                lock (_activeUploads)
                {
                    // Uploads use the download limit. The start is dispatched with
                    // PlatformDispatch rather than the task launcher, and Upload then launches the
                    // actual transfer.
                    if (_activeUploads.Count < MaxSimultaneousDownloads)
                    {
                        active = true;
                        _activeUploads.Add(upload);
                        PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                            {
                                this.Upload(upload);
                            });
                    }
                }
                // UploadQueued's sender is the DocumentUpload.
                if (!active)
                {
                    lock (_queuedUploads)
                    {
                        _queuedUploads.Enqueue(upload);
                    }
                    if (UploadQueued != null)
                    {
                        UploadQueued(upload, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Runs one upload, then promotes a single queued upload by calling itself for it. While
        /// logged out, the upload is dropped from the active list without a status change, and no
        /// queued upload is promoted.
        /// </summary>
        void Upload(DocumentUpload upload)
        {
            if (!UserLoggedIn)
            {
                lock (_activeUploads)
                {
                    _activeUploads.Remove(upload);
                }
                return;
            }
            Console.WriteLine("DocumentManager:Upload - {0}", upload.Document.RelativeFile);

            if (UploadBegan != null)
            {
                UploadBegan(upload, EventArgs.Empty);
            }

            // Everything after UploadBegan runs on a launched task, so Upload returns before the
            // transfer ends.
            _taskLauncherService.LaunchTask(async () =>
            {
                await UploadUserFile(upload);
                Console.WriteLine("DocumentManager:Upload - upload finished for {0}", upload.Document.RelativeFile);

				// Reached after UploadUserFile returns. That method catches exceptions from the
				// transfer itself, so failed uploads also free their slot here.
				lock (_activeUploads)
                {
                    if (_activeUploads.Contains(upload))
                    {
                        _activeUploads.Remove(upload);
                    }
				}

                DocumentUpload dequeuedUpload = null;

                // Only one queued upload is promoted per finished upload, straight into the freed
                // slot without rechecking the limit.
                lock (_queuedUploads)
                {
                    if (_queuedUploads.Count > 0)
                    {
                        dequeuedUpload = _queuedUploads.Dequeue();
                    }
                }

                if (dequeuedUpload != null)
                {
                    lock (_activeUploads)
                    {
                        _activeUploads.Add(dequeuedUpload);
                    }

                    UploadDequeued?.Invoke(dequeuedUpload, EventArgs.Empty);

                    // The recursive call launches its own task, so queued uploads run one after
                    // another within each slot.
                    Upload(dequeuedUpload);
                }
            });
        }

        /// <summary>
        /// Zips the file in memory, sends it, and reports through HandleUploadDataCompleted, which
        /// sets the final status, counts errors and signals the upload. The early exits for
        /// disabled traffic and refused files set a status but do not call that handler.
        /// </summary>
        async Task UploadUserFile(DocumentUpload upload)
        {
            bool locked = false;
            try
            {
                Console.WriteLine("UploadUserFile: {0}", upload.Document.RelativeFile);

                upload.Document.Status = DocumentStatus.Uploading;

                string filepath = upload.Document.FullPath;

                if (SettingsManager.DisableNetworkTraffic)
                {
                    // The upload is marked failed directly, so it is not signalled and no session
                    // failure is counted.
                    upload.Document.Status = DocumentStatus.UploadFailed;
                    Logging.Instance.LogError("DocumentManager.UploadUserFile() aborted for " + upload.Document.FileName + " - network traffic disabled");
                    return;
                }

                // Don't want to upload temporary presentation file
				if (!FileValidationHelper.IsFileAllowedToBeUploaded(filepath))
				{
					// Refused files end as Unavailable, so QueueAllForUpload no longer picks them
					// up.
					Logging.Instance.LogInformation("UploadUserFile(DocumentUpload upload) File " + filepath + " is not allowed to be uploaded onto Garvelin Server, skipping!");
					upload.Document.Status = DocumentStatus.Unavailable;
					return;
				}


                // Hold off writing the export flightlog file and uploading at the same time
                if (string.Compare(upload.Document.FileName, "Summary.abfl", true) == 0)
                {
                    // The Summary.abfl file (name compared ignoring case) is read while holding
                    // FlightLogService.FlightLogLockObject. The lock is released as soon as the
                    // bytes are in memory, and the finally block releases it on any path that
                    // still holds it.
                    locked = true;
                    Monitor.Enter(FlightLogService.FlightLogLockObject);
                }

                byte[] data;
                FileInfo info = new FileInfo(filepath);
                if (info.Length < MAX_UPLOAD_SIZE)
                {
                    data = System.IO.File.ReadAllBytes(filepath);

                    if (locked)
                    {
                        Monitor.Exit(FlightLogService.FlightLogLockObject);
                        locked = false;
                    }

                    using (Stream memOutput = new MemoryStream())
                    using (ZipOutputStream zipOutput = new ZipOutputStream(memOutput))
                    {
                        // A single entry named after the file, at compression level 9, stamped
                        // with the file's UTC last-write time; the same time is sent as
                        // createdTime.
                        zipOutput.SetLevel(9);
                        ZipEntry entry = new ZipEntry(upload.Document.FileName);
                        var createdTime = new FileInfo(filepath).LastWriteTimeUtc;
                        entry.DateTime = createdTime;

                        zipOutput.PutNextEntry(entry);
                        zipOutput.Write(data, 0, data.Length);
                        zipOutput.Finish();

                        data = null;

                        // Copies the finished zip out of the memory stream. Finish has written the
                        // central directory; the stream is then rewound and read in one call, and
                        // a short read raises IOException.
                        byte[] remoteData = new byte[memOutput.Length];
                        memOutput.Seek(0, System.IO.SeekOrigin.Begin);

                        if (memOutput.Read(remoteData, 0, remoteData.Length) != remoteData.Length)
                        {
                            throw new System.IO.IOException("Unexpected end of stream");
                        }
                        zipOutput.Close();


                        Console.WriteLine(" - Username {0}", SettingsManager.ThunderCloudUsername);
                        Console.WriteLine(" - Category {0}", upload.Document.Category);
                        Console.WriteLine(" - Filename {0}", upload.Document.FileName);
                        Console.WriteLine(" -     Path {0}", upload.Document.RelativePath);


                        string url = _thunderCloudService.UploadFileHandlerUrl;
                        // createdTime uses the custom format yyyy-MM-ddTHH:mm:ssZ, in which T and
                        // Z are literal characters; the value is the file's UTC last-write time.
                        var variables = new CompatNameValueCollection
                        {
                            {"category", upload.Document.Category},
                            {"path", upload.Document.RelativePath},
                            {"filename", upload.Document.FileName},
                            {"createdTime", createdTime.ToString("yyyy-MM-ddTHH:mm:ssZ")},
                        };

                        Console.WriteLine(" - file: {0}", upload.Document.RelativeFile);
                        // Reset pairs with the Set that ends HandleUploadDataCompleted and the
                        // Wait below. HandleUploadDataCompleted is called before that Wait.
                        upload.Reset();

                        var resp = await _thunderCloudWebClient.ObbetixUploadData(
                            url: url,
                            requestParams: variables,
                            data: remoteData,
                            userState: upload,
                            progressCallback: progress => HandleUploadProgressChanged(progress.UserState, progress.Current, progress.Total)
                        );

                        HandleUploadDataCompleted(resp.UserState, resp.Exception, resp.Exception is TaskCanceledException);

                        Console.WriteLine(" - waiting for upload ({0})", upload.Document.RelativeFile);
                        upload.Wait();
                        Console.WriteLine(" - finished waiting for upload ({0})", upload.Document.RelativeFile);

                        // Success means neither cancelled nor errored, as recorded by
                        // HandleUploadDataCompleted. UploadedAction runs before the Document's
                        // TransferCompleteAction.
                        if (!upload.Cancelled && upload.Error == null)
                        {
                            // Upload Sucessful
                            if (upload.UploadedAction != null)
                            {
                                upload.UploadedAction();
                            }
                            if (upload.Document.TransferCompleteAction != null)
                            {
                                upload.Document.TransferCompleteAction();
                            }
                        }

                        if (upload.Error != null)
                        {
                            Console.WriteLine("Upload error: {0}", upload.Error.Message);
                        }
                    }
                }
                else
                {
                    // The upload is marked TooBig and reported as cancelled with no error.
                    // HandleUploadDataCompleted therefore keeps TooBig and raises UploadFailed,
                    // but counts no session failure.
                    Console.WriteLine("{0} is too big for upload - size is {1}", upload.Document.RelativeFile, info.Length);
                    upload.Cancelled = true;
                    upload.Document.Status = DocumentStatus.TooBig;
                    HandleUploadDataCompleted(upload, null, true);
                }

            }
            catch (WebException ex)
            {
                // A WebException's response body is logged. Every catch records the error and goes
                // through HandleUploadDataCompleted, which marks UploadFailed and increments the
                // session failure count.
                Logging.Instance.LogInformation(GetWebResponse(ex.Response));
                upload.Error = ex;
                HandleUploadDataCompleted(upload, ex, false);
            }
            catch (IOException ex)
            {
                Console.WriteLine("Error reading {0} for upload: {1}", upload.Document.RelativeFile, ex.Message);
                upload.Error = ex;
                HandleUploadDataCompleted(upload, ex, false);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("DocumentManager.UploadUserFile()", ex);
                upload.Error = ex;
                HandleUploadDataCompleted(upload, ex, false);
            }
            finally
            {
                // Releases the flight-log lock if an exception or the too-big path left it held.
                if (locked)
                {
                    Monitor.Exit(FlightLogService.FlightLogLockObject);
                }
            }
        }

        /// <summary>
        /// Forwards upload progress to the Document with a null sender; other user states are
        /// ignored.
        /// </summary>
        void HandleUploadProgressChanged(object eUserState, int eBytesSent, int eTotalBytesToSend)
        {
            DocumentUpload upload = eUserState as DocumentUpload;
            if (upload != null)
            {
                upload.Document.Progress(null, new DocumentProgressEventArgs(eBytesSent, eTotalBytesToSend));
            }
        }

        /// <summary>
        /// Final step for every reported upload. It records Cancelled and Error on the upload and
        /// raises UploadCompleted, also for failures, while the status still shows Uploading or
        /// TooBig. It then sets UploadFailed or Available and signals the upload. eUserState must
        /// be a DocumentUpload.
        /// </summary>
        void HandleUploadDataCompleted(object eUserState, Exception eError, bool eCancelled)
        {
            DocumentUpload upload = eUserState as DocumentUpload;
            Console.WriteLine("HandleUploadDataCompleted for " + upload.Document.RelativeFile);

            upload.Cancelled = eCancelled;
            upload.Error = eError;
            if (UploadCompleted != null)
            {
                UploadCompleted(upload, new EventArgs());
            }

            if (eCancelled || eError != null)
            {
                if (eCancelled)
                {
                    Console.WriteLine("Upload was cancelled for " + upload.Document.RelativeFile);
                    // If  TooBig never mind
                    if (upload.Document.Status != DocumentStatus.TooBig)
                    {
                        // A cancel alone sets UploadFailed but, unlike an error, does not count
                        // towards MAX_UPLOAD_FAIL_COUNT.
                        upload.Document.Status = DocumentStatus.UploadFailed;
                    }
                }
                if (eError != null)
                {
                    Logging.Instance.LogError("Upload error for " + upload.Document.RelativeFile, eError.Message);
                    upload.Document.Status = DocumentStatus.UploadFailed;
                    // Updated the failed count
                    var relativeFile = upload.Document.RelativeFile;

                    // Example: the first error for Routes/a.gpx stores 1 and the second stores 2,
                    // after which QueueAllForUpload stops picking up the file.
                    int count;
                    if (!_sessionUploadFails.TryGetValue(relativeFile, out count))
                    {
                        _sessionUploadFails.Add(relativeFile, 1);
                    }
                    else
                    {
                        _sessionUploadFails[relativeFile] = count + 1;
                    }
                }


                if (UploadFailed != null)
                {
                    UploadFailed(upload, new EventArgs());
                }
            }
            else
            {
                upload.Document.Status = DocumentStatus.Available;
            }
            // Note that we have done the upload.
            upload.Set();
        }


        #endregion

        #region Sharing

        /// <summary>
        /// Adds the document unless the queue snapshot already contains it, then starts a ShareAll
        /// pass either way.
        /// </summary>
        public void EnqueueForSharing(Document doc)
        {
            if (!QueuedShares.Contains(doc))
            {
                lock (_queuedShares)
                {
                    _queuedShares.Enqueue(doc);
                }
            }
            ShareAll();
        }

        public void ShareAll()
        {
            Console.WriteLine("DocumentManager:ShareAll");
            // Drains the queue on a dispatched callback. Failures that are not permanent are put
            // back only after the loop, so they are not retried in the same pass and wait for the
            // next ShareAll. Permanent failures are dropped.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    List<Document> failedShares = new List<Document>();
                    while (QueuedShares.Count > 0)
                    {
                        Document doc;
                        lock (_queuedShares)
                        {
                            doc = _queuedShares.Dequeue();
                        }
                        // Special case - if we've paused downloads, pretend there's nothing to share
                        if (SettingsManager.DisableNetworkTraffic)
                        {
                            break;
                        }

                        bool permanentFail;
                        if (!ShareDocument(doc, out permanentFail))
                        {
                            if (!permanentFail)
                            {
                                failedShares.Add(doc);
                            }
                        }
                    }
                    lock (_queuedShares)
                    {
                        foreach (Document doc in failedShares)
                        {
                            Console.WriteLine(" - adding share failure {0} back into queue", doc.RelativeFile);
                            _queuedShares.Enqueue(doc);
                        }
                    }
                });
        }

        /// <summary>
        /// Register this to get a callback if a share fails
        /// </summary>
        public Action ShareFailedAction { get; set; }

        /// <summary>
        /// Shares the file on the server side
        /// </summary>
        /// <param name="doc"></param>
        /// <returns>true if the share succeeded.</returns>
        bool ShareDocument(Document doc, out bool permanentFail)
        {
            // Asks the service to share the file by category, relative path and name. Logged out
            // returns false with permanentFail false, so ShareAll keeps the document queued. On
            // success the document is marked Shared, and unless it is a .geoinfo file a whiteboard
            // system message announces it.
            permanentFail = false;
            if (!UserLoggedIn)
            {
                return false;
            }
            Console.WriteLine("DocumentManager:ShareDocument {0} ", doc.RelativeFile);
            string username = SettingsManager.ThunderCloudUsername;
            bool success = _thunderCloudService.ShareUserFile(doc.Category, doc.RelativePath, doc.FileName, out permanentFail);
            if (success)
            {
                doc.Shared = true;

                if (Whiteboard.WhiteboardClient.Instance != null)
                {
                    // Don't want to announce this one...internal only!
                    if (Path.GetExtension(doc.FileName).ToLower() != ".geoinfo")
                    {
                        string message = "Shared the file '" + doc.FileName + "'";
                        Logging.Instance.LogInformation(username + " " + message);
                        Whiteboard.WhiteboardClient.Instance.SendSystemMessage(username, message);
                    }
                }
                return success;
            }

            Console.WriteLine(" - share failed");

            // On failure, the ShareFailedAction callback runs before the ShareFailed event.
            if (ShareFailedAction != null)
            {
                ShareFailedAction();
            }

            if (ShareFailed != null)
            {
                ShareFailed(doc, new EventArgs());
            }
            return success;
        }

        #endregion

        #region Deletion

        /// <summary>
        /// Ignores null and any document already pending by DocumentFileComparer. Otherwise the
        /// document is marked QueuedDelete and added to the persistent queue under its SyncRoot.
        /// Nothing is deleted until DeleteAll runs, which ProcessFilesets starts when online.
        /// </summary>
        public void EnqueueForDeletion(Document doc)
        {
            if (doc != null && !DeletedShares.Contains(doc, new DocumentFileComparer()))
            {
                Console.WriteLine($"EnqueueForDeletion: {doc.Category} -- {doc.FileName}");
                lock (_queuedDeletes.SyncRoot)
                {
                    doc.Status = DocumentStatus.QueuedDelete;
                    _queuedDeletes.Enqueue(doc);
                }
            }
        }

        /// <summary>
        /// Drains the delete queue on a dispatched async callback. Each document is marked
        /// Deleting, dropped if it belongs to another group's shared folder, and passed to
        /// DeleteDocument. Failures are re-queued as QueuedDelete after the loop. For each success,
        /// the matching list entry's DocumentDeletedAction runs and DocumentDeleted is raised.
        /// OnDeleteAllCompleted ends every pass.
        /// </summary>
        public void DeleteAll()
        {
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, async () =>
            {
                List<Document> failedDeletes = new List<Document>();
                List<Document> deletedDocList = new List<Document>();

                while (DeletedShares.Count > 0)
                {
                    Document doc;
                    lock (_queuedDeletes.SyncRoot)
                    {
                        doc = _queuedDeletes.Dequeue();
                        doc.Status = DocumentStatus.Deleting;
                    }

                    // Example: a delete queued while in group 5 and processed in group 7 points
                    // into SharedData/5, so it is dropped without deleting anything and is not
                    // re-queued.
                    if (IsQueuedDeleteForDifferentOperation(doc))
                    {
                        Logging.Instance.LogError($"DeleteAll dropping persisted delete outside current mission scope: file='{doc?.FileName}' fullPath='{doc?.FullPath}' currentSharedData='{SharedDataDirectory}' groupId='{SettingsManager.ThunderCloudGroupId}'");
                        continue;
                    }

                    // Special case - if we've paused downloads, pretend there's nothing to delete,
                    // and queue this document again with the failed ones
                    if (SettingsManager.DisableNetworkTraffic)
                    {
                        // The document just dequeued joins the failures and is re-queued below;
                        // the rest stay in the queue untouched.
                        failedDeletes.Add(doc);
                        break;
                    }
                    if (!await DeleteDocument(doc))
                    {
                        failedDeletes.Add(doc);
                    }
                    else
                    {
                        deletedDocList.Add(doc);
                    }
                }

                lock (_queuedDeletes.SyncRoot)
                {
                    foreach (Document doc in failedDeletes)
                    {
                        doc.Status = DocumentStatus.QueuedDelete;
                        _queuedDeletes.Enqueue(doc);
                    }
                }

                foreach (var doc in deletedDocList)
                {
                    Document localDoc = null;
                    lock (_documents)
                    {
                        // Exact, case-sensitive FullPath match, unlike GetDocument; the list entry
                        // may be a different object from the dequeued one.
                        localDoc = _documents.Where(x => x.FullPath == doc.FullPath).FirstOrDefault();
                    }

                    if (localDoc != null)
                    {
                        localDoc.DocumentDeletedAction?.Invoke();
                    }

                    DocumentDeleted?.Invoke(doc, EventArgs.Empty);
                }

                OnDeleteAllCompleted?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// True only for a path inside DataDirectory/SharedData but outside the current
        /// SharedDataDirectory. Example: DataDirectory /d and group 7 give /d/SharedData/7, so
        /// /d/SharedData/5/Routes/x.gpx returns true and /d/UserDocuments/a.pdf returns false.
        /// Where SharedDataDirectory is DataDirectory itself, every SharedData path counts as
        /// current. Null or empty paths return false.
        /// </summary>
        private bool IsQueuedDeleteForDifferentOperation(Document doc)
        {
            if (doc == null || string.IsNullOrEmpty(doc.FullPath))
            {
                return false;
            }

            var dataRoot = Path.Combine(DataDirectory, "SharedData");
            // Alternate separators are normalised so the prefix tests work for paths built either
            // way. Each prefix gets a trailing separator, so SharedData/7 does not also match
            // SharedData/70.
            var docPath = doc.FullPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);

            var dataRootPrefix = dataRoot.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!docPath.StartsWith(dataRootPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            var currentSharedDataPrefix = SharedDataDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return !docPath.StartsWith(currentSharedDataPrefix, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Local-only removal: deletes the file and its thumbnail, marks Deleted, and removes the
        /// document from the list even when the file delete throws. The server is not contacted.
        /// </summary>
        public void RemoveDocument(Document doc)
        {

            try
            {
                if (File.Exists(doc.FullPath))
                {
                    File.Delete(doc.FullPath);
                }

                ThumbnailManager.DeleteThumbnail(doc.FullPath);

                doc.Status = DocumentStatus.Deleted;
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("ThunderCloudClient.RemoveDocument() - exception deleting local file", ex);
            }
            lock (_documents)
            {
                _documents.Remove(doc);

            }

        }

        /// <summary>
        /// Deletes the local file and thumbnail, then the server copy where this product handles
        /// it. Returns true for subscription documents, a successful server delete, or C2
        /// categories other than RhdRoutes and FlightLogs. Returns false when logged out, on a
        /// server error, or when the server is unreachable, so DeleteAll re-queues the document.
        /// </summary>
        public async Task<bool> DeleteDocument(Document doc)
        {
            if (!UserLoggedIn)
            {
                return false;
            }
            Console.WriteLine("DocumentManager:DeleteDocument {0} ", doc.RelativeFile);
            bool success = false;
            try
            {
                if (File.Exists(doc.FullPath))
                {
                    // A local failure is only logged; the server delete below still goes ahead.
                    await FileUtilities.DeleteFileWithRetries(doc.FullPath, 10, 500);
                }

                ThumbnailManager.DeleteThumbnail(doc.FullPath);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("ThunderCloudClient.DeleteDocument() - exception deleting local file", ex);
            }

            // Server deletes apply to every product except C2, and for C2 only to RhdRoutes and
            // FlightLogs. Other C2 documents count as deleted after the local delete alone.
            if (SettingsManager.Product != Product.C2 || doc.Category == "RhdRoutes" || doc.Category == "FlightLogs")
            {
                // Subscription documents are only removed from the in-memory list; no server call
                // is made for them.
                if (doc.Category == "SubscriptionDocuments")
                {
                    lock (_documents)
                    {
                        _documents.Remove(doc);
                    }

                    success = true;
                }
                else
                {
                    // Try and delete the file from the server
                    if (Reachability2.Instance.IsReachable)
                    {
                        // Needs IsReachable. When the server is unreachable, success stays false
                        // but the status below still becomes Deleted, and DeleteAll re-queues the
                        // document for a later pass.
                        var res = _thunderCloudService.DeleteFile(doc.Category, doc.RelativePath, doc.FileName);
                        if (!string.IsNullOrEmpty(res.Error))
                        {
                            Logging.Instance.LogError($"DeleteDocument - cat: '{doc.Category}' path: '{doc.RelativePath}' file: '{doc.FileName}'", res.Error);
                            DocumentDeleteFailed?.Invoke(doc, EventArgs.Empty);
                            return false;
                        }
                        else
                        {
                            success = true;
                        }
                    }

                    doc.Status = DocumentStatus.Deleted;
                }
            }
            else
            {
                success = true;
            }
            return success;
        }

        #endregion

        #region Renames

        /// <summary>
        /// Queues the document unless it is already queued, then starts RenameAll. The new name is
        /// read from doc.NewName when the rename runs.
        /// </summary>
        public void EnqueueForRenaming(Document doc)
        {
            if (!QueuedRenames.Contains(doc))
            {
                lock (_queuedRenames)
                {
                    _queuedRenames.Enqueue(doc);
                }
            }
            RenameAll();
        }

        /// <summary>
        /// Renames all queued files
        /// </summary>
        public void RenameAll()
        {
            Console.WriteLine("DocumentManager:RenameAll");
            // Dispatched drain of the rename queue. RenameDocument hands each result to a
            // callback, so this loop does not wait for outcomes.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    List<Document> failedRenames = new List<Document>();
                    while (QueuedRenames.Count > 0)
                    {
                        Document doc;
                        lock (_queuedRenames)
                        {
                            doc = _queuedRenames.Dequeue();
                        }
                        // Special case - if we've paused downloads, pretend there's nothing to rename
                        if (SettingsManager.DisableNetworkTraffic)
                        {
                            break;
                        }

                        RenameDocument(doc);

                    }
                    lock (_queuedRenames)
                    {
                        foreach (Document doc in failedRenames)
                        {
                            Console.WriteLine(" - adding rename failure {0} back into queue", doc.RelativeFile);
                            _queuedRenames.Enqueue(doc);
                        }
                    }
                });
        }

        /// <summary>
        /// Register this to get a callback if a rename fails
        /// </summary>
        public Action<string> RenameFailedAction { get; set; }

        /// <summary>
        /// Asks the server to rename the file to NewName. On success, the local file is renamed
        /// through Document.RenameDocument, blocking the callback until done; then the thumbnail at
        /// the document's FullPath is deleted and DocumentRenamed is raised. On failure the error
        /// text goes to the log and to RenameFailedAction. While logged out nothing happens and the
        /// document is not re-queued.
        /// </summary>
        void RenameDocument(Document doc)
        {
            if (!UserLoggedIn)
            {
                return;
            }
            Console.WriteLine("DocumentManager:RenameDocument {0} to {1} ", doc.RelativeFile, doc.NewName);

            _thunderCloudService.RenameUserFileAsync(doc.Category, doc.RelativePath, doc.FileName, doc.NewName, response =>
            {
                if (response.Error != null)
                {
                    Logging.Instance.LogInformation("RenameDocument(): " + response.Error);

                    if (RenameFailedAction != null)
                        RenameFailedAction(response.Error);
                }
                else
                {
                    doc.RenameDocument().GetAwaiter().GetResult();
                    ThumbnailManager.DeleteThumbnail(doc.FullPath);
                    if (DocumentRenamed != null)
                    {
                        DocumentRenamed(this, EventArgs.Empty);
                    }
                }
            });
        }

        #endregion

        #region Moves
        /// <summary>
        /// Wraps the document and target path; the duplicate check uses MoveDocument's equality. A
        /// newly queued document is marked Moving, and MoveAll is started either way.
        /// </summary>
        public void EnqueueForMoving(Document doc, string newPath)
        {
            MoveDocument moveDoc = new MoveDocument(doc, newPath);
            if (!QueuedMoves.Contains(moveDoc))
            {
                lock (_queuedMoves)
                {
                    doc.Status = DocumentStatus.Moving;
                    _queuedMoves.Enqueue(moveDoc);
                }
            }
            MoveAll();
        }

        public void MoveAll()
        {
            Console.WriteLine("DocumentManager:MoveAll");
            // Drains the move queue on a dispatched callback. Failed moves are put back after the
            // loop and wait for the next MoveAll call.
            PlatformDispatch.DispatchAsync(PlatformDispatchPriority.Default, () =>
                {
                    List<MoveDocument> failedMoves = new List<MoveDocument>();
                    while (QueuedMoves.Count > 0)
                    {
                        MoveDocument moveDoc;
                        lock (_queuedMoves)
                        {
                            moveDoc = _queuedMoves.Dequeue();
                        }
                        // Special case - if we've paused downloads, pretend there's nothing to move
                        if (SettingsManager.DisableNetworkTraffic)
                        {
                            break;
                        }
                        if (!MoveDocument(moveDoc))
                        {
                            failedMoves.Add(moveDoc);
                        }
                    }
                    lock (_queuedMoves)
                    {
                        foreach (MoveDocument doc in failedMoves)
                        {
                            Console.WriteLine(" - adding move failure {0} back into queue", doc.Document.RelativeFile);
                            _queuedMoves.Enqueue(doc);
                        }
                    }
                });
        }


        /// <summary>
        /// Register this to get a callback if a move fails
        /// </summary>
        public Action MoveFailedAction { get; set; }

        /// <summary>
        /// Asks the server to move the file to NewPath and returns its result. Only a shared
        /// document gets a whiteboard announcement, and .geoinfo files never do. While logged out
        /// it returns false, so MoveAll re-queues the move. The document's status is not changed
        /// here.
        /// </summary>
        bool MoveDocument(MoveDocument moveDoc)
        {
            if (!UserLoggedIn)
            {
                return false;
            }
            Document doc = moveDoc.Document;
            Console.WriteLine("DocumentManager:MoveDocument {0} to {1} ", doc.RelativeFile, moveDoc.NewPath);
            string username = SettingsManager.ThunderCloudUsername;
            string oldName = doc.FileName;
            bool success = _thunderCloudService.MoveUserFile(doc.Category, doc.RelativePath, doc.FileName, moveDoc.NewPath);
            if (success)
            {
                if (doc.Shared && Whiteboard.WhiteboardClient.Instance != null)
                {
                    // Don't want to announce this one...internal only!
                    if (Path.GetExtension(doc.FileName).ToLower() != ".geoinfo")
                    {
                        Whiteboard.WhiteboardClient.Instance.SendSystemMessage(username, string.Format("Moved the file '{0}' to '{1}", oldName, moveDoc.NewPath));
                    }
                }
                if (DocumentMoved != null)
                {
                    DocumentMoved(this, EventArgs.Empty);
                }
            }
            else
            {
                Console.WriteLine(" - move failed");

                if (MoveFailedAction != null)
                {
                    MoveFailedAction();
                }
            }
            return success;
        }
        #endregion

        #endregion

        /// <summary>
        /// Runs the route upload on a launched task and reports the number of recipients reached
        /// through doneCallback, which may be null.
        /// </summary>
        public void UploadRoute(List<int> destinationUserIds, Action<int> doneCallback)
        {
            _taskLauncherService.LaunchTask(async () =>
            {
                int okCount = await UploadRouteInner(destinationUserIds);

                doneCallback?.Invoke(okCount);
            }, TASK_LAUNCH_OPTION);
        }

        /// <summary>
        /// With isDefaultRouteFile fixed at true, the file is always
        /// DataDirectory/CurrentRoute.gpx. It is zipped once and sent to each recipient in turn,
        /// 100 ms apart, and a response without an exception counts as delivered. An exception
        /// stops the loop and returns the count reached so far.
        /// </summary>
        async Task<int> UploadRouteInner(List<int> destinationUserIds)
        {
            string routeFile = string.Empty;
            bool isDefaultRouteFile = true;
            int okCount = 0;
            try
            {
                Console.WriteLine("UploadCurrentRoute");
                string fileName = isDefaultRouteFile ? CURRENT_SHARED_ROUTE_NAME : Path.GetFileName(routeFile);
                string filePath = isDefaultRouteFile ? Path.Combine(DataDirectory, fileName) : routeFile;
                if (File.Exists(filePath))
                {
                    FileInfo info = new FileInfo(filePath);
                    if (info.Length < MAX_UPLOAD_SIZE)
                    {
                        byte[] input = File.ReadAllBytes(filePath);
                        using (Stream memOutput = new MemoryStream())
                        using (ZipOutputStream zipOutput = new ZipOutputStream(memOutput))
                        {
                            zipOutput.SetLevel(9);
                            ZipEntry entry = new ZipEntry(CURRENT_SHARED_ROUTE_NAME);
                            var createdTime = new FileInfo(filePath).LastWriteTimeUtc;
                            entry.DateTime = createdTime;
                            zipOutput.PutNextEntry(entry);
                            zipOutput.Write(input, 0, input.Length);
                            zipOutput.Finish();
                            byte[] remoteData = new byte[memOutput.Length];
                            memOutput.Seek(0, System.IO.SeekOrigin.Begin);
                            if (memOutput.Read(remoteData, 0, remoteData.Length) != remoteData.Length)
                            {
                                throw new IOException("Unexpected end of stream");
                            }
                            zipOutput.Close();

                            Logging.Instance.LogInformation($"{nameof(UploadRouteInner)}: zip complete, sending to {destinationUserIds.Count}");

                            string url = _thunderCloudService.UploadRouteHandlerUrl;
                            var fileStampStr = createdTime.ToString("yyyy-MM-ddTHH:mm:ssZ");

                            foreach (var id in destinationUserIds)
                            {
                                await Task.Delay(100);

                                Logging.Instance.LogInformation($"{nameof(UploadRouteInner)}: uploading for {id}");

                                var variables = new CompatNameValueCollection
                                    {
                                        {"destinationuserid", id.ToString()},
                                        {"createdTime", fileStampStr}
                                    };

                                // The same zipped bytes go to every recipient; only
                                // destinationuserid differs between requests.
                                var resp = await _thunderCloudWebClient.ObbetixUploadData(
                                    url: url,
                                    requestParams: variables,
                                    data: remoteData,
                                    userState: null
                                );

                                if (resp.Exception == null)
                                {
                                    okCount++;
                                }
                            }
                        }
                    }
                    else
                    {
                        Logging.Instance.LogInformation("UploadCurrentRoute: Route file too big");
                    }
                }
                else
                {
                    Logging.Instance.LogInformation("UploadCurrentRoute: Route file not found");
                }
            }
            catch (WebException ex)
            {
                Logging.Instance.LogInformation(GetWebResponse(ex.Response));
            }
            catch (IOException ex)
            {
                string msg = string.Format("UploadCurrentRoute: Error reading CurrentRoute.gpx");
                Logging.Instance.LogError(msg, ex);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("UploadCurrentRoute", ex);
            }

            return okCount;
        }

        /// <summary>
        /// Synchronous upload for one recipient. It zips the given file under the fixed entry name
        /// CurrentFlightLog.gpx and blocks until the upload call completes. Returns true once that
        /// call has returned without throwing.
        /// </summary>
        public bool UploadFlightLog(int destinationUserId, string CurrentFlightLogFile)
        {
            bool ret = false;
            try
            {
                Console.WriteLine("CurrentFlightLog: " + CurrentFlightLogFile);
                string fileName = Path.GetFileName(CurrentFlightLogFile);
                string filePath = CurrentFlightLogFile;
                if (File.Exists(filePath))
                {
                    FileInfo info = new FileInfo(filePath);
                    if (info.Length < MAX_UPLOAD_SIZE)
                    {
                        byte[] input = System.IO.File.ReadAllBytes(filePath);
                        using (Stream memOutput = new MemoryStream())
                        using (ZipOutputStream zipOutput = new ZipOutputStream(memOutput))
                        {
                            zipOutput.SetLevel(9);
                            ZipEntry entry = new ZipEntry("CurrentFlightLog.gpx");
                            var createdTime = new FileInfo(filePath).LastWriteTimeUtc;
                            entry.DateTime = createdTime;
                            zipOutput.PutNextEntry(entry);
                            zipOutput.Write(input, 0, input.Length);
                            zipOutput.Finish();
                            byte[] remoteData = new byte[memOutput.Length];
                            memOutput.Seek(0, System.IO.SeekOrigin.Begin);
                            if (memOutput.Read(remoteData, 0, remoteData.Length) != remoteData.Length)
                            {
                                throw new System.IO.IOException("Unexpected end of stream");
                            }
                            zipOutput.Close();

                            string url = _thunderCloudService.UploadRouteHandlerUrl;
                            var variables = new CompatNameValueCollection
                            {
                                {"destinationuserid", destinationUserId.ToString()},
                                {"createdTime", createdTime.ToString("yyyy-MM-ddTHH:mm:ssZ")}
                            };

                            // Blocks the calling thread on the async upload via
                            // GetAwaiter().GetResult().
                            _thunderCloudWebClient.ObbetixUploadData(
                                url: url,
                                requestParams: variables,
                                data: remoteData,
                                userState: null
                            ).ConfigureAwait(false).GetAwaiter().GetResult();

                            ret = true;
                        }
                    }
                    else
                    {
                        Logging.Instance.LogInformation("UploadFlightLog: CurrentFlightLog file too big");
                    }
                }
                else
                {
                    Logging.Instance.LogInformation("UploadFlightLog: CurrentFlightLog file not found");
                }
            }
            catch (WebException ex)
            {
                Logging.Instance.LogInformation(GetWebResponse(ex.Response));
            }
            catch (IOException ex)
            {
                string msg = string.Format("UploadFlightLog: Error reading CurrentFlightLog.gpx");
                Logging.Instance.LogError(msg, ex);
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("UploadFlightLog", ex);
            }
            return ret;
        }

        /// <summary>
        /// Delete Shared data - necessary for changing sort, group, flight. 
        /// </summary>				
        public void PurgeOldSharedData()
        {
            // Each folder is deleted in its own try block, so a failure is logged and the
            // remaining folders are still removed. All four paths are under DataDirectory itself,
            // not SharedDataDirectory.
            try
            {
                string geofenceFolder = Path.Combine(DataDirectory, "Geofences");
                if (Directory.Exists(geofenceFolder))
                {
                    Directory.Delete(geofenceFolder, true);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("PurgeOldSharedData", ex);
            }

            try
            {
                string routes = Path.Combine(DataDirectory, "Routes");
                if (Directory.Exists(routes))
                {
                    Directory.Delete(routes, true);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("PurgeOldSharedData", ex);
            }

            try
            {
                string docs = Path.Combine(DataDirectory, "UserDocuments/Shared");
                if (Directory.Exists(docs))
                {
                    Directory.Delete(docs, true);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("PurgeOldSharedData", ex);
            }

            try
            {
                string points = Path.Combine(DataDirectory, "PointsOfInterest");
                if (Directory.Exists(points))
                {
                    Directory.Delete(points, true);
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.LogError("PurgeOldSharedData", ex);
            }
        }


        /// <summary>
        /// Normalises file names in the user-document and route folders under DataDirectory. For
        /// Garvelin and GarvelinPrime it also normalises the current group's shared documents and
        /// routes.
        /// </summary>
        public void NormaliseFilenames()
        {
            NormaliseFolders(Path.Combine(DataDirectory, "UserDocuments"));
            NormaliseFolders(Path.Combine(DataDirectory, "Routes"));

            if (SettingsManager.Product == Product.Garvelin || SettingsManager.Product == Product.GarvelinPrime)
            {
                NormaliseFolders(Path.Combine(SharedDataDirectory, "UserDocuments/Shared"));
                NormaliseFolders(Path.Combine(SharedDataDirectory, "Routes"));
            }
        }

        /// <summary>
        /// Depth-first: subfolders are handled before the files in this folder. Each name has
        /// diacritics removed and is then passed, with its folder, to WindowsSafeFilename. A
        /// changed name is renamed on disk, and a failed rename is logged without stopping the
        /// rest. baseFolder must start with DataDirectory for the console line's Substring.
        /// </summary>
        void NormaliseFolders(string baseFolder)
        {
            Console.WriteLine("Normalising {0}", baseFolder.Substring(DataDirectory.Length));
            if (Directory.Exists(baseFolder))
            {
                try
                {
                    foreach (string subdir in Directory.GetDirectories(baseFolder))
                    {
                        NormaliseFolders(subdir);
                    }

                    foreach (string file in Directory.GetFiles(baseFolder))
                    {
                        string fileName = Path.GetFileName(file);
                        string normalisedName = fileName.RemoveDiacritics();
                        normalisedName = Garvelin.IO.FileHelper.WindowsSafeFilename(Path.GetDirectoryName(file), normalisedName);
                        if (fileName != normalisedName)
                        {
                            Logging.Instance.LogInformation("DocumentManager NormaliseFilename: Renaming {0} to {1}\n", fileName, normalisedName);

                            try
                            {
                                File.Move(file, Path.Combine(Path.GetDirectoryName(file), normalisedName));
                            }
                            catch (Exception ex)
                            {
                                string msg = string.Format("DocumentManager NormaliseFolder Error renaming {0} to {1}", fileName, normalisedName);
                                Logging.Instance.LogError(msg, ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError("DocumentManager NormaliseFolder", ex.Message);
                }
            }
        }
    }
}
