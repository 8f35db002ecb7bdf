namespace Garvelin.Components.Common
{
    /// <summary>
    /// API response
    /// </summary>
    public interface ITalnotixResponse
    {
        /// <summary>
        /// Whether the response is a success
        /// </summary>
        bool IsSuccess { get; }

        /// <summary>
        /// The deserialized error data
        /// </summary>
        string ErrorData { get; }

        /// <summary>
        /// The raw response body
        /// </summary>
        string ResultData { get; }
    }
}
