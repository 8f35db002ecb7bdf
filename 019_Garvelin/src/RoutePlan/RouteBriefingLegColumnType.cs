namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of flight planning leg column types.
    /// </summary>
    public enum RouteBriefingLegColumnType
    {
        /// <summary>
        /// The column displays altitute.
        /// </summary>
        Altitude = 1,
        /// <summary>
        /// The column displays track (true).
        /// </summary>
        TrackTrue,
        /// <summary>
        /// The column diplays wind direction and speed.
        /// </summary>
        Wind,
        /// <summary>
        /// The column displays heading (magnetic).
        /// </summary>
        HeadingMagnetic,
        /// <summary>
        /// The column displays distance.
        /// </summary>
        Distance,
        /// <summary>
        /// The column displays ground speed.
        /// </summary>
        GroundSpeed,
        /// <summary>
        /// The column displays time.
        /// </summary>
        Time,
        /// <summary>
        /// The column displays fuel consumed.
        /// </summary>
        FuelConsumed,
        /// <summary>
        /// The column displays fuel per hour.
        /// </summary>
        FuelPerHour,
        /// <summary>
        /// The column displays airspeed.
        /// </summary>
        Airspeed,
        /// <summary>
        /// The column displays arrival time at waypoint.
        /// </summary>
        ArrivalTimeAtWaypoint,
        /// <summary>
        /// The column displays latitude/longitude coordinates.
        /// </summary>
        LatitudeLongitude,
        /// <summary>
        /// The column displays remaining fuel.
        /// </summary>
        RemainingFuel,
        /// <summary>
        /// The column displays minumum safe altitude.
        /// </summary>
        MSA,
        /// <summary>
        /// The column displays fuel burning rate.
        /// </summary>
        FuelBurningRate,
        /// <summary>
        /// The column displays leg number.
        /// </summary>
        LegNumber,
        /// <summary>
        /// The column displays leg name.
        /// </summary>
        LegName
    }
}
