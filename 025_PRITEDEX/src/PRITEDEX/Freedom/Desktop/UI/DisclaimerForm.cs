/*
 * Shows the disclaimer text read-only and records its acceptance only when OK is clicked. Closing
 * the window any other way saves nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// Shows the program's disclaimer (vocabulary key "DisclaimerForm.Disclaimer") until the user
    /// closes it; OK records that it was accepted.
    /// </summary>
    public class DisclaimerForm : GarvelinBasicForm
    {
        private TextBox _txtDisclaimer;
        private GarvelinButton _btnOK;

        public DisclaimerForm()
        {
            InitializeComponent();

            _txtDisclaimer.Text = VocabularyService.Instance.GetText("DisclaimerForm.Disclaimer");
        }

        private void _btnOK_Click(object sender, EventArgs e)
        {
            // The acceptance time is stored as UTC in the sortable "u" format and saved at once,
            // so it persists even if the program stops later.
            DesktopSettings.Current.DisclaimerAccepted = DateTime.UtcNow.ToString("u");
            DesktopSettings.Current.Save();
            Close();
        }

        private void InitializeComponent()
        {
            _txtDisclaimer = new TextBox();
            _btnOK = new GarvelinButton();
            SuspendLayout();
            // 
            // _txtDisclaimer
            // 
            _txtDisclaimer.Location = new Point(12, 12);
            _txtDisclaimer.Multiline = true;
            _txtDisclaimer.Name = "_txtDisclaimer";
            _txtDisclaimer.ReadOnly = true;
            _txtDisclaimer.ScrollBars = ScrollBars.Vertical;
            _txtDisclaimer.Size = new Size(416, 220);
            _txtDisclaimer.TabIndex = 1;
            // 
            // _btnOK
            // 
            _btnOK.Location = new Point(353, 242);
            _btnOK.Name = "_btnOK";
            _btnOK.Size = new Size(75, 23);
            _btnOK.TabIndex = 0;
            _btnOK.Text = "OK";
            _btnOK.Click += new EventHandler(_btnOK_Click);
            // 
            // DisclaimerForm
            // 
            AcceptButton = _btnOK;
            ClientSize = new Size(440, 277);
            Controls.Add(_txtDisclaimer);
            Controls.Add(_btnOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DisclaimerForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "DisclaimerForm";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
