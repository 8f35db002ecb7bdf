/*
 * A variant of the background wrapper that runs each send inline, so the returned task completes
 * only after the HTTP call and its logging have finished.
 */
using System;
using System.Threading.Tasks;
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Common;

namespace Garvelin.Components.Analytics.Clients
{
    public class AnalyticsWrapper : BackgroundAnalyticsWrapper
    {
        public AnalyticsWrapper(IAnalyticsClient analyticsClient, ITalnotixLogManager logger) : base(analyticsClient, logger)
        {
        }

        protected override async Task RunTask(Func<Task> task)
        {
            await task();
        }
    }
}
