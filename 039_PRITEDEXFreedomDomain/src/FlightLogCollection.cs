/*
 * A list of FlightLog entries that adds no members to List<FlightLog>.
 */
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{
	public class FlightLogCollection : List<FlightLog>
	{
	}
}
