/*
 * Stream events are numbered from one, so the default zero matches none of them.
 */
namespace Garvelin.Components.Video {
	public enum VideoHubStreamEvents {
		InProgress = 1,
		Stopped = 2,
		Started = 3,
		StartedGeoref = 4,
		StartedAsset = 5
	}
}
