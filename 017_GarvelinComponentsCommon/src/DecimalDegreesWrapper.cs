using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Distances on the ground as differences of decimal degrees, on the sphere CalculationService
    /// uses.
    /// </summary>
    public static class DecimalDegreesWrapper
    {
        /// <summary>
        /// The degrees of latitude that span the distance along a meridian (the same at any latitude).
        /// </summary>
        public static double GetLatitudeDifferenceFromDistance(double metres, double latitude)
        {
            return CalculationService.ToDegrees(metres / CalculationService.EarthRadiusMetres);
        }

        /// <summary>
        /// The degrees of longitude that span the distance along the parallel of the latitude.
        /// </summary>
        public static double GetLongitudeDifferenceFromDistance(double metres, double latitude)
        {
            return CalculationService.ToDegrees(metres / (CalculationService.EarthRadiusMetres * Math.Cos(CalculationService.ToRadians(latitude))));
        }
    }
}
