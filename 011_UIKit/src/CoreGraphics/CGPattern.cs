/*
 * Fills a GDI+ path by tiling a drawing callback. The path becomes the clip, and the callback is
 * invoked once per xStep-by-yStep cell over the path's bounding box, with the Graphics translated
 * to each cell's corner. The callback gets a second context on the same Graphics that has the
 * caller's state but no pattern and a white fill. Fills inside the callback therefore draw solid
 * rather than re-entering the pattern.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CoreGraphics
{
    public class CGPattern:IDisposable
    {
            public delegate void DrawPattern(CGContext ctx);
        
        private readonly DrawPattern _drawPattern;
        private readonly nfloat _xStep;
        private readonly nfloat _yStep;

        /// <summary>
        /// Only the callback and the two steps are kept; the other arguments have no effect.
        /// </summary>
        public CGPattern(CGRect bounds, CGAffineTransform matrix, nfloat xStep, nfloat yStep, CGPatternTiling tiling, bool isColored, DrawPattern drawPattern)
        {
            _drawPattern = drawPattern;
            _xStep = xStep;
            _yStep = yStep;
        }

        public void Dispose()
        {
            
        }

        internal void FillPattern(CGContext context, GraphicsPath path)
        {
            FillPattern(context, _xStep, _yStep, path);
        }

        private void FillPattern(CGContext context, nfloat itemWidth, nfloat itemHeight, GraphicsPath path)
        {
            var graphics = context.Graphics;
            var region = new Region(path);
            graphics.Clip = region;
            var bounds = path.GetBounds();

            // One extra row and one extra column cover the remainder; e.g. bounds 45 wide with
            // step 10 give 5 columns at offsets 0 to 40.
            var columns = (int)(bounds.Width / itemWidth) + 1;
            var rows = (int)(bounds.Height / itemHeight) + 1;

            var transformedContext = new CGContext(graphics, context);
    	    transformedContext.SetFillPattern(null, null);
            transformedContext.SetFillColor(1f, 1f, 1f, 1f);
            var mainArea = context.DrawRect;
            var mainWidth = mainArea.Width;
            var mainHeight = mainArea.Height;

            var top = bounds.Top;
            var left = bounds.Left;
            for (var j = 0; j < rows; j++)
            {
                var cellTop = (float)(top + j * itemHeight);
                // Only a negative step can put a cell before the bounds origin.
                if (cellTop < top)
                    continue;
                // A cell starting past DrawRect's height or width ends that loop. With an empty
                // DrawRect, only cells starting at 0 or less are drawn.
                if (cellTop > mainHeight)
                    break;
                for (var i = 0; i < columns; i++)
                {
                    var cellLeft = (float)(left + i * itemWidth);
                    if (cellLeft < left)
                        continue;
                    if (cellLeft > mainWidth)
                        break;
                    // Translates, draws, then translates back, so the callback draws in cell-local
                    // coordinates and the Graphics transform ends where it began.
                    graphics.TranslateTransform(cellLeft, cellTop);
                    _drawPattern(transformedContext);
                    graphics.TranslateTransform(-cellLeft, -cellTop);
                }                
            }

            // Clears the clip entirely rather than restoring any clip that existed before.
            graphics.ResetClip();
        }

        /// <summary>
        /// An empty array leaves the extremes untouched, which gives a rectangle at float.MaxValue
        /// with a negative size.
        /// </summary>
        private static RectangleF FindPolygonBounds(PointF[] polygon)
        {
            float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
            for (var i = 0; i < polygon.Length; i++)
            {
                var p = polygon[i];
                if (p.X < minX)
                    minX = p.X;
                if (p.X > maxX)
                    maxX = p.X;
                if (p.Y < minY)
                    minY = p.Y;
                if (p.Y > maxY)
                    maxY = p.Y;
            }

            return new RectangleF(minX,minY, maxX - minX, maxY - minY);         
        }
    }
}
