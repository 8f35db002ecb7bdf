/*
 * Arc primitives that expand a circular arc into points every 5 degrees around a centre, at a
 * fixed radius in nautical miles. ArcFromTo carries its own start and end. ArcTo starts at the
 * last location already in the list, and ArcToOrigin runs from that last location back towards the
 * first, so both depend on the primitives appended before them. Each constructor parses its
 * strings and sets IsValid, and AddLocations adds nothing for an invalid arc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams.NotamParserV2
{
    

    public class ArcFromTo : NotamShapePrimative
    {


        #region Properties

        public float Radius { get; set; }
        public Location Centre { get; set; }
        public Location From { get; set; }
        public Location To { get; set; }

        public bool Clockwise { get; set; }

        #endregion

        /// <summary>
        /// Clockwise is true only when the direction text matches and has no ANTI or COUNTER
        /// prefix, so text with no CLOCKWISE word counts as anticlockwise. A radius that
        /// Single.Parse rejects throws inside the try and leaves IsValid false.
        /// </summary>
        public ArcFromTo(string direction, string radius, string centre, string from, string to)
        {
            var m = _directionRegex.Match(direction);
            Clockwise = m.Success && String.IsNullOrEmpty(m.Groups[1].Value);
            try
            {
                Radius = Single.Parse(radius);
                Centre = ParseLocation(centre);
                From = ParseLocation(from);
                To = ParseLocation(to);
                IsValid = (Centre != null && From != null && To != null);
            }
            catch (Exception)
            {
                IsValid = false;
            }
        }

        #region Methods

        public override void AddLocations(List<Location> currentLocations)
        {
            if (IsValid && currentLocations != null)
            {
                // Bearings run from the centre to each end. The sweep is end minus start for
                // clockwise and start minus end otherwise, so the loop walks in the arc's own
                // direction.
                var fromBearing = CalculationService.GetBearing(Centre, From);
                var toBearing = CalculationService.GetBearing(Centre, To);
                Bearing bearingSum;
                if (Clockwise)
                    bearingSum = toBearing - fromBearing;
                else
                    bearingSum = fromBearing - toBearing;

                currentLocations.Add(From);
                // The loop steps 5 degrees at a time from the start bearing while still below the
                // sweep. A 30-degree clockwise sweep from 10 gives points at 15, 20, 25, 30 and
                // 35, followed by To. A sweep of 5 degrees or less adds only From and To.
                for (float i = 5; i < bearingSum.Degrees; i += 5)
                {
                    // Intermediate points sit exactly Radius from Centre, whereas From and To are
                    // the parsed coordinates themselves.
                    var point = CalculationService.PointAtBearingFrom(Centre,
                        Bearing.FromDegrees(fromBearing.Degrees + (Clockwise ? i : -i)),
                        new Distance(Radius, DistanceUnit.NauticalMiles));
                    currentLocations.Add(point);
                }
                currentLocations.Add(To);
            }
        }

        #endregion
        public override string ToString()
        {
            var directionStr = Clockwise ? "Clockwise" : "Anti-clockwise";


            return $"Arc: {directionStr} Arc Radius {Radius} Centre {Centre.Latitude}, {Centre.Longitude} From {From.Latitude}, {From.Longitude} To {To.Latitude}, {To.Longitude}";
        }
    }

    public class ArcTo : NotamShapePrimative
    {


        #region Properties

        public float Radius { get; set; }
        public Location Centre { get; set; }
        public Location To { get; set; }

        public bool Clockwise { get; set; }

        #endregion

        public ArcTo(string direction, string radius, string centre, string to)
        {
            var m = _directionRegex.Match(direction);
            // Same direction rule as ArcFromTo. There is no start point to parse, because the arc
            // begins wherever the outline currently ends.
            Clockwise = m.Success && String.IsNullOrEmpty(m.Groups[1].Value);
            try
            {
                Radius = Single.Parse(radius);
                Centre = ParseLocation(centre);
                To = ParseLocation(to);
                IsValid = (Centre != null && To != null);
            }
            catch
            {
                IsValid = false;
            }
        }

        #region Methods

        public override void AddLocations(List<Location> currentLocations)
        {
            // With no earlier location there is no start, so nothing is added.
            if (IsValid && currentLocations != null && currentLocations.Count > 0)
            {
                var from = currentLocations.Last();
                var fromBearing = CalculationService.GetBearing(Centre, from);
                var toBearing = CalculationService.GetBearing(Centre, To);
                Bearing bearingSum;
                if (Clockwise)
                    bearingSum = toBearing - fromBearing;
                else
                    bearingSum = fromBearing - toBearing;

                for (float i = 5; i < bearingSum.Degrees; i += 5)
                {
                    var point = CalculationService.PointAtBearingFrom(Centre,
                        Bearing.FromDegrees(fromBearing.Degrees + (Clockwise ? i : -i)),
                        new Distance(Radius, DistanceUnit.NauticalMiles));
                    currentLocations.Add(point);
                }
                // The start is not added again, because it is already the last location in the
                // list.
                currentLocations.Add(To);
            }
        }

        #endregion

        public override string ToString()
        {
            var directionStr = Clockwise ? "Clockwise" : "Anti-clockwise";

            return $"Arc: {directionStr} Arc Radius {Radius} Centre {Centre.Latitude}, {Centre.Longitude} From current position To {To.Latitude}, {To.Longitude}";
        }
    }

    public class ArcToOrigin : NotamShapePrimative
    {


        #region Properties

        public float Radius { get; set; }
        public Location Centre { get; set; }
        public bool Clockwise { get; set; }

        #endregion

        public ArcToOrigin(string direction, string radius, string centre)
        {
            var m = _directionRegex.Match(direction);
            // Same direction rule as the other arcs. Only the centre is parsed, since both ends
            // come from the location list at AddLocations time.
            Clockwise = m.Success && String.IsNullOrEmpty(m.Groups[1].Value);
            try
            {
                Radius = Single.Parse(radius);
                Centre = ParseLocation(centre);
                IsValid = (Centre != null);
            }
            catch
            {
                IsValid = false;
            }
        }

        #region Methods

        public override void AddLocations(List<Location> currentLocations)
        {
            // At least two locations are needed, because the arc runs from the last one back to
            // the first.
            if (IsValid && currentLocations != null && currentLocations.Count > 1)
            {
                var from = currentLocations.Last();
                var to = currentLocations.First();
                var fromBearing = CalculationService.GetBearing(Centre, from);
                var toBearing = CalculationService.GetBearing(Centre, to);
                Bearing bearingSum;
                if (Clockwise)
                    bearingSum = toBearing - fromBearing;
                else
                    bearingSum = fromBearing - toBearing;

                // Only intermediate points are added here. The first location is not appended
                // again, and GetNotamShape adds it back only when its close flag is set.
                for (float i = 5; i < bearingSum.Degrees; i += 5)
                {
                    var point = CalculationService.PointAtBearingFrom(Centre,
                        Bearing.FromDegrees(fromBearing.Degrees + (Clockwise ? i : -i)),
                        new Distance(Radius, DistanceUnit.NauticalMiles));
                    currentLocations.Add(point);
                }
            }
        }
        public override string ToString()
        {
            var directionStr = Clockwise ? "Clockwise" : "Anti-clockwise";

            return $"Arc: {directionStr} Arc Radius {Radius} Centre {Centre.Latitude}, {Centre.Longitude} From current position To origin";
        }

        #endregion
    }
}
