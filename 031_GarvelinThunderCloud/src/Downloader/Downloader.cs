using System;
using System.Net;
using Garvelin.Core;

namespace Garvelin.ThunderCloud.Downloader
{
	/// <summary>
	/// A resumable HTTP download. StartPoint and EndPoint select the byte range to fetch, and take
	/// effect only when IsRangeSupported is true.
	/// </summary>
	public interface IDownloader
	{
		/// <summary>
		/// Url Of Requested Resource
		/// </summary>
		Uri Url { get; }
		/// <summary>
		/// Path Of Downloaded File
		/// Set Delete file if already exists
		/// </summary>
		string DownloadPath { get;set; }
		/// <summary>
		/// Total Size Of Requested Resource
		/// </summary>
		long TotalSize { get; set; }
		/// <summary>
		/// Credentials Of Server If Required
		/// </summary>
		ICredentials Credentials { get; set; }
		/// <summary>
		/// If There was a proxy set otherwise null
		/// </summary>
		IWebProxy Proxy { get; set; }
		/// <summary>
		/// Get Or Set Is Range Supported
		/// </summary>
		bool IsRangeSupported { get;set; }
		/// <summary>
		/// Start Range Of Data on Server
		/// </summary>
		long StartPoint { get;set; }
		/// <summary>
		/// End Range Of data on Server
		/// </summary>
		long EndPoint { get;set; }
		/// <summary>
		/// Total Size Of Downloaded File
		/// </summary>
		long DownloadedSize { get; }
		/// <summary>
		/// Size To download Per Buffer That Returned From Server
		/// </summary>
		int CachedSize { get; }
		/// <summary>
		/// Discover status of downloading resource
		/// Set this property to false when Status is Completed for getting fresh data
		/// The result of completed status is 304
		/// </summary>
		bool HasChecked { get; set; }
        /// <summary>
        /// Status of Downloader
        /// </summary>
        DownloadStatus Status { get; }
        /// <summary>
        /// Readable text that goes with Status.
        /// </summary>
        string StatusText { get; }
		/// <summary>
		/// Total Used Time From Start Of Downloading
		/// this Property Measure By Seconds
		/// </summary>
		TimeSpan TotalUsedTime { get; }
        /// <summary>
        /// Detail Information About Size Of Received Buffer
        /// </summary>
        int BufferSize { get; set; }
        /// <summary>
        /// After Currnet Received Buffer Count PropertyChanged Will Be Raised
        /// </summary>
        int BufferCountPerNotification { get; set; }
        /// <summary>
        /// Size for cached buffer size in MB
        /// After that size amount of data writes on specified stream and reset cached
        /// </summary>
        int MaxCacheSize { get; set; }
		
		/// <summary>
		/// Raised once when the download finishes.
		/// </summary>
		event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;
		/// <summary>
		/// Raised after every BufferCountPerNotification buffers have been received.
		/// </summary>
		event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
		/// <summary>
		/// Raised each time Status changes.
		/// </summary>
		event EventHandler StatusChanged;
		
        /// <summary>
        /// Checks the URL before downloading, and its result is given back as a string.
        /// </summary>
        System.Threading.Tasks.Task<string> CheckUrl();
        /// <summary>
        /// Starts downloading into targetPath without blocking the caller.
        /// </summary>
        void BeginDownload(string targetPath);
        /// <summary>
        /// Downloads synchronously.
        /// </summary>
        void Download();
		void Pause();
		void Resume();
		/// <summary>
		/// Resumes without blocking the caller.
		/// </summary>
		void BeginResume();
		void Cancel();
	}
	/// <summary>
	/// Pausing and Cancelling are in-between states that end in Paused and Cancelled.
	/// </summary>
	public enum DownloadStatus
	{
		Initialized,
		Waiting,
		Downloading,
		Pausing,
		Paused,
		Cancelling,
		Cancelled,
		Completed
	}
}
