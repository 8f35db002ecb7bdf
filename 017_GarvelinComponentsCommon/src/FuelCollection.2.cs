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
				// Only the fuels below JetFuel (Avgas100LL, Avtur, Mogas) are listed; others are
				// left out of the text.
				if (System.Convert.ToInt32(fuel.Type) < (int)FuelType.JetFuel)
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
