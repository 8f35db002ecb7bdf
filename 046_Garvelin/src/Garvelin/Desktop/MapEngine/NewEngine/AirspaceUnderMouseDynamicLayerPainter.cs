/*
 * Strokes two closed outlines onto a CoreGraphics context. The airspace points are drawn first in
 * translucent red at width 5, then the highlighted points in translucent yellow at width 7, so the
 * highlight lies on top. Each list is turned into canvas coordinates by the converter passed to
 * Draw and joined point to point.
 */
using System.Collections.Generic;
using System.Drawing;
using Garvelin.Charts.Management;
using Garvelin.Components.Common;
using Garvelin.iOS.MapEngine;
using CoreGraphics;

namespace Garvelin.Desktop.MapEngine.NewEngine
{
    public class AirspaceUnderMouseDynamicLayerPainter : IDynamicLayerPainter
    {
        public void Draw(CGContext context, RectangleF rect, AreaCoordinateConvertor coordinateConvertor)
        {
            context.SetLineWidth(5);
            context.SetStrokeColor(1, 0, 0, 0.8f);
            DrawPoints(context, coordinateConvertor, AirspacePoints);
            context.SetLineWidth(7);
            context.SetStrokeColor(1, 1, 0, 0.8f);
            DrawPoints(context, coordinateConvertor, HighlightedPoints);
        }

        /// <summary>
        /// StrokePath runs even when the list is null or empty, in which case no new path is added
        /// before it.
        /// </summary>
        private  void DrawPoints(CGContext context, AreaCoordinateConvertor coordinateConverter, IList<Location> points)
        {
            if (points != null && points.Count > 0)
            {
                PointF currentPoint = coordinateConverter.ToCanvasCoordinate(points[0]);

                context.MoveTo(currentPoint.X, currentPoint.Y);

                for (int i = 1; i < points.Count; i++)
                {
                    PointF pt = coordinateConverter.ToCanvasCoordinate(points[i]);
                    context.AddLineToPoint(pt.X, pt.Y);
                }

                // Closes the ring back to the first point, so points A, B, C give the segments
                // A-B, B-C and C-A.
                context.AddLineToPoint(currentPoint.X, currentPoint.Y);
            }

            context.StrokePath();
        }

        /// <summary>
        /// Always true; this painter asks to be hidden when the map is zoomed out.
        /// </summary>
        public bool HideWhenZoomedOut { get { return true; } }
        public IList<Location> AirspacePoints { get; set; }
        public IList<Location> HighlightedPoints { get; set; }
    }
}
