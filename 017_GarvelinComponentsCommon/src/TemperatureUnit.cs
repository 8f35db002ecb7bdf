/*
 * Temperature units, where Celsius is 0 and Fahrenheit is 1 by declaration order.
 */
namespace Garvelin.Components.Common
{
	public enum TemperatureUnit
	{
		Celsius,
		Fahrenheit
	}
}
