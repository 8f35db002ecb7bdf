/*
 * Waypoint categories with explicit values from 0 to 11, including the All and Unknown entries.
 */
namespace Garvelin.Components.Common
{
	public enum WaypointType
	{
		Standard = 0,
		User = 1,
		Airfield = 2,
		Postcode = 3,
		VRP = 4,
		NavigationAid = 5,
		All = 6,
		Blank = 7,
		Towns = 8,
		Coordinate = 9,
		Unknown = 10,
		Marker = 11
	}
}
