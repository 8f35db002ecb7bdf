using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// A boundary point of an airspace or NOTAM area; a non-zero Radius makes it the centre of a
    /// circle or arc.
    /// </summary>
    public interface IAirspacePoint
    {
        double Radius { get; }
        Location Location { get; }
    }
}
