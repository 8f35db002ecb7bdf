/*
 * Declares two feature enums whose members number up from zero in declaration order.
 */
namespace Garvelin.iOS.Settings
{
    public enum AppFeature
    {
        Default = 0,
        MapAnnotations,
        UserTracking,
        AirspaceToggleOff,
        GoogleMaps,
        Weather,
        Timeline,
        Disclaimer,
        FLARM,
        FlightPlanAndGAR,
        ScratchPad,
        MissionLogging,
        TerrainShading,
        MinimumSafeAltitude
    }

    public enum EnableFeature
    {
        Default = 0,
        ComplexFuelPlanning,
        AdvancedRoutePlanning,
        SarTab,
        ChecklistStylePdfBookmarkTabs,
        ShowDestinationButton,
        Flarm,
        FlarmAlertOverride,
        [System.Obsolete("Use EnableFeature.PitchMap instead.")]
        PitchMaps,
        /// <summary>
        /// The obsolete PitchMaps already gets 8 implicitly, and PitchMap is pinned to 8, so both
        /// names share one value. MapAnnotation continues at 9.
        /// </summary>
        PitchMap = 8,
        MapAnnotation,
        Printing,
        Survey,
        Demo,
        Drone,
        RSVideo,
        Bullseye,
        MinimumSafeAltitude,
        TerrainShading,
        Thales,
        WebFeed,
        AWES
    }
}
