namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// The class of an airspace. Each value is also the index of its bit in the
    /// DisplaySettings.ActiveAirspace mask (1 &lt;&lt; value), so values must stay below 32 and
    /// must not be renumbered.
    /// </summary>
    public enum AirspaceClass
    {
        A = 0,
        B = 1,
        C = 2,
        D = 3,
        E = 4,
        F = 5,
        G = 6,
        GliderSector = 7
    }
}
