/*
 * Request naming, by Guid, the one file whose audit events are to be exported.
 */
using System;

namespace Garvelin.Audit.Contracts.Models
{
    public class ExportDocumentAuditEventsRequest
    {
        public Guid FileRefId { get; set; }
    }
}
