/*
 * A 20-byte record with explicit offsets: centre X and Y, flags, one float whose meaning the flags
 * select, and rotation in radians.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvelin.Vector
{
    /// <summary>
    /// Values combine by bitwise OR; the two Value flags say how to read FlagsValue.
    /// </summary>
    [Flags]
    public enum VectorTextInfoFlags
    {
        ValueIsSmcWidth = 1,
        ValueIsFontSize = 2,
        Sheared = 4
    }

    [StructLayout(LayoutKind.Explicit, Size = 20)]
    public struct VectorTextInfo
    {
        [FieldOffset(0)]
        public float CentrePointX;

        [FieldOffset(4)]
        public float CentrePointY;

        /// <summary>
        /// The enum is stored as a 4-byte int, filling bytes 8 through 11.
        /// </summary>
        [FieldOffset(8)]
        public VectorTextInfoFlags Flags;

        [FieldOffset(12)]
        public float FlagsValue;

        [FieldOffset(16)]
        public float RotationRadians;
    }
}
