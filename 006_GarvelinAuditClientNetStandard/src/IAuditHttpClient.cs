/*
 * Sends single audit entry and event requests to the audit service asynchronously.
 */
using System.Threading.Tasks;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard;

public interface IAuditHttpClient
{
    Task PostAuditEntry(CreateAuditEntryRequest request);
    Task PostAuditEvent(CreateAuditEventRequest request);
}
