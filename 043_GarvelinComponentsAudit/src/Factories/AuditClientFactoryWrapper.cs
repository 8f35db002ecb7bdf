using System;
using Garvelin.Audit.Client.NetStandard;
using Garvelin.Audit.Client.NetStandard.Http;
using Garvelin.Components.Audit.Builders;
using Garvelin.Components.Audit.Services;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;

namespace Garvelin.Components.Audit.Factories
{
    /// <summary>
    /// Builds audit clients that log through the component log manager, attributed to AuditService.
    /// </summary>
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
            // An empty URL from discovery fails here, before any client exists.
            if (string.IsNullOrEmpty(auditServerUrl))
            {
                throw new ArgumentNullException(nameof(auditServerUrl), "The audit server URL cannot be null or empty.");
            }

            // Both delegates are replaced on every call and kept as properties. Each one writes to
            // the same logger.
            LogInformationDelegate = new Action<string>(message =>
            {
                _logger.LogInformation<AuditService>(message);
            });
            

            LogErrorDelegate = new Action<Exception, string>((ex, message) =>
            {
                _logger.LogError<AuditService>(message,ex);
            });

            // The client's HttpClient comes from CustomHttpClientBuilder, with a 15-minute refresh
            // interval.
            var auditClient = AuditClientFactory.CreateAuditClient(new AuditClientOptions
            {
                AuditServerViewEndpointAddress = auditServerUrl,
                HttpClientRefreshIntervalMinutes = 15,
                LogInformation = LogInformationDelegate,
                LogError = LogErrorDelegate,
                HttpClientBuilder = new CustomHttpClientBuilder()
            });

            return auditClient;
        }
    }
}
