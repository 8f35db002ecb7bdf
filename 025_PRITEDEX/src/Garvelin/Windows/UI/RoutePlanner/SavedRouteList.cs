/*
 * Lists the names in RouteManager.SavedRoutes, read once at construction. Open, Enter or a
 * double-click all go through Open(). Open() loads the selected route by name, makes it the active
 * route, refreshes the map's dynamic layer and closes the dialog with OK.
 */
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using Garvelin.RoutePlan;

namespace Garvelin.Windows.UI.RoutePlanner
{
    /// <summary>
    /// The saved routes by name; OK (or a double-click) makes the chosen one the active route.
    /// </summary>
    public class SavedRouteList : Form
    {
        private readonly Map _map;
        private readonly ListBox _routes;

        public SavedRouteList(Map map)
        {
            _map = map;

            Text = "Open Route";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 300);

            // With IntegralHeight off, the list keeps exactly the given bounds instead of snapping
            // to whole rows.
            _routes = new ListBox { Bounds = new Rectangle(10, 10, 280, 246), IntegralHeight = false };
            foreach (var name in RouteManager.Instance.SavedRoutes)
            {
                _routes.Items.Add(name);
            }
            _routes.DoubleClick += (s, e) => Open();
            // The Open button has no DialogResult, so the dialog stays open when Open() finds
            // nothing to load.
            var ok = new Button { Text = "Open", Bounds = new Rectangle(132, 266, 75, 26) };
            ok.Click += (s, e) => Open();
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(215, 266, 75, 26) };
            Controls.AddRange(new Control[] { _routes, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Open()
        {
            var name = _routes.SelectedItem as string;
            // No selection, or a load that returns null, ends Open() without changing the active
            // route.
            var route = name != null ? RouteManager.Instance.LoadRoute(name) : null;
            if (route == null)
            {
                return;
            }

            RouteManager.Instance.ActiveRoute = route;
            // The refresh makes the map draw the newly active route.
            _map.MapEngine.RefreshDynamicLayer();
            DialogResult = DialogResult.OK;
        }
    }
}
