/*
 * Unpacks a downloaded zip on a thread-pool thread into a random temporary folder, then copies the
 * result into the destination folder. It reports through status changes, a description text and
 * per-file progress events. When the copy fails, the temporary folder is kept and recorded in the
 * DelayedInstallDatabase so that the files can be moved later. The source zip is deleted once
 * extraction succeeds.
 */
using Garvelin.Common;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Garvelin.ThunderCloud.Unzipper
{
	public class UnzipManager
	{
		public enum UnzipperStatus
		{
			Idle,
			Unzipping,
			Copying,
			Failed,
			Delayed,
			Complete
		}

		public string FileToUnzip { get; private set; }
		public string DestinationFolder { get; private set; }

		public string FeedBase { get; private set; }

		public event EventHandler<UnzipProgressEventArgs> UnzipProgress;

		private string tempFolder;

		private UnzipperStatus status;
		/// <summary>
		/// Raises UnzipStatusChanged only when the value actually changes, and does so on whichever
		/// thread sets it, usually the worker.
		/// </summary>
		public UnzipperStatus Status
		{
			get { return status; }
			private set 
			{
				if (status != value)
				{
					status = value;
					if (UnzipStatusChanged != null)
					{
						UnzipStatusChanged(this, new EventArgs());
					}
				}
			}
		}

		public string Description
		{
			get;
			private set;
		}

		public event EventHandler<EventArgs> UnzipStatusChanged;

		public UnzipManager(string fileToUnzip, string destinationFolder, string feedBase)
		{
			FileToUnzip = fileToUnzip;
			DestinationFolder = destinationFolder;
			FeedBase = feedBase;
			Status = UnzipperStatus.Idle;
		}

		/// <summary>
		/// Returns at once; the outcome is known only through UnzipStatusChanged, Status and
		/// Description.
		/// </summary>
		public void Unzip()
		{
			ThreadPool.QueueUserWorkItem(DoUnzipWorker);
		}

		private int filecount;

		/// <summary>
		/// In the failing and completing branches Description is set before Status, so a handler
		/// woken by the status change already reads the matching text.
		/// </summary>
		private void DoUnzipWorker(object obj)
		{
			filecount = 0;
			if (string.IsNullOrEmpty(FileToUnzip) || string.IsNullOrEmpty(DestinationFolder))
			{
				Description = VocabularyService.Instance.GetText("Unzipper.NoSourceOrDestPath");
				Status = UnzipperStatus.Failed;
				return;
			}
			else if (!File.Exists(FileToUnzip))
			{
				Description = VocabularyService.Instance.GetText("Unzipper.NoSourceFile");
				Status = UnzipperStatus.Failed;
				return;
			}
			try
			{
				Status = UnzipperStatus.Unzipping;

				if (!Directory.Exists(DestinationFolder))
				{
					Directory.CreateDirectory(DestinationFolder);
				}

				// Create a folder to unzip into
				tempFolder = Path.Combine(SystemSettings.Current.DownloadsPath, Path.GetRandomFileName());
				Directory.CreateDirectory(tempFolder);

				ZipExtractor zipper = new ZipExtractor(FileToUnzip, "", tempFolder, FeedBase);

	
				//Subscribe to the unzipper events
				zipper.Progress += zipper_Progress;
				if (zipper.ExtractZipFile())
				{
					// The zip is removed as soon as extraction works, before the copy, so a later
					// failure leaves only the unpacked copy.
					File.Delete(FileToUnzip);

					// Merge the zipped contents with the destination folder
					Status = UnzipperStatus.Copying;

					// The total is counted first so that copy progress can report file n of the
					// total.
					CountFiles(tempFolder, ref filecount);
					if (filecount > 0)
					{

						try
						{
							var currentFile = 0;
							CopyFolder(tempFolder, DestinationFolder, ref currentFile, filecount);
							
							Description = string.Format(VocabularyService.Instance.GetText("Unzipper.Success"), filecount);
							Status = UnzipperStatus.Complete;
						}
						catch (Exception)
						{
							//Move the files to a new location so that they don't get deleted when the temp folder is deleted at the end.
							var database = DelayedInstallDatabase.Instance;
							// The temporary folder becomes the record's source and the zip file
							// name becomes its key. Because the status is Delayed, the finally
							// block leaves that folder in place.
							var install = new DelayedInstall();
							install.Source = tempFolder;
							install.Destination = DestinationFolder;
							install.Name = System.IO.Path.GetFileName(FileToUnzip);
							database.Insert(install);
							Status = UnzipperStatus.Delayed;
							
							return;
						}
					}
					else
					{
						Description = VocabularyService.Instance.GetText("Unzipper.ZipEmpty");
						Status = UnzipperStatus.Failed;
					}
				}
				else
				{
					Description = String.Format(VocabularyService.Instance.GetText("Unzipper.ExtractionFailed"));
					Status = UnzipperStatus.Failed;
				}
			}
			catch (Exception ex)
			{
				Description = String.Format(VocabularyService.Instance.GetText("Unzipper.Exception"), ex.Message);
				Status = UnzipperStatus.Failed;
				Logging.Instance.LogInformation("ZipManager Unzip error - " + ex.Message);
			}
			finally
			{
				// Every other outcome, including failures, deletes the temporary folder; a delete
				// error is only logged.
				if (Status != UnzipperStatus.Delayed)
				{
					//Clean-up
					if (Directory.Exists(tempFolder))
					{
						try
						{
							Directory.Delete(tempFolder, true);
						}
						catch (Exception ex)
						{
							Logging.Instance.LogInformation("ZipManager Unzip error - " + ex.Message);
						}
					}
				}
			}
		}

		/// <summary>
		/// Nothing is formatted or logged when no one listens to UnzipProgress.
		/// </summary>
		public void RaiseProgressEvent(int currentFile, int fileCount, string status, string filename)
		{
			if (UnzipProgress != null)
			{
				Console.WriteLine("Unzipper Progress {0} {1}", status, filename);
				UnzipProgress(this, new UnzipProgressEventArgs(currentFile, fileCount, status, filename));
			}
		}

		private void zipper_Progress(object sender, ZipExtractorProgressEventArgs e)
		{
			RaiseProgressEvent(e.FilesUnzipped, e.TotalFiles, e.Status, e.FileName);
		}
		
		/// <summary>
		/// currentFile is passed by ref through the recursion so that the numbering runs on across
		/// folders: with two files at the top and three in a subfolder, the events carry 1 to 5 of
		/// 5. Existing files in the destination are overwritten.
		/// </summary>
		private void CopyFolder(string sourceFolder, string destFolder, ref int currentFile, int totalFiles)
		{
			if (!Directory.Exists(destFolder))
			{
				Directory.CreateDirectory(destFolder);
			}

			var files = Directory.GetFiles(sourceFolder);
			foreach (string file in files)
			{
				var name = Path.GetFileName(file);
				var dest = Path.Combine(destFolder, name);
					RaiseProgressEvent(currentFile + 1, totalFiles, VocabularyService.Instance.GetText("Unzipper.Progress.Copying"), Path.GetFileName(file));
					File.Copy(file, dest, true);
				currentFile++;
			}

			var folders = Directory.GetDirectories(sourceFolder);
			foreach (var folder in folders)
			{
				var name = Path.GetFileName(folder);
				var dest = Path.Combine(destFolder, name);
				CopyFolder(folder, dest, ref currentFile, totalFiles);
			}
		}

		/// <summary>
		/// Adds the files of this folder and of every subfolder to count.
		/// </summary>
		private void CountFiles(string sourceFolder, ref int count)
		{
			count += Directory.GetFiles(sourceFolder).Count();
			var folders = Directory.GetDirectories(sourceFolder);
			foreach (var folder in folders)
			{
				CountFiles(folder, ref count);
			}
		}
	}
}
