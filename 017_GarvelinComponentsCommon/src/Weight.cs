/*
 * Stores a weight as kilograms and converts on the way in and out by dividing or multiplying by
 * the unit's per-kilogram scale. The arithmetic operators and equality all work on that kilogram
 * value. XML serialisation writes and reads the bare number.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Holds kilograms as float. Every scale below is the number of the unit in one kilogram.
    /// </summary>
    public struct Weight : IUnit<WeightUnit>, IXmlSerializable, IFormattable
    {
        float _kgs;

        public static readonly Weight Zero = new Weight(0, WeightUnit.Kilograms);

        public Weight(float value, WeightUnit weightUnit)
        {
            // Dividing turns the unit's count into kilograms: 22.046226 PoundsUS divided by
            // 2.2046226 gives 10 kg.
            _kgs = value / GetConversionScale(weightUnit);
        }

        #region IXmlSerializable Implementation

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // The XML content is the bare kilogram value with no unit.
            _kgs = reader.ReadElementContentAsFloat();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteValue(_kgs);
        }

        #endregion

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The format applies to the kilogram number, whatever unit the weight was built from.
            return _kgs.ToString(format, formatProvider);
        }

        public float ValueInSi                                          => _kgs;

        public float Kgs
        {
            get { return _kgs; }
            set { _kgs = value; }
        }

        public IUnit GetValue(float value, int unitsEnumValue)          => GetValue(value, (WeightUnit)unitsEnumValue);
        public float GetValue(int unitsEnumValue)                       => GetValue((WeightUnit)unitsEnumValue);

        public IUnit<WeightUnit> GetValue(float value, WeightUnit unitsEnumValue)   => new Weight(value, unitsEnumValue);
        /// <summary>
        /// Multiplying converts back out: 10 kg times 2.2046226 gives about 22.05 PoundsUS.
        /// </summary>
        public float GetValue(WeightUnit weightUnit)                    => _kgs * GetConversionScale(weightUnit);

        static float GetConversionScale(WeightUnit weightUnit)
        {
            switch(weightUnit)
            {
                case WeightUnit.Kilograms:          return 1.0f;
                case WeightUnit.PoundsUS:           return 2.2046226f;

                // A unit without a listed scale throws here, so both the constructor and GetValue
                // fail for it.
                default:    throw new InvalidOperationException("Unknown Weight: " + weightUnit);
            }
        }

        /// <summary>
        /// Compares the raw kilogram floats exactly, with no tolerance applied.
        /// </summary>
        public static bool operator==(Weight a, Weight b)                           => a._kgs == b._kgs;
        public static bool operator!=(Weight a, Weight b)                           => a._kgs != b._kgs;

        /// <summary>
        /// Results are built with the Kilograms scale of 1, so the kilogram sum, difference or
        /// product passes through unchanged.
        /// </summary>
        public static Weight operator*(Weight a, float b)                           => new Weight(a._kgs * b, WeightUnit.Kilograms);
        public static Weight operator+(Weight a, Weight b)                          => new Weight(a._kgs + b._kgs, WeightUnit.Kilograms);
        public static Weight operator-(Weight a, Weight b)                          => new Weight(a._kgs - b._kgs, WeightUnit.Kilograms);

        public override bool Equals(object obj)     => obj is Weight && (Weight)obj == this;
        /// <summary>
        /// Hashes the same float that equality compares, so equal weights get equal hashes.
        /// </summary>
        public override int  GetHashCode()         => _kgs.GetHashCode();
    }
}
