/*
 * Holds one decoded grid field with its reference time, product template and type. Assigning DataF
 * recomputes the cached minimum and maximum. GetValueF looks up a point on a global one-degree
 * grid by whole-degree latitude and longitude.
 */
using System;

namespace Garvelin.Weather.Grib2
{
    public class Grib2Entry
    {
        float[] _dataF;

        float _minF;
        float _maxF;

        public Grib2Entry(Grib2Type type)
        {
            Type = type;
        }

        public DateTime ReferenceTime { get; internal set; }
        
        public ProductDefinitionTemplate4_0 ProductDefinitionTemplate4_0 { get; internal set; }

        public Grib2Type Type { get; private set; }

        /// <summary>
        /// Values at or below -9998 are skipped as no-data. If all are skipped, or the array is
        /// empty, min stays Single.MaxValue and max stays Single.MinValue; a null array throws.
        /// </summary>
        void GetMinAndMaxValues(out Single min, out Single max)
        {
            min = Single.MaxValue;
            max = Single.MinValue;

            for (var i = 0; i < DataF.Length; i++)
            {
                var val = DataF[i];
                if(val > -9998)
                {
                    if (val < min) min = val;
                    if (val > max) max = val;
                }
            }
        }

        public float[] DataF
        {
            get { return _dataF; }
            internal set
            {
                _dataF = value;
                GetMinAndMaxValues(out _minF, out _maxF);
            }
        }

        public float MinF => _minF;

        public float MaxF => _maxF;

        /// <summary>
        /// Assumes 360 columns per row, with row 0 at latitude 90, column 0 at longitude 0 and
        /// negative longitudes wrapped by 360. Example: latitude 45 and longitude -10 give row 45,
        /// column 350 and offset 16550.
        /// </summary>
        static int GetDataOffset(Int32 latitude, Int32 longitude)
        {
            var offsetFromTopLat = (180 - (latitude + 90));
            var lon = longitude < 0 ? longitude + 360 : longitude;
            var offsetFromLat = lon;
            return offsetFromTopLat*360 + offsetFromLat;
        }

        public float GetValueF(Int32 latitude, Int32 longitude)
        {
            return DataF[GetDataOffset(latitude, longitude)];
        }
    }
}
