using System;
using System.Drawing;

namespace CoreGraphics
{
    /// <summary>
    /// A width and height in user space. Converts implicitly to System.Drawing.SizeF.
    /// </summary>
    public struct CGSize
    {
        public nfloat Width { get; set; }

        public nfloat Height { get; set; }

        public CGSize(nfloat width, nfloat height)
        {
            Width = width;
            Height = height;
        }

        public static implicit operator SizeF(CGSize size)
        {
            return new SizeF((float)size.Width, (float)size.Height);
        }
    }
}
