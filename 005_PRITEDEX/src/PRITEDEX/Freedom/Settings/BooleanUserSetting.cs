/*
 * Wraps one boolean settings property for editing. The value is read once through reflection,
 * written straight back on every set, and shown as Yes or No.
 */
using System;
using System.Reflection;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Settings
{
	public class BooleanUserSetting : UserSetting
	{
		public BooleanUserSetting([NotNull]SettingsBase settingsBase,[NotNull]PropertyInfo propertyInfo) : base(settingsBase, propertyInfo)
		{
			// Convert.ToBoolean turns a null property value into false.
			_value = Convert.ToBoolean(propertyInfo.GetValue(settingsBase, null));
		}

		private bool _value;

		public bool Value
		{
			get
			{
				return _value;
			}

			set
			{
				_value = value;
				SetSetting(value);
			}
		}

		private const string YES = "Yes";
		private const string NO = "No";

		public override string ValueText
		{
			get { return _value ? YES : NO; }
		}
	}
}
