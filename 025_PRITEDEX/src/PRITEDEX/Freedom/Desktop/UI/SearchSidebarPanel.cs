/*
 * Hosts one waypoint search box that fills the panel, and turns the box's events into map and
 * route actions on the given map tab. A selected or viewed result centres the map on its location
 * and shows a ping there when the notifications extension is present. "Route to" replaces the
 * active route with a leg from the last GPS fix to the result, and "append" adds the result after
 * the route's last waypoint. In ground scope, with internet available and road routing enabled,
 * both hand the leg to the map tab's road routing; otherwise they add the waypoints directly, save
 * the route and refresh the dynamic layer.
 */
using System;
using System.Windows.Forms;

using PRITEDEX.Freedom.Desktop.UI.UserControls;
using Garvelin.Charts.Management;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.RoutePlan;
using Garvelin.RoutePlan.Search;
using Garvelin.Windows.UI;
using Garvelin.Windows.UI.Notifications;

namespace PRITEDEX.Freedom.Desktop.UI
{
    public class SearchSidebarPanel : UserControl
    {
        /// <summary>
        /// Map tab whose map is focused and pinged, and whose road routing is used. It is set once
        /// by the constructor.
        /// </summary>
        private MapTab _mapTab;

        private System.ComponentModel.IContainer components = null;
        private WaypointSearch _searchBox;

        public SearchSidebarPanel(MapTab mapTab)
        {
            _mapTab = mapTab;
            InitializeComponent();

            // The designer sets IsSelectionMode to true. This line runs after InitializeComponent,
            // so the box ends up out of selection mode.
            _searchBox.IsSelectionMode = false;
            // Selection is wired here, while view, route-to and append are wired in
            // InitializeComponent.
            _searchBox.WaypointSelected += _searchBox_WaypointSelected;
        }

        /// <summary>
        /// Set by the sidebar to the collapsible panel that wraps this control; nothing here reads
        /// it.
        /// </summary>
        public OutlookPanel OutlookPanel { get; set; }

        public WaypointSearch SearchBox { get { return _searchBox; } }

        /// <summary>
        /// Only the result types listed below move the map; any other type, or no selection, does
        /// nothing. Any exception is logged with the item, which stays null if reading the
        /// selection itself failed.
        /// </summary>
        private void _searchBox_WaypointSelected(object sender, EventArgs e)
        {
            SearchResult item = null;
            try
            {
                item = _searchBox.SelectedResult;
                if (item != null)
                {
                    switch(item.ItemType)
                    {
                        case SearchableItem.PointsOfInterest:
                        case SearchableItem.Airfields:
                        case SearchableItem.Assets:
                        case SearchableItem.SectorPOI:
                        case SearchableItem.Airspace:
                        case SearchableItem.Obstacle:
                        case SearchableItem.DroneZone:
                        case SearchableItem.DroneRule:
                        case SearchableItem.Jammer:
                            // Focus comes first, then the ping, so the ping shows at the point the
                            // map has just centred on.
                            _mapTab.Map.Focus(item.Location);
                            NotificationsMapExtension ext = _mapTab.Map.MapEngine.GetMapExtension<NotificationsMapExtension>();
                            if (ext != null)
                                ext.ShowPing(item.Location);
                            break;
                    }
                }
            }
            catch (Exception x)
            {
                Garvelin.Common.Logging.Instance.LogError("Failed to center on waypoint.", x, item);
            }
        }

        /// <summary>
        /// Unlike the selection handler, this has no type filter: any result that yields a location
        /// is shown.
        /// </summary>
        private void _searchBox_ViewWaypoint(object sender, EventArgs e)
        {
            Location location = _searchBox.SelectedResult?.GetLocation();
            if (location != null)
            {
                _mapTab.Map.Focus(location);
                NotificationsMapExtension ext = _mapTab.Map.MapEngine.GetMapExtension<NotificationsMapExtension>();
                if (ext != null)
                    ext.ShowPing(location);
            }
        }

