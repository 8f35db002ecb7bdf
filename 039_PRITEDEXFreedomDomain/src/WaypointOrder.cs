/*
 * The place of a waypoint: Start 0, Enroute 1, End 2.
 */
namespace PRITEDEX.Freedom.Domain
{

    public enum WaypointOrder
    {
                Start = 0, 
                Enroute = 1,
        End = 2
    }
}
