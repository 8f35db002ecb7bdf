using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using PRITEDEX.Freedom.Presentation;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.iOS.UI;
using Garvelin.JourneyLog;
using Garvelin.RoutePlan;
using Garvelin.Vector;
using Garvelin.Windows.UI;
using Garvelin.Windows.UI.MapAnnotations;
using Garvelin.Windows.UI.Notifications;
using Garvelin.Windows.UI.PointsOfInterest;
using Garvelin.Windows.UI.RangePlanning;
using Garvelin.Windows.UI.Weather;

namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// The map screen: the map with its layers (the map extensions and the own vehicle), the
    /// sidebar beside it, and the map's commands in the main window's menus. A click on an
    /// airfield opens its information window; a right click lists what is under the mouse and
    /// offers to set the current location there.
    /// </summary>
    public class MapTab : GarvelinTabPage
    {
        private const int ClickTolerancePixels = 8;

        private readonly Panel _routeProfilePanel;
        private readonly StatusStrip _dataBar;
        private readonly ToolStripStatusLabel _mousePositionLabel;
        private readonly ToolStrip _mapNavbar;
        private Point _mouseDownPoint;
        private PointOfInterest3 _followedPoi;
        private JourneyLogManager _journeyLogManager;
        private MapAnnotation _drawing;

        public MapTab()
        {
            Name = "MapTab";
            VehicleManager = new VehicleManager(Path.Combine(SystemSettings.Current.UserDataDirectory, "Vehicles" + VehicleManager.VehicleFileExtension));
            var flightLogPresenter = new FlightLogPresenter();

            Map = new Map { Dock = DockStyle.Fill, Name = "_map" };
            Map.MapMouseDownEvent += Map_MapMouseDown;
            Map.MapMouseMoveEvent += Map_MapMouseMove;
            Map.MapMouseUpEvent += Map_MapMouseUp;
            Map.MousePositionChanged += Map_MousePositionChanged;

            ObstructionAlertLabel = new Label
            {
                Dock = DockStyle.Top,
                Height = 24,
                Visible = false,
                BackColor = Color.Red,
                ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font(Font, FontStyle.Bold)
            };

            _routeProfilePanel = new Panel { Dock = DockStyle.Bottom, Height = 120, Visible = false, BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            _routeProfilePanel.Paint += RouteProfilePanel_Paint;

            _mousePositionLabel = new ToolStripStatusLabel();
            _dataBar = new StatusStrip { Dock = DockStyle.Bottom, SizingGrip = false, Visible = ApplicationSettings.Current.MapDataBar == OnOff.On && ApplicationSettings.Current.TouchMode == OnOff.On };
            _dataBar.Items.Add(_mousePositionLabel);

            _mapNavbar = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, Visible = ApplicationSettings.Current.TouchMode == OnOff.On };
            _mapNavbar.Items.Add("+", null, (s, e) => Map.ZoomIn(true));
            _mapNavbar.Items.Add("-", null, (s, e) => Map.ZoomOut(true));
            _mapNavbar.Items.Add("GPS", null, (s, e) => Map.MapEngine.CentreOnCurrentLocation());

            RegisterMapExtensions();
            AircraftDynamicLayerPainter = new AircraftDynamicLayerPainter(Map.MapEngine.CurrentLocationManager, VehicleManager);
            Map.MapEngine.AddDynamicLayerPainter(AircraftDynamicLayerPainter);

            // The sidebar waits for the engine's set-up (the points of interest for its search),
            // so it is built before the engine is set up.
            SideBar = new SideBar3(this, flightLogPresenter, VehicleManager) { Dock = DockStyle.Right, Width = 300 };
            Map.MapEngine.Setup(VehicleManager.ActiveVehicle);

            Controls.Add(Map);
            Controls.Add(ObstructionAlertLabel);
            Controls.Add(_mapNavbar);
            Controls.Add(_routeProfilePanel);
            Controls.Add(_dataBar);
            Controls.Add(new Splitter { Dock = DockStyle.Right });
            Controls.Add(SideBar);

            MenuItems = new MapTabMenuItems(this, RouteManager.Instance, flightLogPresenter);
            RouteManager.Instance.RouteModified += (s, e) => _routeProfilePanel.Invalidate();
        }

        public Map Map { get; private set; }

        protected override MenuAction[] ToolStripActions
        {
            get { return new[] { MenuItems.ChangeMapSeries }; }
        }

        public SideBar3 SideBar { get; private set; }

        public MapTabMenuItems MenuItems { get; private set; }

        public VehicleManager VehicleManager { get; private set; }

        public AircraftDynamicLayerPainter AircraftDynamicLayerPainter { get; private set; }

        /// <summary>
        /// The mission (journey) log kept along the positions of this map.
        /// </summary>
        public JourneyLogManager JourneyLogManager
        {
            get { return _journeyLogManager ?? (_journeyLogManager = new JourneyLogManager(Map.MapEngine.CurrentLocationManager)); }
        }

        /// <summary>
        /// Shown over the map while an obstruction warning is active.
        /// </summary>
        public Label ObstructionAlertLabel { get; private set; }

        /// <summary>
        /// The position moves by itself along the current heading, for demonstrations.
        /// </summary>
        public bool DemoModeEnabled
        {
            get { return Map.MapEngine.CurrentLocationManager.EnableDemoMode; }
            set { Map.MapEngine.CurrentLocationManager.EnableDemoMode = value; }
        }

        /// <summary>
        /// Mouse drags on the map draw annotations (shared with the group) rather than pan.
        /// </summary>
        public bool EnableMapAnnotationDrawing { get; set; }

        /// <summary>
        /// The map's layers beyond charts and aeronautical data, drawn in this order. A peer
        /// connection the server refuses closes the program, as the peer tracking layer asks.
        /// </summary>
        private void RegisterMapExtensions()
        {
            var engine = Map.MapEngine;
            engine.AddMapExtension(new PointOfInterestMapExtension());
            engine.AddMapExtension(new MapAnnotationsMapExtension());
            engine.AddMapExtension(new WeatherMapExtension());
            engine.AddMapExtension(new RainRadarMapExtension());
            engine.AddMapExtension(new RangePlanningMapExtension());
            engine.AddMapExtension(new ObstructionsMapExtension());
            engine.AddMapExtension(new TorvavanMapExtension());
            engine.AddMapExtension(new BreadcrumbsMapExtension());
            engine.AddMapExtension(new PeerTrackerMapExtension { OnConnectionShutdown = () => UIContext.Actx.GetService<IMainThreadDispatcher>().ExecuteOnMainThread(Application.Exit) });
            engine.AddMapExtension(new NotificationsMapExtension());
        }

        /// <summary>
        /// Draws the map's layers again after the route, points of interest or settings changed.
        /// </summary>
        public void ReloadMap()
        {
            Map.MapEngine.RedrawVectorImage();
            Map.MapEngine.RefreshDynamicLayer();
            _routeProfilePanel.Invalidate();
        }

        public void UpdateDynamicLayers()
        {
            Map.MapEngine.RefreshDynamicLayer();
            _routeProfilePanel.Invalidate();
        }

        public void ToggleSideBar()
        {
            SideBar.Visible = !SideBar.Visible;
            SideBar.ParentBecameVisible(SideBar.Visible);
        }

        public void ShowRouteProfilePanel(bool visible)
        {
            _routeProfilePanel.Visible = visible;
        }

        public void ShowHideDatabar(bool visible)
        {
            _dataBar.Visible = visible;
            ApplicationSettings.Current.MapDataBar = visible ? OnOff.On : OnOff.Off;
            ApplicationSettings.Current.Save();
        }

        public void ShowHideMapNavbar(bool visible)
        {
            _mapNavbar.Visible = visible;
        }

        /// <summary>
        /// Keeps the map centred on a moving point of interest; null stops following.
        /// </summary>
        public void FollowPoi(PointOfInterest3 poi)
        {
            if (_followedPoi != null)
            {
                _followedPoi.OnLocationChanged = null;
            }

            _followedPoi = poi;
            if (poi != null)
            {
                poi.OnLocationChanged = () => BeginInvoke((MethodInvoker)(() => Map.PanTo(poi.Location)));
                Map.PanTo(poi.Location);
            }
        }

        /// <summary>
        /// Overlays an approach chart on the map, zoomed to it.
        /// </summary>
        public void ShowApproachPlate(ApproachPlateInfoToFile plate)
        {
            Map.MapEngine.ActiveApproachPlate = plate;
            Map.MapEngine.RefreshTileLayer();
            Map.Invalidate();
        }

        /// <summary>
        /// Asks the directions service for a road route between two places ("lat,lon") and
        /// appends its points to the active route (the first is left out when the route already
        /// ends there). The callbacks run on the UI thread.
        /// </summary>
        public void MakeRoadRoute(string startLocation, string endLocation, Action succeeded, Action failed, bool appendToActiveRoute)
        {
            Task.Run(async () => await GoogleApiAccess.GetDirections(startLocation, endLocation)).ContinueWith(task =>
            {
                BeginInvoke((MethodInvoker)delegate
                {
                    IList<Location> points = task.Status == TaskStatus.RanToCompletion ? task.Result : null;
                    if (points == null || points.Count == 0)
                    {
                        failed?.Invoke();
                        return;
                    }

                    var route = RouteManager.Instance.ActiveRoute;
                    if (!appendToActiveRoute)
                    {
                        route.Clear();
                    }
                    foreach (var point in route.Count > 0 ? points.Skip(1) : points)
                    {
                        route.Add(Waypoint.FromLocation(point));
                    }
                    succeeded?.Invoke();
                });
            });
        }

        /// <summary>
        /// Prints what the map shows, fitted to the page, under the given document name.
        /// </summary>
        public void PrintView(string documentName)
        {
            using (var bitmap = new Bitmap(Math.Max(1, Map.Width), Math.Max(1, Map.Height)))
            using (var document = new PrintDocument { DocumentName = documentName })
            using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    Map.MapEngine.Paint(graphics);
                }

                document.PrintPage += (s, e) =>
                {
                    float scale = Math.Min(e.MarginBounds.Width / (float)bitmap.Width, e.MarginBounds.Height / (float)bitmap.Height);
                    e.Graphics.DrawImage(bitmap, e.MarginBounds.Left, e.MarginBounds.Top, bitmap.Width * scale, bitmap.Height * scale);
                };

                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    document.Print();
                }
            }
        }

        /// <summary>
        /// In annotation drawing a left drag draws a red line, shared with the group when the
        /// button is let go; otherwise the map pans.
        /// </summary>
        private bool Map_MapMouseDown(MouseEventArgs e)
        {
            _mouseDownPoint = e.Location;
            if (EnableMapAnnotationDrawing && e.Button == MouseButtons.Left)
            {
                _drawing = new MapAnnotation(DateTime.UtcNow.Ticks, MapAnnotationBrush.Standard, Map.MapEngine.Scale, 255, 0, 0, 255);
                _drawing.AddPoint(Map.LocationAt(e.Location));
                return true;
            }
            return false;
        }

        private bool Map_MapMouseMove(MouseEventArgs e)
        {
            if (_drawing == null)
            {
                return false;
            }

            _drawing.AddPoint(Map.LocationAt(e.Location));
            return true;
        }

        /// <summary>
        /// A click (no drag) on an airfield opens its window; a right click opens the map's menu.
        /// The map's own handling goes on either way.
        /// </summary>
        private bool Map_MapMouseUp(MouseEventArgs e)
        {
            if (_drawing != null)
            {
                _drawing.AddPoint(Map.LocationAt(e.Location));
                if (_drawing.Points.Count > 1)
                {
                    Map.MapEngine.GetMapExtension<MapAnnotationsMapExtension>().AddAnnotation(_drawing);
                }
                _drawing = null;
                return true;
            }

            if (Math.Abs(e.X - _mouseDownPoint.X) > 2 || Math.Abs(e.Y - _mouseDownPoint.Y) > 2)
            {
                return false;
            }

            if (e.Button == MouseButtons.Left)
            {
                var airfield = AirfieldAt(e.Location);
                if (airfield != null)
                {
                    new AirfieldInfoWindow(airfield, this).Show(FindForm());
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                ShowMapMenu(e.Location);
            }
            return false;
        }

        /// <summary>
        /// The airfield of the airfield service nearest the point on the map, within a few pixels,
        /// if any.
        /// </summary>
        private Airfield AirfieldAt(Point point)
        {
            Location location = Map.LocationAt(point);
            Location corner = Map.LocationAt(new Point(point.X + ClickTolerancePixels, point.Y + ClickTolerancePixels));
            double latitude = Math.Abs(corner.Latitude - location.Latitude), longitude = Math.Abs(corner.Longitude - location.Longitude);
            var region = new Garvelin.Components.Common.Region(location.Longitude - longitude, location.Latitude + latitude, location.Longitude + longitude, location.Latitude - latitude);

            var nearest = AirfieldService.Instance.GetAirfieldsInRegion(region)
                .OrderBy(a => CalculationService.DistanceBetween(location, a.CenterLocation).Metres)
                .FirstOrDefault();
            return nearest != null ? nearest.ToAirfield() : null;
        }

        private void ShowMapMenu(Point point)
        {
            Location location = Map.LocationAt(point);
            var menu = new ContextMenuStrip();
            VectorManager.Instance.PopulateContextMenu(new DesktopMenuContext(menu.Items, location));
            if (menu.Items.Count > 0)
            {
                menu.Items.Add(new ToolStripSeparator());
            }
            menu.Items.Add(VocabularyService.Instance.GetText("MapScreen.SetLocation"), null, (s, e) =>
            {
                Map.MapEngine.CurrentLocationManager.SetManualLocation(location);
                SettingsManager.HasDefaultLocation = true;
                Map.MapEngine.RefreshDynamicLayer();
            });
            menu.Closed += (s, e) => BeginInvoke((MethodInvoker)menu.Dispose);
            menu.Show(Map, point);
        }

        private void Map_MousePositionChanged(object sender, EventArgs e)
        {
            if (_dataBar.Visible && Map.MouseLocation != null)
            {
                _mousePositionLabel.Text = Map.MouseLocation.ToDecimalLatitudeLongitudeString();
            }
        }

        /// <summary>
        /// The active route's vertical profile: each waypoint's altitude along the distance flown,
        /// up to the profile height of the settings.
        /// </summary>
        private void RouteProfilePanel_Paint(object sender, PaintEventArgs e)
        {
            var route = RouteManager.Instance.ActiveRoute;
            if (route == null || route.Count < 2)
            {
                return;
            }

            var distances = new List<double> { 0 };
            for (int i = 1; i < route.Count; i++)
            {
                distances.Add(distances[i - 1] + CalculationService.DistanceBetween(route[i - 1].Location, route[i].Location).GetValue(DistanceUnit.Metres));
            }

            double top = Math.Max(1, DesktopSettings.Current.RouteProfileHeight.GetValue(DistanceUnit.Metres));
            double total = Math.Max(1, distances[distances.Count - 1]);
            var area = Rectangle.Inflate(_routeProfilePanel.ClientRectangle, -8, -8);
            var points = new PointF[route.Count];
            for (int i = 0; i < route.Count; i++)
            {
                double altitude = Math.Min(top, Math.Max(0, route[i].Location.AltitudeMetres));
                points[i] = new PointF(area.Left + (float)(distances[i] / total * area.Width), area.Bottom - (float)(altitude / top * area.Height));
            }

            e.Graphics.DrawLine(Pens.Gray, area.Left, area.Bottom, area.Right, area.Bottom);
            e.Graphics.DrawLines(Pens.Blue, points);
            for (int i = 0; i < route.Count; i++)
            {
                e.Graphics.FillEllipse(Brushes.Blue, points[i].X - 3, points[i].Y - 3, 6, 6);
                TextRenderer.DrawText(e.Graphics, route[i].Name, Font, new Point((int)points[i].X + 4, (int)points[i].Y - 16), Color.Black);
            }
        }
    }
}
