namespace Garvelin.iOS.UI
{
    /// <summary>
    /// Where an NBC mission stands (NbcMission.Status), in the order of the NBC filters: deleted,
    /// planned (incoming, drawn dashed), active, completed.
    /// </summary>
    public enum ENbcStatus
    {
        Deleted = 0,
        Incoming = 1,
        Active = 2,
        Completed = 3
    }
}
