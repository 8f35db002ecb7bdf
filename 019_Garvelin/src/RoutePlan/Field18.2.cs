/*
 * Holds nine string properties describing a planned flight, such as the aerodromes, date,
 * registration, aircraft type, elapsed time, alternate, navigation and a remark, with no
 * validation or behaviour.
 */
using Garvelin.Common;
using Garvelin.Components.Common;
using Garvelin.Core;
using Garvelin.IO;
using Garvelin.Components.Microservice;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.RoutePlan
{
	public class Field18
	{
		public string DepartureAerodrome { get; set; }
		public string DestinationAerodrome { get; set; }
		public string DateOfFlight { get; set; }
		public string Registration { get; set; }
		public string EstimatedElapsedTime { get; set; }
		public string TypeOfAircraft { get; set; }
		public string Remark { get; set; }
		public string AlternateDestination { get; set; }
		public string Navigation { get; set; }
	}
}
