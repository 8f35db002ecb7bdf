/*
 * Wraps a System.Threading.Timer: Start sets the callback, state and timing, and Change
 * reschedules it in milliseconds or as TimeSpans.
 */
using System;

namespace Garvelin.Components.Common.Timers
{
    public interface ITimerWrapper : IDisposable
    {
        void Start(System.Threading.TimerCallback callback, object state, TimeSpan dueTime, TimeSpan period);
        void Change(long dueTime, long period);
        void Change(TimeSpan dueTime, TimeSpan period);
        System.Threading.Timer Timer { get; }
        bool IsInitialized { get; }
    }
}
