namespace Garvelin.Core
{
	/// <summary>
	/// An RS video source in the peer list (TrackedPeerType.RSVideo): not truly a peer, it is
	/// listed so that its position can be shown.
	/// </summary>
	public class RSTrackedPeerInfo : TrackedPeerInfo
	{
		public RSTrackedPeerInfo(int id) : base(id)
		{
		}
	}
}
