/*
 * Event data that carries one reachability status, fixed at construction and exposed read-only.
 */
using System;

public class ReachabilityEventArgs : EventArgs
{
    private readonly ReachabilityStatus _status;

    public ReachabilityStatus Status
    {
        get => _status;
    }

    public ReachabilityEventArgs(ReachabilityStatus status)
    {
        _status = status;
    }
}
