using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garvelin.Windows.UI.UsersAndGroups
{
    /// <summary>
    /// A small modeless "please wait" window shown while a ThunderCloud request runs; its Cancel
    /// button raises CancelClicked (the request itself carries on).
    /// </summary>
    public class BusyDialog : Form
    {
        public event EventHandler CancelClicked;

        public BusyDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(260, 90);
            Text = "Please wait";

            var label = new Label { Text = "Please wait...", AutoSize = false, TextAlign = ContentAlignment.MiddleCenter, Bounds = new Rectangle(10, 10, 240, 30) };
            var cancel = new Button { Text = "Cancel", Bounds = new Rectangle(92, 50, 76, 26) };
            cancel.Click += (s, e) => CancelClicked?.Invoke(this, EventArgs.Empty);
            Controls.Add(label);
            Controls.Add(cancel);
        }

        public BusyDialog(Form owner) : this()
        {
            Owner = owner;
        }

        /// <summary>
        /// Centres the dialog over its owner, or the screen when it has none.
        /// </summary>
        public void CenterOnParent()
        {
            Rectangle area = Owner != null ? Owner.Bounds : Screen.FromControl(this).WorkingArea;
            Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);
        }
    }
}
