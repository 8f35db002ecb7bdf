/*
 * A filled and stroked polygon or ellipse, described by floating-point points, colours and an
 * integer stroke width.
 */
using System.Drawing;

namespace PRITEDEX.Freedom.Domain
{
    public enum SvgShapeType
    {
        Polygon,
        Ellipse
    }
    public interface ISvgShape
    {
        Color Fill { get; }
        Color Stroke { get; }
        int StrokeWidth { get; }
        PointF[] Points { get; }
        SvgShapeType ShapeType { get; }
    }
}
