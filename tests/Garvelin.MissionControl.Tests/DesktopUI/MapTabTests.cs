using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.MissionControl.Tests.MapEngine;
using Garvelin.RoutePlan;
using Garvelin.Windows.UI.MapAnnotations;
using Garvelin.Windows.UI.PointsOfInterest;
using Garvelin.Windows.UI.RoutePlanner;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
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
        private readonly string _settings = SystemSettings.Current.SettingsDirectory;
        private readonly GarvelinMainForm _mainForm;
        private readonly MapTab _mapTab;

        public MapTabTests(DataStoreFixture stores)
        {
            ClientContext.Ensure();
            SystemSettings.Current.SettingsDirectory = Path.Combine(stores.Folder, "Settings");
            if (ChartManager.Instance.GetChart(MapEngineTests.Code) == null)
                MapEngineTests.InstallChart();

            _mainForm = new GarvelinMainForm();
            var tabs = new TabControl { Dock = DockStyle.Fill };
            _mainForm.Controls.Add(tabs);
            _mapTab = new MapTab();
            tabs.TabPages.Add(_mapTab);
            _mainForm.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            _mainForm.Dispose();
            SystemSettings.Current.SettingsDirectory = _settings;
        }

        [Fact]
        public void MapTabShowsTheChartUnderItsLayersWithTheSidebarAndTheMapMenus()
        {
            var engine = _mapTab.Map.MapEngine;
            Assert.NotNull(engine.GetMapExtension<PointOfInterestMapExtension>());
            Assert.NotNull(engine.GetMapExtension<MapAnnotationsMapExtension>());
            Assert.True(_mapTab.SideBar.Visible);
            Assert.Contains(_mainForm.MenuItems.Route.MenuItem.DropDownItems.Cast<ToolStripItem>(), i => i.Tag == _mapTab.MenuItems.AddCoordinates);

            // the chart's four tiles meet at the centre: red above left, yellow below right
            engine.Scale = 0.75f / (1 << MapEngineTests.Zoom);
            engine.CentreOnLocation(MapEngineTests.Centre);
            var centre = Point.Round(engine.LatitudeLongitudeToScreen(MapEngineTests.Centre));
            using (var bitmap = new Bitmap(engine.ScreenSize.Width, engine.ScreenSize.Height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    engine.Paint(graphics);
                var redTile = bitmap.GetPixel(centre.X - 20, centre.Y - 20);
                var yellowTile = bitmap.GetPixel(centre.X + 20, centre.Y + 20);
                Assert.True(redTile.R > 240 && redTile.G < 16 && redTile.B < 16, redTile.ToString());
                Assert.True(yellowTile.R > 240 && yellowTile.G > 240 && yellowTile.B < 16, yellowTile.ToString());
            }
        }

        [Fact]
        public void MenuCommandsRunThroughTheirActions()
        {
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
                route.RemoveAt(route.Count - 1);
                RouteManager.Instance.SaveCurrentRoute();
            }
        }
    }
}
