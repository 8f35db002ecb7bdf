/*
 * Tests how the two NOTAM shape parsers turn coordinate text into a list of locations. The latest
 * parser reads an area bounded by points or by arcs. The original parser reads a lateral limits
 * block. Both look up a named danger area through the getter passed to the factory, and both give
 * null when no shape can be built. Corners are compared to four decimal places. Arc points are
 * checked by their distance from the centre in nautical miles, to one decimal.
 */
using System.Collections.Generic;
using System.Linq;
using Garvelin.Components.Common;
using Garvelin.Components.Notams;
using Xunit;

namespace Garvelin.MissionControl.Tests.Notams
{
    public class NotamShapeTests
    {
        /// <summary>
        /// Danger area getter that knows no names, for the tests whose text names none.
        /// </summary>
        private static List<Location> NoDangerAreas(string name) => null;

        /// <summary>
        /// Four decimal places, because minutes-and-seconds text gives repeating decimals such as
        /// 51.33333 for 51 degrees 20 minutes.
        /// </summary>
        private static void AssertAt(Location location, double latitude, double longitude)
        {
            Assert.Equal(latitude, location.Latitude, 4);
            Assert.Equal(longitude, location.Longitude, 4);
        }

        [Fact]
        public void PolygonComesFromTheBoundedAreaOrTheLimitsBlock()
        {
            var latest = NotamParserFactory.GetLatestParser(NoDangerAreas).GetNotamShape(
                "PARACHUTING WI AREA BOUNDED BY 513000N 0010000W - 513000N 0005000W - 512000N 0005000W - 512000N 0010000W SFC-FL150");

            // The latest parser closes the ring by repeating the first point, so four corners give
            // five locations. 513000N is 51 degrees 30 minutes, or 51.5, and 0005000W is 50
            // minutes west, about -0.83333.
            Assert.Equal(5, latest.Length);
            AssertAt(latest[0], 51.5, -1.0);
            AssertAt(latest[1], 51.5, -0.83333);
            AssertAt(latest[2], 51.33333, -0.83333);
            AssertAt(latest[3], 51.33333, -1.0);
            AssertAt(latest[4], 51.5, -1.0);

            var original = NotamParserFactory.GetOriginalParser(NoDangerAreas).GetNotamShape(
                "AIRSPACE RESERVATION. VERTICAL AND LATERAL LIMITS AS FOLLOWS: 513000N 0010000W - 513000N 0005000W - 512000N 0005000W - 512000N 0010000W");

            // The original parser returns the four corners without repeating the first one.
            Assert.Equal(4, original.Length);
            AssertAt(original[2], 51.33333, -0.83333);
        }

        [Fact]
        public void CircleComesFromTwoArcsAroundOneCentre()
        {
            var shape = NotamParserFactory.GetLatestParser(NoDangerAreas).GetNotamShape(
                "AREA BOUNDED BY 513000N 0010000W THENCE CLOCKWISE BY THE ARC OF A CIRCLE RADIUS 5NM CENTRED ON 512500N 0010000W TO 512000N 0010000W " +
                "THENCE CLOCKWISE BY THE ARC OF A CIRCLE RADIUS 5NM CENTRED ON 512500N 0010000W TO 513000N 0010000W");

            var centre = new Location(51 + 25.0 / 60, -1.0);
            // The two half-circle arcs yield 73 points in all, and the last one is back at the
            // starting point north of the centre.
            Assert.Equal(73, shape.Length);
            Assert.All(shape, point => Assert.Equal(5.0, CalculationService.DistanceBetween(centre, point).GetValue(DistanceUnit.NauticalMiles), 1));
            // the first arc runs clockwise through the east side, the second through the west
            Assert.True(shape[18].Longitude > -0.95);
            Assert.True(shape[54].Longitude < -1.05);
            AssertAt(shape.Last(), 51.5, -1.0);
        }

