/*
 * Edits a numeric settings property as a decimal. The value is written back as a decimal, or as an
 * int when IsDecimal is false.
 */
using System;
using System.Reflection;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Settings
{
	public class NumberUserSetting : UserSetting
	{
		public bool IsDecimal
		{
			get; private set;
		}

		public NumberUserSetting([NotNull]SettingsBase settingsBase, [NotNull]PropertyInfo propertyInfo, bool isDecimal) : base(settingsBase, propertyInfo)
		{
			IsDecimal = isDecimal;
			_value = Convert.ToDecimal(propertyInfo.GetValue(settingsBase, null));
		}

		/// <summary>
		/// Lets subclasses whose property is not a plain number skip the Convert.ToDecimal read,
		/// leaving _value at zero.
		/// </summary>
		protected NumberUserSetting([NotNull]SettingsBase settingsBase, [NotNull]PropertyInfo propertyInfo, bool isDecimal, bool ignoreValue) : base(settingsBase, propertyInfo)
		{
			IsDecimal = isDecimal;
			if(!ignoreValue)
				_value = Convert.ToDecimal(propertyInfo.GetValue(settingsBase, null));
		}

		private decimal _value;

		public virtual decimal Value
		{
			get
			{
				return _value;
			}

			set
			{
				_value = value;

				// The int cast truncates toward zero, e.g. 2.7 is stored as 2 while this field
				// keeps 2.7. A value beyond the int range throws OverflowException.
				if(IsDecimal)
					SetSetting(_value);
				else
					SetSetting((int)_value);
			}
		}

		public override string ValueText
		{
			// Shows at most three decimals and drops trailing zeros, e.g. 2.5000 gives 2.5 and
			// 1.23456 gives 1.235.
			get { return _value.ToString("0.###"); }
		}
	}
}
