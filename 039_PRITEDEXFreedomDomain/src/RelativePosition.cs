/*
 * Relative position choices; the values are 0, 2 and 3, with no 1.
 */
namespace PRITEDEX.Freedom.Domain
{

    public enum RelativePosition
    {

        Airfields     = 0,
        Off           = 2,
        Holdpoints    = 3
    }
}
