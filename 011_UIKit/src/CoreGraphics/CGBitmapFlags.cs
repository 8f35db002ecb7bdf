using System;

namespace CoreGraphics
{
    /// <summary>
    /// Alpha and byte-order flags of a bitmap context, with their CoreGraphics values. The desktop
    /// CGBitmapContext draws into a default GDI+ bitmap whatever is passed.
    /// </summary>
    [Flags]
    public enum CGBitmapFlags
    {
        PremultipliedLast = 1,
        ByteOrder32Big = 0x4000
    }
}
