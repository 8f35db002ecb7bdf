/*
 * Move event request that also carries the organisation, optional operation, user id and user name
 * required by ISystemParameters.
 */
using System;

namespace Garvelin.Audit.Contracts.Models
{
    public class SystemCreateDocumentMoveEventRequest : CreateDocumentMoveEventRequest, ISystemParameters
    {
        public Guid OrganisationId { get; set; }

        public Guid? OperationId { get; set; }

        public Guid UserId { get; set; }

        public string UserName { get; set; } = string.Empty;
    }
}
