/*
 * Builds the analytics services handed to callers, choosing between real senders and a logging
 * no-op according to IsDisabled. When enabled, each Create call builds a new wrapper through
 * CreateWrapper, which builds a new client through CreateClient, so services never share a client
 * or wrapper. Subclasses change how events are sent by overriding CreateClient. The protected
 * fields carry the constructor settings into that override.
 */
using Garvelin.Components.Common;
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Analytics.Services;

namespace Garvelin.Components.Analytics
{
    public class AnalyticsFactory : IAnalyticsFactory
    {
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
            if (!IsDisabled)
            {
                return new AppAnalytics(source, CreateWrapper());
            }

            return CreateDisabledAnalytics<IAppAnalytics>();
        }

        public ILoginAnalytics CreateLoginAnalytics(string source)
        {
            if (!IsDisabled)
            {
                return new LoginAnalytics(source, CreateWrapper());
            }

            return CreateDisabledAnalytics<ILoginAnalytics>();
        }

        public IUserAnalytics CreateUserAnalytics(string source)
        {
            if (!IsDisabled)
            {
                return new UserAnalytics(source, CreateWrapper());
            }

            return CreateDisabledAnalytics<IUserAnalytics>();
        }

        /// <summary>
        /// Public and virtual, and it calls the virtual CreateClient, so a subclass can replace
        /// either the wrapper layer or only the client beneath it.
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
        /// DisabledAnalytics implements IAppAnalytics, ILoginAnalytics and IUserAnalytics, so the
        /// as-cast succeeds for each of the three types this class passes in.
        /// </summary>
        private T CreateDisabledAnalytics<T>() where T : class
        {
            return new DisabledAnalytics(_logger) as T;
        }

        protected readonly string _product;
        protected readonly IBaseAddressResolver _baseAddressResolver;
        protected readonly ITalnotixLogManager _logger;
    }
}
