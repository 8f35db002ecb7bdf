/*
 * Stores a 16-bit image as a palette of 256 raw colour values followed by one palette index byte
 * per pixel, so it can only hold images with at most 256 distinct colours. The bitmap constructor
 * builds the palette and the per-pixel indexes, and the byte constructor reads the same layout
 * back. CopyToPointer expands the indexes to colours, and GetRawBytes writes the layout out. The
 * palette always has 256 entries, and any unused slots stay zero.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Garvelin.Components.Common;

#endregion

namespace PRITEDEX.Freedom.UI.Drawing
{

    // Assume each pixel is represented by 2 bytes (16 bit format).
    // First 256 bytes are a look up of color indexes, giving a real value for 256*2 = 512 bytes.
    // Following bytes then contain a byte limited to only the indexes, so 256 different types.

    internal class EightBitFormat : ImageFormat
    {
        private const int COLOR_INDEX_LENGTH = 256;

        private readonly short[] _colorIndex;

        private readonly byte[] _compressedBytes;

        private EightBitFormat(int width, int height, int bytesPerPixel, short[] colorIndex, byte[] compressedBytes)
            : base(width, height, bytesPerPixel)
        {
            if (colorIndex.Length != COLOR_INDEX_LENGTH)
            {
                throw new ArgumentException("Color index is invalid.");
            }
            if (bytesPerPixel != sizeof(short))
            {
                throw new NotSupportedException("Only 2 bpp is supported.");
            }

            this._colorIndex = colorIndex;
            this._compressedBytes = compressedBytes;
        }

        /// <summary>
        /// Reads the layout GetRawBytes writes. The first 512 bytes fill the 256-entry palette, and
        /// the remaining dataLength minus 512 bytes are the per-pixel indexes. Only dataLength
        /// bytes of data are used, so a larger buffer can be passed.
        /// </summary>
        public unsafe EightBitFormat(byte[] data, int dataLength, int width, int height, int bytesPerPixel)
            : base(width, height, bytesPerPixel)
        {
            this._colorIndex = new short[COLOR_INDEX_LENGTH];
            this._compressedBytes = new byte[dataLength - COLOR_INDEX_LENGTH * sizeof(short)];

            if (_colorIndex.Length != COLOR_INDEX_LENGTH)
            {
                throw new ArgumentException("Color index is invalid.");
            }
            if (bytesPerPixel != sizeof(short))
            {
                throw new NotSupportedException("Only 2 bpp is supported.");
            }

            fixed (byte* p = data)
            {
                Marshal.Copy((IntPtr)p, _colorIndex, 0, _colorIndex.Length);
                Marshal.Copy((IntPtr)(p + _colorIndex.Length * sizeof(short)), _compressedBytes, 0, _compressedBytes.Length);
            }
        }

        /// <summary>
        /// Both arrays stay all zero when the bitmap has no pixel pointer.
        /// </summary>
        public unsafe EightBitFormat(NativeBitmap bmp)
            : base(bmp)
        {
            this._colorIndex = new short[COLOR_INDEX_LENGTH];
            this._compressedBytes = new byte[bmp.Width * bmp.Height];
            if (bmp.PointerToBytes != IntPtr.Zero)
            {
                IList<short> indexes = CreateColorIndex((byte*)bmp.PointerToBytes.ToPointer(), bmp.Width * bmp.Height * bmp.BytesPerPixel, bmp.BytesPerPixel);

                // A count of exactly 257 is accepted; the loop below drops the colour seen last so
                // that the palette fits in 256 slots.
                if (indexes.Count > (COLOR_INDEX_LENGTH + 1))
                {
                    throw new ArgumentException("This image contains too many colors");
                }

                // Remove transparency
                while (indexes.Count > COLOR_INDEX_LENGTH)
                {
                    indexes.RemoveAt(indexes.Count - 1);
                }

                short* p = (short*)bmp.PointerToBytes.ToPointer();

                // Map each pixel to its colour index
                for (int position = _compressedBytes.Length - 1; position >= 0; position--)
                {
                    // A pixel's index is the position at which CreateColorIndex first met its
                    // colour; for example, the third distinct colour gets byte 2.
                    _compressedBytes[position] = (byte)indexes.IndexOf(p[position]);
                }

                indexes.CopyTo(_colorIndex, 0);
            }
        }

        /// <summary>
        /// Palette plus one byte per pixel: a 64 by 64 tile takes 4096 + 512 = 4608 bytes. This is
        /// the size FromNativeBitmap compares against other formats.
        /// </summary>
        public override int RawSize
        {
            get { return _compressedBytes.Length + _colorIndex.Length * sizeof(short); }
        }

        protected override unsafe void CopyToPointer(byte* pointer)
        {
            short* p = (short*)pointer;

            fixed (byte* val = _compressedBytes)
            {
                // The count is bounded by both the tile size and the index array, so an index
                // array shorter than Width * Height leaves the remaining pixels untouched.
                int pixelCount = (int)Math.Min((long)Width * Height, _compressedBytes.Length);
                for (int position = pixelCount - 1; position >= 0; position--)
                {
                    p[position] = _colorIndex[val[position]];
                }
            }
        }

        protected override byte[] GetRawBytes()
        {
            byte[] bytes =  new byte[RawSize];
            // The palette is copied in the machine's byte order, which is the same order the byte
            // constructor's Marshal.Copy reads it back in.
            Buffer.BlockCopy(_colorIndex, 0, bytes, 0, _colorIndex.Length * sizeof(short));
            Array.Copy(_compressedBytes, 0, bytes, _colorIndex.Length * sizeof(short), _compressedBytes.Length);
            return bytes;
        }
    }
}
