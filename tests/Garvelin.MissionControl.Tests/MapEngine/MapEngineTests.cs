/*
 * Draws the map with a real engine into bitmaps and checks pixel colours. A chart of four
 * single-colour tiles is installed once into the charts directory and catalogue, and several tests
 * build a 500x500 engine centred where those tiles meet. Other tests cover an airspace zone
 * imported from the General data store, a painter added by a map extension, peer labels, a
 * background renderer after a failed paint, demo mode, and mouse panning and zooming on the Map
 * control. The constructor points the settings directory into the data-store fixture's folder, and
 * Dispose restores it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.Desktop.MapEngine.NewEngine;
using Garvelin.iOS.MapEngine;
using Garvelin.MapEngine;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.RoutePlan;
using Garvelin.Security.ArchiveReader;
using Garvelin.Vector;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.DataAccess.Airspace;
using PRITEDEX.Freedom.DataAccess.Charts;
using PRITEDEX.Freedom.Desktop.UI.UserControls;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Settings;
using PRITEDEX.Freedom.UI.Drawing;
using Xunit;
using Engine = Garvelin.Desktop.MapEngine.NewEngine.MapEngine;

namespace Garvelin.MissionControl.Tests.MapEngine
{
    /// <summary>
    /// The map draws what is installed: one chart of 2x2 one-colour tiles at zoom 10 east of
    /// Oxford, and a control zone over its middle in the airspace layer.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class MapEngineTests : IDisposable
    {
        /// <summary>
        /// Zoom 10 has 1024 tiles across, so TopLeftTile's x of 542 puts its west edge at 542 /
        /// 1024 x 360 - 180, about 10.55 east.
        /// </summary>
        internal const int Zoom = 10;
        internal const string Code = "TST-Map-Ed1";
        // four tiles at zoom 10 near Leipzig, out of the way of the other tests' charts
        private static readonly OsmIndex TopLeftTile = new OsmIndex(Zoom, 542, 339);
        /// <summary>Where the four tiles meet: 51.71 north, 10.9 east.</summary>
        internal static readonly Location Centre = Corner(TopLeftTile.X + 1, TopLeftTile.Y + 1);

        /// <summary>
        /// Converts a tile index at zoom 10 to the latitude and longitude of a tile corner through
        /// the spherical Mercator projection: x 543 gives 543 / 1024 x 360 - 180, about 10.9 east,
        /// for Centre.
        /// </summary>
        private static Location Corner(int x, int y)
        {
            var corner = SphericalMercator.GetProjectedCoordinate(new OsmIndex(Zoom, x, y));
            return SphericalMercator.ProjectionToLatLon(corner.X, corner.Y, true);
        }

        /// <summary>
        /// Offsets are in degrees from Centre, with north and east positive, at altitude 0.
        /// </summary>
        private static Location Place(double north, double east)
        {
            return new Location(Centre.Latitude + north, Centre.Longitude + east, 0);
        }

        /// <summary>A box from 0.11 south to 0.09 north and 0.2 west to 0.2 east of the centre.</summary>
        private static readonly Location[] Box = { Place(0.09, -0.2), Place(0.09, 0.2), Place(-0.11, 0.2), Place(-0.11, -0.2) };
        /// <summary>
        /// Captured at construction so that Dispose can restore the settings directory this class
        /// replaces.
        /// </summary>
        private readonly string _settings = SystemSettings.Current.SettingsDirectory;

        public MapEngineTests(DataStoreFixture stores)
        {
            ClientContext.Ensure();
            // the chart catalogue saves its display order beside the settings
            SystemSettings.Current.SettingsDirectory = Path.Combine(stores.Folder, "Settings");
            // The chart is installed only when the catalogue lacks it, so the tests of the
            // collection share one installation.
            if (ChartManager.Instance.GetChart(Code) == null)
                InstallChart();
        }

        public void Dispose()
        {
            SystemSettings.Current.SettingsDirectory = _settings;
        }

        internal static void InstallChart()
        {
            // The charts directory is registered with the series reader first if it is absent, so
            // the rebuild at the end can find the new chart folder.
            var charts = SystemSettings.Current.ChartsDirectory;
            if (!MapSeriesReader.ChartDirectories.Contains(charts))
                MapSeriesReader.AddChartDirectory(charts);
            var root = Directory.CreateDirectory(Path.Combine(charts, Code)).FullName;
            // The Info.xml bounds, 51.4 to 52 north and 10.5 to 11.3 east, enclose the four tiles
            // around Centre.
            File.WriteAllText(Path.Combine(root, "Info.xml"),
                "<MapInfo><TopLatitude>52</TopLatitude><BottomLatitude>51.4</BottomLatitude><LeftLongitude>10.5</LeftLongitude><RightLongitude>11.3</RightLongitude>" +
                "<Projection><Code>SMC</Code><ProjectionType>SMC</ProjectionType></Projection><Code>" + Code + "</Code><StartupZoom>10</StartupZoom>" +
                "<Groups /><ChartProvider>Osm</ChartProvider></MapInfo>");
            // red, green / blue, yellow in RGB555
            var colours = new short[] { 0x7C00, 0x03E0, 0x001F, 0x7FE0 };
            var keys = new ChartArchiveKeyProvider();
            // The extent covers x 542 to 543 and y 339 to 340, the 2x2 tiles, and the loop stores
            // one encoded tile per key, giving the i-th key the i-th colour.
            keys.SetupZoomExtents(new List<ZoomExtent> { new ZoomExtent(Zoom, TopLeftTile.X, TopLeftTile.Y, TopLeftTile.X + 1, TopLeftTile.Y + 1) });
            using (var archive = SecuredArchiveFactory.CreateKeyedArchive(Path.Combine(root, Code + ".abxa"), keys))
                for (int i = 0; i < keys.KeyCount; i++)
                    archive.AddBytes(keys.GetKeyForIndex(i), Tile(colours[i]));
            // Rebuilds the chart catalogue once the archive and Info.xml are on disk.
            ChartManager.Rebuild(false);
        }

        /// <summary>
        /// A class D control zone over the box, in the General
        /// store and in the airspace archive built from it, drawn by a renderer in the vector layer.
        /// </summary>
        private static AirspaceReader AirspaceLayer()
        {
            // Rows with id 16 are deleted first, so repeated runs insert the zone only once.
            DataStoreFixture.Execute(DataType.General, "DELETE FROM AIRSPACE WHERE ASP_ID = 16");
            DataStoreFixture.Execute(DataType.General, "DELETE FROM AIRSPACE_POINT WHERE ASPP_ASP_ID = 16");
            // The parameters give the class and then the box's west and east longitudes and its
            // north and south latitudes, taken from Box[0], Box[1] and Box[2].
            DataStoreFixture.Execute(DataType.General, "INSERT INTO AIRSPACE VALUES (16, 'LEIPZIG CTR', 'Control zone', @p0, 0, 1066, 0, 0, " +
                "'ED', 'EDDP', 'H24', 'DFS', @p1, @p2, @p3, @p4)", (int)AirspaceClass.D, Box[0].Longitude, Box[1].Longitude, Box[0].Latitude, Box[2].Latitude);
            // Writes one AIRSPACE_POINT row per corner, with its index in Box as the order.
            for (int i = 0; i < Box.Length; i++)
                DataStoreFixture.Execute(DataType.General, "INSERT INTO AIRSPACE_POINT VALUES (16, @p0, @p1, @p2)", i, Box[i].Latitude, Box[i].Longitude);
            // in a vector folder of its own: the other tests' airspace readers keep theirs open
            var vector = SystemSettings.Current.VectorDataDirectory;
            SystemSettings.Current.VectorDataDirectory = Path.Combine(vector, "Map");
            try
            {
                // The importer builds the airspace vector data from the General store into the Map
                // subfolder while VectorDataDirectory points there; the finally puts the setting
                // back even if the import throws.
                new AirspaceVectorDataImporter(Directory.CreateDirectory(SystemSettings.Current.VectorDataDirectory).FullName)
                    .Import(ConnectionSettings.GetDataStorePath(DataType.General), true);
                // Any airspace renderer already in the vector manager is removed before the reader
                // is made, and the test removes it again when it is done.
                VectorManager.Instance.RemoveRenderer<AirspaceDefinition>();
                return new AirspaceReader(true, AirspaceFilters.Create());
            }
            finally
            {
                SystemSettings.Current.VectorDataDirectory = vector;
            }
        }

        private static byte[] Tile(short colour)
        {
            // Builds a full 256x256 tile of one colour and encodes it with whichever format
            // FromNativeBitmap picks.
            var pixels = new short[256 * 256];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colour;
            using (var bitmap = NativeBitmap.FromScreen(256, 256))
            {
                Marshal.Copy(pixels, 0, bitmap.PointerToBytes, pixels.Length);
                bitmap.UnlockBits();
                var stream = new MemoryStream();
                ImageFormat.FromNativeBitmap(bitmap, false).WriteToStream(stream);
                return stream.ToArray();
            }
        }

        /// <summary>An engine of 500x500 at 3/4 of zoom level 10's scale, centred where the chart's four tiles meet.</summary>
        private static Engine Engine()
        {
            // The first delegate invokes any action it is given straight away, on the calling
            // thread; the second does nothing.
            var engine = new Engine(a => a(), () => { })
            {
                EnableRendering = true,
                ScreenSize = new Size(500, 500),
                Scale = 0.75f / (1 << Zoom)
            };
            engine.CentreOnLocation(Centre);
            return engine;
        }

        private static Bitmap Paint(Engine engine)
        {
            var bitmap = new Bitmap(engine.ScreenSize.Width, engine.ScreenSize.Height);
            using (var graphics = Graphics.FromImage(bitmap))
                engine.Paint(graphics);
            return bitmap;
        }

        private static Bitmap Redraw(Engine engine)
        {
            engine.RedrawVectorImage();
            return Paint(engine);
        }

        private static bool Near(Color expected, Color actual)
        {
            // Each channel may differ by up to 15, which absorbs RGB555 rounding: a full 5-bit
            // channel reads back as 31 << 3 = 248, not 255.
            return Math.Abs(expected.R - actual.R) < 16 && Math.Abs(expected.G - actual.G) < 16 && Math.Abs(expected.B - actual.B) < 16;
        }

        private static void AssertColour(Color expected, Color actual)
        {
            Assert.True(Near(expected, actual), $"expected {expected}, was {actual}");
        }

        [Fact]
        public void InstalledChartAndAirspaceAreDrawnAroundTheCentreAtTheZoomOfTheScale()
        {
            int show = SettingsManager.NotamsShowAtZoomLevel, hide = SettingsManager.NotamsHideAtZoomLevel;
            // Zoom levels 0 to 20 include zoom 10, so NOTAMs are shown for this view; the old
            // values are restored inside the using block, before any assertion can fail.
            SettingsManager.NotamsShowAtZoomLevel = 0;
            SettingsManager.NotamsHideAtZoomLevel = 20;
            var engine = Engine();
            // A scale of 0.75 / 2^10 still maps to OSM zoom 10.
            Assert.Equal(Zoom, engine.OsmZoomLevel);

            using (AirspaceLayer())
            using (Paint(engine))
            // the vector layer loads its shapes for the view it drew last: it is drawn again
            using (var bitmap = Redraw(engine))
            {
                SettingsManager.NotamsShowAtZoomLevel = show;
                SettingsManager.NotamsHideAtZoomLevel = hide;
                VectorManager.Instance.RemoveRenderer<AirspaceDefinition>();
                // each tile is 256 * 0.75 = 192 pixels on screen; the four meet at the centre
                AssertColour(Color.FromArgb(248, 0, 0), bitmap.GetPixel(100, 100));
                AssertColour(Color.FromArgb(0, 248, 0), bitmap.GetPixel(400, 100));
                AssertColour(Color.FromArgb(0, 0, 248), bitmap.GetPixel(100, 400));
                AssertColour(Color.FromArgb(248, 248, 0), bitmap.GetPixel(400, 400));
                AssertColour(Color.LightBlue, bitmap.GetPixel(20, 20));
                AssertColour(Color.LightBlue, bitmap.GetPixel(480, 250));
                // the control zone's south-east corner is drawn over the yellow tile
                var corner = Point.Round(engine.LatitudeLongitudeToScreen(Box[2]));
                // Around samples the 25 x 25 pixels within 12 of the corner; one that is not
                // yellow shows that the zone's outline was drawn there.
                Assert.Contains(Around(bitmap, corner, 12), c => !Near(Color.FromArgb(248, 248, 0), c));
            }
        }

        /// <summary>
        /// Yields every pixel of a square of side 2 x distance + 1 around centre, column by column.
        /// </summary>
        private static IEnumerable<Color> Around(Bitmap bitmap, Point centre, int distance)
        {
            for (int x = centre.X - distance; x <= centre.X + distance; x++)
                for (int y = centre.Y - distance; y <= centre.Y + distance; y++)
                    yield return bitmap.GetPixel(x, y);
        }

        /// <summary>A map extension that outlines the points it is given on the dynamic layer.</summary>
        private class OutlineExtension : MapExtension
        {
            /// <summary>
            /// The painter is exposed so the test can give it points once the engine has set the
            /// extension up.
            /// </summary>
            public readonly AirspaceUnderMouseDynamicLayerPainter Outline = new AirspaceUnderMouseDynamicLayerPainter();

            public override string Identifier => "Outline";

            public override void Setup()
            {
                DynamicLayerPainters.Add(Outline);
            }
        }

        /// <summary>A background renderer whose first paint fails.</summary>
        private class FailingOnceRenderer : BackgroundImageRenderer
        {
            public int Paints;

            protected override void Paint(Graphics graphics, AreaCoordinateConvertor coordinateConvertor)
            {
                // Paints counts every call, the failing one too, so two calls leave it at 2.
                if (Paints++ == 0)
                    throw new InvalidOperationException("first paint fails");
            }
        }

        [Fact]
        public void BackgroundRendererPaintsAgainAfterAPaintThatFailed()
        {
            var renderer = new FailingOnceRenderer();
            var view = new AreaCoordinateConvertor(ChartManager.Instance, new RectangleF(0, 0, 20, 20), 1f, 0f, new SizeF(20, 20));
            var completed = 0;
            renderer.RenderComplete += (sender, e) => completed++;

            // The first paint's exception is swallowed; the second call must still paint, and
            // RenderComplete is expected after that call alone.
            try { renderer.PaintImage(view); } catch (InvalidOperationException) { }
            renderer.PaintImage(view);

            Assert.Equal(2, renderer.Paints);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void MapExtensionAddedIsSetUpWithTheEngineAndItsPainterDrawnOverTheChart()
        {
            var engine = Engine();
            var extension = new OutlineExtension();
            var setUp = false;
            engine.SetupComplete += (sender, e) => setUp = true;

            engine.AddMapExtension(extension);
            // Setup is given a new Aircraft and must raise SetupComplete and attach the added
            // extension to this engine.
            engine.Setup(new Garvelin.RoutePlan.Aircraft());

            Assert.True(setUp);
            Assert.Same(extension, engine.GetMapExtension<OutlineExtension>());
            Assert.Same(engine, extension.MapEngine);
            // the outline of the box, 5 pixels wide in translucent red
            extension.Outline.AirspacePoints = Box;
            using (var bitmap = Paint(engine))
            {
                // One point on the box's north edge, where the outline is drawn, and one inside
                // the box over the green north-east tile, which the outline leaves uncovered.
                var north = Point.Round(engine.LatitudeLongitudeToScreen(Place(0.09, 0)));
                var inside = Point.Round(engine.LatitudeLongitudeToScreen(Place(0.04, 0.05)));
                AssertColour(Color.FromArgb(204, 50, 0), bitmap.GetPixel(north.X, north.Y));
                AssertColour(Color.FromArgb(0, 248, 0), bitmap.GetPixel(inside.X, inside.Y));
            }
        }
    
        [Fact]
        public void TrackedPeerIsLabelledOnTheDynamicLayerUnlessHisTrackingIsOff()
        {
            var engine = Engine();
            // Peer 9016 is placed 0.04 north and 0.05 east of Centre, over the green tile.
            var peer = PeerTracker.Instance.UpdatePeer(9016, Place(0.04, 0.05), 90f, 20f, "pilot16", "Red Kite", 2);
            engine.AddDynamicLayerPainter(new PeerDynamicLayerPainter(PeerTracker.Instance, () => 0f));
            bool labels = SettingsManager.ShowUserLabels;
            SettingsManager.ShowUserLabels = true;
            // Labels are switched on and the label filter is reset so the first paint shows the
            // peer's label; the finally restores both and removes the peer.
            UserTrackingLabelFilter.Instance.Reset();
            try
            {
                // the label box starts 40 pixels right of the peer, in dark grey over the green tile
                var at = Point.Round(engine.LatitudeLongitudeToScreen(peer.Location));
                // A green channel under 100 at 44,2 from the peer means the dark label covers the
                // green tile there.
                using (var bitmap = Paint(engine))
                    Assert.True(bitmap.GetPixel(at.X + 44, at.Y + 2).G < 100);

                // With tracking off for this peer, the same pixel must show the green tile again.
                UserTrackingFilter.Instance.SetFilter(peer.Id, false);
                using (var bitmap = Paint(engine))
                    AssertColour(Color.FromArgb(0, 248, 0), bitmap.GetPixel(at.X + 44, at.Y + 2));
            }
            finally
            {
                UserTrackingFilter.Instance.Reset();
                SettingsManager.ShowUserLabels = labels;
                PeerTracker.Instance.RemovePeer(peer.Id);
            }
        }

        [Fact]
        public void DemoModeSwitchesOnBeforeTheFirstFixWithNoLastLocationSaved()
        {
            // The private static path of the saved last location is read and the file deleted, so
            // the new manager starts with no LastLocation.
            var saved = (string)typeof(CurrentLocationManager).GetField("s_lastLocationFilePath", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            File.Delete(saved);
            var locations = new CurrentLocationManager();
            Assert.Null(locations.LastLocation);

            // Demo mode must turn on with no fix and no saved location; it is turned off again in
            // the finally.
            locations.EnableDemoMode = true;
            try
            {
                Assert.True(locations.EnableDemoMode);
            }
            finally
            {
                locations.EnableDemoMode = false;
            }
        }

        /// <summary>The Map control with its mouse events raised as Windows Forms raises them.</summary>
        private class MouseMap : Map
        {
            public void Mouse(string what, int x, int y)
            {
                // A click count of 2 marks a double click; every other word gives 1.
                var e = new MouseEventArgs(MouseButtons.Left, what == "double" ? 2 : 1, x, y, 0);
                switch (what)
                {
                    case "down": OnMouseDown(e); break;
                    case "move": OnMouseMove(e); break;
                    case "up": OnMouseUp(e); break;
                    // A delta of 120 is one wheel notch forwards, with no button held.
                    case "wheel": OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, x, y, 120)); break;
                    // Any word not listed above, such as "double", raises a double click.
                    default: OnMouseDoubleClick(e); break;
                }
            }
        }

        private static void AssertSamePlace(Location expected, Location actual)
        {
            // Positions are compared after rounding to four decimal places.
            Assert.Equal(expected.Latitude, actual.Latitude, 4);
            Assert.Equal(expected.Longitude, actual.Longitude, 4);
        }

        [Fact]
        public void DragPansWheelAndDoubleClickZoomAboutTheMouseAndTheViewIsKeptForTheNextMap()
        {
            // The map view file is set inside the redirected settings directory and deleted, so
            // the file read at the end can only come from this test.
            SystemSettings.Current.MapViewFilePath = Path.Combine(SystemSettings.Current.SettingsDirectory, "MapView.txt");
            File.Delete(SystemSettings.Current.MapViewFilePath);
            using (var map = new MouseMap { Size = new Size(400, 300) })
            {
                var engine = map.MapEngine;
                // A scale of 1 / 2^11 is the starting zoom; the drag then goes from 200,150 to
                // 260,190 in two steps of 30,20.
                engine.Scale = 1f / (1 << 11);
                engine.CentreOnLocation(new Location(51.7, -1.0, 0));

                // a drag moves the map with the mouse: the place grabbed stays under it
                var grabbed = map.LocationAt(new Point(200, 150));
                map.Mouse("down", 200, 150);
                map.Mouse("move", 230, 170);
                map.Mouse("move", 260, 190);
                map.Mouse("up", 260, 190);
                AssertSamePlace(grabbed, map.LocationAt(new Point(260, 190)));
                // Dragging only pans, so the scale is unchanged.
                Assert.Equal(1f / (1 << 11), engine.Scale);

                // the wheel zooms in by the mouse zoom multiplier (a quarter) about the mouse
                var underMouse = map.LocationAt(new Point(100, 80));
                map.Mouse("wheel", 100, 80);
                // One notch multiplies 1 / 2048 by 1.25, giving 1.25 / 2048, compared to nine
                // decimals.
                Assert.Equal(1.25f / (1 << 11), engine.Scale, 9);
                AssertSamePlace(underMouse, map.LocationAt(new Point(100, 80)));

                // a double click doubles the scale and centres on the place clicked
                var clicked = map.LocationAt(new Point(300, 220));
                map.Mouse("double", 300, 220);
                // Doubling 1.25 / 2048 gives 2.5 / 2048.
                Assert.Equal(2.5f / (1 << 11), engine.Scale, 9);
                AssertSamePlace(clicked, map.CenterLocation);
            }

            // the drag's end saved the view as "x,y,scale"; a new map starts from it
            var saved = File.ReadAllText(SystemSettings.Current.MapViewFilePath).Split(',');
            using (var map = new MouseMap())
            {
                // The new map's world pixel left edge equals the saved x, and its scale is 1 /
                // 2048, the value at the drag's end before the wheel and the double click changed
                // it.
                Assert.Equal(float.Parse(saved[0], CultureInfo.InvariantCulture), map.MapEngine.WorldPixelTopLeft.X);
                Assert.Equal(1f / (1 << 11), map.MapEngine.Scale, 9);
            }
        }
    }
}
