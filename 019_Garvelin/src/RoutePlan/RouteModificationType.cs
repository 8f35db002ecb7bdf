namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of route modification types.
    /// </summary>
    public enum RouteModificationType
    {
        /// <summary>
        /// A point was added to the route
        /// </summary>
        Added,
        /// <summary>
        /// A point was removed from the route
        /// </summary>
        Removed,
        /// <summary>
        /// A point was moved on the route
        /// </summary>
        Moved,
        /// <summary>
        /// A point was used to recalculate the route
        /// </summary>
        Recalculate
    }
}
