/*
 * Provides 2D geometry tests for vector shapes: point-in-polygon by ray casting, nearness of a
 * point to segments, outlines and circles, segment crossing, convexity, winding and polygon
 * overlap. Most tests come as a PointF form and a PrecisionPoint form, which keeps double
 * coordinates except where triangulation narrows them to float. Overlap testing runs through
 * DetectIntersection. It checks each polygon for convexity and uses the separating axis test in
 * DoPolygonsIntersect on convex pairs. Otherwise it splits the concave polygons into Triangle
 * objects by ear clipping (TriangulatePolygon with IsEar) and tests the triangle pairs. The static
 * methods share no state and work only on their arguments.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Vector
{
    public static class ShapeHelper
    {
        /// <summary>
        /// Ray-casting test: a horizontal ray from location toward +X is checked against each
        /// closed edge, and each crossing toggles the result, so an odd count means inside. j
        /// trails i and starts at the last vertex, so the closing edge is included. Example with
        /// the square (0,0),(10,0),(10,10),(0,10) and location (5,5): the edge (10,0)-(10,10) meets
        /// y=5 at x=10, and 5&lt;10 toggles the result to true. The edge (0,10)-(0,0) meets it at
        /// x=0 and does not toggle, so the answer is true. An empty array gives false.
        /// </summary>
        public static bool PolygonContains(PointF location, [NotNull]VectorPoint[] shapePoints)
        {
            bool isInsideShape = false;

            int j = shapePoints.Length - 1;
            for (int i = 0; i < shapePoints.Length; i++)
            {
                // The straddle test compares with > on both ends, so a vertex lying exactly on the
                // ray's Y counts as above only once, and a horizontal edge never straddles.
                // Because && short-circuits, the division only runs when the two Y values differ,
                // so it cannot divide by zero.
                if ((shapePoints[i].Y > location.Y) != (shapePoints[j].Y > location.Y) &&
                     (location.X < (shapePoints[j].X - shapePoints[i].X) * (location.Y - shapePoints[i].Y) / (shapePoints[j].Y - shapePoints[i].Y) + shapePoints[i].X))
                {
                    isInsideShape = !isInsideShape;
                }
                j = i;
            }

            return isInsideShape;
        }

        /// <summary>
        /// Same ray-casting rule as the VectorPoint overload, on double coordinates. The nested ifs
        /// make the X comparison, and its division, run only once the edge is known to straddle the
        /// point's Y.
        /// </summary>
        public static bool PolygonContains(PrecisionPoint point, IList<PrecisionPoint> points)
        {
            bool isInsideShape = false;

            int j = points.Count - 1;
            for (int i = 0; i < points.Count; i++)
            {
                if ((points[i].Y > point.Y) != (points[j].Y > point.Y))
                {
                    if (point.X < (points[j].X - points[i].X) * (point.Y - points[i].Y) / (points[j].Y - points[i].Y) +
                        points[i].X)
                    {
                        isInsideShape = !isInsideShape;
                    }
                }
                j = i;
            }

            return isInsideShape;
        }

        /// <summary>
        /// Float version of the same toggle count; an empty list returns false because the loop
        /// never runs.
        /// </summary>
        public static bool PolygonContains(PointF point, IList<PointF> points)
        {
            bool isInsideShape = false;

            int j = points.Count - 1;
            for (int i = 0; i < points.Count; i++)
            {
                if ((points[i].Y > point.Y) != (points[j].Y > point.Y))
                {
                    if (point.X < (points[j].X - points[i].X) * (point.Y - points[i].Y) / (points[j].Y - points[i].Y) +
                        points[i].X)
                    {
                        isInsideShape = !isInsideShape;
                    }
                }
                j = i;
            }

            return isInsideShape;
        }

        /// <summary>
        /// Returns true as soon as any single vertex of shapeToTest lies inside potentialContainer
        /// by the inline ray-casting count. It does not require all vertices to be inside and does
        /// not test edge crossings, so a shape that crosses the container with every vertex outside
        /// gives false. An empty shapeToTest gives false.
        /// </summary>
        public static bool PolygonContainsPolygon(IList<PointF> shapeToTest, IList<PointF> potentialContainer)
        {
            bool oneOrMorePointsContained = false;

            //Test whether any of the shapes points are contained inside the other shape
            for (int p = 0; p < shapeToTest.Count && !oneOrMorePointsContained; p++)
            {
                // Reset for each tested vertex; the inner loop is the same crossing toggle as
                // PolygonContains.
                bool isInsideShape = false;

                int j = potentialContainer.Count - 1;
                for (int i = 0; i < potentialContainer.Count; i++)
                {
                    if ((potentialContainer[i].Y > shapeToTest[p].Y) != (potentialContainer[j].Y > shapeToTest[p].Y))
                    {
                        if (shapeToTest[p].X < (potentialContainer[j].X - potentialContainer[i].X) * (shapeToTest[p].Y - potentialContainer[i].Y) / (potentialContainer[j].Y - potentialContainer[i].Y) + potentialContainer[i].X)
                        {
                            isInsideShape = !isInsideShape;
                        }
                    }
                    j = i;
                }

                // The outer loop condition reads this flag, so the first contained vertex ends the
                // scan.
                if (isInsideShape)
                {
                    oneOrMorePointsContained = true;
                }
            }

            return oneOrMorePointsContained;
        }

        /// <summary>
        /// Double-coordinate twin of the PointF overload, with the straddle and X checks joined by
        /// &amp;&amp; so the division stays guarded.
        /// </summary>
        public static bool PolygonContainsPolygon(IList<PrecisionPoint> shapeToTest, IList<PrecisionPoint> potentialContainer)
        {
            bool oneOrMorePointsContained = false;

            //Test whether any of the shapes points are contained inside the other shape
            for (int p = 0; p < shapeToTest.Count && !oneOrMorePointsContained; p++)
            {
                bool isInsideShape = false;

                int j = potentialContainer.Count - 1;
                for (int i = 0; i < potentialContainer.Count; i++)
                {
                    if (((potentialContainer[i].Y > shapeToTest[p].Y) != (potentialContainer[j].Y > shapeToTest[p].Y)) &&
                        (shapeToTest[p].X < (potentialContainer[j].X - potentialContainer[i].X) * (shapeToTest[p].Y - potentialContainer[i].Y) / (potentialContainer[j].Y - potentialContainer[i].Y) + potentialContainer[i].X))
                    {
                        isInsideShape = !isInsideShape;
                    }
                    j = i;
                }

                if (isInsideShape)
                {
                    oneOrMorePointsContained = true;
                }
            }
            
            return oneOrMorePointsContained;
        }


        /// <summary>
        /// A one-point list is treated as a dot and tested with PointNearPoint at three times the
        /// tolerance. Otherwise the point counts as near when it is inside the closed outline or
        /// within tolerance of one of its edges, including the edge from the last point back to the
        /// first. An empty list gives false through both tests.
        /// </summary>
        public static bool PointNearPolygon(PointF point, IList<PointF> points, float tolerance)
        {
            if (points.Count == 1)
            {
                return PointNearPoint(point, points[0], tolerance*3);
            }
            return PolygonContains(point, points) || PointIsNearShape(point, points, tolerance);
        }

        /// <summary>
        /// Compares the squared distance directly against tolerance, with no square root. Example:
        /// from PointNearPolygon with tolerance 2 the limit is 6, so a point 2 units away (squared
        /// 4) passes and one 3 units away (squared 9) does not.
        /// </summary>
        static bool PointNearPoint(PointF point, PointF otherPoint, float tolerance)
        {
            var xr = point.X - otherPoint.X;
            var yr = point.Y - otherPoint.Y;
            return xr * xr + yr * yr <= tolerance;
        }

        /// <summary>
        /// Edge-pair scan over each edge of polygon1 (p1 to i, starting with the closing edge) and
        /// each edge of polygon2 (p2 to j). It returns true on the first pair that touches by any
        /// of three tests. Only edges and vertices are compared, so a polygon lying wholly inside
        /// the other with no edge contact gives false, and an empty polygon1 gives false.
        /// </summary>
        public static bool PolygonsIntersect(PointF[] polygon1, [NotNull] PointF[] polygon2)
        {
            int p1 = polygon1.Length - 1;
            for (int i = 0; i < polygon1.Length; i++)
            {
                int p2 = polygon2.Length - 1;

                for (int j = 0; j < polygon2.Length; j++)
                {
                    // These are the offsets of polygon2's edge start and of polygon1's edge end
                    // from polygon1's edge start. With them, the two-argument LinesIntersect holds
                    // when polygon2[p2] lies on polygon1's edge.
                    var point1A = PointSubtract(polygon2[p2], polygon1[p1]);
                    var point1B = PointSubtract(polygon1[i], polygon1[p1]);

                    // The second test is the full parametric crossing of the two edges, run in
                    // float.
                    if (LinesIntersect(point1A, point1B) ||
                        LinesIntersect(polygon1[p1].X, polygon1[p1].Y, polygon1[i].X, polygon1[i].Y, polygon2[p2].X, polygon2[p2].Y, polygon2[j].X, polygon2[j].Y))
                    {
                        return true;
                    }

                    // Same ratio test, based at polygon2's edge start. The arguments go in as
                    // (point2B, point2A), so it holds when point2B is a 0..1 multiple of point2A.
                    var point2A = PointSubtract(polygon1[p1], polygon2[p2]);
                    var point2B = PointSubtract(polygon2[j], polygon2[p2]);

                    if (LinesIntersect(point2B, point2A))
                    {
                        return true;
                    }

                    p2 = j;
                }
                p1 = i;
            }
            return false;
        }

        /// <summary>
        /// Holds when pointA equals t times pointB, with the same t on both axes and 0 &lt;= t
        /// &lt;= 1, meaning pointA lies on the segment from the origin to pointB. Example: pointA
        /// (2,4) and pointB (4,8) give ratios 0.5 and 0.5, so the result is true. A pointB with a
        /// zero X or Y is rejected up front to avoid dividing by zero, so axis-parallel edges give
        /// false here. The ratios are compared with exact float equality.
        /// </summary>
        static bool LinesIntersect(PointF pointA, PointF pointB)
        {
            if (pointB.X == 0 || pointB.Y == 0)
            {
                return false;
            }
            else
            {
                var pointC = new PointF(pointA.X / pointB.X, pointA.Y / pointB.Y);
                if (pointC.X == pointC.Y && pointC.X <= 1.0f && pointC.X >= 0.0f)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Component-wise first minus second, used to express a vertex relative to an edge start.
        /// </summary>
        static PointF PointSubtract(PointF pointF, PointF pointF1)
        {
            return new PointF(pointF.X - pointF1.X, pointF.Y - pointF1.Y);
        }

        /// <summary>
        /// First rejects points outside the segment's bounding box grown by tolerance on every
        /// side. It then compares the perpendicular distance to the infinite line against
        /// tolerance; that distance is the cross product of the segment and point offsets divided
        /// by the segment length. Example with segment (0,0)-(10,0) and tolerance 2: (5,3) fails
        /// the box since 3 &gt; 2, while (5,1) gives |10*(0-1)| / 10 = 1, which passes.
        /// </summary>
        public static bool PointIsNearLine(PointF testPoint, PointF lineStart, PointF lineEnd, float tolerance)
        {
            //http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
            var minX = lineStart.X < lineEnd.X ? lineStart.X : lineEnd.X;
            var minY = lineStart.Y < lineEnd.Y ? lineStart.Y : lineEnd.Y;
            
            var maxX = lineStart.X > lineEnd.X ? lineStart.X : lineEnd.X;
            var maxY = lineStart.Y > lineEnd.Y ? lineStart.Y : lineEnd.Y;
            
            // A point may pass this box for a zero-length segment. The distance below then becomes
            // 0/0 = NaN, and the comparison returns false.
            if (testPoint.X < minX - tolerance || testPoint.X > maxX + tolerance || testPoint.Y < minY - tolerance || testPoint.Y > maxY + tolerance)
            {
                return false;
            }

            //Check if the point is near the infinite line defined with the start and end points:
            return Math.Abs((lineEnd.X - lineStart.X) * (lineStart.Y - testPoint.Y) - (lineStart.X - testPoint.X) * (lineEnd.Y - lineStart.Y)) /
                   (float)Math.Sqrt(Math.Pow(lineEnd.X - lineStart.X, 2) + Math.Pow(lineEnd.Y - lineStart.Y, 2)) <= tolerance;
        }

        /// <summary>
        /// Treats lines as a closed outline: j starts at the last point, so the first edge tested
        /// runs from last to first. The loop stops at the first edge within tolerance. A single
        /// point makes only a zero-length edge and an empty list makes none, so both give false.
        /// </summary>
        public static bool PointIsNearShape(PointF testPoint, IList<PointF> lines, float tolerance)
        {
            bool lineContainsPoint = false;

            int j = lines.Count - 1;
            for (int i = 0; i < lines.Count && !lineContainsPoint; i++)
            {
                lineContainsPoint = PointIsNearLine(testPoint, lines[j], lines[i], tolerance);
                j = i;
            }

            return lineContainsPoint;
        }

        /// <summary>
        /// Compares the squared distance to the centre with (radius + tolerance) squared, so the
        /// whole disc counts, not only points near its rim. Example with origin (0,0), radius 5 and
        /// tolerance 1: (3,4) gives 25 &lt;= 36, true, and (0,0) is also true.
        /// </summary>
        public static bool PointIsNearCircle(PointF testPoint, PointF origin, float radius, float tolerance)
        {
            //http://en.wikipedia.org/wiki/Circle#Equation_of_a_circle
            return Math.Pow(testPoint.X - origin.X, 2) + Math.Pow(testPoint.Y - origin.Y, 2) <= Math.Pow(radius+tolerance, 2);
        }


        //http://www.codeguru.com/cpp/selected/article.php/c17505/Collision-Detection-of-2D-Convex-Polygons.htm
        static bool CrossProduct(PrecisionPoint a, PrecisionPoint b, PrecisionPoint c)
        {
            // Sign of the z-component of (b - a) x (c - a), true only when it is strictly
            // positive, so collinear points give false just like a turn the other way. Example: a
            // (0,0), b (1,0), c (0,1) gives 1*1 - 0*0 = 1, true.
            return (b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y) > 0;
        }

        /// <summary>
        /// Float twin used by Triangle, IsEar and the PointF convexity check.
        /// </summary>
        static bool CrossProduct(PointF a, PointF b, PointF c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y) > 0;
        }

        /// <summary>
        /// A polygon is convex here when every vertex's turn, taken from its previous to its next
        /// neighbour, gives the same CrossProduct result as vertex 0; the first mismatch returns
        /// false. Because CrossProduct folds zero into false, a collinear vertex passes only when
        /// all other turns are also false. An empty list returns true.
        /// </summary>
        public static bool PolygonIsConvex(IList<PrecisionPoint> points)
        {
            bool sign = false;

            for (int i = 0; i < points.Count; i++)
            {
                // The ternaries wrap indices: vertex 0 uses the last point as its previous, and
                // the last vertex uses point 0 as its next.
                bool newSign = CrossProduct(points[i == 0 ? points.Count - 1 : i - 1], points[i], points[i == points.Count - 1 ? 0 : i + 1]);

                if (i == 0)
                {
                    sign = newSign;
                }
                if (sign != newSign)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Same sign-consistency test on float points. Example: (0,0),(10,0),(10,10),(0,10) gives
        /// positive turns at all four vertices, so the result is true. Moving (10,10) to (3,3)
        /// gives that vertex (-7)(10) - (-10)(3) = -40, so the result is false.
        /// </summary>
        public static bool PolygonIsConvex(IList<PointF> points)
        {
            bool sign = false;

            for (int i = 0; i < points.Count; i++)
            {
                bool newSign = CrossProduct(points[i == 0 ? points.Count - 1 : i - 1], points[i], points[i == points.Count - 1 ? 0 : i + 1]);

                if (i == 0)
                {
                    sign = newSign;
                }
                if (sign != newSign)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Holds three points ordered so that CrossProduct over them is true, unless the three
        /// points are collinear.
        /// </summary>
        public class Triangle
        {
            /// <summary>
            /// Filled once by the constructor with exactly three points; IsInside reads indexes 0
            /// to 2.
            /// </summary>
            public readonly IList<PointF> Points = new List<PointF>(3);
            public Triangle(PointF a, PointF b, PointF c)
            {
                // If a, b, c fail CrossProduct, storing a, c, b flips the sign of the turn, so the
                // stored order passes unless the points are collinear.
                var isClockwise = CrossProduct(a, b, c);
                Points.Clear();
                Points.Add(new PointF(a.X, a.Y));
                Points.Add(new PointF(isClockwise ? b.X : c.X, isClockwise ? b.Y : c.Y));
                Points.Add(new PointF(isClockwise ? c.X : b.X, isClockwise ? c.Y : b.Y));
            }

            /// <summary>
            /// Barycentric test: with v0 = Points[2] - Points[0], v1 = Points[1] - Points[0] and v2
            /// = point - Points[0], it solves v2 = u*v0 + v*v1 from dot products. It accepts only u
            /// &gt; 0, v &gt; 0 and u + v &lt; 1, so points on an edge or vertex count as outside.
            /// Example: for the triangle (0,0),(4,0),(0,4) and point (1,1), the dot products are
            /// 16, 0, 4, 16 and 4, giving u = v = 64/256 = 0.25, which is inside.
            /// </summary>
            public bool IsInside(PointF point)
            {
                var vx2 = point.X - Points[0].X;
                var vy2 = point.Y - Points[0].Y;
                var vx1 = Points[1].X - Points[0].X;
                var vy1 = Points[1].Y - Points[0].Y;
                var vx0 = Points[2].X - Points[0].X;
                var vy0 = Points[2].Y - Points[0].Y;

                var dot00 = vx0 * vx0 + vy0 * vy0;
                var dot01 = vx0 * vx1 + vy0 * vy1;
                var dot02 = vx0 * vx2 + vy0 * vy2;
                var dot11 = vx1 * vx1 + vy1 * vy1;
                var dot12 = vx1 * vx2 + vy1 * vy2;

                // The denominator is zero for collinear corners; float division then yields
                // infinity or NaN instead of throwing.
                var invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
                var u = (dot11 * dot02 - dot01 * dot12) * invDenom;
                var v = (dot00 * dot12 - dot01 * dot02) * invDenom;

                return (u > 0) && (v > 0) && (u + v < 1);
            }
        }

        /// <summary>
        /// Convex pairs go straight to the separating axis test. A concave side is split into
        /// triangles, retried with the point order reversed because IsEar accepts only turns that
        /// fail CrossProduct. If both windings fail, the whole outlines go to the separating axis
        /// test. Otherwise it returns true on the first overlapping piece pair, and false if none
        /// overlaps.
        /// </summary>
        public static bool DetectIntersection(IList<PrecisionPoint> polygonA, IList<PrecisionPoint> polygonB)
        {
            bool polygonAIsConvex = PolygonIsConvex(polygonA);
            bool polygonBIsConvex = PolygonIsConvex(polygonB);

            if (polygonAIsConvex && polygonBIsConvex)
            {
                return DoPolygonsIntersect(polygonA, polygonB);
            }

            if (polygonAIsConvex && !polygonBIsConvex)
            {
                // TriangulatePolygon returns null for unearable shapes; the opposite winding is tried,
                // then the whole outlines are tested directly.
                var triangles = TriangulatePolygon(polygonB) ?? TriangulatePolygon(polygonB.Reverse().ToList());
                if (triangles == null)
                {
                    return DoPolygonsIntersect(polygonA, polygonB);
                }
                for (int i = 0; i < triangles.Count; i++)
                {
                    // Each pass converts polygonA to PointF through the lambda, narrowing double
                    // to float, so the PointF overload matching the float triangles is chosen.
                    if (DoPolygonsIntersect(polygonA.Convert(p => new PointF((float)p.X, (float)p.Y)), triangles[i].Points))
                    {
                        return true;
                    }
                }
            }

            if (!polygonAIsConvex && polygonBIsConvex)
            {
                var triangles = TriangulatePolygon(polygonA) ?? TriangulatePolygon(polygonA.Reverse().ToList());
                if (triangles == null)
                {
                    return DoPolygonsIntersect(polygonA, polygonB);
                }
                for (int i = 0; i < triangles.Count; i++)
                {
                    if (DoPolygonsIntersect(triangles[i].Points, polygonB.Convert(p => new PointF((float)p.X, (float)p.Y))))
                    {
                        return true;
                    }
                }
            }

            // With both sides concave, every triangle of A is tested against every triangle of B,
            // so the work grows with the product of the triangle counts. A failed triangulation of
            // either side falls back to the whole-outline test.
            if (!polygonAIsConvex && !polygonBIsConvex)
            {
                var trianglesA = TriangulatePolygon(polygonA) ?? TriangulatePolygon(polygonA.Reverse().ToList());
                var trianglesB = TriangulatePolygon(polygonB) ?? TriangulatePolygon(polygonB.Reverse().ToList());
                if (trianglesA == null || trianglesB == null)
                {
                    return DoPolygonsIntersect(polygonA, polygonB);
                }

                for (int i = 0; i < trianglesA.Count; i++)
                {
                    for (int j = 0; j < trianglesB.Count; j++)
                    {
                        if (DoPolygonsIntersect(trianglesA[i].Points, trianglesB[j].Points))
                        {
                            return true;
                        }
                    }
                }
            }

            // Reached only after triangle tests ran and none overlapped.
            return false;
        }

        /// <summary>
        /// Float twin of the PrecisionPoint version; here the convex polygon is passed as it is,
        /// with no conversion.
        /// </summary>
        public static bool DetectIntersection(IList<PointF> polygonA, IList<PointF> polygonB)
        {
            bool polygonAIsConvex = PolygonIsConvex(polygonA);
            bool polygonBIsConvex = PolygonIsConvex(polygonB);

            if (polygonAIsConvex && polygonBIsConvex)
            {
                return DoPolygonsIntersect(polygonA, polygonB);
            }

            if (polygonAIsConvex && !polygonBIsConvex)
            {
                var triangles = TriangulatePolygon(polygonB) ?? TriangulatePolygon(polygonB.Reverse().ToList());
                if (triangles == null)
                {
                    return DoPolygonsIntersect(polygonA, polygonB);
                }
                for (int i = 0; i < triangles.Count; i++)
                {
                    if (DoPolygonsIntersect(polygonA, triangles[i].Points))
                    {
                        return true;
                    }
                }
            }

            if (!polygonAIsConvex && polygonBIsConvex)
            {
                var triangles = TriangulatePolygon(polygonA) ?? TriangulatePolygon(polygonA.Reverse().ToList());
                if (triangles == null)
                {
                    return DoPolygonsIntersect(polygonA, polygonB);
                }
                for (int i = 0; i < triangles.Count; i++)
                {
                    if (DoPolygonsIntersect(triangles[i].Points, polygonB))
                    {
                        return true;
                    }
                }
            }

            if (!polygonAIsConvex && !polygonBIsConvex)
            {
                var trianglesA = TriangulatePolygon(polygonA) ?? TriangulatePolygon(polygonA.Reverse().ToList());
                var trianglesB = TriangulatePolygon(polygonB) ?? TriangulatePolygon(polygonB.Reverse().ToList());
                if (trianglesA == null || trianglesB == null)
                {
                    return DoPolygonsIntersect(polygonA, polygonB);
                }

                for (int i = 0; i < trianglesA.Count; i++)
                {
                    for (int j = 0; j < trianglesB.Count; j++)
                    {
                        if (DoPolygonsIntersect(trianglesA[i].Points, trianglesB[j].Points))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        //http://www.codeproject.com/Articles/15573/2D-Polygon-Collision-Detection
        public static bool DoPolygonsIntersect(IList<PrecisionPoint> polygonA, IList<PrecisionPoint> polygonB)
        {
            // Separating axis test: each edge of A and then of B supplies a normal axis, and both
            // polygons are projected onto it. A positive gap between the two intervals proves they
            // are apart and ends the loop with false. If no axis separates them the result stays
            // true, so touching shapes with a gap of 0 count as intersecting.
            bool result = true;

            for (int i = 0; i < polygonA.Count + polygonB.Count; i++)
            {
                // Index i runs over A's edges first, then over B's; i - polygonA.Count maps back
                // into B.
                var edge = i < polygonA.Count
                    ? GetEdge(polygonA, i)
                    : GetEdge(polygonB, i - polygonA.Count);

                // Rotating the edge (x, y) to (-y, x) gives its perpendicular, the axis on which
                // the two outlines are compared.
                var axis = new PrecisionPoint(-edge.Y, edge.X);

                var length = Math.Sqrt(Math.Pow(axis.X, 2) + Math.Pow(axis.Y, 2));

                // Normalising makes the gap a true distance. A zero-length edge from a repeated
                // vertex divides 0 by 0, and the resulting NaN projections make the gap test
                // false, so that axis never separates.
                axis.X = axis.X / length;
                axis.Y = axis.Y / length;

                //Calculate min and max projection of polygons on axis
                double minA = 0;
                double minB = 0;
                double maxA = 0;
                double maxB = 0;

                DoProjectPolygon(axis, polygonA, ref minA, ref maxA);
                DoProjectPolygon(axis, polygonB, ref minB, ref maxB);

                //Check if there's a separating axis
                if ((minA < minB ? minB - maxA : minA - maxB) > 0)
                {
                    // Example with squares spanning [0,1] and [2,3] on both axes, on axis (0,1): A
                    // spans 0..1 and B spans 2..3. Since minA < minB, the gap is 2 - 1 = 1 > 0,
                    // and the polygons are reported apart.
                    result = false;
                    break;
                }
            }

            return result;
        }

        //http://www.codeproject.com/Articles/15573/2D-Polygon-Collision-Detection
        public static bool DoPolygonsIntersect(IList<PointF> polygonA, IList<PointF> polygonB)
        {
            // Float copy of the same test; length is cast back to float to keep the axis a PointF.
            bool result = true;

            for (int i = 0; i < polygonA.Count + polygonB.Count; i++)
            {
                var edge = i < polygonA.Count
                    ? GetEdge(polygonA, i)
                    : GetEdge(polygonB, i - polygonA.Count);

                var axis = new PointF(-edge.Y, edge.X);

                var length = (float)Math.Sqrt(Math.Pow(axis.X, 2) + Math.Pow(axis.Y, 2));

                axis.X = axis.X / length;
                axis.Y = axis.Y / length;

                //Calculate min and max projection of polygons on axis
                float minA = 0;
                float minB = 0;
                float maxA = 0;
                float maxB = 0;

                DoProjectPolygon(axis, polygonA, ref minA, ref maxA);
                DoProjectPolygon(axis, polygonB, ref minB, ref maxB);

                //Check if there's a separating axis
                if ((minA < minB ? minB - maxA : minA - maxB) > 0)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Sums (x2 - x1) * (y2 + y1) over every edge, closing from the last point to the first;
        /// the sum equals minus twice the shoelace signed area. A negative sum returns true.
        /// Example: (0,0),(1,0),(1,1),(0,1) gives 0 + 0 - 2 + 0 = -2, true; that order is
        /// counter-clockwise with Y up and clockwise on a Y-down screen. Collinear or empty input
        /// sums to 0 and returns false.
        /// </summary>
        public static bool IsPolygonClockwise(PointF[] polygon)
        {
            //http://stackoverflow.com/questions/1165647/how-to-determine-if-a-list-of-polygon-points-are-in-clockwise-order

            float sum = 0;

            for (int i = 0; i < polygon.Length; i++)
            {
                var c = polygon[i];
                var n = polygon[i == polygon.Length - 1 ? 0 : i + 1];

                sum += (n.X - c.X) * (n.Y + c.Y);
            }

            return sum < 0;
        }

        /// <summary>
        /// Vector from vertex index to the next vertex, wrapping from the last vertex to vertex 0
        /// so the closing edge is included.
        /// </summary>
        static PrecisionPoint GetEdge(IList<PrecisionPoint> polygon, int index)
        {
            var a = polygon[index];
            var b = polygon[index == polygon.Count - 1 ? 0 : index + 1];

            return new PrecisionPoint(b.X - a.X, b.Y - a.Y);
        }

        static PointF GetEdge(IList<PointF> polygon, int index)
        {
            var a = polygon[index];
            var b = polygon[index == polygon.Count - 1 ? 0 : index + 1];

            return new PointF(b.X - a.X, b.Y - a.Y);
        }

        /// <summary>
        /// Projects each vertex onto axis by dot product and reports the smallest and largest
        /// values. The incoming ref values are overwritten from polygon[0], so at least one vertex
        /// is needed.
        /// </summary>
        static void DoProjectPolygon(PrecisionPoint axis, IList<PrecisionPoint> polygon, ref double minimum, ref double maximum)
        {
            var p = polygon[0];

            var value = axis.X * p.X + axis.Y * p.Y;
            minimum = value;
            maximum = value;

            for (int i = 1; i < polygon.Count; i++)
            {
                p = polygon[i];
                value = p.X * axis.X + p.Y * axis.Y;
                // Checking the maximum only in the else branch is enough: a value below the
                // minimum cannot also exceed the maximum, because minimum <= maximum from the
                // start.
                if (value < minimum)
                {
                    minimum = value;
                }
                else if (value > maximum)
                {
                    maximum = value;
                }
            }
        }

        /// <summary>
        /// Float twin of the double projection.
        /// </summary>
        static void DoProjectPolygon(PointF axis, IList<PointF> polygon, ref float minimum, ref float maximum)
        {
            var p = polygon[0];

            var value = axis.X * p.X + axis.Y * p.Y;
            minimum = value;
            maximum = value;

            for (int i = 1; i < polygon.Count; i++)
            {
                p = polygon[i];
                value = p.X * axis.X + p.Y * axis.Y;
                if (value < minimum)
                {
                    minimum = value;
                }
                else if (value > maximum)
                {
                    maximum = value;
                }
            }
        }

        /// <summary>
        /// Ear clipping: copies the points into a float array and repeatedly removes the first
        /// vertex IsEar accepts, recording the triangle it forms with its neighbours. When three
        /// vertices remain, they form the last triangle. An n-point polygon gives n - 2 triangles;
        /// four points yield one clipped ear plus the final triangle. Returns null for fewer than
        /// three points or when a pass finds no ear, for instance a convex outline whose every turn
        /// passes CrossProduct.
        /// </summary>
        public static IList<Triangle> TriangulatePolygon(IList<PrecisionPoint> points)
        {
            //http://www.flipcode.com/archives/Efficient_Polygon_Triangulation.shtml
            if (points.Count < 3)
            {
                return null;
            }

            // n + 1 slots exceed the n - 2 triangles that can be produced; the result is trimmed
            // to tessIndex + 1 entries at the end.
            var tris = new Triangle[points.Count + 1];
            int tessIndex = 0;
            var workingPoint = new PointF[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                // Narrowing to float here means the triangles, and the later overlap tests on
                // them, use float precision.
                workingPoint[i] = new PointF((float)points[i].X, (float)points[i].Y);
            }

            int currentNumVerts = points.Count;

            //search for an ear
            while (currentNumVerts > 3)
            {
                //index to cut;
                int ear = -1;

                // workingPoint is replaced by a shorter array after every cut, so its length
                // always equals currentNumVerts, and IsEar's wrap-around sees only the remaining
                // vertices.
                for (int i = 0; i < currentNumVerts; i++)
                {
                    if (IsEar(i, workingPoint))
                    {
                        ear = i;
                        break;
                    }
                }

                if (ear == -1)
                {
                    return null;
                }

                // The copy below walks the old array with shuffle and jumps over index ear once,
                // so newPoints keeps the other vertices in their original order. Example: with 5
                // points and ear 2, old indexes 0, 1, 3 and 4 are copied.
                currentNumVerts--;
                var newPoints = new PointF[currentNumVerts];
                int shuffle = 0;

                //Copy the old array over without creating a whole new object
                for (int i = 0; i < currentNumVerts; i++)
                {
                    if (shuffle == ear)
                        shuffle++; //skip the ear

                    newPoints[i] = workingPoint[shuffle];

                    shuffle++;
                }

                // Neighbours are found on the old array, before workingPoint is replaced, so they
                // are the vertices around the ear with wrap-around.
                var lower = (ear == 0) ? (workingPoint.Length - 1) : (ear - 1);
                var upper = (ear == workingPoint.Length - 1) ? 0 : (ear + 1);

                // Passed as ear, next, previous; the Triangle constructor may swap the last two to
                // fix the turn direction.
                tris[tessIndex] = new Triangle(workingPoint[ear], workingPoint[upper], workingPoint[lower]);
                tessIndex++;

                workingPoint = newPoints;

            }

            // The remaining three vertices form the final triangle, stored at tessIndex without
            // incrementing, hence the copy of tessIndex + 1 entries.
            tris[tessIndex] = new Triangle(workingPoint[1], workingPoint[2], workingPoint[0]);

            var triangles = new Triangle[tessIndex + 1];
            for (int i = 0; i <= tessIndex; i++)
            {
                triangles[i] = tris[i];
            }

            return triangles;
        }

        /// <summary>
        /// Float twin of the PrecisionPoint triangulation; the points are copied unchanged.
        /// </summary>
        public static IList<Triangle> TriangulatePolygon(IList<PointF> points)
        {
            //http://www.flipcode.com/archives/Efficient_Polygon_Triangulation.shtml
            if (points.Count < 3)
            {
                return null;
            }

            var tris = new Triangle[points.Count + 1];
            int tessIndex = 0;
            var workingPoint = new PointF[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                workingPoint[i] = points[i];
            }

            int currentNumVerts = points.Count;

            //search for an ear
            while (currentNumVerts > 3)
            {
                //index to cut;
                int ear = -1;

                for (int i = 0; i < currentNumVerts; i++)
                {
                    if (IsEar(i, workingPoint))
                    {
                        ear = i;
                        break;
                    }
                }

                if (ear == -1)
                {
                    return null;
                }

                currentNumVerts--;
                var newPoints = new PointF[currentNumVerts];
                int shuffle = 0;

                //Copy the old array over without creating a whole new object
                for (int i = 0; i < currentNumVerts; i++)
                {
                    if (shuffle == ear)
                        shuffle++; //skip the ear

                    newPoints[i] = workingPoint[shuffle];

                    shuffle++;
                }

                var lower = (ear == 0) ? (workingPoint.Length - 1) : (ear - 1);
                var upper = (ear == workingPoint.Length - 1) ? 0 : (ear + 1);

                tris[tessIndex] = new Triangle(workingPoint[ear], workingPoint[upper], workingPoint[lower]);
                tessIndex++;

                workingPoint = newPoints;

            }

            tris[tessIndex] = new Triangle(workingPoint[1], workingPoint[2], workingPoint[0]);

            var triangles = new Triangle[tessIndex + 1];
            for (int i = 0; i <= tessIndex; i++)
            {
                triangles[i] = tris[i];
            }

            return triangles;
        }

        /// <summary>
        /// An ear candidate's turn CrossProduct(vertex, next, previous) must be false, and no other
        /// vertex may lie strictly inside the triangle of the vertex and its two neighbours.
        /// Vertices on that triangle's edges do not block it, since Triangle.IsInside uses strict
        /// comparisons. Example: in (0,0),(0,10),(10,10),(10,0), vertex 0 has next (0,10) and
        /// previous (10,0), giving 0*0 - 10*10 = -100, false, so the check goes on.
        /// </summary>
        private static bool IsEar(int i, IList<PointF> points)
        {
            //http://polyclipping.googlecode.com/svn/trunk/contrib/
            if (i > points.Count || i < 0 || points.Count < 3) return false;

            // Neighbours wrap: vertex 0 takes the last point as its previous, and the last vertex
            // takes point 0 as its next.
            var upper = i + 1;
            var lower = i - 1;

            if (i == 0)
            {
                lower = points.Count - 1;
            }
            else if (i == points.Count - 1)
            {
                upper = 0;
            }
            if (CrossProduct(points[i], points[upper], points[lower]))
            {
                return false;
            }

            var tri = new Triangle(points[i], points[upper], points[lower]);

            // Every vertex other than the three corners is checked; the first one found inside
            // rejects the candidate.
            for (int j = 0; j < points.Count; j++)
            {
                if (j != i && j != lower && j != upper)
                {
                    if (tri.IsInside(points[j]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Holds when any line vertex is inside the polygon or any line segment crosses a polygon
        /// segment. Containment is tried first, so a line with a vertex inside returns without the
        /// segment loops.
        /// </summary>
        public static bool PolygonIntersectsOrContainsLine(IList<PrecisionPoint> polygonPoints, IList<PrecisionPoint> linePoints)
        {
            return ContainsPoint(polygonPoints, linePoints) ||
                   IntersectsLine(polygonPoints, linePoints);
        }

        /// <summary>
        /// Float twin of the PrecisionPoint form.
        /// </summary>
        public static bool PolygonIntersectsOrContainsLine(IList<PointF> polygonPoints, IList<PointF> linePoints)
        {
            return ContainsPoint(polygonPoints, linePoints) ||
                   IntersectsLine(polygonPoints, linePoints);
        }

        /// <summary>
        /// Compares each polyline segment (i - 1 to i) with each polygon segment (j - 1 to j). Both
        /// lists are walked as open chains, so no segment from the last point back to the first is
        /// built. Returns on the first crossing; fewer than two points on either side gives false.
        /// </summary>
        public static bool IntersectsLine(IList<PrecisionPoint> polygonPoints, IList<PrecisionPoint> linePoints)
        {
            for (int i = 1; i < linePoints.Count; i++)
            {
                var p0 = linePoints[i - 1];
                var p1 = linePoints[i];

                for (int j = 1; j < polygonPoints.Count; j++)
                {
                    var p2 = polygonPoints[j - 1];
                    var p3 = polygonPoints[j];

                    if (LinesIntersect(p2.X, p2.Y, p3.X, p3.Y, p0.X, p0.Y, p1.X, p1.Y))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Float version, using the float LinesIntersect.
        /// </summary>
        public static bool IntersectsLine(IList<PointF> polygonPoints, IList<PointF> linePoints)
        {
            for (int i = 1; i < linePoints.Count; i++)
            {
                var p0 = linePoints[i - 1];
                var p1 = linePoints[i];

                for (int j = 1; j < polygonPoints.Count; j++)
                {
                    var p2 = polygonPoints[j - 1];
                    var p3 = polygonPoints[j];

                    if (LinesIntersect(p2.X, p2.Y, p3.X, p3.Y, p0.X, p0.Y, p1.X, p1.Y))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any point of pts is inside points by the single-point ContainsPoint; an empty
        /// pts gives false.
        /// </summary>
        public static bool ContainsPoint(IList<PrecisionPoint> points, IList<PrecisionPoint> pts)
        {
            for (int i = 0; i < pts.Count; i++)
            {
                if (ContainsPoint(points, pts[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool ContainsPoint(IList<PointF> points, IList<PointF> pts)
        {
            for (int i = 0; i < pts.Count; i++)
            {
                if (ContainsPoint(points, pts[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ray-casting toggle again, with the i/j pair in one for header: j = i++ makes j trail i,
        /// so the first edge runs from the last vertex to vertex 0.
        /// </summary>
        public static bool ContainsPoint(IList<PrecisionPoint> points, PrecisionPoint pt)
        {
            int nvert = points.Count;
            double testx = pt.X;
            double testy = pt.Y;
            bool isInsideShape = false;

            for (int i = 0, j = nvert - 1; i < nvert; j = i++)
            {
                if (((points[i].Y > testy) != (points[j].Y > testy) && (testx < (points[j].X - points[i].X)*(testy - points[i].Y)/(points[j].Y - points[i].Y) + points[i].X)) )
                    isInsideShape = !isInsideShape;
            }

            return isInsideShape;           
        }

        /// <summary>
        /// Float form; the nested if keeps the division behind the straddle check.
        /// </summary>
        public static bool ContainsPoint(IList<PointF> points, PointF pt)
        {
            int nvert = points.Count;
            float testx = pt.X;
            float testy = pt.Y;
            bool isInsideShape = false;

            for (int i = 0, j = nvert - 1; i < nvert; j = i++)
            {
                if (((points[i].Y > testy) != (points[j].Y > testy)))
                {
                    if (testx < (points[j].X - points[i].X)*(testy - points[i].Y)/(points[j].Y - points[i].Y) + points[i].X)
                    {
                        isInsideShape = !isInsideShape;
                    }
                }
            }

            return isInsideShape;
        }

        /// <summary>
        /// Parametric segment test: solves p0 + t(p1 - p0) = p2 + s(p3 - p2) and accepts only when
        /// both parameters lie in 0..1, endpoints included. Example: (0,0)-(2,2) against
        /// (0,2)-(2,0) gives denominator -8 and s = t = 0.5, true. Parallel or collinear segments
        /// make the denominator zero. The division then yields NaN or infinity and the range checks
        /// fail, so the result is false even for overlapping collinear segments.
        /// </summary>
        static bool LinesIntersect(double p0_x, double p0_y, double p1_x, double p1_y, double p2_x, double p2_y, double p3_x, double p3_y)
        {
            double s1_x = p1_x - p0_x; double s1_y = p1_y - p0_y;
            double s2_x = p3_x - p2_x; double s2_y = p3_y - p2_y;

            double s = (-s1_y * (p0_x - p2_x) + s1_x * (p0_y - p2_y)) / (-s2_x * s1_y + s1_x * s2_y);
            double t = (s2_x * (p0_y - p2_y) - s2_y * (p0_x - p2_x)) / (-s2_x * s1_y + s1_x * s2_y);

            return s >= 0 && s <= 1 && t >= 0 && t <= 1;
        }

        /// <summary>
        /// Float copy of the same test, used by the PointF overloads.
        /// </summary>
        static bool LinesIntersect(float p0_x, float p0_y, float p1_x, float p1_y, float p2_x, float p2_y, float p3_x, float p3_y)
        {
            float s1_x = p1_x - p0_x; float s1_y = p1_y - p0_y;
            float s2_x = p3_x - p2_x; float s2_y = p3_y - p2_y;

            float s = (-s1_y * (p0_x - p2_x) + s1_x * (p0_y - p2_y)) / (-s2_x * s1_y + s1_x * s2_y);
            float t = (s2_x * (p0_y - p2_y) - s2_y * (p0_x - p2_x)) / (-s2_x * s1_y + s1_x * s2_y);

            return s >= 0 && s <= 1 && t >= 0 && t <= 1;
        }

        /// <summary>
        /// Same test, which also outputs the crossing point p0 + t(p1 - p0); in the example above
        /// that is (1,1). Both out values are set to 0 when the segments do not cross.
        /// </summary>
        static bool LinesIntersect(float p0_x, float p0_y, float p1_x, float p1_y, float p2_x, float p2_y, float p3_x, float p3_y,
                           out float i_x, out float i_y)
        {
            float s1_x = p1_x - p0_x; float s1_y = p1_y - p0_y;
            float s2_x = p3_x - p2_x; float s2_y = p3_y - p2_y;

            float s = (-s1_y * (p0_x - p2_x) + s1_x * (p0_y - p2_y)) / (-s2_x * s1_y + s1_x * s2_y);
            float t = (s2_x * (p0_y - p2_y) - s2_y * (p0_x - p2_x)) / (-s2_x * s1_y + s1_x * s2_y);

            if (s >= 0 && s <= 1 && t >= 0 && t <= 1)
            {
                i_x = p0_x + (t * s1_x);
                i_y = p0_y + (t * s1_y);
                return true;
            }

            i_x = i_y = 0f;
            return false;
        }

        /// <summary>
        /// Walks lines as an open polyline and returns the start index of the first segment within
        /// tolerance of p by PointIsNearLine. It returns -1 when no segment is, or when there are
        /// fewer than two points. Example with (0,0),(10,0),(10,10), p (10,5) and tolerance 1:
        /// segment 0 fails its box since 5 &gt; 1, and segment 1 has distance 0, so 1 is returned.
        /// </summary>
        public static int GetIndexOfPointOnLines(IList<PointF> lines, PointF p, float tolerance)
        {
            for (int i = 1; i < lines.Count; i++)
            {
                if (PointIsNearLine(p, lines[i - 1], lines[i], tolerance))
                {
                    return i - 1;
                }
            }

            return -1;
        }

    }
}
