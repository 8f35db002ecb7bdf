/*
 * Runs a callback once, a given number of milliseconds after Start, using a System.Threading.Timer
 * that is created on Start and thrown away when it fires or is stopped. A shared lock guards the
 * timer field, so Start, Stop and the elapsed handler never leave two timers alive at once. Reset
 * is Stop followed by Start, so the full interval begins again.
 */
using System;
using Garvelin.Components.Common;

namespace Garvelin.Components.Common
{
    public class OneShotTimer : IOneShotTimer, IDisposable
    {
        public float Interval { get; private set; }
        public Action Callback { get; set; }
        public string Name { get; private set; }

        private readonly object _lock = new object();
        private System.Threading.Timer _timer;

        public OneShotTimer(float interval, Action callback, string name = null)
        {
            Interval = interval;
            Callback = callback;
            Name = name;
        }

        public void Start()
        {
            lock (_lock)
            {
                // Calling Start while a countdown is running does nothing and keeps the old due
                // time; use Reset to start the interval again.
                if (_timer == null)
                {
                    // A period of -1 ms turns off repeats, so the timer fires only once.
                    _timer = new System.Threading.Timer(OnTimerElapsed,
                        null, TimeSpan.FromMilliseconds(Interval), TimeSpan.FromMilliseconds(-1));
                }
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        public void Reset()
        {
            Stop();
            Start();
        }

        private void OnTimerElapsed(object state)
        {
            lock (_lock)
            {
                // The timer is cleared under the lock but the callback runs outside it, so a
                // callback that calls Start gets a fresh timer.
                _timer?.Dispose();
                _timer = null;
            }
            Callback?.Invoke();
        }

        /// <summary>
        /// The flag makes sure Stop runs only on the first Dispose call.
        /// </summary>
        private bool _disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;

            if (disposing)
            {
                Stop();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
