/*
 * Filter, sort and paging options for looking up audit entries; every option is nullable, so an
 * option left unset can be told apart from a supplied default value.
 */
using System;

namespace Garvelin.Audit.Contracts.Models
{
    public class QueryAuditEntriesRequest
    {
        /// <summary>
        /// Marked obsolete; its message points callers to the user's OrganisationId instead.
        /// </summary>
        [Obsolete("This is no longer used. Please refer to User's OrganisationId instead.")]
        public Guid? OrganisationId { get; set; }

        public Guid? UserId { get; set; }
        public Guid? OperationId { get; set; }
        public ActionType? ActionType { get; set; }
        public SubjectType? SubjectType { get; set; }
        public EventSource? EventSource { get; set; }
        public Guid? SubjectId { get; set; }
        public long? FromTimestamp { get; set; }
        public long? ToTimestamp { get; set; }
        public string SortBy { get; set; }
        public bool? Desc { get; set; }
        public int? PageNumber { get; set; }
        public int? PageSize { get; set; }
    }
}
