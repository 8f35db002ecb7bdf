// Stand-in for the detailed-airfield vector reader (airfield ground layouts), which is not in the
// repository, nor is any detailed-airfield data or its file format. With no such data installed
// there is no reader: Default stays null and the map draws without that layer.
using Garvelin.Vector;

namespace PRITEDEX.Freedom.DataAccess.DetailedAirfields
{
	/// <summary>The detailed-airfield layer's reader and its filters.</summary>
	public class DetailedAirfieldReader
	{
		/// <summary>Null while no detailed-airfield data is installed.</summary>
		public static DetailedAirfieldReader Default { get; private set; }

		public VectorFilters<DetailedAirfieldObjectDefinition> Filters { get; set; }
	}
}
