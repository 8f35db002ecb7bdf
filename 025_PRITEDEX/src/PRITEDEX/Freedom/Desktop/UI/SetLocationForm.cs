using System.Drawing;
using System.Windows.Forms;
using Garvelin.Core;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// Told when a route from the current position is asked for but no position is known: the
    /// user sets one by right-clicking the map and choosing Set Location. OK arms that choice.
    /// </summary>
    public class SetLocationForm : Form
    {
        public SetLocationForm()
        {
            Text = "Set Location";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 100);

            var message = new Label
            {
                Text = "No current position is known. Right-click on the map at your location and select Set Location.",
                Bounds = new Rectangle(10, 10, 300, 48)
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(152, 64, 75, 26) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 64, 75, 26) };
            Controls.AddRange(new Control[] { message, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (DialogResult == DialogResult.OK)
            {
                SettingsManager.HasDefaultLocation = false;
            }
        }
    }
}
