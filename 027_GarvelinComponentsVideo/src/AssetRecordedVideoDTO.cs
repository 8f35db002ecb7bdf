namespace Garvelin.Components.Video
{
    /// <summary>
    /// One recorded video of an asset as the video service lists it
    /// (IVideoService.GetVideoRecordings). No client code reads its fields.
    /// </summary>
    public class AssetRecordedVideoDTO
    {
    }
}
