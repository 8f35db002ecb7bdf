namespace Garvelin.Components.Video
{
    /// <summary>
    /// One page of a paged result from the video service (IVideoService.GetVideoRecordings). No
    /// client code reads its fields.
    /// </summary>
    /// <typeparam name="T">The type of the page content.</typeparam>
    public class PageableContentDTO<T>
    {
    }
}
