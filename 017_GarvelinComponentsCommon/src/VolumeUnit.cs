/*
 * Volume and mass units starting at 1, Litres = 1 through MetersCubed = 6, so 0 matches no member.
 */
namespace Garvelin.Components.Common
{
	public enum VolumeUnit
	{
		Litres = 1,
		USGallons,
		ImperialGallons,
		Kilograms,
		Pounds,
		[ExcludeOption]
		MetersCubed
	}
}
