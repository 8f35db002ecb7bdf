/*
 * Implements a Core Graphics-style drawing context on top of System.Drawing. Path-building calls
 * add to a pending CGPath, and FillPath, StrokePath or DrawPath render it through the wrapped
 * Graphics, then replace it with an empty one. Colours, line width, dash lengths, fill pattern and
 * a transform live in a value-type state record. SaveState and RestoreState push and pop that
 * record together with a GDI+ graphics state, so they must be called in balanced pairs. Transforms
 * are also applied directly to the Graphics, and that is what drawing uses; the enums at the end
 * supply the mode values these methods take.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;

namespace CoreGraphics
{
    public class CGContext: IDisposable
    {
        /// <summary>
        /// A struct, so assigning or pushing it copies every field. The dash-length array and the
        /// pattern are references, so a copy shares them with the original.
        /// </summary>
        private struct ContextState
        {
            public CGColor FillColor;
            public CGColor StrokeColor;
            public nfloat LineWidth;
            public CGAffineTransform Transform;
            public CGPattern Pattern;
            public nfloat StrokePenDashPhase;
            public nfloat[] StrokePenDashLengths;

            /// <summary>
            /// Starting state: opaque white fill and stroke, width 1, identity transform and no
            /// pattern. Dash phase stays 0 and dash lengths stay null, which gives a solid line.
            /// </summary>
            public static ContextState Create()
            {
                return new ContextState()
                {
                    FillColor = new CGColor(1f, 1f, 1f, 1f),
                    StrokeColor = new CGColor(1f, 1f, 1f, 1f),
                    LineWidth = 1f,
                    Transform = CGAffineTransform.MakeIdentity(),
                    Pattern = null
                };
            }
        }
        private readonly Graphics _graphics;
        /// <summary>
        /// The pending path that path-building calls add to; each fill or stroke replaces it with a
        /// fresh CGPath.
        /// </summary>
        private CGPath _path;
        /// <summary>
        /// Kept in step with _graphicsStateStack: SaveState pushes onto both and RestoreState pops
        /// both.
        /// </summary>
        private Stack<ContextState> _stateStack;
		private Stack<GraphicsState> _graphicsStateStack;
		private GraphicsState _graphicsState;

		/// <summary>
		/// Size of the drawing area, set only by the constructor that takes a rectangle and empty
		/// otherwise. CGPattern uses its width and height to stop tiling.
		/// </summary>
		public RectangleF DrawRect 
		{ 
			get; 
		}


        private ContextState _currentState = ContextState.Create();

        /// <summary>
        /// Turns on high-quality smoothing, interpolation and anti-aliased text on the given
        /// Graphics, which Dispose later disposes.
        /// </summary>
        public CGContext(Graphics graphics)
        {
            _graphics = graphics;
			_graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			_graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            _stateStack = new Stack<ContextState>(1);
			_graphicsStateStack = new Stack<GraphicsState>(1);
            _graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
            _path = new CGPath();
        }

        public CGContext(Graphics graphics, RectangleF drawRect) : this(graphics)
        {
            DrawRect = drawRect;
        }

        /// <summary>
        /// Copies the other context's state record, including colours, width, dashes, pattern and
        /// transform, as a struct copy. Its DrawRect and pending path are not copied, and none of
        /// its transform is applied to the new Graphics.
        /// </summary>
        public CGContext(Graphics graphics, CGContext context) : this(graphics)
        {
            _currentState = context._currentState;
        }

        public void SetFillColor(CGColor color)
        {
            _currentState.FillColor = color;
        }

        public void SetFillColor(nfloat r, nfloat g, nfloat b, nfloat a)
        {
            _currentState.FillColor = new CGColor(r, g, b, a);
        }

        public void SetStrokeColor(CGColor color)
        {
            _currentState.StrokeColor = color;
        }

        public void SetStrokeColor(nfloat r, nfloat g, nfloat b, nfloat a)
        {
            _currentState.StrokeColor = new CGColor(r, g, b, a);
        }

        /// <summary>
        /// Grey overload: the single level g is used for red, green and blue.
        /// </summary>
        public void SetStrokeColor(nfloat g, nfloat a)
        {
            _currentState.StrokeColor = new CGColor(g,g,g,a);
        }

        public void SetLineWidth(nfloat width)
        {
            _currentState.LineWidth = width;
        }

        public void MoveTo(nfloat x, nfloat y)
        {
            _path.MoveToPoint(x, y);
        }

        public void AddLineToPoint(nfloat x, nfloat y)
        {
            _path.AddLineToPoint(x, y);
        }

        private global::System.Drawing.Pen CreateStrokePen()
        {
            var pen = new Pen(_currentState.StrokeColor.ToGdiColour(), (float)_currentState.LineWidth);
            if (_currentState.StrokePenDashLengths != null)
            {
                // GDI+ measures dash lengths in multiples of the pen width, so each length is
                // divided by LineWidth; e.g. width 2 with lengths {6, 4} gives {3, 2}, which GDI+
                // draws as 6 and 4 units.
                var penLengths = new float[_currentState.StrokePenDashLengths.Length];
                for (var j = 0; j < penLengths.Length; j++)
                {
                    penLengths[j] = (float)_currentState.StrokePenDashLengths[j] / (float)_currentState.LineWidth;
                }
                pen.DashPattern = penLengths;
            }

            return pen;
        }

        /// <summary>
        /// Fills each sub-path of the pending path with its own brush, or hands each sub-path to
        /// the current pattern, then discards the pending path.
        /// </summary>
        public void FillPath()
        {
            if (_currentState.Pattern == null)
            {
                foreach (var p in _path.GraphicsPaths)
                {
                    using (var brush = CreateFillBrush())
                    {
                        _graphics.FillPath(brush, p);
                    }
                }
            }
            else
            {
                foreach (var p in _path.GraphicsPaths)
                {
                    _currentState.Pattern.FillPattern(this, p);
                }            
            }
            _path = new CGPath();
        }

        /// <summary>
        /// Strokes each sub-path with a fresh pen built from the current state, then starts a new
        /// empty pending path.
        /// </summary>
        public void StrokePath()
        {
            foreach (var p in _path.GraphicsPaths)
            {
                    // A sub-path holding NaN coordinates is logged and skipped, so the remaining
                    // sub-paths still draw.
                    if (p.PointCount > 0 && p.PathPoints.Any(p1 => float.IsNaN(p1.X) || float.IsNaN(p1.Y)))
                    {
                        System.Console.WriteLine("CGContext.StrokePath path points include NaNs");
                        continue;
                    }

                using (var pen = CreateStrokePen())
                    {
                        _graphics.DrawPath(pen, p);
                    }
            }
            _path = new CGPath();
        }

        public void DrawPath(CGPathDrawingMode mode)
        {
            // FillPath replaces _path, so the same path is put back for the stroke below. Fill
            // only fills, the other modes stroke, and FillStroke and EOFillStroke fill first.
            if (mode == CGPathDrawingMode.Fill)
            {
                FillPath();
                return;
            }
            if (mode == CGPathDrawingMode.FillStroke || mode == CGPathDrawingMode.EOFillStroke)
            {
                var tempPath = _path;
                FillPath();
                _path = tempPath;
            }
            foreach (var p in _path.GraphicsPaths)
            {
                using (var pen = CreateStrokePen())
                {
                    _graphics.DrawPath(pen, p);
                }
            }
            _path = new CGPath();
        }

        public void ClosePath()
        {
        }

        public Graphics Graphics {
            get { return _graphics; }
        }

        /// <summary>
        /// Scales the image to fill rect under the current Graphics transform.
        /// </summary>
        public void DrawImage(CGRect rect, CGImage image)
        {
            _graphics.DrawImage(image.Image, (RectangleF) rect);
        }

        /// <summary>
        /// Graphics.Save captures the GDI+ transform and clip. The state struct is pushed as a
        /// copy, so later Set calls do not alter the saved values.
        /// </summary>
        public void SaveState()
        {
			_graphicsState = _graphics.Save();
			_graphicsStateStack.Push(_graphicsState);
            _stateStack.Push(_currentState);
        }

        /// <summary>
        /// Pops both stacks; calling this without a matching SaveState throws
        /// InvalidOperationException from Stack.Pop. Restoring the GDI+ state undoes any
        /// TranslateCTM, RotateCTM or ScaleCTM made since the save.
        /// </summary>
        public void RestoreState()
        {
            _currentState = _stateStack.Pop();
			_graphicsState = _graphicsStateStack.Pop();
			_graphics.Restore(_graphicsState);
            SetState();
        }

        private void SetState()
        {
        }

        /// <summary>
        /// The translation is recorded in the state's transform and also applied to the Graphics,
        /// and the Graphics transform is what affects drawing.
        /// </summary>
        public void TranslateCTM(nfloat x, nfloat y)
        {
            var transform = _currentState.Transform;
            transform.Translate(x,y);
            _currentState.Transform = transform;
            SetState();                
            _graphics.TranslateTransform((float) x, (float) y);
        }
     
        public void RotateCTM(nfloat radians)
        {
            var transform = _currentState.Transform;
            transform.Rotate(radians);
            _currentState.Transform = transform;
            SetState();
            // GDI+ rotates in degrees, so the angle is converted first.
            _graphics.RotateTransform((float)ToDegrees(radians));
        }

        public void ScaleCTM(nfloat x, nfloat y)
        {
            var transform = _currentState.Transform;
            transform.Scale(x,y);
            _currentState.Transform = transform;
            SetState();
            _graphics.ScaleTransform((float) x, (float) y);
        }

        /// <summary>
        /// Example: π/4 radians gives 45 degrees.
        /// </summary>
        static nfloat ToDegrees(nfloat radians)
        {
            return (nfloat)((float)radians * 180d / Math.PI);    
        }
        public void SetTextDrawingMode(CGTextDrawingMode mode)
        {
            
        }

        public CGAffineTransform TextMatrix { get; set; }

        public CGColor FillColor {
            get { return _currentState.FillColor; }
        }

        public CGColor StrokeColor {
            get { return _currentState.StrokeColor;}
        }

        public void AddEllipseInRect(CGRect rect)
        {
            _path.AddElipseInRect(rect);
        }

        /// <summary>
        /// Rectangles narrower or shorter than 0.5 are skipped. A GDI+ exception while drawing is
        /// written to the console and swallowed rather than thrown.
        /// </summary>
        public void StrokeEllipseInRect(CGRect rect)
        {
            if (rect.Width < 0.5 || rect.Height < 0.5)
                return;
            using (var pen = CreateStrokePen())
            {
                try
                {
                    _graphics.DrawEllipse(pen, (RectangleF) rect);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("StrokeEllipseInRect- {0}", ex.Message);
                    Console.WriteLine("rect {0}, {1}",rect.Width, rect.Height);
                }
            }
        }

        /// <summary>
        /// With a pattern, the pattern fills the ellipse directly, and FillPath then fills and
        /// clears whatever was pending in _path. Without a pattern, a solid brush fills the ellipse
        /// and _path is left untouched.
        /// </summary>
        public void FillEllipseInRect(CGRect rect)
        {
            if (_currentState.Pattern != null)
            {
                using (var p = new GraphicsPath())
                {
                    p.AddEllipse((RectangleF) rect);
                    _currentState.Pattern.FillPattern(this, p);
                    FillPath();
                }                
            }
            else
            {
                using (var brush = new SolidBrush(_currentState.FillColor.ToGdiColour()))
                {
                    _graphics.FillEllipse(brush, (RectangleF) rect);
                }
            }
        }

	    public void AddArc(nfloat x, nfloat y, nfloat radius, nfloat startAngle, nfloat endAngle, bool clockwise)
	    {
		    _path.AddArc(x, y, radius, startAngle, endAngle, clockwise);
	    }

	    public void AddArc(CGRect rect, nfloat startAngle, nfloat endAngle, bool clockwise)
	    {
            _path.AddArc(rect, startAngle, endAngle, clockwise);
        }

	    public void AddQuadCurveToPoint(nfloat cpx, nfloat cpy, nfloat x, nfloat y)
	    {
		    _path.AddQuadCurveToPoint(cpx, cpy, x, y);
	    }

	    public void AddCurveToPoint(nfloat cpx1, nfloat cpy1, nfloat cpx2, nfloat cpy2, nfloat x, nfloat y)
	    {
		    _path.AddCurveToPoint(cpx1, cpy1, cpx2, cpy2, x, y);
	    }

	    /// <summary>
	    /// Clips to rect first so that only that area is cleared to transparent. ResetClip
	    /// afterwards removes every clip, including any set before this call.
	    /// </summary>
	    public void ClearRect(CGRect rect)
        {
            using (var path = new GraphicsPath())
            {
                path.AddRectangle((RectangleF) rect);
                _graphics.SetClip(path);
                _graphics.Clear(Color.Transparent);
				_graphics.ResetClip();
            }     
        }

	    /// <summary>
	    /// Stores the dash settings for the next CreateStrokePen; null lengths mean a solid line.
	    /// </summary>
	    public void SetLineDash(nfloat phase, nfloat[] lengths)
	    {
            _currentState.StrokePenDashPhase = phase;
            _currentState.StrokePenDashLengths = lengths;
        }

	    /// <summary>
	    /// Replaces the pending path with the given object rather than appending to it. That object
	    /// is then used and discarded by the next fill or stroke.
	    /// </summary>
	    public void AddPath(CGPath path)
	    {
		    _path = path;
	    }

        /// <summary>
        /// Adds to the pending path before filling, so any shapes already pending are filled in the
        /// same call.
        /// </summary>
        public void FillRect(CGRect rect)
        {
            AddRect((RectangleF)rect);
            FillPath();
        }

        private Brush CreateFillBrush()
        {
            return new SolidBrush(_currentState.FillColor.ToGdiColour());
        }

        public void SetPatternPhase(CGSize phase)
        {
            
        }

        public void SetStrokeColorWithColor(CGColor colour)
        {
            SetStrokeColor(colour);
        }

        [Obsolete]
        public void SetFontSize(float size)
        {
        }

	    /// <summary>
	    /// Draws at once with the current pen, without touching the pending path.
	    /// </summary>
	    public void StrokeRect(CGRect r)
        {
            using (var pen = CreateStrokePen())
        	    _graphics.DrawRectangle(pen, (float) r.X, (float) r.Y, (float) r.Width, (float) r.Height);
        }

	    /// <summary>
	    /// Points are taken in pairs, 0–1, 2–3 and so on, and each pair is one separate segment.
	    /// </summary>
	    public void StrokeLineSegments(CGPoint[] cgPoints)
	    {
            var pointsF = Array.ConvertAll(cgPoints, item => (PointF) item);
            using (var pen = CreateStrokePen())
	        for (var i = 0; i < pointsF.Length; i+=2)
	        {
	            _graphics.DrawLine(pen, pointsF[i], pointsF[i + 1]);
	        }
	    }

	    public void SetFillColorSpace(CGColorSpace patternColorSpace)
	    {
	        
	    }

        public void AddRect(CGRect r)
        {
            _path.AddRect(r);
        }

        public void SetLineCap(CGLineCap cap)
        {
            
        }

        /// <summary>
        /// Only the pattern is kept and components are ignored. A non-null pattern makes FillPath
        /// and FillEllipseInRect delegate to it.
        /// </summary>
        public void SetFillPattern(CGPattern pattern, nfloat[] components)
        {
            _currentState.Pattern = pattern;
        }

        public void AddLines(CGPoint[] points)
        {
            _path.AddLines(points);
        }

        public CGPoint TextPosition { get; set; }

        public void SetLineJoin(CGLineJoin join)
        {
            
        }

        public void SetBlendMode(CGBlendMode blendMode)
        {
            
        }

        /// <summary>
        /// Expects at least four entries, read in the order red, green, blue, alpha.
        /// </summary>
        public void SetFillColor(nfloat[] components)
        {
            SetFillColor(components[0],components[1],components[2],components[3]);
        }

		public void SetLineDash(nfloat phase, nfloat[] lengths, int count)
		{

		}

		/// <summary>
		/// Turning antialiasing off selects HighSpeed smoothing; turning it on restores the
		/// HighQuality mode set by the constructor.
		/// </summary>
		public void SetShouldAntialias(bool antialias)
		{
			_graphics.SmoothingMode = antialias
				? SmoothingMode.HighQuality
				: System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
		}

		/// <summary>
		/// Disposes the Graphics passed to the constructor as well as the pending path, so the
		/// caller must not use that Graphics afterwards.
		/// </summary>
		public void Dispose()
        {
            _graphics.Dispose();
            _path.Dispose();
        }
    }
    
    public enum CGBlendMode
    {
        Multiply
    }

    public enum CGLineJoin
    {
        Bevel
    }

    public enum CGLineCap
    {
        Round,
        Square,
		Butt
    }
    
    public enum CGTextDrawingMode 
    {
            Fill,
            Stroke,
            FillStroke,
            Invisible,
            Clip,
            FillClip,
            StrokeClip,
            FillStrokeClip
    }

        public enum CGPatternTiling
        {
            ConstantSpacing,
            ConstantSpacingMinimalDistortion,
            NoDistortion
        }

    public enum CGPathDrawingMode
    {
        FillStroke,
        Fill,
        Stroke,
        EOFillStroke,
    }
}
