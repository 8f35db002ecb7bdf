/*
 * Speed units: Mps is 0 and later members count up from it, so Kph = 1 through MetersPerSecond =
 * 6.
 */
namespace Garvelin.Components.Common
{
	public enum SpeedUnit
	{
		[ExcludeOption]
		Mps = 0,
		Kph,
		Mph,
		Knots,
		[ExcludeOption]
		FeetPerMinute,
		[ExcludeOption]
		MetersPerMinute,
		[ExcludeOption]
		MetersPerSecond
	}
}
