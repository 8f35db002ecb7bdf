namespace Garvelin.Core
{
	using System;

	/// <summary>
	/// Single bits, so entering and exiting together are 0x03.
	/// </summary>
	[Flags]
	public enum GeofenceTrigger
	{
		Entering		= 0x01,
		Exiting			= 0x02,
		/// <summary>
		/// No value set (a file that names none); the reader puts its default in place.
		/// </summary>
		ExplicitValueRequired	= 0x00
	}
}
