/*
 * Contract for building the app, login and user analytics services for a source, and the wrapper
 * that sends their events.
 */
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Analytics.Services;

namespace Garvelin.Components.Analytics
{
    public interface IAnalyticsFactory
    {
        string Origin { get; }

        bool IsDisabled { get; }

        IAppAnalytics CreateAppAnalytics(string source);

        ILoginAnalytics CreateLoginAnalytics(string source);

        IUserAnalytics CreateUserAnalytics(string source);

        IAnalyticsWrapper CreateWrapper();
    }
}
