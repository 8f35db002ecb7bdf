/*
 * Device-level settings built on ApplicationSettings. A static constructor loads the shared
 * Current instance once, and the instance constructor supplies defaults for route, logging and
 * airspace values. FromFile loads a separate instance from a given path.
 */
using PRITEDEX.Freedom.Domain;
using Garvelin.Common;
using Garvelin.Components.Common;
using System;
using System.IO;

namespace PRITEDEX.Freedom.Settings
{
	public class DeviceSettings : ApplicationSettings
	{

		[NotNull]
		public static readonly DeviceSettings Current;

		static DeviceSettings()
		{
			try
			{
				// A null result from Load falls back to defaults, so Current is not left null.
				Current = Load<DeviceSettings>(false) ?? new DeviceSettings();
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Error loading settings", ex);
				// Rethrowing from a static constructor makes the type fail to initialize, so every
				// later use of DeviceSettings throws TypeInitializationException.
				throw;
			}
		}

		private Location _homeWaypointLocation;

		public DeviceSettings()
			: base()
		{
			// System setting
			GeoidCorrection = OnOff.Off;

			// Route setting
			LoadedRouteId = -1;
			AircraftId = 1;
			FlightLoggingInterval = FlightLoggingInterval.EverySecond;
			// The defaults mix units: a 4 km hit zone, a 10 nautical mile alert distance and a 2
			// knot log speed.
			HitZoneRadius = new Distance(4, DistanceUnit.Kilometres);
			HomeWaypointLocation = null;

			// airspace
			AirspaceAlert = OnOff.On;
			RunwayAwareAlertDistance = new Distance(10, DistanceUnit.NauticalMiles);
			RunwayAwareAlertTime = 5;
			RunwayAwareLogSpeed = new Speed(2, SpeedUnit.Knots);
			RunwayAwareLogFrequency = FlightLoggingInterval.EveryTwoSeconds;
		}

		[ExcludeOption]
		public bool ObstructionMode { get; set; }

		[ExcludeOption]
		public bool TurnpointMode { get; set; }

		[ExcludeOption]
		public FlightLoggingInterval RunwayAwareLogFrequency { get; set; }

		[ExcludeOption]
		public Speed RunwayAwareLogSpeed { get; set; }

		[ExcludeOption]
		public int RunwayAwareAlertTime { get; set; }

		[ExcludeOption]
		public Distance RunwayAwareAlertDistance { get; set; }
		public OnOff AirspaceAlert { get; set; }

		[ExcludeOption]
		public int AircraftId { get; set; }

		[ExcludeOption]
		public string DefaultMapSeriesCode { get; set; }

		[ExcludeOption]
		public int LoadedRouteId { get; set; }

		[ExcludeOption]
		public Distance HitZoneRadius { get; set; }

		[ExcludeOption]
		public int UserId { get; set; }

		public OnOff GeoidCorrection { get; set; }

		[ExcludeOption]
		public Location HomeWaypointLocation
		{
			get { return _homeWaypointLocation; }
			set
			{
				// Null is stored directly because Copy cannot be called on it; any other value is
				// stored as the result of value.Copy(), while the getter returns the stored object
				// itself.
				if (value == null)
				{
					_homeWaypointLocation = null;
					return;
				}

				_homeWaypointLocation = value.Copy();
			}
		}

		public FlightLoggingInterval FlightLoggingInterval { get; set; }

		[ExcludeOption]
		public bool EmergencyServicesMode { get; set; }

		[ExcludeOption]
		public bool RunwayAwareMode { get; set; }

		[ExcludeOption]
		public bool LowVisibilityProcedures { get; set; }

		[ExcludeOption]
		public string CurrentMapSeriesCode { get; set; }

		[ExcludeOption]
		public int GpsHdopSetting { get; set; }

		#region Static methods

		[NotNull]
		public static DeviceSettings FromFile(string path)
		{
			if (!File.Exists(path))
			{
				return new DeviceSettings();
			}

			try
			{
				return Load<DeviceSettings>(path) ?? new DeviceSettings();
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("Failed to load device settings from file: '" + path + "'", ex);
			}

			return new DeviceSettings();
		}

		#endregion // Static methods

	}
}
