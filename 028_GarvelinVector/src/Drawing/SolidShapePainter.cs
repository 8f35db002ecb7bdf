/*
 * Fills a fixed polygon template, stored as offsets, translated to each draw point, using a brush
 * that Dispose releases.
 */
using System;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Vector.Drawing
{
  internal class SolidShapePainter : IPainter
  {
    readonly PointF[ ] _shapePoints;
    readonly Brush _brush;

    /// <summary>
    /// A scratch buffer sized to the template at construction; it is overwritten for every draw
    /// point before FillPolygon reads it.
    /// </summary>
    readonly PointF[ ] _shapePointsTmpHolder;

    public void Dispose()
    {
      _brush.Dispose();
    }

    public SolidShapePainter( Brush brush, PointF[ ] shapePoints )
    {
      _shapePoints = shapePoints;
      _shapePointsTmpHolder = new PointF[ shapePoints.Length ];

      _brush = brush;
    }

    public Boolean Paint( Graphics g, IVectorDefinition entity, PointF[ ] drawPoints, ICoordinateConverter coordinateConverter, Single rotationRadians )
    {
      for ( Int32 i = 0; i < drawPoints.Length; i++ )
      {
        for ( Int32 j = 0; j < _shapePoints.Length; j++ )
        {
          // For example, offset (-3,2) at draw point (40,10) becomes (37,12).
          _shapePointsTmpHolder[ j ] = new PointF( drawPoints[ i ].X + _shapePoints[ j ].X, drawPoints[ i ].Y + _shapePoints[ j ].Y );
        }
        g.FillPolygon( _brush, _shapePointsTmpHolder );
      }

      return false;
    }

    public void BeginPaint( Graphics g )
    {
    }

    public void EndPaint( Graphics g )
    {
    }
  }
}
