using System;
#if __IOS__
using ADrawing = Garvelin.iOS.Common.Drawing;
#else
using ADrawing = System.Drawing;
#endif

namespace Garvelin.Shapes
{
    public class Triangle
    {
        public readonly ADrawing.PointF[] _points = new ADrawing.PointF[3];

	    public Triangle(ADrawing.PointF a, ADrawing.PointF b, ADrawing.PointF c)
	    {
		    bool ccw = CrossProduct(a, b, c);
		    _points[0] = new ADrawing.PointF(a.X, a.Y);
		    _points[1] = new ADrawing.PointF(ccw?b.X:c.X, ccw?b.Y:c.Y);
		    _points[2] = new ADrawing.PointF(ccw?c.X:b.X, ccw?c.Y:b.Y);

	    }

	    public bool IsInside(ADrawing.PointF point)
	    {
		    float v0x = point.X - _points[0].X;
		    float v0y = point.Y - _points[0].Y;
		    float v1x = _points[1].X - _points[0].X;
		    float v1y = _points[1].Y - _points[0].Y;
		    float v2x = _points[2].X - _points[0].X;
		    float v2y = _points[2].Y - _points[0].Y;

		    float dot00 = v2x * v2x + v2y * v2y;
		    float dot01 = v2x * v1x + v2y * v1y;
		    float dot02 = v2x * v0x + v2y * v0y;
		    float dot11 = v1x * v1x + v1y * v1y;
		    float dot12 = v1x * v0x + v1y * v0y;

		    float invDenom = 1 / (dot00 * dot11 - dot01 * dot01);
		    float u = (dot11 * dot02 - dot01 * dot12) * invDenom;
		    float v = (dot00 * dot12 - dot01 * dot02) * invDenom;

		    return (u > 0) && (v > 0) && (u + v < 1);
	    }

        private static bool CrossProduct(ADrawing.PointF a, ADrawing.PointF b, ADrawing.PointF c)
	    {
            return (b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y) > 0;
	    }

        public static bool LineIntersect(out ADrawing.PointF IntersectPoint, ADrawing.PointF
               L1StartPoint, ADrawing.PointF L1EndPoint, ADrawing.PointF L2StartPoint, ADrawing.PointF
               L2EndPoint, out double L1IntersectPos, out double L2IntersectPos)
        {
            IntersectPoint = new ADrawing.PointF();
            float x, y, L1interPos;

            float L2dx = L2EndPoint.X - L2StartPoint.X;
            float L2dy = L2EndPoint.Y - L2StartPoint.Y;
            float L1dx = L1EndPoint.X - L1StartPoint.X;
            float L1dy = L1EndPoint.Y - L1StartPoint.Y;
            float denominator = L1dx * L2dy - L1dy * L2dx;

            L1IntersectPos = 0;
            L2IntersectPos = 0;

            if (Math.Abs(denominator) < 0.01) return false;

            x = L1StartPoint.X - L2StartPoint.X;
            y = L1StartPoint.Y - L2StartPoint.Y;
            L1interPos = (y * L2dx - x * L2dy) / denominator;
            float L2interPos = (y * L1dx - x * L1dy) / denominator;

            float ix = L1StartPoint.X + L1interPos * L1dx;
            float iy = L1StartPoint.Y + L1interPos * L1dy;

            IntersectPoint.X = ix;
            IntersectPoint.Y = iy;

            L1IntersectPos = L1interPos;
            L2IntersectPos = L2interPos;

            return true;
        }

        public ADrawing.PointF[] Points
        {
            get { return _points; }
        }
    }
}
