namespace PRITEDEX.Freedom.Projection
{
    /// <summary>
    /// The kind of an airspace; Unknown where the source gives none.
    /// </summary>
    public enum AirspaceType
    {
        Unknown = 0
    }
}
