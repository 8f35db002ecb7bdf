namespace Garvelin.iOS.UI
{
    /// <summary>
    /// The shape of the area an indirect fire mission covers (IndirectFireElement.AreaType).
    /// </summary>
    public enum EIndirectFireType
    {
        Circle = 0,
        Box = 1,
        Line = 2
    }
}
