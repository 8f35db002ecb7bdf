/*
 * Turns navaid data read through NavaidReader into domain and waypoint objects, and answers
 * proximity and name searches. Proximity works in two stages: GetNearbyNavids converts a radius
 * into a latitude/longitude box for the reader, and GetClosestNavaidTo scans what the box returns
 * for the smallest distance. Search and SearchNavaids pass a name and a result limit straight to
 * the reader.
 */
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.DataAccess;
using PRITEDEX.Freedom.DataAccess.Navaids;
using Garvelin.Vector.Domain;
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Service
{
    public class NavaidService
    {
        public NAVAID NavaidFromWrapper(NavaidWrapper wrapper)
        {
            return new NAVAID(
                wrapper.NavaidId,
                wrapper.Description,
                wrapper.Description,
                wrapper.Frequency,
                wrapper.CenterLocation.Latitude,
                wrapper.CenterLocation.Longitude,
                WaypointType.NavigationAid,
                wrapper.FrequencyUnit,
                wrapper.IcaoCode,
                wrapper.NavaidType);
        }

        [CanBeNull]
        public NavaidWrapper GetClosestNavaidTo([NotNull] Location location, Distance searchRadiusMeters)
        {
            // The box is a rectangle in degrees, not a circle, and no distance filter follows, so
            // a navaid in a corner beyond searchRadiusMeters can be returned; an empty result
            // makes the method return null.
            IList<NavaidWrapper> navaids = GetNearbyNavids(location, searchRadiusMeters);

            Distance closestDistance = Distance.MaxValue;
            NavaidWrapper closestNavaid = null;

            for (int i = 0; i < navaids.Count; i++)
            {
                NavaidWrapper navaid = navaids[i];

                Distance between = CalculationService.DistanceBetween(location, navaid.CenterLocation);

                // The strict < keeps the first of equally distant navaids, while a navaid at
                // exactly the same latitude and longitude always takes over, and a later exact
                // match replaces an earlier one.
                if (between < closestDistance
                    //Special case - ignore the rule, and if the locations coincide, use it.
                    || (location.Latitude == navaid.CenterLocation.Latitude && location.Longitude == navaid.CenterLocation.Longitude))
                {
                    closestDistance = between;
                    closestNavaid = navaid;
                }
            }
            return closestNavaid;
        }



        public IList<NavaidWrapper> GetNearbyNavids(Location location, Distance searchRadiusMeters)
		{
	        // Both half-widths are computed for the centre's latitude, on which the longitude span
	        // depends.
	        float latDiff = (float)DecimalDegreesWrapper.GetLatitudeDifferenceFromDistance(searchRadiusMeters.Metres, (float)location.Latitude);
	        float maximumLatitude = (float)location.Latitude + latDiff;
	        float minimumLatitude = (float)location.Latitude - latDiff;

	        float lonDiff = (float)DecimalDegreesWrapper.GetLongitudeDifferenceFromDistance(searchRadiusMeters.Metres, (float)location.Latitude);
	        float maximumLongitude = (float)location.Longitude + lonDiff;
	        float minimumLongitude =(float) location.Longitude - lonDiff;

	        return NavaidReader.Default.GetNavaids(maximumLatitude, minimumLatitude, maximumLongitude, minimumLongitude);
        }



        public WaypointCollection Search(string name, int pageLength)
        {
            NavaidReader reader = NavaidReader.Default;
            WaypointCollection waypoints = new WaypointCollection();
            List<VectorWrapper<NavaidDefinition>> vectorResults = reader.GetShapes(name, pageLength);
            for (int i = 0; i < vectorResults.Count; i++)
            {
                // Each shape becomes a waypoint whose type is overwritten with NavigationAid,
                // whatever ToWaypoint set.
                Waypoint waypoint = new NavaidWrapper(vectorResults[i]).ToWaypoint();
                waypoint.Type = WaypointType.NavigationAid;
                waypoints.Add(waypoint);
            }
            return waypoints;
        }
        /// <summary>
        /// Natural search over navaids, delegated to the navaid reader.
        /// </summary>
        public IList<NavaidWrapper> SearchNavaids(string search, int max)
        {
            return NavaidReader.Default.GetNavaids(search, max);
        }
    }
}
