/*
 * Wraps a DateTime settings property. The value is read once through reflection, and on every set
 * it is written back as a DateTime, whether the set came in as text or as a date.
 */
using System;
using System.Reflection;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Settings
{
	public class DateTimeUserSetting : UserSetting
	{
		private DateTime _date;

		private const string FORMAT_STRING = "yyyy-MMM-dd HH:mm";

		public DateTimeUserSetting([NotNull]SettingsBase settingsBase,[NotNull]PropertyInfo propertyInfo) : base(settingsBase, propertyInfo)
		{
			_date = Convert.ToDateTime(propertyInfo.GetValue(settingsBase, null));
		}

		public override string ValueText
		{
			get
			{
				return _date.ToString(FORMAT_STRING);
			}
		}

		/// <summary>
		/// Value gives the same text as ValueText. Setting it parses with Convert.ToDateTime under
		/// the current culture, so an unreadable string throws before the field or the property
		/// changes.
		/// </summary>
		public string Value
		{
			get
			{
				return _date.ToString(FORMAT_STRING);
			}

			set
			{
				_date = Convert.ToDateTime(value);
				SetSetting(_date);
			}
		}

		public DateTime DateTimeValue
		{
			get { return _date; }
			set
			{
				_date = value;
				SetSetting(_date);
			}
		}
	}
}
