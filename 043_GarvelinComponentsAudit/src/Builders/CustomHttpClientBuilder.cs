using System;
using System.Net;
using System.Net.Http;
using Garvelin.Audit.Client.NetStandard.Http;

namespace Garvelin.Components.Audit.Builders
{
    public class CustomHttpClientBuilder : IHttpClientBuilder
    {
        /// <summary>
        /// The proxy argument is ignored, and every client gets a fixed 20-second timeout.
        /// </summary>
        public HttpClient Build(IWebProxy proxy)
        {
            return new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        }
    }
}
