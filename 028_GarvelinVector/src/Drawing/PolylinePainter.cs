/*
 * Draws an open line through the draw points with a pen it disposes, skipping input with fewer
 * than two points. BeginPaint and EndPaint do nothing.
 */
using System;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Vector.Drawing
{
  internal class PolylinePainter : IPainter
  {
    readonly Pen _pen;

    public PolylinePainter( Pen pen )
    {
      _pen = pen;
    }

    public void Dispose()
    {
      _pen.Dispose();
    }

    #region IPainter Members

    public Boolean Paint( Graphics g, IVectorDefinition entity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      if ( drawPoints.Length >= 2 )
        g.DrawLines( _pen, drawPoints );

      return false;
    }

    public void BeginPaint( Graphics g )
    {
    }

    public void EndPaint( Graphics g )
    {
    }

    #endregion
  }
}
