namespace PRITEDEX.Freedom.Settings
{
    /// <summary>
    /// How often a GPS fix is written to the flight log; each value is the interval in seconds
    /// (FlightLogService reads it as such, and 0 turns logging off).
    /// </summary>
    public enum FlightLoggingInterval
    {
        EverySecond = 1,
        EveryTwoSeconds = 2
    }
}
