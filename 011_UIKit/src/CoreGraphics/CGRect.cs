using System;
using System.Drawing;

namespace CoreGraphics
{
    /// <summary>
    /// A rectangle in user space, origin at the top left as in GDI+. Converts implicitly to and
    /// from System.Drawing.RectangleF, and explicitly from a whole-pixel Rectangle such as a
    /// control's Bounds. The members that change or test it use RectangleF's own rules.
    /// </summary>
    public struct CGRect : IEquatable<CGRect>
    {
        public static readonly CGRect Empty = new CGRect();

        public nfloat X { get; set; }

        public nfloat Y { get; set; }

        public nfloat Width { get; set; }

        public nfloat Height { get; set; }

        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }


        public CGRect(double x, double y, double width, double height)
            : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height)
        {
        }

        public CGRect(CGPoint location, CGSize size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public CGPoint Location
        {
            get { return new CGPoint(X, Y); }
            set { X = value.X; Y = value.Y; }
        }

        public CGSize Size
        {
            get { return new CGSize(Width, Height); }
            set { Width = value.Width; Height = value.Height; }
        }

        public nfloat Left => X;

        public nfloat Top => Y;

        public nfloat Right => X + Width;

        public nfloat Bottom => Y + Height;

        public bool Contains(CGPoint point)
        {
            return ((RectangleF)this).Contains(point);
        }

        public bool IntersectsWith(CGRect rect)
        {
            return ((RectangleF)this).IntersectsWith(rect);
        }

        public void Inflate(nfloat x, nfloat y)
        {
            var r = (RectangleF)this;
            r.Inflate((float)x, (float)y);
            this = r;
        }

        public void Offset(nfloat x, nfloat y)
        {
            X += x;
            Y += y;
        }

        public static implicit operator RectangleF(CGRect rect)
        {
            return new RectangleF((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);
        }

        public static implicit operator CGRect(RectangleF rect)
        {
            return new CGRect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static explicit operator CGRect(Rectangle rect)
        {
            return new CGRect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static bool operator ==(CGRect l, CGRect r)
        {
            return l.X == r.X && l.Y == r.Y && l.Width == r.Width && l.Height == r.Height;
        }

        public static bool operator !=(CGRect l, CGRect r)
        {
            return !(l == r);
        }

        public bool Equals(CGRect other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is CGRect other && this == other;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Width.GetHashCode() * 7919) ^ (Height.GetHashCode() * 104729);
        }

        public override string ToString()
        {
            return $"{{X={X}, Y={Y}, Width={Width}, Height={Height}}}";
        }
    }
}
