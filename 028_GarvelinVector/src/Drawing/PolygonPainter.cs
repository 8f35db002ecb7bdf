/*
 * Draws the closed outline through an entity's draw points with a pen it disposes. Any exception
 * thrown while drawing is caught, its message is logged and the failure is reported through the
 * return value.
 */
using System;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;
using Garvelin.Common;
using Garvelin.Components.Common;

namespace Garvelin.Vector.Drawing
{
  internal class PolygonPainter : IPainter
  {
    readonly Pen _pen;
    readonly Boolean _clip;

    //####################################################################

    public PolygonPainter( Pen pen, Boolean clip )
    {
      _pen = pen;
      _clip = clip;
    }

    public void Dispose()
    {
      _pen.Dispose();
    }

    public Boolean Paint( [NotNull] Graphics g, IVectorDefinition vectorEntity, [NotNull] PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      try
      {
        // One point or none draws nothing and still counts as success.
        if ( drawPoints.Length > 1 )
        {
          g.DrawPolygon( _pen, drawPoints );
        }

        return false;
      }
      catch ( Exception exception )
      {
        Logging.Instance.LogError( exception.Message );
        // True is returned only when drawing threw an exception.
        return true;
      }
    }
  }
}
