namespace PRITEDEX.Freedom.Settings
{
    /// <summary>
    /// The symbol drawn for the own aircraft on the map.
    /// </summary>
    public enum AircraftSymbolType
    {
        BlueArrow
    }
}
