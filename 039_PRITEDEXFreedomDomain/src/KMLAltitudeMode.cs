/*
 * Byte-backed KML altitude modes; Absolute is 0 and so the default.
 */
namespace PRITEDEX.Freedom.Domain
{
    public enum KMLAltitudeMode : byte
    {
        Absolute = 0,
        ClampToGround = 1,
        RelativeToGround = 2
    }
}
