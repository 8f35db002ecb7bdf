namespace Garvelin.Components.Common
{
    /// <summary>
    /// Settings for UI Display
    /// </summary>
    public interface IDisplaySettings
    {
        /// <summary>
        /// Get Prediction Line Length
        /// </summary>
        int PredictionLineLength { get; }
        
        /// <summary>
        /// Gets PredictionLine Mode
        /// </summary>
        PredictionMode PredictionLineMode { get; }
    }
}
