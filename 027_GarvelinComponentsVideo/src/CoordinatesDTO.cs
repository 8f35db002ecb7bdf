namespace Garvelin.Components.Video
{
    /// <summary>
    /// A position sent to the video hub (IVideoHub.SendLocation) and pushed back to clients
    /// (IVideoHubClient.LocationUpdate). No client code reads its fields.
    /// </summary>
    public class CoordinatesDTO
    {
    }
}
