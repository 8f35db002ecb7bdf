/*
 * Outcome of one pass over the audit queue.
 */
namespace Garvelin.Audit.Client.NetStandard.State;

public enum QueueProcessResult
{
    Ok = 0,
    NoData,
    BackoffAndPersist
}
