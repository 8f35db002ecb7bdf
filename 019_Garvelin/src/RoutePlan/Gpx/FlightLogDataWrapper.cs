using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;

namespace Garvelin.RoutePlan.Gpx
{
	/// <summary>
	/// A track read from a GPX file: its fixes and the flight log they make.
	/// </summary>
	public class FlightLogDataWrapper
	{
		public FlightLogDataWrapper(GpsData[] gpsData, FlightLog flightLog)
		{
			GpsData = gpsData;
			FlightLog = flightLog;
		}

		public GpsData[] GpsData { get; private set; }

		public FlightLog FlightLog { get; private set; }

		/// <summary>
		/// The flight log's name ("from - to"), as lists show it.
		/// </summary>
		public override string ToString()
		{
			return FlightLog.Name;
		}
	}
}
