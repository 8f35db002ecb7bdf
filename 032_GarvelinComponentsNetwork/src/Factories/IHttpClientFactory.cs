/*
 * Contract for creating HttpClient instances with a timeout and for reading the proxy they use.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Garvelin.Components.Network.Factories
{
    public interface IHttpClientFactory : IDisposable
    {
        HttpClient CreateClient(TimeSpan timeout);

        IWebProxy GetProxy();
    }
}
