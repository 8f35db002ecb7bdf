/*
 * Merges several polygon outlines into one point path. CombineShapes first reverses any outline
 * whose winding FindInsideEdgeDirection labels Right, so that all outlines run one way. It then
 * repeatedly joins the first outline with the first later one sharing a vertex, within a small X/Y
 * tolerance, until one path remains.
 */
using System;
using System.Collections.Generic;
using Garvelin.Components.Common;

namespace Garvelin.Components.Notams.NotamParserV2
{
	class ShapeHelper
	{
		public enum EdgeLabel
		{
			Left = 0,
			Right = 1,
		}

		/// <summary>
		/// The passed list is changed: outlines may be reversed in place and the list ends holding
		/// only the result; an empty list throws at shapes[0].
		/// </summary>
		public static List<Location> CombineShapes(List<List<Location>> shapes)
		{
			for (int i = 0; i < shapes.Count; i++)
			{
				List<Location> shape = shapes[i];
				if (FindInsideEdgeDirection(shape) == EdgeLabel.Right)
				{
					shape.Reverse();
				}
			}

			var points1 = new List<int>(2);
			var points2 = new List<int>(2);

			while (shapes.Count > 1)
			{
				List<Location> shape1 = shapes[0];

				List<Location> shape2 = null;

				for (int j = 1; j < shapes.Count; j++)
				{
					shape2 = shapes[j];
					for (int l1 = 0; l1 < shape1.Count; l1++)
					{
						for (int l2 = 0; l2 < shape2.Count; l2++)
						{
							Location pointA1 = shape1[l1];
							Location pointA2 = shape2[l2];

							if (LocationsMatch(pointA1, pointA2))
							{
								points1.Add(l1);
								points2.Add(l2);
							}
						}
					}
					if (points1.Count > 0)
					{
						break;
					}
				}

				var combinedPath = new List<Location>(shape1.Count + shape2.Count);

				if (points1.Count > 0)
				{
					// Example: shape1 A,B,C and shape2 X,B,Y share B at indices 1 and 1, giving
					// B,C,A,B,Y,X, each outline rotated to start at the shared vertex; points1[0]
					// is the lowest shape1 index with any match.
					for (int index = points1[0]; index < shape1.Count; index++)
					{
						combinedPath.Add(shape1[index]);
					}
					for (int index = 0; index < points1[0]; index++)
					{
						combinedPath.Add(shape1[index]);
					}
					for (int index = points2[0]; index < shape2.Count; index++)
					{
						combinedPath.Add(shape2[index]);
					}
					for (int index = 0; index < points2[0]; index++)
					{
						combinedPath.Add(shape2[index]);
					}
				}
				else
				{
					// With no shared point, shape2 is still the last shape checked and is appended
					// after shape1.
					for (int index = 0; index < shape1.Count; index++)
					{
						combinedPath.Add(shape1[index]);
					}
					for (int index = 0; index < shape2.Count; index++)
					{
						combinedPath.Add(shape2[index]);
					}
				}

				shapes.Remove(shape2);
				shapes.Remove(shape1);
				shapes.Insert(0, combinedPath);

				points1.Clear();
				points2.Clear();
			}

			return shapes[0];
		}

		private static bool LocationsMatch(Location pointA1, Location pointA2)
		{
			return Math.Abs(pointA1.X - pointA2.X) < 0.00003 && Math.Abs(pointA1.Y - pointA2.Y) < 0.00003;
		}

		private static EdgeLabel FindInsideEdgeDirection(List<Location> points)
		{
			// Uses the vertex with the smallest X (the first one on ties) and its next and
			// previous neighbours, wrapping at the ends.
			int index = FindSmallestXIndex(points);
			PrecisionPoint p1 = points[index];
			PrecisionPoint p2 = index == points.Count - 1 ? points[0] : points[index + 1];
			PrecisionPoint p3 = index == 0 ? points[points.Count - 1] : points[index - 1];

			// Each angle becomes a bearing measured clockwise from the +Y axis, normalised to
			// 0..2π. Example: p1 (0,0), p2 (1,1), p3 (1,−1) give b1 = π/4 and b2 = 3π/4, so the
			// result is Right.
			double b1 = (Math.PI / 2) - Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);
			double b2 = (Math.PI / 2) - Math.Atan2(p3.Y - p1.Y, p3.X - p1.X);

			if (b1 < 0) { b1 += Math.PI * 2; }
			if (b2 < 0) { b2 += Math.PI * 2; }

			if (b2 - b1 >= 0)
			{
				return EdgeLabel.Right;
			}
			return EdgeLabel.Left;
		}

		private static int FindSmallestXIndex(List<Location> points)
		{
			double minX = points[0].X;
			int result = 0;
			for (int i = 1; i < points.Count; i++)
			{
				if (points[i].X < minX)
				{
					minX = points[i].X;
					result = i;
				}
			}
			return result;
		}
	}
}
