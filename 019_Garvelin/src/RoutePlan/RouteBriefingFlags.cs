using System;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Details attributes of a <see cref="RouteBriefingLeg"/>.
    /// </summary>
    /// <remarks>Combine these flags for multiple attribute composition.</remarks>
    [Flags]
    public enum RouteBriefingFlags
    {
        /// <summary>
        /// The leg is a part of the briefing header.
        /// </summary>
        IsHeader = 1,
        /// <summary>
        /// The leg represents a hold (fuel wait) period.
        /// </summary>
        IsHold = 1 << 1,
        /// <summary>
        /// The leg represents time adjustment.
        /// </summary>
        TimeAdjusted = 1 << 2,
        /// <summary>
        /// The leg is considered a target (a marker)?
        /// </summary>
        IsTarget = 1 << 3,
        /// <summary>
        /// The leg is a part of the briefing footer.
        /// </summary>
        IsFooter = 1 << 4,
    }
}
