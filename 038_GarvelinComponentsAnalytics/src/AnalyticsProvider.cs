/*
 * Gives one source name lazily created app and login analytics services from a factory. Nothing is
 * built until App or Login is first read, and each Lazy returns that same instance on later reads.
 */
using System;
using Garvelin.Components.Analytics.Services;

namespace Garvelin.Components.Analytics
{
    public class AnalyticsProvider
    {
        protected readonly Lazy<IAppAnalytics> _appAnalytics;

        protected readonly Lazy<ILoginAnalytics> _loginAnalytics;

        public AnalyticsProvider(string source, IAnalyticsFactory analyticsFactory)
        {
            _appAnalytics = new Lazy<IAppAnalytics>(() => analyticsFactory.CreateAppAnalytics(source));

            _loginAnalytics = new Lazy<ILoginAnalytics>(() => analyticsFactory.CreateLoginAnalytics(source));
        }

        public IAppAnalytics App => _appAnalytics.Value;

        public ILoginAnalytics Login => _loginAnalytics.Value;
    }
}
