/*
 * Shows the active route's waypoints in a grid and edits that route from a context menu. Data
 * flows from the shared RouteManager's ActiveRoute through a RouteInformationPresenter into the
 * BindingSource. InitialiseRoute rebuilds that binding on Load, on map reloads, on route
 * modifications and whenever the panel expands. Edit commands change ActiveRoute, call
 * SaveCurrentRoute, then redraw the map. The row under the mouse is the target for per-waypoint
 * commands, and InitialiseRoute writes OutlookPanel.HeaderText, so OutlookPanel must be set before
 * Load fires.
 */
using System;
using System.Windows.Forms;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Presentation;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.RoutePlan;
using Garvelin.Windows.UI.Notifications;
using Garvelin.Windows.UI.PointsOfInterest;
using System.Threading.Tasks;

namespace PRITEDEX.Freedom.Desktop.UI
{
    internal partial class RouteSidebarPanel : UserControl
    {
        /// <summary>
        /// Singleton shared with the rest of the application; ActiveRoute is read again on every
        /// use rather than cached, so it may be null or replaced between calls.
        /// </summary>
        private readonly RouteManager _routeManager = RouteManager.Instance;
        
        private RouteInformationPresenter _routePresenter;
        private readonly VocabularyService _vocab;

        private readonly UnitSettings _unitSettings;
        /// <summary>
        /// Row the mouse last entered, which is the target of Delete and Insert; it is null after
        /// each refresh until the mouse enters a row again.
        /// </summary>
        private RouteInformation _sidebarSelectedRouteWaypoint;
        
        private readonly UserControls.Map _map;
        /// <summary>
        /// Built in code during Load rather than by the designer, and hosted in the tool strip
        /// through a ToolStripControlHost.
        /// </summary>
        private CheckBox _checkIncludeWind;
        private UserControls.OutlookPanel _outlookPanel;
        /// <summary>
        /// The setter goes through SetOutlookPanel so that expanding the panel refreshes the grid.
        /// </summary>
        public UserControls.OutlookPanel OutlookPanel 
        {
            get => _outlookPanel;
            set
            {
                SetOutlookPanel(value);
            } 
        }

        /// <summary>
        /// Builds only the designer controls; _map, _vocab and _unitSettings stay null and no route
        /// or map events are subscribed.
        /// </summary>
        public RouteSidebarPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unit settings are captured once here and used for every distance cell formatted later.
        /// </summary>
        public RouteSidebarPanel(UserControls.Map map)
        {
            InitializeComponent();
            _unitSettings = UnitSettings.Current;
            _map = map;
            _map.MapReloaded += _map_MapReloaded;
            _routePresenter = new RouteInformationPresenter();
            _vocab = VocabularyService.Instance;

            // The designer menu texts are replaced with vocabulary lookups keyed by "SideBar."
            // plus the field name; the flight log menu items get no text here.
            _mnuClearRoute.Text = _vocab.GetText("SideBar._mnuClearRoute");
            _mnuDeleteWaypoint.Text = _vocab.GetText("SideBar._mnuDeleteWaypoint");
            _mnuInsertWaypoint.Text = _vocab.GetText("SideBar._mnuInsertWaypoint");
            _menuMoveWaypointUp.Text = _vocab.GetText("SideBar._menuMoveWaypointUp");
            _mnuMoveWaypointDown.Text = _vocab.GetText("SideBar._mnuMoveWaypointDown");
            _mnuReverseRoute.Text = _vocab.GetText("SideBar._mnuReverseRoute");

            // From here on, any route change reported by the manager rebuilds the grid through
            // InitialiseRoute.
            _routeManager.RouteModified += _routeManager_RouteModified;
        }

        private void SetOutlookPanel(UserControls.OutlookPanel outlookPanel)
        {
            _outlookPanel = outlookPanel;
            if(_outlookPanel != null)
            {
                _outlookPanel.Expanded += _outlookPanel_Expanded;
            }
        }

