using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    ///     A basic, non-geographic type rectangle which uses PrecisionPoint for its coordinates
    /// </summary>
    public class PrecisionRectangle
    {
        #region Private

        private PrecisionPoint _topLeft;
        private PrecisionPoint _bottomRight;

        #endregion

        /// <summary>
        /// Creates a new Precision Rectangle from the specified top left and bottom right corners.
        /// </summary>
        /// <param name="topLeft"></param>
        /// <param name="bottomRight"></param>
        public PrecisionRectangle(PrecisionPoint topLeft, PrecisionPoint bottomRight)
        {
            // The corner points are kept by reference, not copied. Setting X or Y on a passed
            // point later moves this rectangle.
            _topLeft = topLeft;
            _bottomRight = bottomRight;
        }

        /// <summary>
        /// Creates a new Precision Rectangle from the specified top left and bottom right corners.
        /// </summary>
        public PrecisionRectangle(double topLeftX, double topLeftY, double bottomRightX, double bottomRightY)
            : this(new PrecisionPoint(topLeftX, topLeftY), new PrecisionPoint(bottomRightX, bottomRightY))
        {
        }

        /// <summary>
        /// Gets the width of the area. NOTE: This may fail for 180-crossing rectangles
        /// </summary>
        public double Width
        {
            get
            {
                // Min and max make the width independent of corner order, so it is never negative.
                double minimum = Math.Min(_bottomRight.X, _topLeft.X);
                double maximum = Math.Max(_bottomRight.X, _topLeft.X);

                return maximum - minimum;
            }
        }

        /// <summary>
        /// Gets the height of the area.
        /// </summary>
        public double Height
        {
            get
            {
                double minimum = Math.Min(_bottomRight.Y, _topLeft.Y);
                double maximum = Math.Max(_bottomRight.Y, _topLeft.Y);

                return maximum - minimum;
            }
        }

        /// <summary>
        /// The PrecisionPoint for the top left corner
        /// </summary>
        public PrecisionPoint TopLeft
        {
            get
            {
                return _topLeft;
            }
        }

        /// <summary>
        /// The PrecisionPoint for the bottom right corner
        /// </summary>
        public PrecisionPoint BottomRight
        {
            get
            {
                return _bottomRight;
            }
        }

        public PrecisionPoint Center
        {
            get
            {
                // This is the plain midpoint of the corners, with no wrapping across 180.
                return new PrecisionPoint((_topLeft.X + _bottomRight.X) / 2, (_topLeft.Y + _bottomRight.Y) / 2);
            }
        }

        /// <summary>
        /// Tests if a point lies within this region
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool Contains(PrecisionPoint point)
        {
            // This assumes Y grows upward, so TopLeft has the smaller X and the larger Y. Points
            // on an edge count as inside.
            return (point.X <= BottomRight.X && point.X >= TopLeft.X
                    && point.Y >= BottomRight.Y && point.Y <= TopLeft.Y);
        }

        /// <summary>
        /// Tests if an other regioncompletely lies within this region
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Contains(PrecisionRectangle other)
        {
            return (other.BottomRight.X <= BottomRight.X && other.TopLeft.X >= TopLeft.X
                    && other.BottomRight.Y >= BottomRight.Y && other.TopLeft.Y <= TopLeft.Y);
        }

        /// <summary>
        /// Tests if two regions overlap.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Intersects(PrecisionRectangle other)
        {
            // Vertical lines

            double top = (TopLeft.Y > other.TopLeft.Y) ? other.TopLeft.Y : TopLeft.Y;
            // The overlap takes the lowest top, highest left, highest bottom and lowest right of
            // the two rectangles. Example: X ranges 0..10 and 5..15 give left 5 and right 10.
            double left = (TopLeft.X < other.TopLeft.X) ? other.TopLeft.X : TopLeft.X;
            double bottom = (BottomRight.Y < other.BottomRight.Y) ? other.BottomRight.Y : BottomRight.Y;
            double right = (BottomRight.X > other.BottomRight.X) ? other.BottomRight.X : BottomRight.X;


            // The comparison is strict, so rectangles that only share an edge or a corner do not
            // intersect.
            return (top > bottom & right > left);
        }

        /// <summary>
        /// Returns the region where two regions overlap, or null if they do not overlap
        /// </summary>
        /// <returns></returns>
        public PrecisionRectangle Intersect(PrecisionRectangle other)
        {
            // Vertical lines

            double top = (TopLeft.Y > other.TopLeft.Y) ? other.TopLeft.Y : TopLeft.Y;
            double left = (TopLeft.X < other.TopLeft.X) ? other.TopLeft.X : TopLeft.X;
            double bottom = (BottomRight.Y < other.BottomRight.Y) ? other.BottomRight.Y : BottomRight.Y;
            double right = (BottomRight.X > other.BottomRight.X) ? other.BottomRight.X : BottomRight.X;

            if (top > bottom & right > left)
            {
                // Arguments go in the order left, top, right, bottom, matching the (x, y, x, y)
                // constructor.
                return new PrecisionRectangle(left, top, right, bottom);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("X: {0}, Y: {1}, Width: {2}, Height: {3}",
                TopLeft.X, TopLeft.Y, BottomRight.X - TopLeft.X, BottomRight.Y - TopLeft.Y);
        }

        /// <summary>
        /// The simple physical area of this region
        /// </summary>
        public double Area2D
        {
            get
            {
                // Never negative, since Width and Height never are.
                return (Width * Height);
            }
        }

    }
}