        private void _searchBox_RouteToWaypoint(object sender, EventArgs e)
        {
            // Without a GPS fix there is no start point. The user is asked to set a location in a
            // modal form and the action ends there, so routing needs a second request.
            if (_mapTab.Map.MapEngine.CurrentLocationManager.LastLocationGpsData == null)
            {
                SetLocationForm frm = new SetLocationForm();
                frm.ShowDialog();

                return;
            }

            var waypoint = _searchBox.SelectedResult?.GetWaypoint();
            if (waypoint != null)
            {
                var route = RouteManager.Instance.ActiveRoute;
                Location startLoc = _mapTab.Map.MapEngine.CurrentLocationManager.LastLocationGpsData.Location;
                Location endLoc = waypoint.Location;

                // The route is cleared before either branch runs, so the previous route is gone
                // even if road routing later fails.
                route.Clear();

                if (Garvelin.Core.SettingsManager.AppScope == AppScope.Ground && Reachability2.Instance.IsInternetAvailable(true) && Garvelin.Core.SettingsManager.RoadRouteInGroundMode) // Use simple Route (straight line) for ADSA, important for offline
                {
                    // The success callback saves the route and redraws the layer; the failure
                    // callback only shows a message box.
                    _mapTab.MakeRoadRoute(startLoc.ToDecimalLatitudeLongitudeString(), endLoc.ToDecimalLatitudeLongitudeString(), delegate () {
                        RouteManager.Instance.SaveCurrentRoute();
                        _mapTab.Map.MapEngine.RefreshDynamicLayer();
                    }, delegate () {
                        System.Windows.Forms.MessageBox.Show("Failed to obtain road route", "Add Waypoint");
                    }, true);


                    return;
                }

                // Straight-line case: two waypoints, with the GPS position first and the result
                // second.
                route.Add(Waypoint.FromLocation(startLoc));
                route.Add(waypoint);

                RouteManager.Instance.SaveCurrentRoute();
                _mapTab.Map.MapEngine.RefreshDynamicLayer();
            }
        }

        private void _searchBox_AppendWaypoint(object sender, EventArgs e)
        {
            // With no selection, or a result that yields no waypoint, nothing changes.
            var waypoint = _searchBox.SelectedResult?.GetWaypoint(); 
            if (waypoint != null)
            {
                if (Garvelin.Core.SettingsManager.AppScope == AppScope.Ground && Reachability2.Instance.IsInternetAvailable(true) && Garvelin.Core.SettingsManager.RoadRouteInGroundMode) // Use simple Route (straight line) for ADSA, important for offline
                {
                    var route = RouteManager.Instance.ActiveRoute;
                    // An empty route has no previous point to route from. The result becomes its
                    // first waypoint and the method returns without saving or redrawing.
                    if (route?.Count == 0)
                    {
                        route.Add(waypoint);
                        return;
                    }
                    // The road leg runs from the route's current last waypoint to the result.
                    Waypoint lastWP = route[route.Count - 1];
                    _mapTab.MakeRoadRoute(lastWP.Location.ToDecimalLatitudeLongitudeString(), waypoint.Location.ToDecimalLatitudeLongitudeString(), delegate () {
                        RouteManager.Instance.SaveCurrentRoute();
                        _mapTab.Map.MapEngine.RefreshDynamicLayer();
                    }, delegate () {
                        System.Windows.Forms.MessageBox.Show("Failed to obtain road route.", "Add Waypoint");
                    }, true);


                    return;
                }

                // Straight-line case: the result goes after the last waypoint, then the route is
                // saved and redrawn.
                RouteManager.Instance.ActiveRoute.Add(waypoint);

                RouteManager.Instance.SaveCurrentRoute();
                _mapTab.Map.MapEngine.RefreshDynamicLayer();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._searchBox = new PRITEDEX.Freedom.Desktop.UI.UserControls.WaypointSearch();
            this.SuspendLayout();
            // 
            // _searchBox
            // 
            this._searchBox.BackColor = System.Drawing.Color.FromArgb(234, 234, 239);
            this._searchBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._searchBox.IsSelectionMode = true;
            this._searchBox.Location = new System.Drawing.Point(0, 0);
            this._searchBox.Name = "_searchBox";
            this._searchBox.Padding = new System.Windows.Forms.Padding(3);
            this._searchBox.Size = new System.Drawing.Size(286, 150);
            this._searchBox.TabIndex = 1;
            this._searchBox.ViewWaypoint += new System.EventHandler(this._searchBox_ViewWaypoint);
            this._searchBox.RouteToWaypoint += new System.EventHandler(this._searchBox_RouteToWaypoint);
            this._searchBox.AppendWaypoint += new System.EventHandler(this._searchBox_AppendWaypoint);
            // 
            // SearchSidebarPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._searchBox);
            this.MinimumSize = new System.Drawing.Size(286, 150);
            this.Name = "SearchSidebarPanel";
            this.Size = new System.Drawing.Size(286, 150);
            this.ResumeLayout(false);
        }
    }
}
