using System;

namespace Garvelin.Components.Common.Services
{
    /// <summary>
    /// Arguments of the event raised when an application lifecycle state is changed to a new one.
    /// </summary>
    public class AppLifecycleStateChangedEventArgs : EventArgs
    {
        public AppLifecycleStateChangedEventArgs(AppLifecycleState newState)
        {
            NewState = newState;
        }

        /// <summary>
        /// Gets the state the application has just entered
        /// </summary>
        public AppLifecycleState NewState { get; }
    }
}
