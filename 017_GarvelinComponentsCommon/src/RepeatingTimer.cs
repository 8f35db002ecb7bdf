/*
 * Calls Callback every Interval milliseconds, with the first call one interval after Start. It
 * writes a console line on start, on stop and on each tick.
 */
using System;

namespace Garvelin.Components.Common
{
    public class RepeatingTimer : IRepeatingTimer
    {
        public float Interval { get; private set; }
        public Action Callback { get; set; }
        public string Name { get; private set; }
        private System.Threading.Timer _timer;

        public RepeatingTimer(float interval, Action callback, string name = null)
        {
            Interval = interval;
            Callback = callback;
            Name = name;
        }

        public void Start()
        {
            // Calling Start while the timer is running does nothing. After Stop, Start creates a
            // new timer.
            if (_timer == null)
            {
                Console.WriteLine("Starting RepeatingTimer " + Name);
                _timer = new System.Threading.Timer(OnTimerElapsed, 
                    null, TimeSpan.FromMilliseconds(Interval), TimeSpan.FromMilliseconds(Interval));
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
            // Ticks run on thread-pool threads, so a callback that takes longer than Interval can
            // overlap the next tick.
            Callback();
        }
    }
}
