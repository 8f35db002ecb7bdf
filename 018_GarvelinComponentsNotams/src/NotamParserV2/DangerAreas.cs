/*
 * Stands for one or more named danger areas whose outlines come from a lookup delegate supplied by
 * the caller. The constructor collects distinct ids from regex group 1. AddLocations fetches each
 * outline and merges several through ShapeHelper.CombineShapes.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams.NotamParserV2
{
	public class DangerAreas : NotamShapePrimative
	{
		public List<string> Ids { get; set; } = new List<string>();
		public bool Activated { get; set; }

		private System.Func<string, List<Location>> _dangerAreaShapeGetter;

		public DangerAreas(MatchCollection matches, bool activated, System.Func<string, List<Location>> dangerAreaShapeGetter)
		{
			Activated = activated;
			foreach (Match m in matches)
			{
				// Any match makes the shape valid; duplicate ids are dropped while keeping
				// first-seen order.
				IsValid = true;
				if (!Ids.Contains(m.Groups[1].Value))
				{
					Ids.Add(m.Groups[1].Value);
				}
			}

			_dangerAreaShapeGetter = dangerAreaShapeGetter;
		}

		public override void AddLocations(List<Location> currentLocations)
		{
			// IsValid is not checked here; with no ids the else branch finds no shapes and adds
			// nothing.
			if (Ids.Count == 1)
			{
				var shape = _dangerAreaShapeGetter(Ids[0]);
				if (shape != null)
				{
					currentLocations.AddRange(shape);
				}
			}
			else
			{
				var shapes = new List<List<Location>>();
				foreach (string id in Ids)
				{
					var shape = _dangerAreaShapeGetter(id);
					if (shape != null)
					{
						shapes.Add(shape);
					}
				}
				if (shapes.Count > 0)
				{
					// CombineShapes may reverse the fetched lists in place and shrinks the local
					// list to one shape.
					currentLocations.AddRange(ShapeHelper.CombineShapes(shapes));
				}
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			
			sb.Append(Ids.Count > 1 ? "Danger Areas: " : "Danger Area: ");
			
			foreach (string id in Ids)
			{
				sb.Append(id + " ");
			}
			
			sb.Append(Activated ? "Activated" : "Deactivated");
			
			return sb.ToString();
		}
	}
}
