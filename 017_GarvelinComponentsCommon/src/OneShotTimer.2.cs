/*
 * Runs a callback once, Interval milliseconds after Start, on a System.Threading.Timer that is
 * disposed either by Stop or when it fires. The _timer field, guarded by _lock, is the only
 * running state: Start does nothing while it is set, and Reset restarts the full countdown.
 */
using System;
using System.Threading;

namespace Garvelin.Components.Common
{
    public class OneShotTimer : IOneShotTimer
    {
        private Timer _timer;
        private readonly object _lock = new object();
        public float Interval { get; private set; }
        public Action Callback { get; set; }

        public string Name { get; private set; }

        public OneShotTimer(float interval, Action callback, string name = null)
        {
            Interval = interval;
            Callback = callback;
            Name = name;
        }

        public void Start()
        {
            Console.WriteLine("Starting OneShotTimer " + Name);

            lock (_lock)
            {
                // A period of -1 milliseconds turns off repetition, so the timer fires once.
                if (_timer == null)
                    _timer = new Timer(OnTimerElapsed, null, TimeSpan.FromMilliseconds(Interval),
                        TimeSpan.FromMilliseconds(-1));
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    Console.WriteLine("Stopping OneShotTimer " + Name);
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

        void OnTimerElapsed(object state)
        {
            lock (_lock)
            {
                // If Stop got the lock first it has already cleared the timer, so the callback is
                // skipped. Clearing it here lets Start arm a new countdown, and the callback then
                // runs outside the lock, so Start and Stop on other threads are not held up while
                // it runs.
                if (_timer == null)
                    return;
                _timer.Dispose();
                _timer = null;
            }
            Console.WriteLine("OneShotTimer Elapsed " + Name);
            Callback();
        }
    }
}
