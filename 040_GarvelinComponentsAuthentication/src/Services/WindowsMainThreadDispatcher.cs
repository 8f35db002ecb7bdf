using System;
using System.Windows.Forms;
using System.Windows.Threading;
using Garvelin.Components.Common;

namespace Garvelin.Components.Authentication.Windows.Services
{
    /// <summary>
    /// Runs actions on the thread of the dispatcher it was given (the UI thread that built it).
    /// </summary>
    public class WindowsMainThreadDispatcher : IMainThreadDispatcher
    {
        private readonly Dispatcher _dispatcher;
        private readonly ITalnotixLogManager _logger;
        private readonly Control _uiThreadControl;

        /// <summary>
        /// Built on the UI thread. Queued work goes through the Windows Forms message loop of that
        /// thread, by a control made there: Mono's Dispatcher neither implements
        /// BeginInvoke(Delegate) nor runs its queue inside Application.Run.
        /// </summary>
        public WindowsMainThreadDispatcher(Dispatcher dispatcher, ITalnotixLogManager logger)
        {
            _dispatcher = dispatcher;
            _logger = logger;
            _uiThreadControl = new Control();
            _uiThreadControl.CreateControl();
        }

        public bool IsOnMainThread => _dispatcher.CheckAccess();

        /// <summary>
        /// On the main thread the action runs at once; from another thread it is queued there.
        /// Returns false, without running it, once the dispatcher is shutting down.
        /// </summary>
        public bool ExecuteOnMainThread(Action action)
        {
            if (_dispatcher.HasShutdownStarted)
            {
                _logger.Log(TalnotixLogLevel.Warn, $"{nameof(WindowsMainThreadDispatcher)}: dispatcher shut down, action dropped");
                return false;
            }

            if (IsOnMainThread)
            {
                action();
            }
            else
            {
                _uiThreadControl.BeginInvoke(action);
            }

            return true;
        }
    }
}
