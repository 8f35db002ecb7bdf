using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Domain;

namespace Garvelin.Desktop.Controls
{
    /// <summary>
    /// A small window over its owner that shows what a long task is doing and how far it is.
    /// </summary>
    public class ProgressDialog : Component
    {
        private readonly Form _owner;
        private Form _form;
        private Label _lblMessage;
        private ProgressBar _progressBar;

        /// <summary>
        /// The owner gives only the window title; Show takes its own owner.
        /// </summary>
        public ProgressDialog(Form owner)
        {
            _owner = owner;
        }

        public void Show(IWin32Window owner)
        {
            // The window is built on first use, by Show or UpdateProgress.
            EnsureForm();
            // Skipped when already shown, so repeated calls keep the one window.
            if (!_form.Visible)
                _form.Show(owner);
        }

        public void Hide()
        {
            if (_form != null)
                _form.Hide();
        }

        /// <summary>
        /// Shows the work item and the percentage of the progress.
        /// </summary>
        public void UpdateProgress(ProgressEventArgs args)
        {
            // Called before Show, this builds the window but leaves it hidden.
            EnsureForm();
            _lblMessage.Text = args.CurrentWorkItem;
            // ProgressBar throws outside Minimum..Maximum, so the percentage is clamped: 120 shows
            // 100, -5 shows 0.
            _progressBar.Value = Math.Max(_progressBar.Minimum, Math.Min(_progressBar.Maximum, args.ProgressPercentage));
        }

        private void EnsureForm()
        {
            if (_form != null)
                return;

            _lblMessage = new Label { Location = new Point(12, 12), Size = new Size(296, 32) };
            _progressBar = new ProgressBar { Location = new Point(12, 48), Size = new Size(296, 18), Minimum = 0, Maximum = 100 };
            // The title is the owner's at the time the window is built; later changes are not
            // followed.
            _form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                ControlBox = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = new Size(320, 78),
                Text = _owner != null ? _owner.Text : string.Empty
            };
            _form.Controls.Add(_lblMessage);
            _form.Controls.Add(_progressBar);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _form != null)
            {
                _form.Dispose();
                // Cleared so Hide does nothing afterwards and a later Show builds a new window.
                _form = null;
            }

            base.Dispose(disposing);
        }
    }
}
