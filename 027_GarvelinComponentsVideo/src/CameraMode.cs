/*
 * Camera recording and streaming states, each labelled by its Description attribute; Unknown comes
 * first, so it is the default value.
 */
using System.ComponentModel;

namespace Garvelin.Components.Video {
	public enum CameraMode {
		[Description("Unknown")]
		Unknown,

		[Description("Offline only, SD card")]
		OfflineOnly,

		[Description("Off, Record locally only (passthrough)")]
		StreamingCapable,

		[Description("On, Record, broadcast captions")]
		Streaming,

		[Description("On, Record, geo-referencing")]
		StreamingGeoRef
	}
}
