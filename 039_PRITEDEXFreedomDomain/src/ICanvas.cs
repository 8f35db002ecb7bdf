/*
 * Drawing surface abstraction: a canvas has a size, clip and view regions, primitives for shapes,
 * lines, images and text, and Blit methods that copy it onto a System.Drawing Graphics. New
 * canvases come from GenerateCanvas, and content moves between canvases through CopyFrom.
 */
using System;
using System.Drawing;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// Extends IDisposable, so each canvas, including one returned by GenerateCanvas, can be
    /// released with Dispose or a using block.
    /// </summary>
    public interface ICanvas : IDisposable
    {
	    ICanvas GenerateCanvas(int width, int height);
	    Rectangle ClipRegion { get; set; }
	    Rectangle ViewRegion { get; set; }
	    void     Blit        (Graphics g, Rectangle destination);
        void     Blit        (Graphics g, Rectangle destination, Rectangle position);
        int      Width       { get; }
        int      Height      { get; }
        int      BytesPerPixel { get; }
        void BeginDraw();
        void EndDraw();
        /// <summary>
        /// The arrays are passed by ref, so an implementation may replace any of them and the
        /// caller then holds the new arrays.
        /// </summary>
        void     RotateImage (int xTopLeft, int yTopLeft, ref short[] xiCos, ref short[] xiSin, ref short[] yiCos, ref short[] yiSin, ref short[] xOffsets, ref int[] yOffsets );
        void     Clear       (Color   color);
        void     DrawPolygon (Point[] points,  float penWidth, Color   color, bool dashed);
        /// <summary>
        /// Transparency is a byte, so it ranges from 0 to 255.
        /// </summary>
        void     FillPolygon (Point[] points,  Color   color, byte     transparency);
        void     HatchPolygon(Point[] points,  Color   color);
        void     DrawEllipse (Rectangle bounds, float penWidth, Color   color);
        void     FillEllipse (Rectangle bounds, Color   color, byte     transparency);
        void     HatchEllipse(Rectangle bounds, Color   color);
        void     DrawLine    (Point point1, Point point2, float penWidth, Color   color);
        void     DrawLines   (Point[] locs, float penWidth, Color   color, bool dashed);
        void     DrawIcons   (string imagePath, System.Collections.Generic.IEnumerable<Point> points);
        void     DrawImage   (string imagePath, Rectangle destination);
        void     DrawText    (string text, Color foreColor, Color backColor, int fontHeight, Rectangle area);
        void     DrawText    (string text, Color foreColor, Color backColor, int fontHeight, Point topLeft, bool center);
        void     DrawText    (string text, Color foreColor, Color backColor, Color borderColor, int borderWidth, int fontHeight, Rectangle area);
        void     DrawText    (string text, Color foreColor, Color backColor, Color borderColor, int borderWidth, int fontHeight, Point topLeft, bool centered);
	    void CopyFrom (ICanvas source);
    }
}
