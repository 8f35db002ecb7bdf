namespace Garvelin.Weather.Grib2
{
    /// <summary>Type of fixed surface (code table 4.5); one byte.</summary>
    public enum CodeTable4_5 : byte
    {
        GroundOrWaterSurface = 1,
        IsobaricSurface = 100,
        MeanSeaLevel = 101,
        SpecifiedHeightLevelAboveGround = 103,
        Missing = 255
    }
}
