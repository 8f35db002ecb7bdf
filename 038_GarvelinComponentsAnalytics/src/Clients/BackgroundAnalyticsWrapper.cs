/*
 * Runs analytics sends so that send failures are logged instead of reaching the caller. Each
 * SendEvent or SendEvents call wraps the client delegate in debug logging and catches any
 * exception. It logs a false result as an error. RunTask decides where that work runs. The default
 * uses Task.Run, so the returned task tracks the background work, while callers that do not await
 * it carry on at once. The two public methods differ only in their log text.
 */
using System;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Components.Analytics.Clients
{
    public interface IAnalyticsWrapper
    {
        Task SendEvent(Func<IAnalyticsClient, Task<bool>> sendDelegate, string source, string eventType);

        Task SendEvents(Func<IAnalyticsClient, Task<bool>> sendDelegate, string source, string eventType);
    }

    public class BackgroundAnalyticsWrapper : IAnalyticsWrapper
    {
        protected readonly IAnalyticsClient _analyticsClient;

        protected readonly ITalnotixLogManager _logger;

        public BackgroundAnalyticsWrapper(IAnalyticsClient analyticsClient, ITalnotixLogManager logger)
        {
            _analyticsClient = analyticsClient ?? throw new ArgumentNullException(nameof(analyticsClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Virtual so that subclasses can change per-event handling. SendEvents is not virtual, but
        /// both go through the overridable RunTask.
        /// </summary>
        public virtual Task SendEvent(Func<IAnalyticsClient, Task<bool>> sendDelegate, string source, string eventType)
        {
            return RunTask(
                async () =>
                {
                    _logger.LogDebug<BackgroundAnalyticsWrapper>($"{source}: sending {eventType} analytics event...");

                    bool sent;
                    // Any exception from the delegate, such as an HTTP timeout or an unresolvable
                    // base address, is logged with the exception and swallowed, so the task
                    // completes normally.
                    try
                    {
                        sent = await sendDelegate(_analyticsClient);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError<BackgroundAnalyticsWrapper>($"{source}: failed to send {eventType} analytics event!", ex);

                        return;
                    }

                    // With AnalyticsClient, false means a non-success status code that the client
                    // has already logged, so that failure is logged at both levels.
                    if (sent)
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
            return RunTask(
                async () =>
                {
                    _logger.LogDebug<BackgroundAnalyticsWrapper>($"{source}: sending multiple {eventType} analytics events...");

                    bool sent;
                    // Same catch-and-log rule as SendEvent; a batch failure is reported once for
                    // the whole list, not per event.
                    try
                    {
                        sent = await sendDelegate(_analyticsClient);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError<BackgroundAnalyticsWrapper>($"{source}: failed to send multiple {eventType} analytics events!", ex);

                        return;
                    }

                    if (sent)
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
        /// The default queues the work on the thread pool. Task.Run unwraps the async lambda, so
        /// the returned task completes when the send finishes, not when it starts. AnalyticsWrapper
        /// overrides this method to await inline.
        /// </summary>
        protected virtual Task RunTask(Func<Task> task)
        {
            return Task.Run(
                async () =>
                {
                    await task();
                });
        }
    }
}
