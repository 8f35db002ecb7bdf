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
    public class Circle
    {
        private readonly PointF _centrePoint;
        private readonly float _radius;

        public Circle(PointF centrePoint, float radius)
        {
            _centrePoint = centrePoint;
            _radius = radius;
        }

        public static Circle BetweenPoints(PointF a, PointF b)
        {
	        PointF centre = new PointF((a.X+b.X)/2, (a.Y+b.Y)/2);
	        float distance = (float)Math.Sqrt((a.X-b.X)*(a.X-b.X)+(a.Y-b.Y)*(a.Y-b.Y));

	        return new Circle(centre, distance/2);
        }

        public PointF CentrePoint
        {
            get { return _centrePoint; }
        }

        public float Radius
        {
            get { return _radius; }
        }

        public float Diameter
        {
            get { return _radius*2; }
        }

        public float Circumference
        {
            get { return Diameter*(float)Math.PI; }
        }

        public float Area
        {
            get { return (float)Math.PI * _radius * _radius; }
        }

        public Polygon ToPolygon(int numberOfPoints)
        {
            float stepAngle = 360.0f/numberOfPoints;
            List<PointF> points = new List<PointF>(numberOfPoints);

            float currentAngle = 0;

            for (int i = 0; i < numberOfPoints; i++)
            {
                points.Add(GetOffsetPoint(_centrePoint, FastMaths.ToRadians(currentAngle), _radius));

                currentAngle += stepAngle;
            }

            return new Polygon(points);
        }

        private static PointF GetOffsetPoint(PointF start, float angleRadians, float distance)
        {
            float deltaX = distance * (float)Math.Sin(angleRadians);
            float deltaY = distance * (float)Math.Cos(angleRadians);

            return new PointF(start.X + deltaX, start.Y + deltaY);
        }

        public override string ToString()
        {
            return string.Format("[Circle: CentrePoint={0}, Radius={1}, Diameter={2}, Circumference={3}, Area={4}]", CentrePoint, Radius, Diameter, Circumference, Area);
        }
    }
}
