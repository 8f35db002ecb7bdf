/*
 * Draws map extensions with a 500x500 desktop engine centred at 53.5 N, 5.0 W and samples pixels
 * at points placed by bearing and distance from that centre. The range-plan test sorts the sampled
 * colours into blue and orange to find its two rings. The breadcrumb test feeds three peer reports
 * and looks for the red line between two of them. Static settings and the shared peer entry are
 * restored in a finally block.
 */
using System.Drawing;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.iOS.UI;
using Garvelin.MapEngine;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.RoutePlan;
using Garvelin.Windows.UI.RangePlanning;
using Xunit;
using Engine = Garvelin.Desktop.MapEngine.NewEngine.MapEngine;

namespace Garvelin.MissionControl.Tests.MapEngine
{
    /// <summary>
    /// Map extensions of the map screen drawn by an engine of 500x500 over the Irish Sea, where no
    /// test installs a chart.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class MapExtensionsTests
    {
        private static readonly Location Centre = new Location(53.5, -5.0, 0);

        public MapExtensionsTests()
        {
            ClientContext.Ensure();
        }

        /// <summary>The engine at 3/4 of zoom level 10's scale, set up with the extension for a vehicle cruising at 60 knots.</summary>
        private static Engine Engine(MapExtension extension)
        {
            // The first callback runs each action it is given inline, and the second does nothing.
            var engine = new Engine(a => a(), () => { })
            {
                EnableRendering = true,
                ScreenSize = new Size(500, 500),
                Scale = 0.75f / (1 << 10)
            };
            engine.CentreOnLocation(Centre);
            engine.AddMapExtension(extension);
            // The extension is added before Setup, which supplies the 60-knot cruise speed, 1 nm
            // per minute, that the range plan works from.
            engine.Setup(new Aircraft { CruiseSpeed = new Speed(60, SpeedUnit.Knots) });
            return engine;
        }

        private static Bitmap Paint(Engine engine)
        {
            // The vector image is redrawn before each paint so the extension's current state is
            // drawn.
            engine.RedrawVectorImage();
            var bitmap = new Bitmap(engine.ScreenSize.Width, engine.ScreenSize.Height);
            using (var graphics = Graphics.FromImage(bitmap))
                engine.Paint(graphics);
            return bitmap;
        }

        private static Color At(Bitmap bitmap, Engine engine, double bearing, float nauticalMiles)
        {
            // The sample point is placed geographically, converted to screen coordinates and
            // rounded to a pixel. GetPixel throws if the point falls outside the 500x500 bitmap.
            var place = CalculationService.PointAtBearingFrom(Centre, new Bearing((float)bearing, BearingUnit.Degrees), new Distance(nauticalMiles, DistanceUnit.NauticalMiles));
            var point = Point.Round(engine.LatitudeLongitudeToScreen(place));
            return bitmap.GetPixel(point.X, point.Y);
        }

        [Fact]
        public void RangePlanRingsTheBaseAtItsRangeAndAtTheRadiusOfActionLeftAfterTheHover()
        {
            var extension = new RangePlanningMapExtension();
            var engine = Engine(extension);
            extension.SetBaseLocation(new PointInformationItem(PointInformationItemType.PointOfInterest, null, "Base", Centre, Distance.Zero));
            extension.Range = 10;
            extension.HoverTime = 4;

            using (var bitmap = Paint(engine))
            {
                // the range in blue; out and back after 4 minutes at 60 knots: (10 - 4) / 2 = 3 nm, in orange
                foreach (var bearing in new[] { 90, 180 })
                {
                    var range = At(bitmap, engine, bearing, 10);
                    // A pixel counts as blue when B > 180 and R < 100, and as orange when R > 180
                    // and B < 100.
                    Assert.True(range.B > 180 && range.R < 100, $"range ring at {bearing}: {range}");
                    var radius = At(bitmap, engine, bearing, 3);
                    Assert.True(radius.R > 180 && radius.B < 100, $"radius of action at {bearing}: {radius}");
                }
                // At 6.5 nm, midway between the 3 nm and 10 nm rings, the pixel must be neither
                // blue nor orange.
                var between = At(bitmap, engine, 90, 6.5f);
                Assert.False(between.B > 180 && between.R < 100 || between.R > 180 && between.B < 100, $"between the rings: {between}");
            }
        }

        [Fact]
        public void PeerPositionsLeaveATrailOfCrumbsJoinedInHisTrackingColour()
        {
            // The three breadcrumb settings are static, so their values are saved here and
            // restored in the finally block.
            bool crumbs = SettingsManager.ShowBreadcrumbs, lines = SettingsManager.ShowBreadcrumbLines, download = SettingsManager.DownloadBreadcrumbs;
            SettingsManager.ShowBreadcrumbs = true;
            SettingsManager.ShowBreadcrumbLines = true;
            SettingsManager.DownloadBreadcrumbs = false;
            const int peer = 9018;
            // tracked in red (colour 2)
            PeerTracker.Instance.UpdatePeer(peer, Centre, 90f, 20f, "pilot18", "Kestrel", 2);
            try
            {
                var engine = Engine(new BreadcrumbsMapExtension());
                // three reports 0.2 degrees (over 100 pixels) apart, flying east
                for (int i = 0; i < 3; i++)
                    BreadcrumbManager.Instance.PeerLocationUpdated(peer, new Location(Centre.Latitude, Centre.Longitude + 0.2 * i, 0), 90f);

                // The snapshot must hold all three reports. Only the first is marked as the start
                // of the trail.
                var trail = BreadcrumbManager.Instance.GetSnapshot(peer);
                Assert.Equal(3, trail.Locations.Count);
                Assert.True(trail.Locations[0].IsStart);
                Assert.False(trail.Locations[2].IsStart);

                using (var bitmap = Paint(engine))
                {
                    // halfway between the second and third crumbs: the red line joining them
                    var middle = Point.Round(engine.LatitudeLongitudeToScreen(new Location(Centre.Latitude, Centre.Longitude + 0.3, 0)));
                    // The crumbs sit at +0.0, +0.2 and +0.4 degrees of longitude, so +0.3 is
                    // halfway between the second and third.
                    var colour = bitmap.GetPixel(middle.X, middle.Y);
                    Assert.True(colour.R > 200 && colour.G < 60 && colour.B < 60, $"trail line: {colour}");

                    // nothing drawn north of the trail
                    var north = bitmap.GetPixel(middle.X, middle.Y - 40);
                    // The sample 40 pixels above the line must not be red.
                    Assert.False(north.R > 200 && north.G < 60, $"north of the trail: {north}");
                }
            }
            finally
            {
                // The peer entry and the saved settings are restored even when an assertion fails.
                PeerTracker.Instance.RemovePeer(peer);
                SettingsManager.ShowBreadcrumbs = crumbs;
                SettingsManager.ShowBreadcrumbLines = lines;
                SettingsManager.DownloadBreadcrumbs = download;
            }
        }
    }
}
