/*
 * Outlines a fixed polygon template, stored as offsets, at each draw point, using a pen that
 * Dispose releases.
 */
using System;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Vector.Drawing
{
  internal class PolygonShapePainter : IPainter
  {
    readonly PointF[ ] _shapePoints;
    readonly Pen _pen;

    /// <summary>
    /// This scratch array is reused for every draw point, so painting allocates no point array per
    /// point. Its length always matches the template.
    /// </summary>
    readonly PointF[ ] _shapePointsTmpHolder;

    public void Dispose()
    {
      _pen.Dispose();
    }

    public PolygonShapePainter( Pen pen, PointF[ ] shapePoints )
    {
      _shapePoints = shapePoints;
      _shapePointsTmpHolder = new PointF[ shapePoints.Length ];

      _pen = pen;
    }

    public Boolean Paint( Graphics g, IVectorDefinition entity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      for ( Int32 i = 0; i < drawPoints.Length; i++ )
      {
        for ( Int32 j = 0; j < _shapePoints.Length; j++ )
        {
          // For example, template (0,-5),(5,5),(-5,5) at point (100,50) gives
          // (100,45),(105,55),(95,55).
          _shapePointsTmpHolder[ j ] = new PointF( drawPoints[ i ].X + _shapePoints[ j ].X, drawPoints[ i ].Y + _shapePoints[ j ].Y );
        }
        g.DrawPolygon( _pen, _shapePointsTmpHolder );
      }

      return false;
    }
  }
}
