/*
 * Bit flags for a vector record; DoublePrecisionPoints is the only flag besides None.
 */
using System;

namespace Garvelin.Vector
{
    [Flags]
    public enum VectorTypeFlags
    {
        None = 0x0000000,

        DoublePrecisionPoints = 0x00000001
    }
}
