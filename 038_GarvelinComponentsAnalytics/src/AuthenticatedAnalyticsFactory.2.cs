/*
 * Variant of the analytics factory whose clients add a bearer token from the given token provider.
 * Only CreateClient changes, but because the base CreateWrapper calls it virtually, every wrapper
 * this factory builds sends through AuthenticatedAnalyticsClient.
 */
using Garvelin.Components.Common;
using Garvelin.Components.Analytics.Clients;

namespace Garvelin.Components.Analytics
{
    public class AuthenticatedAnalyticsFactory : AnalyticsFactory
    {
        private readonly IAnalyticsTokenProvider _tokenProvider;

        public AuthenticatedAnalyticsFactory(string origin, string product, IBaseAddressResolver baseAddressResolver, ITalnotixLogManager logger, bool isDisabled, IAnalyticsTokenProvider tokenProvider) : base(origin, product, baseAddressResolver, logger, isDisabled)
        {
            _tokenProvider = tokenProvider;
        }

        protected override IAnalyticsClient CreateClient()
        {
            return new AuthenticatedAnalyticsClient(Origin, _product, _baseAddressResolver, _logger, _tokenProvider);
        }
    }
}
