/*
 * Two flags enums whose Default members combine other bits.
 */
namespace Garvelin.Components.Common
{
	using System;

	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Default = Access | Assign | Instantiated = 1 | 2 | 4 = 7.
		/// </summary>
		Default = Access | Assign | Instantiated,

		Access = 1,

		Assign = 1 << 1,

		Instantiated = 1 << 2
	}

	[Flags]
	public enum ImplicitUseTargetFlags
	{
		Default = Itself,

		Itself = 1,

		Members = 1 << 1,

		/// <summary>
		/// WithMembers = 1 | 2 = 3, while Default equals Itself, which is 1.
		/// </summary>
		WithMembers = Itself | Members
	}
}
