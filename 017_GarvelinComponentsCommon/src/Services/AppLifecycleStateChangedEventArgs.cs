using System;

namespace Garvelin.Components.Common.Services
{
    /// <summary>
    /// Arguments of the event raised when an application lifecycle state is changed to a new one.
    /// </summary>
    public class AppLifecycleStateChangedEventArgs : EventArgs
    {
    }
}
