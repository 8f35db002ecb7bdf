using System.Collections.Generic;

namespace Garvelin.Components.Common {
	/// <summary>
	/// A collection for storing <see cref="Fuel"/> instances
	/// </summary>
	public class FuelCollection : List<Fuel> {
		public override string ToString()
		{
			string retVal = string.Empty;
			foreach (var fuel in this) {
				// Only fuel types with numeric values 0 to 3 are listed; others are left out of
				// the text.
				if (System.Convert.ToInt32(fuel.Type) <= 3) //Just use types 0,1,2,3
				{
					retVal = retVal + fuel.Type.ToString() + ", ";
				}
			}
			if (retVal.Length > 0) {
				retVal = retVal.Substring(0, retVal.Length - 2);
			}
			return retVal;
		}
	}
}
