using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Net;

using Garvelin.IO;
using System.Security.AccessControl;
using Garvelin.Common;
using Garvelin.Core;
using PRITEDEX.Freedom.Settings;

#pragma warning disable 618 // Disable all: This class is using a lot of old Classes, we disable it to avoid 70 lines of warnings.

namespace PRITEDEX.Freedom.DataAccess.Notams
{
    /// <summary>
    /// Threaded downloader for new NOTAM files over web service.
    /// </summary>
    public static class NotamUpdater
    {
        /// <summary>
        /// Fallback address, used when the configured updater URL is unusable or no port is
        /// configured.
        /// </summary>
        const string URI = "https://update.notams.example/NotamDownloadHandler.ashx?data={0}";
        const string BASE_FILENAME = "NotamDefinition.";
        const string ZIPPED_FILENAME = "NotamDefinition.zip";
        const string BACKUP_FILENAME = "NotamDefinition.backup";
        const string CURRENT_FILENAME = "NotamDefinition.vector";
        const string CONTROL_FILENAME = "NotamDefinition.control";
        /// <summary>
        /// Both the downloaded zip and the unzipped vector file must be at least this size,
        /// 1,048,576 bytes, or the update is dropped.
        /// </summary>
        private const long ONE_MEGABYTE = 1048576;
        /// <summary>
        /// Local write time of the current file, sent to the server, e.g. "2024-03-05 14:30:00
        /// "GMT"+01:00".
        /// </summary>
        const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss \"GMT\"zzz";
        static DateTime s_downloadStartTime;
        static bool s_updateInProgress;
        /// <summary>
        /// Gets or sets a value indicating whether [update in progress].
        /// </summary>
        /// <value><c>true</c> if [update in progress]; otherwise, <c>false</c>.</value>
        private static bool UpdateInProgress
        {
            // A flag left set for more than 10 minutes after the download started is cleared, so a
            // stuck update cannot block all later ones.
            get
            {
                //install should not take that long. just temp apply 
                if (s_updateInProgress)
                {
                    if ((DateTime.Now - s_downloadStartTime).TotalMinutes > 10)
                    {
                        Logging.Instance.LogInformation("NotamUpdate: Resetting InProgress flag due to timeout.");
                        s_updateInProgress = false;
                    }
                }

                return s_updateInProgress;
            }
            set { s_updateInProgress = value; }
        }

        public static event EventHandler UpdateBegan;
        public static event EventHandler<NotamUpdateProgessEventArgs> UpdateProgressed;
        public static event EventHandler<NotamUpdateCompletedEventArgs> UpdateCompleted;


        /// <summary>
        /// Paths for one update run, set by SetFilename before each download.
        /// </summary>
        static class Filename
        {
            public static string Zipped { get; set; }
            public static string Backup { get; set; }
            public static string Current { get; set; }
            public static string Control { get; set; }

            public static string Folder { get; set; }

            public static string UnzipFolder { get; set; }
            public static string UnzippedNew { get; set; }
            public static string UnzippedControl { get; set; }

        }

        private static void SetFilename(string path)
        {
            Filename.Folder = path;

            Filename.Zipped = System.IO.Path.Combine(Filename.Folder, ZIPPED_FILENAME);
            Filename.Backup = Path.Combine(Filename.Folder, BACKUP_FILENAME);
            Filename.Current = Path.Combine(Filename.Folder, CURRENT_FILENAME);
            Filename.Control = Path.Combine(Filename.Folder, CONTROL_FILENAME);

            // Unzipping goes into the user temp folder, so the new files first appear there and
            // are then moved into the data folder.
            Filename.UnzipFolder = Path.GetTempPath();
            Filename.UnzippedNew = Path.Combine(Filename.UnzipFolder, CURRENT_FILENAME);
            Filename.UnzippedControl = Path.Combine(Filename.UnzipFolder, CONTROL_FILENAME);
        }

        public static void UpdateAsync()
        {
            UpdateAsync(SystemSettings.Current.VectorDataDirectory);
        }

