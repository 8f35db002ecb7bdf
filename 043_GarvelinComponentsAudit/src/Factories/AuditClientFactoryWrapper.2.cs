/*
 * Builds audit clients for AuditService by passing an options object to the library's static
 * factory. Each call creates logging delegates that send the library's information and error
 * messages into the injected log manager. Those messages are filed under the AuditService category
 * with the "CreateAuditClient" label. Each call also plugs in the 20-second HttpClient builder.
 */
using System;
using Garvelin.Components.Common;
using Garvelin.Audit.Client.NetStandard;
using Garvelin.Components.Audit.Builders;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Audit.Services;

namespace Garvelin.Components.Audit.Factories
{
    public class AuditClientFactoryWrapper : IAuditClientFactory
    {
        private readonly ITalnotixLogManager _logger;
        public Action<string> LogInformationDelegate { get; private set; }
        public Action<Exception, string> LogErrorDelegate { get; private set; }

        public AuditClientFactoryWrapper(ITalnotixLogManager logger)
        {
            _logger = logger;
        }

        public IAuditClient CreateAuditClient(string auditServerUrl)
        {
            // Both delegates are replaced on every call, so the public properties hold the pair
            // given to the most recently created client.
            LogInformationDelegate = message => _logger.LogInformation<AuditService>(message, null, "CreateAuditClient");
            LogErrorDelegate = (ex, message) => _logger.LogError<AuditService>(message, ex, "CreateAuditClient");

            return AuditClientFactory.CreateAuditClient(new AuditClientOptions
            {
                AuditServerBaseAddress = auditServerUrl,
                HttpClientRefreshIntervalMinutes = 15,
                LogInformation = LogInformationDelegate,
                LogError = LogErrorDelegate,
                HttpClientBuilder = new CustomHttpClientBuilder()
            });
        }
    }
}
