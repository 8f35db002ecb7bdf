using System;
using Garvelin.Components.Common;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Raised when the active route has changed and been stored.
    /// </summary>
    public class RouteModifiedEventArgs : EventArgs
    {
        public RouteModifiedEventArgs(Route route)
        {
            Route = route;
        }

        /// <summary>
        /// The active route as it now stands (empty after a delete).
        /// </summary>
        public Route Route { get; private set; }
    }
}
