/*
 * Describes one audit event that carries no organisation or user id, and gives it value equality
 * over all nine of its properties.
 */
using System;

namespace Garvelin.Audit.Contracts.Models
{
    public class CreateAuditEventRequest
    {
        public EventSource EventSource { get; set; }
        public Guid? OperationId { get; set; }
        public ActionType ActionType { get; set; }
        public string Value { get; set; }
        public SubjectType SubjectType { get; set; }
        public Guid SubjectId { get; set; }
        public string Text1 { get; set; }
        public string Text2 { get; set; }
        public long EventTimestamp { get; set; }

        public override bool Equals(object obj)
        {
            // The same instance is equal at once, with no property comparisons.
            if (obj == this)
            {
                return true;
            }

            // Null or any other type returns false; the pattern also binds the typed request that
            // the comparisons below use.
            if (!(obj is CreateAuditEventRequest request))
            {
                return false;
            }

            var sameEventSource = EventSource == request.EventSource;
            // Nullable comparison: two null operation ids count as equal, but a null and a value
            // do not.
            var sameOperationId = OperationId == request.OperationId;
            var sameActionType = ActionType == request.ActionType;
            // String == compares content ordinally and treats two nulls as equal, so values
            // differing only in case make the events unequal.
            var sameValue = Value == request.Value;
            var sameSubjectType = SubjectType == request.SubjectType;
            var sameSubjectId = SubjectId == request.SubjectId;
            var sameText1 = Text1 == request.Text1;
            var sameText2 = Text2 == request.Text2;
            var sameEventTimestamp = EventTimestamp == request.EventTimestamp;

            return sameEventSource && sameOperationId && sameActionType && sameValue && sameSubjectType &&
                   sameSubjectId && sameText1 && sameText2 && sameEventTimestamp;
        }
    }
}
