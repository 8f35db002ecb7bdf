/*
 * Fills the polygon formed by all of an entity's draw points with a brush it disposes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Vector.Drawing
{
  internal class SolidFillPainter : IPainter
  {
    readonly Brush _brush;

    public SolidFillPainter( Brush brush )
    {
      _brush = brush;
    }

    public void Dispose()
    {
      _brush.Dispose();
    }

    public Boolean Paint( Graphics g, IVectorDefinition vectorEntity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      if ( drawPoints != null && drawPoints.Length > 0 )
        g.FillPolygon( _brush, drawPoints, FillMode.Winding );

      return false;
    }
  }
}
