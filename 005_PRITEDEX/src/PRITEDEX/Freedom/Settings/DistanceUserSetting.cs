/*
 * Edits a Distance settings property as a plain number in one unit. The unit is statute miles
 * unless a DistanceUnitsAllowed attribute names another, and every set rebuilds a Distance in that
 * unit.
 */
using System.Reflection;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Settings
{
	public class DistanceUserSetting : NumberUserSetting
	{
		/// <summary>
		/// ignoreValue is true so the base skips Convert.ToDecimal on a Distance. The base field
		/// stays zero, and the real value lives in _distance.
		/// </summary>
		public DistanceUserSetting([NotNull]SettingsBase settingsBase, [NotNull]PropertyInfo propertyInfo) : base(settingsBase, propertyInfo, true, true)
		{
			_distance = (Distance)propertyInfo.GetValue(settingsBase, null);

			foreach(var attribute in propertyInfo.GetCustomAttributes(typeof(DistanceUnitsAllowedAttribute), true))
			{
				var unitsAllowed = attribute as DistanceUnitsAllowedAttribute;

				if(unitsAllowed != null)
				{
					_distanceUnits = unitsAllowed.DistanceUnits;
					return;
				}
			}
		}

		private Distance _distance;

		private readonly DistanceUnit _distanceUnits = DistanceUnit.StatuteMiles;

		public override decimal Value
		{
			// Example: with feet as the unit, a stored 4000 ft reads as 4000. Set values pass
			// through float, and ValueText rounds to a whole number.
			get { return (decimal) _distance.GetValue(_distanceUnits); }

			set
			{
				_distance = new Distance((float) value, _distanceUnits);
				SetSetting(_distance);
			}
		}

		public override string ValueText
		{
			get { return _distance.GetValue(_distanceUnits).ToString("0"); }
		}
	}
}
