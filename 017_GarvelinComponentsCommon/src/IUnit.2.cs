/*
 * Typed unit contract that takes the unit enum T in place of IUnit's int unit code.
 */
namespace Garvelin.Components.Common
{
	using System.Xml.Serialization;

	public interface IUnit<T> : IUnit
	{
		new IUnit<T> GetValue(float value, T unitsEnumValue);

		float GetValue(T unitsEnumValue);
	}
}
