/*
 * Eight compass points, each valued as its bearing in degrees clockwise from North.
 */
namespace Garvelin.Components.Common
{
    public enum CompassPoint
    {
        North = 0,
        NorthEast = 45,
        East = 90,
        SouthEast = 135,
        South = 180,
        SouthWest = 225,
        West = 270,
        NorthWest = 315
    }
}
