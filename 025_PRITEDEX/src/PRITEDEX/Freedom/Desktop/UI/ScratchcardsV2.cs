/*
 * A dialog that takes a 15-character scratchcard code and sends it, with the user's email address,
 * to a web endpoint on a BackgroundWorker. As the user types, the code is regrouped into blocks of
 * five split by dashes, and Activate is enabled only when exactly 15 characters are present. The
 * worker stores the server reply in _response, and the completion handler turns the reply's first
 * line into a vocabulary key for a message box. The second line of the reply, if any, is put into
 * that message. Progress messages are looked up by percentage: 30, 60, then the bar's maximum.
 */
using PRITEDEX.Freedom.Desktop.UI.Constants;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using Garvelin.Desktop.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Web;

namespace PRITEDEX.Freedom.Desktop.UI {
    public class ScratchcardsV2 : Form {
        private IContainer components;
        private Button btnActivate;
        private Label lblMessage;
        private TextBox txtCode;
        private ProgressBar prgActivation;
        private Button btnCancel;
        private readonly BackgroundWorker _bw = new BackgroundWorker() { WorkerReportsProgress = true };
        /// <summary>
        /// Written on the worker thread by Worker_DoWork and read on the UI thread by
        /// Worker_Complete after the work ends.
        /// </summary>
        private string _response = string.Empty;

        public ScratchcardsV2() {
            InitializeComponent();
        }

        private void ScratchcardsV2_Load(object sender, EventArgs e) {
            CancelButton = btnCancel;
            AcceptButton = btnActivate;

            btnCancel.Click += ((o, ea) => Close());
            
            // Fifteen code characters plus the two dashes FormatText inserts.
            txtCode.MaxLength = 17;
            // Each time the box gets focus, the progress bar is reset and the whole code is
            // selected so it can be typed over.
            txtCode.GotFocus += ((o, ea) => {
                prgActivation.Value = 0;
                txtCode.SelectionStart = 0;
                txtCode.SelectionLength = txtCode.Text.Length;
            });
            txtCode.TextChanged += ((o, ea) => FormatText());
            Activated += ((o, ea) => txtCode.Focus());

            _bw.DoWork += Worker_DoWork;
            _bw.RunWorkerCompleted += Worker_Complete;
            _bw.ProgressChanged += Worker_Progress;

            Text = Service.VocabularyService.Instance.GetText("Scratchcards.CaptionText");
            lblMessage.Text = Service.VocabularyService.Instance.GetText("Scratchcards.WelcomeLabelText");
            // Clearing the text raises TextChanged, so FormatText runs and disables Activate,
            // since zero characters is not 15.
            txtCode.Text = string.Empty;
            btnCancel.Text = Service.VocabularyService.Instance.GetText("Scratchcards.CancelButtonText");
            btnActivate.Text = Service.VocabularyService.Instance.GetText("Scratchcards.ActivateButtonText");
        }

        private void FormatText() {
            int iCaretIndex = txtCode.SelectionStart;
            // If the caret was at the end, it stays at the end after dashes are added; otherwise
            // the old index is restored as a number, without counting added or removed dashes.
            bool bCaretAtEnd = (txtCode.TextLength == txtCode.SelectionStart);
            // Dashes the user typed are removed and the text is regrouped, so "abcde1234" becomes
            // "ABCDE-1234".
            string strPlainText = txtCode.Text.Trim().ToUpper().Replace("-", string.Empty);
            StringBuilder sbFormattedText = new StringBuilder();

            for (int index = 0; index < strPlainText.Length; index++) {
                if (index > 0 && index % 5 == 0) {
                    sbFormattedText.Append("-");
                }
                sbFormattedText.Append(strPlainText.Substring(index, 1));
            }

            txtCode.Text = sbFormattedText.ToString();
            txtCode.SelectionStart = bCaretAtEnd ? txtCode.TextLength : iCaretIndex;
            btnActivate.Enabled = strPlainText.Length == 15;
        }

        private void btnActivate_Click (object sender, EventArgs e) {
            // A second click while a request is running is ignored. RunWorkerAsync throws if the
            // worker is busy.
            if (!_bw.IsBusy) {
                _bw.RunWorkerAsync(txtCode.Text);
            }
        }
        private void Worker_DoWork(object sender, DoWorkEventArgs e) {
            string strCode = e.Argument as string;

            try {
                _bw.ReportProgress(30);
                // The payload is the code (with dashes), a CRLF and the email address, UTF-8
                // encoded and URL-token encoded, then put into the endpoint format string. Any
                // failure stores a reply that maps to the server-failure message.
                _response = new WebClient().DownloadString(string.Format(ScratchcardConstants.ScratchcardUrl.Get, HttpServerUtility.UrlTokenEncode(Encoding.UTF8.GetBytes(string.Format("{0}\r\n{1}", strCode, DesktopSettings.Current.EmailAddress)))));
                _bw.ReportProgress(60);
            } catch (Exception) {
                _response = "Error: Server not found";
            }
        }

