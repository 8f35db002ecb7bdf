/*
 * Query for document audit events with optional filters by file, operation and search text, plus
 * optional paging and sort settings; values left unset stay null, and SearchText starts empty.
 */
using System;

namespace Garvelin.Audit.Contracts.Models
{
    public class GetDocumentAuditEventsRequest
    {
        public Guid? FileRefId { get; set; }

        public Guid? OperationId { get; set; }

        public string SearchText { get; set; } = string.Empty;

        public int? PageNumber { get; set; }

        public int? PageSize { get; set; }

        public DocumentAuditEventSortBy? SortBy { get; set; }

        public bool? Desc { get; set; }
    }

    /// <summary>
    /// None is 0, so it is also the value an unset enum field gets by default.
    /// </summary>
    public enum DocumentAuditEventSortBy
    {
        None = 0,
        EventType = 1,
        Username = 2,
        EventSourceTimestamp = 3
    }
}
