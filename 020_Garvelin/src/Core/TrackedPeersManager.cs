namespace Garvelin.Core
{
	using System;
	using System.Collections.Concurrent;
	using Garvelin.Components.Common;
	using Garvelin.Components.ThunderCloud.Client;
	using System.Runtime.CompilerServices;
	using Garvelin.iOS.Core;

	public delegate void CameraModeChangedDelegate(TrackedPeerInfo peer);

	public delegate void RefreshVideosDelegate();

	public delegate void NewVideoDelegate(string name, DateTime timestamp, TrackedPeerInfo peer);

	public delegate void NewLiveVideoDelegate(VideoInfo videoinfo);

	public delegate void StreamEventStartDelegate(TrackedPeerInfo peer, int mode);

	public delegate void RSVideoStatusChangedDelegate(RSVideoStatus status);

	/// <summary>
	/// Represents the forces enum listed in the ICS 
	/// </summary>
	public enum ForceType
	{ 
		UNKNOWN,
		CIVILIAN,
		ENEMY,
		FRIENDLY,
		NEUTRAL,
		NON_COMBAT,
		ANY
	}

	/// <summary>
	/// Represents the platform types enum listed in the ICS 
	/// </summary>
	public enum PlatformType
	{
		AIRCRAFT,
		EQUIPMENT,
		PERSONNEL,
		STANDALONE,
		VEHICLE,
		WEAPON,
		MILAN,
		/// <summary>
		/// Pinned at 99 so that new members added before it do not change its value.
		/// </summary>
		UNKNOWN = 99
	}

	public enum TriState
	{
		False = 0,
		True = 1,
		Indeterminate = 2
	}

	public enum DocumentStatus
	{
		Available = 0,
		Unavailable = 1,
		Downloading = 2,
		Uploading = 3,
		Deleted = 4,
		QueuedUpload = 5,
		QueuedDownload = 6,
		UploadFailed = 7,
		DownloadFailed = 8,
		NotUploaded = 9,
		OutOfDate = 10,
		TooBig = 11,
		Uploaded = 12,
		Renaming = 13,
		Moving = 14,
		QueuedDelete = 15,
		Deleting = 16,
		UnpackFailed = 17,
		/// <summary>
		/// Not known yet (a local file the server list has not been matched with).
		/// </summary>
		Unknown = 18
	}

	public interface IRSVideoSender
	{
		void Start();
		void Stop();
		Action OnClosed { get; set; }
		bool InitOK { get; } 
	}

	public enum TrackedPeerType
	{
		Panda,
		/// <summary>
		/// Kept in place so the values of later members stay the same.
		/// </summary>
		[Obsolete("Not Used")]
		G4S,
		GarvelinTracker,
		SierraTracker,
		RSVideo, // not truly a peer; just in the list to get some display
		/// <summary>
		/// The user's own position when sent from a ship.
		/// </summary>
		Ship
	}

    public enum AnnotationBrush
    {
        Standard
    }

    public enum MapAnnotationBrush
	{
		Standard
	}

	public enum RSVideoStatus
	{
		Unknown,
		Connecting,
		Connected,
		Disconnected,
		Error
	}
}
