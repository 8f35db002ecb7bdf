using System.Linq;
using Garvelin.Core;

namespace Garvelin.iOS.Core
{
	public class TrackerTrackedPeerInfo : TrackedPeerInfo
	{
		public string DisplayName { get; set; }
		public TrackerTrackedPeerInfo(int id) : base(id)
		{
			//12 hour dead timeout before deleting from list
			DeadTimeout = 12 * 60 * 60;
		}
	}
}
