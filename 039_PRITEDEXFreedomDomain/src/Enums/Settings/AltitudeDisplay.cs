/*
 * Two choices for leg overlays: heading or track, and distance, time or duration.
 */
namespace PRITEDEX.Freedom.Domain.Enums.Settings
{

    public enum LegOverlayType1
    {

        Heading       = 1,
        /// <summary>
        /// Track is 0, so it is the default.
        /// </summary>
        Track         = 0
    }
    public enum LegOverlayType2
    {

        Distance      = 0,
        Time          = 1,
        Duration      = 2
    }
}