        private void Worker_Progress(object sender, ProgressChangedEventArgs e) {
            int iPercentage = e.ProgressPercentage;
            // The key depends on the percentage, so reports of 30 and 60 read
            // Scratchcards.Progress30Text and Scratchcards.Progress60Text.
            lblMessage.Text = Service.VocabularyService.Instance.GetText(string.Format("Scratchcards.Progress{0}Text", e.ProgressPercentage));
            prgActivation.Value = iPercentage;
        }

        private void Worker_Complete(object sender, RunWorkerCompletedEventArgs e) {
            // The designer does not change Maximum, so it keeps the ProgressBar default of 100 and
            // the key read is Scratchcards.Progress100Text.
            int iPercentage = prgActivation.Maximum;
            lblMessage.Text = Service.VocabularyService.Instance.GetText(string.Format("Scratchcards.Progress{0}Text", iPercentage));
            prgActivation.Value = iPercentage;

            // Empty lines are dropped. An empty reply becomes "Error: No data", so strResponse[0]
            // always exists.
            string[] strResponse = _response.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (strResponse.Length == 0) {
                strResponse = new[] { "Error: No data" };
            }

            bool bError = true;
            string strKey = string.Empty;
            switch(strResponse[0]) {
                case "Error: Not active":
                    strKey = "Scratchcards.ActivationFailedActive";
                    break;
                case "Error: Voucher not found":
                    strKey = "Scratchcards.ActivationFailedVoucher";
                    break;
                case "Error: User not found":
                    strKey = "Scratchcards.ActivationFailedUser";
                    break;
                case "Error: No subscriptions":
                    strKey = "Scratchcards.ActivationFailedSubscriptions";
                    break;
                case "Success: Active":
                    strKey = "Scratchcards.ActivationSuccess";
                    bError = false;
                    break;
                case "Error: Server not found":
                    strKey = "Scratchcards.ActivationFailedServer";
                    break;
                case "Error: No data":
                    strKey = "Scratchcards.ActivationFailedNoData";
                    break;
                default:
                    strKey = "Scratchcards.ActivationFailedUnknown";
                    break;
            }

            // The reply's second line, or an empty string, fills {0} in the looked-up text; a
            // reply of "Error: User not found" followed by a second line puts that line in the
            // message.
            string strMessage = string.Format(Service.VocabularyService.Instance.GetText(strKey), (strResponse.Length > 1 ? strResponse[1] : string.Empty));
            string strCaption = Service.VocabularyService.Instance.GetText(bError ? "Scratchcards.ActivationFailureCaption" : "Scratchcards.ActivationSuccessCaption");

            MessageBox.Show(this, strMessage, strCaption);

            // After a failure the welcome text comes back so the user can try again; after a
            // success the label keeps the final progress text.
            if (bError) {
                lblMessage.Text = Service.VocabularyService.Instance.GetText("Scratchcards.WelcomeLabelText");
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ScratchcardsV2));
            btnActivate = new Button();
            lblMessage = new Label();
            txtCode = new TextBox();
            prgActivation = new ProgressBar();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // btnActivate
            // 
            btnActivate.Location = new Point(309, 107);
            btnActivate.Name = "btnActivate";
            btnActivate.Size = new Size(75, 23);
            btnActivate.TabIndex = 0;
            btnActivate.Text = "&Activate";
            btnActivate.UseVisualStyleBackColor = true;
            btnActivate.Click += new EventHandler(btnActivate_Click);
            // 
            // lblMessage
            // 
            lblMessage.Location = new Point(12, 9);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(372, 35);
            lblMessage.TabIndex = 2;
            lblMessage.Text = "Enter the scratchcard code in the box below then click on \"Activate\" to activate your subscription.";
            lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // txtCode
            // 
            txtCode.Location = new Point(96, 57);
            txtCode.Name = "txtCode";
            txtCode.Size = new Size(203, 20);
            txtCode.TabIndex = 3;
            txtCode.Text = "WWWWW-WWWWW-WWWWW";
            txtCode.TextAlign = HorizontalAlignment.Center;
            // 
            // prgActivation
            // 
            prgActivation.Location = new Point(15, 83);
            prgActivation.Name = "prgActivation";
            prgActivation.Size = new Size(369, 18);
            prgActivation.TabIndex = 4;
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(15, 107);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "&Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // ScratchcardsV2
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(396, 140);
            Controls.Add(btnCancel);
            Controls.Add(prgActivation);
            Controls.Add(txtCode);
            Controls.Add(lblMessage);
            Controls.Add(btnActivate);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "ScratchcardsV2";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Scratchcard Activation";
            Load += new EventHandler(ScratchcardsV2_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
