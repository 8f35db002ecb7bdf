/*
 * Byte-order helpers that turn GRIB2's big-endian fields into host values, either by swapping an
 * integer already read or by reversing a byte range.
 */
using System;

namespace Garvelin.Weather.Grib2
{
    public static class Endian
    {
        public static ushort Swap(ushort s)
        {
            // Exchanges the two bytes, so 0x1234 becomes 0x3412.
            return (ushort) ((s << 8) | (s >> 8));
        }

        public static uint Swap(uint i)
        {
            // Moves each of the four bytes to the mirrored position, so 0x11223344 becomes
            // 0x44332211.
            return ((i & 0xFF000000) >> 24) | ((i & 0x00FF0000) >> 8) | ((i & 0x0000FF00) << 8) | ((i & 0x000000FF) << 24);
        }

        public static ulong Swap(ulong l)
        {
            return
                ((l >> 56)) |
                ((l << 40) & 0x00FF000000000000) |
                ((l << 24) & 0x0000FF0000000000) |
                ((l << 8) & 0x000000FF00000000) |
                ((l >> 8) & 0x00000000FF000000) |
                ((l >> 24) & 0x0000000000FF0000) |
                ((l >> 40) & 0x000000000000FF00) |
                ((l << 56));
        }

        /// <summary>
        /// Reverses the four bytes at start into a new array before BitConverter reads it, so on a
        /// little-endian host a big-endian float comes out right.
        /// </summary>
        public static float Ieeefloat(byte[] bytes, int start)
        {
            bytes = Swap(bytes, start, 4);
            return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>
        /// Returns a new reversed copy of bytes[start..start+len) and leaves the input unchanged,
        /// so {1,2,3,4} with start 0 and len 4 gives {4,3,2,1}.
        /// </summary>
        public static byte[] Swap(byte[] bytes, int start, int len)
        {
            byte[] dst = new byte[len];
            for (int k = 0; k < len; k++)
            {
                dst[k] = bytes[start+len - 1 - k];
            }
            return dst;
        }
    }
}
