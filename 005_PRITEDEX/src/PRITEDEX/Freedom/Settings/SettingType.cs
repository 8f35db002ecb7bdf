/*
 * Groups setting names into three nested enums for units, filters and display options. None of
 * their members is given an explicit value.
 */
namespace PRITEDEX.Freedom.Settings
{
	/// <summary />
	public class SettingType
	{
		/// <summary />
		public enum Unit
		{
			COMPort,
			BaudRate,
		}
		
		/// <summary />
		public enum Filters
		{
			ShowNotams,
			ShowAirspace,
		}

		/// <summary />
		public enum Display
		{
			ShowTrack,
			MinuteLineLength,
			DistanceRingRadius,
			Orientation,
		}
	}
}
