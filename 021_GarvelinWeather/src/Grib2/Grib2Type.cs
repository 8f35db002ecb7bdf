namespace Garvelin.Weather.Grib2
{
    /// <summary>
    /// Discipline of a GRIB2 message (code table 0.0), the byte after the two reserved bytes of the
    /// indicator section.
    /// </summary>
    public enum Grib2Type : byte
    {
        Meteorological = 0
    }
}
