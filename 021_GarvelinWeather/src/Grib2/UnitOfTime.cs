namespace Garvelin.Weather.Grib2
{
    /// <summary>Indicator of unit of time range (code table 4.4); one byte.</summary>
    public enum UnitOfTime : byte
    {
        Minute = 0,
        Hour = 1,
        Day = 2
    }
}
