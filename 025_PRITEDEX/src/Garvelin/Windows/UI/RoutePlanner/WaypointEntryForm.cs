/*
 * Appends a waypoint typed as coordinates to the active route. AddField builds each labelled text
 * box. AddWaypoint parses latitude and then longitude with FormatService.ParseCoordinatePart,
 * checks their ranges, and builds a Location and a Waypoint from them. It then appends the
 * waypoint to the active route, saves the route, focuses the map on the point and closes the
 * dialog. Any failure shows a message and leaves the dialog open with the entered text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Service;
using Garvelin.Components.Common;
using Garvelin.RoutePlan;

namespace Garvelin.Windows.UI.RoutePlanner
{
    /// <summary>
    /// Adds a waypoint at typed coordinates to the end of the active route. Latitude and longitude
    /// are read in any of the usual forms (decimal degrees, degrees and minutes, with or without
    /// N/S/E/W); a blank name names the waypoint by its coordinates.
    /// </summary>
    public class WaypointEntryForm : Form
    {
        private readonly MapTab _mapTab;
        private readonly TextBox _name;
        private readonly TextBox _latitude;
        private readonly TextBox _longitude;

        public WaypointEntryForm(MapTab mapTab)
        {
            _mapTab = mapTab;

            Text = "Add Coordinates";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 140);

            _name = AddField("Name", 10);
            _latitude = AddField("Latitude", 38);
            _longitude = AddField("Longitude", 66);
            // OK has no DialogResult, so the form closes only when AddWaypoint succeeds.
            var ok = new Button { Name = "_btnOK", Text = "OK", Bounds = new Rectangle(130, 104, 75, 26) };
            ok.Click += (s, e) => AddWaypoint();
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(213, 104, 75, 26) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private TextBox AddField(string label, int top)
        {
            // The control name is built from the label, for example "_txtLatitude".
            var box = new TextBox { Name = "_txt" + label, Bounds = new Rectangle(80, top, 208, 20) };
            Controls.Add(new Label { Text = label, Bounds = new Rectangle(10, top + 3, 68, 18) });
            Controls.Add(box);
            return box;
        }

        private void AddWaypoint()
        {
            double latitude, longitude;
            // Any exception from either parse gets the same message; latitude is parsed first, so
            // a bad latitude stops before the longitude is read.
            try
            {
                latitude = FormatService.ParseCoordinatePart(_latitude.Text.Trim());
                longitude = FormatService.ParseCoordinatePart(_longitude.Text.Trim());
            }
            catch (Exception)
            {
                MessageBox.Show(this, "The coordinates could not be read.", Text);
                return;
            }

            // The bounds are inclusive: a latitude of 90 or a longitude of -180 passes, while 90.5
            // is rejected.
            if (Math.Abs(latitude) > 90 || Math.Abs(longitude) > 180)
            {
                MessageBox.Show(this, "The coordinates are out of range.", Text);
                return;
            }

            // The third argument is fixed at 0 for every typed waypoint.
            var location = new Location(latitude, longitude, 0);
            var waypoint = Waypoint.FromLocation(location);
            // A blank or whitespace-only name is replaced by the location's decimal latitude and
            // longitude string; any other name is trimmed.
            waypoint.Name = string.IsNullOrWhiteSpace(_name.Text) ? location.ToDecimalLatitudeLongitudeString() : _name.Text.Trim();

            // The waypoint goes to the end of the route and is saved at once, before the map moves
            // to it.
            RouteManager.Instance.ActiveRoute.Add(waypoint);
            RouteManager.Instance.SaveCurrentRoute();
            _mapTab.Map.Focus(location);
            DialogResult = DialogResult.OK;
        }
    }
}
