using System;

namespace Garvelin.iOS.UI {

	/// <summary>
	/// The mark repeated above a control measure to show the echelon of the unit it belongs to.
	/// </summary>
	public enum EchelonSymbol {

		None,
		Bar,
		Circle,
		Cross,
		Dot
	}
}
