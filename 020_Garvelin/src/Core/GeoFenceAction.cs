namespace Garvelin.Core
{
	using System;

	/// <summary>
	/// Values are single bits, so both actions can be combined as 0x03.
	/// </summary>
	[Flags]
	public enum GeofenceAction
	{
		AudioAlert		= 0x01,
		MessageAlert	= 0x02
	}
}
