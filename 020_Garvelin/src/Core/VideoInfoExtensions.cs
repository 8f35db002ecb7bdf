/*
 * Maps video DTOs to VideoInfo by copying fields one to one, with each file entry converted
 * through ToVideoFile; a null VideoTypes list stays null instead of becoming empty.
 */
using Garvelin.Components.Video;
using System.Linq;

namespace Garvelin.Core
{
    public static class VideoInfoExtensions
    {
        public static VideoInfo ToVideoInfo(this VideoInfoDTO dto) => new()
        {
            Session = dto.SessionId,
            Timestamp = dto.Timestamp,
            Length = dto.Length,
            ID = dto.Id,
            Name = dto.Name,
            Poster = dto.Poster,
            Type = dto.Type,
            VideoTypes = dto.VideoTypes?.Select(ToVideoFile).ToList()
        };

        private static VideoFile ToVideoFile(this VideoFileDTO dto) => new()
        {
            MIME = dto.Mime,
            URL = dto.Url
        };
    }
}
