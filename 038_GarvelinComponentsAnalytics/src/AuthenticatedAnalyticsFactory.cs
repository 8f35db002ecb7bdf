/*
 * Extends the base factory so that every enabled service sends through an
 * AuthenticatedAnalyticsClient, which takes its bearer token from an IAnalyticsTokenProvider. The
 * disabled path and the wrapper choice are inherited unchanged.
 */
using Garvelin.Components.Analytics.Clients;
using Garvelin.Components.Common;

namespace Garvelin.Components.Analytics
{
    public interface IAnalyticsTokenProvider
    {
        string GetToken();
    }

    public class AuthenticatedAnalyticsFactory : AnalyticsFactory
    {
        private readonly IAnalyticsTokenProvider _tokenProvider;

        public AuthenticatedAnalyticsFactory(
            string origin, string product, IBaseAddressResolver baseAddressResolver, ITalnotixLogManager logger, bool isDisabled,
            IAnalyticsTokenProvider tokenProvider)
            : base(origin, product, baseAddressResolver, logger, isDisabled)
        {
            _tokenProvider = tokenProvider;
        }

        /// <summary>
        /// Only the client differs. The base CreateWrapper calls this override, so the wrapper
        /// needs no change.
        /// </summary>
        protected override IAnalyticsClient CreateClient()
        {
            return new AuthenticatedAnalyticsClient(Origin, _product, _baseAddressResolver, _logger, _tokenProvider);
        }
    }
}
