/*
 * Builds a buffered polygon around a route line described in NOTAM text. The constructor takes
 * waypoints and a width from the first pattern that applies, in the order routing, route,
 * corridor. RouteToThickRoute offsets each leg to both sides and joins the offset edges into a
 * closed outline, which AddLocations publishes only when there are at least two waypoints.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams.NotamParserV2
{
	public class ThickRoute : NotamShapePrimative
	{
		public List<Location> Locations { get; set; } = new List<Location>();

		public ThickRoute(string notamText)
		{
			
			Match matchRouting = _routingRegex.Match(notamText);
			Match matchCorridor = _corridorRegex.Match(notamText);
			Match matchRoute = _routeRegex.Match(notamText);
			Match matchEither = _eitherSideRegex.Match(notamText);
			if (matchRouting.Success || matchCorridor.Success || matchRoute.Success || matchEither.Success)
			{
				var waypoints = new List<Location>();
				// The default width of 5 NM is kept by the routing branch and by any width that
				// fails to parse.
				var width = new Distance(5, DistanceUnit.NauticalMiles);

				if (matchRouting.Success)
				{
					// Waypoints come only from the captured routing block, one per coordinate
					// match; matches ParseLocation rejects are skipped.
					MatchCollection m = _routingWaypointsRegex.Matches(matchRouting.Groups[1].Value);
					for (int i = 0; i < m.Count; i++)
					{
						Location p = NotamShapePrimative.ParseLocation(m[i].Value);
						if (p != null)
						{
							waypoints.Add(p);
						}
					}
				}
				else if (matchRoute.Success)
				{
					AddLocations(waypoints, matchRoute.Value);
					// Group 3 is a width written after EITHER SIDE OF A LINE and group 1 one
					// written before it; group 3 wins when present.
					if (!string.IsNullOrWhiteSpace(matchRoute.Groups[3].Value))
					{
						width = GetRouteWidth(matchRoute.Groups[3].Value, matchRoute.Groups[4].Value);
					}
					else
					{
						width = GetRouteWidth(matchRoute.Groups[1].Value, matchRoute.Groups[2].Value);
					}
				}
				else if (matchCorridor.Success)
				{
					AddLocations(waypoints, matchCorridor.Value);
					// The corridor match ends at EITHER SIDE OF A LINE, so coordinates after the
					// phrase are found only by rescanning the whole text.
					if (waypoints.Count == 0)
					{
						AddLocations(waypoints, notamText);
					}
					width = GetRouteWidth(matchCorridor.Groups[1].Value, matchCorridor.Groups[2].Value);
				}
				else
				{
					// Only the bare phrase matched, so no waypoints are collected and the route
					// ends invalid.
					System.Console.WriteLine("Unmatched Route\n" + notamText + "\n");
				}

				this.IsValid = waypoints.Count > 1;
				this.Locations = RouteToThickRoute(waypoints, width);
			}
		}

		/// <summary>
		/// Distinct from the public override: appends every coordinate the shared multi-location
		/// pattern finds in text, skipping those ParseLocation rejects.
		/// </summary>
		private void AddLocations(List<Location> locations, string text)
		{
			foreach (Match m in NotamShapePrimative.MultiLocationMatchRegex.Matches(text))
			{
				Location location = NotamShapePrimative.ParseLocation(m.Value);
				if (location != null)
				{
					locations.Add(location);
				}
			}
		}

		/// <summary>
		/// ("2", "NM") gives 2 nautical miles and ("500", "M") gives 500 metres; unknown units fall
		/// back to nautical miles and an unparseable value to 5 NM.
		/// </summary>
		private Distance GetRouteWidth(string value, string units)
		{
			if (float.TryParse(value, out float distance))
			{
				switch (units)
				{
					case "M":
						return new Distance(distance, DistanceUnit.Metres);
					case "KM":
						return new Distance(distance, DistanceUnit.Kilometres);
					case "FT":
						return new Distance(distance, DistanceUnit.Feet);
					case "NM":
						return new Distance(distance, DistanceUnit.NauticalMiles);
					default:
						return new Distance(distance, DistanceUnit.NauticalMiles);
				}
			}

			return new Distance(5, DistanceUnit.NauticalMiles);
		}

		public override void AddLocations(List<Location> currentLocations)
		{
			if (IsValid)
			{
				currentLocations.AddRange(Locations);
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			
			foreach (Location loc in Locations ?? new List<Location>())
			{
				sb.Append($"Route: ({loc.Latitude}, {loc.Longitude}) ");
			}
			
			return sb.ToString();
		}

		/// <summary>
		/// One leg yields corners [0,0], [0,1], [0,3], [0,2] and back to [0,0], a five-point
		/// rectangle; each extra waypoint adds one or two points per side.
		/// </summary>
		private static List<Location> RouteToThickRoute(List<Location> waypoints, Distance width)
		{
			if (waypoints.Count < 2)
			{
				return null;
			}

			var result = new List<Location>(waypoints.Count * 2);

			// approximate thick route:
			Distance rw = width / 2;
			// For leg i, entries 0 and 1 are the start and end offset at bearing +90°, and entries
			// 2 and 3 the start and end offset at bearing −90°.
			Location[,] corners = new Location[waypoints.Count - 1, 4];
			Location lastWaypoint = waypoints[0];

			for (int i = 1; i < waypoints.Count; i++)
			{
				Location nextWaypoint = waypoints[i];

				Bearing b = CalculationService.GetBearing(lastWaypoint, nextWaypoint);

				corners[i - 1, 0] = CalculationService.PointAtBearingFrom(lastWaypoint, b + Bearing.Degrees90, rw);
				corners[i - 1, 2] = CalculationService.PointAtBearingFrom(lastWaypoint, b - Bearing.Degrees90, rw);

				corners[i - 1, 1] = CalculationService.PointAtBearingFrom(nextWaypoint, b + Bearing.Degrees90, rw);
				corners[i - 1, 3] = CalculationService.PointAtBearingFrom(nextWaypoint, b - Bearing.Degrees90, rw);

				lastWaypoint = nextWaypoint;
			}

			// Already have alle the corners, let's connect them up and draw the polygon 
			int numberRoutes = corners.GetLength(0);
			// Walks the +90° side forwards; at each joint the two legs' edges are intersected, and
			// when no intersection is found the end of one edge and the start of the next are both
			// kept.
			result.Add(corners[0, 0]);
			for (int routeIndex = 1; routeIndex < numberRoutes; routeIndex++)
			{
				Location intersection = FindPointOfIntersection(corners[routeIndex - 1, 0], corners[routeIndex - 1, 1], corners[routeIndex, 0], corners[routeIndex, 1]);
				if (intersection == null)
				{
					// parallel
					result.Add(corners[routeIndex - 1, 1]);
					result.Add(corners[routeIndex, 0]);
				}
				else
				{
					result.Add(intersection);
				}
			}
			result.Add(corners[numberRoutes - 1, 1]);
			result.Add(corners[numberRoutes - 1, 3]);

			// Then walks the −90° side backwards from the last leg, pairing edges 3→2 so the
			// outline continues around the far end.
			for (int routeIndex = numberRoutes - 2; routeIndex >= 0; routeIndex--)
			{
				Location intersection = FindPointOfIntersection(corners[routeIndex + 1, 3], corners[routeIndex + 1, 2], corners[routeIndex, 3], corners[routeIndex, 2]);

				if (intersection == null)
				{
					// parallel				
					result.Add(corners[routeIndex + 1, 2]);
					result.Add(corners[routeIndex, 3]);
				}
				else
				{
					result.Add(intersection);
				}
			}

			result.Add(corners[0, 2]);

			// Connect back to start
			result.Add(result[0]);

			return result;
		}

		private static Location FindPointOfIntersection(Location l1a, Location l1b, Location l2a, Location l2b)
		{
			// Treats each segment as the line y = g·x + c; with gradients 1 and −1 and intercepts
			// 0 and 2, intersectX = (0−2)/(−1−1) = 1 and both Y values are 1.
			double g1 = CalculationService.Gradient(l1a, l1b);
			double g2 = CalculationService.Gradient(l2a, l2b);
			double c1 = l1a.Y - (g1 * l1a.X);
			double c2 = l2a.Y - (g2 * l2a.X);
			// Parallel lines make this zero, giving an infinite or NaN X that fails the comparison
			// below, so null is returned.
			double gradientDifference = g2 - g1;
			double intersectX = (c1 - c2) / gradientDifference;
			double intersectYA = (g1 * intersectX) + c1;
			double intersectYB = (g2 * intersectX) + c2;
			double precisionDifference = 0.00001;
			if ((intersectYB - precisionDifference < intersectYA) && (intersectYB + precisionDifference > intersectYA))
			{
				double minx, maxx;
				if (l1a.X < l1b.X)
				{
					minx = l1a.X;
					maxx = l1b.X;
				}
				else
				{
					minx = l1b.X;
					maxx = l1a.X;
				}

				double miny, maxy;
				if (l1a.Y < l1b.Y)
				{
					miny = l1a.Y;
					maxy = l1b.Y;
				}
				else
				{
					miny = l1b.Y;
					maxy = l1a.Y;
				}

				// Only the bounding box of the first segment is checked; the second line may be
				// met beyond its own ends.
				if ((intersectX >= minx && intersectX <= maxx) && (intersectYA >= miny && intersectYA <= maxy))
				{
					// Location takes the latitude, the y value, first.
					return new Location(intersectYA, intersectX);
				}
			}
			return null;
		}

		private static Regex _routingRegex = new Regex(@"ROUTING:\s((\d{4}[NS]\s+\d{5}[EW])\s+[\w\s\(\)\.]+\s*(\d{4})\s+HR[\s\n]+)", RegexOptions.Compiled);
		private static Regex _routingWaypointsRegex = new Regex(@"(\d{2})(\d{2})([NS])\s+(\d{3})(\d{2})([EW])\s+.+(\d{4})\s+HR", RegexOptions.Compiled);
		/// <summary>
		/// Groups 1 and 2 are the width value and unit word just before EITHER SIDE OF A LINE.
		/// </summary>
		private static Regex _corridorRegex = new Regex(@"(?:WI|WITHIN|CORRIDOR|AREA|BOUNDED BY)\s*.*?(\d+(?:\.\d+)?)\s?([A-Z]+)\s?EITHER SIDE OF A LINE", RegexOptions.Compiled);
		private static Regex _routeRegex = new Regex(@"(?:ROUTE:?)\s*(?:\d{6}.?\d*\s?[NS]\s*\d{5,7}.?\d*\s?[EW]\s?)+\s?(?:WITHIN AREA )?(\d+\.?\d?\s?)?([M|KM|NM|FT]+)?\s?EITHER SIDE OF A LINE\s?(\d+\.?\d?\s?)?([M|KM|NM|FT]+)?", RegexOptions.Compiled);
		private static Regex _eitherSideRegex = new Regex(@"EITHER SIDE OF A LINE", RegexOptions.Compiled);
	}
}
