using System;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Raised when the active route has changed and been stored; listeners read the route from
    /// RouteManager.ActiveRoute.
    /// </summary>
    public class RouteModifiedEventArgs : EventArgs
    {
    }
}