        /// <summary>
        /// Starts the download of new NOTAM data.
        /// </summary>
        /// <param name="path">The path.</param>
        static void UpdateAsync(string path)
        {
            // Only one update runs at a time; a second request is dropped while the flag is set
            // and not yet timed out.
            if (UpdateInProgress)
            {
                Logging.Instance.LogInformation("NotamUpdate: Update already in progress, aborting new request.");
                return;
            }

            UpdateInProgress = true;
            if (UpdateBegan != null)
                UpdateBegan(typeof(NotamUpdater), EventArgs.Empty);

            // The start time is set after the flag, but before any read of it here, so the timeout
            // check sees this run's time.
            s_downloadStartTime = DateTime.Now;

            SetFilename(path);

            //Delete zipped file before we begin.
            if (File.Exists(Filename.Zipped))
            {
                File.Delete(Filename.Zipped);
            }

            string uri = string.Empty;
            try
            {
                String version;

                // With no control file, version "00000000" is sent, formatted from zero as 8 hex
                // digits.
                version = (File.Exists(Filename.Control))
                        ? File.ReadAllText(Filename.Control)
                        : String.Format("{0:x8}", 0);

                var lastUpdate = (File.Exists(Filename.Current))
                        ? File.GetLastWriteTime(Filename.Current).ToString(DATE_TIME_FORMAT)
                        : String.Empty;

                var url = SettingsManager.NotamUpdaterUrl + "/NotamDownloadHandler.ashx?data={0}";

                Uri uriResult;
                // Check if the URL is an absolute, then check that it is using http or https
                if (!(Uri.TryCreate(url, UriKind.Absolute, out uriResult)
                    && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps))
                    || string.IsNullOrEmpty(SettingsManager.NotamUpdaterPort))
                {
                    url = URI;
                }

                // The request data is a contact address, version and last update time, joined by
                // CRLF, UTF-8 encoded and then Base64 encoded into the query.
                uri = String.Format(url, Convert.ToBase64String(Encoding.UTF8.GetBytes(
                    String.Format("{0}\r\n{1}\r\n{2}",
                        "info@notams.example",
                        version,
                        lastUpdate))));

                WebClient client = new WebClient();
                client.DownloadProgressChanged += NotifyUpdateProgress;
                client.DownloadFileCompleted += UpdatePostDownload;

                Logging.Instance.LogInformation("NotamUpdaterV2 - about to download Notams");
                client.DownloadFileAsync(new Uri(uri), Filename.Zipped);
            }
            catch (WebException e)
            {
                if (UpdateCompleted != null)
                    UpdateCompleted(typeof(NotamUpdater), new NotamUpdateCompletedEventArgs(false));
                Console.WriteLine(e);
                NotamHolder.Start();
            }
        }

        private static void NotifyUpdateProgress(Object sender, DownloadProgressChangedEventArgs e)
        {
            if (UpdateProgressed != null)
            {
                UpdateProgressed(sender, new NotamUpdateProgessEventArgs("Downloading NOTAMs", e.BytesReceived, e.TotalBytesToReceive));
            }
        }