        /// <summary>
        /// Only an expansion (Value true) refreshes; collapsing leaves the grid as it was.
        /// </summary>
        void _outlookPanel_Expanded(object sender, Garvelin.Common.EventArgs<bool> e)
        {
            System.Console.WriteLine("Routes outlook panel expanded = {0}", e.Value);
            if(e.Value){
                InitialiseRoute();
            }
        }

        void _routeManager_RouteModified(object sender, Garvelin.RoutePlan.RouteModifiedEventArgs e)
        {
            InitialiseRoute();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The route is bound before the wind checkbox is added, so the grid is filled even if the
        /// tool strip setup comes later.
        /// </summary>
        private void RouteSidebarPanel_Load(object sender, EventArgs e)
        {
            InitialiseRoute();

            _checkIncludeWind = new CheckBox();
            _checkIncludeWind.Text = "Use Wind Forecast";
            // The checkbox mirrors the global WindScope setting: checked means Forecasted and
            // unchecked means Manual. The briefing generator reads the same setting later.
            _checkIncludeWind.Checked = Garvelin.Core.SettingsManager.WindScope == WindScope.Forecasted;
            _checkIncludeWind.CheckStateChanged += (s, ex) => {
                Garvelin.Core.SettingsManager.WindScope = _checkIncludeWind.Checked ? WindScope.Forecasted : WindScope.Manual;
            };
            var ctrl = new ToolStripControlHost(_checkIncludeWind);
            // Index 1 places the checkbox right after the briefing button, which is item 0.
            toolStrip1.Items.Insert(1, ctrl);
        }

        void _map_MapReloaded(object sender, EventArgs e)
        {
            InitialiseRoute();            
        }

        private void InitialiseRoute()
        {
            // A new presenter is created on every refresh so the grid reads the route as it is
            // now, not a list captured earlier. The row the mouse last passed over belongs to the
            // old list, so it is forgotten until the mouse enters a row again.
            _routePresenter = new RouteInformationPresenter();
            _sidebarSelectedRouteWaypoint = null;

            // Bindings are reset before the data source is swapped so the grid drops rows tied to
            // the previous presenter's list.
            _srcRouteWaypoints.ResetBindings(false);

            _srcRouteWaypoints.DataSource = _routePresenter.CurrentRouteInformation;
            _dgvRouteWaypoints.DataSource = _srcRouteWaypoints;
            
            // A missing or unnamed route gets the plain panel title; otherwise the route name is
            // formatted into the header.
            if (_routeManager.ActiveRoute == null || string.IsNullOrEmpty(_routeManager.ActiveRoute.Name))   
                OutlookPanel.HeaderText = _vocab.GetText("SideBar._pnlRoute");
            else
                OutlookPanel.HeaderText = _vocab.GetFormat("SideBar.RouteName", _routeManager.ActiveRoute.Name);

            // Briefing is available only when an active route holds at least one waypoint.
            _showRouteBriefiningToolStripButton.Enabled = _routeManager.ActiveRoute != null && _routeManager.ActiveRoute.Count > 0;
        }

        /// <summary>
        /// Rewrites display values per column: names become the nearest point of interest or a
        /// coordinate, bearings gain a degree sign, and distances are converted to the user's unit.
        /// </summary>
        private void _dgvRouteWaypoints_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < _dgvRouteWaypoints.Rows.Count)
            {
                if (e.ColumnIndex == _colWaypointNameOf.Index)
                {
                    RouteInformation wpt;

                    try
                    {
                        wpt = _dgvRouteWaypoints.Rows[e.RowIndex].DataBoundItem as RouteInformation;
                    }
                    catch (System.IndexOutOfRangeException)
                    {
                        // Possible race condition where the _dgvRouteWaypoints.Rows[e.RowIndex]
                        // becomes invalid; leave the cell unformatted.
                        return;
                    }

                    // Looks for the closest point of interest within 3000 m of the waypoint. If
                    // none is found, the location is shown in degrees and decimal minutes instead.
                    PointInformation pointInformation = PointInformationService.GetInformationAtLocation(wpt.Location, Distance.FromMeters(3000), _map.MapEngine.GetMapExtension<PointOfInterestMapExtension>().PointOfInterestManager);
                    e.Value = pointInformation.ClosestItemName == null ? FormatService.FormatCoordinate(PRITEDEX.Freedom.Domain.CoordinateFormat.DegreesDecimalMinutes, 0, wpt.Location) : pointInformation.ClosestItemName;
                }
                if (e.ColumnIndex == _colWaypointBearing.Index)
                {
                    e.Value = $"{e.Value}{'°'}";
                }
                if (e.ColumnIndex == _colWaypointDistance.Index)
                {
                    // Two decimals plus the localised unit name; for example, a 1500 m distance
                    // with kilometres selected shows as 1.50 followed by the unit text.
                    e.Value = $"{((Distance)e.Value).GetValue(_unitSettings.DistanceUnit):0.00} {_vocab.GetEnumText(_unitSettings.DistanceUnit, true)}";
                }
            }
        }

