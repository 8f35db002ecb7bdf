/*
 * Settings shared by reference among all components the factory builds; AccessToken is internal,
 * set at run time through the client and read for every request's bearer header.
 */
using System;
using Garvelin.Audit.Client.NetStandard.Http;

namespace Garvelin.Audit.Client.NetStandard
{
    public class AuditClientOptions
    {
        public string ProxyUrl { get; set; }
        public string AuditServerBaseAddress { get; set; }
        public string BaseAuditDirectory { get; set; }
        public Action<string> LogInformation { get; set; }
        public Action<Exception, string> LogError { get; set; }
        public IHttpClientBuilder HttpClientBuilder { get; set; }

        internal string AccessToken { get; set; }
        public int HttpClientRefreshIntervalMinutes { get; set; } = 10;
    }
}
