/*
 * Enumerations for rubberband snapping behaviour and for a choice of short distances.
 */
namespace PRITEDEX.Freedom.Domain
{

    public enum Rubberband
    {

        SnapToDestination     = 1,
                Off = 0,                
                SnapToNextWaypoint = 3
    }

    public enum ShortDistance
    {

        /// <summary>
        /// Each value is its name's multiple of 1852, so OneAndAHalf is 1.5 × 1852 = 2778.
        /// </summary>
        Half          = 926,
        One           = 1852,
        OneAndAHalf   = 2778,
        Two           = 3704,
        TwoAndAHalf   = 4630
    }


}
