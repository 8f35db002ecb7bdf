/*
 * Builds GDI+ rounded-rectangle paths and wraps one so it can be filled onto the current
 * UIGraphics context. The public Create overloads fill in defaults and all lead to one private
 * builder: corners default to all four and the radius defaults to 5. FromRoundedRect wraps such a
 * path. Fill draws it with the fill colour of the context on top of the UIGraphics stack, so a
 * context must be pushed before Fill is called.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace UIKit
{
    public class UIBezierPath : IDisposable
    {
        /// <summary>
        /// Bit flags that combine with |. All is 15, the four corner bits together.
        /// </summary>
        public enum RectangleCorners
        {
            None = 0,
            TopLeft = 0x1,
            TopRight = 0x2,
            BottomLeft = 0x4,
            BottomRight = 0x8,
            All = TopLeft | TopRight | BottomLeft | BottomRight
        }

        private readonly GraphicsPath _path;

        public static UIBezierPath FromRoundedRect(RectangleF rectangleF, float cornerRadius)
        {
            return new UIBezierPath(Create(rectangleF, cornerRadius));
        }

        public static UIBezierPath FromRoundedRect(CoreGraphics.CGRect rect, float cornerRadius)
        {
            // Converts the CGRect's location and size to GDI+ types before building the path.
            return new UIBezierPath(Create(new RectangleF((PointF)rect.Location, (SizeF)rect.Size), cornerRadius));
        }

        /// <summary>
        /// Takes ownership of the path, because Dispose disposes it.
        /// </summary>
        public UIBezierPath(GraphicsPath path)
        {
            _path = path;
        }

        public void Dispose()
        {
            _path.Dispose();
        }

        public void Fill()
        {
            var context = UIGraphics.GetCurrentContext();

            try
            {
                // A new brush is made from the context's fill colour on every call.
                context.Graphics.FillPath(new SolidBrush(context.FillColor.ToGdiColour()), _path);
            }
            catch (OverflowException ex)
            {
                // An overflow from drawing is printed to the console and not rethrown, so the
                // caller sees no failure.
                Console.WriteLine(ex);
            }
        }

        #region Creation

        /// <summary>
        /// Traces the outline clockwise starting from the left edge. Each corner whose bit is set
        /// becomes a 90-degree arc inside a square box of side 2r. Any other corner becomes two
        /// lines that meet at the square corner, and straight edges join the corners. Example: x=0,
        /// y=0, width 100, height 50 and radius 5 give r2=10. That produces a top-left arc boxed at
        /// (0,0,10,10) starting at 180 degrees, a top edge from (5,0) to (95,0), and a top-right
        /// arc boxed at (90,0,10,10) starting at 270 degrees.
        /// </summary>
        private static GraphicsPath Create(float x, float y, float width, float height, float radius, RectangleCorners corners)
        {
            var xw = x + width;
            var yh = y + height;
            var xwr = xw - radius;
            var yhr = yh - radius;
            var xr = x + radius;
            var yr = y + radius;
            var r2 = radius * 2;
            var xwr2 = xw - r2;
            var yhr2 = yh - r2;

            var p = new GraphicsPath();
            p.StartFigure();

            if (((int)RectangleCorners.TopLeft & (int)corners) == (int)RectangleCorners.TopLeft)
            {
                p.AddArc(x, y, r2, r2, 180, 90);
            }
            else
            {
                p.AddLine(x, yr, x, y);
                p.AddLine(x, y, xr, y);
            }

            p.AddLine(xr, y, xwr, y);

            if (((int)RectangleCorners.TopRight & (int)corners) == (int)RectangleCorners.TopRight)
            {
                p.AddArc(xwr2, y, r2, r2, 270, 90);
            }
            else
            {
                p.AddLine(xwr, y, xw, y);
                p.AddLine(xw, y, xw, yr);
            }

            p.AddLine(xw, yr, xw, yhr);

            if (((int)RectangleCorners.BottomRight & (int)corners) == (int)RectangleCorners.BottomRight)
            {
                p.AddArc(xwr2, yhr2, r2, r2, 0, 90);
            }
            else
            {
                p.AddLine(xw, yhr, xw, yh);
                p.AddLine(xw, yh, xwr, yh);
            }

            p.AddLine(xwr, yh, xr, yh);

            if (((int)RectangleCorners.BottomLeft & (int)corners) == (int)RectangleCorners.BottomLeft)
            {
                p.AddArc(x, yhr2, r2, r2, 90, 90);
            }
            else
            {
                p.AddLine(xr, yh, x, yh);
                p.AddLine(x, yh, x, yhr);
            }

            p.AddLine(x, yhr, x, yr);
            p.CloseFigure();
            return p;
        }

        public static GraphicsPath Create(RectangleF rect, float radius, RectangleCorners c)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height, radius, c);
        }

        public static GraphicsPath Create(float x, float y, float width, float height, float radius)
        {
            return Create(x, y, width, height, radius, RectangleCorners.All);
        }

        public static GraphicsPath Create(RectangleF rect, float radius)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height, radius);
        }

        public static GraphicsPath Create(float x, float y, float width, float height)
        {
            // A radius of 5 is used when none is given.
            return Create(x, y, width, height, 5f);
        }

        public static GraphicsPath Create(RectangleF rect)
        {
            return Create(rect.X, rect.Y, rect.Width, rect.Height);
        }
        #endregion
    }
}
