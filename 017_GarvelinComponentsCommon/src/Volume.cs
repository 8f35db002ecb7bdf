/*
 * Volume holds a single quantity as a float count of litres. Every input is converted to litres on
 * the way in, and every output is converted back on the way out. The constructor divides by a
 * per-unit scale, and GetValue multiplies by the same scale. Comparisons, arithmetic, equality,
 * XML round-tripping and formatting all work directly on the stored litre figure, so two volumes
 * built from different units compare correctly.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Garvelin.Components.Common
{
    public struct Volume : IUnit<VolumeUnit>, IXmlSerializable, IFormattable
    {
        /// <summary>
        /// The only state; every member reads or writes litres here, whatever unit the caller used.
        /// </summary>
        float _litres;

        public static Volume FromLitres(float litres)
        {
            return new Volume(litres, VolumeUnit.Litres);
        }

        public Volume(float value, VolumeUnit volumeUnit)
        {
            // The scale is units per litre, so dividing gives litres, e.g. 1 USGallons gives 1 /
            // 0.264172050 ≈ 3.785 litres; an unknown unit throws from GetConversionScale.
            _litres = value / GetConversionScale(volumeUnit);
        }

        #region IXmlSerializable Implementation

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Reads the bare litre number that WriteXml produces, so a write then a read gives
            // back the same value.
            _litres = reader.ReadElementContentAsFloat();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteValue(_litres);
        }

        #endregion

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Formats only the litre number, with no unit text, whatever unit the value was built
            // from.
            return _litres.ToString(format, formatProvider);
        }

        public float ValueInSi                                          => MetersCubed;
        public float MetersCubed                                        => GetValue(VolumeUnit.MetersCubed);

        public static Volume Zero { get                                 { return new Volume(0, VolumeUnit.Litres); } }
        public float Litres                                             => _litres;

        /// <summary>
        /// The int is cast straight to VolumeUnit, so an unlisted number reaches GetConversionScale
        /// and throws there.
        /// </summary>
        public IUnit GetValue(float value, int unitsEnumValue)          => GetValue(value, (VolumeUnit)unitsEnumValue);
        public float GetValue(int unitsEnumValue)                       => GetValue((VolumeUnit)unitsEnumValue);

        public IUnit<VolumeUnit> GetValue(float value, VolumeUnit unitsEnumValue)   => new Volume(value, unitsEnumValue);
        /// <summary>
        /// Inverse of the constructor, e.g. 2 litres as MetersCubed is 2 × 0.001 = 0.002.
        /// </summary>
        public float GetValue(VolumeUnit volumeUnit)                    => _litres * GetConversionScale(volumeUnit);

        /// <summary>
        /// Returns how many of the given unit make one litre, so litres times this gives the unit
        /// amount.
        /// </summary>
        static float GetConversionScale(VolumeUnit volumeUnit)
        {
            switch(volumeUnit)
            {
                case VolumeUnit.Litres:             return 1.0f;
                case VolumeUnit.USGallons:          return .264172050f;
                case VolumeUnit.ImperialGallons:    return .21996924f;
                case VolumeUnit.Kilograms:          return .81f;
                case VolumeUnit.MetersCubed:        return .001f;
                case VolumeUnit.Pounds:             return 1.76f;

                default:    throw new InvalidOperationException("Unknown Volume: " + volumeUnit);
            }
        }

        public static bool TryParse(string source, VolumeUnit unit, out Volume? volume)
        {
            volume                      = default;

            // A null or empty string counts as success with a zero volume rather than a parse
            // failure.
            if(string.IsNullOrEmpty(source))
            {
                volume                  = new Volume(0, unit);
                return true;
            }

            float v;
            // float.TryParse without a format provider uses the current culture's number format.
            if(!float.TryParse(source, out v))          return false;

            // The constructor throws for an unknown unit, and that is reported here as a false
            // return instead of an exception.
            try
            {
                volume                  = new Volume(v, unit);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public static bool operator==(Volume a, Volume b)                           => a._litres == b._litres;
        public static bool operator!=(Volume a, Volume b)                           => a._litres != b._litres;
        public static bool operator>(Volume a, Volume b)                            => a._litres > b._litres;
        public static bool operator<(Volume a, Volume b)                            => a._litres < b._litres;
        public static bool operator<=(Volume a, Volume b)                           => a._litres <= b._litres;
        public static bool operator>=(Volume a, Volume b)                           => a._litres >= b._litres;

        /// <summary>
        /// Each result is built in litres with scale 1, so no unit conversion happens inside
        /// arithmetic.
        /// </summary>
        public static Volume operator*(Volume a, float b)                           => new Volume(a._litres * b, VolumeUnit.Litres);
        public static Volume operator*(float a, Volume b)                           => new Volume(a * b._litres, VolumeUnit.Litres);
        public static Volume operator/(Volume a, float b)                           => new Volume(a._litres / b, VolumeUnit.Litres);
        public static Volume operator/(float a, Volume b)                           => new Volume(a / b._litres, VolumeUnit.Litres);
        public static Volume operator+(Volume a, Volume b)                          => new Volume(a._litres + b._litres, VolumeUnit.Litres);
        public static Volume operator-(Volume a, Volume b)                          => new Volume(a._litres - b._litres, VolumeUnit.Litres);

        public override bool Equals(object obj)     => obj is Volume && (Volume)obj == this;
        /// <summary>
        /// Truncates toward zero, so all volumes within the same whole litre share a hash, and
        /// equal volumes always get equal hashes.
        /// </summary>
        public override int  GetHashCode()          => (int)_litres;
    }
}
