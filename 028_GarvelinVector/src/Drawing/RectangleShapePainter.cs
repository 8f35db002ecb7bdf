/*
 * Outlines a fixed-size rectangle centred on each draw point with a pen it disposes; the begin and
 * end hooks are empty.
 */
using System;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;
using RectangleF = System.Drawing.RectangleF;

namespace Garvelin.Vector.Drawing
{
  internal class RectangleShapePainter : IPainter
  {
    readonly Pen _pen;
    readonly RectangleF _rectBounds;

    public RectangleShapePainter( Pen pen, Int32 rectWidth, Int32 rectHeight )
    {
      _pen = pen;

      // The halves are computed as integers before becoming floats. Width 5 therefore gives x -2,
      // not -2.5, even though the bounds are stored as RectangleF.
      _rectBounds = new RectangleF( -( rectWidth / 2 ), -( rectHeight / 2 ), rectWidth, rectHeight );
    }

    #region IPainter Members
    public Boolean Paint( Graphics g, IVectorDefinition entity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      for ( Int32 i = 0; i < drawPoints.Length; i++ )
      {
        RectangleF rectBounds = _rectBounds;
        rectBounds.Offset( drawPoints[ i ] );

        // The float overload keeps the sub-pixel position of the offset draw point.
        g.DrawRectangle( _pen, rectBounds.X, rectBounds.Y, rectBounds.Width, rectBounds.Height );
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
      _pen.Dispose();
    }

    #endregion
  }
}
