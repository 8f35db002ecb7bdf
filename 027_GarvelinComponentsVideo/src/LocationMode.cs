/*
 * Location availability states, each labelled by its Description attribute.
 */
using System.ComponentModel;

namespace Garvelin.Components.Video {
	public enum LocationMode {
		[Description("Unknown")]
		Unknown,

		[Description("Unavailable")]
		Unavailable,

		[Description("Blocked")]
		Blocked,

		[Description("OK")]
		OK
	}
}
