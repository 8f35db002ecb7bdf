namespace Garvelin.ThunderCloud.Client
{
	/// <summary>
	/// Requires member to implement PeerLocationUpdated method
	/// </summary>
	public interface IPeerLocationUpdateReceiver
	{
		/// <summary>
		/// When location an associated peer is updated, PeerLocationUpdated will be called with the LocationUpdateData received.
		/// </summary>
		void PeerLocationUpdated(LocationUpdateData data);
		/// <summary>
		/// Called with the id of a peer whose connection has ended.
		/// </summary>
		void PeerDisconnected(int id);
		
		/// <summary>
		/// When a peer is to be removed, this method is called with the id to remove.
		/// </summary>
		/// <param name="id">The id of the peer to remove.</param>
		void RemovePeer(int id);
	}
}
