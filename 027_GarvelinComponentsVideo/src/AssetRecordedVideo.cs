/*
 * Holds one recorded video's metadata in settable properties. FormattedTimestamp and
 * FormattedDuration are recomputed on each read from Timestamp and Duration (in seconds).
 */
using System;
using System.Text;
using OBBETIX.Standard.RESTServices.DataTransferObjects;

namespace Garvelin.Components.Video
{
    internal class AssetRecordedVideo : IAssetRecordedVideo
    {
        public AssetRecordedVideo() { }

        public Guid AssetId { get; set; }
        public string ItemKey { get; set; }
        public string DisplayName { get; set; }
        public DateTime Timestamp { get; set; }
        public long Duration { get; set; }
        public string FormattedTimestamp { get { return GetFormattedTimestamp(); } }
        public string FormattedDuration { get { return GetFormattedDuration(); } }

        private string GetFormattedTimestamp()
        {
            // ToLocalTime treats a value of Unspecified kind as UTC, and this format drops
            // seconds.
            return Timestamp.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
        }

        // Transform video length in seconds to 1h 42m 36s
        private string GetFormattedDuration()
        {
            StringBuilder sb = new StringBuilder(16);
            long seconds = Duration;
            // Each unit is taken largest first by integer division, keeping the remainder: 6156
            // gives 1h, then 2556 gives 42m, then 36 gives "1h 42m 36s".
            if (seconds >= 3600)
            {
                sb.AppendFormat("{0}h", seconds / 3600);
                seconds %= 3600;
            }
            if (seconds >= 60)
            {
                sb.AppendFormat(" {0}m", seconds / 60);
                seconds %= 60;
            }
            // Under an hour the result starts with a space (125 gives " 2m 5s"). Zero or negative
            // gives an empty string.
            if (seconds > 0)
            {
                sb.AppendFormat(" {0}s", seconds);
            }
            return sb.ToString();
        }
    }
}
