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
		MessageAlert	= 0x02,
		/// <summary>
		/// No value set (a file that names none); the reader puts its default in place.
		/// </summary>
		ExplicitValueRequired	= 0x00
	}
}
