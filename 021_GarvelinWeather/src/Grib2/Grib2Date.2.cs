/*
 * Reads a GRIB2 reference time from raw section bytes and converts it to a DateTime.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvelin.Weather.Grib2
{
    public struct Grib2Date
    {
        public ushort Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte Minute;
        public byte Second;

        /// <summary>
        /// Marshals the fields straight from memory; only Year spans two bytes, so it is the only
        /// field that needs a byte swap.
        /// </summary>
        public static unsafe Grib2Date FromPointer(byte* ptr)
        {
            Grib2Date result = (Grib2Date) Marshal.PtrToStructure(new IntPtr(ptr), typeof(Grib2Date));
            result.Year = Endian.Swap(result.Year);
            return result;
        }

        /// <summary>
        /// DateTime's constructor throws ArgumentOutOfRangeException if any field is out of range,
        /// for example month 0.
        /// </summary>
        public DateTime ToDateTime()
        {
            return new DateTime(Year, Month, Day, Hour, Minute, Second);
        }
    }
}
