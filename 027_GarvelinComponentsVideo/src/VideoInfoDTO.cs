using System;
using System.Collections.Generic;

namespace Garvelin.Components.Video
{
    /// <summary>
    /// A live video announced by the hub (IVideoHubClient.NewLiveVideo); the app turns it into its
    /// VideoInfo model.
    /// </summary>
    public class VideoInfoDTO
    {
        public Guid Id { get; set; }
        public Guid SessionId { get; set; }
        public DateTime Timestamp { get; set; }
        public int Length { get; set; }
        public string Name { get; set; }
        public string Poster { get; set; }
        public int Type { get; set; }
        public List<VideoFileDTO> VideoTypes { get; set; }
    }
}
