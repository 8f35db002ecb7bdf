/*
 * Starts and stops a video stream for an asset within a group, each call returning a string.
 */
namespace Renmeza.ServiceInterface
{
    public interface ITalnotixVideoManager
    {
        string StartVideoStream(string assetId, string displayName, int groupId, string groupName);

        string StopVideoStream(string assetId, string displayName, int groupId, string groupName);
    }
}
