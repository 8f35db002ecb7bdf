/*
 * Gathers airfields, navaids and, when a manager is given, points of interest around a location
 * into one list, keeps those within maxDistance and sorts it nearest first, so
 * PointInformation.ClosestItemName can take the first item. Airfields bring their distance from
 * the reader; navaids and points of interest are measured here.
 */
using System.Collections.Generic;
using PRITEDEX.Freedom.DataAccess.Airfields;
using PRITEDEX.Freedom.Service;
using Garvelin.Components.Common;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Finds the airfields, navaids and points of interest around a location.
    /// </summary>
    public static class PointInformationService
    {
        /// <summary>
        /// Everything within maxDistance of the location, nearest first. The points of interest are
        /// left out when no manager is given.
        /// </summary>
        public static PointInformation GetInformationAtLocation(Location location, Distance maxDistance,
            PointOfInterestManager pointOfInterestManager)
        {
            var items = new List<PointInformationItem>();

            foreach (var airfield in AirfieldService.Instance.Reader.GetClosestAirfields(location))
            {
                // The closest-airfields query takes no limit, so the distance limit is applied
                // here.
                if (airfield.Distance.Metres <= maxDistance.Metres)
                {
                    var wrapper = new AirfieldWrapper(airfield.VectorWrapper);
                    items.Add(new PointInformationItem(PointInformationItemType.Airfield, wrapper, wrapper.Name,
                        wrapper.CenterLocation, airfield.Distance));
                }
            }

            foreach (var navaid in new NavaidService().GetNearbyNavids(location, maxDistance))
            {
                // Each item carries its own distance from the looked-up location, so it is
                // measured here and checked against the limit again.
                var distance = CalculationService.DistanceBetween(location, navaid.CenterLocation);
                if (distance.Metres <= maxDistance.Metres)
                    items.Add(new PointInformationItem(PointInformationItemType.Navaid, navaid, navaid.Name,
                        navaid.CenterLocation, distance));
            }

            if (pointOfInterestManager != null)
            {
                foreach (var poi in pointOfInterestManager.PointsOfInterest)
                {
                    var distance = CalculationService.DistanceBetween(location, poi.Location);
                    if (distance.Metres <= maxDistance.Metres)
                        items.Add(new PointInformationItem(PointInformationItemType.PointOfInterest, poi, poi.Title,
                            poi.Location, distance));
                }
            }

            // Ascending by metres, so a navaid at 800 m comes before an airfield at 2 km; the sort
            // is unstable, so equal distances may come in any order.
            items.Sort((a, b) => a.Distance.Metres.CompareTo(b.Distance.Metres));
            return new PointInformation(items);
        }
    }
}
