namespace Garvelin.iOS.UI
{
    /// <summary>
    /// Where an indirect fire mission stands (IndirectFireElement.Status); status 3 removes the
    /// mission from the situational data.
    /// </summary>
    public enum EIndirectFireStatus
    {
        Planned = 0,
        Executing = 1,
        Completed = 2
    }
}
