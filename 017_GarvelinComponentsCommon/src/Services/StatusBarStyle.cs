namespace Garvelin.Components.Common.Services
{
    /// <summary>
    /// Style of the status bar.
    /// </summary>
    public enum StatusBarStyle
    {
        /// <summary>
        /// Zero is Default, so an unset style leaves the platform style in place.
        /// </summary>
        Default = 0,
        LightContent = 1,
        DarkContent = 2
    }
}
