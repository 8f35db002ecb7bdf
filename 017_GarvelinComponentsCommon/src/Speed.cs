using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Garvelin.Components.Common;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Holds metres per second as float. Every scale below is the number of the unit in 1 m/s.
    /// </summary>
    public struct Speed : IUnit<SpeedUnit>, IXmlSerializable, IFormattable, IComparable<Speed>
    {
        public static Speed Zero = new Speed(0);
        public static Speed Five_Knots = new Speed(5, SpeedUnit.Knots);

        private float _metersPerSecond;

        private Speed(float metersPerSecond)
        {
            _metersPerSecond = metersPerSecond;
        }

        public Speed(float speed, SpeedUnit units)
        {
            _metersPerSecond = ToMps(speed, units);
        }

        /// <summary>
        /// Gets a velocity object in the units specified
        /// </summary>
        public Speed FromKnots(float knots)
        {
            return new Speed(knots, SpeedUnit.Knots);
        }

        /// <summary>
        /// Gets a velocity object from a distance and a time
        /// </summary>
        public Speed(Distance distance, TimeSpan time)
        {
            // A zero TimeSpan divides by zero, giving infinity, or NaN for a zero distance.
            _metersPerSecond = (float) (distance.Metres / time.TotalSeconds);
        }

        public Speed(double distance, SpeedUnit knots)
            : this((float) distance, knots)
        {
        }

        /// <summary>
        /// Gets the knots representation of this object
        /// </summary>
        public float Knots => GetValue(SpeedUnit.Knots);

        public float MetresPerSecond => _metersPerSecond;
        
        
        private static float GetConversionScale(SpeedUnit units)
        {
            switch (units)
            {
                case SpeedUnit.Mps:
                    return 1;
                case SpeedUnit.Kph:
                    return 3.6f;
                case SpeedUnit.Mph:
                    return 2.23694f;
                case SpeedUnit.Knots:
                    // Example: 5 kt / 1.94384 is about 2.572 m/s.
                    return 1.94384f;
                case SpeedUnit.FeetPerMinute:
                    return 3.28084f;
                case SpeedUnit.MetersPerMinute:
                    return 60f;
                case SpeedUnit.MetersPerSecond:
                    // Same scale as Mps, so both names convert identically.
                    return 1f;
                default:
                    throw new ArgumentOutOfRangeException("units");
            }
        }

        /// <summary>
        /// Converts the current value in given units to metres/second
        /// </summary>
        private static float ToMps(float speed, SpeedUnit dt)
        {
            return speed / GetConversionScale(dt);
        }

        public static bool TryParse(string source, SpeedUnit unit, out Speed? speed)
        {
            // A null or empty string parses as zero in the given unit and succeeds.
            speed = null;

            if (string.IsNullOrEmpty(source))
            {
                speed = new Speed(0, unit);
                return true;
            }

            // Parses with the current culture's number format.
            if (!float.TryParse(source, out var x))
            {
                return false;
            }

            try
            {
                speed = new Speed(x, unit);
                return true;
            }
            catch (Exception)
            {
                // Catches the ArgumentOutOfRangeException an unknown unit throws, turning it into
                // false.
                return false;
            }
        }

        /// <summary>
        /// Gets the value of the Velocity in given velocity unit
        /// </summary>
        /// <param name="unitsEnumValue">Velocity unit to convert to</param>
        /// <returns>Value of the Velocity in given velocity unit</returns>
        public IUnit<SpeedUnit> GetValue(float value, SpeedUnit unitsEnumValue)
        {
            return new Speed(value, unitsEnumValue);
        }


        /// <summary>
        /// Gets the value of the Velocity in given velocity unit
        /// </summary>
        /// <param name="dt">Velocity unit to convert to</param>
        /// <returns>Value of the Velocity in given velocity unit</returns>
        public float GetValue(SpeedUnit dt)
        {
            return _metersPerSecond * GetConversionScale(dt);
        }


        public static bool operator ==(Speed a, Speed b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Speed a, Speed b)
        {
            return !(a == b);
        }

        public static bool operator >(Speed a, Speed b)
        {
            return a._metersPerSecond > b._metersPerSecond;
        }

        public static bool operator <(Speed a, Speed b)
        {
            return a._metersPerSecond < b._metersPerSecond;
        }

        public static bool operator >=(Speed a, Speed b)
        {
            return a._metersPerSecond >= b._metersPerSecond;
        }

        public static bool operator <=(Speed a, Speed b)
        {
            return a._metersPerSecond <= b._metersPerSecond;
        }

        public int CompareTo(Speed other)
        {
            return MetresPerSecond.CompareTo(other.MetresPerSecond);
        }

        public override bool Equals(object obj)
        {
            return obj is Speed && Equals((Speed)obj);
        }

        public bool Equals(Speed obj)
        {
            // Exact float comparison, so NaN is never equal here, unlike Distance.
            return obj._metersPerSecond == _metersPerSecond;
        }

        public override int GetHashCode()
        {
            return _metersPerSecond.GetHashCode();
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Format and provider are ignored. Output is always knots with default float
            // formatting in the current culture.
            return $"{Knots} Knots";
        }

        public static Speed operator +(Speed a, Speed b)
        {
            return new Speed(a._metersPerSecond + b._metersPerSecond);
        }

        public static Speed operator -(Speed a, Speed b)
        {
            return new Speed(a._metersPerSecond - b._metersPerSecond);
        }

        public static Speed operator /(Speed a, Speed b)
        {
            return new Speed(a._metersPerSecond / b._metersPerSecond);
        }

        public static Speed operator *(Speed a, Speed b)
        {
            return new Speed(a._metersPerSecond * b._metersPerSecond);
        }

        #region Implementation of IUnit

        /// <summary>
        /// Units are always stored internally in units of SI system which has seconds, metre and kilogram as reference point.
        /// For Velocity SI value is in Metres / Second
        /// </summary>
        float IUnit.ValueInSi => _metersPerSecond;

        /// <summary>
        /// Gets the value of current Speed in indicated type of units
        /// </summary>
        /// <param name="value">eturns the value of current Speed in specified units</param>
        /// <param name="unitsEnumValue">Should be integer representation of an instance of units used for velocity</param>
        /// <returns></returns>
        IUnit IUnit.GetValue(float value, int unitsEnumValue)
        {
            return GetValue(value, (SpeedUnit)unitsEnumValue);
        }

        /// <summary>
        /// Gets the value of current Speed in indicated type of units
        /// </summary>
        /// <param name="unitsEnumValue">Should be integer representation of an instance of units used for Velocity</param>
        /// <returns>The value of the Speed in indicated type of units</returns>
        float IUnit.GetValue(int unitsEnumValue)
        {
            return GetValue((SpeedUnit)unitsEnumValue);
        }

        #endregion
        XmlSchema IXmlSerializable.GetSchema()
        {
            return (null);
        }
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // XML carries raw metres per second.
            _metersPerSecond = reader.ReadElementContentAsFloat();
        }
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteValue(_metersPerSecond);
        }
    }
}
