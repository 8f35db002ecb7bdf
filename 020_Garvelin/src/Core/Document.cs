using System;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using Garvelin.Common;
using Garvelin.Components.Common.IO;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Desktop.IO;
using Garvelin.IO;

namespace Garvelin.Core
{
    /// <summary>
    /// Documents order and compare by CategoryLocation combined with RelativeFile, ignoring case,
    /// so two instances for the same stored file sort together.
    /// </summary>
    public class Document : IComparable
    {
        public event EventHandler DocumentStatusChanged;
        public event EventHandler<DocumentProgressEventArgs> TransferProgressed;

        public Guid Uid { get; set; }
        public Guid RefUid { get; set; }
        public string FileName { get; set; }
        public string RelativePath { get; set; }
        /// <summary>
        /// This is set by the DocumentManager during construction.
        /// All the files are stored under one directory with an optional category subdirectory.
        /// This is split out so it won't  have to be exposed for the webservice.
        /// </summary>
        public string FullPath { get; private set; }


        /// <summary>
        /// This is the directory structure in the document root.
        /// </summary>
        public string RelativeFile { get; private set; }
        /// <summary>
        /// Only written through SetStatus, so Available always follows the current status.
        /// </summary>
        private DocumentStatus _status;
        public DocumentStatus Status
        {
            get { return _status; }
            set { SetStatus(value); }
        }
        public bool Available { get; private set; }




        public bool Deleted { get; set; }

        /// <summary>
        /// A label to categorize this file inside the store
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// The directory location
        /// </summary>
        public string CategoryLocation { get; set; }
        /// <summary>
        /// A string with info from the document.
        /// </summary>
        public string Info { get; set; }
        private bool _shared;
        /// <summary>
        /// Whether the document is shared on the following hut.
        /// </summary>
        public bool Shared
        {
            get { return _shared; }
            set
            {
                _shared = value;
                NotifyStatusChanged();
            }
        }

        /// <summary>
        /// Who the document was shared by.
        /// </summary>
        public string SharedBy { get; set; }

        /// <summary>
        /// The date the document was shared on.
        /// </summary>
        public DateTime ShareDate { get; set; }

        /// <summary>
        /// The time the document was last changed.
        /// </summary>
        public DateTime LastChangeDate { get; set; }

        /// <summary>
        /// Used when renaming a document.
        /// </summary>
        public string NewName { get; set; }
        
        /// <summary>
        /// If the upload has failed this will be true.
        /// The server should remove this document.
        /// </summary>
        public bool Orphaned { get; set; }

        public bool IsGeoinfo
        {
            // Case-insensitive, so ".GEOINFO" counts as a companion file too.
            get { return String.Compare(Path.GetExtension(FileName), ".geoinfo", true) == 0; }
        }

        /// <summary>
        /// This action will be done by the DocumentManager when the transfer has completed.
        /// For upload, this is used when a new file has been added to the to queue. When the queue is empty
        /// and all the files has been uploaded this method is called.
        /// For download the method is called in DownloadEnd.
        /// If this is called on an asynchronous thread, the callback needs to be marshalled accordingly.
        /// </summary>
        public Action TransferCompleteAction { get; set; }

        /// <summary>
        /// The action that is called in OnDocumentsChanged because the document has been deleted.
        /// </summary>
        public Action DocumentDeletedAction { get; set; }

        /// <summary>
        /// This method is called by DocumentManager.AddDocument, when adding a new document to the manager.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="documentRoot"></param>
        /// <param name="categoryLocation"></param>
        /// <param name="relativePath"></param>
        /// <param name="filename"></param>
        /// <param name="status"></param>
        public Document(string category, string documentRoot, string categoryLocation, string relativePath, string filename, DocumentStatus status) : this(category, documentRoot, categoryLocation, relativePath, filename, status, null, null)
        {
        }

        public Document(string category, string documentRoot, string categoryLocation, string relativePath, string filename, DocumentStatus status, Guid? uid = null, Guid? refUid = null)
        {
            Category = category;
            CategoryLocation = categoryLocation;
            Uid = uid ?? Guid.Empty;
            RefUid = refUid ?? Guid.Empty;
            RelativePath = relativePath;

            // The stored name is cleaned, but the full path below is built from the raw filename,
            // so the two can differ when the name held illegal characters.
            FileName = FileHelper.RemoveIllegalCharsFromNameForS3(filename);

            // Relative path can  be ""
            if (string.IsNullOrEmpty(relativePath))
            {
                // With no relative path the file sits directly in the category directory and
                // RelativeFile is just the name.
                FullPath = Path.GetFullPath(Path.Combine(documentRoot, categoryLocation, filename));
                RelativeFile = FileName;
            }
            else
            {
                FullPath = Path.GetFullPath(Path.Combine(documentRoot, categoryLocation, relativePath, filename));
                RelativeFile = Path.Combine(RelativePath, FileName);
            }

            // Assigned last so the availability and change event see a fully built document.
            Status = status;
        }

