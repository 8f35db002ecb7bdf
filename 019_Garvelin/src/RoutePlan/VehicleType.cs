namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enum representation of vehicle types.
    /// </summary>
    public enum VehicleType
    {
        /// <summary>
        /// An airborne vehicle.
        /// </summary>
        Aircraft = 1,
        /// <summary>
        /// A vehicle on the ground.
        /// </summary>
        Ground = 2
    }
}
