using System;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;

namespace Garvelin.Components.Common
{
    //The Rectangle/RectangleF structs that come bundled with .NET are limited by being 
    //integer or single-precision floating point, which gives only about 7 significant digits. 
    //We need far more accuracy so that we can represent latitude and longitude with 
    //meter/millimeter level accuracy, so instead of RectangleF we define this class.
    //This custom rectangle class uses doubles (through PrecisionPoint) instead of floats.

    public class PrecisionRectangle
    {
        private PrecisionPoint _topLeft;
        private PrecisionPoint _bottomRight;

        /// <summary>
        /// Stores the given point references as they are, so changing a corner point afterwards
        /// changes this rectangle too.
        /// </summary>
        public PrecisionRectangle(PrecisionPoint topLeft, PrecisionPoint bottomRight)
        {
            _topLeft = topLeft;
            _bottomRight = bottomRight;
        }

        public PrecisionRectangle(double topLeftX, double topLeftY, double bottomRightX, double bottomRightY) :
            this(new PrecisionPoint(topLeftX, topLeftY), new PrecisionPoint(bottomRightX, bottomRightY))
        {
        }

        /// <summary>
        /// Gets the width of this rectangle.
        /// </summary>
        /// <returns>The width of this rectangle.</returns>
        public double Width
        {
            // Min and max make the width non-negative whatever order the corners are in.
            get
            {
                double left = Math.Min(_bottomRight.X, _topLeft.X);
                double right = Math.Max(_bottomRight.X, _topLeft.X);
                return (right - left);
            }
        }

        /// <summary>
        /// Gets the height of this rectangle.
        /// </summary>
        /// <returns>The height of this rectangle.</returns>
        public double Height
        {
            // Like Width, this stays non-negative even if the corners are swapped.
            get
            {
                double bottom = Math.Min(_bottomRight.Y, _topLeft.Y);
                double top = Math.Max(_bottomRight.Y, _topLeft.Y);

                return (top - bottom);
            }
        }

        /// <summary>
        /// Returns the top left corner of this rectangle
        /// </summary>
        public PrecisionPoint TopLeft
        {
            get { return _topLeft; }
        }


        /// <summary>
        /// Returns the bottom right corner of this rectangle
        /// </summary>
        public PrecisionPoint BottomRight
        {
            get { return _bottomRight; }
        }

        /// <summary>
        /// Returns a point that is the center of this rectangle
        /// </summary>
        public PrecisionPoint Center
        {
            get { return new PrecisionPoint((_topLeft.X + _bottomRight.X) / 2, (_topLeft.Y + _bottomRight.Y) / 2); }
        }

        /// <summary>
        /// Determines if this rectangle contains a point.
        /// </summary>
        /// <param name="point">The point which may be contained within</param>
        /// <returns>true if this rectangle contains the point; false if not.</returns>
        public bool Contains(PrecisionPoint point)
        {
            return (point.X <= (this._bottomRight.X)) &&
                       (point.X >= (this._topLeft.X)) &&
                       (point.Y >= (this._bottomRight.Y)) &&
                       (point.Y <= (this._topLeft.Y));
        }

        /// <summary>
        /// Determines if this rectangle contains another rectangle.
        /// </summary>
        /// <param name="other">The other rectangle which may be contained within</param>
        /// <returns>true if this rectangle contains the other rectangle; false if not.</returns>
        public bool Contains(PrecisionRectangle other)
        {
            return (other.BottomRight.X <= (this._bottomRight.X)) &&
                   (other.TopLeft.X >= (this._topLeft.X)) &&
                   (other.BottomRight.Y >= (this._bottomRight.Y)) &&
                   (other.TopLeft.Y <= (this._topLeft.Y));
        }

        /// <summary>
        /// Converts this Rectangle object to a human readable string.
        /// </summary>
        /// <returns>A string that represents this Rectangle.</returns>
        public override string ToString()
        {
            // Width and Height here are signed corner differences, unlike the properties. With Y
            // up, the height prints as negative.
            return string.Format("X: {0}, Y: {1}, Width: {2}, Height: {3}", this._topLeft.X, this._topLeft.Y,
                this._bottomRight.X - this._topLeft.X, this._bottomRight.Y - this._topLeft.Y);
        }

        public double Area2D
        { 
            get {
                return this.Width * this.Height;
            }
        }

        /// <summary>
        /// Clamps to the overlapping box: the lower top, the larger left, the higher bottom and the
        /// smaller right. The strict comparisons mean rectangles that only touch along an edge or
        /// corner do not intersect.
        /// </summary>
        public bool Intersects(PrecisionRectangle other)
        {
            //Determine overlapping rectangle if one exists
            double overlap_top_left_Y;
            if (TopLeft.Y > other.TopLeft.Y)
                overlap_top_left_Y = other.TopLeft.Y;
            else
                overlap_top_left_Y = TopLeft.Y;

            double overlap_top_left_X;
            if (TopLeft.X < other.TopLeft.X)
                overlap_top_left_X = other.TopLeft.X;
            else
                overlap_top_left_X = TopLeft.X;

            double overlap_bottom_right_Y;
            if (BottomRight.Y < other.BottomRight.Y)
                overlap_bottom_right_Y = other.BottomRight.Y;
            else
                overlap_bottom_right_Y = BottomRight.Y;

            double overlap_bottom_right_X;
            if (BottomRight.X > other.BottomRight.X)
                overlap_bottom_right_X = other.BottomRight.X;
            else
                overlap_bottom_right_X = BottomRight.X;

            if (overlap_top_left_Y > overlap_bottom_right_Y && overlap_bottom_right_X > overlap_top_left_X)
            { //intersection
                return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the same overlap rule as Intersects. Returns null when the rectangles don't overlap
        /// or only touch.
        /// </summary>
        public PrecisionRectangle Intersect(PrecisionRectangle other)
        {
            //Determine overlapping rectangle if one exists
            double overlap_top_left_Y;
            if (TopLeft.Y > other.TopLeft.Y)
                overlap_top_left_Y = other.TopLeft.Y;
            else
                overlap_top_left_Y = TopLeft.Y;

            double overlap_top_left_X;
            if (TopLeft.X < other.TopLeft.X)
                overlap_top_left_X = other.TopLeft.X;
            else
                overlap_top_left_X = TopLeft.X;

            double overlap_bottom_right_Y;
            if (BottomRight.Y < other.BottomRight.Y)
                overlap_bottom_right_Y = other.BottomRight.Y;
            else
                overlap_bottom_right_Y = BottomRight.Y;

            double overlap_bottom_right_X;
            if (BottomRight.X > other.BottomRight.X)
                overlap_bottom_right_X = other.BottomRight.X;
            else
                overlap_bottom_right_X = BottomRight.X;

            if (overlap_top_left_Y > overlap_bottom_right_Y &&
                    overlap_bottom_right_X > overlap_top_left_X)
            { //intersection
                return new PrecisionRectangle(overlap_top_left_X, overlap_top_left_Y, overlap_bottom_right_X, overlap_bottom_right_Y);
            }
            return null;
        }
    }
}
