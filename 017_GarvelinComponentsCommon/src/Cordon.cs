namespace Garvelin.Components.Common
{
    // basically a view into Planning Cordons for custodian paths and in-field Logbook cordons
    public class Cordon
    {
        public string Name { get; set; }
        /// <summary>
        /// No unit is defined by this class.
        /// </summary>
        public float Radius { get; set; }
        public bool UseAsGeofence { get; set; } // some cordons, e.g. logbook loction, should never be used as a geofence
        public bool IsFilled { get; set; }
        /// <summary>
        /// Default fill is white with alpha 0x7f (127), roughly half transparent.
        /// </summary>
        public ObbetixColour FillColour { get; set; } = new ObbetixColour() { RgbaValue = 0xffffff7f };
    }
}
