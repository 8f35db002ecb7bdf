using System;
using System.Drawing;

namespace CoreGraphics
{
    /// <summary>
    /// A width and height in user space. Converts implicitly to and from System.Drawing.SizeF.
    /// </summary>
    public struct CGSize : IEquatable<CGSize>
    {
        public static readonly CGSize Empty = new CGSize();

        public nfloat Width { get; set; }

        public nfloat Height { get; set; }

        public CGSize(nfloat width, nfloat height)
        {
            Width = width;
            Height = height;
        }


        public CGSize(double width, double height)
            : this((nfloat)width, (nfloat)height)
        {
        }

        public static implicit operator SizeF(CGSize size)
        {
            return new SizeF((float)size.Width, (float)size.Height);
        }

        public static implicit operator CGSize(SizeF size)
        {
            return new CGSize(size.Width, size.Height);
        }

        public static bool operator ==(CGSize l, CGSize r)
        {
            return l.Width == r.Width && l.Height == r.Height;
        }

        public static bool operator !=(CGSize l, CGSize r)
        {
            return !(l == r);
        }

        public bool Equals(CGSize other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is CGSize other && this == other;
        }

        public override int GetHashCode()
        {
            return Width.GetHashCode() ^ (Height.GetHashCode() * 397);
        }

        public override string ToString()
        {
            return $"{{Width={Width}, Height={Height}}}";
        }
    }
}
