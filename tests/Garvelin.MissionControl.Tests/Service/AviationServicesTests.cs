/*
 * Runs the flight-log, waypoint-search, sun-time, obstruction-alert and cache services over the
 * shared data stores, after InsertPlaces has seeded a Perth airfield, navaid and postcode. The
 * obstruction test writes its own vector archive and closes it before pointing the alert at a new
 * reader. The cache test mocks the item generator and drives the loads on a worker task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Vector.Internal;
using Garvelin.Vector.Compilation;
using Garvelin.MissionControl.Tests.DataAccess;
using Moq;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.DataAccess.Navaids;
using PRITEDEX.Freedom.DataAccess.Obstructions;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Service.Classes;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.Service
{
    /// <summary>
    /// The services of part 004 over the stores and vector files of the data-store tests: an
    /// airfield, a navaid and a postcode around Perth (well away from theirs).
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class AviationServicesTests
    {
        /// <summary>
        /// Run by the fixture as it creates the stores, before any test builds a vector file from
        /// them: the airfield and navaid readers that the services share (AirfieldReader.Default,
        /// NavaidReader.Default) open their files once, whichever test comes first.
        /// </summary>
        internal static void InsertPlaces()
        {
            // The airfield row, coded EGPT, sits at the position that the flight-log and
            // obstruction tests fly from.
            DataStoreFixture.Execute(DataType.Airspace_Data, "INSERT INTO AIRFIELD (ARF_ID, ARF_NAME, ARF_LATITUDE, ARF_LONGITUDE, ARF_ALTITUDE, " +
                "ARF_AIRPORT_CODE, ARF_PMI_ID, ARF_PATTERN_ALT) VALUES (21, 'Perth', 56.439, -3.372, 122, 'EGPT', 'P', 1000)");
            // @p0 and @p1 take the frequency unit and navaid type as their integer enum values.
            DataStoreFixture.Execute(DataType.Airspace_Data, "INSERT INTO NAVAID VALUES (31, 'PERTH', 'PTH', 110.4, 56.44, -3.37, @p0, 'EG', @p1)",
                (int)FrequencyUnit.mHz, (int)NAVAIDType.VOR_DME);
            // The postcode goes into the Garvelin store, not the airspace store.
            DataStoreFixture.Execute(DataType.Garvelin, "INSERT INTO POSTCODE VALUES (1, 'PH2 6PL', 56.44, -3.37, @p0)", (int)CountryType.UnitedKingdom);
        }

        [Fact]
        public void AFlightLogWrittenIsListedWithItsTimesDistanceAndAirfields()
        {
            var start = new DateTime(2024, 6, 1, 9, 0, 0, DateTimeKind.Utc);
            // The log file name asserted below is this start time written as year, month, day,
            // hour, minute and second.
            var writer = new FlightLogWriter(start);
            // The three fixes are 10 minutes apart. They go 0.161° north of the airfield and back,
            // about 17.9 km each way.
            writer.WriteGpsData(new GpsData(start, 56.439, -3.372, 122, 60, 0));
            writer.WriteGpsData(new GpsData(start.AddMinutes(10), 56.6, -3.372, 600, 95, 0));
            writer.WriteGpsData(new GpsData(start.AddMinutes(20), 56.439, -3.372, 122, 50, 180));

            // The summary check runs between writing and listing; the listing that follows is
            // expected to include the new log.
            FlightLogService.CheckFlightLogSummaryIntegrity();

            var log = Assert.Single(FlightLogService.GetAllFlightLogs());
            Assert.Equal("20240601090000.abfl", log.LogFileName);
            Assert.Equal(start, log.StartDate.ToUniversalTime());
            Assert.Equal(20, log.MinutesLogged);
            // With a precision of 0 both sides are rounded to whole kilometres: 35.8 becomes 36.
            Assert.Equal(2 * 17.9, log.DistanceValue.GetValue(DistanceUnit.Kilometres), 0);
            Assert.Equal("PERTH", log.From);
            Assert.Equal("PERTH", log.To);
            // The stored points come back in the order they were written.
            Assert.Equal(new[] { 56.439, 56.6, 56.439 }, FlightLogService.GetFlightLogDataForFlightLog(log).Select(p => p.Latitude));
        }

        [Fact]
        public void WaypointSearchFindsAirfieldsNavaidsAndPostcodesButNotTownsOrUserWaypoints()
        {
            var search = new WaypointSearchService();

            // The upper-case text finds the airfield that was stored with the name 'Perth'.
            var airfield = Assert.Single(search.Search("PERTH", WaypointType.Airfield));
            Assert.Equal("EGPT", airfield.Identification.Trim('\0', ' '));
            var navaid = Assert.Single(search.Search("PERTH", WaypointType.NavigationAid));
            Assert.Equal(WaypointType.NavigationAid, navaid.Type);
            Assert.Equal(56.44, navaid.Location.Latitude, 4);
            // The prefix PH2 is enough to find the whole postcode.
            Assert.Equal("PH2 6PL", Assert.Single(search.Search("PH2", WaypointType.Postcode)).Name);
            // as written, towns give an empty list and user waypoints no list at all
            Assert.Empty(search.Search("Perth", WaypointType.Towns));
            Assert.Null(search.Search("Perth", WaypointType.User));
        }

        [Fact]
        public void SunriseAndSunsetAreThoseOfThePlaceAndDate()
        {
            // Midsummer in London: each range allows four minutes around the expected UTC time of
            // sunrise and sunset.
            var london = SunriseSunsetCalculator.Instance.CalculateTimes(51.5074, -0.1278, new DateTime(2024, 6, 21));
            Assert.True(london.IsSunrise && london.IsSunset);
            Assert.InRange(london.RiseTime.ToUniversalTime(), new DateTime(2024, 6, 21, 3, 41, 0), new DateTime(2024, 6, 21, 3, 45, 0));
            Assert.InRange(london.SetTime.ToUniversalTime(), new DateTime(2024, 6, 21, 20, 19, 0), new DateTime(2024, 6, 21, 20, 23, 0));

            // the midnight sun: no sunrise or sunset that day
            var tromso = SunriseSunsetCalculator.Instance.CalculateTimes(69.65, 18.96, new DateTime(2024, 6, 21));
            // At 69.65° N on 21 June the sun does not set, so neither flag is raised.
            Assert.False(tromso.IsSunrise || tromso.IsSunset);
        }

        [Fact]
        public void TheObstructionAlertRaisesForAnObstacleAheadOfTheTrackOnly()
        {
            var alert = ObstructionAlert.Instance;
            // The last argument, 90, is the track, due east, so a point at bearing 90 lies
            // straight ahead.
            var aircraft = new GpsData(DateTime.UtcNow, 56.5, -3.5, 100, 100, 90);
            // a mast line across the track 1.5 km ahead, and another 3 km off to the north
            var ahead = CalculationService.PointAtBearingFrom(aircraft, new Bearing(90), Distance.FromMeters(1500));
            var aside = CalculationService.PointAtBearingFrom(aircraft, new Bearing(0), Distance.FromMeters(3000));
            // The archive is written into the vector data directory. The using block disposes the
            // builder before the reader is created below.
            using (var builder = new VectorArchiveBuilder<ObstructionDefinition2>(SystemSettings.Current.VectorDataDirectory,
                       new StructEntityReader<ObstructionDefinition2>(new ObstructionDefinition2().GetStyleMappings())))
            {
                // Each obstruction is a 300 m north-south line, so the one ahead lies across the
                // eastward track.
                builder.AddShape(Obstruction(1), AcrossTrack(ahead));
                builder.AddShape(Obstruction(2), AcrossTrack(aside));
            }
            // A new reader is created so that the alert reads the archive that was just built.
            alert.ObstructionReader = new ObstructionReader(false);

            var found = alert.Evaluate(aircraft, 60, Distance.FromMeters(100), Distance.FromMeters(10), 10, Distance.FromMeters(200));

            // Only obstruction 1, ahead of the aircraft, is reported; obstruction 2, 3 km to the
            // north, is not.
            Assert.Equal(new[] { 1 }, found.Select(o => o.WrappedEntity.Id));
            // The alert keeps the cone it last evaluated, expected here as a shape of 5 points.
            Assert.Equal(5, alert.LastConeOfInfluenceShape.Length);
        }

        /// <summary>A tile of the airspace cache: map id 0, 1, 2 ...</summary>
        private class Tile : ICachedItem<int, string>
        {
            public Tile(int key) { Key = key; }
            public int Key { get; }
            public string Value => "tile " + Key;
            /// <summary>
            /// Each tile is always valid and never reloads, so only eviction can remove one from
            /// the cache.
            /// </summary>
            public bool Valid => true;
            public int LastUsed { get; set; }
            public bool Reload() => false;
            public void Dispose() { }
        }

        [Fact]
        public void AFullCacheMakesRoomForANewTileByDroppingTheOldest()
        {
            var generator = new Mock<ICacheMemberService<int, string>>();
            // For any key, the mocked generator returns a new tile for that key.
            generator.Setup(g => g.GenerateItem(It.IsAny<int>())).Returns((int key) => new Tile(key));
            // With 2 as the second argument, loading keys 0, 1 and 2 is expected to drop 0 and
            // keep 2.
            var cache = new CacheService<int, string>(generator.Object, 2);

            // The loads run on a worker task with a 10 s wait, so a load that blocks fails the
            // test instead of hanging it.
            var load = Task.Run(() => { cache.LoadItem(0); cache.LoadItem(1); return cache.LoadItem(2); });

            Assert.True(load.Wait(TimeSpan.FromSeconds(10)));
            // Contains gives null for a key that is not held and the tile for one that is.
            Assert.Null(cache.Contains(0));
            Assert.Equal("tile 2", cache.Contains(2).Value);
        }

        private static ObstructionDefinition2 Obstruction(int id)
        {
            // Each obstruction is a line that reaches from the ground to 180 m.
            return new ObstructionDefinition2 { Id = id, Type = (int)ObstructionStyle2.LineDefaultString, BottomMetres = 0, TopMetres = 180 };
        }

        private static IList<Location> AcrossTrack(Location centre)
        {
            // The two ends lie 150 m north and 150 m south of the centre.
            return new[]
            {
                CalculationService.PointAtBearingFrom(centre, new Bearing(0), Distance.FromMeters(150)),
                CalculationService.PointAtBearingFrom(centre, new Bearing(180), Distance.FromMeters(150))
            };
        }
    }
}
