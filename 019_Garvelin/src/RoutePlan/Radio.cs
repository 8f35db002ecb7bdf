using System;

namespace Garvelin.RoutePlan
{
	[Flags]
	public enum Radio
	{
        /// <summary>
        /// This is a bit-flag set, so Uhf | Vhf has the value 3.
        /// </summary>
        None = 0,
        // ReSharper disable InconsistentNaming
		Uhf  = 1,
        Vhf  = 1 << 1,
        Elt  = 1 << 2
        // ReSharper restore InconsistentNaming
	}
}
