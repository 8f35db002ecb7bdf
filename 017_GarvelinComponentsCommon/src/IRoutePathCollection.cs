/*
 * Ordered list of Waypoint objects for a route path, adding First and Last access, filling from a
 * WaypointCollection, insert-after, reverse and swap.
 */
namespace Garvelin.Components.Common
{
	using System.Collections.Generic;

	public interface IRoutePathCollection : IList<Waypoint>
	{
		void FromWayPointCollection(WaypointCollection wayPoints);

		Waypoint First { get; }
		Waypoint Last { get; }

		void InsertAfter(int index, Waypoint waypoint);

		void Reverse();

		void Swap(int a, int b);
	}
}
