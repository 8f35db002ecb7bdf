/*
 * Stores a 16-bit image as a 256-entry palette of raw colour values followed by run-length pairs,
 * each made of a palette index byte and a run length byte. The bitmap constructor builds the
 * palette from distinct colours and encodes runs in pixel order, and the byte constructor reads
 * the layout back. CopyToPointer decodes the pairs from last to first, filling pixels from the end
 * of the image. Images with long single-colour runs take fewer bytes than one byte per pixel.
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
    // Following bytes then contain a byte tuple (byte = color index, byte = repetitions)

    internal class SimpleRleFormat : ImageFormat
    {
        private const int COLOR_INDEX_LENGTH = 256;

        private readonly short[] _colorIndex;

        private readonly byte[] _compressedBytes;

        public override int RawSize
        {
            get { return _compressedBytes.Length + _colorIndex.Length * sizeof(short); }
        }

        private SimpleRleFormat(int width, int height, int bytesPerPixel, short[] colorIndex, byte[] compressedBytes)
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
            if (compressedBytes.Length % 2 != 0)
            {
                throw new ArgumentException("Data provided is invalid.");
            }

            this._colorIndex = colorIndex;
            this._compressedBytes = compressedBytes;
        }

        /// <summary>
        /// Splits the input the same way EightBitFormat does: 512 bytes of palette, then
        /// allDataLength minus 512 bytes of pairs.
        /// </summary>
        public unsafe SimpleRleFormat(byte[] allData, int allDataLength, int width, int height, int bytesPerPixel)
            : base(width, height, bytesPerPixel)
        {
            this._colorIndex = new short[COLOR_INDEX_LENGTH];
            this._compressedBytes = new byte[allDataLength - COLOR_INDEX_LENGTH * sizeof(short)];

            if (_colorIndex.Length != COLOR_INDEX_LENGTH)
            {
                throw new ArgumentException("Color index is invalid.");
            }
            if (bytesPerPixel != sizeof(short))
            {
                throw new NotSupportedException("Only 2 bpp is supported.");
            }
            // An odd count would leave a colour index without its run length.
            if (this._compressedBytes.Length % 2 != 0)
            {
                throw new ArgumentException("Data provided is invalid.");
            }


            fixed (byte* p = allData)
            {
                Marshal.Copy((IntPtr)p, _colorIndex, 0, _colorIndex.Length);
                Marshal.Copy((IntPtr)(p + _colorIndex.Length * sizeof(short)), _compressedBytes, 0, _compressedBytes.Length);
            }
        }

        public unsafe SimpleRleFormat(NativeBitmap bmp)
            : base(bmp)
        {
            this._colorIndex = new short[COLOR_INDEX_LENGTH];
            this._compressedBytes = new byte[0];

            if (bmp.PointerToBytes != IntPtr.Zero)
            {

                int length = bmp.Width * bmp.Height;
                IList<short> indexes = CreateColorIndex((byte*)bmp.PointerToBytes.ToPointer(), length * bmp.BytesPerPixel, bmp.BytesPerPixel);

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
                // count holds the length of the run ending at pixel - 1; it starts at 1 because
                // pixel 0 already begins a run.
                byte count = 1;
                // The worst case is one pair per pixel, when no two neighbouring pixels match, so
                // the buffer is twice the pixel count.
                byte[] compressedBytes = new byte[length * 2];
                int compressedIndex = 0;

                for (int pixel = 1; pixel < length; pixel++)
                {
                    // A run is flushed when the colour changes or when it reaches 255, the most
                    // one byte holds; for example, 300 equal pixels become (index, 255) then
                    // (index, 45). Resetting count to 0 and then incrementing gives the new run a
                    // length of 1.
                    if (p[pixel] != p[pixel - 1] || count == byte.MaxValue)
                    {
                        compressedBytes[compressedIndex++] = (byte)indexes.IndexOf(p[pixel - 1]);
                        compressedBytes[compressedIndex++] = count;
                        count = 0;
                    }

                    count++;
                }
                // The final run is never flushed inside the loop; for pixels A A A B, the loop
                // emits (A, 3) and this step emits (B, 1).
                compressedBytes[compressedIndex++] = (byte)indexes.IndexOf(p[length - 1]);
                compressedBytes[compressedIndex++] = count;

                indexes.CopyTo(_colorIndex, 0);

                // The worst-case buffer is trimmed to the bytes actually written.
                _compressedBytes = new byte[compressedIndex];
                Array.Copy(compressedBytes, _compressedBytes, _compressedBytes.Length);
            }
        }

        protected override unsafe void CopyToPointer(byte* pointer)
        {
            short* p = (short*)pointer;

            fixed (byte* val = &_compressedBytes[0])
            {
                int pixel = Width * Height - 1;

                short colorValue;
                byte* colorIndex = val;
                byte* repetitions = val + 1;
                // Pairs are read from the end, so the last pair fills the last pixels. The loop
                // stops once pixel drops below 0, so any extra pairs at the front are ignored.
                for (int i = _compressedBytes.Length - 2; i >= 0 && pixel >= 0; i -= 2)
                {
                    colorValue = _colorIndex[colorIndex[i]];
                    // Tracing A A A B: pixel starts at 3, so (B, 1) gives endPixel 2 and writes
                    // pixel 3, then (A, 3) gives endPixel -1 and writes pixels 2, 1 and 0. The
                    // do-while writes at least one pixel even for a zero count, and the clamp at
                    // -1 stops writes below the first pixel.
                    int endPixel = Math.Max(pixel - repetitions[i], -1);
                    do
                    {
                        p[pixel--] = colorValue;
                    } while (pixel > endPixel);
                }
            }
        }

        /// <summary>
        /// Produces the layout the byte constructor reads: the palette in machine byte order, then
        /// the index and count pairs.
        /// </summary>
        protected override byte[] GetRawBytes()
        {
            byte[] bytes = new byte[RawSize];
            Buffer.BlockCopy(_colorIndex, 0, bytes, 0, _colorIndex.Length * sizeof(short));
            Array.Copy(_compressedBytes, 0, bytes, _colorIndex.Length * sizeof(short), _compressedBytes.Length);
            return bytes;
        }
    }
}
