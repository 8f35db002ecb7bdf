using System;
using System.Collections.Generic;
using System.IO;
using Garvelin.Components.Common;
using Garvelin.IO;
using Garvelin.IO.Serialisation;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;

namespace PRITEDEX.Freedom.RoutePlanning
{
    /// <summary>
    /// Keeps the saved route plans, one XML file per plan title in the user's RoutePlans folder,
    /// and makes plans from routes.
    /// </summary>
    public static class RoutePlanManager
    {
        private const string ROUTE_PLAN_FILE_EXTENSION = ".routeplan";

        private static string RoutePlansDirectory
        {
            get
            {
                string directory = Path.Combine(SystemSettings.Current.UserDataDirectory, "RoutePlans");
                Directory.CreateDirectory(directory);
                return directory;
            }
        }

        /// <summary>
        /// The paths of the saved plans.
        /// </summary>
        public static string[] SavedRoutePlanners
        {
            get { return Directory.GetFiles(RoutePlansDirectory, "*" + ROUTE_PLAN_FILE_EXTENSION); }
        }

        /// <summary>
        /// Null when the file cannot be read as a route plan.
        /// </summary>
        [CanBeNull]
        public static RoutePlan LoadRoutePlanAtPath(string path)
        {
            return XmlSerialisationSupport.DeserialiseFromFile<RoutePlan>(path);
        }

        /// <summary>
        /// Saves the plan under its title, replacing a plan saved under the same title.
        /// </summary>
        public static void SaveRoutePlan([NotNull] RoutePlan routePlan)
        {
            XmlSerialisationSupport.SerialiseToFile(routePlan, Path.Combine(RoutePlansDirectory, FileHelper.SafeFilename(routePlan.Title) + ROUTE_PLAN_FILE_EXTENSION));
        }

        /// <summary>
        /// A new plan for the selected aircraft with one leg per pair of waypoints and an airfield
        /// entry for each airfield on the route (one blank entry when there is none).
        /// </summary>
        [NotNull]
        public static RoutePlan RoutePlanFromRoute([NotNull] Route route)
        {
            var routePlan = new RoutePlan
            {
                Title = route.Name,
                Aircraft = AircraftManager.SelectedAircraft,
                Route = route,
                Legs = LegsFromRoute(route)
            };

            foreach (Waypoint waypoint in route)
            {
                if (waypoint.Type == WaypointType.Airfield && !string.IsNullOrEmpty(waypoint.Identification))
                {
                    routePlan.AirfieldInformation.Add(new RoutePlanAirfieldInformation { IcaoCode = waypoint.Identification });
                }
            }
            if (routePlan.AirfieldInformation.Count == 0)
            {
                routePlan.AirfieldInformation.Add(new RoutePlanAirfieldInformation());
            }

            return routePlan;
        }

        /// <summary>
        /// Puts the route's legs into the plan, keeping what the pilot noted for each leg that
        /// joins the same two points as before; the plan's other details stay.
        /// </summary>
        [NotNull]
        public static RoutePlan MergeRoute([NotNull] RoutePlan routePlan, [NotNull] Route route)
        {
            List<RoutePlanLeg> legs = LegsFromRoute(route);
            foreach (RoutePlanLeg leg in legs)
            {
                RoutePlanLeg previous = routePlan.Legs.Find(l => l.From == leg.From && l.To == leg.To);
                if (previous != null)
                {
                    leg.SafeAltitude = previous.SafeAltitude;
                    leg.PlannedAltitude = previous.PlannedAltitude;
                    leg.WindVelocity = previous.WindVelocity;
                    leg.MagneticVariation = previous.MagneticVariation;
                    leg.Airspeed = previous.Airspeed;
                    leg.Eta = previous.Eta;
                    leg.Ata = previous.Ata;
                    leg.FisName = previous.FisName;
                    leg.FisFrequency = previous.FisFrequency;
                    leg.VorFrequency = previous.VorFrequency;
                    leg.Squawk = previous.Squawk;
                }
            }

            routePlan.Legs = legs;
            routePlan.Route = route;
            return routePlan;
        }

        /// <summary>
        /// The track and distance of each leg, its variation at its midpoint, the altitude of the
        /// point it flies to and the speed set on the point it leaves.
        /// </summary>
        private static List<RoutePlanLeg> LegsFromRoute(Route route)
        {
            var legs = new List<RoutePlanLeg>();
            for (int i = 1; i < route.Count; i++)
            {
                Waypoint from = route[i - 1];
                Waypoint to = route[i];
                Bearing track = CalculationService.GetBearing(from.Location, to.Location);
                Distance distance = CalculationService.DistanceBetween(from.Location, to.Location);
                Location midPoint = CalculationService.PointAtBearingFrom(from.Location, track, distance / 2);

                legs.Add(new RoutePlanLeg
                {
                    From = WaypointName(from),
                    To = WaypointName(to),
                    TrueTrack = track,
                    Distance = distance,
                    MagneticVariation = new Bearing(MagneticDeclinationService.GetDegrees(midPoint.Latitude, midPoint.Longitude), BearingUnit.Degrees),
                    PlannedAltitude = new Distance(to.Location.AltitudeMetres, DistanceUnit.Metres),
                    Airspeed = from.Speed ?? Speed.Zero
                });
            }
            return legs;
        }

        private static string WaypointName(Waypoint waypoint)
        {
            if (!string.IsNullOrEmpty(waypoint.Name))
            {
                return waypoint.Name;
            }
            return FormatService.FormatCoordinate(UnitSettings.Current.CoordinateFormat, 3, waypoint.Location);
        }
    }
}
