/*
 * Pressure units, with implicit values 0 through 4 in declared order.
 */
namespace Garvelin.Components.Common
{
	public enum PressureUnit
	{
		InchesOfMercury,
		MillimetersOfMercury,
		MilliBars,
		StandardAtmosphere,
		Bar
	}
}
