/*
 * Holds a year, month, day, hour, minute and second copied from raw memory, and turns them into a
 * DateTime.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvelin.Weather.Grib2
{
    public struct Grib2Date
    {
        public ushort Year;
        public Byte Month;
        public Byte Day;
        public Byte Hour;
        public Byte Minute;
        public Byte Second;

        /// <summary>
        /// The fields are read at offsets 0 through 6 in declaration order. Year is byte-swapped
        /// unconditionally, which gives the right value from big-endian bytes on a little-endian
        /// host. ToDateTime throws ArgumentOutOfRangeException on an impossible date.
        /// </summary>
        public static unsafe Grib2Date FromPointer(byte* ptr)
        {
            var date = (Grib2Date)Marshal.PtrToStructure(new IntPtr(ptr), typeof(Grib2Date));
            date.Year = Endian.Swap(date.Year);
            return date;
        }

        public DateTime ToDateTime()
        {
            return new DateTime(Year, Month, Day, Hour, Minute, Second);
        }
    }
}
