using System;

namespace Garvelin.Components.Common
{
	/// <summary>
	/// Represents a single radio frequency
	/// </summary>
	public class Frequency : IComparable<Frequency>
	{
		FrequencyType _type;
		double _value;
		/// <summary>
		/// Left at its default value when the two-argument constructor is used.
		/// </summary>
		readonly FrequencyCommUnit _commUnit;

		/// <summary>
		/// Ctor to create a <see cref="Frequency"/> instance with a type and value
		/// </summary>
		public Frequency(FrequencyType type, double value)
		{
			_type = type;
			_value = value;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="Garvelin.Components.Common.Frequency"/> class.
        /// </summary>
        /// <param name="type">Frequency type.</param>
        /// <param name="value">Frequency value.</param>
        /// <param name="commUnit">Communication unit.</param>
        public Frequency(FrequencyType type, double value, FrequencyCommUnit commUnit)
        {
			_type = type;
			_value = value;

			_commUnit = commUnit;
		}

		/// <summary>
		/// The frequency type e.g. ATIS, TWR, FRZ etc.
		/// </summary>
		public FrequencyType Type {
			get {
				return _type;
			}
		}

		/// <summary>
		/// The frequency value (MHz)
		/// </summary>
		public double Value {
			get {
				return _value;
			}
		}


		/// <summary>
		/// The unit in which frequency is transmitted.
		/// </summary>
		public FrequencyCommUnit CommUnit
		{
			get {
				return _commUnit;
			}
		}

		#region IComparable<Frequency> Members

		public int CompareTo(Frequency other)
		{
			// Sorted by the enum's numeric order first and then by value, so lists group
			// frequencies by type.
			int typeCompare = ((int) _type).CompareTo((int) other._type);
			return typeCompare != 0 ? typeCompare : _value.CompareTo(other._value);
		}

		#endregion

		public string ValueAsShortString()
		{
			// Always three decimals and a dot separator, whatever the current culture; e.g. 118.5
			// gives "118.500".
			return Value.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
