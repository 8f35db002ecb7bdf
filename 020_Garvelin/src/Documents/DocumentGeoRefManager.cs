/*
 * Keeps an in-memory list of georeferenced document pages and keeps each document's georef
 * metadata file in step with it. Finished document synchronisation, finished subscription
 * extraction and ScanForGeoRefsNow each reset a one-shot timer. When the timer fires, it scans the
 * custom, shared and subscription document directories into a staging list, swaps the result into
 * the main list under a lock and raises OnGeorefsUpdated. AddPageGeoRef and DeletePageGoeRef edit
 * the main list directly, rewrite that document's metadata from every entry it still has, queue an
 * upload for shared documents, request synchronisation and send a whiteboard refresh.
 * MapDocumentPage and PageGeoRef are the serialisable records being handled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Garvelin.Common;
using Garvelin.Components.Common;


using Garvelin.Components.ThunderCloud.Client;

using Garvelin.Core;

using Garvelin.ThunderCloud.Client.Whiteboard;


using PRITEDEX.Freedom.Domain;

using PRITEDEX.Freedom.Settings;

namespace Garvelin.Documents
{
    /// <summary>
    /// This manages document geo referencing metadata.
    /// 
    /// Is also responsible for syncing geo reference metadata within the Shared document store.
    /// </summary>
    public class DocumentGeoRefManager
    {     

        /// <summary>
        /// Singleton; the private constructor subscribes to DocumentManager and resolves a service
        /// from UIContext.Actx, so both must be reachable when this type is first used.
        /// </summary>
        public static readonly DocumentGeoRefManager Instance = new DocumentGeoRefManager();
        private readonly OneShotTimer _downloadedOneShot;

        /// <summary>
        /// Raised only from the timer callback after a scan has been swapped in; adding or deleting
        /// a page does not raise it.
        /// </summary>
        public event EventHandler OnGeorefsUpdated;

        private readonly MapDocumentList _mapDocumentList = new MapDocumentList();
        /// <summary>
        /// Guards _mapDocumentList during the swap, edits, metadata rebuilds, copies and top-georef
        /// lookups.
        /// </summary>
        private readonly object _listLock = new object();

        /// <summary>
        /// Staging list filled by the scan, so readers of _mapDocumentList never see a
        /// half-finished scan.
        /// </summary>
        private readonly MapDocumentList _tempList = new MapDocumentList();
        private readonly object _tempListLock = new object();
        

        private DocumentGeoRefManager()
        {
            _mapDocumentList = new MapDocumentList();


            // Scan callback. It runs when the timer fires, and each Reset from the handlers below
            // triggers it again.
            _downloadedOneShot = new OneShotTimer(
                4000,
                () =>
                {
                    try
                    {

                        Console.WriteLine(" - Scanning for georefence data");
                        lock (_tempListLock)
                        {
                            // Cleared first so that nothing left from an earlier scan is carried
                            // into this one.
                            _tempList.GeoReferencedPages.Clear();
                            ScanForDocumentGeoReferencing(
                                    DocumentManager.Instance.CustomDocumentsDirectoryPath,
                                    DocumentManager.Instance.SharedDocumentsDirectoryPath,
                                    DocumentManager.Instance.SubscriptionDocumentsDirectoryPath);                            
                        }
                        Console.WriteLine(" - done scanning");

                        lock(_listLock)
                        {
                            // The main list's contents are replaced in one locked step, and the
                            // staging list is then emptied.
                            _mapDocumentList.GeoReferencedPages.Clear();
                            _mapDocumentList.GeoReferencedPages.AddRange(_tempList.GeoReferencedPages);
                            _tempList.GeoReferencedPages.Clear();
                        }

                        // Invoked after both locks are released, so handlers can read
                        // GeoReferencedPages without blocking the callback.
                        OnGeorefsUpdated?.Invoke(this, new EventArgs());

                    }
                    catch (Exception ex)
                    {
                        // Failures in the scan, the swap or an event handler are logged and not
                        // rethrown; if the scan or swap fails, the event is not raised.
                        Garvelin.Common.Logging.Instance.LogError("_downloadedOneShot", ex);
                    }
                });
            
            DocumentManager.Instance.SyncronisationComplete += HandleSyncronisationComplete;
            UIContext.Actx.GetService<IThunderCloudResFileManager>().ExtractionCompleted += HandleSubscriptionExtractionCompleted;
        }

        private void HandleSyncronisationComplete(object sender, EventArgs e)
        {
            _downloadedOneShot.Reset();
        }

        private void HandleSubscriptionExtractionCompleted(object sender, EventArgs e)
        {
            _downloadedOneShot.Reset();
        }

        public void ScanForGeoRefsNow()
        {
            _downloadedOneShot.Reset();
        }


        /// <summary>
        /// Each directory is scanned independently: an exception from one is logged and the
        /// remaining paths are still scanned.
        /// </summary>
        public void ScanForDocumentGeoReferencing(params string[] documentsDirPaths)
        {
            foreach(var documentsDirPath in documentsDirPaths)
            { 
                try
                {
                    ScanForDocumentGeoReferencingInner(documentsDirPath);
                }
                catch (Exception ex)
                {
                    Logging.Instance.LogError("GeoRef scan for: " + documentsDirPath, ex);
                }
            }
        }

        /// <summary>
        /// Recursive and depth-first: the files of a directory are handled before its
        /// subdirectories. A path that does not exist is skipped silently.
        /// </summary>
        private void ScanForDocumentGeoReferencingInner(string documentsDirPath)
        {
            if (Directory.Exists(documentsDirPath))
            {
                var documentFiles = Directory.GetFiles(documentsDirPath);
                foreach (var documentFile in documentFiles)
                {
                    // Metadata files are skipped so they are not treated as documents in their own
                    // right.
                    if(Path.GetExtension(documentFile) == ".geoinfo") //Ignore .geoinfo
                    {
                        continue;
                    }

                    // A document counts as georeferenced only if its companion metadata file
                    // exists.
                    var possibleGeoMetaData = DocumentGeoRef.GetGeoMetaDataPath(documentFile);
                    
                    if (File.Exists(possibleGeoMetaData))
                    {
                        //If document not in db, or status is Deleted, Deleting or QueuedDelete ignore it
                        //Ugly, but the database cache is updated in background poll after the file is downloaded.
                        //So it is possible that a document is in the cache as Deleted or something as it could not be deleted because the laptop it was 
                        //destroyed from did not have the .geoinfo file, and restored by another laptop.
                        try
                        {
                            Document document = DocumentManager.Instance.GetDocument(documentFile);
                            // Documents that DocumentManager does not know, or that are deleted or
                            // being deleted, are left out even though their metadata file exists.
                            if (document == null
                                || document.Status == DocumentStatus.Deleted
                                || document.Status == DocumentStatus.Deleting
                                || document.Status == DocumentStatus.QueuedDelete)
                            {
                                continue;
                            }

                            DocumentGeoRef docGeoRef = DocumentGeoRef.FromFile(possibleGeoMetaData);
                            // Metadata with no pages is skipped, so a document whose last georef
                            // was removed does not appear in the list.
                            if (docGeoRef.GeoReferencedPages.Count == 0) //Ignore empty georef files (can exist as a result of setting an empty georef)
                            {
                                continue;
                            }

                            // One MapDocumentPage is added per page entry, so a document with
                            // three georeferenced pages adds three entries.
                            foreach (PageGeoRef pageGeoRef in docGeoRef.GeoReferencedPages)
                            {
                                MapDocumentPage mapDocumentPage = new MapDocumentPage
                                {
                                    DocumentPath = documentFile,
                                    PageGeoRef = pageGeoRef
                                };
                                _tempList.GeoReferencedPages.Add(mapDocumentPage);
                            }
                        }
                        catch(Exception ex)
                        {
                            // Any exception in this block, including one from GetDocument, causes
                            // the metadata file to be deleted; a failure to delete it is logged
                            // and the scan continues.
                            Logging.Instance.LogError("Error loading georef metadata " + possibleGeoMetaData + ". Deleting.",ex);
                            //Delete the file if argh!
                            try
                            {
                                File.Delete(possibleGeoMetaData);
                            }
                            catch (Exception ex2)
                            {
                                Logging.Instance.LogError("Error on delete: " + possibleGeoMetaData, ex2);
                            }
                        }
                    }
                }

                var documentDirs = Directory.GetDirectories(documentsDirPath);
                foreach (var documentDir in documentDirs)
                {
                    ScanForDocumentGeoReferencingInner(documentDir);
                }
            }
        }

        /// <summary>
        /// A null page or null DocumentPath is ignored. With replaceSamePages, entries with the
        /// same path and page number are removed before the new one is added; without it, entries
        /// for the same page can accumulate.
        /// </summary>
        public void AddPageGeoRef(MapDocumentPage mapDocumentPage, bool replaceSamePages = false)
        {
            if (mapDocumentPage?.DocumentPath == null)
            {
                return;
            }
            
            lock (_listLock)
            {
                if(replaceSamePages)
                {
                    // Matches are collected first and removed afterwards, because removing from a
                    // List<T> while enumerating it throws InvalidOperationException.
                    List<MapDocumentPage> docsToRemove = new List<MapDocumentPage>();
                    foreach (var addedMapDocumentPage in _mapDocumentList.GeoReferencedPages)
                    {
                        //Search for added doc page
                        if (addedMapDocumentPage.DocumentPath == mapDocumentPage.DocumentPath && addedMapDocumentPage.PageGeoRef.PageNumber == mapDocumentPage.PageGeoRef.PageNumber)
                        {                            
                            docsToRemove.Add(addedMapDocumentPage);                        
                        }
                    }

                    foreach(var docToRemove in docsToRemove)
                    {
                        _mapDocumentList.GeoReferencedPages.Remove(docToRemove);
                    }
                }

                _mapDocumentList.GeoReferencedPages.Add(mapDocumentPage);                
            }

            // Runs after the lock is released because BuildDocumentMetadata takes _listLock
            // itself. It also runs before the upload is queued, so the metadata file already holds
            // the new contents.
            BuildDocumentMetadata(mapDocumentPage.DocumentPath);

            //Force shared upload of .geoinfo
            ForceSharedUpload(mapDocumentPage);

            DocumentManager.Instance.SynchroniseDocuments();

            WhiteboardClient.Instance.SendDelayedRefreshMessage();
        }

        /// <summary>
        /// Removes every entry whose path, page number, latitude and longitude all equal the given
        /// page's values, compared as exact doubles. The rewrite, upload, sync and refresh steps
        /// still run when nothing matched.
        /// </summary>
        public void DeletePageGoeRef(MapDocumentPage mapDocumentPage)
        {
            if (mapDocumentPage?.DocumentPath == null)
            {
                return;
            }

            lock (_listLock)
            {
                List<MapDocumentPage> docsToRemove = new List<MapDocumentPage>();
                foreach (var existingMapDocumentPage in _mapDocumentList.GeoReferencedPages)
                {
                    //If document, pageNumber and location are the same then remove the existing georef
                    if ((existingMapDocumentPage.DocumentPath == mapDocumentPage.DocumentPath) && 
                        (existingMapDocumentPage.PageGeoRef.PageNumber == mapDocumentPage.PageGeoRef.PageNumber) &&
                        (existingMapDocumentPage.PageGeoRef.Location.Latitude == mapDocumentPage.PageGeoRef.Location.Latitude) &&
                        (existingMapDocumentPage.PageGeoRef.Location.Longitude == mapDocumentPage.PageGeoRef.Location.Longitude))
                    {
                        docsToRemove.Add(existingMapDocumentPage);
                    }
                }

                foreach (var docToRemove in docsToRemove)
                {
                    _mapDocumentList.GeoReferencedPages.Remove(docToRemove);
                }
            }

            // If no entries remain for the document, an empty DocumentGeoRef is saved, and a later
            // scan skips it because it has no pages.
            BuildDocumentMetadata(mapDocumentPage.DocumentPath);

            //Force shared upload of .geoinfo
            ForceSharedUpload(mapDocumentPage);

            DocumentManager.Instance.SynchroniseDocuments();

            WhiteboardClient.Instance.SendDelayedRefreshMessage();
        }

        /// <summary>
        /// MapDocumentPage does not override Equals, so this matches only the same object, not an
        /// equal path and page.
        /// </summary>
        public bool Contains(MapDocumentPage mapDocumentPage)
        {
            return _mapDocumentList.GeoReferencedPages.Contains(mapDocumentPage);
        }

        /// <summary>
        /// The file is rebuilt from all in-memory entries for the document, not just the one that
        /// changed, so it mirrors the list.
        /// </summary>
        private void BuildDocumentMetadata(string documentPath)
        {
            DocumentGeoRef documentGeoRef = new DocumentGeoRef();
            lock (_listLock)
            {
                foreach (var mapDocumentPage in _mapDocumentList.GeoReferencedPages)
                {
                    if (mapDocumentPage.DocumentPath == documentPath)
                    {
                        documentGeoRef.AddPageGeoRef(mapDocumentPage.PageGeoRef);
                    }
                }
            }

            documentGeoRef.Save(documentPath);
        }

        //Forces the upload of a shared .geoinfo file
        //This works around problems where syncronisation doesn't occur quickly enough after the geoinfo's creation.
        //(This is a very hacky solution, but it seems to work).
        private void ForceSharedUpload(MapDocumentPage mapDocumentPage)
        {
            string geoMetaDataPath = DocumentGeoRef.GetGeoMetaDataPath(mapDocumentPage.DocumentPath);

            string geoMetaDataDir = Path.GetFileName(Path.GetDirectoryName(geoMetaDataPath));
            // Uploads are forced only when the metadata file's immediate parent folder is named
            // "Shared", for example a path ending in \Shared\ followed by the file name.
            if (geoMetaDataDir == "Shared")
            {
                string docFileName = Path.GetFileName(geoMetaDataPath);
                // The lookup uses the metadata path. If DocumentManager does not know it yet, a
                // temporary Document with status NotUploaded is built for the shared folder and
                // the file name, so AddUpload has something to queue.
                Document doc = DocumentManager.Instance.GetDocument(geoMetaDataPath);
                if (doc == null) //Not picked up by sync timer yet so create a temp instance
                {
                    doc = new Document("SharedDocuments",             //DisplayPrefix
                                                        DocumentManager.Instance.SharedDataDirectory,    //ParentStorageLocation
                                                        "UserDocuments", //ParentDocumentsType
                                                        "Shared", //ParentSubFolderPath
                                                        docFileName, //DocumentFileName
                                                        DocumentStatus.NotUploaded
                                                    );
                }

                DocumentManager.Instance.AddUpload(doc);
            }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it freely; changes to the
        /// copy do not affect the manager, although the page objects themselves are shared.
        /// </summary>
        public IList<MapDocumentPage> GeoReferencedPages
        {
            get
            {
                lock (_listLock)
                {
                    return new List<MapDocumentPage>(_mapDocumentList.GeoReferencedPages);
                }
            }
        }

        /// <summary>
        /// Returns the entry with the lowest page number for the file. For pages 3, 0 and 5 it
        /// returns page 0; on ties the first one found wins because the comparison is strict. A
        /// null or empty file, or no match, returns null.
        /// </summary>
        public MapDocumentPage GetTopGeoref(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return null;
            }

            int bestGeoref = int.MaxValue;
            MapDocumentPage result = null;

            lock (_listLock)
            {
                foreach (var mapDocumentPage in _mapDocumentList.GeoReferencedPages)
                {
                    if (mapDocumentPage.DocumentPath == file && mapDocumentPage.PageGeoRef.PageNumber < bestGeoref)
                    {
                        result = mapDocumentPage;
                        bestGeoref = mapDocumentPage.PageGeoRef.PageNumber;
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Wrapper around the page list; the XmlArray attribute fixes the element name used when it is
    /// serialised.
    /// </summary>
    public class MapDocumentList
    {
        public MapDocumentList()
        {
            GeoReferencedPages = new List<MapDocumentPage>();
        }

        //Type declared to avoid serialisation issues with 3rd party
        [XmlArray("GeoReferencedPages")]
        public List<MapDocumentPage> GeoReferencedPages { get; set; }
    }

    /// <summary>
    /// Pairs a document path with the georef of one of its pages; a document with several
    /// georeferenced pages has one instance per page.
    /// </summary>
    public class MapDocumentPage
    {
        public MapDocumentPage()
        {
        }

        public string DocumentPath { get; set; }

        public PageGeoRef PageGeoRef { get; set; }

        /// <summary>
        /// A PDF with a page number above 0 opens in the executable associated with .pdf, with the
        /// zero-based page converted to one-based: page 2 gives /A "page=3". Page 0 and other file
        /// types open through the shell. Every error, including a missing PDF reader, is logged by
        /// message and not rethrown.
        /// </summary>
        public void Open()
        {
            try
            {
                //No page number just open based on geoinfo page number
                if (PageGeoRef.PageNumber > 0 && Path.GetExtension(DocumentPath).ToLower() == ".pdf")
                {
                    //Get PDF viewer exe
                    var pdfExePath = Garvelin.IO.FileHelper.FileExtentionInfo(Garvelin.IO.AssocStr.Executable, ".pdf");

                    if(!string.IsNullOrEmpty(pdfExePath))
                    {
                        
                        // Example command line for the Adobe Reader Viewer (DC assumed...)           
                        // "C:\Program Files\Adobe\Acrobat DC\Acrobat\Acrobat.exe" /A "page=ACTUAL_PAGE_NUMBER" INPUT.pdf

                        //Add 1 to page number because it is 0 based
                        var args = String.Format("/A \"page={0}\" \"{1}\"", PageGeoRef.PageNumber + 1, DocumentPath);

                        Console.WriteLine(pdfExePath + "\n" + args);
                        System.Diagnostics.Process.Start(pdfExePath, args);

                    }
                    else
                    {
                        throw new Exception("No Default PDF reader found, please install a PDF reader first.");
                    }
                }
                else //Default Windows open
                {
                    System.Diagnostics.Process.Start(DocumentPath);
                }
            }
            catch(Exception ex)
            {
                Garvelin.Common.Logging.Instance.LogError("MapDocumentPage.Open() error: " + ex.Message);
            }
        }

        public override string ToString()
        {
            return $"[MapDocumentPage: DocumentPath={DocumentPath}, PageGeoRef={PageGeoRef}]";
        }
    }
    

    /// <summary>
    /// Position and page number of one document page's map marker, plus optional overlay
    /// parameters. The parameterless constructor sets the Document icon as the default.
    /// </summary>
    public class PageGeoRef
    {
        public PageGeoRef()
        {
            Icon = DocumentMapIcon.Document;
        }

        public PageGeoRef(double latitude, double longitude, int pageNumber, DocumentMapIcon icon)
        {
            PageNumber = pageNumber;
            Latitude = latitude;
            Longitude = longitude;
            Icon = icon;
        }

        public int PageNumber { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        //Map overlay data
        public bool CanOverlayMap { get; set; }
        public double OverlayCentreLatitude { get; set; }
        public double OverlayCentreLongitude { get; set; }
        public Single Overlay1To1Scale { get; set; }
        public Single OverlayScale { get; set; }
        public Single OverlayRotationRadians { get; set; }

        /// <summary>
        /// Derived from Latitude and Longitude on each read and excluded from XML, so only the two
        /// numeric properties are stored.
        /// </summary>
        [XmlIgnore]
        public Location Location { get { return new Location(Latitude, Longitude); } }

        public DocumentMapIcon Icon { get; set; }


        public override string ToString()
        {
            return $"[PageGeoRef: PageNumber={PageNumber}, Latitude={Latitude}, Longitude={Longitude}, Location={Location}, Icon={Icon}]";
        }
    }
}
