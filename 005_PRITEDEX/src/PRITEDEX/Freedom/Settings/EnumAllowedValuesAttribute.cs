/*
 * Carries a bit mask of allowed enum values. EnumUserSetting keeps only the members whose bits all
 * lie inside it.
 */
using System;

namespace PRITEDEX.Freedom.Settings
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class EnumAllowedValuesAttribute : Attribute
	{
		public EnumAllowedValuesAttribute(int allowedValues)
		{
			AllowedValues = allowedValues;
		}

		public int AllowedValues { get; private set; }
	}
}
