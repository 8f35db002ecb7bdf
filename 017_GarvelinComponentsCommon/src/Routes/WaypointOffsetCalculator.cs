/*
 * Gives each waypoint of a route a longitude offset of 0, 360 or -360. Each offset is chosen by
 * comparing the waypoint with the previous waypoint shifted by that waypoint's own offset. The
 * array is filled front to back because each entry depends on the one before it.
 */
using Garvelin.Components.Common.Models;

namespace Garvelin.Components.Common.Routes
{
    public static class WaypointOffsetCalculator
    {
        public static int[] ComputeOffsets(Route route)
        {
            // An empty route yields an empty array. The first waypoint has no predecessor and
            // always gets 0.
            var offsets = new int[route.Count];

            for (int index = 0; index < route.Count; index++)
            {
                var waypoint = route[index];
                var previousWaypoint = index > 0 ? route[index - 1] : null;
                var previousOffset = index > 0 ? offsets[index - 1] : 0;

                offsets[index] = ComputeOffset(waypoint, previousWaypoint, previousOffset);
            }

            return offsets;
        }

        private static int ComputeOffset(Waypoint waypoint, Waypoint previousWaypoint, int previousWaypointOffset)
        {
            var locationToCompare = GetLocationToCompare(previousWaypoint, previousWaypointOffset);

            if (locationToCompare == null)
            {
                return 0;
            }

            // +360 is tried before -360, and a candidate wins only if it strictly lowers
            // GetLonDifference. On a tie, or when neither lowers it, the offset is 0.
            if (WouldBeCloserWithOffset(waypoint, 360, locationToCompare))
            {
                return 360;
            }

            if (WouldBeCloserWithOffset(waypoint, -360, locationToCompare))
            {
                return -360;
            }

            return 0;
        }

        private static Location GetLocationToCompare(Waypoint previousWaypoint, int previousWaypointOffset)
        {
            if (previousWaypoint != null)
            {
                var copiedLocation = previousWaypoint.Copy();
                copiedLocation.Longitude += previousWaypointOffset;
                return copiedLocation;
            }

            return null;
        }

        private static bool WouldBeCloserWithOffset(Waypoint waypoint, int offset, Location locationToCompare)
        {
            var copiedWaypoint = waypoint.Copy();
            copiedWaypoint.Longitude += offset;

            // Both differences are measured against the same shifted previous location, so only
            // the candidate offset varies.
            var lonDifference = waypoint.GetLonDifference(locationToCompare);
            var lonDifferenceWithOffset = copiedWaypoint.GetLonDifference(locationToCompare);

            return lonDifferenceWithOffset < lonDifference;
        }
    }
}
