using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Audit.Services
{
    public interface IAuditService
    {
        /// <summary>
        /// Queues the event instead of waiting for delivery, and logs failures instead of throwing.
        /// </summary>
        Task SendAuditEntryReadFile(string eventSource, Guid fileId, Guid fileRefId, string fileName, string filePath);
    }
}
