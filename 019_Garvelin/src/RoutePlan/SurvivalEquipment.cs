using System;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of possible survival equipment avaliable.
    /// </summary>
    [Flags]
    public enum SurvivalEquipment
    {
        /// <summary>
        /// This is a bit-flag set, so several survival kits can be combined. For example, Polar |
        /// Maritime has the value 5.
        /// </summary>
        None     = 0,
        Polar    = 1,
        Desert   = 1 << 1,
        Maritime = 1 << 2,
        Jungle   = 1 << 3,
    }
}
