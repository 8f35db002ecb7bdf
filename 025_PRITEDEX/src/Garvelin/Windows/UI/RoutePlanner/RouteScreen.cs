/*
 * Builds a new two-point route. Each row's Search button opens the waypoint search, stores the
 * pick through its callback into _start or _destination, and shows the pick's name. OK is enabled
 * once both are set. On OK, the active route is emptied and renamed, the start and destination are
 * appended in that order, the route is saved, and only then does the dialog close.
 */
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using Garvelin.Components.Common;
using Garvelin.RoutePlan;
using Garvelin.Windows.UI.PointsOfInterest;

namespace Garvelin.Windows.UI.RoutePlanner
{
    /// <summary>
    /// A new route from A to B: the start and the destination are each picked with the waypoint
    /// search; OK replaces the active route with the two.
    /// </summary>
    public class RouteScreen : Form
    {
        private readonly MapTab _mapTab;
        private readonly Button _ok;
        /// <summary>
        /// Both fields stay null until picked, and OK stays disabled while either is null.
        /// </summary>
        private Waypoint _start;
        private Waypoint _destination;

        public RouteScreen(MapTab mapTab)
        {
            _mapTab = mapTab;

            Text = "New Route";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 110);

            AddRow("From", 10, w => _start = w);
            AddRow("To", 40, w => _destination = w);
            _ok = new Button { Text = "OK", Bounds = new Rectangle(170, 76, 75, 26), Enabled = false };
            // OK has no DialogResult of its own, so the dialog closes only after the route has
            // been rebuilt and saved.
            _ok.Click += (s, e) =>
            {
                var route = RouteManager.Instance.ActiveRoute;
                // The route's old waypoints and name are dropped before the two picks are added,
                // so the result is exactly start then destination.
                route.Clear();
                route.Name = string.Empty;
                route.Add(_start);
                route.Add(_destination);
                RouteManager.Instance.SaveCurrentRoute();
                DialogResult = DialogResult.OK;
            };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(253, 76, 75, 26) };
            Controls.Add(_ok);
            Controls.Add(cancel);
            CancelButton = cancel;
        }

        private void AddRow(string caption, int top, System.Action<Waypoint> picked)
        {
            var label = new Label { Text = caption, Bounds = new Rectangle(10, top + 4, 40, 18) };
            var place = new Label { BorderStyle = BorderStyle.Fixed3D, Bounds = new Rectangle(52, top + 2, 200, 22) };
            var choose = new Button { Text = "Search...", Bounds = new Rectangle(258, top, 70, 26) };
            choose.Click += (s, e) =>
            {
                // When the map has no point-of-interest extension, the "?." passes null as the
                // manager to the search form.
                using (var search = new WaypointSearchForm(_mapTab.Map, _mapTab.Map.MapEngine.GetMapExtension<PointOfInterestMapExtension>()?.PointOfInterestManager))
                {
                    // A cancelled search, or one that ends with nothing selected, leaves the row
                    // and the OK state unchanged.
                    if (search.ShowDialog(this) == DialogResult.OK && search.SelectedWaypoint != null)
                    {
                        picked(search.SelectedWaypoint);
                        place.Text = search.SelectedWaypoint.Name;
                        // This is checked again after every pick; for example, picking From alone
                        // leaves OK disabled until To is picked.
                        _ok.Enabled = _start != null && _destination != null;
                    }
                }
            };
            Controls.AddRange(new Control[] { label, place, choose });
        }
    }
}
