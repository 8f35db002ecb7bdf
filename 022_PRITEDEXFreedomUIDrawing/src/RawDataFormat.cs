/*
 * Holds an image as a managed byte array of width × height × bytesPerPixel bytes, either adopting
 * a caller's array or copying pixels out of a NativeBitmap. PaintToNativeBitmap copies that array
 * row by row into another NativeBitmap at a pixel offset, clipping whatever falls outside either
 * image. The base ImageFormat gets the pixels through CopyToPointer and GetRawBytes.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using Garvelin.Components.Common;

#endregion

namespace PRITEDEX.Freedom.UI.Drawing
{
    internal class RawDataFormat : ImageFormat
    {
        private readonly byte[] _bytes;

        private readonly int _count;

        // In this case the bytes are already verified, simply re-use the fields for optimisation
        public RawDataFormat(byte[] bytes, int count, int width, int height, int bytesPerPixel)
            : base(width, height, bytesPerPixel)
        {
            // The count must equal the exact product; for example, 4 × 3 pixels at 4 bytes per
            // pixel needs a count of 48.
            if (width * height * bytesPerPixel != count)
            {
                throw new ArgumentException("Size of array does not match image size.");
            }

            // The array is stored without copying, so later changes by the caller show up in this
            // image.
            this._bytes = bytes;
            this._count = count;
        }

        public RawDataFormat(NativeBitmap bmp)
            : base (bmp)
        {
            this._bytes = new byte[bmp.Width * bmp.Height * bmp.BytesPerPixel];
            this._count = _bytes.Length;
            IntPtr pBytes = bmp.PointerToBytes;
            // Without a pixel pointer the buffer stays all zero bytes, and UnlockBits is not
            // called.
            if (pBytes != IntPtr.Zero)
            {
                Marshal.Copy(pBytes, _bytes, 0, _count);
                bmp.UnlockBits();
            }
        }

        public unsafe void PaintToNativeBitmap(NativeBitmap bmp, int x, int y)
        {
            // Rows are copied byte for byte, so differing pixel sizes paint nothing.
            if (bmp.PointerToBytes != IntPtr.Zero && bmp.BytesPerPixel == this.BytesPerPixel)
            {
                int lineOffset = 0;
                // A negative x skips the left source columns; with x = -3 the first 3 source
                // pixels are dropped and drawing starts at column 0.
                if (x < 0)
                {
                    lineOffset = -x;
                    x = 0;
                }

                int rowOffset = 0;
                if (y < 0)
                {
                    rowOffset = -y;
                    y = 0;
                }

                // With Width 10, x 5 and a target 8 wide, copyWidth becomes 3.
                int copyWidth = Width - lineOffset;
                if ((x + copyWidth) > bmp.Width)
                {
                    copyWidth = bmp.Width - x;
                }

                int copyHeight = Height - rowOffset;
                if ((y + copyHeight) > bmp.Height)
                {
                    copyHeight = bmp.Height - y;
                }

                int endRowOffset = rowOffset + copyHeight;

                int srcRowSkipBytes   = Width       * this.BytesPerPixel;
                int destRowSkipBytes = bmp.Width * bmp.BytesPerPixel;

                // From here on the positions are byte offsets, using each image's own row stride.
                y *= destRowSkipBytes;
                rowOffset *= srcRowSkipBytes;
                endRowOffset *= srcRowSkipBytes;

                copyWidth *= this.BytesPerPixel;
                x *= this.BytesPerPixel;

                rowOffset += lineOffset * this.BytesPerPixel;
                y += x;

                byte* pDest = (byte*)bmp.PointerToBytes.ToPointer();
                // A clipped width of zero or less copies nothing.
                if (copyWidth > 0)
                {
                    while (rowOffset < endRowOffset)
                    {
                        Marshal.Copy(this._bytes, rowOffset, (IntPtr)(pDest + y), copyWidth);

                        rowOffset += srcRowSkipBytes;
                        y += destRowSkipBytes;
                    }
                }
            }
        }

        protected override unsafe void CopyToPointer(byte* pointer)
        {
            // The pointer must address at least _count writable bytes.
            Marshal.Copy(_bytes, 0, (IntPtr)pointer, _count);
        }

        protected override byte[] GetRawBytes()
        {
            return _bytes;
        }
    }
}
