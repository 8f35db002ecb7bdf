namespace Garvelin.Core
{
	/// <summary>
	/// Values of SettingsManager.AirTrafficAlerts (an int, 0 at each start: no alerts).
	/// </summary>
	public static class AirTrafficAlerts
	{
		/// <summary>
		/// Alerts for FLARM traffic are on.
		/// </summary>
		public const int FlarmEnabled = 1;
	}
}
