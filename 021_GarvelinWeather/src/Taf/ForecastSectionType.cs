namespace Garvelin.Weather.Taf {
    /// <summary>
    /// Kind of a forecast line; a line with no change indicator keeps the default, Initial.
    /// </summary>
    public enum ForecastSectionType {
        Initial,
        Becoming,
        Temporary,
        Probable
    }
}
