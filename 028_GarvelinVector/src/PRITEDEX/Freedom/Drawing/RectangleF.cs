using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PRITEDEX.Freedom.Drawing
{
    /// <summary>
    /// A float rectangle in map units (spherical Mercator or latitude/longitude), held apart from
    /// System.Drawing so the vector data does not depend on a drawing library. Top is Y and Bottom
    /// is Y + Height, as in System.Drawing.
    /// </summary>
    /// <remarks>
    /// Stored raw inside the vector files (tile nodes and shape extents): the four floats X, Y,
    /// Width and Height in this order, 16 bytes. Keep the layout fixed.
    /// </remarks>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct RectangleF
    {
        public static readonly RectangleF Empty = new RectangleF();

        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public RectangleF(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public float X
        {
            get { return _x; }
            set { _x = value; }
        }

        public float Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public float Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public float Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public float Left
        {
            get { return _x; }
        }

        public float Top
        {
            get { return _y; }
        }

        public float Right
        {
            get { return _x + _width; }
        }

        public float Bottom
        {
            get { return _y + _height; }
        }

        public PointF Location
        {
            get { return new PointF(_x, _y); }
        }

        public PointF CentrePoint
        {
            get { return new PointF(_x + _width / 2f, _y + _height / 2f); }
        }

        public float Area
        {
            get { return _width * _height; }
        }

        /// <summary>
        /// True when the two rectangles overlap or touch. Edges count, so the zero-sized extent of
        /// a point shape lying on the edge of a search region is found.
        /// </summary>
        public bool IntersectsWith(RectangleF rect)
        {
            return rect._x <= Right && _x <= rect.Right && rect._y <= Bottom && _y <= rect.Bottom;
        }

        /// <summary>
        /// True when rect lies wholly inside this rectangle, edges included.
        /// </summary>
        public bool Contains(RectangleF rect)
        {
            return _x <= rect._x && rect.Right <= Right && _y <= rect._y && rect.Bottom <= Bottom;
        }

        /// <summary>
        /// Grows this rectangle to the union of itself and rect.
        /// </summary>
        public void ExpandTo(RectangleF rect)
        {
            float right = Math.Max(Right, rect.Right);
            float bottom = Math.Max(Bottom, rect.Bottom);

            _x = Math.Min(_x, rect._x);
            _y = Math.Min(_y, rect._y);
            _width = right - _x;
            _height = bottom - _y;
        }

        /// <summary>
        /// Grows this rectangle to take in the point (x, y).
        /// </summary>
        public void ExpandTo(float x, float y)
        {
            ExpandTo(new RectangleF(x, y, 0, 0));
        }

        /// <summary>
        /// Grows the rectangle by x on the left and right and by y on the top and bottom.
        /// </summary>
        public void Inflate(float x, float y)
        {
            _x -= x;
            _y -= y;
            _width += 2 * x;
            _height += 2 * y;
        }

        public override string ToString()
        {
            return string.Format("{{X={0},Y={1},Width={2},Height={3}}}", _x, _y, _width, _height);
        }
    }
}
