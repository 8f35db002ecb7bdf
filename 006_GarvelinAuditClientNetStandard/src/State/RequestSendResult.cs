/*
 * Outcome of attempting to send one audit request.
 */
namespace Garvelin.Audit.Client.NetStandard.State;

public enum RequestSendResult
{
    Ok = 0,
    ServerUnavailable,
    InvalidRequest,
    UnknownError
}
