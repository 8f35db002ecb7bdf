using System;
using System.Collections.Generic;

namespace Garvelin.Components.Common {
	/// <summary>
	/// A collection for holding <see cref="Frequency"/> instances
	/// </summary>
	public class FrequencyCollection : List<Frequency> {
		public FrequencyCollection() {
		}

		/// <summary>
		/// Find the first frequency with a specified type
		/// </summary>
		public Frequency FindFirst(FrequencyType type)
		{
			// Returns null when no frequency of that type is present.
			Frequency freq = null;
			foreach (var frequency in this) {
				if (frequency.Type == type) {
					freq = frequency;
					break;
				}
			}
			return freq;
		}

		/// <summary>
		/// A delimited string list of frequencies in the collection
		/// </summary>
		public override string ToString()
		{
			string retVal = string.Empty;
			foreach (var frequency in this) {
				// Formats with the current culture and default precision, unlike
				// Frequency.ValueAsShortString.
				retVal = retVal + frequency.Value.ToString() + ", ";
			}
			if (retVal.Length > 0) {
				// Removes the last ", " separator; an empty collection gives an empty string.
				retVal = retVal.Substring(0, retVal.Length - 2);
			}
			return retVal;
		}
	}
}
