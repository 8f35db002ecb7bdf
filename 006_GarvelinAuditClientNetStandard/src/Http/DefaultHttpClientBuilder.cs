/*
 * Builds an HttpClient for audit traffic, using the given proxy when there is one, attaching
 * client certificates automatically, and keeping connections alive.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Garvelin.Audit.Client.NetStandard.Http;

public class DefaultHttpClientBuilder : IHttpClientBuilder
{
    public HttpClient Build(IWebProxy proxy)
    {
        var handler = new HttpClientHandler
        {
            UseProxy = proxy != null,
            Proxy = proxy,
            ClientCertificateOptions = ClientCertificateOption.Automatic
        };
        // The OR adds TLS 1.2 to the protocols already enabled, and the change is process-wide.
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        var httpClient = new HttpClient(handler)
        {
            DefaultRequestHeaders =
            {
                ConnectionClose = false
            }
        };
        return httpClient;
    }
}