        /// <summary>
        /// Runs when DownloadFileAsync finishes. Every failure path reports UpdateCompleted(false)
        /// and clears the in-progress flag before returning.
        /// </summary>
        private static void UpdatePostDownload(object sender, AsyncCompletedEventArgs e)
        {
            WebClient client = (WebClient)sender;

            // Handlers are removed and the client is disposed first, so this one-shot client
            // cannot fire again.
            client.DownloadProgressChanged -= NotifyUpdateProgress;
            client.DownloadFileCompleted -= UpdatePostDownload;
            client.Dispose();

            Logging.Instance.LogInformation("NotamUpdaterV2 - download finished");
            // Let's check that everthing is ok so far, the downloaded file may be invalid.
            if (e.Error != null)
            {
                Logging.Instance.LogInformation("Download failed - " + e.Error.Message);
                if (e.Error.InnerException != null)
                {
                    Logging.Instance.LogInformation(" - inner exception - " + e.Error.InnerException.Message);
                }
                if (UpdateCompleted != null)
                    UpdateCompleted(typeof(NotamUpdater), new NotamUpdateCompletedEventArgs(false));
                UpdateInProgress = false;
                return;
            }

            if (e.Cancelled == true)
            {
                Logging.Instance.LogInformation("NotamUpdaterV2 - download was canceled");
                if (UpdateCompleted != null)
                    UpdateCompleted(typeof(NotamUpdater), new NotamUpdateCompletedEventArgs(false));
                UpdateInProgress = false;
                return;
            }

            // check that downloaded zip file is reasonable in size.
            if (File.Exists(Filename.Zipped))
            {
                FileInfo fiZip = new FileInfo(Filename.Zipped);
                if (fiZip.Length < ONE_MEGABYTE)
                {
                    File.Delete(Filename.Zipped);
                    Logging.Instance.LogInformation("NotamUpdaterV2 - discard zipped content, too small");
                    if (UpdateCompleted != null)
                        UpdateCompleted(typeof(NotamUpdater), new NotamUpdateCompletedEventArgs(false));
                    UpdateInProgress = false;
                    return;
                }

                // Everything is good, let's set the zipped file as including full db.
                SetSkipBackupAttribute(Filename.Zipped);
            }

            //Lets try to unzip the downloaded NOTAM file.
            try
            {
                GarvelinZipper.Inflate(Filename.Zipped, Filename.UnzipFolder);
            }
            catch (Exception exc)
            {
                Logging.Instance.LogError("NotamUpdaterV2: Failed to unzip " + Filename.Zipped + " into " + Filename.UnzipFolder + " fail: " + exc.Message);

                if (UpdateCompleted != null)
                    UpdateCompleted(typeof(NotamUpdater), new NotamUpdateCompletedEventArgs(false));
                UpdateInProgress = false;
                return;
            }

            // let's check that the files that we wanted are actually there.
            if (File.Exists(Filename.UnzippedNew) == false || File.Exists(Filename.UnzippedControl) == false)
            {
                Logging.Instance.LogError("NotamUpdaterV2: Failed to find " + Filename.UnzippedNew + " or " + Filename.UnzippedControl);
                if (UpdateCompleted != null)
                    UpdateCompleted(typeof(NotamUpdater), new NotamUpdateCompletedEventArgs(false));
                UpdateInProgress = false;
                return;
            }

            // Check the unzipped file again
            if (File.Exists(Filename.UnzippedNew))
            {
                System.IO.FileInfo fiNew = new System.IO.FileInfo(Filename.UnzippedNew);
                if (fiNew.Length < ONE_MEGABYTE)
                {
                    Logging.Instance.LogError("NotamUpdaterV2: " + Filename.UnzippedNew + " is too small - discarding");
                    if (UpdateCompleted != null)
                        UpdateCompleted(typeof(NotamUpdater), new NotamUpdateCompletedEventArgs(false));
                    UpdateInProgress = false;
                    return;
                }
            }

            // We can assume that everything is OK here, so let's start the synchronization.
            SetSkipBackupAttribute(Filename.UnzippedNew);

            bool success = false;
            Logging.Instance.LogInformation("Stopping NOTAM subsystem");
            // The swap happens under the holder's lock with the subsystem stopped, so no reader
            // has the vector file open while it is replaced.
            lock (NotamHolder.Lock)
            {
                try
                {
                    // Shut down the map display.
                    NotamHolder.Stop();

                    // Force a garbage collection to try and ensure there are no lingering handles or locks on the old file.
                    GC.Collect();
                    // Finalizers of dropped readers may still hold file handles, and the delete
                    // and move below would fail on a locked file.
                    GC.WaitForPendingFinalizers();

                    // We will keep only 1 backup version, so if it exists there is no fear to delete it
                    if (File.Exists(Filename.Backup))
                    {
                        File.Delete(Filename.Backup);
                    }

                    // Save the current version as backup, to be sure to not delete file just yet.
                    RenameFile(Filename.Current, Filename.Backup);

                    // Just to be safe, we try to delete the file first.
                    if (File.Exists(Filename.Current))
                    {
                        File.Delete(Filename.Current);
                    }

                    // File.Move will not overwrite, so the old control file has to go before the
                    // new one is moved in.
                    File.Delete(Filename.Control);
                    File.Move(Filename.UnzippedNew, Filename.Current);
                    File.Move(Filename.UnzippedControl, Filename.Control);

                    // Turning off access-rule protection lets both files inherit permissions from
                    // the data folder, not keep the ones from the temp folder.
                    FileSecurity currentSecurity = new FileSecurity();
                    currentSecurity.SetAccessRuleProtection(false, false);
                    File.SetAccessControl(Filename.Current, currentSecurity);

                    FileSecurity controlSecurity = new FileSecurity();
                    controlSecurity.SetAccessRuleProtection(false, false);
                    File.SetAccessControl(Filename.Control, controlSecurity);

                    // Start back up the display.
                    NotamHolder.Start();

                    // We have finished moving the new NOTAM files, so let's set skip backup flag.
                    SetSkipBackupAttribute(Filename.Backup);
                    SetSkipBackupAttribute(Filename.UnzippedNew);
                    SetSkipBackupAttribute(Filename.UnzippedControl);

                    success = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to update NOTAMS");
                    Console.WriteLine(ex);
                    Logging.Instance.LogError(String.Format("Failed to update NOTAMS {0}, reason: {1}", Filename.Current, ex.Message), ex);

                    // Put the previous data back if the new file did not arrive, then restart the display.
                    if (!File.Exists(Filename.Current))
                    {
                        RenameFile(Filename.Backup, Filename.Current);
                    }
                    try
                    {
                        NotamHolder.Start();
                    }
                    catch (Exception startEx)
                    {
                        Logging.Instance.LogError("Failed to restart NOTAM subsystem", startEx);
                    }
                }

                Logging.Instance.LogInformation("NOTAM subsystem is back");
            }

            // The zip is removed whether the swap succeeded or failed.
            if (File.Exists(Filename.Zipped))
            {
                File.Delete(Filename.Zipped);
            }

            if (UpdateCompleted != null)
                UpdateCompleted(typeof(NotamUpdater), new NotamUpdateCompletedEventArgs(success));
            UpdateInProgress = false;
        }

