namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// The data stores the program opens, one SQLite file each. The values run from 0 with no
    /// gaps: DatabaseConnector.CleanDatabases walks them by counting up from 0.
    /// </summary>
    public enum DataType
    {
        General = 0,
        User,
        Application,
        ADM,
        Airspace_Data,
        System,
        Desktop,
        Combined,
        Garvelin,
        DEVICE,
        VrcChartSource
    }
}
