namespace Garvelin.Core
{
    /// <summary>
    /// The kinds of item the search offers; stored as int in SettingsManager.ActiveSearchableItems,
    /// so the values must not be renumbered.
    /// </summary>
    public enum SearchFilterType
    {
        Airfield,
        Waypoint,
        NavAid,
        GradRing,
        POI,
        MOP,
        Feature,
        Geofence,
        UserData
    }
}
