using System;
using System.Collections.Generic;
using System.Drawing;
#if __IOS__ || __MACOS__
using Garvelin.Components.Common;
#else
using Garvelin.Components.Common;
#endif

namespace Garvelin.Shapes
{
    public class Polygon
    {
        public enum EdgeLabel
        {
            Left,
            Right
        }

        private List<PointF> _points;

        public Polygon()
        {
            _points = new List<PointF>();
        }

        public Polygon(List<PointF> points)
        {
            _points = points;
        }

        public Polygon(params PointF[] points) : this(new List<PointF>(points))
        {
        }

        public List<PointF> Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public void Add(PointF pt)
        {
            _points.Add(pt);
        }

        public PointF this[int index]
        {
            get { return _points[index]; }   // Get
        }

        public bool IntersectsOrContainsLine(IList<PointF> linePoints)
        {
            return (ContainsPoint(linePoints) || IntersectsLine(linePoints));
        }

        public bool IntersectsLine(IList<PointF> linePoints)
        {
            for (int je = 1; je < linePoints.Count; je++) {
                PointF line1StartPoint = linePoints[je - 1];
                PointF line1EndPoint = linePoints[je];

                for (int ri = 1; ri <= _points.Count; ri++) {
                    PointF line2StartPoint = _points[ri - 1];
                    PointF line2EndPoint = _points[ri % _points.Count];

                    if (LinesIntersect(line2StartPoint.X, line2StartPoint.Y, line2EndPoint.X, line2EndPoint.Y, 
                        line1StartPoint.X, line1StartPoint.Y, line1EndPoint.X, line1EndPoint.Y)) {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ContainsPoint(IList<PointF> pts)
        {
            for (int i = 0; i < pts.Count; i++)
            {
                if (ContainsPoint(pts[i]))
                    return true;                
            }
            return false;
        }

        public bool ContainsPoint(PointF pt)
        {
            int polyCorners = _points.Count;
            float x = pt.X;
            float y = pt.Y;

            bool result = false;
            int i = 0, j = polyCorners - 1;

            while (i < polyCorners)
            {
                if ((_points[i].Y > y) != (_points[j].Y > y) && (x < ((_points[j].X - _points[i].X)*(y - _points[i].Y)/(_points[j].Y - _points[i].Y) + _points[i].X)))
                {
                    result = !result;
                }
                j = i++;
            }

            return result;
        }

        private static bool LinesIntersect(float p0_x, float p0_y, float p1_x, float p1_y, float p2_x, float p2_y, float p3_x, float p3_y)
        {
            float s1_x, s1_y, s2_x, s2_y;
            s1_x = p1_x - p0_x;     s1_y = p1_y - p0_y;
            s2_x = p3_x - p2_x;     s2_y = p3_y - p2_y;

            float s, t;
            s = (-s1_y * (p0_x - p2_x) + s1_x * (p0_y - p2_y)) / (-s2_x * s1_y + s1_x * s2_y);
            t = (s2_x * (p0_y - p2_y) - s2_y * (p0_x - p2_x)) / (-s2_x * s1_y + s1_x * s2_y);

            return (s >= 0 && s <= 1 && t >= 0 && t <= 1);
        }

        private static bool LinesIntersect(float p0_x, float p0_y, float p1_x, float p1_y, float p2_x, float p2_y, float p3_x, float p3_y, out float i_x, out float i_y)
        {
            float s1_x, s1_y, s2_x, s2_y;
            s1_x = p1_x - p0_x;     s1_y = p1_y - p0_y;
            s2_x = p3_x - p2_x;     s2_y = p3_y - p2_y;

            float s, t;
            s = (-s1_y * (p0_x - p2_x) + s1_x * (p0_y - p2_y)) / (-s2_x * s1_y + s1_x * s2_y);
            t = (s2_x * (p0_y - p2_y) - s2_y * (p0_x - p2_x)) / (-s2_x * s1_y + s1_x * s2_y);

            if (s >= 0 && s <= 1 && t >= 0 && t <= 1) {
                // Collision detected
                i_x = p0_x + (t * s1_x);
                i_y = p0_y + (t * s1_y);
                return true;
            }

            i_x = i_y = 0; // No collision
            return false;
        }

        public static EdgeLabel FindInsideEdgeDirection(PointF[] points)
        {
            int smallestXIndex = FindSmallestXIndex(points);

            PointF smallestPoint = points[smallestXIndex];
            PointF nextPoint = smallestXIndex == points.Length - 1 ? points[0] : points[smallestXIndex + 1];
            PointF previousPoint = smallestXIndex == 0 ? points[points.Length - 1] : points[smallestXIndex - 1];

            double nextTheta = Math.PI / 2 - Math.Atan2(nextPoint.Y - smallestPoint.Y, nextPoint.X - smallestPoint.X);
            double previousTheta = Math.PI / 2 - Math.Atan2(previousPoint.Y - smallestPoint.Y, previousPoint.X - smallestPoint.X);

            if (nextTheta < 0D) {
                nextTheta += 2 * Math.PI;
            }
            if (previousTheta < 0D) {
                previousTheta += 2 * Math.PI;
            }

            double result = previousTheta - nextTheta;
            if (result >= 0) {
                return EdgeLabel.Right;
            }
            else {
                return EdgeLabel.Left;
            }
        }

        private static double RadiansToDegrees(double radians)
        {
            return (radians * 180) / Math.PI;
        }

        private static int FindSmallestXIndex(PointF[] points)
        {
            float smallestX = points[0].X;
            int smallestXIndex = 0;
            for (int i = 1; i < points.Length; i++)
            {
                if (points[i].X < smallestX)
                {
                    smallestX = points[i].X;
                    smallestXIndex = i;
                }
            }
            return smallestXIndex;
        }

        public bool IntersectsWith(Polygon p)
        {
            return DoPolygonsIntersect(this, p);
        }

        public static bool DoPolygonsIntersect(Polygon a, Polygon b)
        {
            return DoPolygonsIntersect(a.Points, b.Points);
        }

        public static bool DoPolygonsIntersect(IList<PointF> polygonA, IList<PointF> polygonB)
        {
            bool polygonsIntersect = true;

            for (int i = 0; i < polygonA.Count + polygonB.Count; i++)
            {
                PointF edge = i < polygonA.Count ? GetEdge(polygonA, i) : GetEdge(polygonB, i - polygonA.Count);
                
                PointF axis = new PointF(-edge.Y, edge.X);
                
                float magnitude = (float)Math.Sqrt(Math.Pow(axis.X, 2) + Math.Pow(axis.Y, 2));
                axis.X = axis.X / magnitude;
                axis.Y = axis.Y / magnitude;

                float minA = 0, minB = 0;
                float maxA = 0, maxB = 0;

                DoProjectPolygon(axis, polygonA, ref minA, ref maxA);
                DoProjectPolygon(axis, polygonB, ref minB, ref maxB);

                float gap = minA < minB ? minB - maxA : minA - maxB;

                if (gap > 0)
                {
                    polygonsIntersect = false;
                    break;
                }
            }

            return polygonsIntersect;
        }

        private static void DoProjectPolygon(PointF axis, IList<PointF> polygon, ref float minimum, ref float maximum)
        {
            float dotProduct = axis.X * polygon[0].X + axis.Y * polygon[0].Y;

            minimum = dotProduct;
            maximum = dotProduct;

            for (int i = 0; i < polygon.Count; i++)
            {
                dotProduct = polygon[i].X * axis.X + polygon[i].Y * axis.Y;

                if (dotProduct < minimum) {
                    minimum = dotProduct;
                }
                else {
                    if (dotProduct > maximum) {
                        maximum = dotProduct;
                    }
                }
            }
        }

        private static PointF GetEdge(IList<PointF> polygon, int index)
        {
            PointF point1 = polygon[index];
            PointF point2 = polygon[index == polygon.Count - 1 ? 0 : index + 1];
            
            return new PointF(point2.X - point1.X, point2.Y - point1.Y);
        }
    }
}
