using System;
using Garvelin.Common;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Settings
{
	/// <summary>
	/// The units the user reads and enters measurements in, held in one shared instance. The
	/// allowed masks keep each choice to units of the right size (for example, altitudes in feet
	/// or metres).
	/// </summary>
	public class UnitSettings : SettingsBase
	{
		private DistanceUnit _distanceUnit;

		[NotNull]
		public static readonly UnitSettings Current;

		static UnitSettings()
		{
			try
			{
				Current = Load<UnitSettings>() ?? new UnitSettings();
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Error loading settings", ex);
				throw;
			}
		}

		public UnitSettings() : base(false)
		{
			AltitudeUnit = DistanceUnit.Feet;
			AirspeedUnit = SpeedUnit.Knots;
			RateOfClimbUnit = SpeedUnit.FeetPerMinute;
			_distanceUnit = DistanceUnit.NauticalMiles;
			ShortDistanceUnit = DistanceUnit.Metres;
			LeverArmLengthUnit = DistanceUnit.Inches;
			LeverArmWeightUnit = WeightUnit.Kilograms;
			CoordinateFormat = CoordinateFormat.DegreesDecimalMinutes;
		}

		/// <summary>
		/// Raised when DistanceUnit is set to another unit.
		/// </summary>
		public event EventHandler DistanceUnitChanged;

		[Order(100)]
		[EnumAllowedValues((int)DistanceUnit.LargeUnits)]
		public DistanceUnit DistanceUnit
		{
			get { return _distanceUnit; }
			set
			{
				if (_distanceUnit == value)
					return;

				_distanceUnit = value;
				if (DistanceUnitChanged != null)
					DistanceUnitChanged(this, EventArgs.Empty);
			}
		}

		[Order(200)]
		[EnumAllowedValues((int)DistanceUnit.MediumUnits)]
		public DistanceUnit ShortDistanceUnit { get; set; }

		[Order(300)]
		[EnumAllowedValues((int)DistanceUnit.Altitude)]
		public DistanceUnit AltitudeUnit { get; set; }

		[Order(400)]
		public SpeedUnit AirspeedUnit { get; set; }

		[ExcludeOption]
		public SpeedUnit RateOfClimbUnit { get; set; }

		[Order(500)]
		public CoordinateFormat CoordinateFormat { get; set; }

		[Order(600)]
		[EnumAllowedValues((int)(DistanceUnit.SmallUnits | DistanceUnit.MediumUnits))]
		public DistanceUnit LeverArmLengthUnit { get; set; }

		[Order(700)]
		public WeightUnit LeverArmWeightUnit { get; set; }
	}
}
