/*
 * Shows one FeedInstaller as a row with a progress bar, file name, status and description text,
 * and start, stop and pause image buttons. The installer's Update event refreshes those fields and
 * the set of enabled buttons, and the refresh is moved onto the UI thread when needed. The buttons
 * call the installer's start, cancel and pause methods. Cleanup runs from the designer-side
 * Dispose and detaches the Update handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Service;
using Garvelin.ThunderCloud.Downloader;

namespace Garvelin.ThunderCloud.UI
{
    public partial class FeedInstallerControl : UserControl
    {
        /// <summary>
        /// Percent complete shown by the bar, whose Maximum both constructors set to 100; a value
        /// above 100 is capped, so 130 displays as 100.
        /// </summary>
        public int Progress
        {
            get { return progress.Value; }
            set { progress.Value = (value <= 100) ? value : 100; }
        }

        public string Status
        {
            get { return lblStatus.Text; }
            set { lblStatus.Text = value; }
        }

        public string Description
        {
            get { return lblDescription.Text; }
            set { lblDescription.Text = value; }
        }
      
        public FeedInstaller Installer { get; private set; }

        private readonly VocabularyService _vocab;
        ToolTip ToolTip1 = new ToolTip();

        public FeedInstallerControl()
        {
            InitializeComponent();
            progress.Maximum = 100;
        }

        public FeedInstallerControl(FeedInstaller installer)
        {
            InitializeComponent();
            progress.Maximum = 100;
            // The bar and the labels are filled from the installer's current state, so the row is
            // correct before the first Update fires.
            Progress = installer.PercentComplete;
            Installer = installer;
            Installer.Update += Installer_Update;
            lblName.Text = installer.Filename;
            Status = installer.StatusText();
            Description = installer.Description;

            _vocab = VocabularyService.Instance;
            ToolTip1.SetToolTip(this.btnPause, _vocab.GetText("FeedInstallerControl.btnPause"));
            ToolTip1.SetToolTip(this.btnStop, _vocab.GetText("FeedInstallerControl.btnStop"));
            ToolTip1.SetToolTip(this.btnStart, _vocab.GetText("FeedInstallerControl.btnStart"));
        }

        protected override void OnLoad(EventArgs e)
        {
            // Applies the installer's status to the buttons once the control loads, which replaces
            // the designer's initial Enabled values such as the disabled pause button.
            SetButtonsFromStatus();
        }

        private void Installer_Update(object sender, EventArgs e)
        {
            // Update can be raised on a thread that does not own the control. In that case the
            // handler posts itself with BeginInvoke, which returns without waiting, and the posted
            // call reads the installer state afresh.
            if (this.InvokeRequired)
            {
                BeginInvoke((MethodInvoker) delegate { Installer_Update(sender, e); });
                return;
            }
            Status = Installer.StatusText();
            Description = Installer.Description;
            Progress = Installer.PercentComplete;
            SetButtonsFromStatus();
        }

        private void SetButtonsFromStatus()
        {
            // Downloading enables stop and pause, Failed and Waiting enable only start, and every
            // other status disables all three buttons.
            switch (Installer.Status)
            {
                case FeedInstaller.InstallerStatus.Downloading:
                    btnStop.Enabled = true;
                    btnStart.Enabled = false;
                    btnPause.Enabled = true;
                    break;
                case FeedInstaller.InstallerStatus.Failed:
                case FeedInstaller.InstallerStatus.Waiting:
                    btnStop.Enabled = false;
                    btnStart.Enabled = true;
                    btnPause.Enabled = false;
                    break;
                default:
                    btnStop.Enabled = false;
                    btnStart.Enabled = false;
                    btnPause.Enabled = false;
                    break;
            }
        }

        protected void Cleanup()
        {
            Console.WriteLine("Cleanup");
            // Removing the handler stops the installer from holding this control and calling into
            // it after disposal; the null check covers a control built with the parameterless
            // constructor.
            if (Installer != null) Installer.Update -= Installer_Update;
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            Console.WriteLine("Pausing {0}", Installer.Filename);
            Installer.PauseDownload();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            Console.WriteLine("Cancelling {0}", Installer.Filename);
            Installer.CancelDownload();
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            Console.WriteLine("Downloading {0}", Installer.Filename);
            Installer.StartDownload();
        }

        private void FeedInstallerControl_Paint(object sender, PaintEventArgs e)
        {
            // Draws a one-pixel separator on the bottom row. Height - 1 is the last visible row,
            // because y = Height lies outside the control.
            e.Graphics.DrawLine(Pens.DarkGray, new Point(0,Height-1), new Point(Width,Height-1));
        }
    }
}
