/*
 * Contract for reporting that a user read a file, identified by user, organisation, optional
 * operation, file id and path.
 */
using System;
using System.Threading.Tasks;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Components.Audit.Services
{
    public interface IAuditService
    {
        Task SendAuditEntryReadFile(
            Guid userId,
            Guid organisationId,
            Guid? operationId,
            Guid fileId,
            string filePath,
            EventSource eventSource,
            ActionType actionType);
    }
}
