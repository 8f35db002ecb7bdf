/*
 * Holds the fields of data representation template 40, filled by Grib2Reader from the bytes that
 * follow the 6-byte section 5 header and used to scale the section 7 values.
 */
using System;

namespace Garvelin.Weather.Grib2
{
    public struct DataRepresentationTemplate5_40
    {
        public float ReferenceValueR;
        /// <summary>
        /// Kept as the raw 16-bit word; the reader turns it into a signed power of two with
        /// SignMagnitude16, so 0x8001 means 2^-1.
        /// </summary>
        public ushort BinaryScaleFactorE;
        public ushort DecimalScaleFactorD;
        public byte BitDepth;
        public byte TypeOfOriginalFieldValues;
        public byte TypeOfCompressionUsed;
        public byte TargetCompressionRatio;
        
        public override string ToString()
        {
            return string.Format("[DataRepresentationTemplate5_40] Binary scale factor: {0}, Decimal scale factor: {1}, Bit depth: {2}, Type of original field values: {3}, Type of compression: {4}", BinaryScaleFactorE, DecimalScaleFactorD, BitDepth, TypeOfOriginalFieldValues, TypeOfCompressionUsed);
        }
    }
}
