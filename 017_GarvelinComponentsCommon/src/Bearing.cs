using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Garvelin.Components.Common;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Holds raw degrees that are never wrapped by arithmetic. Only Degrees, ==, ToString and the
    /// normalising GetValue bring values into 0..360.
    /// </summary>
    public struct Bearing : IUnit<BearingUnit>, IXmlSerializable, IFormattable
    {
        private float _degrees;

        public static Bearing Between(Bearing a, Bearing b)
        {
            // Degrees is in 0..360, so the result lies in -180..180. Example: a = 350, b = 10
            // gives 20, and a = 10, b = 350 gives -20. Read the sign via GetValue(Degrees) or
            // ValueInSi; Degrees turns -20 into 340.
            var angleBetween = (b - a).Degrees;

            if (angleBetween >= 180)
            {
                angleBetween -= 360;
            }
            else if (angleBetween <= -180)
            {
                angleBetween += 360;
            }

            return new Bearing(angleBetween, BearingUnit.Degrees);
        }

        #region Construction
        public static Bearing FromDegrees(float degrees)
        {
            return new Bearing(degrees, BearingUnit.Degrees);
        }

        public static Bearing FromRadians(float radians)
        {
            return new Bearing(radians, BearingUnit.Radians);
        }

        public Bearing(float value, BearingUnit units)
        {
            // Divides by the degrees-to-unit scale. For radians, π / 0.017453292 gives 180.
            _degrees = ToDegrees(value, units);
        }

        [Obsolete("Double Precision is superfluous to requirement")]
        public Bearing(double value, BearingUnit units)
            : this((float)value, units)
        {
        }

        /// <summary>
        /// Takes degrees as they are, with no unit conversion and no normalising.
        /// </summary>
        public Bearing(float degrees)
        {
            _degrees = degrees;
        }
        #endregion

        #region Getting a convenient representation

        public float Radians => GetValue(BearingUnit.Radians);

        /// <summary>
        /// Gets the value of this bearing converted into standard heading in the range 0 to 359.9... degrees
        /// </summary>
        public float Degrees => Normalise()._degrees;

        /// <summary>
        /// Not normalised: 90 stores -90, and Degrees reads it as 270.
        /// </summary>
        public Bearing Reciprocal => this - Degrees180;
        #endregion

        #region Conversion functions

        private static float ToDegrees(float value, BearingUnit units)
        {
            return value / GetConversionScale(units);
        }
        #endregion

        #region Implementation of IUnit
        /// <summary>
        /// Units are always stored internally in units of SI system which has seconds, metre and kilogram as reference point.
        /// For Bearing SI value is in radians
        /// </summary>
        public  float ValueInSi => _degrees;
        /// <summary>
        /// Compares whether two bearings are equal. should only be used for comparing bearings for debugging and not usage since Equals also compares whether
        /// their types are same which will always be true as they are structures. Do not call this function explicitly
        /// </summary>
        /// <param name="a">Test Bearing</param>
        /// <param name="b">Bearing to compare with</param>
        /// <returns>True if they are equal and false otherwise</returns>
        public static bool operator == (Bearing a, Bearing b)
        {
            // Compares normalised values, so 370 == 10 is true. Equals and AreEqual compare raw
            // values and treat them as different.
            return (a.GetValue(BearingUnit.Degrees, true) == b.GetValue(BearingUnit.Degrees, true));
        }

        /// <summary>
        /// Compares whether two bearings are not equal. should only be used for comparing bearings for debugging and not usage since Equals also compares whether
        /// their types are same which will always be true as they are structures. Do not call this function explicitly
        /// </summary>
        /// <param name="a">Test Bearing</param>
        /// <param name="b">Bearing to compare with</param>
        /// <returns>True if they are equal and false otherwise</returns>
        public static bool operator != (Bearing a, Bearing b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Adds two bearings
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static Bearing operator +(Bearing a, Bearing b)
        {
            // Raw sum with no wrap: 350 + 20 stores 370.
            return new Bearing(a._degrees + b._degrees);
        }

        /// <summary>
        /// Substracts one bearing by another
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static Bearing operator -(Bearing a, Bearing b)
        {
            return new Bearing(a._degrees - b._degrees);
        }

        /// <summary>
        /// Gets the value of current bearing in indicated type of units
        /// </summary>
        /// <param name="value">eturns the value of current bearing in specified units</param>
        /// <param name="unitsEnumValue">Should be integer representation of an instance of units used for bearings</param>
        /// <returns></returns>
        IUnit IUnit.GetValue(float value, int unitsEnumValue)
        {
            return GetValue(value, (BearingUnit)unitsEnumValue);
        }

        /// <summary>
        /// Gets the value of current bearing in indicated type of units
        /// </summary>
        /// <param name="unitsEnumValue">Should be integer representation of an instance of units used for velocity</param>
        /// <returns>Value of an angle in specified units</returns>
        float IUnit.GetValue(int unitsEnumValue)
        {
            return GetValue((BearingUnit)unitsEnumValue);
        }

        #endregion

        /// <summary>
        /// Returns a bearing whose value is calculated from a degree type of value provided.
        /// </summary>
        public IUnit<BearingUnit> GetValue(float value, BearingUnit units)
        {
            return new Bearing(value, units);
        }

        /// <summary>
        /// Gets the angle the current bearing value in indicated type of units
        /// </summary>
        /// <param name="units">Will return the value of current bearing in specified units</param>
        /// <returns>Value of an angle in specified units</returns>
        public float GetValue(BearingUnit units)
        {
            return GetValue(units, false);
        }

        /// <summary>
        /// Gets the value of current bearing in indicated type of units
        /// </summary>
        /// <param name="units">Will return the value of current bearing in specified units</param>
        /// <param name="normalise">Shows whether to normalise the bearing value or not before it is returned</param>
        /// <returns>Value of an angle in specified units</returns>
        public float GetValue(BearingUnit units, bool normalise)
        {
            // Normalises first, then scales. Radians come from the normalised or raw degree value,
            // depending on the flag.
            return ((normalise ? Normalise()._degrees : this._degrees) * GetConversionScale(units));
        }

        /// <summary>
        /// The scale is the number of the unit per degree. An unknown unit throws.
        /// </summary>
        private static float GetConversionScale(BearingUnit units)
        {
            switch (units)
            {
                case BearingUnit.Degrees:
                    return 1.0f;
                case BearingUnit.Radians:
                    return 0.017453292f;
                default:
                    throw new ArgumentOutOfRangeException("units");

            }
        }

        /// <summary>
        /// Definitely the best way to compare bearings for equality.
        /// </summary>
        public static bool AreEqual(Bearing a, Bearing b)
        {
            // Exact comparison of raw values: 370 and 10 differ here.
            return a._degrees == b._degrees;
        }

        public Bearing Normalise()
        {
            float newValue = this._degrees;

            // Adds or removes whole turns to reach 0..360, e.g. -30 gives 330 and 725 gives 5.
            while (newValue < 0)
                newValue += 360;

            while (newValue >= 360)
                newValue -= 360;

            return new Bearing(newValue);
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Formats the bearing in the units given by the format
        /// </summary>
        /// <param name="format"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        public string ToString(string format, IFormatProvider provider)
        {
            // The format is the numeric value of a BearingUnit as text, not a .NET number format.
            // A non-numeric format makes int.Parse throw before the try block.
            if (string.IsNullOrEmpty(format))
                format = ((int)BearingUnit.Degrees).ToString("D");

            format = format.Trim().ToLower();

            if (provider == null)
                provider = NumberFormatInfo.CurrentInfo;

            var outputType = (BearingUnit)int.Parse(format);

            bool normaliseBearingValue;

            // Degrees print as a normalised three-digit heading, e.g. 5.4 gives "005". Radians
            // print unnormalised with two decimals.
            if (outputType == BearingUnit.Degrees)
            {
                normaliseBearingValue = true;
                format = "000";
            }
            else
            {
                normaliseBearingValue = false;
                format = "N2";
            }

            var value = GetValue(outputType, normaliseBearingValue);
            try
            {
                // A value such as 359.7 rounds to 360 and would print "360". It is shown as 000
                // instead.
                if (Convert.ToInt32(value) == 360)
                {
                    var zeroValue = Bearing.Zero;
                    return zeroValue.ToString(format, provider);
                }
                return value.ToString(format, provider);
            }
            catch (Exception e)
            {
                // A formatting failure is logged and "Err" returned rather than thrown.
                Console.WriteLine(string.Format("Bearing: Failed to convert value '{0}'. Error is {1}", value, e.Message));
            }

            return "Err";
        }

        public CompassPoint GetCompassPoint()
        {
            var hdg = this;
            // Rounds to the nearest 45 degrees and wraps. Example: 100 gives 90, and 350 gives
            // 360, then 0. Math.Round sends halves to even, so 22.5 gives 0. The degree value is
            // cast straight to CompassPoint.
            hdg = new Bearing((float)Math.Round(hdg._degrees / 45f, 0) * 45).Normalise();            
            return (CompassPoint)(int)hdg._degrees;
        }
        public Bearing SmallestBetween(Bearing b)
        {
            // Folds the absolute difference into 0..180, e.g. 350 and 10 give 20. It uses
            // normalised values, so that range holds for any inputs.
            var smallest = b.Degrees - this.Degrees;
            if (smallest < 0)
                smallest *= -1;
            if (smallest > 180)
                smallest = 360 - smallest;
            return new Bearing(smallest, BearingUnit.Degrees);
        }
        public Bearing RelativeBearing(Bearing toBearing)
        {
            // Signed and unnormalised: from 350 to 10 gives -340.
            return toBearing - this;
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return (null);
        }
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // XML carries the raw stored degrees, which are not normalised.
            _degrees = reader.ReadElementContentAsFloat();
        }
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteValue(_degrees);
        }

        public override bool Equals(Object obj)
        {
            return obj is Bearing && AreEqual((Bearing)obj, this);
        }

        public override int GetHashCode()
        {
            // 5965232 is about int.MaxValue / 360, spreading 0..360 over the int range. It hashes
            // the raw value, matching Equals.
            return (int)(_degrees * 5965232);
        }

        public static readonly Bearing Zero = new Bearing(0, BearingUnit.Degrees);
        /// <summary>
        /// Same value as Zero.
        /// </summary>
        public static readonly Bearing North  = new Bearing(0, BearingUnit.Degrees);
        public static readonly Bearing NorthEast = new Bearing(45, BearingUnit.Degrees);
        public static readonly Bearing East = new Bearing(90, BearingUnit.Degrees);
        public static readonly Bearing SouthEast = new Bearing(135, BearingUnit.Degrees);
        public static readonly Bearing South = new Bearing(180, BearingUnit.Degrees);
        public static readonly Bearing SouthWest = new Bearing(225, BearingUnit.Degrees);
        public static readonly Bearing West = new Bearing(270, BearingUnit.Degrees);
        public static readonly Bearing NorthWest = new Bearing(315, BearingUnit.Degrees);
        public static readonly Bearing Degrees90  = new Bearing(90, BearingUnit.Degrees);
        public static readonly Bearing Degrees180 = new Bearing(180, BearingUnit.Degrees);
        public static readonly Bearing Degrees270 = new Bearing(270, BearingUnit.Degrees);
    }
}
