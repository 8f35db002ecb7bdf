namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	/// <summary>
	/// Represents the overall state of a subscription category.
	/// </summary>
	public enum SubscriptionStatus
	{
		/// <summary>
		/// No files from the subscription are on disk.
		/// </summary>
		NotInstalled,

		/// <summary>
		/// All current files from the subscription are on disk.
		/// </summary>
		Installed,

		/// <summary>
		/// Some, but not all, files are on disk.
		/// </summary>
		Partial,

		/// <summary>
		/// One or more files out of date.
		/// </summary>
		OutOfDate,

		/// <summary>
		/// Files are not supported.
		/// </summary>
		Unsupported
	}
}
