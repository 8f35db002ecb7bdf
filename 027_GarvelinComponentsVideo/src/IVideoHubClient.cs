/*
 * Declares the callbacks a video hub pushes to its clients: broadcast messages, location and mode
 * changes, session lifecycle and naming, video deletion and arrival, time-sync replies and stream
 * events.
 */
using System;
using System.Threading.Tasks;

namespace Garvelin.Components.Video
{
	public interface IVideoHubClient
	{
		Task BroadcastMessage(string name, string message);
		Task LocationUpdate(Guid sessionId, CoordinatesDTO location, DateTime timestamp);
		Task CameraMode(Guid sessionId, CameraMode mode);
		Task LocationMode(Guid sessionId, LocationMode mode);
		Task SessionOpened(Guid sessionId);
		Task NewSession(string tcUserName, Guid sessionId);
		Task SessionClosed(Guid sessionId);
		Task SetSessionName(Guid sessionId, string name);
		Task VideoDeleted(Guid missionId, Guid sessionId, Guid videoId);
		Task NewLiveVideo(VideoInfoDTO video);
		Task TimeSync(long clientMilliseconds, long serverMilliseconds);
		Task StreamEvent(Guid sessionId, VideoHubStreamEvents eventType);
		/// <summary>
		/// This StreamEvent overload also carries the video part name, frame rate and first-frame
		/// timestamp.
		/// </summary>
		Task StreamEvent(Guid sessionId, VideoHubStreamEvents eventType, string videoPartName, float fps, long firstFrameTimestamp);
		Task NewVideo(string videoUrl, DateTime timestamp, Guid sessionId);
	}
}
