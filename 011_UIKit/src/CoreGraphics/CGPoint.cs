/*
 * Holds an X and Y pair of nfloat values. The implicit conversions narrow each coordinate to float
 * for PointF and widen it back, so a round trip through GDI+ loses double precision. Equality
 * compares both coordinates exactly.
 */
using System;
using System.Drawing;

namespace CoreGraphics
{
    /// <summary>
    /// A point in user space. Converts implicitly to and from System.Drawing.PointF, so it can be
    /// handed straight to GDI+ calls.
    /// </summary>
    public struct CGPoint
    {
        public static readonly CGPoint Empty = new CGPoint();

        public nfloat X { get; set; }

        public nfloat Y { get; set; }

        public CGPoint(nfloat x, nfloat y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// A double needs an explicit cast to nfloat, so this overload lets callers pass doubles
        /// directly.
        /// </summary>
        public CGPoint(double x, double y)
            : this((nfloat)x, (nfloat)y)
        {
        }

        public static implicit operator PointF(CGPoint point)
        {
            return new PointF((float)point.X, (float)point.Y);
        }

        public static implicit operator CGPoint(PointF point)
        {
            return new CGPoint(point.X, point.Y);
        }

        public static bool operator ==(CGPoint l, CGPoint r)
        {
            return l.X == r.X && l.Y == r.Y;
        }

        public static bool operator !=(CGPoint l, CGPoint r)
        {
            return !(l == r);
        }

        public override bool Equals(object obj)
        {
            return obj is CGPoint other && this == other;
        }

        public override int GetHashCode()
        {
            // Multiplying Y's hash by 397 keeps (1,2) and (2,1) from hashing alike, as a plain XOR
            // would.
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }
    }
}
