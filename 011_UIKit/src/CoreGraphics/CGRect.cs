using System;
using System.Drawing;

namespace CoreGraphics
{
    /// <summary>
    /// A rectangle in user space, origin at the top left as in GDI+. Converts implicitly to and
    /// from System.Drawing.RectangleF, and explicitly from a whole-pixel Rectangle such as a
    /// control's Bounds. The members that change or test it use RectangleF's own rules.
    /// </summary>
    public struct CGRect
    {
        public nfloat X { get; set; }

        public nfloat Y { get; set; }

        public nfloat Width { get; }

        public nfloat Height { get; }

        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public CGRect(CGPoint location, CGSize size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public CGPoint Location => new CGPoint(X, Y);

        public CGSize Size => new CGSize(Width, Height);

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
    }
}
