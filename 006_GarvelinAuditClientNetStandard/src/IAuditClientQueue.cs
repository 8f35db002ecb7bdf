/*
 * Queue of pending audit entry and event requests, with try-dequeue methods that report emptiness
 * through a bool.
 */
using Garvelin.Audit.Client.NetStandard.State;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard;

public interface IAuditClientQueue
{
    int Count { get; }
    void EnqueueAddAuditEntry(CreateAuditEntryRequest request);
    void EnqueueAddAuditEvent(CreateAuditEventRequest request);
    bool TryDequeueAuditEntry(out CreateAuditEntryRequest? request);
    bool TryDequeueAuditEvent(out CreateAuditEventRequest request);
    /// <summary>
    /// Requests that could not be processed are kept separately through these two methods.
    /// </summary>
    void AddUnprocessableEntry(CreateAuditEntryRequest unprocessableEntries);
    void AddUnprocessableEvent(CreateAuditEventRequest unprocessableEvents);
    /// <summary>
    /// The queue can be rebuilt from an AuditQueueState and exported back to one, which supports
    /// persisting it between runs.
    /// </summary>
    void LoadFromState(AuditQueueState state);
    AuditQueueState GetQueueState();
}
