namespace Garvelin.Weather.Taf {
    /// <summary>
    /// Cloud amount of one layer, from the three-letter prefix of a cloud group.
    /// </summary>
    public enum CloudCoverageType {
        SkyClear,
        Few,
        Scattered,
        Broken,
        Overcast
    }
}
