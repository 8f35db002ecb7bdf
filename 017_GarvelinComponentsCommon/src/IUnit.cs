/*
 * Contract for a unit quantity holding its SI value and converting through an int unit code, and
 * XML-serializable and formattable too.
 */
namespace Garvelin.Components.Common
{
	using System;
	using System.Xml.Serialization;

	public interface IUnit : IXmlSerializable, IFormattable
	{
		float ValueInSi { get; }

		IUnit GetValue(float value, int unitsEnumValue);

		float GetValue(int unitsEnumValue);
	}
}
