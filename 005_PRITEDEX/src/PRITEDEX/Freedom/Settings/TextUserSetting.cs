/*
 * Edits a string settings property, read once through reflection and written back on every set.
 * IsPassword is only reported back and changes neither what is stored nor ValueText.
 */
using System;
using System.Reflection;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Settings
{
	public class TextUserSetting : UserSetting
	{
		public TextUserSetting([NotNull]SettingsBase settingsBase, [NotNull]PropertyInfo propertyInfo, bool isPassword) : base(settingsBase, propertyInfo)
		{
			// Convert.ToString turns a null property value into an empty string, so Value starts
			// out non-null.
			_value = Convert.ToString(propertyInfo.GetValue(settingsBase, null));
			_isPassword = isPassword;
		}

		private string _value;

		private readonly bool _isPassword;

		public string Value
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

		public override string ValueText
		{
			get
			{
				return _value;
			}
		}

		public bool IsPassword
		{
			get { return _isPassword; }
		}
	}
}
