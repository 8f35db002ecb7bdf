namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of the possible ICAO wake turbulence categories.
    /// </summary>
    /// <remarks>Used only by ICAO flight plans.</remarks>
    public enum WakeTurbulenceCategory
    {
        /// <summary>
        /// The values are implicit: Light = 0, Medium = 1 and Heavy = 2.
        /// </summary>
        Light,
        Medium,
        Heavy
    }
}
