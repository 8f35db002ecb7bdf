using System;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumartion of cominication and navigation equipment onboard the aircraft.
    /// </summary>
    [Flags]
    public enum ComNavEquipment
    {
        /// <summary>
        /// This is a bit-flag set, so each new member needs its own unused power of two. Standard
        /// takes bit 0 and None is 0.
        /// </summary>
        None = 0,
		Standard = 1,
        Dme    = 1 << 1,
        Adf    = 1 << 2,
        Gnss   = 1 << 3,
        HfRtf  = 1 << 4,
        Mls    = 1 << 5,
        Ils    = 1 << 6,
        Vor    = 1 << 7,
        UhfRtf = 1 << 8,
        VhfRtf = 1 << 9,
        Other  = 1 << 10,
    }
}
