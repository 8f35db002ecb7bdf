namespace PRITEDEX.Freedom.Settings
{
    /// <summary>
    /// Whether range rings are drawn round the own position.
    /// </summary>
    public enum DistanceRing
    {
        No
    }
}
