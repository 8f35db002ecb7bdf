/*
 * A modal dialog that reads the name under which the active route is saved. The text box is filled
 * once, at construction, with whatever RouteManager.GenerateRouteName returns for the route that
 * is active then. Save and Cancel close the dialog through their own DialogResult, and Enter and
 * Escape map to them. The caller reads RouteName after ShowDialog returns.
 */
using System.Drawing;
using System.Windows.Forms;
using Garvelin.RoutePlan;

namespace Garvelin.Windows.UI.RoutePlanner
{
    /// <summary>
    /// Asks the name to save the active route under, offering its present (or generated) name.
    /// </summary>
    public class RouteSaveConfirmation : Form
    {
        private readonly TextBox _name;

        public RouteSaveConfirmation()
        {
            Text = "Save Route";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 80);

            // The suggested name is fixed here, so a route made active after the dialog is built
            // is not reflected in it.
            _name = new TextBox { Bounds = new Rectangle(10, 12, 280, 20), Text = RouteManager.GenerateRouteName(RouteManager.Instance.ActiveRoute) };
            var ok = new Button { Text = "Save", DialogResult = DialogResult.OK, Bounds = new Rectangle(132, 44, 75, 26) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 44, 75, 26) };
            Controls.AddRange(new Control[] { _name, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string RouteName
        {
            // Surrounding spaces are trimmed, so an all-blank entry yields an empty string; the
            // dialog itself accepts it.
            get { return _name.Text.Trim(); }
        }
    }
}
