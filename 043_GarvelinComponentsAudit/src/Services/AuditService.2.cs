/*
 * Records file-read audit events by queuing them on a single audit client that is created on first
 * use. The public method builds the request and turns any failure into a log entry. The private
 * sender holds a one-slot semaphore while it does its work. On first use it resolves the server
 * URL and creates the client. It then refreshes the OAuth access token, enqueues the entry and
 * starts the client's queue processing once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Audit.Client.NetStandard;
using Garvelin.Audit.Contracts.Models;
using Garvelin.Components.Audit.Factories;
using Garvelin.Components.Authentication;
using Garvelin.Components.Microservice;

namespace Garvelin.Components.Audit.Services
{
    public class AuditService : IAuditService
    {
        private const string AUDIT_MICROSERVICE_NAME = "garvelin.auditserver";
        private const string POST_AUDIT_EVENT_ENDPOINT = "post add audit event from apps";
        private readonly IOAuthController _authController;
        private readonly ITalnotixLogManager _logger;
        private readonly IDiscoveryService _discoveryService;
        private IAuditClient _client;
        private IAuditClientFactory _clientFactory;
        /// <summary>
        /// Set after the first StartQueueProcessing call, so later sends only enqueue.
        /// </summary>
        private bool _queueProcessingStarted;
        /// <summary>
        /// Serialises client creation, token updates and queue start, so concurrent callers cannot
        /// create two clients or start processing twice.
        /// </summary>
        private readonly SemaphoreSlim _clientLock = new SemaphoreSlim(1, 1);

        public AuditService(IOAuthController authController, ITalnotixLogManager logger, IDiscoveryService discoveryService, IAuditClientFactory clientFactory)
        {
            _authController = authController;
            _logger = logger;
            _discoveryService = discoveryService;
            _clientFactory = clientFactory;
        }

        public async Task SendAuditEntryReadFile(Guid userId, Guid organisationId, Guid? operationId, Guid fileId, string filePath, EventSource eventSource, ActionType actionType)
        {
            try
            {
                var request = new CreateAuditEntryRequest
                {
                    ActionType = actionType,
                    EventSource = eventSource,
                    EventTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    OperationId = operationId,
                    OrganisationId = organisationId,
                    SubjectId = fileId,
                    SubjectType = SubjectType.File,
                    UserId = userId,
                    Value = filePath
                };

                await SendAuditEntry(request);
            }
            catch (Exception e)
            {
                // Any failure, including discovery or factory errors, ends here, so callers never
                // see an exception from auditing.
                _logger.LogException($"Failed to send audit entry.", e);
            }
        }

        private async Task SendAuditEntry(CreateAuditEntryRequest request)
        {
            await _clientLock.WaitAsync();
            try
            {
                // Stays null if discovery or creation throws, so the next send tries resolution
                // again.
                if (_client == null)
                {
                    var endpointUrl = await _discoveryService.ResolveEndpointUrl(AUDIT_MICROSERVICE_NAME, POST_AUDIT_EVENT_ENDPOINT, CancellationToken.None);
                    _client = _clientFactory.CreateAuditClient(endpointUrl);
                }

                // The token is fetched and pushed to the client before every enqueue; a failed
                // fetch yields null, which is passed on as is.
                var token = await GetAuthenticationToken();
                _client.UpdateAccessToken(token);

                _client.EnqueueAuditEntryRequest(request);

                if (!_queueProcessingStarted)
                {
                    _client.StartQueueProcessing();
                    _queueProcessingStarted = true;
                }
            }
            finally
            {
                _clientLock.Release();
            }
        }

        private async Task<string> GetAuthenticationToken(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var credentials = await _authController.GetOAuthCredentials(cancellationToken);
                return credentials?.AccessToken;
            }
            catch (Exception e)
            {
                _logger.LogException($"Failed to get GetOAuthCredentials.", e);
                // Returning null keeps a credential failure from aborting the send.
                return null;
            }
        }
    }
}
