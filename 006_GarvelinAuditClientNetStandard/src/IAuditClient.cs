/*
 * Caller-facing contract of the audit client: enqueue entry and event requests, start or stop
 * queue processing, and replace the access token.
 */
using Garvelin.Audit.Client.NetStandard.State;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard;

public interface IAuditClient
{
    bool EnqueueAuditEntryRequest(CreateAuditEntryRequest request);
    void EnqueueAuditEventRequest(CreateAuditEventRequest request);
    void StartQueueProcessing();
    /// <summary>
    /// Stopping hands back an AuditQueueState snapshot of the queue.
    /// </summary>
    AuditQueueState StopQueueProcessing();

    void UpdateAccessToken(string token);
}
