namespace Garvelin.Components.Common.Services
{
    /// <summary>
    /// App Lifecycle state
    /// </summary>
    public enum AppLifecycleState
    {
        /// <summary>
        /// Unknown state
        /// </summary>
        Unknown,

        /// <summary>
        /// Created state
        /// </summary>
        Created,

        /// <summary>
        /// Activated state
        /// </summary>
        Activated,

        /// <summary>
        /// Deactivated state
        /// </summary>
        Deactivated,

        /// <summary>
        /// Stopped state
        /// </summary>
        Stopped,

        /// <summary>
        /// Resumed state
        /// </summary>
        Resumed,

        /// <summary>
        /// Destroying state
        /// </summary>
        Destroying
    }
}
