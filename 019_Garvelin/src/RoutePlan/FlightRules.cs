namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of flight rules used by the flight planner.
    /// </summary>
    public enum FlightRules
    {
        /// <summary>
        /// Visual Flight Rules.
        /// </summary>
        Vfr,
        /// <summary>
        /// Instruments Flight Rules.
        /// </summary>
        Ifr,
        /// <summary>
        /// VFR then IFR.
        /// </summary>
        VfrThenIfr,
        /// <summary>
        /// IFR then VFR.
        /// </summary>
        IfrThenVfr,
    }
}
