/*
 * Fills a fixed-size rectangle centred on each draw point with a brush it disposes; the begin and
 * end hooks are empty.
 */
using System;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;
using RectangleF = System.Drawing.RectangleF;

namespace Garvelin.Vector.Drawing
{
  internal class RectangleShapeFillPainter:IPainter
  {
    readonly Brush _brush;
    readonly Rectangle _rectBounds;

    public RectangleShapeFillPainter( Brush brush, Int32 rectWidth, Int32 rectHeight )
    {
      _brush = brush;

      // Halving uses integer division, so width 7 gives x from -3 to 4 and the extra pixel falls
      // to the right of the point.
      _rectBounds = new Rectangle( -( rectWidth / 2 ), -( rectHeight / 2 ), rectWidth, rectHeight );
    }



    #region IPainter Members
    public Boolean Paint( Graphics g, IVectorDefinition entity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      for ( Int32 i = 0; i < drawPoints.Length; i++ )
      {
        // Converting the stored Rectangle to a local RectangleF lets it take the fractional draw
        // point without changing the shared bounds.
        RectangleF rectangle = _rectBounds;
        rectangle.Offset( drawPoints[ i ] );

        g.FillRectangle( _brush, rectangle );
      }

      return false;
    }

    public void BeginPaint( Graphics g )
    {
    }

    public void EndPaint( Graphics g )
    {
    }

    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      _brush.Dispose();
    }

    #endregion
  }
}
