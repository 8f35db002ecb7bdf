using Garvelin.Components.ThunderCloud.Client.SubscriptionInfo;
using Feed = Garvelin.Components.ThunderCloud.Client.SubscriptionInfo.Feed;

namespace Garvelin.Components.ThunderCloud.Client
{
	/// <summary>
	/// Represents methods to manage demo chart feeds.
	/// </summary>
	public interface IThunderCloudDemoDataManager
	{
		/// <summary>
		/// Folder where demo chart feeds are stored, kept apart from subscribed charts.
		/// </summary>
		string DemoChartsDirectoryPath { get; }

		/// <summary>
		/// Decides whether a feed is handled as demo chart data rather than a normal subscription.
		/// </summary>
		bool IsDemoChartFeed(Feed feed);
		void AddFeed(Feed feed);
		/// <summary>
		/// Removes demo feeds that have expired, both from tracking and from storage.
		/// </summary>
		void DeleteExpiredFeeds();
	}
}
