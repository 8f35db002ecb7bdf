/*
 * Exposes two read-only string identifiers, MissionID and OwnSessionID.
 */
namespace Garvelin.Components.Video
{
    public interface IRSVideoManager
    {
        string MissionID { get; }
        string OwnSessionID { get; }
    }
}
