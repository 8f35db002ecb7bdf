using System;
using System.Threading.Tasks;
using Garvelin.Audit.Client.NetStandard;
using Garvelin.Audit.Contracts.Models;
using Garvelin.Components.Audit.Factories;
using Garvelin.Components.Authentication;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using Garvelin.Components.Microservice;

namespace Garvelin.Components.Audit.Services
{
    /// <summary>
    /// Sends document-view audit events. The audit client is created on first use and then reused
    /// for every later event.
    /// </summary>
    public class AuditService : IAuditService
    {
        private readonly IOAuthController _authController;
        private readonly ITalnotixLogManager _logger;
        private readonly IDiscoveryService _discoveryService;
        private IAuditClient _client;
        private IAuditClientFactory _clientFactory;
        
        private const string AUDIT_MICROSERVICE_NAME = "garvelin.auditserver";
        private const string POST_AUDIT_EVENT_ENDPOINT = "post add document view audit event";

        private bool _queueProcessingStarted = false;
        private readonly System.Threading.SemaphoreSlim _clientLock = new System.Threading.SemaphoreSlim(1, 1);

        public AuditService(IOAuthController authController, ITalnotixLogManager logger, IDiscoveryService discoveryService, IAuditClientFactory clientFactory)
        {
            _authController = authController;
            _logger = logger;
            _discoveryService = discoveryService;
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// Errors are logged and swallowed, so opening a document never fails because auditing
        /// failed.
        /// </summary>
        public async Task SendAuditEntryReadFile(string eventSource, Guid fileId, Guid fileRefId, string fileName, string filePath)
        {
            try
            {
                var request = new CreateDocumentEventRequest
                {
                    EventSource = eventSource,
                    FileRefId = fileRefId,
                    FileId = fileId,
                    FilePath = filePath,
                    FileName = fileName,
                    EventSourceTimestamp = DateTimeOffset.UtcNow
                };
                
                await SendAuditEntry(request);
            }
            catch (Exception exception)
            {
                _logger.LogException("Failed to send audit entry.", exception);
            }
        }

        private async Task SendAuditEntry(CreateDocumentEventRequest request)
        {
            await _clientLock.WaitAsync();
            try
            {
                // The endpoint is resolved only once. If resolving or creating the client throws,
                // _client stays null and the next event tries again.
                if (_client == null)
                {
                    var auditServerUrl = await _discoveryService.ResolveEndpointUrl(AUDIT_MICROSERVICE_NAME, POST_AUDIT_EVENT_ENDPOINT);
                    _client = _clientFactory.CreateAuditClient(auditServerUrl);
                }

                // The token is read before every event so queued sends carry the current sign-in. A
                // null token is still passed on.
                var accessToken = await GetAuthenticationToken();
                _client.UpdateAccessToken(accessToken);

                // Queue processing starts once, before the first enqueue, and is never restarted.
                if (!_queueProcessingStarted)
                {
                    _client.StartQueueProcessing();
                    _queueProcessingStarted = true;
                }
                _client.EnqueueViewDocumentAuditEventRequest(request);
            }
            finally
            {
                _clientLock.Release();
            }
        }
        
        
        /// <summary>
        /// Retrieves the authentication token from the OAuthController
        /// </summary>
        private async Task<string> GetAuthenticationToken(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            try
            {
                var oauthCredentials = await _authController.GetOAuthCredentials(cancellationToken);
                // Missing credentials give a null token rather than an exception.
                var accessToken = oauthCredentials?.AccessToken;
                return accessToken;
            }
            catch (Exception ex)
            {
                _logger.LogException("Failed to get GetOAuthCredentials.", ex);
                return null;
            }
        }
    }
}
