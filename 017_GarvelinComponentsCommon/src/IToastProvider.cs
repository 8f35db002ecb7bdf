namespace Garvelin.Components.Common
{
    /// <summary>
    /// Toast Provider Interface
    /// </summary>
    public interface IToastProvider
    {
        /// <summary>
        /// Shows a toast message with short duration
        /// </summary>
        void ShowToastShort(string message);
    }
}
