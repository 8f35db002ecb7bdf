namespace Garvelin.Weather.Grib2
{
    /// <summary>
    /// Parameter category for the meteorological discipline (code table 4.1); one byte, so it can
    /// be overlaid on the product definition template.
    /// </summary>
    public enum CodeTable4_1 : byte
    {
        Temperature = 0,
        Moisture = 1,
        Momentum = 2,
        Mass = 3
    }
}
