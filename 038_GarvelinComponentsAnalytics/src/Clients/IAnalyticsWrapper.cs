/*
 * Routes calls through a delegate that receives an IAnalyticsClient, tagged with source and
 * event-type strings.
 */
using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Clients
{
    public interface IAnalyticsWrapper
    {
        Task SendEvent(Func<IAnalyticsClient, Task<bool>> sendDelegate, string source, string eventType);
        Task SendEvents(Func<IAnalyticsClient, Task<bool>> sendDelegate, string source, string eventType);
    }
}
