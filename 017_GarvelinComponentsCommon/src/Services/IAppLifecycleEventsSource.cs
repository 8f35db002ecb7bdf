using System;

namespace Garvelin.Components.Common.Services
{
    /// <summary>
    /// Interface for exposing application lifecycle events
    /// </summary>
    public interface IAppLifecycleEventsSource
    {
        /// <summary>
        /// Event which raised when an application is created.
        /// </summary>
        event EventHandler Created;

        /// <summary>
        /// Event which raised when an application is activated.
        /// </summary>
        event EventHandler Activated;

        /// <summary>
        /// Event which raised when an application is deactivated.
        /// </summary>
        event EventHandler Deactivated;

        /// <summary>
        /// Event which raised when an application is stopped.
        /// </summary>
        event EventHandler Stopped;

        /// <summary>
        /// Event which raised when an application is resumed.
        /// </summary>
        event EventHandler Resumed;

        /// <summary>
        /// Event which raised when an application is destroying.
        /// </summary>
        event EventHandler Destroying;

        /// <summary>
        /// Event which raised when an application lifecycle state is changed to a new one.
        /// </summary>
        event EventHandler<AppLifecycleStateChangedEventArgs> StateChanged;

        /// <summary>
        /// Gets current state of an application
        /// </summary>
        AppLifecycleState CurrentState { get; }
    }
}
