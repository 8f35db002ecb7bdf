/*
 * Holds the decoded values of one GRIB2 message with its reference time and product template. It
 * also caches the value range and maps whole-degree latitude and longitude to array positions.
 * Setting DataF recomputes the minimum and maximum at once, so MinF and MaxF always match the
 * current array.
 */
using System;

namespace Garvelin.Weather.Grib2
{
    public class Grib2Entry
    {
        private float[] _dataF;
        private float _minF;
        private float _maxF;

        public Grib2Entry(Grib2Type type)
        {
            this.Type = type;
        }

        
        
        public DateTime ReferenceTime { get; internal set; }
        
        public ProductDefinitionTemplate4_0 ProductDefinitionTemplate4_0 { get; internal set; }

        public Grib2Type Type { get; private set; }

        /// <summary>
        /// Values of -9998 or below are left out of the range; if every value is left out, min
        /// stays float.MaxValue and max stays float.MinValue.
        /// </summary>
        private void GetMinAndMaxValues(out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;

            for (int i = 0; i < DataF.Length; i++)
            {
                float value = DataF[i];
                if (value > -9998)
                {
                    if (value < min) min = value;
                    if (value > max) max = value;
                }
            }
        }

        /// <summary>
        /// The setter is the only place the array is assigned, which keeps the cached range in step
        /// with the data.
        /// </summary>
        public float[] DataF
        {
            get
            {
                return _dataF;
            }
            internal set
            {
                _dataF = value;
                GetMinAndMaxValues(out _minF, out _maxF);
            }
        }
        
        public float MinF
        {
            get { return _minF; }
        }

        public float MaxF
        {
            get { return _maxF; }
        }

        /// <summary>
        /// Treats the data as rows of 360 values, with the first row at latitude 90 and negative
        /// longitudes wrapped to 0..359; latitude 45, longitude -10 gives row 45, column 350,
        /// offset 45*360+350 = 16550.
        /// </summary>
        private static int GetDataOffset(int latitude, int longitude)
        {
            var lat = 180 - (latitude + 90);
            var lon = longitude < 0 ? longitude + 360 : longitude;
            return (lat * 360) + lon;
        }
       
        public float GetValueF(int latitude, int longitude)
        {
            return DataF[GetDataOffset(latitude, longitude)];
        }
    }
}
