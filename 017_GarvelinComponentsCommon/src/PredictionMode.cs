namespace Garvelin.Components.Common
{
    /// <summary>
    /// Unit used for the prediction line
    /// </summary>
    public enum PredictionMode
    {
        /// <summary>
        /// Zero is Minutes, so an unset value measures the prediction line in time.
        /// </summary>
        Minutes = 0,
        NauticalMiles = 1,
        URDD = 2,
        Staged = 3
    }
}
