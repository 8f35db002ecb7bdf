using System;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Represents the distance, time and fuel consumed by a route or some leg of the route.
    /// </summary>
    public struct RouteData
    {
        /// <summary>
        /// Time is the total including hold time.
        /// </summary>
        public readonly TimeSpan Time; // route time
        public readonly Distance Distance;
		public readonly Volume FuelConsumed;

		public RouteData(TimeSpan routeTime, Distance distance, Volume fuelConsumed)
        {
            Time = routeTime;
            Distance = distance;
			FuelConsumed = fuelConsumed;
		}
    }
}
