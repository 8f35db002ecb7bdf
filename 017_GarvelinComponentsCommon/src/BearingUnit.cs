namespace Garvelin.Components.Common
{
    /// <summary>
    /// The units of bearing.
    /// </summary>
    public enum BearingUnit
    {
        /// <summary>
        /// Degrees.
        /// </summary>
        Degrees,

        /// <summary>
        /// Radians.
        /// </summary>
        [ExcludeOption]
        Radians
    }
}
