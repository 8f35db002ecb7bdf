/*
 * Exposes one app, one login and one user analytics service, each built from the factory with the
 * same source string. A service is created only when its property is first read, and later reads
 * return that same instance. A service that is never read is never created.
 */
using Garvelin.Components.Analytics.Services;
using System;

namespace Garvelin.Components.Analytics
{
    public class AnalyticsProvider
    {
        public AnalyticsProvider(string source, IAnalyticsFactory analyticsFactory)
        {
            _appAnalytics = new Lazy<IAppAnalytics>(() => analyticsFactory.CreateAppAnalytics(source));
            _loginAnalytics = new Lazy<ILoginAnalytics>(() => analyticsFactory.CreateLoginAnalytics(source));
            _userAnalytics = new Lazy<IUserAnalytics>(() => analyticsFactory.CreateUserAnalytics(source));
        }

        public IAppAnalytics App
        {
            get { return _appAnalytics.Value; }
        }

        public ILoginAnalytics Login
        {
            get { return _loginAnalytics.Value; }
        }

        public IUserAnalytics User
        {
            get { return _userAnalytics.Value; }
        }

        protected readonly Lazy<IAppAnalytics> _appAnalytics;
        protected readonly Lazy<ILoginAnalytics> _loginAnalytics;
        protected readonly Lazy<IUserAnalytics> _userAnalytics;
    }
}
