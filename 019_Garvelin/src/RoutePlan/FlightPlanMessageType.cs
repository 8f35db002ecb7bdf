namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of the possible ICAO message types for transmitting flight plan information across the AFTN network.
    /// </summary>
    public enum FlightPlanMessageType
    {
        /// <summary>
        /// Members have implicit values 0 to 15. Inserting a member in the middle changes the
        /// number of every member after it.
        /// </summary>
        Alert,
        RadioCOMFailure,
        File,
        Modification,
        Cancellation,
        Delay,
        Departure,
        Arrival,
        CurrentFlightPLan,
        Estimate,
        Coordination,
        Acceptance,
        LogicalAcknowledgement,
        RequestFlightPlan,
        RequestSupplementaryFlightPlan,
        SupplementaryFlightPlan
    }
}
