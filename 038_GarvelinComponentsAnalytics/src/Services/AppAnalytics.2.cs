/*
 * Sends the app.closed event through the wrapper, tagged with the source given at construction.
 * Because it awaits the wrapper's task, the caller waits until the wrapper has finished running
 * the send.
 */
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Analytics.Models;
using System.Threading.Tasks;

namespace Garvelin.Components.Analytics.Services
{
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
