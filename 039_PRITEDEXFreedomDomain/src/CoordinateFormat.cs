namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// The ways a coordinate can be written and read (see FormatService); stored by name in the
    /// unit settings.
    /// </summary>
    public enum CoordinateFormat
    {
        DecimalDegrees,
        DegreesMinutes,
        DegreesDecimalMinutes,
        DegreesMinutesSeconds,
        DegreesMinutesSeconds_2,
        ICAO_FPL,
        OSGB,
        IrishGrid,
        UTM,
        MGRS,
        Northing_Easting
    }
}
