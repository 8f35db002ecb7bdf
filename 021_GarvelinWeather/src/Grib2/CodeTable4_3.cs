namespace Garvelin.Weather.Grib2
{
    /// <summary>Type of generating process (code table 4.3); one byte.</summary>
    public enum CodeTable4_3 : byte
    {
        Analysis = 0,
        Initialization = 1,
        Forecast = 2
    }
}
