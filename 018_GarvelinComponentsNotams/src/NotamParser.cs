/*
 * Turns the free text of a NOTAM into an outline of Location points by trying several readings in
 * a fixed order and returning the first that gives a result. It first reads a "VERTICAL AND
 * LATERAL LIMITS AS FOLLOWS:" block of points and arcs, expanding each arc every 5 degrees. Then
 * it tries coordinate pairs anywhere in the text, first with whole seconds and then with decimal
 * seconds. Next a ROUTING list is widened into a 2.5 NM corridor. Last, named danger areas are
 * fetched through the injected getter and merged into one ring. When none applies, the result is
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Components.Notams
{
	public class NotamParser : INotamShapeParser
	{
		private const string LAT_LON_PATTERN = @"\d{6}[NS]\s+\d{7}[EW]";
		private readonly Regex _multiLocationMatchRegex;
		private readonly Regex _multiLocationMatchRegexDecimal;
		private readonly Regex _locationMatchRegex;
		private readonly Regex _limitsMatchRegex;
		private readonly Regex _arcRegex;
		private readonly Regex _routingRegex;
		private readonly Regex _routingWaypointsRegex;
		private readonly Regex _dangerAreaRegex;
		/// <summary>
		/// Called with each danger-area name gathered from the text; a null or empty list it
		/// returns is ignored.
		/// </summary>
		private Func<string, List<Location>> _dangerAreaShapeGetter;

		public NotamParser(Func<string, List<Location>> dangerAreaShapeGetter)
		{
			_dangerAreaShapeGetter = dangerAreaShapeGetter;

			// Groups 1-8 are latitude degrees, minutes, seconds, N/S, then longitude degrees,
			// minutes, seconds, E/W, the layout DegMinSecMatchToLocation reads; the whitespace
			// between the halves is optional.
			_multiLocationMatchRegex = new Regex(
				@"(\d{2})(\d{2})(\d{2})([NS])\s*(\d{3})(\d{2})(\d{2})([EW])",
				RegexOptions.Compiled
			);
			// Same layout with the fractional seconds (".dd") as groups 4 and 9, which moves the
			// hemisphere letters to groups 5 and 10.
			_multiLocationMatchRegexDecimal = new Regex(
				@"(\d{2})(\d{2})(\d{2})(\.\d{2})([NS])\s*(\d{3})(\d{2})(\d{2})(\.\d{2})([EW])",
				RegexOptions.Compiled
			);
			// Anchored at both ends, so a split piece counts as a point only if it is nothing but
			// one coordinate pair.
			_locationMatchRegex = new Regex(
				@"\A(\d{2})(\d{2})(\d{2})([NS])\s*(\d{3})(\d{2})(\d{2})([EW])\Z",
				RegexOptions.Compiled
			);
			// Group 1 runs from after the header to the last seven-digit longitude on that line,
			// because .+ is greedy and does not cross line breaks.
			_limitsMatchRegex = new Regex(
				@"VERTICAL AND LATERAL LIMITS AS FOLLOWS:\s*(.+\s\d{7}[EW])",
				RegexOptions.Compiled
			);
			// Groups used later: 1 arc start, 2 direction (with optional ANTI), 4 radius in NM, 7
			// centre, 8 arc end.
			_arcRegex = new Regex(
				@"(\d{6}[NS]\s+\d{7}[EW])\s+THENCE\s+((ANTI)?CLOCKWISE)\s+BY\s+THE\s+ARC\s+OF\s+A\s+CIRCLE\s+RADIUS\s+(\d+(\.\d+)?)\s*NM\s+CENT(RE|ER)D\s+ON\s+(\d{6}[NS]\s+\d{7}[EW])\s+TO\s+(\d{6}[NS]\s+\d{7}[EW])",
				RegexOptions.Compiled
			);
			// Group 1 starts at the first waypoint; the greedy character class crosses line
			// breaks, so it stretches to the last "dddd HR" followed by whitespace that is
			// reachable through letters, digits, spaces, brackets and dots only.
			_routingRegex = new Regex(
				@"ROUTING:\s((\d{4}[NS]\s+\d{5}[EW])\s+[\w\s\(\)\.]+\s*(\d{4})\s+HR[\s\n]+)",
				RegexOptions.Compiled
			);
			// Waypoints here carry degrees and minutes only (DDMM N DDDMM E); groups 1-6 feed
			// DegMinMatchToLocation.
			_routingWaypointsRegex = new Regex(
				@"(\d{2})(\d{2})([NS])\s+(\d{3})(\d{2})([EW])\s+.+(\d{4})\s+HR",
				RegexOptions.Compiled
			);
			// Accepts two word characters, spaces or hyphens, then a letter with 2-3 digits, or
			// "AREA" plus a letter and three digits, optionally followed by a bracketed character;
			// whitespace or the text's edge must sit on both sides.
			_dangerAreaRegex = new Regex(
				@"(?:\A|\s)(((\w{2}(\s+|-+)\w\d{2,3})|(AREA\s+\w\d{3}))\(?\w?\)?)(?=\Z|\s)"
			);
		}

		public Location[] GetNotamShape(string notamText)
		{
			var limitsMatch = _limitsMatchRegex.Match(notamText);
			if (limitsMatch.Success)
			{
				var shapeText = limitsMatch.Groups[1].Value;
				Console.WriteLine(shapeText);

				// The arc clause is captured, so Regex.Split keeps it as its own element, while "
				// - " separators are dropped; where a separator sits right beside an arc, the
				// piece between them is empty.
				var matches = Regex.Split(shapeText, @"\s*(\d{6}[NS]\s+\d{7}[EW]\s+THENCE\s+\w*?CLOCKWISE\s+BY\s+THE\s+ARC\s+OF\s+A\s+CIRCLE\s+RADIUS\s+\d+\.\d+?\s*NM\s+CENTRED\s+ON\s+\d{6}[NS]\s+\d{7}[EW]\s+TO\s+\d{6}[NS]\s+\d{7}[EW])\s*|\s*-\s*");

				// A single element means no separator was found, so this reading is abandoned and
				// the coordinate scans below run instead.
				if (matches.Length > 1)
				{
					var matchLocations = new List<Location>(matches.Length);

					for (var i = 0; i < matches.Length; i++)
					{
						var matchPart = matches[i].Trim();

						// Pieces that match neither a lone point nor an arc, including the empty
						// ones, add nothing.
						var lineMatch = _locationMatchRegex.Match(matchPart);
						if (lineMatch.Success)
						{
							matchLocations.Add(DegMinSecMatchToLocation(lineMatch));
						}
						else
						{
							lineMatch = _arcRegex.Match(matchPart);
							if (lineMatch.Success)
							{
								var anticlockwise = lineMatch.Groups[2].Value == "ANTICLOCKWISE";
								var arcRadius = new Distance(float.Parse(lineMatch.Groups[4].Value), DistanceUnit.NauticalMiles);
								var arcStart = DegMinSecMatchToLocation(_locationMatchRegex.Match(lineMatch.Groups[1].Value));
								var arcEnd = DegMinSecMatchToLocation(_locationMatchRegex.Match(lineMatch.Groups[8].Value));
								var centre = DegMinSecMatchToLocation(_locationMatchRegex.Match(lineMatch.Groups[7].Value));

								var startBearing = CalculationService.GetBearing(centre, arcStart);
								var arcBearingSpan = CalculationService.GetBearing(centre, arcEnd) - startBearing;
								// Normalises the sweep into [0, 360) in the arc's own direction:
								// if the bearings differ by -340, a clockwise arc gives (-340 %
								// 360 + 360) % 360 = 20, and an anticlockwise one flips the sign
								// first, giving 340.
								var arcSpanDegrees = ((anticlockwise ? -arcBearingSpan.Degrees : arcBearingSpan.Degrees) % 360 + 360) % 360;

								matchLocations.Add(arcStart);

								// Adds points every 5 degrees strictly inside the sweep, so a
								// 20-degree arc gains points at 5, 10 and 15 before its end point,
								// and a sweep of 5 or less adds none.
								for (float extraBearing = 5; extraBearing < arcSpanDegrees; extraBearing += 5)
								{
									var extraPoint = CalculationService.PointAtBearingFrom(centre,
										Bearing.FromDegrees(startBearing.Degrees + (anticlockwise ? -extraBearing : extraBearing)),
										arcRadius);

									matchLocations.Add(extraPoint);
								}

								matchLocations.Add(arcEnd);
							}
						}
					}

					// Returned even when no piece produced a point, giving an empty array rather
					// than falling through.
					return matchLocations.ToArray();
				}
			}

			// Plain coordinate pairs anywhere in the text become the vertices directly, in order
			// of appearance.
			var multiLocationMatches = _multiLocationMatchRegex.Matches(notamText);
			if (multiLocationMatches.Count > 0)
			{
				var locations = new Location[multiLocationMatches.Count];

				for (var i = 0; i < multiLocationMatches.Count; i++)
				{
					var match = multiLocationMatches[i];
					locations[i] = DegMinSecMatchToLocation(match);
				}

				return locations;
			}

			// Reached only when no whole-second pair exists, since the previous pattern needs the
			// hemisphere letter right after six digits.
			multiLocationMatches = _multiLocationMatchRegexDecimal.Matches(notamText);
			if (multiLocationMatches.Count > 0)
			{
				var locations = new Location[multiLocationMatches.Count];

				for (var i = 0; i < multiLocationMatches.Count; i++)
				{
					var match = multiLocationMatches[i];
					locations[i] = DegMinSecDecimalMatchToLocation(match);
				}

				return locations;
			}

			var routingMatch = _routingRegex.Match(notamText);
			if (routingMatch.Success)
			{
				// The captured block is scanned again for degree-minute points, taken in order.
				multiLocationMatches = _routingWaypointsRegex.Matches(routingMatch.Groups[1].Value);
				var locations = new Location[multiLocationMatches.Count];

				for (var i = 0; i < multiLocationMatches.Count; i++)
				{
					locations[i] = DegMinMatchToLocation(multiLocationMatches[i]);
				}

				// With fewer than two waypoints RouteToThickRoute gives null, and that null is
				// returned without trying danger areas.
				return RouteToThickRoute(locations);
			}

			var dangerAreaMatches = _dangerAreaRegex.Matches(notamText);
			IList<string> dangerAreaNames = new List<string>(dangerAreaMatches.Count);
			foreach (Match match in dangerAreaMatches)
			{
				// "AREA" is rewritten to "EG", so "AREA D123" is looked up as "EG D123".
				dangerAreaNames.Add(match.Groups[1].Value.Replace("AREA", "EG"));
			}
			dangerAreaNames = dangerAreaNames.Distinct((a, b) => a == b);

			var dangerAreaPolygons = new List<List<Location>>(dangerAreaMatches.Count);
			for (var i = 0; i < dangerAreaNames.Count; i++)
			{
				var dangerAreaName = dangerAreaNames[i];
				var polygon = _dangerAreaShapeGetter(dangerAreaName);
				if (polygon != null && polygon.Count > 0)
				{
					dangerAreaPolygons.Add(polygon);
				}
			}

			// One shape is returned as fetched, several are merged, and none leaves null.
			if (dangerAreaPolygons.Count == 1)
			{
				return dangerAreaPolygons[0].ToArray();
			}
			else if (dangerAreaPolygons.Count > 1)
			{
				return CombineShapes(dangerAreaPolygons).ToArray();
			}

			return null;
		}

		/// <summary>
		/// Merges rings into one by repeatedly joining the first ring with the next ring that
		/// shares a vertex (per LocationsMatch), or with the last ring when none does. This repeats
		/// until one ring remains. Each pass removes two lists and inserts one, so the loop ends.
		/// Rings are reoriented in place first, so the caller's lists change.
		/// </summary>
		private List<Location> CombineShapes(List<List<Location>> shapes)
		{
			for (var i = 0; i < shapes.Count; i++)
			{
				var points = shapes[i];
				var edgeLabel = FindInsideEdgeDirection(points);

				// We need each polygon to have its 'inside' edge going clockwise
				if (edgeLabel == EdgeLabel.Right)
				{
					points.Reverse();
				}
			}

			// Every shared pair is recorded but only the first is used; both lists are cleared at
			// the end of each pass.
			var matchesA = new List<int>(2);
			var matchesB = new List<int>(2);

			while (shapes.Count > 1)
			{
				var currentPoints = shapes[0];

				var compareIndex = 1;
				List<Location> comparePoints;

				do
				{
					comparePoints = shapes[compareIndex];

					for (var outerIndex = 0; outerIndex < currentPoints.Count; outerIndex++)
					{
						for (var innerIndex = 0; innerIndex < comparePoints.Count; innerIndex++)
						{
							var loc1 = currentPoints[outerIndex];
							var loc2 = comparePoints[innerIndex];

							if (LocationsMatch(loc1, loc2))
							{
								matchesA.Add(outerIndex);
								matchesB.Add(innerIndex);
							}
						}
					}

					// Stops at the first later ring with any shared vertex; otherwise compareIndex
					// runs to the end and comparePoints is the last ring.
					if (matchesA.Count > 0)
					{
						break;
					}
				}
				while (++compareIndex < shapes.Count);
				
				var newPoints = new List<Location>(currentPoints.Count + comparePoints.Count);

				// Example: current A,B,C,D sharing C (index 2) with compare X,C,Y (index 1) gives
				// C,D,A,B,C,Y,X, each ring rotated to start at the shared vertex.
				if (matchesA.Count > 0)
				{
					// We can merge the two polygons by inserting the second polygon 
					// into the first at the points of the intersection

					// Start with current from outside points (top)
					for (var i = matchesA[0]; i < currentPoints.Count; i++)
					{
						newPoints.Add(currentPoints[i]);
					}

					for (var i = 0; i < matchesA[0]; i++)
					{
						newPoints.Add(currentPoints[i]);
					}

					// Insert compare shape (from the shared point and round)
					for (var i = matchesB[0]; i < comparePoints.Count; i++)
					{
						newPoints.Add(comparePoints[i]);
					}

					for (var i = 0; i < matchesB[0]; i++)
					{
						newPoints.Add(comparePoints[i]);
					}
				}
				else
				{
					// No shared point, so the compare shape is appended after the current shape
					for (var i = 0; i < currentPoints.Count; i++)
					{
						newPoints.Add(currentPoints[i]);
					}
					for (var i = 0; i < comparePoints.Count; i++)
					{
						newPoints.Add(comparePoints[i]);
					}
				}

				// When nothing matched, comparePoints is left as the last shape, whose points were
				// appended above.
				shapes.Remove(comparePoints);
				shapes.Remove(currentPoints);

				// The merged ring goes back to the front, so it is the current ring on the next
				// pass.
				shapes.Insert(0, newPoints);

				matchesA.Clear();
				matchesB.Clear();
			}

			return shapes[0];
		}

		/// <summary>
		/// Both coordinates must differ by less than 0.00003 for two points to count as one vertex.
		/// </summary>
		private static bool LocationsMatch(Location loc1, Location loc2)
		{
			return Math.Abs(loc1.X - loc2.X) < 0.00003 && Math.Abs(loc1.Y - loc2.Y) < 0.00003;
		}

		public enum EdgeLabel
		{
			Left,
			Right
		}

		/// <summary>
		/// Takes the vertex with the smallest X and compares the directions to its next and
		/// previous vertices, each measured as π/2 minus atan2 and wrapped into [0, 2π). For P
		/// (0,0), next (1,1), previous (1,-1): toAngle is π/4 and fromAngle is 3π/4, so the
		/// difference is positive and the result is Right.
		/// </summary>
		private static EdgeLabel FindInsideEdgeDirection(List<Location> points)
		{
			var pointIndex = FindSmallestXIndex(points);
			PrecisionPoint pointOfInterest = points[pointIndex];
			PrecisionPoint to = pointIndex == points.Count - 1 ? points[0] : points[pointIndex + 1];
			PrecisionPoint from = pointIndex == 0 ? points[points.Count - 1] : points[pointIndex - 1];

			var toAngle = Math.PI / 2 - Math.Atan2(to.Y - pointOfInterest.Y, to.X - pointOfInterest.X);

			var fromAngle = Math.PI / 2 - Math.Atan2(from.Y - pointOfInterest.Y, from.X - pointOfInterest.X);

			if (toAngle < 0)
			{
				toAngle += Math.PI * 2;
			}
			if (fromAngle < 0)
			{
				fromAngle += Math.PI * 2;
			}

			var angle = fromAngle - toAngle;

			return angle >= 0 ? EdgeLabel.Right : EdgeLabel.Left;
		}

		private static double RadiansToDegrees(double radians)
		{
			return radians * 180 / Math.PI;
		}

		/// <summary>
		/// Strict less-than keeps the first index on ties; an empty list would throw on points[0],
		/// which the caller's Count &gt; 0 check avoids.
		/// </summary>
		private static int FindSmallestXIndex(List<Location> points)
		{
			double smallest = points[0].X;
			var smallestIndex = 0;

			for (var i = 1; i < points.Count; i++)
			{
				PrecisionPoint point = points[i];
				if (point.X < smallest)
				{
					smallest = point.X;
					smallestIndex = i;
				}
			}

			return smallestIndex;
		}

		/// <summary>
		/// Widens a polyline into an outline 2.5 NM each side. It walks the +90 side forward, caps
		/// across at the last waypoint, walks the -90 side back and ends at the first leg's -90
		/// start. Neighbouring legs join where their offset segments cross, or through both raw
		/// endpoints when no crossing is found.
		/// </summary>
		private static Location[] RouteToThickRoute(Location[] waypoints)
		{
			if (waypoints.Length < 2)
			{
				return null;
			}

			var thick = new List<Location>(waypoints.Length*2);
			var thickness = new Distance(2.5f, DistanceUnit.NauticalMiles);
			// Per leg: index 0 and 1 are the start and end offset on bearing +90, index 2 and 3
			// the same on bearing -90.
			var thickWaypoints = new Location[waypoints.Length - 1, 4];

			var startWaypoint = waypoints[0];
			for (var i = 1; i < waypoints.Length; i++)
			{
				var endWaypoint = waypoints[i];

				var bearing = CalculationService.GetBearing(startWaypoint, endWaypoint);

				thickWaypoints[i - 1, 0] = CalculationService.PointAtBearingFrom(startWaypoint, bearing + Bearing.Degrees90, thickness);
				thickWaypoints[i - 1, 2] = CalculationService.PointAtBearingFrom(startWaypoint, bearing - Bearing.Degrees90, thickness);

				thickWaypoints[i - 1, 1] = CalculationService.PointAtBearingFrom(endWaypoint, bearing + Bearing.Degrees90, thickness);
				thickWaypoints[i - 1, 3] = CalculationService.PointAtBearingFrom(endWaypoint, bearing - Bearing.Degrees90, thickness);

				startWaypoint = endWaypoint;
			}

			var length = thickWaypoints.GetLength(0);
			thick.Add(thickWaypoints[0, 0]);

			for (var i = 1; i < length; i++)
			{
				var intersection = FindPointOfIntersection(thickWaypoints[i - 1, 0], thickWaypoints[i - 1, 1], thickWaypoints[i, 0], thickWaypoints[i, 1]);
				if (intersection == null)
				{
					thick.Add(thickWaypoints[i - 1, 1]);
					thick.Add(thickWaypoints[i, 0]);
				}
				else
				{
					thick.Add(intersection);
				}
			}

			thick.Add(thickWaypoints[length - 1, 1]);
			thick.Add(thickWaypoints[length - 1, 3]);

			// Walks the -90 side backwards, pairing each leg with the one after it, with segments
			// taken end-to-start.
			for (var i = length - 2; i >= 0; i--)
			{
				var intersection = FindPointOfIntersection(thickWaypoints[i + 1, 3], thickWaypoints[i + 1, 2], thickWaypoints[i, 3], thickWaypoints[i, 2]);
				if (intersection == null)
				{
					thick.Add(thickWaypoints[i + 1, 2]);
					thick.Add(thickWaypoints[i, 3]);
				}
				else
				{
					thick.Add(intersection);
				}
			}

			thick.Add(thickWaypoints[0, 2]);

			return thick.ToArray();
		}

		/// <summary>
		/// Treats each segment as a line y = m·x + c using CalculationService.Gradient and solves
		/// m1·x + c1 = m2·x + c2. The point is accepted only if both lines give y within 0.00001
		/// and it lies inside the first segment's bounding box; the second segment's extent is not
		/// checked.
		/// </summary>
		private static Location FindPointOfIntersection(Location l1a, Location l1b, Location l2a, Location l2b)
		{
			var l1GradDivisor = CalculationService.Gradient(l1a, l1b);
			var l2GradDivisor = CalculationService.Gradient(l2a, l2b);

			var l1Diff = l1a.Y - (l1GradDivisor * l1a.X);
			var l2Diff = l2a.Y - (l2GradDivisor * l2a.X);

			var divisor = l2GradDivisor - l1GradDivisor;
			var x = (l1Diff - l2Diff) / divisor;

			var y1 = (l1GradDivisor * x) + l1Diff;
			var y2 = (l2GradDivisor * x) + l2Diff;

			//Check in boundaries
			if (y2 - 0.00001 < y1 && y2 + 0.00001 > y1)
			{
				double l1MinX;
				double l1MaxX;
				if (l1a.X < l1b.X)
				{
					l1MinX = l1a.X;
					l1MaxX = l1b.X;
				}
				else
				{
					l1MinX = l1b.X;
					l1MaxX = l1a.X;
				}
				double l1MinY;
				double l1MaxY;
				if (l1a.Y < l1b.Y)
				{
					l1MinY = l1a.Y;
					l1MaxY = l1b.Y;
				}
				else
				{
					l1MinY = l1b.Y;
					l1MaxY = l1a.Y;
				}

				if (x >= l1MinX && x <= l1MaxX && y1 >= l1MinY && y1 <= l1MaxY)
				{
					// Location takes Y first and X second, matching the (latitude, longitude)
					// order the converters below pass.
					return new Location(y1, x, 0);
				}
			}

			return null;
		}

		/// <summary>
		/// Example: 513012N 0001530W gives 51 + 30/60 + 12/3600 ≈ 51.50333 and -(0 + 15/60 +
		/// 30/3600) ≈ -0.25833.
		/// </summary>
		private static Location DegMinSecMatchToLocation(Match match)
		{
			var latitude = double.Parse(match.Groups[1].Value) + (double.Parse(match.Groups[2].Value) / 60);
			if (match.Groups[3].Value.Length > 0)
			{
				latitude += double.Parse(match.Groups[3].Value) / 3600;
			}
			if (match.Groups[4].Value == "S")
			{
				latitude *= -1;
			}

			var longitude = double.Parse(match.Groups[5].Value) + (double.Parse(match.Groups[6].Value) / 60);
			if(match.Groups[7].Value.Length > 0)
			{
				longitude += double.Parse(match.Groups[7].Value) / 3600;
			}
			if (match.Groups[8].Value == "W")
			{
				longitude *= -1;
			}

			return new Location(latitude, longitude, 0);
		}

		/// <summary>
		/// Example: 512030.50N adds ".50", parsed with the invariant culture, giving 51 + 20/60 +
		/// 30/3600 + 0.5/3600 ≈ 51.34181.
		/// </summary>
		private static Location DegMinSecDecimalMatchToLocation(Match match)
		{
			var latitude = double.Parse(match.Groups[1].Value) + (double.Parse(match.Groups[2].Value) / 60);
			if (match.Groups[3].Value.Length > 0)
			{
				latitude += double.Parse(match.Groups[3].Value) / 3600;
			}
			if (match.Groups[4].Value.Length > 0)
			{
				latitude += double.Parse(match.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture) / 3600;
			}
			if (match.Groups[5].Value == "S")
			{
				latitude *= -1;
			}

			var longitude = double.Parse(match.Groups[6].Value) + (double.Parse(match.Groups[7].Value) / 60);
			if (match.Groups[8].Value.Length > 0)
			{
				longitude += double.Parse(match.Groups[8].Value) / 3600;
			}
			if (match.Groups[9].Value.Length > 0)
			{
				longitude += double.Parse(match.Groups[9].Value, System.Globalization.CultureInfo.InvariantCulture) / 3600;
			}
			if (match.Groups[10].Value == "W")
			{
				longitude *= -1;
			}

			return new Location(latitude, longitude, 0);
		}

		/// <summary>
		/// Example: 5130N 00015W gives 51.5 and -0.25.
		/// </summary>
		private static Location DegMinMatchToLocation(Match match)
		{
			var latitude = double.Parse(match.Groups[1].Value) + (double.Parse(match.Groups[2].Value) / 60);
			if (match.Groups[3].Value == "S")
			{
				latitude *= -1;
			}

			var longitude = double.Parse(match.Groups[4].Value) + (double.Parse(match.Groups[5].Value) / 60);
			if (match.Groups[6].Value == "W")
			{
				longitude *= -1;
			}

			return new Location(latitude, longitude, 0);
		}
	}
}
