namespace Garvelin.Weather.Taf {
    /// <summary>
    /// Intensity prefix of a weather group: '-' light, none moderate, '+' heavy.
    /// </summary>
    public enum PresentWeatherSeverity {
        Light,
        Moderate,
        Heavy
    }
}
