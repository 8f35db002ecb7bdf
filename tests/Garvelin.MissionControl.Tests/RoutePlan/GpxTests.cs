/*
 * Imports a GPX file with one route and one track, then checks the route's waypoints and the
 * flight log and GPS points built from the track. It then exports both with GpxExporter, imports
 * the copy and checks that positions, times, altitudes and distance survive the round trip. The
 * data store fixture supplies the airfields used to name the track, and its folder holds both
 * files.
 */
using System;
using System.IO;
using System.Linq;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.RoutePlan.Gpx;
using Xunit;

namespace Garvelin.MissionControl.Tests.RoutePlan
{
    /// <summary>
    /// A track is named by the airfields nearest its ends: the Perth airfield of the data stores.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class GpxTests
    {
        private readonly DataStoreFixture _stores;

        /// <summary>
        /// xunit passes in the collection's shared fixture, so the data stores are loaded once for
        /// every test in the collection.
        /// </summary>
        public GpxTests(DataStoreFixture stores)
        {
            _stores = stores;
        }

        [Fact]
        public void AGpxFileWithARouteAndATrackIsImportedAndExportedBack()
        {
            var source = Path.Combine(_stores.Folder, "perth.gpx");
            File.WriteAllText(source,
                "<gpx version=\"1.1\" creator=\"test\" xmlns=\"http://www.topografix.com/GPX/1/1\">" +
                "<rte><name>Perth loop</name>" +
                "<rtept lat=\"56.439\" lon=\"-3.372\"><ele>122</ele><name>EGPT</name></rtept>" +
                "<rtept lat=\"56.6\" lon=\"-3.372\"><ele>600</ele><name>North</name></rtept></rte>" +
                "<trk><name>Perth - Perth</name><trkseg>" +
                "<trkpt lat=\"56.439\" lon=\"-3.372\"><ele>122</ele><time>2024-06-01T09:00:00Z</time></trkpt>" +
                "<trkpt lat=\"56.6\" lon=\"-3.372\"><ele>600</ele><time>2024-06-01T09:10:00Z</time></trkpt>" +
                "<trkpt lat=\"56.44\" lon=\"-3.372\"><ele>130</ele><time>2024-06-01T09:20:00Z</time></trkpt>" +
                "</trkseg></trk></gpx>");

            var imported = GpxImporter.FromFile(source);

            // The file has no standalone wpt points, so no waypoint route is built.
            Assert.Null(imported.WptRoute);
            var route = Assert.Single(imported.Routes);
            Assert.Equal("Perth loop", route.Name);
            Assert.Equal(new[] { "EGPT", "North" }, route.Select(w => w.Name));
            // <ele> is in metres and is kept as given: 600.
            Assert.Equal(600, route[1].AltitudeMetres, 1);
            var track = Assert.Single(imported.FlightLogs);
            // Both ends, at 56.439 and 56.44, are next to the same airfield, so its name appears
            // at both ends, in capitals.
            Assert.Equal("PERTH - PERTH", track.FlightLog.Name);
            // The first fix is at 09:00 and the last at 09:20, so 20 minutes are logged.
            Assert.Equal(20, track.FlightLog.MinutesLogged);
            Assert.Equal(new DateTime(2024, 6, 1, 9, 10, 0, DateTimeKind.Utc), track.GpsData[1].Date);
            // GPX 1.1 has no speed: 17.9 km north in ten minutes is about 58 knots
            Assert.Equal(58, track.GpsData[1].Speed.Knots, 0);
            // Track 0, because the leg runs due north along a single longitude.
            Assert.Equal(0, track.GpsData[1].Tracking, 0);

            var exporter = new GpxExporter();
            exporter.AddRouteAsRte(route);
            exporter.AddFlightLog(track.FlightLog, track.GpsData, null);
            var copy = Path.Combine(_stores.Folder, "copy.gpx");
            exporter.SaveToFile(copy);
            var again = GpxImporter.FromFile(copy);

            // The latitudes come back exactly as they were written in the source file.
            Assert.Equal(new[] { 56.439, 56.6 }, Assert.Single(again.Routes).Select(w => w.Latitude));
            Assert.Equal("Perth loop", again.Routes[0].Name);
            var trackAgain = Assert.Single(again.FlightLogs);
            Assert.Equal(track.GpsData.Select(g => g.Date), trackAgain.GpsData.Select(g => g.Date));
            Assert.Equal(new[] { 122.0, 600.0, 130.0 }, trackAgain.GpsData.Select(g => Math.Round(g.AltitudeMetres)));
            // Distance is compared to zero decimals, that is, to the whole metre.
            Assert.Equal(track.FlightLog.DistanceValue.Metres, trackAgain.FlightLog.DistanceValue.Metres, 0);
        }
    }
}
