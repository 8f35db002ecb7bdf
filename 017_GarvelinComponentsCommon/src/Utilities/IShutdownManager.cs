using System.Threading.Tasks;

namespace Garvelin.Components.Common.Utilities
{
    /// <summary>
    /// A utility interface for managing app shutdown behaviour
    /// </summary>
    public interface IShutdownManager
    {
        /// <summary>
        /// This is the single service provided by an app shutdown manager.
        /// Given a specific reason, and whether or not the user credentials need to be deleted,
        /// this will perform the following sequence:
        ///     - Stop the background update loop
        ///     - Close the notification listener
        ///     - Clean up networking-related classes
        ///     - Raise the ShutdownFlag with the supplied reason
        /// </summary>
        /// <param name="reason">why the app is shutting down</param>
        /// <param name="deleteCredentials">whether or not to purge the user's credentials (e.g. in the case of a logout)</param>
        /// <returns>A task with the relevant shutdown behaviour</returns>
        Task Shutdown(string reason, bool deleteCredentials = false);
    }
}
