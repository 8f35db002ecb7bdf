namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of the possible ICAO flight types.
    /// </summary>
    public enum TypeOfFlight
    {
        /// <summary>
        /// The values are implicit and start at Scheduled = 0. Keep the existing order when adding
        /// members.
        /// </summary>
        Scheduled,
        Nonscheduled,
        GeneralAviation,
        Military,
        Other
    }
}
