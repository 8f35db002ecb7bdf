/*
 * Tracks a set of items as one stack, together with the bounding box of all their shapes. Each
 * added item widens that box. Membership is tested with a box of the fixed object size centred on
 * the bounding box, so the test area keeps its size as the group grows but moves with the centre.
 * CentrePoint reports that same centre.
 */
using System.Collections.Generic;
using System.Drawing;
using Garvelin.Shapes;

namespace Garvelin.Geometry.Deconfliction
{
    public class DeconflictionGroup<T> where T : IDeconflictable
    {
        private readonly IList<T> _items;
        private readonly float _objectWidth;
        private readonly float _objectHeight;

        internal DeconflictionGroup(float width, float heigth, T initialItem) : this(width, heigth)
        {
            AddItem(initialItem);
        }

        /// <summary>
        /// The bounds start at the opposite extremes, so the first added item's bounds replace all
        /// four values.
        /// </summary>
        private float _minX = float.MaxValue;
        private float _maxX = float.MinValue;
        private float _minY = float.MaxValue;
        private float _maxY = float.MinValue;

        internal DeconflictionGroup(float width, float heigth)
        {
            _items = new List<T>(1);
            _objectWidth = width;
            _objectHeight = heigth;
        }

        public IList<T> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Returns the full bounding box as a rectangle, with corners in the order min/min,
        /// min/max, max/max, max/min.
        /// </summary>
        private Polygon ToPolygon()
        {
            return new Polygon (new PointF (_minX, _minY), new PointF (_minX, _maxY), new PointF (_maxX, _maxY), new PointF (_maxX, _minY));
        }

        /// <summary>
        /// For example, bounds x 0..10 and y 0..6 with size 4 by 2 give a box from (3,2) to (7,4).
        /// </summary>
        private Polygon ToSmallPolygon(float width, float height)
        {
            float w = (_maxX - _minX);
            float h = (_maxY - _minY);

            return new Polygon(new PointF(_minX + w / 2 - width / 2, _minY + h / 2 - height / 2), new PointF(_minX + w / 2 - width / 2, _minY + h / 2 + height / 2), new PointF(_minX + w / 2 + width / 2, _minY + h / 2 + height / 2), new PointF(_minX + w / 2 + width / 2, _minY + h / 2 - height / 2));
        }

        /// <summary>
        /// Polygon's separating-axis test counts a gap of exactly zero as intersecting, so shapes
        /// that only touch the box still join.
        /// </summary>
        public bool Contains(Polygon polygon)
        {
            return ToSmallPolygon(_objectWidth, _objectHeight).IntersectsWith(polygon);
        }

        internal void AddItem(T item)
        {
            var shape = item.Shape;
            IList<PointF> points = shape.Points;

            // The shape must have at least one point; an empty point list fails on this indexing.
            float min_x = points[0].X;
            float min_y = points[0].Y;
            float max_x = points[0].X;
            float max_y = points[0].Y;

            for (int i = 1; i < points.Count; i++)
            {
                PointF current = points[i];
                // The else-if skips nothing. Min and max both start at the first point, so no
                // value can be below the minimum and above the maximum at once.
                if (current.X < min_x)
                {
                    min_x = current.X;
                } else if (current.X > max_x)
                {
                    max_x = current.X;
                }

                if (current.Y < min_y)
                {
                    min_y = current.Y;
                }
                else if (current.Y > max_y)
                {
                    max_y = current.Y;
                }
            }

            // The item's own bounds are merged into the group's running bounds before the item is
            // stored.
            if (min_x < _minX)
            {
                _minX = min_x;
            }
            if (min_y < _minY)
            {
                _minY = min_y;
            }
            if (max_x > _maxX)
            {
                _maxX = max_x;
            }
            if (max_y > _maxY)
            {
                _maxY = max_y;
            }

            _items.Add (item);
        }

        public PointF CentrePoint
        {
            // This is the midpoint of the bounds; for example, x 0..10 and y 0..6 give (5,3).
            get { return new PointF((_minX + (_maxX - _minX) / 2), (_minY + (_maxY - _minY) / 2)); }
        }
    }
}
