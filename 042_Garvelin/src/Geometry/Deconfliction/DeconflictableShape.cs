/*
 * Wraps a tagged polygon as a deconflictable item with a fixed weight of zero. The polygon comes
 * either from explicit vertices or from a centre point and a size.
 */
using System.Drawing;
using Garvelin.Shapes;

namespace Garvelin.Geometry.Deconfliction
{
    public class DeconflictableShape<T> : IDeconflictable
    {
        private readonly Polygon _polygon;

        /// <summary>
        /// Builds an axis-aligned rectangle. For example, centre (10,10), width 4 and height 2 give
        /// corners (8,9), (12,9), (12,11) and (8,11).
        /// </summary>
        public DeconflictableShape(T tag, PointF centrePoint, float width, float height) : this (tag, new [] {new PointF (centrePoint.X-width/2, centrePoint.Y-height/2), new PointF (centrePoint.X+width/2, centrePoint.Y-height/2), new PointF (centrePoint.X+width/2, centrePoint.Y+height/2), new PointF (centrePoint.X-width/2, centrePoint.Y+height/2)})
        {
        }

        public DeconflictableShape(T tag, params PointF[] points)
        {
            Tag = tag;
            _polygon = new Polygon (points);
        }

        public Polygon Shape
        {
            get { return _polygon; }
        }

        public int Weight
        {
            get { return 0; }
        }

        public T Tag { get; private set; }
    }
}
