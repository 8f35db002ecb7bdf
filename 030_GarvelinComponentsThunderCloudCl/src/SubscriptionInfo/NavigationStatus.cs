namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	/// <summary>
	/// Represents a user's navigation subscription status.
	/// </summary>
	public enum NavigationStatus
	{
		/// <summary>
		/// Values 0 to 2 in the order declared; None is the default.
		/// </summary>
		None, Trial, Full
	}
}
