/*
 * Byte-order helpers. The Swap overloads reverse the bytes of 16-, 32- and 64-bit values or copy a
 * byte range in reverse order, and Ieeefloat uses that copy to read a four-byte big-endian float.
 */
using System;

namespace Garvelin.Weather.Grib2
{
    public static class Endian
    {
        public static ushort Swap(ushort s)
        {
            return (ushort) ((s << 8) | (s >> 8));
        }

        public static uint Swap(uint i)
        {
            return ((i & 0xFF000000) >> 24) | ((i & 0x00FF0000) >> 8) | ((i & 0x0000FF00) << 8) | ((i & 0x000000FF) << 24);
        }

        public static ulong Swap(ulong l)
        {
            return (l >> 56) |
                   ((l << 40) & 0x00FF000000000000) |
                   ((l << 24) & 0x0000FF0000000000) |
                   ((l << 8) & 0x000000FF00000000) |
                   ((l >> 8) & 0x00000000FF000000) |
                   ((l >> 24) & 0x0000000000FF0000) |
                   ((l >> 40) & 0x000000000000FF00) |
                   (l << 56);
        }

        /// <summary>
        /// BitConverter reads in host order, so reversing first yields the right float from
        /// big-endian bytes on a little-endian host; the input array is not changed.
        /// </summary>
        public static Single Ieeefloat(this Byte[] bytes, Int32 start)
        {
            bytes = Swap(bytes, start, 4);
            return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>
        /// Returns a new array of len bytes, with bytes[start + len - 1] first and bytes[start]
        /// last.
        /// </summary>
        public static Byte[] Swap(Byte[] bytes, Int32 start, Int32 len)
        {
            var newBytes = new Byte[len];
            for (var i = 0; i < len; i++)
            {
                newBytes[i] = (bytes[start + len - 1 - i]);
            }
            return newBytes;
        }
    }
}
