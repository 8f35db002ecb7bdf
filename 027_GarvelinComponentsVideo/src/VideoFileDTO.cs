namespace Garvelin.Components.Video
{
    /// <summary>
    /// One link to a live video (VideoInfoDTO.VideoTypes), with the media type of its content.
    /// </summary>
    public class VideoFileDTO
    {
        public string Mime { get; set; }
        public string Url { get; set; }
    }
}
