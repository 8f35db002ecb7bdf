namespace Garvelin.Core
{
    /// <summary>
    /// The tabs of the left side panel; stored as int in SettingsManager.ActiveLeftSideTabs, so the
    /// values must not be renumbered.
    /// </summary>
    public enum ActiveLeftSideTab
    {
        VehicleRelativeHeadsUpDisplay,
        MapAppsSettings,
        MapLayersSettings,
        RouteLayerSettings,
        RouteTimingsSettings,
        FlightLogData,
        RangeCircleSettings
    }
}
