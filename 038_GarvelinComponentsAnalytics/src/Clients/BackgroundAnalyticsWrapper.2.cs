/*
 * Runs analytics sends away from the caller's flow and reports their outcome as log entries rather
 * than exceptions. SendEvent and SendEvents differ only in their log wording. Each passes the
 * client to the caller's delegate inside RunTask, which by default starts the work with Task.Run.
 * AnalyticsWrapper overrides RunTask to await the work directly instead.
 */
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Common;
using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Clients
{
    /// <summary>
    /// Analytics wrapper for sending analytics in the background to help prevent user facing latency
    /// </summary>
    public class BackgroundAnalyticsWrapper : IAnalyticsWrapper
    {
        /// <summary>
        /// Both dependencies are required. A null one throws ArgumentNullException here rather than
        /// failing later inside the running task.
        /// </summary>
        public BackgroundAnalyticsWrapper(IAnalyticsClient analyticsClient, ITalnotixLogManager logger)
        {
            _analyticsClient = analyticsClient ?? throw new ArgumentNullException(nameof(analyticsClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public virtual Task SendEvent(Func<IAnalyticsClient, Task<bool>> sendDelegate, string source, string eventType)
        {
            return RunTask(async () =>
            {
                _logger.LogDebug<BackgroundAnalyticsWrapper>($"{source}: sending {eventType} analytics event...");

                bool result;
                // An exception from the delegate, such as a network error, is logged together with
                // the exception and then swallowed, so the returned task still completes normally.
                try
                {
                    result = await sendDelegate(_analyticsClient);
                }
                catch (Exception ex)
                {
                    _logger.LogError<BackgroundAnalyticsWrapper>($"{source}: failed to send {eventType} analytics event!", ex);
                    return;
                }

                // A false result, which the client returns for a non-success HTTP status, is also
                // logged as an error.
                if (result)
                {
                    _logger.LogDebug<BackgroundAnalyticsWrapper>($"{source}: sent {eventType} analytics event.");
                }
                else
                {
                    _logger.LogError<BackgroundAnalyticsWrapper>($"{source}: failed to send {eventType} analytics event!");
                }
            });
        }

        public Task SendEvents(Func<IAnalyticsClient, Task<bool>> sendDelegate, string source, string eventType)
        {
            return RunTask(async () =>
            {
                _logger.LogDebug<BackgroundAnalyticsWrapper>($"{source}: sending multiple {eventType} analytics events...");

                bool result;
                try
                {
                    result = await sendDelegate(_analyticsClient);
                }
                catch (Exception ex)
                {
                    _logger.LogError<BackgroundAnalyticsWrapper>($"{source}: failed to send multiple {eventType} analytics events!", ex);
                    return;
                }

                if (result)
                {
                    _logger.LogDebug<BackgroundAnalyticsWrapper>($"{source}: sent multiple {eventType} analytics events.");
                }
                else
                {
                    _logger.LogError<BackgroundAnalyticsWrapper>($"{source}: failed to send multiple {eventType} analytics events!");
                }
            });
        }

        /// <summary>
        /// The returned task finishes when the work does, so a caller that awaits it still waits,
        /// while one that discards it does not.
        /// </summary>
        protected virtual Task RunTask(Func<Task> task)
        {
            return Task.Run(async () => await task());
        }

        protected readonly IAnalyticsClient _analyticsClient;
        protected readonly ITalnotixLogManager _logger;
    }
}
