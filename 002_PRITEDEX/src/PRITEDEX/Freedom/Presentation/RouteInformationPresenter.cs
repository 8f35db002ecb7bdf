/*
 * Builds a new table on every read of CurrentRouteInformation from the active route and the
 * selected aircraft, with nothing cached, so each read follows the route as it stands then.
 */
using System;
using Garvelin.Components.Common;
using Garvelin.RoutePlan;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.Presentation
{
    /// <summary>
    /// The active route as a table: each waypoint with the leg that reaches it (distance, bearing,
    /// time at the selected aircraft's cruise) and the distance left from it.
    /// </summary>
    public class RouteInformationPresenter
    {
        public RouteInformationCollection CurrentRouteInformation
        {
            get
            {
                Route route = RouteManager.Instance.ActiveRoute;
                PRITEDEX.Freedom.Domain.Aircraft aircraft = AircraftManager.SelectedAircraft;
                var information = new RouteInformationCollection();
                for (int i = 0; i < route.Count; i++)
                {
                    Waypoint waypoint = route[i];
                    Distance distance = Distance.Zero;
                    Bearing bearing = Bearing.Zero;
                    TimeSpan time = TimeSpan.Zero;
                    // The first waypoint has no leg reaching it, so its distance, bearing and time
                    // stay zero; an empty route gives an empty table.
                    if (i > 0)
                    {
                        // Leg from the previous waypoint, timed at the aircraft's cruise speed;
                        // the bearing is worked out separately from the two locations.
                        RouteData leg = route.CalculateLegData(route[i - 1], waypoint, aircraft.CruiseSpeed, aircraft.CruiseHourlyFuelBurn, TimeSpan.Zero);
                        distance = leg.Distance;
                        time = leg.Time;
                        bearing = CalculationService.GetBearing(route[i - 1].Location, waypoint.Location);
                    }
                    // Remaining distance is counted from this waypoint, apart from the leg figures
                    // above.
                    information.Add(new RouteInformation(waypoint, distance, bearing, time, route.CalculateDistanceRemainingFromWaypoint(waypoint)));
                }
                return information;
            }
        }
    }
}
