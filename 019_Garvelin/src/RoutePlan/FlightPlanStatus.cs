namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enum representation of ICAO flight plan status
    /// </summary>
    public enum FlightPlanStatus
    {
        /// <summary>
        /// The values are implicit and start at New = 0. Reordering the members changes any value
        /// that was stored as a number.
        /// </summary>
        New,
        Draft,
        Filing,
        Active,
        Cancelled,
        Archive
    }
}
