/*
 * Read-only view of a recorded video's metadata, including display strings derived from its
 * timestamp and duration.
 */
using System;

namespace Garvelin.Components.Video
{
    public interface IAssetRecordedVideo
    {
        Guid AssetId { get; }
        string ItemKey { get; }
        string DisplayName { get; }
        DateTime Timestamp { get; }
        long Duration { get; }
        string FormattedTimestamp { get; }
        string FormattedDuration { get; }
    }
}
