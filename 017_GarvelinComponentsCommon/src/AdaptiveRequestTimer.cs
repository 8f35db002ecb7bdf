using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Calls the request callback on a thread-pool timer, times each call and resizes the period to
    /// stay a little above the slowest of the last 20 durations, clamped to
    /// MinInterval..MaxInterval.
    /// </summary>
    public class AdaptiveRequestTimer : IDisposable
    {
        private int _requestCount;
        private readonly Timer _timer;

        private volatile bool _disposed;
        
        private const int QueueSize = 20;
        private const int RefreshBuffer = 300; /* The amount of time between the longest request finishing
                                                * and the next one starting */
        private const int RefreshRange = 200; /* The amount of time the request interval can be larger than
                                               * the minimum value */
        private const int RefreshTimeoutGap = 100; /* The amount of time before the request timeout and the
                                                    * start of the next request */
        private const int TimeoutBuffer = 700; /* The amount of time on top of the longest recorded response
                                                * time that is used to set the request timeout in
                                                * the event of a timeout */

        private readonly Action<int> _sendRequest;

        public int MaxInterval { get; set; } = 8000;
        public int MinInterval { get; set; } = 3000;

        #region Test Properties
        internal int RequestLimit { get; set; } = -1;
        #endregion

        private readonly object _timerLock = new object(); // Used to lock access to the Timer when changing its interval
        private readonly Queue<int> _durations = new Queue<int>();
        private readonly object _calculationLock = new object(); // Serialises interval calculations from overlapping ticks

        /// <summary>
        /// The starting value skips the Interval setter, so it is not clamped.
        /// </summary>
        private int _interval = 3000;

        private bool _ticked;
        private bool _stopped;

        /// <summary>
        /// Creates an instance of a request timer
        /// </summary>
        /// <param name="sendRequest">The request to be sent at each request interval</param>
        /// <param name="stopped">Whether or not the timer should be initialised stopped</param>
        /// <param name="startDelay">Null param to cover the case where startDelay should default to interval</param>
        /// <param name="interval">Null param to cover the case where interval should default to min</param>
        public AdaptiveRequestTimer(Action<int> sendRequest, bool stopped = false, int? startDelay = null, int? interval = null)
        {
            // Every field the timer reads must be set before the timer is created below, because
            // it can tick as soon as it exists.
            _stopped = stopped;
            _sendRequest = sendRequest;
            
            if (startDelay != null)
            {
                // With no startDelay, StartDelay keeps its default of 0 and the first tick fires
                // at once.
                StartDelay = startDelay.Value;
            }
            
            if (interval != null)
            {
                // This is clamped against the default 3000..8000 bounds; MinInterval or
                // MaxInterval changed later do not re-clamp it.
                Interval = interval.Value;
            }

            // A due time of -1 creates the timer without ever firing, which is how a stopped timer
            // is built.
            _timer = new Timer(RefreshTimerTick, null, GetStartDelay(), Interval);
        }

        /// <summary>
        /// The current request interval in milliseconds
        /// The value is clamped between MinInterval and MaxInterval.
        /// </summary>
        public int Interval
        {
            get => _interval;
            set
            { // Clamp the interval to the max and min bounds
                // If MinInterval exceeds MaxInterval, MinInterval wins. Example with defaults:
                // 9000 gives 8000, and 1000 gives 3000.
                _interval = Math.Max(Math.Min(value, MaxInterval), MinInterval);
            }
        }
        
        public int StartDelay { get; set; } // The delay that should be applied before the first request is made

        /// <summary>
        /// The current timeout for an individual request in milliseconds
        /// </summary>
        public int RequestTimeout => Interval - RefreshTimeoutGap;
        
        /// <summary>
        /// Stops the timer by removing it from the timer queue and setting Stopped to true.
        /// </summary>
        public void Stop()
        {
            _stopped = true;
            
            // Turns off both the due time and the period. The Timer object stays alive until
            // Dispose.
            ChangeTimer(-1, -1);
        }
        
        /// <summary>
        /// Safely calls Timer.Change which can throw an exception if the
        /// timer has been disposed.
        /// </summary>
        /// <param name="dueTime">How long before the timer ticks for the first time</param>
        /// <param name="period">How long to wait between timer ticks</param>
        private void ChangeTimer(int dueTime, int period)
        {
            // Shares a lock with Dispose, so Change never runs while the timer is being disposed.
            // The catch below remains as a backstop.
            lock (_timerLock)
            {
                if (_disposed) return;
                
                try
                {
                    _timer.Change(dueTime, period);
                }
                catch (ObjectDisposedException)
                {
                    // The timer may already have been disposed.
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_timerLock)
                {
                    // The flag is set under the lock before disposal, so a ChangeTimer waiting on
                    // the lock sees it and returns.
                    _disposed = true;
                    _timer?.Dispose();
                }
            }
        }
        
        /// <summary>
        /// The primary logic of this utility is in here - the timer ticks, a request is made, the time it takes is
        /// measured and recorded, then used to change the interval on the timer according to a pre-defined algorithm.
        /// </summary>
        /// <param name="state"></param>
        private void RefreshTimerTick(object state)
        {
            // A tick already queued can still run after Dispose. This check keeps it from sending
            // another request. The flag is volatile so every pool thread reads it fresh.
            if (_disposed) return;
            
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            bool timeout = false;
            try
            {
                // The request runs synchronously, and the duration covers the whole call. The
                // timeout passed in is Interval minus 100, e.g. 3000 gives 2900. The timer does
                // not wait for this callback, so ticks can overlap if a call outlasts the period.
                _sendRequest(RequestTimeout);
            }
            catch (TaskCanceledException)
            {
                // Only cancellation counts as a timeout. Other exception types are not caught
                // here.
                timeout = true;
            }
            catch (AggregateException e)
            {
                // An AggregateException with no TaskCanceledException inside is swallowed and
                // treated as a normal completion.
                timeout = e.InnerExceptions.Any(inner => inner is TaskCanceledException);
            }

            stopwatch.Stop();
            var duration = (int)stopwatch.ElapsedMilliseconds;

            CalculateIntervalAndTimeout(duration, timeout);
        }

        /// <summary>
        /// Records the request duration and adjusts the request interval and timeout accordingly.
        /// </summary>
        /// <param name="duration">The time the last request took to complete</param>
        /// <param name="timeout">Whether the previous request timed out</param>
        internal void CalculateIntervalAndTimeout(int duration, bool timeout)
        {
            lock (_calculationLock)
            {
            /* We have to skip the first request because it is often very long. If we included it we
             * could end up with skewed results */
            if (timeout || _ticked)
            {
                // A timeout is recorded even on the first request. The first normal duration is
                // dropped.
                AddDuration(duration);
            }
            
            // Do we need to change the request interval or not
            bool refreshTimerAdjustmentRequired = false;

            // Timeout adjustment logic
            if (timeout)
            {
                // Each timeout pushes the interval past the current timeout. Example: Interval
                // 3000, so timeout 2900, and the longest recent duration is 2950. Max(3600, 2950)
                // + 300 + 100 = 4000. A run of timeouts adds about 1000 each time until
                // MaxInterval.
                Interval = Math.Max(RequestTimeout + TimeoutBuffer, HighestRecentDuration()) + RefreshBuffer +
                           RefreshTimeoutGap;
                refreshTimerAdjustmentRequired = true;
            }
            // Refresh interval adjustment logic
            else if (RefreshIntervalIsTooShort() || RefreshIntervalIsTooLong())
            {
                // The accepted band is longest + 300 to longest + 500. Outside it, the interval
                // resets to the middle, longest + 400. With fast responses the clamp keeps
                // Interval at MinInterval, so this branch runs on every tick and re-arms the timer
                // with the same period.
                Interval = HighestRecentDuration() + RefreshBuffer + RefreshTimeoutGap;
                refreshTimerAdjustmentRequired = true;
            }

            // A RequestLimit of -1 turns counting off. Every completed tick counts, the first one
            // included.
            if (RequestLimit > -1)
            {
                _requestCount++;
                CheckStop();
            }
            
            if (refreshTimerAdjustmentRequired)
            {
                // This must follow CheckStop, so a timer stopped on this tick gets due time -1 and
                // does not restart.
                ChangeTimer(Stopped ? -1 : Interval, Interval);
            }
            
            // Need this to stop the interval being updated after the first request.
            _ticked = true;
            }
        }

        /// <summary>
        /// Removes the oldest duration in the queue (if it's at maximum
        /// and adds a duration to the end of the queue
        /// </summary>
        /// <param name="duration"></param>
        private void AddDuration(int duration)
        {
            // Capped at 20 entries, with the oldest evicted first, so the maximum reflects only
            // recent requests.
            if (_durations.Count == QueueSize)
            {
                _durations.Dequeue();
            }

            _durations.Enqueue(duration);
        }

        /// <summary>
        /// Gets the highest request duration from the most recent requests
        /// </summary>
        /// <returns></returns>
        private int HighestRecentDuration()
        {
            // Returns 0 when empty. On the timeout path the queue already holds the current
            // duration.
            if (_durations.Count == 0) return 0;

            return _durations.Max();
        }

        /// <summary>
        /// Determines whether the request interval
        /// should increase or not based on the recent
        /// request durations
        /// </summary>
        /// <returns></returns>
        private bool RefreshIntervalIsTooShort()
        {
            // With no samples, the interval is left as it is.
            if (_durations.Count == 0) return false;

            return Interval < HighestRecentDuration() + RefreshBuffer;
        }

        /// <summary>
        /// Determines whether the request interval
        /// should decrease or not based on the recent
        /// request durations
        /// </summary>
        /// <returns></returns>
        private bool RefreshIntervalIsTooLong()
        {
            // With no samples, the interval is left as it is.
            if (_durations.Count == 0) return false;

            return Interval > HighestRecentDuration() + RefreshBuffer + RefreshRange;
        }

        /// <summary>
        /// Stops the timer if it is at or exceeds
        /// its request limit
        /// </summary>
        private void CheckStop()
        {
            if (_requestCount >= RequestLimit)
            {
                Stop();
            }
        }

        #region Test Drive Criteria
        internal bool Stopped => _stopped;

        internal double LongestResponseTime => HighestRecentDuration();
        #endregion

        private int GetStartDelay()
        {
            // -1 is the infinite due time, so a stopped timer never fires.
            if (Stopped) return -1;

            return StartDelay;
        }
    }
}
