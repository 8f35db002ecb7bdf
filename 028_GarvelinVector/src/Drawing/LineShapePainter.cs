/*
 * Draws one open line through the draw points in order, using a pen that Dispose releases.
 */
using System.Drawing;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Vector.Drawing
{
  public class LineShapePainter : IPainter
  {
    Pen _pen;

    #region IDisposable Members

    public void Dispose()
    {
      _pen.Dispose();
    }

    #endregion

    public LineShapePainter( Pen pen )
    {
      _pen = pen;
    }

    public System.Boolean Paint( Graphics g, IVectorDefinition entity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, float rotationRadians )
    {
      // Input with fewer than two points draws nothing, since a line needs at least two points.
      if ( drawPoints.Length > 1 )
      {
        g.DrawLines( _pen, drawPoints );
      }

      return false;
    }
  }
}