        /// <summary>
        /// Header clicks arrive with RowIndex -1 and are ignored. The ping is shown only if the
        /// notifications extension is loaded.
        /// </summary>
        private void _dgvRouteWaypoints_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                var routeInformation = _dgvRouteWaypoints.Rows[e.RowIndex].DataBoundItem as RouteInformation;
                if (routeInformation != null)
                {
                    _map.Focus(routeInformation.Location);
                    NotificationsMapExtension mapExtension = _map.MapEngine.GetMapExtension<NotificationsMapExtension>();
                    if (mapExtension != null)
                    {
                        mapExtension.ShowPing(routeInformation.Location);
                    }
                }
            }
        }

        private RouteInformation SelectedRouteInfo => _sidebarSelectedRouteWaypoint;

        /// <summary>
        /// Waypoints are matched by Location, not by reference, so only the first waypoint at that
        /// location is removed. The loop breaks right after Remove so the changed collection is not
        /// enumerated further. The map is redrawn even when nothing matched.
        /// </summary>
        private void _mnuDeleteWaypoint_Click(object sender, EventArgs e)
        {
            if (SelectedRouteInfo != null)
            {
                foreach (var waypoint in _routeManager.ActiveRoute)
                {
                    if (waypoint.Location == SelectedRouteInfo.Location)
                    {
                        _dgvRouteWaypoints.ClearSelection();
                        _routeManager.ActiveRoute.Remove(waypoint);
                        _routeManager.SaveCurrentRoute();
                        break;
                    }
                }
                _map.DynamicUpdate();
            }
        }

        /// <summary>
        /// A cancelled dialog or an empty selection leaves the route unchanged.
        /// </summary>
        private void _mnuInsertWaypoint_Click(object sender, EventArgs e)
        {
            using (var waypointSearchForm = new UserControls.WaypointSearchForm(_map, _map.MapEngine.GetMapExtension<PointOfInterestMapExtension>().PointOfInterestManager))
            {
                if (DialogResult.OK == waypointSearchForm.ShowDialog(this))
                {
                    if (waypointSearchForm.SelectedWaypoint == null)
                    {
                        return;
                    }

                    if (SelectedRouteInfo != null & _routeManager.ActiveRoute != null) //insert into list
                    {
                        // Inserts at the hovered waypoint's PathOrder; with no hovered row the
                        // waypoint is appended to the end instead.
                        _routeManager.ActiveRoute.Insert(SelectedRouteInfo.PathOrder, waypointSearchForm.SelectedWaypoint);
                    }
                    else // add to end
                    {
                        _routeManager.ActiveRoute.Add(waypointSearchForm.SelectedWaypoint);
                    }
                    _routeManager.SaveCurrentRoute();
                    _map.DynamicUpdate();
                }
            }
        }

        private void _menuMoveWaypointUp_Click(object sender, EventArgs e)
        {
            if (SelectedRouteInfo != null && _routeManager.ActiveRoute != null)
            {
                _map.DynamicUpdate();
            }
        }

        private void _mnuMoveWaypointDown_Click(object sender, EventArgs e)
        {
            if (SelectedRouteInfo != null && _routeManager.ActiveRoute != null)
            {
                _map.DynamicUpdate();
            }
        }

        /// <summary>
        /// Hovering alone selects the row and makes it the target for the menu, so commands act on
        /// the last row passed over rather than on a clicked one.
        /// </summary>
        private void _dgvRouteWaypoints_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            _dgvRouteWaypoints.Rows[e.RowIndex].Selected = true;
            _sidebarSelectedRouteWaypoint = _dgvRouteWaypoints.Rows[e.RowIndex].DataBoundItem as RouteInformation;
            System.Console.WriteLine("SelectedRoutInfo index = {0}, ID {1}", e.RowIndex, _sidebarSelectedRouteWaypoint.Id);
        }

        private void _mnuClearRoute_Click(object sender, EventArgs e)
        {
            if (_routeManager.ActiveRoute != null)
            {
                _routeManager.ActiveRoute.Clear();
                _routeManager.SaveCurrentRoute();
                _map.DynamicUpdate();
            }
        }

        private void _mnuReverseRoute_Click(object sender, EventArgs e)
        {
            if (_routeManager.ActiveRoute != null)
            {
                _routeManager.ActiveRoute.Reverse();
                _routeManager.SaveCurrentRoute();
                _map.DynamicUpdate();
            }
        }

        /// <summary>
        /// Visibility is adjusted only when a row is selected; otherwise the items keep the
        /// visibility set the last time the menu opened.
        /// </summary>
        private void _mnuEditRoute_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_dgvRouteWaypoints.SelectedRows.Count > 0)
            {
                var hasRoute = _routeManager.ActiveRoute != null;
                var hasRouteInfo = hasRoute && SelectedRouteInfo != null;
                var isFirst = hasRouteInfo && _dgvRouteWaypoints.SelectedRows[0].Index == 0;
                var isLast = hasRouteInfo && _dgvRouteWaypoints.SelectedRows[0].Index >= _dgvRouteWaypoints.Rows.Count - 1;

                _mnuClearRoute.Visible = hasRoute;
                // Reversing needs at least two rows to make a difference.
                _mnuReverseRoute.Visible = hasRoute && _dgvRouteWaypoints.Rows.Count > 1;
    
                // The move items are always hidden.
                _menuMoveWaypointUp.Visible = false;
                _mnuMoveWaypointDown.Visible = false;
                _mnuDeleteWaypoint.Visible = hasRouteInfo;
            }
        }

        // Open a route briefing preview
        private void _showRouteBriefiningToolStripButton_Click(object sender, EventArgs e)
        {
            // Disabled until the preview form is shown, so a second click cannot start another
            // generation while one is running.
            _showRouteBriefiningToolStripButton.Enabled = false;
            // HTML generation runs on a background task to keep the UI responsive; it reads the
            // current WindScope setting to choose forecast or manual wind.
            Task.Factory.StartNew(() =>
            {
                // Generate html
                var briefingGenerator = new RouteBriefingGenerator(PointOfInterestManager.Instance, RouteManager.Instance.ActiveRoute, _map.MapEngine.CurrentVehicle, true, "", Garvelin.Core.SettingsManager.WindScope == WindScope.Forecasted, null, false);
                string html = briefingGenerator.GenerateHtml(DateTime.Now);

                // Invoke returns to the UI thread, which must create and show the form and
                // re-enable the button.
                this.Invoke(new Action(() =>
                {
                    var briefingForm = new HtmlPreviewForm(html);
                    briefingForm.Show();

                    _showRouteBriefiningToolStripButton.Enabled = true;
                }));
            });
        }
    }
}
