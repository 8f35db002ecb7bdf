namespace Garvelin.ThunderCloud.Client
{
	/// <summary>
	/// Requires member to implement PlayerStatusUpdated method
	/// </summary>
	public interface IPlayerStatusUpdateReceiver
	{
		/// <summary>
		/// When location an associated peer is updated, PlayerStatusUpdated will be called with the updated data.
		/// </summary>
		void PlayerStatusUpdated(int id, double latitude, double longitude, float altitude, float heading, float speedMetresPerSecond, byte battleStatus, byte contamination, byte instrumentation);

		/// <summary>
		/// A peer is to be removed, this method is called with the id of the peer to remove.
		/// </summary>
		/// <param name="id">The id of the peer to remove.</param>
		void PlayerDisconnected(int id);
		
	}
}
