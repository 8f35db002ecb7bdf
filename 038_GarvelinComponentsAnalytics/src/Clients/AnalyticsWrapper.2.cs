using Talnotix.Core;
using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Clients
{
    /// <summary>
    /// Analytics wrapper for sending analytics in the foreground. Usually, you will want to use the background variant instead.
    /// </summary>
    public class AnalyticsWrapper : BackgroundAnalyticsWrapper
    {
        /// <summary>
        /// Same logging and error handling as the background wrapper, but the caller waits for
        /// delivery.
        /// </summary>
        public AnalyticsWrapper(IAnalyticsClient analyticsClient, ITalnotixLogManager logger) : base(analyticsClient, logger)
        {
        }

        /// <summary>
        /// Awaits in place, so exceptions outside the send delegate reach the caller instead of a
        /// background task.
        /// </summary>
        protected override async Task RunTask(Func<Task> task)
        {
            await task();
        }
    }
}
