/*
 * Builds small chart series on disk in the data store fixture's charts folder, rebuilds the
 * ChartManager singleton from them, and checks the catalogue, its per-zoom bounds and its
 * coordinate conversions. It also drives ChartInstallerForm to import a chart folder and to stop
 * copying once cancelled. Several static objects are shared across tests: SystemSettings.Current,
 * MapSeriesReader's directory list and ChartManager.Instance. For that reason the class runs in
 * the data store collection, redirects the settings folder for its lifetime, and deletes or
 * rebuilds what it changes in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.MissionControl.Tests.DesktopUI;
using Garvelin.Windows.UI;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.Security.ArchiveReader;
using PRITEDEX.Freedom.DataAccess.Charts;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.Charts
{
    /// <summary>
    /// The installed-chart catalogue, built from one small chart in the charts folder of the
    /// data store fixture.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class ChartCatalogueTests : IDisposable
    {
        /// <summary>
        /// The series name is used for the folder, the archive file and the Info.xml code. With the
        /// edition suffix removed it gives the family TST-South and edition 1, which the first test
        /// asserts.
        /// </summary>
        private const string Code = "TST-South-Ed1";
        /// <summary>
        /// Read at construction, before the constructor changes it, so that Dispose can put it
        /// back.
        /// </summary>
        private readonly string _settings = SystemSettings.Current.SettingsDirectory;

        public ChartCatalogueTests(DataStoreFixture stores)
        {
            // the catalogue saves its display order beside the settings
            SystemSettings.Current.SettingsDirectory = Path.Combine(stores.Folder, "Settings");
        }

        /// <summary>
        /// Restores the settings folder, so tests outside this class save beside the usual settings
        /// again.
        /// </summary>
        public void Dispose()
        {
            SystemSettings.Current.SettingsDirectory = _settings;
        }

        [Fact]
        public void CatalogueHoldsAnInstalledChartPerZoomLeavesOutOneWithAnUnreadableInfoAndConvertsPixelsToPlacesAndBack()
        {
            var charts = SystemSettings.Current.ChartsDirectory;
            // The charts folder is added only when it is not already listed, since each test in
            // the class runs this same setup.
            if (!MapSeriesReader.ChartDirectories.Contains(charts))
                MapSeriesReader.AddChartDirectory(charts);
            var root = Directory.CreateDirectory(Path.Combine(charts, Code)).FullName;
            File.WriteAllText(Path.Combine(root, "Info.xml"),
                "<MapInfo><TopLatitude>52</TopLatitude><BottomLatitude>51</BottomLatitude><LeftLongitude>-2</LeftLongitude><RightLongitude>0</RightLongitude>" +
                "<Projection><Code>SMC</Code><ProjectionType>SMC</ProjectionType></Projection><Code>" + Code + "</Code><StartupZoom>8</StartupZoom>" +
                "<Groups /><ChartProvider>Osm</ChartProvider></MapInfo>");
            // four tiles at zoom 8 around Oxford
            var keys = new ChartArchiveKeyProvider();
            // The arguments read as zoom, first column, first row, last column, last row: columns
            // 126 to 127 and rows 84 to 85 at zoom 8.
            keys.SetupZoomExtents(new List<ZoomExtent> { new ZoomExtent(8, 126, 84, 127, 85) });
            // The archive gets one entry for every key the provider generates from those extents,
            // each holding the same three bytes.
            using (var archive = SecuredArchiveFactory.CreateKeyedArchive(Path.Combine(root, Code + ".abxa"), keys))
                for (int i = 0; i < keys.KeyCount; i++)
                    archive.AddBytes(keys.GetKeyForIndex(i), new byte[] { 1, 2, 3 });

            // a series whose Info.xml is not XML is logged and left out
            var broken = Directory.CreateDirectory(Path.Combine(charts, "TST-Broken-Ed1")).FullName;
            File.WriteAllText(Path.Combine(broken, "Info.xml"), "not xml");
            File.WriteAllBytes(Path.Combine(broken, "TST-Broken-Ed1.abxa"), new byte[] { 1, 2, 3 });
            // The broken series is deleted in finally, so it is gone even when Rebuild throws and
            // later rebuilds do not see it.
            try
            {
                ChartManager.Rebuild(false);
            }
            finally
            {
                Directory.Delete(broken, true);
            }
            var manager = ChartManager.Instance;

            // The chart is looked up by its code in lower case.
            var chart = manager.GetChart(Code.ToLower());
            Assert.Equal("TST-South", chart.Family);
            Assert.Contains(chart, manager.GetZoomLevelCharts(8).Charts);
            Assert.Empty(manager.GetZoomLevelCharts(9).Charts);
            // The installed-chart list groups the series under its family name, with the edition
            // numbers found, here just 1.
            Assert.Equal(new[] { 1 }, new InstalledChartManager().ChartNamesAndEditions["TST-South"]);
            // the world frame: 2^20 tiles of 256 pixels a side at the most zoomed-in level
            Assert.Equal(new Size(1 << 28, 1 << 28), manager.WorldPixelSize);

            // Latitude and longitude go to world pixels and back, and must agree to four decimal
            // places.
            var pixel = manager.LatitudeLongitudeToPixelF(51.5, -1.25);
            var place = manager.PixelToLatitudeLongitude(pixel);
            Assert.Equal(51.5, place.Latitude, 0.0001);
            Assert.Equal(-1.25, place.Longitude, 0.0001);

            // a canvas showing the world from 128 by 64 pixels up and left of the point, at scale 2
            var convertor = new AreaCoordinateConvertor(manager, new RectangleF(pixel.X - 128, pixel.Y - 64, 200, 100), 2, 0, new SizeF(400, 200));
            // The point lies 128 by 64 pixels inside the shown area, and at scale 2 that lands at
            // canvas (256, 128). A 16-pixel tolerance is allowed on each axis.
            var canvas = convertor.ToCanvasCoordinate(51.5, -1.25);
            Assert.Equal(256f, canvas.X, 16f);
            Assert.Equal(128f, canvas.Y, 16f);
            // Converting the canvas point back must give the original place, to four decimal
            // places.
            place = convertor.ToLocation(canvas);
            Assert.Equal(51.5, place.Latitude, 0.0001);
            Assert.Equal(-1.25, place.Longitude, 0.0001);
        }

        /// <summary>
        /// The zoom 9 extent traces as follows. Zoom 8 columns 126 to 127 are zoom 9 columns 252 to
        /// 255, and rows 84 to 85 become 168 to 171. Adding one zoom 8 tile (two zoom 9 tiles) on
        /// each side gives columns 250 to 257 and rows 166 to 173.
        /// </summary>
        [Fact]
        public void EachZoomLevelKeepsTheProjectedCornersOfItsOwnTilesWhenChartsSpanSeveralLevels()
        {
            var charts = SystemSettings.Current.ChartsDirectory;
            if (!MapSeriesReader.ChartDirectories.Contains(charts))
                MapSeriesReader.AddChartDirectory(charts);
            var root = Directory.CreateDirectory(Path.Combine(charts, "TST-Levels-Ed1")).FullName;
            try
            {
                File.WriteAllText(Path.Combine(root, "Info.xml"),
                    "<MapInfo><TopLatitude>53</TopLatitude><BottomLatitude>50</BottomLatitude><LeftLongitude>-4</LeftLongitude><RightLongitude>2</RightLongitude>" +
                    "<Projection><Code>SMC</Code><ProjectionType>SMC</ProjectionType></Projection><Code>TST-Levels-Ed1</Code><StartupZoom>8</StartupZoom>" +
                    "<Groups /><ChartProvider>Osm</ChartProvider></MapInfo>");
                // four tiles at zoom 8 around Oxford, and at zoom 9 the same place with a zoom-8 tile more on each side
                var keys = new ChartArchiveKeyProvider();
                keys.SetupZoomExtents(new List<ZoomExtent> { new ZoomExtent(8, 126, 84, 127, 85), new ZoomExtent(9, 250, 166, 257, 173) });
                using (var archive = SecuredArchiveFactory.CreateKeyedArchive(Path.Combine(root, "TST-Levels-Ed1.abxa"), keys))
                    for (int i = 0; i < keys.KeyCount; i++)
                        archive.AddBytes(keys.GetKeyForIndex(i), new byte[] { 1, 2, 3 });

                ChartManager.Rebuild(false);

                foreach (var zoom in new[] { 8, 9 })
                {
                    var level = ChartManager.Instance.GetZoomLevelCharts(zoom);
                    var topLeft = SphericalMercator.GetProjectedCoordinate(new OsmIndex(zoom, level.Bounds.FirstX, level.Bounds.FirstY));
                    // The bottom-right corner is the tile index one past the level's last tile,
                    // FirstX plus Width and FirstY plus Height, so it marks the far edge of the
                    // covered area.
                    var bottomRight = SphericalMercator.GetProjectedCoordinate(new OsmIndex(zoom, level.Bounds.FirstX + level.Bounds.Width, level.Bounds.FirstY + level.Bounds.Height));
                    Assert.Equal(topLeft.X, level.ProjectedTopLeft.X, 3);
                    Assert.Equal(topLeft.Y, level.ProjectedTopLeft.Y, 3);
                    Assert.Equal(bottomRight.X, level.ProjectedBottomRight.X, 3);
                    Assert.Equal(bottomRight.Y, level.ProjectedBottomRight.Y, 3);
                }
            }
            finally
            {
                // The series is deleted and the catalogue rebuilt, so the tests that follow see
                // the catalogue without TST-Levels.
                Directory.Delete(root, true);
                ChartManager.Rebuild(false);
            }
        }

        /// <summary>The folder browser's OK, on the folder it was opened on.</summary>
        private static bool PressOk(Form dialog)
        {
            // Returns false for the installer form itself and for any form without an accept
            // button, so only a dialog such as the folder browser gets its OK pressed.
            if (dialog is ChartInstallerForm || !(dialog.AcceptButton is IButtonControl ok))
                return false;
            ok.PerformClick();
            return true;
        }

        [Fact]
        public void ImportChartsCopiesEachChartFolderOfTheChosenFolderIntoTheChartsFolder()
        {
            // A fresh temporary folder under a GUID name, with a Charts subfolder that holds one
            // series folder.
            var chosen = Path.Combine(Path.GetTempPath(), "i28-import-" + Guid.NewGuid().ToString("N"));
            var source = Directory.CreateDirectory(Path.Combine(chosen, "Charts", "TST-Import-Ed1")).FullName;
            File.WriteAllBytes(Path.Combine(source, "TST-Import-Ed1.abxa"), new byte[] { 1, 2, 3 });
            var installed = Path.Combine(SystemSettings.Current.ChartsDirectory, "TST-Import-Ed1");
            try
            {
                using (var form = new ChartInstallerForm())
                using (var dialogs = new ModalDialogs(f => PressOk(f)))
                {
                    form.Show();
                    // The private folder browser is set to the chosen folder through reflection,
                    // so that pressing OK in it selects that folder.
                    var browser = (FolderBrowserDialog)typeof(ChartInstallerForm).GetField("folderBrowser", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                    browser.SelectedPath = chosen;
                    ModalDialogs.Find<Button>(form, "btnBrowse").PerformClick();
                    // AllDone confirms that the browse click's dialog was shown and answered
                    // before Import is pressed.
                    Assert.True(dialogs.AllDone);
                    ModalDialogs.Find<Button>(form, "btnImport").PerformClick();
                    var list = ModalDialogs.Find<ListView>(form, "listView1");
                    // The copy runs while the form's messages are pumped. This polls up to 200
                    // times, 50 ms apart, for about 10 seconds, and stops once a row exists whose
                    // status no longer starts with Copying.
                    for (int i = 0; i < 200 && (list.Items.Count == 0 || list.Items[0].SubItems[1].Text.StartsWith("Copying")); i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    // Single requires exactly one row, one for the single series folder.
                    Assert.Equal("Copied", list.Items.Cast<ListViewItem>().Single().SubItems[1].Text);
                }
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(installed, "TST-Import-Ed1.abxa")));
            }
            finally
            {
                Directory.Delete(chosen, true);
                // The installed copy is removed only if the import created it.
                if (Directory.Exists(installed))
                    Directory.Delete(installed, true);
            }
        }

        [Fact]
        public void ACancelledImportLeavesTheInstalledCopiesOfTheFilesItHasNotCopied()
        {
            var root = Path.Combine(Path.GetTempPath(), "i28-cancel-" + Guid.NewGuid().ToString("N"));
            var source = Directory.CreateDirectory(Path.Combine(root, "Charts", "TST-Cancel-Ed2")).FullName;
            var installed = Directory.CreateDirectory(Path.Combine(root, "Installed", "TST-Cancel-Ed2")).FullName;
            try
            {
                // the installed edition is older than the one offered, so each file would be copied
                foreach (var name in new[] { "TST-Cancel-Ed2.abxa", "Info.xml" })
                {
                    File.WriteAllBytes(Path.Combine(installed, name), new byte[] { 1, 2, 3 });
                    // The installed files are dated a day back and hold different bytes, so the
                    // only thing that keeps them from being replaced is the cancel flag.
                    File.SetLastWriteTime(Path.Combine(installed, name), DateTime.Now.AddDays(-1));
                    File.WriteAllBytes(Path.Combine(source, name), new byte[] { 4, 5, 6, 7 });
                }
                using (var form = new ChartInstallerForm())
                {
                    // Cancel pressed before this folder's files are copied
                    typeof(ChartInstallerForm).GetField("_cancelled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, true);
                    form.CopyFolder(source, installed);
                }
                // Both installed files must still hold their original bytes, showing that nothing
                // was overwritten.
                foreach (var name in new[] { "TST-Cancel-Ed2.abxa", "Info.xml" })
                    Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(installed, name)));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
