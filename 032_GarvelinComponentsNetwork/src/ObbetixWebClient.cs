using Garvelin.Components.Common;
using Garvelin.Components.Network.Factories;

namespace Garvelin.Components.Network
{
    /// <summary>
    /// The web client the program registers as IObbetixWebClient: an ObbetixHttpClient whose
    /// HttpClientFactory handler goes through the proxy the configurator sets as the default.
    /// </summary>
    public class ObbetixWebClient : ObbetixHttpClient
    {
        public ObbetixWebClient(IWebProxyConfigurator proxyConfigurator, ITalnotixLogManager logger, bool usePostAlways)
            : base(CreateClientFactory(proxyConfigurator, logger), logger, usePostAlways)
        {
        }

        private static IHttpClientFactory CreateClientFactory(IWebProxyConfigurator proxyConfigurator, ITalnotixLogManager logger)
        {
            // The factory's handler sets no proxy of its own, so it uses the default proxy.
            proxyConfigurator.ConfigureDefault();
            return new HttpClientFactory(logger);
        }
    }
}
