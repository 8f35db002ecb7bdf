namespace Garvelin.Components.Video
{
    /// <summary>
    /// One stored position of a video session, as IVideoHub.GetLocations returns them. No
    /// client code reads its fields.
    /// </summary>
    public class LocationInfoDTO
    {
    }
}
