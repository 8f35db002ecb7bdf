using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;
using Feed = Garvelin.Components.ThunderCloud.Client.SubscriptionInfo.Feed;

namespace Garvelin.Components.ThunderCloud.Client
{
	/// <summary>
	/// Represents methods to download, extract ResFiles and generate Thunder Cloud API urls.
	/// </summary>
	public interface IThunderCloudDownloadManager
	{
		/// <summary>
		/// Occurs when a download begins.
		/// </summary>
		event EventHandler<DownloadEventArgs> DownloadBegan;

		/// <summary>
		/// Occurs when a download is completed.
		/// </summary>
		event EventHandler<DownloadEventArgs> DownloadCompleted;

		/// <summary>
		/// Occurs when a download has failed.
		/// </summary>
		event EventHandler<DownloadEventArgs> DownloadFailed;

		/// <summary>
		/// Occurs when a download is added to downloads queue on hold.
		/// </summary>
		event EventHandler<DownloadEventArgs> DownloadQueued;

		/// <summary>
		/// Occurs when a download is removed from downloads queue on hold.
		/// </summary>
		event EventHandler<DownloadEventArgs> DownloadDequeued;

		/// <summary>
		/// Gets or sets how many downloads can be running simultaneously.
		/// </summary>
		int MaxSimultaneousDownloads { get; set; }

		/// <summary>
		/// Gets a thread-safe list of all active downloads.
		/// </summary>
		IList<Download> ActiveDownloads { get; }

		/// <summary>
		/// Gets a thread-safe list of all queued downloads.
		/// </summary>
		IList<Download> QueuedDownloads { get; }

		/// <summary>
		/// Gets a thread-safe list of all active and queued downloads.
		/// </summary>
		IList<Download> ActiveAndQueuedDownloads { get; }

		/// <summary>
		/// Gets all the downloads (active and queued) of a given feed type.
		/// </summary>
		/// <param name="feedType">The type of feed for the downloads.</param>
		/// <returns>A list of downloads from the current download queue with the given feed type.</returns>
		IList<Download> GetActiveAndQueuedDownloads(FeedType feedType);

		/// <summary>
		/// Gets the signed url for a feed. Appends post params to the query string only when it's empty.
		/// </summary>
		/// <param name="userId">The id of the user initiating the download.</param>
		/// <param name="feedId">The id of the feed to download.</param>
		/// <param name="postParams">The post parameters to sent along with the request.</param>
		/// <returns>The complete download URL.</returns>
		string GetFeedDownloadUrl(int userId, int feedId, out NameValueCollection postParams);

		/// <summary>
		/// Builds a download URL for a feed addressed by name without a user id, for feeds open to
		/// anonymous use.
		/// </summary>
		string GetAnonymousFeedDownloadUrl(string feedName, out NameValueCollection postParams);

		/// <summary>
		/// Used to compare a file on disk with the checksum the service expects.
		/// </summary>
		string GetMd5HashFromFile(string path);

		/// <summary>
		/// Downloads all feeds in a given <see cref="SubscriptionInfo.Subscription"/>.
		/// </summary>
		/// <param name="userId">The id of the user initiating the download.</param>
		/// <param name="subscription">The user subscription containing the feeds to download.</param>
		/// <returns>A list of <see cref="Download"/> objects corresponding to each feed in the subscription.</returns>
		IList<Download> Download(int userId, Subscription subscription);

		/// <summary>
		/// Single-feed form of the subscription download; it returns one Download for the feed.
		/// </summary>
		Download Download(int userId, Feed feed);

		/// <summary>
		/// Stops the download, whether it is active or still queued.
		/// </summary>
		void CancelDownload(Download download);
	}
}
