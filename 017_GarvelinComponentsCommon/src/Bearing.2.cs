/*
 * Holds a bearing as one float of degrees that is not normalised when stored, so arithmetic can
 * leave values below 0 or at or above 360. Constructors and GetValue convert between degrees and
 * radians through a single scale factor. Degrees, ==, ToString and SmallestBetween work on a copy
 * folded into [0, 360) by Normalise, while +, -, Reciprocal, RelativeBearing, Equals, GetHashCode,
 * ValueInSi and XML serialisation use the raw value, so 370 and 10 are equal under == but not
 * under Equals.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Keeps track of a bearing degree (0-360)
    /// </summary>
    public struct Bearing : IUnit<BearingUnit>, IXmlSerializable, IFormattable
    {
        #region static

        public static readonly Bearing Zero = new Bearing(0f, BearingUnit.Degrees);

        public static readonly Bearing North = new Bearing(0f, BearingUnit.Degrees);

        public static readonly Bearing NorthEast = new Bearing(45f, BearingUnit.Degrees);
        public static readonly Bearing East = new Bearing(90f, BearingUnit.Degrees);
        public static readonly Bearing SouthEast = new Bearing(135f, BearingUnit.Degrees);
        public static readonly Bearing South = new Bearing(180f, BearingUnit.Degrees);
        public static readonly Bearing SouthWest = new Bearing(225f, BearingUnit.Degrees);
        public static readonly Bearing West = new Bearing(270f, BearingUnit.Degrees);
        public static readonly Bearing NorthWest = new Bearing(315f, BearingUnit.Degrees);

        public static readonly Bearing Degrees90 = new Bearing(90, BearingUnit.Degrees);
        public static readonly Bearing Degrees180 = new Bearing(180, BearingUnit.Degrees);
        public static readonly Bearing Degrees270 = new Bearing(270, BearingUnit.Degrees);


        /// <summary>
        /// Gives the signed turn from a to b in [-180, 180): the difference is normalised first,
        /// then anything from 180 up is moved down by 360. For a = 10 and b = 350 the normalised
        /// difference 340 becomes -160, which is kept as the raw value; the Degrees property would
        /// report it again as 200.
        /// </summary>
        public static Bearing Between(Bearing a, Bearing b)
        {
            var degrees = (b - a).Degrees;

            if (degrees >= 180.0f)
                degrees -= 360.0f;
            else if (degrees <= -180.0f)
                degrees += 360.0f;

            return new Bearing(degrees, BearingUnit.Degrees);
        }

        public static Bearing FromDegrees(float degrees)
        {
            return new Bearing(degrees, BearingUnit.Degrees);
        }

        /// <summary>
        /// The constructor divides radians by the radians scale (pi/180), so FromRadians(pi) stores
        /// 180 degrees.
        /// </summary>
        public static Bearing FromRadians(float radians)
        {
            return new Bearing(radians, BearingUnit.Radians);
        }

        #endregion

        #region members

        /// <summary>
        /// The value stored by the struct expressed in degrees
        /// </summary>
        float _degrees;

        #endregion

        #region ctors

        /// <summary>
        /// creates a new bearing
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="units"></param>
        public Bearing(float value, BearingUnit units)
        {
            // Converts to degrees once with no folding, so 725 degrees is stored as 725.
            _degrees = ToDegrees(value, units);
        }

        /// <summary>
        /// Narrows to float before delegating, so precision beyond float is lost.
        /// </summary>
        [Obsolete("Double Precision is superfluous to requirement")]
        public Bearing(double value, BearingUnit units)
            : this((float)value, units)
        {
        }

        /// <summary>
        /// Stores degrees as given, skipping unit conversion, for the operators and Normalise,
        /// which already work in degrees.
        /// </summary>
        private Bearing(float degrees)
        {
            _degrees = degrees;
        }


        #endregion

        #region properties

        /// <summary>
        /// gets the value expressed in radians
        /// </summary>
        public float Radians => GetValue(BearingUnit.Radians);

        /// <summary>
        /// gets the normalised value expressed in degrees
        /// </summary>
        public float Degrees => Normalise()._degrees;


        /// <summary>
        /// Subtracts 180 from the raw value without folding: 90 gives a raw -90, which Degrees
        /// reports as 270.
        /// </summary>
        public Bearing Reciprocal
        {
            get
            {
                var result = this - new Bearing(180, BearingUnit.Degrees);
                return result;
            }
        }

        #endregion

        #region methods

        private static float ToDegrees(float value, BearingUnit units)
        {
            return value / GetConversionScale(units);
        }

        public float ValueInSi => _degrees;

        /// <summary>
        /// Comparison operator overloads
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool operator ==(Bearing a, Bearing b)
        {
            // Compares normalised degrees with exact float equality, so 370 equals 10 and -90
            // equals 270.
            return a.GetValue(BearingUnit.Degrees, true) == b.GetValue(BearingUnit.Degrees, true);
        }

        public static bool operator !=(Bearing a, Bearing b)
        {
            return (a == b) == false;
        }

        /// <summary>
        /// Maths operator overloads
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static Bearing operator +(Bearing a, Bearing b)
        {
            return new Bearing(a._degrees + b._degrees);
        }

        public static Bearing operator -(Bearing a, Bearing b)
        {
            return new Bearing(a._degrees - b._degrees);
        }

        IUnit IUnit.GetValue(float value, int unitsEnumValue)
        {
            return GetValue(value, (BearingUnit)unitsEnumValue);
        }

        float IUnit.GetValue(int unitsEnumValue)
        {
            return GetValue((BearingUnit)unitsEnumValue);
        }

        public IUnit<BearingUnit> GetValue(float value, BearingUnit units)
        {
            return new Bearing(value, units);
        }

        public float GetValue(BearingUnit units)
        {
            return GetValue(units, false);
        }

        /// <summary>
        /// Multiplies degrees by the unit's scale; 450 degrees in radians is about 1.571 when
        /// normalised and about 7.854 raw.
        /// </summary>
        public float GetValue(BearingUnit units, bool normalise)
        {
            // convert our internal value to the specified UnitType
            float value = ((normalise) ? Normalise()._degrees : _degrees) * GetConversionScale(units);
            return value;
        }

        /// <summary>
        /// Factor from degrees to the unit: 1 for degrees, pi/180 (about 0.01745) for radians; any
        /// other unit throws ArgumentOutOfRangeException.
        /// </summary>
        private static float GetConversionScale(BearingUnit units)
        {
            switch (units)
            {
                case (BearingUnit.Degrees):
                    return 1f;
                case (BearingUnit.Radians):
                    return (1f / 180f) * (float) System.Math.PI;
                default:
                    throw new ArgumentOutOfRangeException("units");
            }
        }

        public static bool AreEqual(Bearing a, Bearing b)
        {
            return a._degrees == b._degrees;
        }

        /// <summary>
        /// Steps by 360 until the value lies in [0, 360): -30 becomes 330 and 725 becomes 5.
        /// </summary>
        public Bearing Normalise()
        {
            float nDegrees = _degrees;
            while (nDegrees < 0.0f)
                nDegrees += 360f;
            while (nDegrees >= 360.0f)
                nDegrees -= 360f;
            return new Bearing(nDegrees);
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            // The format must hold the numeric value of a BearingUnit; null or empty falls back to
            // the Degrees value written as a number.
            if (string.IsNullOrEmpty(format))
            {
                // Defaults bearing unit to degrees
                format = BearingUnit.Degrees.ToString("D");
            }

            // Format should be the bearing unit number
            format = format.Trim().ToLower();

            // always pay attention to the formatProvider
            if (provider == null)
            {
                provider = System.Globalization.NumberFormatInfo.CurrentInfo;
            }

            // A non-numeric format makes int.Parse throw here, outside the try below, so the
            // exception reaches the caller.
            BearingUnit units = (BearingUnit)int.Parse(format);
            bool normalise;
            switch (units)
            {
                // Degrees print normalised and padded to three whole digits, so 5.4 gives 005;
                // other units print the raw value with two decimals in the provider's number
                // format.
                case (BearingUnit.Degrees):
                {
                    normalise = true; // Normalises degrees to a range of 0 to 359
                    format = "000"; // 3 digits for degrees
                    break;
                }
                default: // Bearing By...
                {
                    normalise = false; // Specific bearing can be > 360
                    format = "N2"; // 2 digits after point
                    break;
                }
            }
            float bearingInSpecifiedUnit = GetValue(units, normalise);
            try
            {
                // Convert.ToInt32 rounds, so a normalised 359.6 counts as 360 and prints as 000
                // through Zero instead of 360; NaN or a value beyond int range throws and is
                // caught below.
                if (Convert.ToInt32(bearingInSpecifiedUnit) != 360)
                {
                    return bearingInSpecifiedUnit.ToString(format, provider);
                }
                else // Convert 360 to 000 because North is returned as '000'
                {
                    var bearing = Bearing.Zero;
                    return bearing.ToString(format, provider);
                }
            }
            catch (Exception x)
            {
                // Any formatting failure is written to the console and the text Err is returned
                // instead of an exception.
                Console.WriteLine(string.Format("Bearing: Failed to convert value '{0}'. Error is {1}",
                    bearingInSpecifiedUnit, x.Message));
                return "Err";
            }
        }

        /// <summary>
        /// Returns the rough compass direction that this bearing points in,
        /// E.g. 20 degrees is North
        /// </summary>
        /// <returns></returns>
        public CompassPoint GetCompassPoint()
        {
            // Rounds the raw degrees to the nearest multiple of 45, folds it into [0, 360) and
            // casts that number to CompassPoint: 100 gives 90, 350 rounds to 360 and folds to 0,
            // and -100 gives 270. Exact midpoints go to the even multiple, so 22.5 gives 0.
            int value = (int) new Bearing((float) System.Math.Round((_degrees/45), 0)*45).Normalise()._degrees;
            CompassPoint direction = (CompassPoint) value;
            return direction;
        }

        /// <summary>
        /// Works on normalised values and returns 0..180 for any inputs. Example: 350 and 10
        /// give 20.
        /// </summary>
        public Bearing SmallestBetween(Bearing b)
        {
            // Normalised values on both sides make a raw 370 act as 10; for 90 and 300 the
            // absolute difference 210 folds to 150.
            float difference = b.Degrees - Degrees;
            if (difference < 0)
                difference = difference*-1;

            if (difference > 180)
                difference = 360 - difference;

            return new Bearing(difference, BearingUnit.Degrees);
        }

        /// <summary>
        /// Returns the bearing relative 
        /// </summary>
        /// <returns></returns>
        public Bearing RelativeBearing(Bearing toBearing)
        {
            // Raw difference without folding: from 350 to 10 the stored value is -340, which
            // Degrees reports as 20.
            return toBearing - this;
        }

        #endregion

        #region Implementation of IXmlSerializable

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Reads the raw float that WriteXml writes, so unnormalised values round-trip
            // unchanged.
            _degrees = reader.ReadElementContentAsFloat();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteValue(_degrees);
        }

        #endregion

        

        #region Implementation of IEquatable<Bearing>

        public override bool Equals(object obj)
        {
            return (obj is Bearing) ? AreEqual((Bearing) obj, this) : false;
        }

        public override int GetHashCode()
        {
            return (int) (_degrees*5965232);
        }

        #endregion
    }
}
