namespace Garvelin.Components.Common
{
    /// <summary>
    /// The various communication units for frequency.
    /// </summary>
    public enum FrequencyCommUnit
    {
        /// <summary>
        /// High frequency.
        /// </summary>
        HighFrequency = 1,

        /// <summary>
        /// Very high frequency.
        /// </summary>
        VeryHighFrequency = 2,

        /// <summary>
        /// Ultra high frequency.
        /// </summary>
        UltraHighFrequency = 3,

        /// <summary>
        /// Communication channel.
        /// </summary>
        CommunicationChannel = 4
    }
}
