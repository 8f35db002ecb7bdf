/*
 * Base of the editable setting wrappers. It binds one property of one settings object, names it
 * TypeName.PropertyName, and lets subclasses push new values into that property with SetSetting.
 * Writes change only the in-memory settings object, and nothing reaches disk until that object's
 * Save runs.
 */
using System.Reflection;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Settings
{
	/// <summary />
	public abstract class UserSetting
	{
		[NotNull]
		private readonly SettingsBase _settings;
		[NotNull]
		private readonly PropertyInfo _propertyInfo;

		protected UserSetting([NotNull] SettingsBase settings, [NotNull] PropertyInfo propertyInfo)
		{
			_settings = settings;
			_propertyInfo = propertyInfo;

			Name = string.Format("{0}.{1}", _settings.GetType().Name, _propertyInfo.Name);
		}

		public string Name { get; private set; }

		public abstract string ValueText { get; }

		/// <summary>
		/// SetValue needs a value the property's type accepts, so subclasses convert first, e.g.
		/// DistanceUserSetting builds a Distance.
		/// </summary>
		protected void SetSetting(object value)
		{
			_propertyInfo.SetValue(_settings, value, null);
		}

		/// <summary />
		internal int Order { get; set; }
	}
}
