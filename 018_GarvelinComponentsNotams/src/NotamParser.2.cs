/*
 * Finds a polygon outline, as an array of Location values, in free NOTAM text by trying a fixed
 * series of patterns and returning the first that yields points. GetNotamShape first looks for an
 * explicit limits list of coordinates and circular arcs. It then looks for degree-minute-second
 * pairs anywhere, then for pairs with fractional seconds, then for a ROUTING block that is widened
 * into a corridor. Last come danger-area names, resolved through the supplied getter and merged
 * into one outline. Static helpers turn regex matches into coordinates and do the planar geometry;
 * null means no strategy matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams
{
    public class NotamParser : INotamShapeParser
    {
        /// <summary>
        /// Regex for matching lat/lon values, e.g. "500100N  0043921E"
        /// </summary>
        private const string LAT_LON_PATTERN = "\\d{6}[NS]\\s+\\d{7}[EW]";
        /// <summary>
        /// Unanchored, so Matches finds every DDMMSS[NS] DDDMMSS[EW] pair anywhere in the text; \s*
        /// also accepts pairs written with no space between them.
        /// </summary>
        private readonly Regex _multiLocationMatchRegex;
        /// <summary>
        /// Same layout with a two-digit fraction after the seconds; since the plain regex needs N
        /// or S straight after six digits, text like 500100.50N only matches here.
        /// </summary>
        private readonly Regex _multiLocationMatchRegexDecimal;
        private readonly Regex _locationMatchRegex;
        private readonly Regex _limitsMatchRegex;
        private readonly Regex _arcRegex;
        private readonly Regex _routingRegex;
        private readonly Regex _routingWaypointsRegex;
        private readonly Regex _dangerAreaRegex;
        /// <summary>
        /// Maps a danger-area name such as EG D030(B) to its outline; a null or empty list means
        /// the area is skipped.
        /// </summary>
        private Func<string, List<Location>> _dangerAreaShapeGetter;

        public NotamParser(Func<string, List<Location>> dangerAreaShapeGetter)
        {
            _dangerAreaShapeGetter = dangerAreaShapeGetter;
            _multiLocationMatchRegex = new Regex("(\\d{2})(\\d{2})(\\d{2})([NS])\\s*(\\d{3})(\\d{2})(\\d{2})([EW])", RegexOptions.Compiled);
            _multiLocationMatchRegexDecimal = new Regex("(\\d{2})(\\d{2})(\\d{2})(\\.\\d{2})([NS])\\s*(\\d{3})(\\d{2})(\\d{2})(\\.\\d{2})([EW])", RegexOptions.Compiled);
            _locationMatchRegex = new Regex("\\A(\\d{2})(\\d{2})(\\d{2})([NS])\\s*(\\d{3})(\\d{2})(\\d{2})([EW])\\Z", RegexOptions.Compiled); //Use \A & \Z in this one to make sure the match occurs at start/end of a string
            // Group 1 runs from the first character after the heading to the last seven-digit
            // longitude; since . stops at a newline, the capture stays on the heading's line.
            _limitsMatchRegex = new Regex("VERTICAL AND LATERAL LIMITS AS FOLLOWS:\\s*(.+\\s\\d{7}[EW])", RegexOptions.Compiled);
            // Groups used later: 1 arc start, 2 CLOCKWISE or ANTICLOCKWISE, 4 radius in nautical
            // miles, 7 centre, 8 arc end; groups 3, 5 and 6 are inner captures of those parts.
            _arcRegex = new Regex(
                "(\\d{6}[NS]\\s+\\d{7}[EW])\\s+" +
                "THENCE\\s+((ANTI)?CLOCKWISE)\\s+" +
                "BY\\s+THE\\s+ARC\\s+OF\\s+A\\s+CIRCLE\\s+RADIUS\\s+" +
                "(\\d+(\\.\\d+)?)" + //Either whole or decimal number with optional decimals
                "\\s*NM\\s+CENT(RE|ER)D\\s+ON\\s+" +
                "(\\d{6}[NS]\\s+\\d{7}[EW])\\s+TO\\s+" +
                "(\\d{6}[NS]\\s+\\d{7}[EW])",
                RegexOptions.Compiled);
            // Group 1 starts at a four-digit latitude and five-digit longitude and ends at a
            // four-digit time followed by HR; the text class includes whitespace, so the block can
            // run over several lines.
            _routingRegex = new Regex(@"ROUTING:\s((\d{4}[NS]\s+\d{5}[EW])\s+[\w\s\(\)\.]+\s*(\d{4})\s+HR[\s\n]+)", RegexOptions.Compiled);
            // Per waypoint: groups 1 to 3 are latitude degrees, minutes and hemisphere, groups 4
            // to 6 the same for longitude; four digits before HR must follow on the line.
            _routingWaypointsRegex = new Regex(@"(\d{2})(\d{2})([NS])\s+(\d{3})(\d{2})([EW])\s+.+(\d{4})\s+HR", RegexOptions.Compiled);
            // Matches two word characters plus a letter and two or three digits, or AREA plus a
            // letter and three digits, each with an optional parenthesised suffix, bounded by
            // whitespace or the text ends; group 1 is the name.
            _dangerAreaRegex = new Regex(@"(?:\A|\s)(((\w{2}(\s+|-+)\w\d{2,3})|(AREA\s+\w\d{3}))\(?\w?\)?)(?=\Z|\s)"); //The regex group is for e.g. EG D030(B)
        }

        /// <summary>
        /// A later strategy runs only if every earlier region below produced nothing.
        /// </summary>
        public Location[] GetNotamShape(string notamText)
        {
            #region Match normal shapes
            //First search for normal shapes
            Match limitsMatch = _limitsMatchRegex.Match(notamText);
            if (limitsMatch.Success)
            {
                string limitsMatchText = limitsMatch.Groups[1].Value;
                Console.WriteLine(limitsMatchText);
                // Splits on either a whole arc clause or a hyphen with optional spaces. Because
                // the arc alternative is a capture group, Regex.Split keeps each arc clause as its
                // own token, so 'A - B THENCE ... TO C - D' gives A, an empty token, the arc
                // clause from B to C, an empty token, then D.
                string[] splitTokens = Regex.Split(limitsMatchText, @"\s*(" + LAT_LON_PATTERN + @"\s+THENCE\s+\w*?CLOCKWISE\s+BY\s+THE\s+ARC\s+OF\s+A\s+CIRCLE\s+RADIUS\s+\d+\.\d+?\s*NM\s+CENTRED\s+ON\s+" + LAT_LON_PATTERN + @"\s+TO\s+" + LAT_LON_PATTERN + @")\s*|\s*-\s*");
                // With no separator the array has one element, and control falls through to the
                // pattern searches below.
                if (splitTokens.Length > 1)
                {
                    List<Location> shapeResult = new List<Location>(splitTokens.Length);

                    for (int i = 0; i < splitTokens.Length; i++)
                    {
                        // Each token is a single coordinate, a captured arc clause, or empty or
                        // other text; the last kind matches neither regex and adds nothing.
                        string token = splitTokens[i].Trim();
                        Match match = _locationMatchRegex.Match(token);
                        if (match.Success)
                        {
                            shapeResult.Add(DegMinSecMatchToLocation(match));
                        }
                        else
                        {
                            match = _arcRegex.Match(token);
                            if (match.Success)
                            {
                                // Anything other than ANTICLOCKWISE in group 2 is treated as
                                // clockwise.
                                bool anticlockwise = match.Groups[2].Value == "ANTICLOCKWISE";
                                Distance r = new Distance(float.Parse(match.Groups[4].Value), DistanceUnit.NauticalMiles);
                                Location centre = DegMinSecMatchToLocation(_locationMatchRegex.Match(match.Groups[7].Value));
                                Location arcStart = DegMinSecMatchToLocation(_locationMatchRegex.Match(match.Groups[1].Value));
                                Location arcEnd = DegMinSecMatchToLocation(_locationMatchRegex.Match(match.Groups[8].Value));

                                Bearing bearingStart = CalculationService.GetBearing(centre, arcStart);
                                double bearingEndDegrees = CalculationService.GetBearing(centre, arcEnd).Degrees;
                                // Sweep from start to end in the arc's direction, folded into [0,
                                // 360) by the double modulo. Example: start 350°, end 10°,
                                // clockwise: (10 − 350) % 360 = −340, +360 = 20, % 360 = 20;
                                // anticlockwise gives 340.
                                double bearingDifference = ((anticlockwise ? bearingStart.Degrees - bearingEndDegrees : bearingEndDegrees - bearingStart.Degrees) % 360 + 360) % 360;

                                shapeResult.Add(arcStart);
                                // Adds one point every 5° strictly inside the sweep, then the
                                // exact end; for the 20° example that is start, points at 355°, 0°
                                // and 5°, then end. A zero sweep adds only start and end.
                                for (float bearingDegrees = 5f; bearingDegrees < bearingDifference; bearingDegrees += 5f)
                                {
                                    Location arcPoint = CalculationService.PointAtBearingFrom(centre, Bearing.FromDegrees(bearingStart.Degrees + (anticlockwise ? -bearingDegrees : bearingDegrees)), r);
                                    shapeResult.Add(arcPoint);
                                }
                                shapeResult.Add(arcEnd);
                            }
                        }
                    }

                    // Returned even when no token parsed, giving an empty array instead of trying
                    // the later strategies.
                    return shapeResult.ToArray();
                }
            }
            #endregion
            #region Default to normal shape if single '-' is found

            // Every DMS pair in the whole text becomes a vertex in text order, with no arcs.
            var multiLocationMatches = _multiLocationMatchRegex.Matches(notamText);
            if (multiLocationMatches.Count > 0)
            {
                Location[] locs = new Location[multiLocationMatches.Count];
                for (int i = 0; i < multiLocationMatches.Count; i++)
                {
                    Match match = multiLocationMatches[i];
                    locs[i] = DegMinSecMatchToLocation(match);
                }
                return locs;
            }

            #endregion
            #region Default to decimal normal shape if no other shapes found
            var multiLocationMatchesDecimal = _multiLocationMatchRegexDecimal.Matches(notamText);
            if (multiLocationMatchesDecimal.Count > 0)
            {
                Location[] locs = new Location[multiLocationMatchesDecimal.Count];
                for (int i = 0; i < multiLocationMatchesDecimal.Count; i++)
                {
                    Match match = multiLocationMatchesDecimal[i];
                    locs[i] = DegMinSecDecimalMatchToLocation(match);
                }
                return locs;
            }
            #endregion

            #region Return null if no shapes found
            //Special shapes:
            //1. Routes
            Match routingMatch = _routingRegex.Match(notamText);
            if (routingMatch.Success)
            {
                // Waypoints are read only from the captured ROUTING block, so coordinates
                // elsewhere in the text are ignored.
                var waypointMatches = _routingWaypointsRegex.Matches(routingMatch.Groups[1].Value);
                Location[] waypoints = new Location[waypointMatches.Count];
                for (int i = 0; i < waypointMatches.Count; i++)
                {
                    waypoints[i] = DegMinMatchToLocation(waypointMatches[i]);
                }
                // Fewer than two waypoints returns null from here, which skips the danger-area
                // search.
                return RouteToThickRoute(waypoints);
            }
            //2. Danger areas
            var dangerAreaMatches = _dangerAreaRegex.Matches(notamText);
            var dangerAreas = new List<string>(dangerAreaMatches.Count);
            foreach(Match match in dangerAreaMatches)
            {
                // AREA is rewritten to EG, so AREA D123 is looked up as EG D123.
                dangerAreas.Add(match.Groups[1].Value.Replace("AREA","EG"));
            }
            // Drops repeated names by string equality so each area is looked up once.
            dangerAreas = dangerAreas.Distinct((a, b) => a == b).ToList();
            var polygons = new List<List<Location>>(dangerAreaMatches.Count);
            for (int i = 0; i < dangerAreas.Count; i++)
            {
                string dangerArea = dangerAreas[i];
                
                // The returned lists are kept by reference and may be reversed and merged by
                // CombineShapes.
                var shape = _dangerAreaShapeGetter.Invoke(dangerArea);
                if (shape != null && shape.Count > 0)
                {
                    polygons.Add(shape);
                }
            }
            // With no resolved area, control reaches the final null.
            if (polygons.Count == 1)
            {
                return polygons[0].ToArray();
            }
            else if (polygons.Count > 1)
            {
                return CombineShapes(polygons).ToArray();
            }
            #endregion
            return null;
        }

        /// <summary>
        /// Winding label from FindInsideEdgeDirection; CombineShapes reverses Right shapes so the
        /// merged inputs share one winding.
        /// </summary>
        public enum EdgeLabel { Left, Right }

        /// <summary>
        /// Merges several outlines into one list and consumes its input: lists labelled Right are
        /// reversed in place, and the outer list shrinks until only the result remains. Each pass
        /// joins shapes[0] with one other shape, so n shapes take n − 1 passes. An empty outer list
        /// fails at shapes[0].
        /// </summary>
        private List<Location> CombineShapes(List<List<Location>> shapes)
        {
            for (int outsideShapeIndex = 0; outsideShapeIndex < shapes.Count; outsideShapeIndex++)
            {
                List<Location> outsideShape = shapes[outsideShapeIndex];
                if(FindInsideEdgeDirection(outsideShape) == EdgeLabel.Right)
                {
                    outsideShape.Reverse();
                }
            }
            List<int> intersectFirstMatches = new List<int>(2);
            List<int> intersectSecondMatches = new List<int>(2);
            while (shapes.Count > 1)
            {
                List<Location> firstShape = shapes[0];
                List<Location> secondShape;
                int nextShapeCounter = 1;
                while (true)
                {
                    secondShape = shapes[nextShapeCounter];
                    for (int index = 0; index < firstShape.Count; index++)
                    {
                        for (int secondShapeIndex = 0; secondShapeIndex < secondShape.Count; secondShapeIndex++)
                        {
                            Location firstShapeLocation = firstShape[index];
                            Location secondShapeLocation = secondShape[secondShapeIndex];
                            // Every shared vertex pair is collected, but only the first one, the
                            // lowest index in firstShape, is used below.
                            if (LocationsMatch(firstShapeLocation, secondShapeLocation))
                            {
                                intersectFirstMatches.Add(index);
                                intersectSecondMatches.Add(secondShapeIndex);
                            }
                        }
                    }
                    // Stops at the first shape sharing any vertex with the first shape. If none
                    // shares one, the last shape tried is appended after the first.
                    if (intersectFirstMatches.Count > 0) break;
                    if (++nextShapeCounter >= shapes.Count) break;
                }
                List<Location> combinedShape = new List<Location>(firstShape.Count + secondShape.Count);
                // Joins at the first shared vertex: walk firstShape all the way round starting
                // there, then secondShape all the way round starting at its copy. Example: first
                // [A,B,C,D] and second [P,C,Q] sharing C give C,D,A,B,C,Q,P.
                if (intersectFirstMatches.Count > 0)
                {
                    for (int index = intersectFirstMatches[0]; index < firstShape.Count; index++)
                    {
                        combinedShape.Add(firstShape[index]);
                    }
                    for (int index = 0; index < intersectFirstMatches[0]; index++)
                    {
                        combinedShape.Add(firstShape[index]);
                    }

                    for (int index = intersectSecondMatches[0]; index < secondShape.Count; index++)
                    {
                        combinedShape.Add(secondShape[index]);
                    }
                    for (int index = 0; index < intersectSecondMatches[0]; index++)
                    {
                        combinedShape.Add(secondShape[index]);
                    }
                }
                else
                {
                    // With no shared vertex the two vertex lists are simply concatenated.
                    for (var index = 0; index < firstShape.Count; index++)
                    {
                        combinedShape.Add(firstShape[index]);
                    }
                    for (var index = 0; index < secondShape.Count; index++)
                    {
                        combinedShape.Add(secondShape[index]);
                    }
                }
                // Both inputs are removed before the merge is inserted, so index 0 again holds the
                // growing shape and the loop ends once one list is left.
                shapes.Remove(secondShape);
                shapes.Remove(firstShape);
                shapes.Insert(0, combinedShape);
                // Cleared so the next pass starts with no stale indices.
                intersectFirstMatches.Clear();
                intersectSecondMatches.Clear();
            }
            return shapes[0];
        }

        private static bool LocationsMatch(Location ap, Location bp)
        {
            // Two vertices count as the same when their X and Y each differ by less than 0.00003,
            // so shared borders that differ by rounding still join.
            return Math.Abs(((PrecisionPoint)ap).X - ((PrecisionPoint)bp).X) < 0.00003 && Math.Abs(((PrecisionPoint)ap).Y - ((PrecisionPoint)bp).Y) < 0.00003;
        }

        /// <summary>
        /// Labels the winding from the vertex with the smallest X and the angles of its two edges,
        /// each taken as π/2 minus atan2 and folded into [0, 2π). Example: (0,0),(1,0),(0,1):
        /// current (0,0), next (1,0) gives π/2, prev (0,1) gives 0; 0 − π/2 &lt; 0, so Left. The
        /// reverse order gives Right.
        /// </summary>
        private static EdgeLabel FindInsideEdgeDirection(List<Location> points)
        { //Presuming the shape is convex
            int smallestXIndex = FindSmallestXIndex(points);
            PrecisionPoint current = points[smallestXIndex];
            PrecisionPoint next = (smallestXIndex == points.Count - 1) ? points[0] : points[smallestXIndex + 1];
            PrecisionPoint prev = (smallestXIndex == 0) ? points[points.Count - 1] : points[smallestXIndex - 1];
            double prevAngle = (Math.PI / 2) - Math.Atan2(next.Y - current.Y, next.X - current.X);
            double nextAngle = (Math.PI / 2) - Math.Atan2(prev.Y - current.Y, prev.X - current.X);
            if (prevAngle < 0.0)
            {
                prevAngle += 2 * Math.PI;
            }
            if (nextAngle < 0.0)
            {
                nextAngle += 2 * Math.PI;
            }
            return ((nextAngle - prevAngle) >= 0.0) ? EdgeLabel.Right : EdgeLabel.Left;
        }

        private static double RadiansToDegrees(double radians)
        {
            return radians * 180 / Math.PI;
        }

        /// <summary>
        /// Ties keep the earliest index; points must hold at least one element or points[0] throws.
        /// </summary>
        private static int FindSmallestXIndex(List<Location> points)
        {
            double smallestX = ((PrecisionPoint)points[0]).X;
            int index = 0;
            for (int i = 1; i < points.Count; i++)
            {
                if(((PrecisionPoint)points[i]).X < smallestX)
                {
                    smallestX = ((PrecisionPoint)points[i]).X;
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Widens a polyline into a closed corridor 2.5 NM each side of the track. Each segment
        /// gets four offset corners: 0 and 1 on the +90° side at its start and end, 2 and 3 on the
        /// −90° side. The outline runs forward along the +90° side, caps the far end, and returns
        /// along the −90° side to corner 2 of the first segment.
        /// </summary>
        private static Location[] RouteToThickRoute(Location[] waypoints)
        {
            if (waypoints.Length < 2) return null;
            List<Location> result = new List<Location>(waypoints.Length * 2);
            //Initialize varibales and stuff
            Distance halfThick = new Distance(2.5f, DistanceUnit.NauticalMiles);
            Location[,] extendenSegments = new Location[waypoints.Length - 1, 4];
            Location previous = waypoints[0];
            for (int i = 1; i < waypoints.Length; i++)
            {
                Location current = waypoints[i];

                Bearing bearing = CalculationService.GetBearing(previous, current);
                extendenSegments[i - 1, 0] = CalculationService.PointAtBearingFrom(previous, bearing + Bearing.Degrees90, halfThick);
                extendenSegments[i - 1, 2] = CalculationService.PointAtBearingFrom(previous, bearing - Bearing.Degrees90, halfThick);
                extendenSegments[i - 1, 1] = CalculationService.PointAtBearingFrom(current, bearing + Bearing.Degrees90, halfThick);
                extendenSegments[i - 1, 3] = CalculationService.PointAtBearingFrom(current, bearing - Bearing.Degrees90, halfThick);

                previous = current;
            }


            Location intersect;
            // Adjacent offset edges are joined at their crossing point when one is found;
            // otherwise both endpoints are kept. Three waypoints thus give six to eight points.
            int segmentCount = extendenSegments.GetLength(0);
            result.Add(extendenSegments[0, 0]);
            for (int i = 1; i < segmentCount; i++)
            {
                intersect = FindPointOfIntersection(extendenSegments[i - 1, 0], extendenSegments[i - 1, 1], extendenSegments[i, 0], extendenSegments[i, 1]); //Top segment
                if ((object)intersect == null)
                {
                    //No intersection
                    result.Add(extendenSegments[i - 1, 1]);
                    result.Add(extendenSegments[i, 0]);
                }
                else
                {
                    result.Add(intersect);
                }
            }
            result.Add(extendenSegments[segmentCount - 1, 1]);
            result.Add(extendenSegments[segmentCount - 1, 3]);
            for (int i = segmentCount - 2; i >= 0; i--)
            {
                intersect = FindPointOfIntersection(extendenSegments[i + 1, 3], extendenSegments[i + 1, 2], extendenSegments[i, 3], extendenSegments[i, 2]); //Bottom segment
                if ((object)intersect == null)
                {
                    //No intersection
                    result.Add(extendenSegments[i + 1, 2]);
                    result.Add(extendenSegments[i, 3]);
                }
                else
                {
                    result.Add(intersect);
                }
            }
            result.Add(extendenSegments[0, 2]);
            return result.ToArray();
        }

        /// <summary>
        /// Treats both segments as lines y = m x + c with slopes from CalculationService.Gradient
        /// and solves x = (c1 − c2) / (m2 − m1). The point is accepted only if both lines give y
        /// within 0.00001 and it lies in the bounding box of the first segment. Parallel lines
        /// divide by zero, giving infinity or NaN, every comparison then fails, and null is
        /// returned.
        /// </summary>
        private static Location FindPointOfIntersection(Location l1a, Location l1b, Location l2a, Location l2b)
        { //From: https://mathworld.wolfram.com/Line-LineIntersection.html
            double gradientA = CalculationService.Gradient(l1a, l1b);
            double gradientB = CalculationService.Gradient(l2a, l2b);
            double c1 = ((PrecisionPoint)l1a).Y - gradientA * ((PrecisionPoint)l1a).X;
            double c2 = ((PrecisionPoint)l2a).Y - gradientB * ((PrecisionPoint)l2a).X;
            double gradientDifference = gradientB - gradientA;
            double intersectX = (c1 - c2) / (gradientDifference);
            double intersectYA = gradientA * intersectX + c1;
            double intersectYB = gradientB * intersectX + c2;
            const double EPSILON = 0.00001;
            double xBound1 = (((PrecisionPoint)l1a).X < ((PrecisionPoint)l1b).X) ? ((PrecisionPoint)l1a).X : ((PrecisionPoint)l1b).X;
            double xBound2 = (((PrecisionPoint)l1a).X < ((PrecisionPoint)l1b).X) ? ((PrecisionPoint)l1b).X : ((PrecisionPoint)l1a).X;
            double yBound1 = (((PrecisionPoint)l1a).Y < ((PrecisionPoint)l1b).Y) ? ((PrecisionPoint)l1a).Y : ((PrecisionPoint)l1b).Y;
            double yBound2 = (((PrecisionPoint)l1a).Y < ((PrecisionPoint)l1b).Y) ? ((PrecisionPoint)l1b).Y : ((PrecisionPoint)l1a).Y;
            if ((intersectYB - EPSILON < intersectYA) && (intersectYB + EPSILON > intersectYA))
            {
                if (intersectX >= xBound1 && intersectX <= xBound2 && intersectYA >= yBound1 && intersectYA <= yBound2)
                {
                    // Location takes Y first, then X, the same (lat, lon) order the converters
                    // below use.
                    return new Location(intersectYA, intersectX);
                }
            }
            return null;
        }

        /// <summary>
        /// Converts groups 1 to 4 (latitude degrees, minutes, seconds, N or S) and 5 to 8
        /// (longitude) to signed decimal degrees. Example: 500100N 0043921E gives 50 + 1/60 =
        /// 50.01667 and 4 + 39/60 + 21/3600 = 4.65583; S and W negate.
        /// </summary>
        private static Location DegMinSecMatchToLocation(Match match)
        {
            double lat = double.Parse(match.Groups[1].Value) + (double.Parse(match.Groups[2].Value) / 60);
            if (match.Groups[3].Value.Length > 0)
            {
                lat += double.Parse(match.Groups[3].Value) / 3600;
            }

            if (match.Groups[4].Value == "S")
            {
                lat *= -1;
            }

            double lon = double.Parse(match.Groups[5].Value) + (double.Parse(match.Groups[6].Value) / 60);
            if (match.Groups[7].Value.Length > 0)
            {
                lon += double.Parse(match.Groups[7].Value) / 3600;
            }

            if (match.Groups[8].Value == "W")
            {
                lon *= -1;
            }

            return new Location(lat, lon);
        }

        /// <summary>
        /// Adds the fraction groups 4 and 9 as further seconds; they keep their leading dot, so
        /// they are parsed with the invariant culture. Example: 500100.50N adds 0.50/3600 ≈
        /// 0.000139 to 50.01667.
        /// </summary>
        private static Location DegMinSecDecimalMatchToLocation(Match match)
        {
            double lat = double.Parse(match.Groups[1].Value) + (double.Parse(match.Groups[2].Value) / 60);
            if (match.Groups[3].Value.Length > 0)
            {
                lat += double.Parse(match.Groups[3].Value) / 3600;
            }
            if (match.Groups[4].Value.Length > 0)
            {
                lat += double.Parse(match.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture) / 3600;
            }

            if (match.Groups[5].Value == "S")
            {
                lat *= -1;
            }

            double lon = double.Parse(match.Groups[6].Value) + (double.Parse(match.Groups[7].Value) / 60);
            if (match.Groups[8].Value.Length > 0)
            {
                lon += double.Parse(match.Groups[8].Value) / 3600;
            }
            if (match.Groups[9].Value.Length > 0)
            {
                lon += double.Parse(match.Groups[9].Value, System.Globalization.CultureInfo.InvariantCulture) / 3600;
            }

            if (match.Groups[10].Value == "W")
            {
                lon *= -1;
            }

            return new Location(lat, lon);
        }

        /// <summary>
        /// For ROUTING waypoints without seconds: 5001N 00439W gives 50 + 1/60 = 50.01667 and −(4 +
        /// 39/60) = −4.65.
        /// </summary>
        private static Location DegMinMatchToLocation(Match match)
        {
            double lat = double.Parse(match.Groups[1].Value) + (double.Parse(match.Groups[2].Value) / 60);
            if (match.Groups[3].Value == "S")
            {
                lat *= -1;
            }

            double lon = double.Parse(match.Groups[4].Value) + (double.Parse(match.Groups[5].Value) / 60);
            if (match.Groups[6].Value == "W")
            {
                lon *= -1;
            }

            return new Location(lat, lon);
        }
    }
}
