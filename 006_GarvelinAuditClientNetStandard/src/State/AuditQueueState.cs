/*
 * Snapshot of both queues passed between AuditClientQueue and the persistent store; either list
 * may be null, which LoadFromState reads as empty and the processor's single-item requeue relies
 * on.
 */
using System.Collections.Generic;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard.State
{
    public class AuditQueueState
    {
        public AuditQueueState(ICollection<CreateAuditEntryRequest> entries, ICollection<CreateAuditEventRequest> events)
        {
            Entries = entries;
            Events = events;
        }

        public ICollection<CreateAuditEntryRequest> Entries { get; }
        public ICollection<CreateAuditEventRequest> Events { get; }
    }

    public enum RequestSendResult
    {
        Ok,
        InvalidRequest,
        ServerUnavailable,
        UnknownError
    }

    public enum QueueProcessResult
    {
        Ok,
        NoData,
        BackoffAndPersist
    }
}
