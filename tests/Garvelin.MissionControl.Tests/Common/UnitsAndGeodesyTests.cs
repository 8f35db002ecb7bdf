/*
 * Checks the common value types against worked figures: distance, speed, volume and weight
 * conversions, fuel weight from density, and the fuel list's text. It also checks great-circle
 * distance and bearing, parsing of decimal and degrees-minutes-seconds positions, and routes:
 * their legs, total distance, antimeridian detection and insert notifications.
 */
using System;
using Garvelin.Components.Common;
using Xunit;

namespace Garvelin.MissionControl.Tests.Common
{
    public class UnitsAndGeodesyTests
    {
        [Fact]
        public void UnitsConvertBetweenTheirUnits()
        {
            // 1000 feet times 0.3048 gives 304.8 metres. 1 nautical mile is 1852 metres.
            Assert.Equal(304.8f, new Distance(1000, DistanceUnit.Feet).Metres, 1);
            Assert.Equal(1852f, new Distance(1, DistanceUnit.NauticalMiles).Metres, 0);
            Assert.Equal(100f, new Speed(100, SpeedUnit.Knots).Knots, 2);
            // 10 US gallons at about 3.785 litres each gives 37.85 litres, and 100 kg at about
            // 2.2046 pounds per kg gives 220.46 pounds.
            Assert.Equal(37.85f, new Volume(10, VolumeUnit.USGallons).Litres, 2);
            Assert.Equal(220.46f, new Weight(100, WeightUnit.Kilograms).GetValue(WeightUnit.PoundsUS), 1);
            Assert.Equal(100f, new Weight(220.46226f, WeightUnit.PoundsUS).Kgs, 2);
        }

        [Fact]
        public void FuelWeightFollowsItsDensity()
        {
            var avtur = new Fuel(FuelType.Avtur, Volume.FromLitres(100));
            // 100 litres weighing 81 kg puts Avtur at 0.81 kg per litre. Going back, 81 kg gives
            // 100 litres.
            Assert.Equal(81f, avtur.Weight.Kgs, 2);

            var back = new Fuel(new Weight(81, WeightUnit.Kilograms), FuelType.Avtur);
            Assert.Equal(100f, back.Volume.Litres, 1);
        }

        [Fact]
        public void FuelListNamesAvgasAndMogasButLeavesOutJetFuel()
        {
            var fuels = new FuelCollection { new Fuel(FuelType.Avgas100LL, false), new Fuel(FuelType.Mogas, false), new Fuel(FuelType.JetFuel, false) };

            // The names are joined with a comma and a space in list order, and the jet fuel entry
            // is left out of the text.
            Assert.Equal("Avgas100LL, Mogas", fuels.ToString());
        }

        [Fact]
        public void BearingAndDistanceBetweenLocations()
        {
            var london = new Location(51.5074, -0.1278);
            var paris = new Location(48.8566, 2.3522);

            // Distances are compared in whole kilometres and bearings in whole degrees.
            Assert.Equal(343.5f, CalculationService.DistanceBetween(london, paris).Metres / 1000f, 0);
            Assert.Equal(148.1f, CalculationService.GetBearing(london, paris).Degrees, 0);

            // At the equator one nautical mile spans one minute of arc, so 60 nautical miles due
            // east reach 1 degree of longitude.
            var east = CalculationService.PointAtBearingFrom(new Location(0, 0), Bearing.East, new Distance(60, DistanceUnit.NauticalMiles));
            Assert.Equal(0.0, east.Latitude, 6);
            Assert.Equal(1.0, east.Longitude, 2);
        }

        [Fact]
        public void LocationParsesDecimalAndSexagesimalText()
        {
            var decimalDegrees = Location.Parse("51.5N, 0.12W");
            Assert.Equal(51.5, decimalDegrees.Latitude, 6);
            Assert.Equal(-0.12, decimalDegrees.Longitude, 6);

            // The packed form is degrees, minutes and seconds. 051°30'00" is 51.5, and 000°07'30"
            // is 0.125, which W makes negative.
            var packed = Location.Parse("0513000N0000730W");
            Assert.Equal(51.5, packed.Latitude, 6);
            Assert.Equal(-0.125, packed.Longitude, 6);

            var signed = Location.Parse("0513000N-0000730");
            Assert.Equal(-0.125, signed.Longitude, 6);
        }

        [Fact]
        public void APointParsedFromDecimalTextHoldsLongitudeInXLikeOneParsedFromDegreesMinutesSeconds()
        {
            // X carries longitude and Y latitude whichever text form is parsed, and S and W make
            // the values negative.
            var fromDecimal = PrecisionPoint.FromDMS("S51.5 W0.125");
            Assert.Equal(-0.125, fromDecimal.X, 6);
            Assert.Equal(-51.5, fromDecimal.Y, 6);

            var fromDms = PrecisionPoint.FromDMS("513000S0000730W");
            Assert.Equal(fromDms.X, fromDecimal.X, 6);
            Assert.Equal(fromDms.Y, fromDecimal.Y, 6);
        }

        [Fact]
        public void RouteHasOneLegPerWaypointPairAndSumsThem()
        {
            var route = new Route();
            route.Add(new Waypoint(new Location(0, 0)));
            route.Add(new Waypoint(new Location(0, 1)));
            route.Add(new Waypoint(new Location(1, 1)));

            var legs = route.GetLegs();
            // Three waypoints give two legs. Leg 1 ends at the third waypoint.
            Assert.Equal(2, legs.Count);
            Assert.Equal(1, legs[1].Index);
            Assert.Same(route[2], legs[1].End);

            float expected = CalculationService.DistanceBetween(route[0].Location, route[1].Location).Metres
                + CalculationService.DistanceBetween(route[1].Location, route[2].Location).Metres;
            Assert.Equal(expected, route.CalculateDistance().Metres, 0);
            // Each leg spans one degree, about 111.2 km, so the route totals about 222.4 km.
            Assert.Equal(222.4f, route.CalculateDistance().Metres / 1000f, 0);
        }

        [Fact]
        public void RouteAcrossTheAntimeridianIsSeenAsCrossing()
        {
            var route = new Route();
            route.Add(new Waypoint(new Location(0, 179)));
            route.Add(new Waypoint(new Location(0, -179)));
            // 179 to -179 counts as crossing, while 179 to 170 does not.
            Assert.True(route.DoesCross180);

            route.RemoveAt(1);
            route.Add(new Waypoint(new Location(0, 170)));
            Assert.False(route.DoesCross180);
        }

        [Fact]
        public void AWaypointInsertedAfterAnotherIsAnnouncedOnce()
        {
            var route = new Route();
            route.Add(new Waypoint(new Location(0, 0)));
            route.Add(new Waypoint(new Location(0, 1)));
            int inserted = 0;
            route.WaypointInserted += (s, e) => inserted++;

            var middle = new Waypoint(new Location(0, 0.5));
            route.InsertAfter(0, middle);
            Assert.Same(middle, route[1]);
            Assert.Equal(1, inserted);

            // Inserting after index 2, the last waypoint, appends a fourth one and raises a second
            // notification.
            route.InsertAfter(2, new Waypoint(new Location(0, 2)));
            Assert.Equal(4, route.Count);
            Assert.Equal(2, inserted);
        }
    }
}
