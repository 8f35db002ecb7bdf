/*
 * Draws each runway as one short line through its centre, coloured by surface and turned to its
 * true bearing. Paint checks the points and the entity type. DrawRunway then rounds the bearing to
 * ten degrees and takes a precomputed offset that puts the line's ends either side of the centre.
 * The pens live as long as the painter and are released in Dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Vector;
using Garvelin.Vector.Drawing;

namespace PRITEDEX.Freedom.DataAccess.Runways
{
    public class SimpleRunwayPainter : IPainter
    {
        /// <summary>
        /// Offsets for 0, 10, ..., 170 degrees (given in radians) at radius 15: x = 15 sin and y =
        /// 15 cos, rounded, so index 0 is (0, 15) and index 9 is (15, 0). Half a circle suffices
        /// because a line looks the same turned 180 degrees.
        /// </summary>
        private static readonly Point[] _convertsionPoints =
            {
                new Point((int)Math.Round(15*Math.Sin(0)), (int)Math.Round(15*Math.Cos(0))),
                new Point((int)Math.Round(15*Math.Sin(0.17453292519943295)), (int)Math.Round(15*Math.Cos(0.17453292519943295))),
                new Point((int)Math.Round(15*Math.Sin(0.34906585039886591)), (int)Math.Round(15*Math.Cos(0.34906585039886591))),
                new Point((int)Math.Round(15*Math.Sin(0.52359877559829882)), (int)Math.Round(15*Math.Cos(0.52359877559829882))),
                new Point((int)Math.Round(15*Math.Sin(0.69813170079773179)), (int)Math.Round(15*Math.Cos(0.69813170079773179))),
                new Point((int)Math.Round(15*Math.Sin(0.87266462599716477)), (int)Math.Round(15*Math.Cos(0.87266462599716477))),
                new Point((int)Math.Round(15*Math.Sin(1.0471975511965976)), (int)Math.Round(15*Math.Cos(1.0471975511965976))),
                new Point((int)Math.Round(15*Math.Sin(1.2217304763960306)), (int)Math.Round(15*Math.Cos(1.2217304763960306))),
                new Point((int)Math.Round(15*Math.Sin(1.3962634015954636)), (int)Math.Round(15*Math.Cos(1.3962634015954636))),
                new Point((int)Math.Round(15*Math.Sin(1.5707963267948966)), (int)Math.Round(15*Math.Cos(1.5707963267948966))),
                new Point((int)Math.Round(15*Math.Sin(1.7453292519943295)), (int)Math.Round(15*Math.Cos(1.7453292519943295))),
                new Point((int)Math.Round(15*Math.Sin(1.9198621771937625)), (int)Math.Round(15*Math.Cos(1.9198621771937625))),
                new Point((int)Math.Round(15*Math.Sin(2.0943951023931953)), (int)Math.Round(15*Math.Cos(2.0943951023931953))),
                new Point((int)Math.Round(15*Math.Sin(2.2689280275926285)), (int)Math.Round(15*Math.Cos(2.2689280275926285))),
                new Point((int)Math.Round(15*Math.Sin(2.4434609527920612)), (int)Math.Round(15*Math.Cos(2.4434609527920612))),
                new Point((int)Math.Round(15*Math.Sin(2.6179938779914944)), (int)Math.Round(15*Math.Cos(2.6179938779914944))),
                new Point((int)Math.Round(15*Math.Sin(2.7925268031909271)), (int)Math.Round(15*Math.Cos(2.7925268031909271))),
                new Point((int)Math.Round(15*Math.Sin(2.9670597283903604)), (int)Math.Round(15*Math.Cos(2.9670597283903604)))
            };

        private readonly Pen _asphaltPen = new Pen(Color.Black, 4F);
        private readonly Pen _concretePen = new Pen(Color.SlateGray, 4F);
        private readonly Pen _grassPen = new Pen(Color.Green, 4F);
        private readonly Pen _otherPen = new Pen(Color.Blue, 4F);

        public void Dispose()
        {
            _grassPen.Dispose();
            _otherPen.Dispose();
            _concretePen.Dispose();
            _asphaltPen.Dispose();
        }
        /// <summary>
        /// Returns false without drawing when RunwayPoints rejects the points or the entity is not
        /// a RunwayDefinition; otherwise it draws at the RunwayPoints centre and returns true.
        /// </summary>
        public bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints, ICoordinateConverter coordinateConverter, float rotationRadians)
        {
            var points = new RunwayPoints(drawPoints);
            if (!points.IsValid ||
                !(entity is RunwayDefinition))
            {
                return false;
            }
            var runway = (RunwayDefinition)entity;
            DrawRunway(g, runway, points.RunwayCenter);
            return true;
        }

        public void BeginPaint(Graphics g)
        {
        }

        public void EndPaint(Graphics g)
        {
        }

        /// <summary>
        /// Screen y grows downward, so the (x + dx, y - dy) end points along the bearing. Index 7
        /// (70 degrees) gives (14, 5): a line from (cx - 14, cy + 5) to (cx + 14, cy - 5), about 30
        /// long.
        /// </summary>
        private void DrawRunway(Graphics g, RunwayDefinition runway, PointF centerPoint)
        {
            int rotationAngle = GetRoundedAngle(runway.TrueBearing.Degrees);
            Pen pen = GetRunwayPen(runway.Surface);
            Point convertedPoint = _convertsionPoints[rotationAngle];
            g.DrawLine(pen, centerPoint.X - convertedPoint.X, centerPoint.Y + convertedPoint.Y, centerPoint.X + convertedPoint.X, centerPoint.Y - convertedPoint.Y);
        }

        /// <summary>
        /// Asphalt, tarmac and bitumen share the black pen; concrete is slate grey, grass is green,
        /// and any other surface is blue.
        /// </summary>
        private Pen GetRunwayPen(RunwaySurface surface)
        {
            switch (surface)
            {
                case RunwaySurface.Asphalt:
                case RunwaySurface.Tarmac:
                case RunwaySurface.Bitumen:
                    return _asphaltPen;
                case RunwaySurface.Concrete:
                    return _concretePen;
                case RunwaySurface.Grass:
                    return _grassPen;
                default:
                    return _otherPen;
            }
        }

        /// <summary>
        /// Maps degrees to a table index from 0 to 17: divide by ten, round, then subtract 18 until
        /// below 18. 247 gives 24.7, then 25, then 7; 355 gives 35.5, which Math.Round takes to the
        /// even 36, then 0. Only values of 18 and up are wrapped, so headings are expected to be
        /// zero or more.
        /// </summary>
        private int GetRoundedAngle(double heading)
        {
            heading = Math.Round(heading / 10.0);
            while (heading >= 18)
            {
                heading -= 18;
            }
            return (int)heading;
        }
    }
}
