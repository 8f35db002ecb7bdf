using System;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of life jacket equipment.
    /// </summary>
    [Flags]
    public enum LifeJackets
    {
        /// <summary>
        /// This is a bit-flag set. For example, LifeJackets | Lights has the value 3.
        /// </summary>
        None        = 0,
        LifeJackets = 1,
        Lights      = 1 << 1,
        Fluorescein = 1 << 2,
        UhfRadios   = 1 << 3,
        VhfRadios   = 1 << 4,
    }
}
