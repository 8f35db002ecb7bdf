/*
 * Two tracker peer types override the base timeouts: 150 s inactive, or 600 s inactive and 1200 s
 * dead.
 */
namespace Garvelin.iOS.Core
{
	public class GarvelinTrackerPeerInfo : TrackerTrackedPeerInfo
	{
		public GarvelinTrackerPeerInfo(int id) : base(id)
		{
			this.InactiveTimeout = 150;
		}
	}

	public class SierraTrackerPeerInfo : TrackerTrackedPeerInfo
	{
		public SierraTrackerPeerInfo(int id) : base(id)
		{
			this.InactiveTimeout = 600;
			this.DeadTimeout = 1200;
		}
	}
}
