/*
 * Reports app closure under a fixed source name by passing a client call to the wrapper. The
 * wrapper decides where the call runs and handles error catching and logging. Awaiting
 * SendAppClosed waits only as long as the wrapper's task does.
 */
using System;
using System.Threading.Tasks;
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Analytics.Models;

namespace Garvelin.Components.Analytics.Services
{
    public interface IAppAnalytics
    {
        Task SendAppClosed(AppDetails details);
    }

    public class AppAnalytics : IAppAnalytics
    {
        private readonly string _source;

        private readonly IAnalyticsWrapper _wrapper;

        public AppAnalytics(string source, IAnalyticsWrapper wrapper)
        {
            _source = source;

            _wrapper = wrapper;
        }

        public async Task SendAppClosed(AppDetails details)
        {
            await _wrapper.SendEvent(client => client.SendAppClosed(details), _source, "app.closed");
        }
    }
}