        private static void RenameFile(string from, string to)
        {
            try
            {
                if (File.Exists(from))
                {
                    File.Move(from, to);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(String.Format("Failed to rename file {0}, reason: {1}", from, e.Message));
                Logging.Instance.LogError(String.Format("Failed to rename file {0}, reason: {1}", from, e.Message), e);
            }
        }

        private static void SetSkipBackupAttribute(string path)
        {
        }
    }


    /// <summary>
    /// Handles informing progress of download of DB file.
    /// </summary>
    public class NotamUpdateProgessEventArgs : EventArgs
    {
        public NotamUpdateProgessEventArgs(string title, long progress, long total)
        {
            Title = title;
            Progress = progress;
            Total = total;
        }

        /// <summary>
        /// Gets the progress.
        /// </summary>
        /// <value>The progress in bytes.</value>
        public long Progress { get; private set; }

        /// <summary>
        /// Gets the total.
        /// </summary>
        public long Total { get; private set; }

        /// <summary>
        /// Copy title to inform user of updating contents.
        /// </summary>
        public string Title { get; private set; }
    }

    /// <summary>
    /// Handles creation of EventArgs after a download of new NOTAM file is complete.
    /// </summary>
    public class NotamUpdateCompletedEventArgs : EventArgs
    {
        public NotamUpdateCompletedEventArgs(bool success)
        {
            Success = success;
        }

        public bool Success { get; private set; }
    }
}
