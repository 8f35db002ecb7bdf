/*
 * Describes one audit entry, including its organisation and user; the enums start at 1, so an
 * unset EventSource, ActionType or SubjectType holds 0, which matches no named member.
 */
using System;

namespace Garvelin.Audit.Contracts.Models
{
    public class CreateAuditEntryRequest
    {
        public EventSource EventSource { get; set; }
        public Guid OrganisationId { get; set; }
        public Guid? OperationId { get; set; }
        public Guid UserId { get; set; }
        public ActionType ActionType { get; set; }
        public string Value { get; set; }
        public SubjectType SubjectType { get; set; }
        public Guid SubjectId { get; set; }
        public string Text1 { get; set; }
        public string Text2 { get; set; }
        public long EventTimestamp { get; set; }
    }
}
