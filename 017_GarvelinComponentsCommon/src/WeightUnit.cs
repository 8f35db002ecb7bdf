/*
 * Weight units with explicit values, where 0 matches no member, so default(WeightUnit) has no
 * name.
 */
namespace Garvelin.Components.Common
{
	public enum WeightUnit
	{
		Kilograms = 1,
		PoundsUS = 2,
	}
}
