/*
 * Stores the fill colour, stroke colour, stroke width, points and shape type of one shape exactly
 * as given to the constructor, and exposes them read-only through ISvgShape.
 */
using System.Drawing;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// Minimal abstraction of a shape implemented using SVG primitives.
    /// </summary>
    internal class SvgShape : ISvgShape
    {
        private Color _fill;
        private Color _lineColor;
        private int _penWidth;
        private PointF[] _points;
        private SvgShapeType _type;

        public SvgShape(Color fillColor, Color lineColor, int penWidth, PointF[] points, SvgShapeType type)
        {
            _fill = fillColor;
            _lineColor = lineColor;
            _penWidth = penWidth;
            _points = points;
            _type = type;
        }

        public Color Fill
        {
            get { return _fill; }
        }

        public Color Stroke
        {
            get { return _lineColor; }
        }

        public int StrokeWidth
        {
            get { return _penWidth; }
        }

        /// <summary>
        /// This returns the caller's array without copying it, so later changes to its elements
        /// show through this shape.
        /// </summary>
        public PointF[] Points
        {
            get { return _points; }
        }

        public SvgShapeType ShapeType
        {
            get { return _type; }
        }
    }
}
