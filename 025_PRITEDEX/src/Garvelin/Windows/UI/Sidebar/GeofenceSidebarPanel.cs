/*
 * Lists the geofences from GeofenceManager.Shared, sorted by title, each wrapped in a GeofenceItem
 * that shows its title or, failing that, its file name. Populate rebuilds the list at construction
 * and after each reload. A double-click zooms the map to the chosen geofence's bounding box and
 * refreshes the dynamic layer. Reload re-reads the geofences, re-lists them and redraws the map,
 * in that order, so the list and the map both show the reloaded set.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Components.Common;
using Garvelin.Core;
using PRITEDEX.Freedom.Desktop.UI.UserControls;

namespace Garvelin.Windows.UI.Sidebar
{
    /// <summary>
    /// The geofences in force (the geofence files and the cordons around points of interest):
    /// double-clicking one shows it on the map; Reload reads the geofence files again.
    /// </summary>
    public class GeofenceSidebarPanel : UserControl
    {
        private readonly Map _map;
        private readonly ListBox _list;

        public GeofenceSidebarPanel(Map map)
        {
            _map = map;
            // The panel never shrinks below 250 by 120, which keeps the list and the Reload button
            // usable.
            MinimumSize = new Size(250, 120);

            _list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, BorderStyle = BorderStyle.None };
            _list.DoubleClick += List_DoubleClick;
            var reload = new Button { Text = "Reload", Dock = DockStyle.Bottom };
            reload.Click += (s, e) =>
            {
                // The list is rebuilt after the reload because its items hold the geofence objects
                // from before it.
                GeofenceManager.Shared.Reload();
                Populate();
                _map.MapEngine.RefreshDynamicLayer();
            };
            Controls.Add(_list);
            Controls.Add(reload);
            Populate();
        }

        public OutlookPanel OutlookPanel { get; set; }

        private void Populate()
        {
            _list.BeginUpdate();
            _list.Items.Clear();
            // A null title sorts before every non-null one under the default string ordering.
            foreach (var geofence in GeofenceManager.Shared.Geofences.OrderBy(g => g.GetTitle()))
            {
                _list.Items.Add(new GeofenceItem(geofence));
            }
            _list.EndUpdate();
        }

        private void List_DoubleClick(object sender, System.EventArgs e)
        {
            var item = _list.SelectedItem as GeofenceItem;
            // A geofence with no points has no extent to zoom to, so it is skipped.
            if (item == null || item.Geofence.Points.Count == 0)
            {
                return;
            }

            var geofence = item.Geofence;
            // The region is built from the geofence's left, top, right and bottom edges in that
            // order.
            _map.MapEngine.ZoomToGeoRegion(new Garvelin.Components.Common.Region(geofence.LeftLongitude, geofence.TopLatitude, geofence.RightLongitude, geofence.BottomLatitude), 1.2f);
            _map.MapEngine.RefreshDynamicLayer();
        }

        private class GeofenceItem
        {
            public GeofenceItem(Geofence geofence)
            {
                Geofence = geofence;
            }

            public Geofence Geofence { get; private set; }

            public override string ToString()
            {
                // A geofence without a title is shown by its file name.
                return Geofence.GetTitle() ?? Geofence.Filename;
            }
        }
    }
}
