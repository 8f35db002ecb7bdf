/*
 * Holds a frequency whose type, value and optional comm unit are fixed at construction. Instances
 * sort by type first and then by value, and the value can be printed with three decimals.
 */
using System;
using System.Globalization;

namespace Garvelin.Components.Common
{
    public class Frequency : System.IComparable<Frequency>
    {
        #region Fields

        private readonly FrequencyType _type;
        private readonly double _value;
        private readonly FrequencyCommUnit _commUnit;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// CommUnit keeps its default value when this constructor is used.
        /// </summary>
        public Frequency(FrequencyType type, double value)
        {
            _type = type;
            _value = value;
        }

        public Frequency(FrequencyType type, double value, FrequencyCommUnit commUnit)
        {
            _type = type;
            _value = value;
            _commUnit = commUnit;
        }

        #endregion Constructors

        #region Properties

        public FrequencyType Type
        {
            get { return _type; }
        }

        public double Value
        {
            get { return _value; }
        }

        public FrequencyCommUnit CommUnit
        {
            get { return _commUnit; }
        }

        #endregion Properties

        /// <summary>
        /// The type decides the order, and values are compared only when the types are equal.
        /// CommUnit is ignored. other must not be null.
        /// </summary>
        public int CompareTo(Frequency other)
        {
            int typeCompare = _type.CompareTo(other._type);
            if (typeCompare != 0)
            {
                return typeCompare;
            }
            return _value.CompareTo(other._value);
        }

        public string ValueAsShortString()
        {
            // The invariant culture keeps a dot as the separator, so 118.5 gives "118.500".
            return Value.ToString("0.000", CultureInfo.InvariantCulture);
        }
    }
}
