/*
 * Declares the server calls of a video hub. They resolve mission and session Guids from external
 * or ThunderCloud ids, send location and camera or location modes, join and leave missions, rename
 * sessions, delete videos, sync time, start and stop streams, and read stored locations.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garvelin.Components.Video {
	public interface IVideoHub {
		Task Send(string name, string message);
		Guid GetMissionIDForExternal(string externalId);
		Guid GetMissionIdFromThunderCloudGroupId(int tcGroupId, string tcGroupName);

		Guid GetSessionIdFromThunderCloudUserId(
			Guid missionId,
			int tcGroupId,
			string tcGroupName,
			string customName
		);

		Guid GetSessionIDForExternal(Guid missionId, string externalId);
		Task SendLocation(Guid missionId, Guid sessionId, CoordinatesDTO location);
		Task CameraMode(Guid missionId, Guid sessionId, CameraMode mode);
		Task LocationMode(Guid missionId, Guid sessionId, LocationMode mode);
		/// <summary>
		/// The session id is nullable here, unlike the other per-session calls.
		/// </summary>
		Task JoinMission(Guid missionId, Guid? sessionId);
		Task LeaveMission(Guid missionId, Guid? sessionId);
		Task RenameSession(Guid missionId, Guid sessionId, string name);
		Task DeleteVideo(Guid missionId, Guid sessionId, Guid videoId);
		Task JoinGroup(Guid missionId, Guid sessionId);
		Task TimeSync(long time);
		/// <summary>
		/// The stream calls take the session id as a string rather than a Guid.
		/// </summary>
		Task<string> StartStream(Guid missionId, string sessionId, bool map);
		Task StopStream(Guid missionId, string sessionId);
		List<LocationInfoDTO> GetLocations(Guid missionId, Guid sessionId, double start, double stop);
	}
}
