/*
 * One runway detail: its id, owning runway id, location and a float bearing.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public interface IRunwayDetail
    {
        string RunwayDetailId { get; }
        int RunwayId { get; }
        Location Location { get; }
        float Bearing { get; }
    }
}
