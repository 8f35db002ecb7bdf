namespace Garvelin.ThunderCloud.LiveComms.CommsPacket
{ 
    /// <summary>
    ///     The type of agent. The type of hazard being reported on.
    /// </summary>
    public enum NbcAgent
    {
        /// <summary>
        /// No explicit values, so members are numbered from zero in declaration order. Reordering
        /// them changes their numeric values.
        /// </summary>
        Nuclear,
        Biological,
        Chemical,
        Smoke
    }

    /// <summary>
    ///     The status of a mission.
    /// </summary>
    public enum NbcStatus
    {
        Deleted,
        Planned,
        Active,
        Completed
    }

    /// <summary>
    ///     The type of the contour being reported on.
    /// </summary>
    public enum NbcContourType
    {
        Inner,
        Middle,
        Outer
    }
}
