/*
 * Wraps one System.Threading.Timer that Start creates and Dispose releases; each Change call acts
 * on it only while it exists.
 */
using System;
using System.Threading;

namespace Garvelin.Components.Common.Timers
{
    /// <summary>
    /// The System.Threading.Timer behind <see cref="ITimerWrapper"/>. Change before Start does
    /// nothing.
    /// </summary>
    public class TimerWrapper : ITimerWrapper
    {
        public Timer Timer { get; private set; }

        public bool IsInitialized => Timer != null;

        public void Start(TimerCallback callback, object state, TimeSpan dueTime, TimeSpan period)
        {
            // A repeated Start disposes the previous timer first, so it stops scheduling callbacks
            // and only the new timer stays referenced.
            Timer?.Dispose();
            Timer = new Timer(callback, state, dueTime, period);
        }

        public void Change(long dueTime, long period)
        {
            Timer?.Change(dueTime, period);
        }

        public void Change(TimeSpan dueTime, TimeSpan period)
        {
            Timer?.Change(dueTime, period);
        }

        public void Dispose()
        {
            Timer?.Dispose();
            // Clearing the reference makes IsInitialized false and lets Start build a fresh timer
            // afterwards.
            Timer = null;
        }
    }
}
