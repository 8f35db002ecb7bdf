/*
 * Parses a list of coordinate strings into points, optionally closed into a ring, and passes them
 * on when valid.
 */
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams.NotamParserV2
{
	public class PointCollection : NotamShapePrimative
	{
		public List<Location> Locations { get; set; } = new List<Location>();


		public PointCollection(List<string> locStrings, bool closeShape = false)
		{
			IsValid = true;
			foreach (string s in locStrings)
			{
				// Parsing stops at the first unreadable string and marks the collection invalid;
				// an empty list stays valid with no points.
				Location loc = NotamShapePrimative.ParseLocation(s);
				if (loc != null)
				{
					this.Locations.Add(loc);
				}
				else
				{
					IsValid = false;
					break;
				}
			}

			// With closeShape, A,B,C becomes A,B,C,A; two or fewer points, or a last point within
			// 1e-08 of the first, get nothing added.
			if (closeShape && this.Locations.Count > 2 && !this.Locations.Last().IsLatLonEqualTo(this.Locations.First(), 1e-08))
			{
				this.Locations.Add(this.Locations.First());
			}
		}

		public override void AddLocations(List<Location> currentLocations)
		{
			if (IsValid)
			{
				currentLocations.AddRange(this.Locations);
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			
			foreach (Location loc in Locations)
			{
				sb.Append($"PointCollection: ({loc.Latitude}, {loc.Longitude}) ");
			}
			
			return sb.ToString();
		}
	}
}
