/*
 * Waypoint extension adding a waypoint name, an identity and an EffectiveFrom date.
 */
namespace Garvelin.Components.Common
{
    public interface IVisualReferencePoint : IWaypoint
    {
        string WaypointName { get; }
        string Identity { get; }
        System.DateTime EffectiveFrom { get; }
    }
}
