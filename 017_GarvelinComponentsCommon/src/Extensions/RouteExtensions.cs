using System;
using System.Linq;

namespace Garvelin.Components.Common.Extensions
{
    /// <summary>
    /// Route comparisons that treat positions within LOCATION_PRECISION degrees as equal.
    /// </summary>
    public static class RouteExtensions
    {
        /// <summary>
        /// Tolerance for lat/lon equality, so small floating-point drift between copies of a
        /// position still matches.
        /// </summary>
        private const double LOCATION_PRECISION = 0.0000001;

        /// <summary>
        /// Checks if a {@link Route} is the same as this Route
        /// </summary>
        /// <param name="route">Route to check</param>
        /// <param name="routeToCheck">Route to check with</param>
        /// <returns>If the route given is the same as this Route</returns>
        public static bool CheckRouteIfDuplicate(this Route route, Route routeToCheck)
        {
            // Two null routes count as duplicates; exactly one null never does.
            if (route == null && routeToCheck == null)
            {
                return true;
            }
            if (route == null || routeToCheck == null)
            {
                return false;
            }
            // Different waypoint counts can never match position by position.
            if (route.Count != routeToCheck.Count)
            {
                return false;
            }

            // Two empty routes have no waypoints to differ in.
            if (route.Count == 0)
            {
                return true;
            }

            var isDuplicateRoute = true;
            // Check if the route start and end locations are the same before looping through all
            //  the waypoints to avoid unnecessary looping.
            if (route.FirstOrDefault().Location.IsLatLonEqualTo(routeToCheck.FirstOrDefault().Location, LOCATION_PRECISION) &&
                route.LastOrDefault().Location.IsLatLonEqualTo(routeToCheck.LastOrDefault().Location, LOCATION_PRECISION))
            {
                // Compares each waypoint with the one at the same index, so the same points in
                // another order are not a duplicate.
                for (var i = 0; i < route.Count; i++)
                {
                    if (!route[i].IsLatLonEqualTo(routeToCheck[i].Location, LOCATION_PRECISION))
                    {
                        isDuplicateRoute = false;
                        break;
                    }
                }
            }
            else
            {
                isDuplicateRoute = false;
            }
            return isDuplicateRoute;
        }

        /// <summary>
        /// Checks if taskRoute is a subset of activeRoute
        /// </summary>
        /// <param name="taskRoute">Route that is the subset</param>
        /// <param name="activeRoute">Route that is the superset</param>
        /// <returns>If taskRoute is a subset of activeRoute</returns>
        public static bool IsSupersetOfRoute(this Route taskRoute, Route activeRoute)
        {
            if (taskRoute == null || activeRoute == null)
            {
                return false;
            }

            // Greedy subsequence match: each task waypoint must appear in the active route, in
            // order, with any gaps. Example: task [B, D] against active [A, B, C, D] gives true;
            // [D, B] gives false.
            var currentTaskRouteIndex = 0;
            for (var i = 0; i < activeRoute.Count && currentTaskRouteIndex < taskRoute.Count; i++)
            {
                if (activeRoute[i].Location.IsLatLonEqualTo(taskRoute[currentTaskRouteIndex].Location, LOCATION_PRECISION))
                {
                    currentTaskRouteIndex++;
                }
            }
            // An empty taskRoute always returns true, because no waypoint needs matching.
            return currentTaskRouteIndex == taskRoute.Count;
        }
    }
}
