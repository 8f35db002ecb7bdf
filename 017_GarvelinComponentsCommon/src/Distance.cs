using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace Garvelin.Components.Common
{
    /// <summary>
    /// Holds metres as float. Every scale below is the number of the unit in one metre.
    /// </summary>
    public struct Distance : IUnit<DistanceUnit>, IXmlSerializable, IFormattable, IComparable<Distance>
    {
        private float _metres;
        public static readonly Distance Zero = new Distance(0);
        /// <summary>
        /// Converting this to units with a scale above 1, such as feet, overflows to infinity.
        /// </summary>
        public static readonly Distance MaxValue = new Distance(float.MaxValue);
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="distance">Distance</param>
        /// <param name="dt">Indicates units for the distance</param>
        public Distance(float distance, DistanceUnit dt)
        {
            // Divides by the scale: 1000 ft / 3.2808399 is 304.8 m.
            _metres = ToMeters(distance, dt);
        }

        /// <summary>Creates a new instance of this type.</summary>
        [Obsolete("double accuracy is superfluous to requirement")]
        public Distance(double distance, DistanceUnit dt)
        {
            _metres = ToMeters((float)distance, dt);
        }

        public static Distance FromMeters(float meters)
        {
            return new Distance(meters);
        }

        private Distance(float metres)
        {
            _metres = metres;
        }

        public int CompareTo(Distance other)
        {
            return Metres.CompareTo(other.Metres);
        }

        public override bool Equals(Object obj)
        {
            if (obj == null || obj == DBNull.Value)
            {
                return false;
            }
            return Equals((Distance)obj);
        }

        public bool Equals(Distance obj)
        {
            // Goes through float.CompareTo, so NaN equals NaN here, while < and > with NaN return
            // false.
            return CompareTo(obj) == 0;
        }

        public static bool operator ==(Distance a, Distance b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Distance a, Distance b)
        {
            return !(a == b);
        }

        public static bool operator >(Distance a, Distance b)
        {
            return a._metres > b._metres;
        }

        public static bool operator < (Distance a, Distance b)
        {
            return a._metres < b._metres;
        }

        public static bool operator >= (Distance a, Distance b)
        {
            return a._metres >= b._metres;
        }

        public static bool operator <= (Distance a, Distance b)
        {
            return a._metres <= b._metres;
        }

        public override int GetHashCode()
        {
            // Hashes the same float that CompareTo compares, so equal distances hash alike.
            return _metres.GetHashCode();
        }

        public static Distance operator + (Distance a, Distance b)
        {
            return new Distance(a._metres + b._metres);
        }

        public static Distance operator - (Distance a, Distance b)
        {
            return new Distance(a._metres - b._metres);
        }

        public static Distance operator * (float a, Distance b)
        {
            return new Distance(a*b._metres);
        }

        public static Distance operator * (Distance a, float b)
        {
            return new Distance(a._metres * b);
        }

        public static Distance operator / (float a, Distance b)
        {
            return new Distance(a / b._metres);
        }

        public static Distance operator / (Distance a, float b)
        {
            return new Distance(a._metres / b);
        }

        private float Miles => GetValue(DistanceUnit.StatuteMiles);

        private float Kilometres => GetValue(DistanceUnit.Kilometres);

        private float NauticalMiles => GetValue(DistanceUnit.NauticalMiles);

        /// <summary>
        /// Returns the distance in metres
        /// </summary>
        public float Metres => _metres;

        private float Centimetres => GetValue(DistanceUnit.Centimetres);

        private float Inches => GetValue(DistanceUnit.Inches);

        public float Feet => GetValue(DistanceUnit.Feet);

        /// <summary>
        /// Flight level is hundreds of feet, e.g. 3048 m is 10000 ft, which is FL100.
        /// </summary>
        public float FlightLevel => GetValue(DistanceUnit.FlightLevel);

        public string ToString(string format, IFormatProvider provider)
        {
            if (string.IsNullOrEmpty(format))
                format = ((int)DistanceUnit.Metres).ToString("D");

            format = format.Trim().ToLower();

            if (provider == null)
                provider = NumberFormatInfo.CurrentInfo;
            // The format is the numeric value of a DistanceUnit, and output is always N2 in that
            // unit. Example: 1852 m in NauticalMiles gives "1.00".
            return GetValue((DistanceUnit)int.Parse(format)).ToString("N2", provider);
        }

        #region Conversion functions
        private static float GetConversionScale(DistanceUnit units)
        {
            switch (units)
            {
                    case DistanceUnit.Centimetres:
                    return 100;
                case DistanceUnit.Inches:
                    return 39.370079F;
                case DistanceUnit.Feet:
                    return 3.2808399F;
                case DistanceUnit.Metres:
                    return 1;
                case DistanceUnit.Kilometres:
                    return 0.001F;
                case DistanceUnit.StatuteMiles:
                    return 0.00062137119F;
                case DistanceUnit.NauticalMiles:
                    return 0.00053995680F;
                case DistanceUnit.FlightLevel:
                    return 0.032808399F;
                default:
                    throw new ArgumentOutOfRangeException("units");
            }
        }

        /// <summary>
        /// Converts given value of the current instance to meters
        /// </summary>
        /// <param name="distance">Current value of the distance</param>
        /// <param name="dt">Units for the current distance</param>
        /// <returns>Returns a value in meters which is calculated from current value</returns>
        private static float ToMeters(float distance, DistanceUnit dt)
        {
            // Example: 1 km / 0.001 is 1000 m.
            return distance / GetConversionScale(dt);
        }

        /// <summary>
        /// Gets the value of the Distance in given Distance unit
        /// </summary>
        /// <param name="dt">Distance unit to convert to</param>
        /// <returns>Value of the Distance in given Distance unit</returns>
        public float GetValue(DistanceUnit dt)
        {
            return _metres * GetConversionScale(dt);
        }
        #endregion

        #region Overriden members from object
        public override string ToString()
        {
            // Ignores units and prints raw metres with no fixed precision, unlike the IFormattable
            // overload.
            return String.Format("Metres: {0}", _metres);
        }

        public string ToString(string format)
        {
            return ToString(format, null);
        }

        public string ToString(DistanceUnit units)
        {
            // "D" gives the numeric enum text that ToString(format, provider) parses.
            return ToString(units.ToString("D"), null);
        }
        #endregion
        #region Implementation of IUnit

        /// <summary>
        /// Units are always stored internally in units of SI system which has seconds, metre and kilogram as reference point.
        /// For distance SI value is in metres
        /// </summary>
        public float ValueInSi => _metres;

        /// <summary>
        /// Gets the value of current distance in indicated type of units
        /// </summary>
        /// <param name="value">eturns the value of current distance in specified units</param>
        /// <param name="unitsEnumValue"></param>
        /// <returns>The value of the distance in indicated type of units</returns>
        public IUnit GetValue(float value, int unitsEnumValue)
        {
            return GetValue(value, (DistanceUnit)unitsEnumValue);
        }

        /// <summary>
        /// Gets the value of current Distance in indicated type of units
        /// </summary>
        /// <param name="unitsEnumValue"></param>
        /// <returns>The value of the distance in indicated type of units</returns>
        public float GetValue(int unitsEnumValue)
        {
            return GetValue((DistanceUnit)unitsEnumValue);
        }

        /// <summary>
        /// Returns an instance of the Distance class whose value is given in indicated units.
        /// </summary>
        /// <param name="value">Value of the Distance</param>
        /// <param name="units">Units in which indicated value is given</param>
        public IUnit<DistanceUnit> GetValue(float value, DistanceUnit units)
        {
            return new Distance(value, units);
        }
        #endregion

        XmlSchema IXmlSerializable.GetSchema()
        {
            return (null);
        }
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // XML carries raw metres.
            _metres = reader.ReadElementContentAsFloat();
        }
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteValue(_metres);
        }
    }
}
