/*
 * Declares the organisation, optional operation, user id and user name that the system request
 * types share, and a document event request that carries them.
 */
using System;

namespace Garvelin.Audit.Contracts.Models
{
    /// <summary>
    /// Each of the three system request classes implements this, so these four values can be set
    /// the same way on any of them.
    /// </summary>
    public interface ISystemParameters
    {
        Guid OrganisationId { get; set; }
        Guid? OperationId { get; set; }
        Guid UserId { get; set; }
        string UserName { get; set; }
    }

    public class SystemCreateDocumentEventRequest : CreateDocumentEventRequest, ISystemParameters
    {
        public Guid OrganisationId { get; set; }

        public Guid? OperationId { get; set; }

        public Guid UserId { get; set; }

        public string UserName { get; set; } = string.Empty;
    }
}
