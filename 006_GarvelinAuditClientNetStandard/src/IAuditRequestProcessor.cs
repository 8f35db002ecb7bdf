/*
 * Attempts to send one entry or event and reports the outcome as a RequestSendResult.
 */
using System.Threading.Tasks;
using Garvelin.Audit.Client.NetStandard.State;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard;

public interface IAuditRequestProcessor
{
    Task<RequestSendResult> TrySendEntryRequest(CreateAuditEntryRequest auditEntry);
    Task<RequestSendResult> TrySendEventRequest(CreateAuditEventRequest auditEvent);
}
