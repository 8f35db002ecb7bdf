using System;
using System.Threading;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Calls a callback every Interval milliseconds, the first call coming one Interval after
    /// Start, until Stop disposes the timer. Start does nothing while a timer exists, and unlike
    /// the one-shot timer, _timer is not guarded by a lock.
    /// </summary>
    public class RepeatingTimer : IRepeatingTimer
    {
        private Timer _timer;
        public float Interval { get; private set; }
        public Action Callback { get; set; }

        public string Name { get; private set; }

        public RepeatingTimer(float interval, Action callback, string name = null)
        {
            Interval = interval;
            Callback = callback;
            Name = name;
        }

        public void Start()
        {
            if (_timer == null)
            {
                Console.WriteLine("Starting RepeatingTimer " + Name);
                // Due time and period are both Interval, so with 500 the callback runs at about
                // 500, 1000 and 1500 ms, each time on a thread-pool thread.
                _timer = new Timer(OnTimerElapsed, null, TimeSpan.FromMilliseconds(Interval),
                    TimeSpan.FromMilliseconds(Interval));
            }
        }

        public void Stop()
        {
            if (_timer != null)
            {
                Console.WriteLine("Stopping RepeatingTimer " + Name);
                _timer.Dispose();
                _timer = null;
            }
        }

        private void OnTimerElapsed(object state)
        {
            Console.WriteLine("RepeatingTimer Elapsed " + Name);
            Callback();
        }
    }
}
