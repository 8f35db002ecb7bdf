namespace Garvelin.Components.Common
{
    /// <summary>
    /// The units for frequency
    /// </summary>
    public enum FrequencyUnit
    {
        /// <summary>
        /// Kilohertz.
        /// </summary>
        kHz = 1,

        /// <summary>
        /// Megahertz.
        /// </summary>
        mHz = 2
    }
}
