/*
 * Lists subscription categories with explicit numeric codes; EverythingElse is 0, between
 * AutoApplied at -1 and Aware at 30.
 */
namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	/// <summary>
	/// Represents a collection category.
	/// </summary>
	public enum SubscriptionType
	{
		NotReleased=-2, AutoApplied=-1, EverythingElse, Aware=30,
		FlightGuides=90, ChartPacks=100, FreeOrDemo=150, Required=180,
		VectorWorldPacks=190,GarvelinNavigationPacks=200
	}
}
