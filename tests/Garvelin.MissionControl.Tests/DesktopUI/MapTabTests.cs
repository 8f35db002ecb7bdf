/*
 * Drives the main window's map tab against the temporary stores and the test chart. Each test gets
 * a freshly built and shown GarvelinMainForm and acts through its menus, sidebar panels and modal
 * dialogs, through mouse input raised on protected Control methods by reflection, and through
 * private tooltip members. Map output is checked by painting the engine into a bitmap and sampling
 * pixels. State shared with the rest of the DataStoreCollection (the active route, vehicles,
 * vector folder and runway reader) is changed inside try blocks and restored in finally. The
 * constructor and Dispose also point the settings folder into the fixture's folder and back.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.MissionControl.Tests.MapEngine;
using Garvelin.RoutePlan;
using Garvelin.Windows.UI.MapAnnotations;
using Garvelin.Windows.UI.PointsOfInterest;
using Garvelin.Windows.UI.RoutePlanner;
using Garvelin.Windows.UI.RangePlanning;
using Garvelin.Windows.UI.Sidebar;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.DataAccess.Airspace;
using PRITEDEX.Freedom.DataAccess.Runways;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.DesktopUI
{
    /// <summary>
    /// The map screen in the main window, over the small chart the map engine tests install.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class MapTabTests : IDisposable
    {
        /// <summary>
        /// Keeps the settings folder in force before the test, so Dispose can put it back.
        /// </summary>
        private readonly string _settings = SystemSettings.Current.SettingsDirectory;
        private readonly GarvelinMainForm _mainForm;
        private readonly MapTab _mapTab;

        public MapTabTests(DataStoreFixture stores)
        {
            ClientContext.Ensure();
            SystemSettings.Current.SettingsDirectory = Path.Combine(stores.Folder, "Settings");
            // The chart is installed only when the chart manager does not already have it, so a
            // chart installed earlier is reused.
            if (ChartManager.Instance.GetChart(MapEngineTests.Code) == null)
                MapEngineTests.InstallChart();

            _mainForm = new GarvelinMainForm();
            _mapTab = _mainForm.MapTab;
            _mainForm.Show();
            // Pumping pending messages once lets the shown form handle them before the tests read
            // sizes and visibility.
            Application.DoEvents();
        }

        public void Dispose()
        {
            ClientContext.DisposeMainForm(_mainForm);
            // The form is disposed before the settings folder changes back.
            SystemSettings.Current.SettingsDirectory = _settings;
        }

        [Fact]
        public void MapTabShowsTheChartUnderItsLayersWithTheSidebarAndTheMapMenus()
        {
            var engine = _mapTab.Map.MapEngine;
            Assert.NotNull(engine.GetMapExtension<PointOfInterestMapExtension>());
            Assert.NotNull(engine.GetMapExtension<MapAnnotationsMapExtension>());
            Assert.True(_mapTab.SideBar.Visible);
            // The Route menu of the main form holds an item tagged with the tab's Add coordinates
            // action, so the tab's menus are merged into the main menu.
            Assert.Contains(_mainForm.MenuItems.Route.MenuItem.DropDownItems.Cast<ToolStripItem>(), i => i.Tag == _mapTab.MenuItems.AddCoordinates);

            // the chart's four tiles meet at the centre: red above left, yellow below right
            engine.Scale = 0.75f / (1 << MapEngineTests.Zoom);
            engine.CentreOnLocation(MapEngineTests.Centre);
            // Rounding to whole pixels gives GetPixel a position to index.
            var centre = Point.Round(engine.LatitudeLongitudeToScreen(MapEngineTests.Centre));
            using (var bitmap = new Bitmap(engine.ScreenSize.Width, engine.ScreenSize.Height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    engine.Paint(graphics);
                // Pixels are sampled 20 pixels up-left and down-right of the centre, one inside
                // each tile.
                var redTile = bitmap.GetPixel(centre.X - 20, centre.Y - 20);
                var yellowTile = bitmap.GetPixel(centre.X + 20, centre.Y + 20);
                // The thresholds leave room for blended edges, and the colour is the failure
                // message.
                Assert.True(redTile.R > 240 && redTile.G < 16 && redTile.B < 16, redTile.ToString());
                Assert.True(yellowTile.R > 240 && yellowTile.G > 240 && yellowTile.B < 16, yellowTile.ToString());
            }
        }

        [Fact]
        public void MenuCommandsRunThroughTheirActions()
        {
            // Two clicks hide the sidebar and show it again, so the test ends as it began.
            _mapTab.MenuItems.ToggleSidebar.MenuItem.PerformClick();
            Assert.False(_mapTab.SideBar.Visible);
            _mapTab.MenuItems.ToggleSidebar.MenuItem.PerformClick();
            Assert.True(_mapTab.SideBar.Visible);

            // Add coordinates: the waypoint typed goes to the end of the active route
            var route = RouteManager.Instance.ActiveRoute;
            int count = route.Count;
            using (var dialogs = new ModalDialogs(form =>
            {
                if (!(form is WaypointEntryForm))
                    return false;
                ModalDialogs.Find<TextBox>(form, "_txtName").Text = "Markkleeberg";
                // "51 16.5 N" is degrees and decimal minutes: 51 + 16.5 / 60 = 51.275, the
                // latitude checked below. The longitude is typed as decimal degrees.
                ModalDialogs.Find<TextBox>(form, "_txtLatitude").Text = "51 16.5 N";
                ModalDialogs.Find<TextBox>(form, "_txtLongitude").Text = "12.37";
                ModalDialogs.Find<Button>(form, "_btnOK").PerformClick();
                return true;
            }))
            {
                _mapTab.MenuItems.AddCoordinates.MenuItem.PerformClick();
                Assert.True(dialogs.AllDone);
            }

            try
            {
                Assert.Equal(count + 1, route.Count);
                var added = route[route.Count - 1];
                Assert.Equal("Markkleeberg", added.Name);
                Assert.Equal(51.275, added.Location.Latitude, 6);
                Assert.Equal(12.37, added.Location.Longitude, 6);
            }
            finally
            {
                // Removing the added waypoint and saving leaves the stored route as it was before
                // the test.
                route.RemoveAt(route.Count - 1);
                RouteManager.Instance.SaveCurrentRoute();
            }
        }

        [Fact]
        public void TheMapSeriesSelectorIsOnTheMainToolbarWhileTheMapIsShown()
        {
            var selector = _mapTab.MenuItems.ChangeMapSeries.ToolbarItem;
            // The selector is hosted on the main form's toolbar, not on a strip inside the tab.
            Assert.Same(ModalDialogs.Find<ToolStrip>(_mainForm, "_toolStrip"), selector.Owner);
            Assert.True(selector.Visible);

            // and leaves it with the map
            ModalDialogs.Find<GarvelinTabControl>(_mainForm, "_tabControl").SelectedIndex = 2;
            // The hosted control's own Visible is checked after the tab changes.
            Assert.False(((ToolStripControlHost)selector).Control.Visible);
        }

        [Fact]
        public void ClickOnAnAirfieldOpensItsWindowWithItsRunways()
        {
            // Perth, an airfield of the stores, is found through the airfield service whether or not
            // its layer is drawn (asked once here, so that the service has opened the stores' file);
            // its one runway goes in a vector folder of its own
            var perth = new Location(56.439, -3.372, 0);
            Assert.NotNull(AirfieldService.Instance.GetClosestAirfield(perth));
            // Deleting first means the insert below cannot clash with a row for the same airfield
            // left in the store by an earlier run.
            DataStoreFixture.Execute(DataType.Airspace_Data, "DELETE FROM RUNWAY WHERE RWY_ARF_ID = 21");
            // The runway sits at Perth's coordinates, bound as @p0 and @p1, and its ends 08 and 26
            // are what the window shows as "08/26".
            DataStoreFixture.Execute(DataType.Airspace_Data, "INSERT INTO RUNWAY VALUES ('R21', 21, 30, 1200, '1200x30', 'Asphalt', 80, '08', '26', @p0, @p1)", perth.Latitude, perth.Longitude);
            var vector = SystemSettings.Current.VectorDataDirectory;
            var runways = RunwayReader.Default;
            // The current folder and reader are kept so the finally block can restore both;
            // CreateDirectory also accepts an existing folder.
            SystemSettings.Current.VectorDataDirectory = Directory.CreateDirectory(Path.Combine(vector, "MapTab")).FullName;
            try
            {
                // The import writes into the folder just set, which the new reader below then
                // reads.
                new RunwayImporter(SystemSettings.Current.VectorDataDirectory).Import();
                // the window reads the runways of the shared reader, which may have opened another folder's file
                RunwayReader.Default = new RunwayReader(false);

                var engine = _mapTab.Map.MapEngine;
                engine.Scale = 1f / (1 << 11);
                engine.CentreOnLocation(perth);
                var at = Point.Round(engine.LatitudeLongitudeToScreen(perth));
                // The click lands 3 pixels right of and below Perth's point. Press and release are
                // raised on the map's protected handlers, and DoEvents lets the window it opens
                // appear.
                var click = new MouseEventArgs(MouseButtons.Left, 1, at.X + 3, at.Y + 3, 0);
                Raise(_mapTab.Map, "OnMouseDown", click);
                Raise(_mapTab.Map, "OnMouseUp", click);
                Application.DoEvents();

                // Single fails if no airfield window opened, or if more than one did.
                var window = Application.OpenForms.OfType<AirfieldInfoWindow>().Single();
                try
                {
                    Assert.Contains("08/26", window.Runways);
                }
                finally
                {
                    // Closing in a finally block keeps a failed assertion from leaving the window
                    // open.
                    window.Close();
                }
            }
            finally
            {
                SystemSettings.Current.VectorDataDirectory = vector;
                RunwayReader.Default = runways;
            }
        }

        [Fact]
        public void RadiusOfActionFollowsTheActiveVehicle()
        {
            var vehicles = _mapTab.VehicleManager;
            var active = vehicles.ActiveVehicle;
            var other = active.Copy();
            // A new Id makes the copy a separate vehicle from the active one.
            other.Id = Guid.NewGuid();
            other.CruiseSpeed = new Speed(60, SpeedUnit.Knots);
            vehicles.AddVehicle(other);
            var panel = ModalDialogs.AllControls(_mapTab.SideBar).OfType<RadiusOfActionSidebarPanel>().Single();
            var boxes = panel.Controls.OfType<NumericUpDown>().ToArray();
            // 100 NM of range and 30 minutes of hover. At 60 kt the hover takes 30 NM, leaving 70,
            // half of it outbound: 35.0 NM.
            boxes[0].Value = 100;
            boxes[1].Value = 30;
            try
            {
                vehicles.ActiveVehicle = other;

                // 30 minutes' hover at 60 kt leaves 70 of the 100 NM, half of it out
                Assert.Contains(panel.Controls.OfType<Label>(), l => l.Text == string.Format("Radius of action: {0:0.0} NM", 35f));
            }
            finally
            {
                // The original is made active again before the copy is deleted, so the deleted
                // vehicle is never the active one.
                vehicles.ActiveVehicle = active;
                vehicles.DeleteVehicle(other);
            }
        }

        [Fact]
        public void TheStoredCurrentFuelStaysThatOfTheActiveVehicleWhenAnotherIsCopied()
        {
            var vehicles = _mapTab.VehicleManager;
            var active = vehicles.ActiveVehicle;
            var other = active.Copy();
            other.Id = Guid.NewGuid();
            other.CurrentFuel = Volume.FromLitres(40);
            vehicles.AddVehicle(other);
            try
            {
                vehicles.ActiveVehicle = other;
                // Making the copy active changes the stored current fuel to its 40 litres.
                Assert.Equal(40f, SettingsManager.CurrentFuelInLitre, 1);

                // Copying the earlier vehicle onto a detached copy of the active one must leave
                // the stored fuel at 40 litres.
                active.CopyTo(other.Copy());
                Assert.Equal(40f, SettingsManager.CurrentFuelInLitre, 1);
            }
            finally
            {
                vehicles.ActiveVehicle = active;
                vehicles.DeleteVehicle(other);
            }
        }

        [Fact]
        public void RangeRingsAppearAroundTheBaseAsSoonAsTheRangeIsSet()
        {
            // over the Irish Sea, away from the chart
            var place = new Location(53.5, -5.0, 0);
            var engine = _mapTab.Map.MapEngine;
            engine.Scale = 0.75f / (1 << 10);
            engine.CentreOnLocation(place);
            // That first bitmap is dropped at once; only the paint after the range is set is
            // inspected.
            Paint(engine).Dispose();
            engine.GetMapExtension<RangePlanningMapExtension>().SetBaseLocation(new PointInformationItem(PointInformationItemType.PointOfInterest, null, "Base", place, Distance.Zero));

            var panel = ModalDialogs.AllControls(_mapTab.SideBar).OfType<RadiusOfActionSidebarPanel>().Single();
            // The first box is the range: 10 NM, matching the ring point computed below.
            panel.Controls.OfType<NumericUpDown>().First().Value = 10;

            // The sampled point lies 10 NM due east of the base (bearing 90), on the ring.
            var ring = Point.Round(engine.LatitudeLongitudeToScreen(CalculationService.PointAtBearingFrom(place, new Bearing(90), new Distance(10, DistanceUnit.NauticalMiles))));
            using (var bitmap = Paint(engine))
            {
                var colour = bitmap.GetPixel(ring.X, ring.Y);
                // A strong blue with little red counts as the ring's colour.
                Assert.True(colour.B > 180 && colour.R < 100, $"range ring: {colour}");
            }
        }

        [Fact]
        public void TheMapTooltipsAreDueWhenTheMouseRestsAfterADiagonalMove()
        {
            var map = _mapTab.Map;
            Raise(map, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 100, 100, 0));
            // Moving from (100, 100) to (110, 110) changes both axes at once, which is the
            // diagonal move.
            Raise(map, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 110, 110, 0));

            // the timer that shows the tooltips once the mouse has rested half a second runs
            var timer = (Timer)typeof(MapToolTipManager).GetField("_mouseMoveTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(map.ToolTipManager);
            // The timer is a private field, so it is read by reflection.
            Assert.True(timer.Enabled);
        }

        [Fact]
        public void TheMapTooltipsDisposeTheItemsOfTheirLastShowingWhenTheyAreClearedForTheNext()
        {
            var manager = _mapTab.Map.ToolTipManager;
            var layout = (FlowLayoutPanel)typeof(MapToolTipManager).GetField("_toolTipLayout", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
            // LayoutAdd is generic, so MakeGenericMethod closes it over AirspaceDefinition before
            // it is invoked with two strings and a null.
            typeof(MapToolTipManager).GetMethod("LayoutAdd", BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(typeof(AirspaceDefinition))
                .Invoke(manager, new object[] { "(D) LEIPZIG CTR", "Control zone", null });
            // A reference to the added item is kept, so its disposal can be checked after the
            // layout is emptied.
            var item = layout.Controls[0];

            typeof(MapToolTipManager).GetMethod("LayoutClear", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, null);

            Assert.Empty(layout.Controls);
            // Clearing must dispose the item as well as remove it from the layout.
            Assert.True(item.IsDisposed);
        }

        [Fact]
        public void AWaypointInsertedFromTheRoutePanelAfterItsRouteWasClearedIsTheRoutesOnlyWaypoint()
        {
            var route = RouteManager.Instance.ActiveRoute;
            // ToList copies the waypoints so the finally block can restore them after Clear.
            var kept = route.ToList();
            route.Clear();
            for (int i = 0; i < 3; i++)
                route.Add(new Waypoint(51.5, -1.5 + i * 0.1, Distance.Zero));
            RouteManager.Instance.SaveCurrentRoute();
            try
            {
                // the mouse passes over the third waypoint, then Clear route and Insert waypoint
                var panel = ModalDialogs.AllControls(_mapTab.SideBar).OfType<RouteSidebarPanel>().Single();
                var grid = ModalDialogs.Find<DataGridView>(panel, "_dgvRouteWaypoints");
                // OnCellMouseEnter is protected, so it is invoked by reflection on row 2, the
                // third waypoint.
                typeof(DataGridView).GetMethod("OnCellMouseEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, 2) });
                var menu = grid.ContextMenuStrip.Items.Cast<ToolStripItem>();
                menu.Single(i => i.Name == "_mnuClearRoute").PerformClick();
                using (var dialogs = new ModalDialogs(form =>
                {
                    if (!(form is WaypointSearchForm))
                        return false;
                    // Instead of running a search, one result at 51.2, -1.2 is put into the list
                    // directly, then selected and confirmed.
                    ModalDialogs.AllControls(form).OfType<WaypointSearch>().Single().Results(new WaypointCollection { new Waypoint(51.2, -1.2, Distance.Zero) });
                    ModalDialogs.Find<DataGridView>(form, "_dgvResults").Rows[0].Selected = true;
                    ModalDialogs.Find<Button>(form, "_btnConfirm").PerformClick();
                    return true;
                }))
                {
                    menu.Single(i => i.Name == "_mnuInsertWaypoint").PerformClick();
                    Assert.True(dialogs.AllDone);
                }

                // Single fails if any other waypoint remains, so this shows that Clear route
                // emptied the route before the insert.
                Assert.Equal(51.2, route.Single().Location.Latitude, 6);
            }
            finally
            {
                route.Clear();
                kept.ForEach(route.Add);
                // Restoring and saving the kept waypoints leaves the stored route as it was.
                RouteManager.Instance.SaveCurrentRoute();
            }
        }

        /// <summary>
        /// The caller owns the returned bitmap and must dispose it.
        /// </summary>
        private static Bitmap Paint(Garvelin.Desktop.MapEngine.NewEngine.MapEngine engine)
        {
            var bitmap = new Bitmap(engine.ScreenSize.Width, engine.ScreenSize.Height);
            using (var graphics = Graphics.FromImage(bitmap))
                engine.Paint(graphics);
            return bitmap;
        }

        private static void Raise(Control control, string method, MouseEventArgs e)
        {
            // Control's protected mouse handlers are found by name and invoked with reflection.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }
    }
}
