/*
 * Sends one request through the HTTP client and turns its outcome into a RequestSendResult from
 * the exception thrown. No exception gives Ok. An API exception whose status ShouldBackoff
 * accepts, or an HttpRequestException, gives ServerUnavailable, which the processor requeues and
 * backs off on. Any other API status gives InvalidRequest, which is set aside. Any other exception
 * gives UnknownError, which feeds the retry counter. Every failure is logged.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Garvelin.Audit.Client.NetStandard.Exceptions;
using Garvelin.Audit.Client.NetStandard.State;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard.Implementations
{
    public class AuditRequestProcessor : IAuditRequestProcessor
    {
        private readonly IAuditHttpClient _auditHttpClient;
        private readonly AuditClientOptions _auditClientOptions;

        public AuditRequestProcessor(IAuditHttpClient auditHttpClient, AuditClientOptions auditClientOptions)
        {
            _auditHttpClient = auditHttpClient;
            _auditClientOptions = auditClientOptions;
        }
        public async Task<RequestSendResult> TrySendEntryRequest(CreateAuditEntryRequest auditEntry)
        {
            try
            {
                await _auditHttpClient.PostAuditEntry(auditEntry);
                _auditClientOptions.LogInformation($"Audit entry sent: {auditEntry}");
                return RequestSendResult.Ok;
            }
            catch (AuditClientApiException ex) when (ShouldBackoff(ex))
            {
                _auditClientOptions.LogError(ex, $"Audit Entry failed with retryable status code {ex.StatusCode}");
                return RequestSendResult.ServerUnavailable;
            }
            catch (AuditClientApiException ex)
            {
                // Logs the whole entry as JSON, so the error log receives the request body.
                _auditClientOptions.LogError(ex, $"Audit Entry failed with unprocessable status code {ex.StatusCode}: {System.Text.Json.JsonSerializer.Serialize(auditEntry)}");
                return RequestSendResult.InvalidRequest;
            }
            catch (HttpRequestException ex)
            {
                // thrown when the host is unreachable
                _auditClientOptions.LogError(ex, $"Audit Entry failed with HttpRequestException: {ex.Message}");
                // Placed before the general catch so a connection failure is treated as a server
                // outage and the item is requeued.
                return RequestSendResult.ServerUnavailable;
            }
            catch (Exception ex)
            {
                // Catches the rest, e.g. an HttpClient timeout, which surfaces as
                // TaskCanceledException.
                _auditClientOptions.LogError(ex, $"Failed to send Audit Entry: {auditEntry}. Reason: {ex.Message}");
                return RequestSendResult.UnknownError;
            }
        }

        /// <summary>
        /// Mirrors TrySendEntryRequest for events, posting to the event URL.
        /// </summary>
        public async Task<RequestSendResult> TrySendEventRequest(CreateAuditEventRequest auditEvent)
        {
            try
            {
                await _auditHttpClient.PostAuditEvent(auditEvent);
                _auditClientOptions.LogInformation($"Audit event sent: {auditEvent}");
                return RequestSendResult.Ok;
            }
            catch (AuditClientApiException ex) when (ShouldBackoff(ex))
            {
                _auditClientOptions.LogError(ex, $"Audit Event failed with retryable status code {ex.StatusCode}");
                return RequestSendResult.ServerUnavailable;
            }
            catch (AuditClientApiException ex)
            {
                _auditClientOptions.LogError(ex, $"Audit Event failed with unprocessable status code {ex.StatusCode}: {System.Text.Json.JsonSerializer.Serialize(auditEvent)}");
                return RequestSendResult.InvalidRequest;
            }
            catch (HttpRequestException ex)
            {
                _auditClientOptions.LogError(ex, $"Audit Event failed with HttpRequestException: {ex.Message}");
                return RequestSendResult.ServerUnavailable;
            }
            catch (Exception ex)
            {
                _auditClientOptions.LogError(ex, $"Failed to send Audit Event: {auditEvent}. Reason: {ex.Message}");
                return RequestSendResult.UnknownError;
            }
        }

        /// <summary>
        /// Besides server and timeout statuses, 401, 403 and 404 count as retryable, so requests
        /// failing authorisation stay queued and are retried, e.g. after UpdateAccessToken sets a
        /// new token.
        /// </summary>
        private bool ShouldBackoff(AuditClientApiException ex) =>
            ex.StatusCode == HttpStatusCode.GatewayTimeout ||
            ex.StatusCode == HttpStatusCode.ServiceUnavailable ||
            ex.StatusCode == HttpStatusCode.RequestTimeout ||
            ex.StatusCode == HttpStatusCode.InternalServerError ||
            ex.StatusCode == HttpStatusCode.BadGateway ||
            ex.StatusCode == HttpStatusCode.Forbidden ||
            ex.StatusCode == HttpStatusCode.NotFound ||
            ex.StatusCode == HttpStatusCode.Unauthorized;
    }
}
