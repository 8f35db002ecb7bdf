/*
 * Draws the outline of a fixed-size ellipse centred on each draw point, using a pen that Dispose
 * releases. It matches the fill painter except that it strokes rather than fills.
 */
using System;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;
using RectangleF = System.Drawing.RectangleF;

namespace Garvelin.Vector.Drawing
{
  internal class EllipseShapePainter : IPainter
  {
    readonly Rectangle _ellipseBounds;
    readonly Pen _pen;

    public EllipseShapePainter( Pen pen, Int32 ellipseWidth, Int32 ellipseHeight )
    {
      _pen = pen;

      // Uses the same origin-centred bounds as the fill painter; for example, height 9 gives y
      // from -4 to 5.
      _ellipseBounds = new Rectangle( -( ellipseWidth / 2 ), -( ellipseHeight / 2 ), ellipseWidth, ellipseHeight );
    }

    #region IPainter Members

    public Boolean Paint( Graphics g, IVectorDefinition entity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      for ( Int32 i = 0; i < drawPoints.Length; i++ )
      {
        RectangleF ellipseBounds = _ellipseBounds;
        ellipseBounds.Offset( drawPoints[ i ] );

        g.DrawEllipse( _pen, ellipseBounds );
      }

      return false;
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
