namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	/// <summary>
	/// Represents the categories feeds of files are partitioned into.
	/// </summary>
	public enum FeedType
	{
		/// <summary>
		/// No member has value 4: Weather is set to 5, and the members after it continue from 6.
		/// </summary>
		SoftwareUpdate, Freedom, PostcodesSqlite, Chart, Weather = 5,
		Notams, Navigation, Terrain, Postcodes,         CustomDocument,
		/// <summary>
		/// Anonymous is 11. Stored or transmitted values depend on this order.
		/// </summary>
		UncategorisedFiles, Anonymous,       VectorFiles, Overlays, SubscriptionDocuments

	}
}
