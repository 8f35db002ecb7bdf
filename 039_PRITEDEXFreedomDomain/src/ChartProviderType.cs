namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// The archive format a chart series is stored in, written by name into its Info.xml.
    /// </summary>
    public enum ChartProviderType
    {
        MapFormatV1,
        Osm,
        ExploreAerialOSM
    }
}
