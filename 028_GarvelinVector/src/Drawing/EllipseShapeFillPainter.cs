/*
 * Fills one ellipse of a fixed pixel size centred on each draw point, using a brush that this
 * painter disposes.
 */
using System;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;
using RectangleF = System.Drawing.RectangleF;

namespace Garvelin.Vector.Drawing
{
  internal class EllipseShapeFillPainter : IPainter
  {
    readonly Brush _brush;
    readonly Rectangle _ellipseBounds;

    public EllipseShapeFillPainter( Brush brush, Int32 ellipseWidth, Int32 ellipseHeight )
    {
      _brush = brush;

      // The bounds are centred on the origin once, so each paint only offsets a copy. Integer
      // halving puts an odd size slightly off centre; width 5 gives x from -2 to 3.
      _ellipseBounds = new Rectangle( -( ellipseWidth / 2 ), -( ellipseHeight / 2 ), ellipseWidth, ellipseHeight );
    }

    //####################################################################

    #region IPainter Members
    public Boolean Paint( Graphics g, IVectorDefinition entity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      for ( Int32 i = 0; i < drawPoints.Length; i++ )
      {
        // Copying the bounds into a local keeps the stored bounds unchanged from one point to the
        // next.
        RectangleF ellipseBounds = _ellipseBounds;
        ellipseBounds.Offset( drawPoints[ i ] );

        g.FillEllipse( _brush, ellipseBounds );
      }

      return false;
    }
    #endregion

    //####################################################################

    #region IDisposable Members
    public void Dispose()
    {
      _brush.Dispose();
    }
    #endregion
  }
}
