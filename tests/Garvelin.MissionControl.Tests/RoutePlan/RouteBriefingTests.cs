/*
 * Tests RouteBriefingData.Generate on a fixed three-waypoint route. The constructor and Dispose
 * set and then restore the static SettingsManager.w_scope around each test, since xUnit creates
 * and disposes a new instance per test. The collection attribute keeps these tests from running in
 * parallel with others that share the data store. Brief builds the aircraft and passes a fixed
 * arrival time with an optional wind; the tests check leg distances, headings, groundspeeds,
 * times, fuel and departure time, the one-waypoint case, and how a westerly wind changes the
 * figures.
 */
using System;
using System.Linq;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.MissionControl.Tests.DataAccess;
using Garvelin.RoutePlan;
using PRITEDEX.Freedom.Domain;
using Xunit;

namespace Garvelin.MissionControl.Tests.RoutePlan
{
    /// <summary>
    /// A route from the Perth airfield of the data stores 17.9 km north, then 22.8 km east, flown
    /// at 100 kt burning 30 l/h with 5 l to start, taxi and take off; the wind is given (no
    /// forecast), as in the forecasted wind scope.
    /// </summary>
    [Collection(DataStoreCollection.Name)]
    public class RouteBriefingTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so this captures the scope as it was
        /// before the test changed it.
        /// </summary>
        private readonly WindScope _scope = SettingsManager.w_scope;

        public RouteBriefingTests()
        {
            SettingsManager.w_scope = WindScope.Forecasted;
        }

        public void Dispose()
        {
            SettingsManager.w_scope = _scope;
        }

        private static Route PerthRoute()
        {
            var route = new Route();
            // This point has no name, yet the first leg is named PERTH and PERTH is the only
            // airfield, so the point is matched to the airfield in the data store.
            route.Add(new Waypoint(56.439, -3.372, Distance.Zero));
            // A latitude change of 0.161° at the same longitude is about 0.161 × 111.2 ≈ 17.9 km
            // due north.
            route.Add(new Waypoint(56.6, -3.372, Distance.Zero) { Name = "North" });
            // A longitude change of 0.372° at latitude 56.6° is about 0.372 × 111.3 × cos 56.6° ≈
            // 22.8 km due east.
            route.Add(new Waypoint(56.6, -3.0, Distance.Zero) { Name = "East" });
            return route;
        }

        private static RouteBriefingData Brief(WindVelocity wind)
        {
            var aircraft = new Garvelin.RoutePlan.Aircraft
            {
                CruiseSpeed = new Speed(100, SpeedUnit.Knots),
                HourlyFuel = Volume.FromLitres(30),
                StartupTaxiTakeoffFuel = Volume.FromLitres(5)
            };
            // The DateTime is the arrival time at the last waypoint; the departure assert works
            // backwards from it.
            return RouteBriefingData.Generate(PerthRoute(), aircraft, null, null, Distance.FromMeters(3000),
                new DateTime(2024, 6, 1, 12, 0, 0), wind);
        }

        [Fact]
        public void ARoutesLegsHeadingsTimesAndFuelWithoutWind()
        {
            var briefing = Brief(null);

            // Three waypoints give two legs.
            Assert.Equal(2, briefing.LegData.Length);
            var north = briefing.LegData[0];
            var east = briefing.LegData[1];
            Assert.Equal("PERTH", north.FromName);
            Assert.Equal("North", north.ToName);
            Assert.Equal(17.9, north.Distance.Metres / 1000, 1);
            Assert.Equal(22.8, east.Distance.Metres / 1000, 1);
            Assert.Equal(0, north.RequiredHeading.Degrees, 1);
            Assert.Equal(90, east.RequiredHeading.Degrees, 0);
            // With no wind, groundspeed equals the 100 kt cruise speed.
            Assert.Equal(100, north.Groundspeed.Knots, 1);
            // 100 kt is 51.444 m/s, so the 17.9 km leg takes about 17 900 / 51.444 ≈ 348 s.
            Assert.Equal(north.Distance.Metres / 51.444, north.LegTime.TotalSeconds, 0);
            Assert.Equal(north.LegTime + east.LegTime, briefing.RouteTime);
            // 30 l/h for the whole time, and the start fuel on the first leg only
            Assert.Equal(30 * briefing.RouteTime.TotalHours + 5, briefing.Fuel.Litres, 2);
            // The second leg burns only the hourly rate, without the start fuel.
            Assert.Equal(30 * east.LegTime.TotalHours, east.FuelConsumed.Litres, 2);
            // worked back from the arrival at the last waypoint
            Assert.Equal(new DateTime(2024, 6, 1, 12, 0, 0) - briefing.RouteTime, briefing.DepartureTime);
            // The second leg starts when the first leg's time has passed since departure.
            Assert.Equal(briefing.DepartureTime + north.LegTime, east.FromWaypointDepartTime);
            Assert.Equal("PERTH", briefing.Airfields.Single().Name);
            Assert.Equal("PTH", briefing.Navaids.Single().Identifier);
        }

        [Fact]
        public void ARouteOfOneWaypointHasNoLegsAndNoTime()
        {
            var route = new Route();
            route.Add(new Waypoint(56.439, -3.372, Distance.Zero));

            var briefing = RouteBriefingData.Generate(route, new Garvelin.RoutePlan.Aircraft(), null, null, Distance.FromMeters(3000),
                new DateTime(2024, 6, 1, 12, 0, 0));

            // A single waypoint produces an empty leg list rather than an error, even with a
            // default aircraft.
            Assert.Empty(briefing.LegData);
            Assert.Equal(TimeSpan.Zero, briefing.RouteTime);
        }

        [Fact]
        public void AWesterlyWindTurnsTheHeadingIntoItAndChangesTimesAndFuel()
        {
            var calm = Brief(null);
            // A wind from 270° at 20 kt blows across the northern leg and along the eastern one.
            var briefing = Brief(new WindVelocity(new Bearing(270), new Speed(20, SpeedUnit.Knots)));

            var north = briefing.LegData[0];
            var east = briefing.LegData[1];
            // crosswind from the left on the northern leg: 11.5 degrees into it, 98 kt over the ground
            Assert.Equal(360 - 11.54, north.RequiredHeading.Degrees, 1);
            Assert.Equal(97.98, north.Groundspeed.Knots, 1);
            // tailwind on the eastern leg
            Assert.Equal(120, east.Groundspeed.Knots, 0);
            Assert.True(north.LegTime > calm.LegData[0].LegTime);
            // 120 kt is 120 × 0.514444 ≈ 61.73 m/s.
            Assert.Equal(east.Distance.Metres / (120 * 0.514444), east.LegTime.TotalSeconds, 0);
            Assert.Equal(30 * briefing.RouteTime.TotalHours + 5, briefing.Fuel.Litres, 2);
            // The eastern leg is about 17% quicker while the northern leg is only about 2% slower,
            // so the total fuel drops.
            Assert.True(briefing.Fuel.Litres < calm.Fuel.Litres);
        }
    }
}
