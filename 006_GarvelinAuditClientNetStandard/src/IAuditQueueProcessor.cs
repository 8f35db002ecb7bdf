/*
 * Drains the audit queue until the cancellation token is signalled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Audit.Client.NetStandard;

public interface IAuditQueueProcessor
{
    Task ProcessQueueAsync(CancellationToken cancellationToken);
}
