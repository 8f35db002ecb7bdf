/*
 * Saves and restores an AuditQueueState so that queued audit requests survive a restart.
 */
using System.Threading.Tasks;
using Garvelin.Audit.Client.NetStandard.State;

namespace Garvelin.Audit.Client.NetStandard;

public interface IPersistentAuditStore
{
    Task PersistAuditQueueState(AuditQueueState auditState);
    Task<AuditQueueState> LoadAuditQueueState();
}
