/*
 * Stores a lever arm length internally in inches and converts it when read; Convert builds a
 * temporary instance to translate a value from one unit to another.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
	/// <summary>
	/// Holds the lever arm length in inch and is able to convert
	/// it into inch and cm
	/// </summary>
    public class LeverArmLength
    {
        /// <summary>
        /// A float constant, so once widened to double it is close to but not exactly 2.54, and
        /// results carry that small difference.
        /// </summary>
        private const float inch_in_cm = 2.54f;
        private double _inches;

        public LeverArmLength(double value, DistanceUnit unit)
        {
            // The Metres case divides by 2.54, treating the input as centimetres: 25.4 becomes
            // about 10 inches. Any other unit leaves the length at 0.
            switch (unit)
            {
                case DistanceUnit.Metres:
                    _inches = (value/inch_in_cm);
                    break;
                case DistanceUnit.Inches:
                    _inches = value;
                    break;
            }
        }

        public double Inches
        {
            get { return _inches; }
        }

        public double Cm
        {
            get { return _inches*inch_in_cm; }
        }


        /// <summary>
        /// Returns Cm for Metres, Inches for Inches and 0 for any other unit; Convert(10, Inches,
        /// Metres) gives about 25.4.
        /// </summary>
        public double GetValue(DistanceUnit unit)
        {
            double returnValue = 0;
            switch (unit)
            {
                case DistanceUnit.Metres:
                    returnValue = Cm;
                    break;
                case DistanceUnit.Inches:
                    returnValue = Inches;
                    break;
            }
            return returnValue;
        }

        public static double Convert(double Value, DistanceUnit From, DistanceUnit To)
        {
            LeverArmLength armLength = new LeverArmLength(Value, From);
            return armLength.GetValue(To);
        }
    }
}
