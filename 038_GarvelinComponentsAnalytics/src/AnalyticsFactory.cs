/*
 * Builds the analytics services that callers use to report events. Each Create call checks
 * IsDisabled first. When it is set, the call returns a DisabledAnalytics that only logs. Otherwise
 * it puts a new client inside a new wrapper, so every service instance gets its own client and
 * wrapper. CreateWrapper and CreateClient are virtual so that subclasses can swap the transport,
 * as the authenticated factory does for the client.
 */
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Analytics.Services;
using Garvelin.Components.Common;

namespace Garvelin.Components.Analytics
{
    public interface IAnalyticsFactory
    {
        string Origin { get; }

        bool IsDisabled { get; }

        IAppAnalytics CreateAppAnalytics(string source);

        ILoginAnalytics CreateLoginAnalytics(string source);

        IAnalyticsWrapper CreateWrapper();
    }

    public class AnalyticsFactory : IAnalyticsFactory
    {
        protected readonly string _product;

        protected readonly IBaseAddressResolver _baseAddressResolver;

        protected readonly ITalnotixLogManager _logger;

        public AnalyticsFactory(string origin, string product, IBaseAddressResolver baseAddressResolver, ITalnotixLogManager logger, bool isDisabled)
        {
            Origin = origin;

            IsDisabled = isDisabled;

            _product = product;

            _baseAddressResolver = baseAddressResolver;

            _logger = logger;
        }

        public string Origin { get; }
        public bool IsDisabled { get; }

        public IAppAnalytics CreateAppAnalytics(string source)
        {
            if (IsDisabled)
            {
                return CreateDisabledAnalytics<IAppAnalytics>();
            }

            return new AppAnalytics(source, CreateWrapper());
        }

        public ILoginAnalytics CreateLoginAnalytics(string source)
        {
            if (IsDisabled)
            {
                return CreateDisabledAnalytics<ILoginAnalytics>();
            }

            return new LoginAnalytics(source, CreateWrapper());
        }

        /// <summary>
        /// Virtual hook. The default wraps the client in BackgroundAnalyticsWrapper, which runs
        /// each send on a thread-pool task.
        /// </summary>
        public virtual IAnalyticsWrapper CreateWrapper()
        {
            return new BackgroundAnalyticsWrapper(CreateClient(), _logger);
        }

        protected virtual IAnalyticsClient CreateClient()
        {
            return new AnalyticsClient(Origin, _product, _baseAddressResolver, _logger);
        }

        /// <summary>
        /// DisabledAnalytics implements both IAppAnalytics and ILoginAnalytics, so the cast
        /// succeeds for the two callers here.
        /// </summary>
        private T CreateDisabledAnalytics<T>() where T : class
        {
            return new DisabledAnalytics(_logger) as T;
        }
    }
}