        public async System.Threading.Tasks.Task RenameDocument()
        {
            // Does nothing when no new name is pending; NewName is cleared afterwards so a second
            // call is a no-op.
            if (!string.IsNullOrEmpty(NewName))
            {
                // The thumbnail is keyed by path, so the old one is dropped before the file moves.
                ThumbnailManager.DeleteThumbnail(FullPath);

                var directory = Path.GetDirectoryName(this.FullPath);
                NewName = StringExtensions.RemoveDiacritics(NewName);
                NewName = FileHelper.RemoveIllegalCharsFromNameForS3(NewName);
                // Picks a free name in the same directory so the rename never overwrites another
                // file.
                NewName = FileHelper.GetUniqueName(Path.Combine(directory, NewName));
                var newPath = Path.GetFullPath(Path.Combine(directory, NewName));
                // Retries up to 10 times, 500 apart, before giving up; if it throws, paths and
                // FileName stay unchanged.
                await FileUtilities.RenameFileWithRetriesAsync(this.FullPath, newPath, 10, 500);
                this.FullPath = newPath;

                // Keeps the relative directory and swaps only the name, e.g. "a\b.txt" renamed to
                // "c.txt" becomes "a\c.txt".
                this.RelativeFile = Path.Combine(Path.GetDirectoryName(this.RelativeFile), NewName);

                ThumbnailManager.DeleteThumbnail(FullPath);

                this.FileName = NewName;
                NewName = "";
                NotifyStatusChanged();
            }
        }

        /// <summary>
        /// Copies identity, paths and status but not category, sharing or callbacks; setting Status
        /// may raise DocumentStatusChanged.
        /// </summary>
        public void Update(Document fromDoc)
        {
            this.Uid = fromDoc.Uid;
            this.RefUid = fromDoc.RefUid;
            this.LastChangeDate = fromDoc.LastChangeDate;
            this.FileName = fromDoc.FileName;
            this.RelativeFile = fromDoc.RelativeFile;
            this.Status = fromDoc.Status;
            this.FullPath = fromDoc.FullPath;
        }

        /// <summary>
        /// This constructor is used to create a document based on a pre-built structure. It is
        /// used when every img is to be uploaded to the server, and populate the queue with files.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="documentRoot"></param>
        /// <param name="categoryLocation"></param>
        /// <param name="fullPath"></param>
        /// <param name="status"></param>
        public Document(string category, string documentRoot, string categoryLocation, string fullPath, DocumentStatus status)
        {
            Category = category;
            CategoryLocation = categoryLocation;

            // Need to go through this always to get correct relative path
            var rootPath = fullPath.Substring(Path.Combine(documentRoot, categoryLocation).Length + 1);
            // A file directly in the category directory gives an empty RelativePath.
            RelativePath = Path.GetDirectoryName(rootPath);

            FullPath = Path.GetFullPath(fullPath);

            FileName = Path.GetFileName(fullPath);
            FileName = Garvelin.IO.FileHelper.RemoveIllegalCharsFromNameForS3(FileName);

            RelativeFile = Path.Combine(RelativePath, FileName);
            Status = status;
            
            // A failure to read the timestamp is only logged, leaving LastChangeDate at its
            // default.
            try
            {
                if (File.Exists(fullPath))
                {
                    LastChangeDate = new FileInfo(fullPath).LastWriteTime;
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError(String.Format("Document ctor - failed to get LastWriteTime for {0} : {1}", DocumentManager.StripPath(fullPath), e.Message));
            }
        }

        public int CompareTo(object obj)
        {
            // Throws when obj is not a Document.
            Document doc = (Document)obj;
            return String.Compare(Path.Combine(this.CategoryLocation, RelativeFile), Path.Combine(doc.CategoryLocation, doc.RelativeFile), StringComparison.InvariantCultureIgnoreCase);
        }

        public void NotifyStatusChanged()
        {
            if (this.DocumentStatusChanged != null)
            {
                this.DocumentStatusChanged(this, new EventArgs());
            }
        }

        private void SetStatus(DocumentStatus value)
        {
            // The change event fires only on a real change, but availability is recomputed every
            // time.
            if (_status != value)
            {
                _status = value;
                SetAvailability();
                if (this.DocumentStatusChanged != null)
                {
                    this.DocumentStatusChanged(this, new EventArgs());
                }
            }
            else
            {
                SetAvailability();
            }
        }

        private void SetAvailability()
        {
            Available = AvailibilityFromStatus(_status);
        }

        /// <summary>
        /// Every upload-side state counts as available because the file is already present locally;
        /// other states count as not available.
        /// </summary>
        public static bool AvailibilityFromStatus(DocumentStatus status)
        {
            switch (status)
            {
                case DocumentStatus.Available:
                case DocumentStatus.Uploading:
                case DocumentStatus.QueuedUpload:
                case DocumentStatus.NotUploaded:
                case DocumentStatus.UploadFailed:
                case DocumentStatus.TooBig:
                case DocumentStatus.Uploaded:
                    return true;
            }

            return false;
        }


        public void Progress(object sender, DocumentProgressEventArgs args)
        {
            if (TransferProgressed != null)
                TransferProgressed(this, args);
        }

        public string GetMd5()
        {
            // Lowercased so hashes compare equal regardless of the case the service returns.
            return Common.UIContext.Actx.GetService<IThunderCloudDownloadManager>(false)
                .GetMd5HashFromFile(FullPath).ToLower();
        }

        public override string ToString()
        {
            return LastChangeDate.ToString();
        }

        /// <summary>
        /// Returns null for a geoinfo file itself or when no companion with the same base name is
        /// registered.
        /// </summary>
        public Document GetGeoinfoDoc()
        {
            Document geoinfo = null;
            if (!this.IsGeoinfo)
            {
                string relFile;
                if (String.IsNullOrEmpty(RelativePath))
                {
                    relFile = Path.GetFileNameWithoutExtension(this.FileName) + ".geoinfo";
                }
                else
                {
                    relFile = Path.Combine(RelativePath, Path.GetFileNameWithoutExtension(this.FileName) + ".geoinfo");
                }
                // The lookup key includes the category location, matching the form used by
                // CompareTo.
                relFile = Path.Combine(this.CategoryLocation, relFile);
                geoinfo = DocumentManager.Instance.GetDocumentRelative(relFile);
            }

            return geoinfo;
        }
    }
}
