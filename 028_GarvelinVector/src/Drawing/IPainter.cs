/*
 * The contract for drawing one vector entity into a Graphics from already computed points, using a
 * converter and a rotation in radians.
 */
using System;
using System.Drawing;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Vector.Drawing
{
    public interface IPainter : IDisposable
    {
        bool Paint(Graphics g, IVectorDefinition entity, PointF[] drawPoints,
                   ICoordinateConverter coordinateConverter, float rotationRadians);
    }
}