        [Fact]
        public void AnAnticlockwiseArcOfTheLimitsBlockRunsRoundTheOtherSide()
        {
            // from north of the centre anticlockwise to a point at 97.5 degrees: 262.5 degrees round
            var shape = NotamParserFactory.GetOriginalParser(NoDangerAreas).GetNotamShape(
                "AIRSPACE RESERVATION. VERTICAL AND LATERAL LIMITS AS FOLLOWS: 513000N 0010000W THENCE ANTICLOCKWISE BY THE ARC OF A CIRCLE RADIUS 5.0NM CENTRED ON 512500N 0010000W TO 512421N 0005203W");

            var centre = new Location(51 + 25.0 / 60, -1.0);
            Assert.Equal(54, shape.Length);
            // Every point lies 5 NM from the centre to one decimal, including the end point given
            // in the text: 39 seconds south of the centre is about 0.65 NM, and 7 minutes 57
            // seconds east is about 4.96 NM.
            Assert.All(shape, point => Assert.Equal(5.0, CalculationService.DistanceBetween(centre, point).GetValue(DistanceUnit.NauticalMiles), 1));
            // west, then south of the centre
            Assert.True(shape[18].Longitude < -1.05);
            Assert.True(shape[36].Latitude < 51.35);
        }

        [Fact]
        public void AnArcOfLessThanOneMileKeepsItsRadius()
        {
            var centre = new Location(51 + 25.0 / 60, -1.0);
            var fromTo = NotamParserFactory.GetLatestParser(NoDangerAreas).GetNotamShape(
                "AREA BOUNDED BY CLOCKWISE ARC OF A CIRCLE RADIUS 0.5NM CENTRED ON 512500N 0010000W FROM 512530N 0010000W TO 512430N 0010000W");
            var thence = NotamParserFactory.GetLatestParser(NoDangerAreas).GetNotamShape(
                "AREA BOUNDED BY 512530N 0010000W THENCE CLOCKWISE BY THE ARC OF A CIRCLE RADIUS 0.5NM CENTRED ON 512500N 0010000W TO 512430N 0010000W");

            // The 0.5 NM arc runs clockwise from 30 seconds north of the centre, which is 0.5 NM,
            // to 30 seconds south. It must be drawn with more than 30 points at that radius,
            // whether written as FROM...TO or after a starting point with THENCE.
            Assert.True(fromTo.Length > 30);
            Assert.All(fromTo, point => Assert.Equal(0.5, CalculationService.DistanceBetween(centre, point).GetValue(DistanceUnit.NauticalMiles), 1));
            Assert.True(thence.Length > 30);
            Assert.All(thence, point => Assert.Equal(0.5, CalculationService.DistanceBetween(centre, point).GetValue(DistanceUnit.NauticalMiles), 1));
        }

        [Fact]
        public void DangerAreaNamesResolveThroughTheShapeGetter()
        {
            var outline = new List<Location> { new Location(51, -1), new Location(51, 0), new Location(50, 0) };
            var asked = new List<string>();
            // Records each name it is asked for, and knows only EG D201.
            List<Location> getter(string name)
            {
                asked.Add(name);
                return name == "EG D201" ? outline : null;
            }

            var latest = NotamParserFactory.GetLatestParser(getter).GetNotamShape("DANGER AREA EG D201 ACTIVATED SFC-FL100");
            var original = NotamParserFactory.GetOriginalParser(getter).GetNotamShape("DANGER AREA EG D201 ACTIVE SFC-FL100");

            Assert.Equal(outline, latest);
            Assert.Equal(outline, original);
            // Each parser asks exactly once, using the name as written in the text, including its
            // space.
            Assert.Equal(new[] { "EG D201", "EG D201" }, asked);
        }

        [Fact]
        public void TextWithoutAUsableShapeGivesNull()
        {
            // One point has no seconds and another has 99 minutes and 99 seconds, so the whole
            // result is null rather than a ring made from the valid points.
            Assert.Null(NotamParserFactory.GetLatestParser(NoDangerAreas).GetNotamShape(
                "AREA BOUNDED BY 513000N 0010000W - 5130N 00050W - 999999N 0005000W"));
            // Text with neither coordinates nor a danger area gives null from both parsers.
            Assert.Null(NotamParserFactory.GetLatestParser(NoDangerAreas).GetNotamShape("RWY 09/27 CLSD DUE WIP"));
            Assert.Null(NotamParserFactory.GetOriginalParser(NoDangerAreas).GetNotamShape("RWY 09/27 CLSD DUE WIP"));
        }
    }
}
