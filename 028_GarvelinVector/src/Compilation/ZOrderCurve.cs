using System;
using PRITEDEX.Freedom.Drawing;

namespace Garvelin.Vector.Compilation {
    /// <summary>
    /// Contains a number of spatial indexing methods.
    /// </summary>
    public static class ZOrderCurve {
        /// <summary>
        /// Creates the hash from the normalised coordinates
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private static uint GetHash(ushort x, ushort y) {
            long resultX = 0;
            long resultY = 0;

            // Interleaves bits, putting x in the even positions and y in the odd ones. For example
            // x=1 and y=1 give 0b11, which is 3.
            for (int i = 0; i < 32; i++) {
                resultX += ((x >> i) & 1) << (i * 2);
                resultY += ((y >> i) & 1) << (1 + i * 2);
            }
            return (uint)(resultX + resultY);
        }

        /// <summary>
        /// Get the z order hash of a vector shape
        /// </summary>
        /// <remarks>Argument type double instead of float, prevents rounding errors when projecting the compile time precision extents
        /// </remarks>
        public static uint GetHash(double x, double y) {
            //normalise
            x = x * ushort.MaxValue / Math.Pow(2, 18);
            // Scales a projected range of 0 to 2^18 onto 0 to 65535 before the values are cast to
            // ushort.
            y = y * ushort.MaxValue / Math.Pow(2, 18);

            //calulate z-order
            return GetHash((ushort)x, (ushort)y);
        }

        /// <summary>
        /// Get the z order hash of a vector shape
        /// </summary>
        public static long GetHash(RectangleF extent) {
            // Hashes the centre of the extent.
            return GetHash(
                extent.Left + extent.Width / 2f,
                extent.Top + extent.Height / 2f);
        }
    }
}
