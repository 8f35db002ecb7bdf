/*
 * Records a path as a list of GDI+ GraphicsPath sub-paths plus a current pen position. MoveToPoint
 * starts a new sub-path once the current one has points. Line, curve and arc calls draw from the
 * pen position and move it to their end, so they rely on an earlier move or segment. Arcs take
 * radians and are converted to the degrees and bounding boxes GDI+ uses. CGContext reads the
 * sub-path list and fills or strokes each sub-path separately.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CoreGraphics
{
    public class CGPath:IDisposable
    {
        private GraphicsPath _currentPath;
        /// <summary>
        /// Holds _currentPath as its last entry. New sub-paths are appended, and only Dispose
        /// removes any.
        /// </summary>
        private readonly IList<GraphicsPath> _paths;
        /// <summary>
        /// Pen position. Every move, line, curve and arc call updates it, but AddRect and
        /// AddElipseInRect do not.
        /// </summary>
        private CGPoint _previousPoint;

        internal IList<GraphicsPath> GraphicsPaths {get { return _paths; }}

        public CGPath()
        {
            _currentPath = new GraphicsPath();
            _paths = new List<GraphicsPath>() {_currentPath};
        }

        public void Dispose()
        {
            foreach (var p in _paths)
            {
                p.Dispose();
            }
            _paths.Clear();
        }

        public void MoveToPoint(CGPoint pt)
        {
            MoveToPoint(pt.X, pt.Y);
        }

        public void MoveToPoint(nfloat x, nfloat y)
        {
            _previousPoint = new CGPoint(x, y);
            // A move on an empty sub-path reuses that sub-path, so consecutive moves do not create
            // empty sub-paths.
            if (_currentPath.PointCount > 0)
            {
                _currentPath = new GraphicsPath();
                _paths.Add(_currentPath);
            }
        }

        public void AddLineToPoint(CGPoint pt)
        {
            AddLineToPoint(pt.X, pt.Y);
        }

        public void AddLineToPoint(nfloat x, nfloat y)
        {
            _currentPath.AddLine((float)_previousPoint.X, (float)_previousPoint.Y, (float)x, (float)y);
            _previousPoint = new CGPoint(x, y);
        }

        public void AddLines(CGPoint[] points)
        {
			if (points.Length == 0)
				return;

			// A pen position equal to CGPoint.Empty counts as having none, and then no joining
			// line is drawn. Otherwise the previous position is joined to the first point.
			if (_previousPoint != CGPoint.Empty)
				_currentPath.AddLine((float)_previousPoint.X, (float)_previousPoint.Y, (float)points[0].X, (float)points[0].Y);


			var p = new PointF[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                p[i] = (PointF)points[i];
            }
            _currentPath.AddLines(p);
			_previousPoint = points[points.Length - 1];
		}

		public void AddRect(CGRect rect)
        {
            _currentPath.AddRectangle(rect);
        }

        /// <summary>
        /// A radius of 0 adds nothing. The circle's bounding square is centred on (x, y) with side
        /// 2·radius.
        /// </summary>
        public void AddArc(nfloat x, nfloat y, nfloat radius, nfloat startAngle, nfloat endAngle, bool clockwise)
        {
            if (radius == 0)
                return;
            var x1 = (float) startAngle*180f/(float) Math.PI;
            float sweep;
            // Example with start 0 and end π/2: counterclockwise gives GetSweep(0, π/2) = π/2, a
            // 90° sweep. Clockwise gives -GetSweep(π/2, 0) = -(0 + 2π - π/2), a -270° sweep.
            if (clockwise)
                sweep = -GetSweep(endAngle, startAngle)*180f/(float) Math.PI;
            else
                sweep = GetSweep(startAngle, endAngle) * 180f / (float)Math.PI;
            _currentPath.AddArc(
                                (float)x - (float)radius,
                                (float)y - (float)radius,
                                (float)radius * 2,
                                (float)radius * 2, x1, sweep);

            // Moves the pen to the arc's end so that following segments continue from it.
            if (_currentPath.PointCount > 0)
                _previousPoint = new CGPoint(_currentPath.GetLastPoint().X, _currentPath.GetLastPoint().Y);
        }

        /// <summary>
        /// Returns the angle from start to end going upward, within [0, 2π) for inputs within one
        /// turn. E.g. start 3π/2 and end π/2 give π/2 + 2π - 3π/2 = π.
        /// </summary>
        float GetSweep(nfloat startAngle, nfloat endAngle)
        {
            float sweep;
            if (startAngle > endAngle)
                sweep = (float) endAngle + (float) (2*Math.PI) - (float) startAngle;
            else
                sweep = (float) endAngle - (float) startAngle;
            return sweep;
        }

        /// <summary>
        /// Uses the same sweep rules as the centre-and-radius overload, but rect itself is the
        /// ellipse's bounding box and a zero size is not screened out.
        /// </summary>
        public void AddArc(CGRect rect, nfloat startAngle, nfloat endAngle, bool clockwise)
        {
            var temp = (float) startAngle*180f/(float) Math.PI;
            float sweep;
            if (clockwise)
                sweep = -GetSweep(endAngle, startAngle)*180f/(float) Math.PI;
            else
                sweep = GetSweep(startAngle, endAngle) * 180f / (float)Math.PI;

            _currentPath.AddArc(rect, temp, sweep);

            if (_currentPath.PointCount > 0)
                _previousPoint = new CGPoint(_currentPath.GetLastPoint().X, _currentPath.GetLastPoint().Y);
        }

        /// <summary>
        /// Drawn as a cubic Bézier whose two control points both equal (cpx, cpy).
        /// </summary>
        public void AddQuadCurveToPoint(nfloat cpx, nfloat cpy, nfloat x, nfloat y)
        {
            _currentPath.AddBezier(
                (float)_previousPoint.X, (float)_previousPoint.Y, 
                                (float)cpx, (float)cpy,
                (float)cpx, (float)cpy,
                                (float)x, (float)y);
            _previousPoint = new CGPoint(x, y);
        }

        public void AddCurveToPoint(nfloat cpx1, nfloat cpy1, nfloat cpx2, nfloat cpy2, nfloat x, nfloat y)
        {
            _currentPath.AddBezier(
                (float)_previousPoint.X, (float)_previousPoint.Y,
                            (float)cpx1, (float)cpy1,
                            (float)cpx2, (float)cpy2,
                           (float)x, (float)y);
            _previousPoint = new CGPoint(x, y);
        }

	    public void AddElipseInRect(CGRect rect)
        {
		    _currentPath.AddEllipse(rect);
        }

	    /// <summary>
	    /// The corner radius is taken from height, and the shape is written into the new path's
	    /// first sub-path.
	    /// </summary>
	    public static CGPath FromRoundedRect(CGRect rect, nfloat width, nfloat height)
	    {
            var p = new CGPath();
		    CreateRoundedRect(p._currentPath, (float) rect.X,(float) rect.Y, (float) rect.Width, (float) rect.Height, (float) height);
		    return p;
	    }

		/// <summary>
		/// Traces clockwise from the top-left: four 90° corner arcs in 2·radius squares, joined by
		/// straight edges. Example: x 0, y 0, width 100, height 50, radius 10 gives arc boxes at
		/// (0,0), (80,0), (80,30) and (0,30), with the top edge running from 10 to 90.
		/// </summary>
		private static GraphicsPath CreateRoundedRect (GraphicsPath p, float x, float y, float width, float height, float radius)
		{
			var x2 = x + width;
			var y2 = y + height;
			var xw = x2 - radius;
			var yh = y2 - radius;
			var xrw = x + radius;
			var yrh = y + radius;
			var w = radius * 2;
			var xw2 = x2 - w;
			var yh2 = y2 - w;

			p.StartFigure ();
			p.AddArc (x, y, w, w, 180, 90);
			p.AddLine (xrw, y, xw, y);
			p.AddArc (xw2, y, w, w, 270, 90);
			p.AddLine (x2, yrh, x2, yh);
			p.AddArc (xw2, yh2, w, w, 0, 90);
			p.AddLine (xw, y2, xrw, y2);
			p.AddArc (x, yh2, w, w, 90, 90);
			p.AddLine (x, yh, x, yrh);
			p.CloseFigure ();
			return p;
		}
	}
}
