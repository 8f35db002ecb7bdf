namespace Garvelin.Components.Common.Services
{
    /// <summary>
    /// Interface for status bar service.
    /// </summary>
    public interface IStatusBarService
    {
        /// <summary>
        /// Sets the status bar style.
        /// </summary>
        /// <param name="style">Style of status bar</param>
        void SetStatusBarStyle(StatusBarStyle style);

        /// <summary>
        /// Sets the status bar visible.
        /// </summary>
        /// <param name="visible">true for visible, false otherwise</param>
        void SetStatusBarVisible(bool visible);

        /// <summary>
        /// Checks the visibility of status bar.
        /// </summary>
        /// <returns>true if status bar is shown, false otherwise</returns>
        bool CheckStatusBarVisible();
    }
}
