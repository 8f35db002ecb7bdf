using System.Collections.Generic;
using Garvelin.Components.Video;

namespace Garvelin.Core
{
    /// <summary>
    /// The program's one video manager: the video mission it takes part in, its own session there,
    /// and the georeferenced video frames the map draws. Nothing in the desktop program joins a
    /// video mission or receives frames (no IRSVideoSender exists), so the ids stay null and there
    /// are no frames to draw.
    /// </summary>
    public class RSVideoManager : IRSVideoManager
    {
        public static RSVideoManager Instance { get; } = new RSVideoManager();

        private RSVideoManager()
        {
        }

        public string MissionID { get; }

        public string OwnSessionID { get; }

        /// <summary>
        /// Read by the map engine each time it draws.
        /// </summary>
        public IEnumerable<GeorefVideoImage> GeorefImage { get; } = new List<GeorefVideoImage>();
    }
}
