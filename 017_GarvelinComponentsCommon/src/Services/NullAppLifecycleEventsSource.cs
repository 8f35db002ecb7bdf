using System;

namespace Garvelin.Components.Common.Services
{
    /// <summary>
    /// Lifecycle source of a desktop program that is active from start to exit: it raises no
    /// events, and its state stays Activated.
    /// </summary>
    public class NullAppLifecycleEventsSource : IAppLifecycleEventsSource
    {
        public event EventHandler Created { add { } remove { } }
        public event EventHandler Activated { add { } remove { } }
        public event EventHandler Deactivated { add { } remove { } }
        public event EventHandler Stopped { add { } remove { } }
        public event EventHandler Resumed { add { } remove { } }
        public event EventHandler Destroying { add { } remove { } }
        public event EventHandler<AppLifecycleStateChangedEventArgs> StateChanged { add { } remove { } }

        public AppLifecycleState CurrentState => AppLifecycleState.Activated;
    }
}
