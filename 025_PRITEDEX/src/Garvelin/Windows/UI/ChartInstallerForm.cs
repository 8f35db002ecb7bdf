/*
 * Lets the user pick a root folder, finds feed folders under its subfolders whose names end in
 * "charts" or "terrain", and copies each one into the configured chart or terrain directory.
 * Scanning runs on the UI thread and fills _feedItemsToInstall. Import starts CopyItems on a task
 * that drains that queue and posts per-item status and per-chunk byte progress back to the list
 * view with BeginInvoke. The UI thread and the copy task share _copying, _cancelled and _canClose.
 * Pressing Import again sets _cancelled, which is checked between files and chunks, and the form
 * refuses to close until CopyFinished runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using System.Threading.Tasks;
using Garvelin.Windows.UI.UserControls;
using Garvelin.Desktop.Controls;

namespace Garvelin.Windows.UI
{
	public class ChartInstallerForm : Form
	{
		/// <summary>
		/// Chosen root; ScanForCharts takes the feed type from the text after this root and its
		/// separator, e.g. root C:\Data and folder C:\Data\Charts give "Charts".
		/// </summary>
		String _srcFolder;
		bool _cancelled;
		bool _copying = false;
		/// <summary>
		/// Row of the item being copied; the copy task sets it and the progress handler reads it on
		/// the UI thread.
		/// </summary>
		ListViewItem _currentItem;
		/// <summary>
		/// Filled by ScanFolders and drained by CopyItems.
		/// </summary>
		Queue<InstallerItem> _feedItemsToInstall = new Queue<InstallerItem>();
		private bool _canClose = true;

		private IContainer components;
		private Button btnOk;
		private Label label1;
		private TextBox txtSource;
		private Button btnBrowse;
		private ListView listView1;
		private Button btnImport;
		private FolderBrowserDialog folderBrowser;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private BusySpinner busySpinner;
		private Label label2;
		private Label label3;
		
		public ChartInstallerForm()
		{
			InitializeComponent();
			DoubleBuffered = true;
		}
		
		private void ChartInstallerForm_Load(object sender, EventArgs e)
		{
			// The queue is empty at load, so Import stays disabled until a scan queues something.
			btnImport.Enabled = _feedItemsToInstall.Count > 0;
			CopyProgress += ChartInstallerForm_CopyProgress;
			// Gives the first column whatever width the fixed Status column and a 4-pixel margin
			// leave free.
			columnHeader1.Width = listView1.Width - columnHeader2.Width - 4;
		}

		void ChartInstallerForm_CopyProgress(object sender, FileCopyEventArgs e)
		{
			_currentItem.SubItems[1].Text = String.Format("Copying {0} of {1}", FormatBytes(e.Position), FormatBytes(e.Total));
		}
		
		private void SetButtons()
		{
			btnImport.Text = _copying ? "Cancel" : "Import";
			btnBrowse.Enabled = !_copying;
			btnOk.Enabled = !_copying;
		}
		
		private void btnBrowse_Click(object sender, EventArgs e)
		{
			if (folderBrowser.ShowDialog() == DialogResult.OK)
			{
				_srcFolder = folderBrowser.SelectedPath;
				txtSource.Text = _srcFolder;
				ScanFolders();
			}
		}

		private event EventHandler<FileCopyEventArgs> CopyProgress;
		private class FileCopyEventArgs : EventArgs
		{
			public long Position {get; set;}
			public long Total {get; set;}
			public FileCopyEventArgs(long pos, long total) { Position = pos; Total = total; }
		}
		
		private void btnImport_Click(object sender, EventArgs e)
		{
			// While copying, the same button acts as Cancel; it only sets the flag, which the task
			// notices at its next file or chunk.
			if (_copying)
			{
				_cancelled = true;
			}
			else
			{
				// Removes the scan rows; CopyItems adds a fresh row for each item as it dequeues
				// it.
				listView1.Items.Clear();
				busySpinner.SetSyncing(true);
				_copying = true;
				SetButtons();
				// Copying runs off the UI thread so the form keeps responding; list updates return
				// through BeginInvoke.
				Task.Factory.StartNew(() => { CopyItems(); });
			}
		}
		
		private void CopyItems()
		{
            // FormClosing cancels any close while this is false, until CopyFinished sets it back.
            _canClose = false;
			while (_feedItemsToInstall.Count > 0 && !_cancelled)
			{
				InstallerItem installerItem = _feedItemsToInstall.Dequeue();
				
				_currentItem = new ListViewItem(installerItem.Name);
				_currentItem.SubItems.Add("Copying...");
				AddItemToList(_currentItem);
				
				CopyStatus status = CopyFolder(installerItem.Source, installerItem.Dest);

				// Cancellation is checked first, so an interrupted item shows Cancelled whatever
				// status CopyFolder returned.
				if (_cancelled)
				{
					SetItemStatus(_currentItem, "Cancelled");
				}
				else if (status == CopyStatus.Success)
				{
					SetItemStatus(_currentItem, "Copied");
				}
				else if (status == CopyStatus.Failed)
				{
					SetItemStatus(_currentItem, "Failed");
				}
				else if (status == CopyStatus.Skipped)
				{
					SetItemStatus(_currentItem, "Skipped");
				}
			}
			
			// Invoke runs CopyFinished on the UI thread and waits, because it touches controls.
			this.Invoke((Action)(() =>
			             		{
			             			CopyFinished();
						}));
		}
		
		public string FormatBytes(long bytes, bool showBytes = false)
		{
		    string[] suffixes = { "GB", "MB", "KB", "Bytes" };
		    // Starts at 1024^3 for GB and divides by 1024 per suffix; e.g. 1536 bytes fails GB and
		    // MB, then 1536 > 1024 gives "1.5 KB". Values of 0 or 1 fall through to "0 Bytes".
		    long divisor = (long)Math.Pow(1024, suffixes.Length - 1);
		    foreach (string suffix in suffixes)
		    {
		        
		        if (bytes > divisor)
		        {
		        	string s = String.Format("{0:##.##} {1}", decimal.Divide(bytes, divisor), suffix);
		        	if (showBytes) {s = String.Format("{0} ({1} bytes)", s, bytes.ToString("n0"));}
		            return s;
		        }
		        divisor = divisor / 1024;
		    }
		    return "0 Bytes";
		}

		void CopyFinished()
		{
			// Cleared so a later import is not stopped at once by an old cancel.
			_cancelled = false;
			_copying = false;
			SetButtons();
			// Import stays off until a new scan refills the queue.
			btnImport.Enabled = false;
			busySpinner.SetSyncing(false);
            _canClose = true;
		}

		void AddItemToList(ListViewItem item)
		{
			// Called from the copy task; the call is re-posted to the UI thread, which does the
			// add.
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker)delegate { AddItemToList(item); });
				return;
			}
			
			listView1.Items.Add(item);
		}

		void SetItemStatus(ListViewItem item, string text)
		{
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker)delegate { SetItemStatus(item, text); });
				return;
			}

			item.SubItems[1].Text = text;
		}

		public enum CopyStatus { Success, Failed, Skipped}
		
		public CopyStatus CopyFolder(String src, String dest)
		{
			// The result reflects the last file examined: Success if it was copied, Skipped if it
			// was up to date. A folder with no files returns Failed.
			CopyStatus status = CopyStatus.Failed;
			try
			{
				if (!Directory.Exists(dest))
				{
					Directory.CreateDirectory(dest);
				}
				
				foreach (string file in Directory.GetFiles(src))
				{
					if (_cancelled) break;
					String outfile = Path.Combine(dest, Path.GetFileName(file));
					FileInfo srcFi = new FileInfo(file);
					FileInfo dstFi = new FileInfo(outfile);
					// A file is copied only when it is missing at the destination or its source
					// has a later last-write time.
					if (!dstFi.Exists || srcFi.LastWriteTime > dstFi.LastWriteTime)
					{
						CopyStream(file, outfile);
						status = CopyStatus.Success;
					}
					else
					{
						status = CopyStatus.Skipped;
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception marks the whole folder Failed; files already copied stay in place.
				Logging.Instance.LogError(String.Format("Failed to copy feed {0}", src), ex);
				status = CopyStatus.Failed;
			}

			return status;
		}
		
		void CopyStream(string srcFile, string destFile)
		{
			// FileMode.Create overwrites any existing destination file.
			using (FileStream inputStream = new FileStream(srcFile, FileMode.Open))
			using (FileStream outputStream = new FileStream(destFile, FileMode.Create))
			{
				// Reads in 5 MB chunks, and one progress event is posted per chunk.
				var buffer = new byte[5*1024*1024]; // 5MB
				var fi = new FileInfo(srcFile);
				
				long pos = 0;
				int bytes;
				while ((bytes = inputStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					outputStream.Write(buffer, 0, bytes);
					pos += bytes;
					if (CopyProgress != null)
					{
						BeginInvoke((MethodInvoker)delegate { CopyProgress.Invoke(this, new FileCopyEventArgs(pos, fi.Length)); });
					}
					// On cancel, the partial destination file is closed and deleted; a failed
					// delete is only logged.
					if (_cancelled)
					{
						try
						{
							outputStream.Close();
							if (File.Exists(destFile)) File.Delete(destFile);
						}
						catch (Exception ex)
						{
							Logging.Instance.LogError(String.Format("CopyStream: Failed to delete file {0}", destFile), ex);
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// One queued copy: a source folder, its target directory, and the name shown in the list.
		/// </summary>
		class InstallerItem
		{
			public String Name {get; set;}
			public String FeedType {get; set;}
			public String Source {get; set;}
			public String Dest {get; set;}
			
			public InstallerItem(String type, String name, String source, String dest)
			{
				FeedType = type;
				Name = name;
				Source = source;
				Dest = dest;
			}
		}
		
		void ScanFolders()
		{
			// A rescan replaces the previous rows and queue entirely.
			listView1.Items.Clear();
			_feedItemsToInstall.Clear();
			
			foreach (String directory in new List<String>(Directory.GetDirectories(_srcFolder)))
			{
				// Only immediate subfolders of the root are checked, by case-insensitive suffix,
				// so "SeaCharts" also matches.
				if (directory.ToLower().EndsWith("charts"))
				{
					ScanForCharts(directory);
				}
				else if (directory.ToLower().EndsWith("terrain"))
				{
					ScanTerrainFolder(directory);
				}
			}
			
			if (_feedItemsToInstall.Count == 0)
			{
				// This placeholder row is not queued.
				ListViewItem item = new ListViewItem("No feeds found");
				listView1.Items.Add(item);
			}
			btnImport.Enabled = _feedItemsToInstall.Count > 0;
		}
		
		void ScanForCharts(String srcFolder)
		{
			Console.WriteLine("ScanForCharts: {0}", srcFolder);
			var dirs = new List<String>(Directory.GetDirectories(srcFolder));
			if (dirs.Count > 0)
			{
				String type = srcFolder.Substring(_srcFolder.Length + 1);
				foreach (String directory in dirs)
				{
					ScanChartFolder(type, directory);
				}
			}
		}
		
		bool ScanChartFolder(String feedType, String path)
		{
			Console.WriteLine("ScanChartFolder: {0}", path);
			String name = Path.GetFileName(path);
			
			// Only subfolders that directly hold .abxa files are queued; each is copied to a
			// same-named folder under ChartsDirectory.
			var files = new List<String>(Directory.GetFiles(path, "*.abxa"));
			if (files.Count() > 0)
			{
				ListViewItem item = new ListViewItem(name);
				listView1.Items.Add(item);
				_feedItemsToInstall.Enqueue(new InstallerItem(feedType, name, path, Path.Combine(SystemSettings.Current.ChartsDirectory, name)));
			}
			
			// This is true if anything is queued so far, not just this folder.
			return _feedItemsToInstall.Count > 0;
		}
		
		bool ScanTerrainFolder(String path)
		{
			// Any file directly in the folder queues it, and the whole folder is copied straight
			// into TerrainDirectory.
			var files = new List<String>(Directory.GetFiles(path, "*.*"));
			String name = "Terrain";
			if (files.Count() > 0)
			{
				ListViewItem item = new ListViewItem(name);
				listView1.Items.Add(item);
				_feedItemsToInstall.Enqueue(new InstallerItem("Terrain", name, path, SystemSettings.Current.TerrainDirectory));
			}
			
			return _feedItemsToInstall.Count > 0;
		}

		void ChartInstallerForm_FormClosing(object sender, FormClosingEventArgs e)
		{
		    // Closing is blocked while the copy task runs.
		    if (!_canClose)
		    {
		        e.Cancel = true;
		    }
		}

		void ChartInstallerForm_SizeChanged(object sender, EventArgs e)
		{
			columnHeader1.Width = listView1.Width - columnHeader2.Width - 4;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			btnOk = new Button();
			label1 = new Label();
			txtSource = new TextBox();
			btnBrowse = new Button();
			listView1 = new ListView();
			columnHeader1 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			btnImport = new Button();
			folderBrowser = new FolderBrowserDialog();
			label2 = new Label();
			label3 = new Label();
			busySpinner = new BusySpinner();
			SuspendLayout();
			// 
			// btnOk
			// 
			btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Location = new Point(626, 298);
			btnOk.Name = "btnOk";
			btnOk.Size = new Size(75, 23);
			btnOk.TabIndex = 0;
			btnOk.Text = "Close";
			btnOk.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new Point(11, 13);
			label1.Name = "label1";
			label1.Size = new Size(229, 13);
			label1.TabIndex = 1;
			label1.Text = "Parent directory of the \"Charts\" folder to import:";
			// 
			// txtSource
			// 
			txtSource.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtSource.Location = new Point(13, 30);
			txtSource.Name = "txtSource";
			txtSource.ReadOnly = true;
			txtSource.Size = new Size(562, 20);
			txtSource.TabIndex = 2;
			// 
			// btnBrowse
			// 
			btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnBrowse.Location = new Point(584, 27);
			btnBrowse.Name = "btnBrowse";
			btnBrowse.Size = new Size(75, 23);
			btnBrowse.TabIndex = 3;
			btnBrowse.Text = "Browse";
			btnBrowse.UseVisualStyleBackColor = true;
			btnBrowse.Click += btnBrowse_Click;
			// 
			// listView1
			// 
			listView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listView1.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
			listView1.Location = new Point(13, 87);
			listView1.Name = "listView1";
			listView1.Size = new Size(685, 198);
			listView1.TabIndex = 4;
			listView1.UseCompatibleStateImageBehavior = false;
			listView1.View = View.Details;
			// 
			// columnHeader1
			// 
			columnHeader1.Text = "Chart";
			columnHeader1.Width = 500;
			// 
			// columnHeader2
			// 
			columnHeader2.Text = "Status";
			columnHeader2.Width = 180;
			// 
			// btnImport
			// 
			btnImport.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btnImport.Location = new Point(13, 298);
			btnImport.Name = "btnImport";
			btnImport.Size = new Size(75, 23);
			btnImport.TabIndex = 5;
			btnImport.Text = "Import";
			btnImport.UseVisualStyleBackColor = true;
			btnImport.Click += btnImport_Click;
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new Point(11, 56);
			label2.Name = "label2";
			label2.Size = new Size(572, 13);
			label2.TabIndex = 7;
			label2.Text = "Note: Chart files should be put in a folder called \"Charts\" and then browse to the parent of the \"Charts\" folder to import charts.";
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new Point(108, 303);
			label3.Name = "label3";
			label3.Size = new Size(172, 13);
			label3.TabIndex = 8;
			label3.Text = "Please restart after importing charts";
			// 
			// busySpinner
			// 
			busySpinner.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			busySpinner.Location = new Point(665, 13);
			busySpinner.Name = "busySpinner";
			busySpinner.Size = new Size(36, 36);
			busySpinner.TabIndex = 6;
			// 
			// ChartInstallerForm
			// 
			AcceptButton = btnOk;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(713, 339);
			Controls.Add(label3);
			Controls.Add(label2);
			Controls.Add(busySpinner);
			Controls.Add(btnImport);
			Controls.Add(listView1);
			Controls.Add(btnBrowse);
			Controls.Add(txtSource);
			Controls.Add(label1);
			Controls.Add(btnOk);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ChartInstallerForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Chart Installer";
			FormClosing += ChartInstallerForm_FormClosing;
			Load += ChartInstallerForm_Load;
			SizeChanged += ChartInstallerForm_SizeChanged;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
