/*
 * Checks a remote date file for a newer airspace data set and, if the user agrees, downloads and
 * installs it. The constructor fetches the server date and blocks, pumping window messages for up
 * to five seconds. Update then compares that date with the one stored in a local control file,
 * asks the user, and starts an asynchronous zip download. When the download finishes, the zip is
 * unpacked into a download folder and each file is moved into the vector folder, with the replaced
 * file going to a backup folder. The control file is rewritten only when every file was installed.
 * Completed marks the end of the process and also blocks the install step after a cancel or
 * dispose.
 */
namespace PRITEDEX.Freedom.DataAccess.Airspace
{
    using PRITEDEX.Freedom.Domain;
    using PRITEDEX.Freedom.Service;
    using PRITEDEX.Freedom.Settings;
    using Garvelin.Common;
    using Garvelin.IO;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Windows.Forms;

    public class AirspaceUpdater : IDisposable
    {
        /// <summary>
        /// The paths are static, so every updater instance shares them; they stay null until Set
        /// runs at the start of Update.
        /// </summary>
        private static class Filename
        {
            private const string BASE_FILENAME = "AirspaceDefinition.";
            public static string Control { get; private set; }
            public static string Zipped { get; private set; }
            public static string VectorFolder { get; private set; }
            public static string DownloadFolder { get; private set; }
            public static string BackupFolder { get; set; }

            public static void Set(string path)
            {
                // Downloads and backups both live under the program data directory, while the
                // vector folder is the one passed in.
                DownloadFolder = Path.Combine(SystemSettings.Current.ProgramDataDirectory, "Downloads");
                BackupFolder = Path.Combine(SystemSettings.Current.ProgramDataDirectory, "Backups");

                VectorFolder = path;
                // The control file holds the date of the installed data set and sits in the
                // download folder; the install loop skips it because of its .control extension.
                Control = Path.Combine(DownloadFolder, "AirspaceDefinition.control");
                Zipped = Path.Combine(DownloadFolder, "AirspaceDefinition.vector.zip");
            }
        }

        private const string BASE_URL = "http://updates.example/";
        private const string CONTROL_URL = "http://updates.example/airspacedate.txt";
        private const string ZIPPED_URL = "http://updates.example/AirspaceDefinition.vector.zip";
        private bool _disposing;
        private WebClient _webClient;
        /// <summary>
        /// Stays empty when the date check fails, is cancelled or times out, and Update treats that
        /// as "no update available".
        /// </summary>
        private string ServerDate { get; set; }
        public bool Completed { get; private set; }

        public event EventHandler<DownloadProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<AsyncCompletedEventArgs> DownloadComplete;

        public AirspaceUpdater()
        {
            CheckForUpdate();
        }

        private void CheckForUpdate()
        {
            // Reset first so that any failure path leaves ServerDate empty.
            ServerDate = string.Empty;

            bool completed = false;
            WebClient client = new WebClient();
            try
            {
                // timeout the thread
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 5000 };
                // The download is started from a pool thread, and its completion handler stops the
                // timer and sets the shared completed flag.
                ThreadPool.QueueUserWorkItem((o) =>
                                                {
                                                    client.DownloadStringCompleted += (c, d) =>
                                                        {
                                                            timer.Stop();
                                                            if (!d.Cancelled && d.Error == null)
                                                            {
                                                                ServerDate = d.Result;
                                                                Logging.Instance.LogInformation(string.Format("Airspace date is {0}", d.Result));
                                                            }
                                                            completed = true;
                                                        };
                                                    Logging.Instance.LogInformation("Checking for airspace update");
                                                    client.DownloadStringAsync(new Uri(CONTROL_URL));
                                                });

                // The timer is a Windows Forms timer, so it only ticks while messages are pumped
                // by the DoEvents loop below; after 5000 ms it gives up and cancels on a pool
                // thread.
                timer.Tick += (o, e) =>
                                    {
                                        timer.Stop();
                                        Logging.Instance.LogInformation("Timeout");
                                        ThreadPool.QueueUserWorkItem((p) =>
                                                                        {
                                                                            client.CancelAsync();
                                                                            Logging.Instance.LogInformation("Cancelled");
                                                                        });
                                        completed = true;
                                    };

                timer.Start();
                // Blocks the caller until completion or timeout, which makes the constructor take
                // up to about five seconds.
                while (!completed)
                {
                    Application.DoEvents();
                }
            }
            catch (Exception e)
            {
                // Only WebException is logged and swallowed; any other exception propagates out of
                // the constructor.
                if (e is WebException)
                    Logging.Instance.LogInformation(string.Format("AirspaceUpdate web exception: {0}", e.Message));
                else
                    throw;
            }
        }

        /// <summary>
        /// An empty local date always needs an update; otherwise both strings must parse as long
        /// and the local value must be lower, so local 5 with server 7 gives true, and unparsable
        /// text on either side gives false.
        /// </summary>
        private bool UpdateRequired(string localDateString)
        {
            if (localDateString == string.Empty)
                return true;

            long localDate;
            long serverDate;
            if (long.TryParse(localDateString, out localDate) && long.TryParse(ServerDate, out serverDate))
            {
                // Update required when server date is more recent than local date
                if (localDate < serverDate)
                    return true;
            }

            return false;
        }

        public void Update(string folderPath)
        {
            // Has to run first, because every path used below is derived here.
            Filename.Set(folderPath);

            // make sure download folder is set up
            if (!Directory.Exists(Filename.DownloadFolder))
                Directory.CreateDirectory(Filename.DownloadFolder);

            // make sure backup folder is set up
            if (!Directory.Exists(Filename.BackupFolder))
                Directory.CreateDirectory(Filename.BackupFolder);

            // No server date means the check failed, so the process ends without reading local
            // state.
            if (ServerDate == string.Empty)
            {
                Completed = true;
                return;
            }

            string localDateString = string.Empty;
            if (File.Exists(Filename.Control))
            {
                localDateString = File.ReadAllText(Filename.Control);
            }

            // When no update is needed, Completed is set and nothing is downloaded.
            Completed = !UpdateRequired(localDateString);
            if (Completed)
                return;
            
            // The server date must be eight digits in yyyyMMdd form; ParseExact throws
            // FormatException otherwise, and this call is outside the try below.
            DialogResult update = MessageBox.Show(string.Format(VocabularyService.Instance.GetText("AirspaceUpdater.QueryText"), DateTime.ParseExact(ServerDate, "yyyyMMdd", CultureInfo.InvariantCulture)),
                                                    VocabularyService.Instance.GetText("AirspaceUpdater.QueryTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

            if (update == DialogResult.No)
            {
                Completed = true;
                return;
            }

            // A leftover zip is removed so the new download is not mixed with an old file.
            if (File.Exists(Filename.Zipped))
            {
                File.Delete(Filename.Zipped);
            }

            try
            {
                using (_webClient = new WebClient())
                {
                    _webClient.DownloadProgressChanged += UpdateDownloadProgressChanged;
                    _webClient.DownloadFileCompleted += UpdateDownloadComplete;
                    // The download runs asynchronously; completion and progress arrive through the
                    // two handlers attached above.
                    _webClient.DownloadFileAsync(new Uri(ZIPPED_URL), Filename.Zipped);
                }
            }
            catch (Exception e)
            {
                Logging.Instance.LogError("Failed in AirspaceUpdater.Update", e);
            }
        }

        private void UpdateDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressChanged.Invoke(sender, e);
        }

        /// <summary>
        /// Setting Completed before cancelling makes UpdateDownloadComplete return at once, so
        /// nothing is installed and DownloadComplete is not raised.
        /// </summary>
        public void CancelDownload(object sender, EventArgs e)
        {
            Completed = true;
            _webClient.CancelAsync();
        }

        private void UpdateDownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            // This guard stops the install after CancelDownload or Dispose.
            if (Completed) return;

            // On error or cancel nothing is installed and the control file keeps its old date, so
            // the same update is offered again next time.
            if (e.Cancelled || e.Error != null)
            {
                if (e.Error != null)
                    Logging.Instance.LogError("Failed downloading airspace update", e.Error);
                Completed = true;
                DownloadComplete.Invoke(sender, e);
                return;
            }

            // Fill the download folder with the new definition set, overwriting old files if required
            GarvelinZipper.Inflate(Filename.Zipped, Filename.DownloadFolder);

            // Remove zip file
            if (File.Exists(Filename.Zipped))
            {
                File.Delete(Filename.Zipped);
            }

            // Copy to vector folder, backing up original set
            var releaseFiles = Directory.GetFiles(Filename.DownloadFolder);
            // Stays true only when every file was installed, and that decides whether the new date
            // is written.
            bool allReplaced = true;

            if (releaseFiles.Length > 0)
            {
                foreach (string releaseFile in releaseFiles)
                {
                    // The control file and any zip in the download folder are not part of the data
                    // set and are not copied.
                    if (string.IsNullOrEmpty(releaseFile) || releaseFile.EndsWith(".control") || releaseFile.EndsWith(".zip"))
                        continue;

                    // File paths
                    string sourcePath = releaseFile;
                    string destinationPath = Path.Combine(Filename.VectorFolder, Path.GetFileName(releaseFile));
                    string backupPath = Path.Combine(Filename.BackupFolder, Path.GetFileName(releaseFile));

                    // Attempt update a maximum of three times
                    int attempts = 3;
                    bool done = false;
                    do
                    {
                        try
                        {
                            // File.Replace moves the new file over the existing one and keeps the
                            // old one in the backup folder; a file with no existing copy is simply
                            // moved.
                            if (File.Exists(destinationPath))
                                File.Replace(sourcePath, destinationPath, backupPath, true);
                            else
                                File.Move(sourcePath, destinationPath);
                            done = true;
                        }
                        catch (Exception ex)
                        {
                            // attempts drops only on failure, so a file is tried at most three
                            // times, with messages pumped between tries.
                            attempts--;
                            Logging.Instance.LogError(string.Format("Failed attempting to replace {0} with {1} backing up to {2}", destinationPath, sourcePath, backupPath), ex);
                            Application.DoEvents();
                        }
                    }
                    while (attempts > 0 && !done);

                    // A file that still fails stays in the download folder, and the control file
                    // is then not updated.
                    if (!done)
                        allReplaced = false;
                }
            }

            // Writing the server date only after a full install means a partial install is
            // detected as out of date and downloaded again.
            if (allReplaced)
                File.WriteAllText(Filename.Control, ServerDate);
            Completed = true;

            // Bubble up the event
            DownloadComplete.Invoke(sender, e);
        }

        /// <summary>
        /// Detaching the handlers before disposing keeps a late completion from running the install
        /// step.
        /// </summary>
        public void Dispose()
        {
            if (_disposing) return;

            if (_webClient != null)
            {
                // stop the download if it's still in progress
                if (_webClient.IsBusy)
                    _webClient.CancelAsync();
                _webClient.DownloadProgressChanged -= UpdateDownloadProgressChanged;
                _webClient.DownloadFileCompleted -= UpdateDownloadComplete;
                Completed = true;
                _webClient.Dispose();
            }

            // Remove zipped file
            if (File.Exists(Filename.Zipped))
            {
                File.Delete(Filename.Zipped);
            }
        }
    }
}
