/*
 * A single shared tracker keeps peers keyed by player id, guarded by lock(this), and feeds them
 * from two sources. ORBAT player changes from OrbatManager add or rename peers. Live status
 * callbacks come from the TorvavanPeerUpdater built in Setup, which is handed this tracker as its
 * IPlayerStatusUpdateReceiver. A full ORBAT download marks every peer orphaned, player changes
 * clear the mark, and peers still marked are dropped. Setup must run before anything that touches
 * the updater, and events are raised only after the lock is released.
 */
using System;
using System.Collections.Generic;
using Garvelin.Common;
using Garvelin.ThunderCloud.Client;
using Garvelin.ThunderCloud.LiveComms;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Garvelin.Components.Common;

namespace Garvelin.Core
{
	// the tracker's events carry Garvelin.Common's EventArgs<T>, as PeerTracker's do (LiveComms has one too)
	using Garvelin.Common;

	public class TorvavanPeerTracker : IPlayerStatusUpdateReceiver
	{
		/// <summary>
		/// Built during static initialisation, so the constructor's UIContext.Actx service lookup
		/// happens when the class is first used.
		/// </summary>
		public static readonly TorvavanPeerTracker Instance = new TorvavanPeerTracker();

		public event EventHandler<EventArgs<TrackedPeerInfo>> LocationsUpdated;
		public event EventHandler<EventArgs<TrackedPeerInfo>> PeerWasRemoved;
		public event EventHandler<EventArgs<TrackedPeerInfo>> PeerConnecting;

		/// <summary>
		/// Null until Setup assigns it; Reconnect, Disconnect, ConnectionActive, SendInit and an
		/// online DownloadOrbat with ORBAT enabled all dereference it.
		/// </summary>
		private TorvavanPeerUpdater _torvavanPeerUpdater;
		private readonly IThunderCloudService _thunderCloudService;
		/// <summary>
		/// Guarded by lock(this).
		/// </summary>
		private readonly IDictionary<int, TrackedPeerInfo> _trackedPeers;

		private TorvavanPeerTracker()
		{
			_thunderCloudService = UIContext.Actx.GetService<IThunderCloudService>();
			_trackedPeers = new Dictionary<int, TrackedPeerInfo>();
		}

		/// <summary>
		/// The updater is assigned before the event wiring and the two initial downloads because
		/// DownloadOrbat uses it.
		/// </summary>
		public void Setup(int thunderCloudUserId)
		{
			Console.WriteLine("TorvavanPeerTracker:Setup");
			_torvavanPeerUpdater = new TorvavanPeerUpdater(SettingsManager.LiveServicesServerIp, SettingsManager.AwesPort, this, thunderCloudUserId);
			OrbatManager.Instance.OrbatChanged += HandleOrbatChanged;
            OrbatManager.Instance.OrbatReset += HandleOrbatReset;
			_torvavanPeerUpdater.OrbatAvailable += (s, e) => DownloadOrbat();
			_torvavanPeerUpdater.PacketReceived += (s, e) => OrbatManager.Instance.ProcessPacket(e.Value);
			DownloadOrbat();
			DownloadSituationalAwareness();
		}

		/// <summary>
		/// Empties the peer set without raising PeerWasRemoved for the discarded peers.
		/// </summary>
		void HandleOrbatReset (object sender, EventArgs e)
		{
			Console.WriteLine("HandleOrbatReset");
			lock (this)
			{
				_trackedPeers.Clear();
			}
		}

		/// <summary>
		/// Does nothing when offline or when ORBAT is disabled; otherwise it pauses the updater and
		/// saves filters before the async fetch, and both the error and success paths set
		/// AllowUpdates back to true.
		/// </summary>
		public void DownloadOrbat()
		{
			if (!Reachability2.Instance.IsInternetAvailable())
				return;

			if (OrbatManager.Instance.Enabled)
			{
				_torvavanPeerUpdater.AllowUpdates = false;
				OrbatManager.Instance.SavePlayerFilters();
				OrbatManager.Instance.SaveSituationalAwarenessFilters();

				_thunderCloudService.GetOrbatAsync(response => 
					{
						if (response.Error != null)
						{
							Logging.Instance.LogInformation("DownloadOrbat() - Problem reading orbat: " + response.Error);
                            _torvavanPeerUpdater.AllowUpdates = true;
							return;
						}

						Console.WriteLine("DownloadOrbat - ORBAT received");						
						Console.WriteLine("Current tracked peer count {0}", _trackedPeers.Count);

						// Mark step: with peers 5 and 9 tracked and player changes reaching
						// HandleOrbatChanged only for 5, peer 9 keeps Orphaned set and
						// RemoveAllOrphanedPeers drops it.
						SetAllPeersAsOrphans();

						Console.WriteLine("{0} Groups received", response.Orbat.Groups.Count);
						foreach (Garvelin.Components.ThunderCloud.Client.OrbatGroup orbatGroup in response.Orbat.Groups)
						{
							var group = OrbatManager.Instance.GroupFromData(orbatGroup);
							OrbatManager.Instance.UpdateGroup(group);
						}

						Console.WriteLine("{0} Players received", response.Orbat.Players.Count);
						foreach (Garvelin.Components.ThunderCloud.Client.OrbatPlayer orbatPlayer in response.Orbat.Players)
						{							
							var player = OrbatManager.Instance.PlayerFromData(orbatPlayer);
							OrbatManager.Instance.UpdatePlayer(player);
						}

						Console.WriteLine("Updated all players");

						RemoveAllOrphanedPeers();
						OrbatManager.Instance.RestorePlayerFilters();
						OrbatManager.Instance.RestoreSituationalAwarenessFilters();

						_torvavanPeerUpdater.AllowUpdates = true;

						OrbatManager.Instance.RaiseOrbatReceived();

					});
			}
			else
			{
				Console.WriteLine("Orbat is disabled");
			}
		}

		void SetAllPeersAsOrphans()
		{
			Console.WriteLine("Peer count: {0}", _trackedPeers.Count);

			lock (this)
			{
				foreach (TrackedPeerInfo peer in _trackedPeers.Values)
				{
					peer.Orphaned = true;
				}
			}
		}

		/// <summary>
		/// Ids are gathered first because a Dictionary cannot be changed while its Values are
		/// enumerated; unlike RemovePeer, no PeerWasRemoved is raised here.
		/// </summary>
		void RemoveAllOrphanedPeers()
		{
			var peersToRemove = new List<int>();

			lock (this)
			{
				foreach (TrackedPeerInfo peer in _trackedPeers.Values)
				{
					if (peer.Orphaned)
						peersToRemove.Add(peer.Id);
				}

				Console.WriteLine("{0} peers to remove", peersToRemove.Count);

				foreach (var id in peersToRemove)
				{
					Console.WriteLine("Removing Peer ID {0}", id);
					_trackedPeers.Remove(id);
				}
			}

		}


		/// <summary>
		/// Only player changes matter here. A known peer is renamed and loses its orphan flag while
		/// keeping its old Tag; an unknown one is added with a 90 inactivity timeout and the player
		/// data as Tag.
		/// </summary>
		private void HandleOrbatChanged(object sender, OrbatChangedEventArgs e)
		{

			if (e.PlayerChanged != null)
			{
				var playerData = e.PlayerChanged;

				lock (this)
				{

					if (_trackedPeers.ContainsKey(playerData.PuId))
					{
						_trackedPeers[playerData.PuId].Username = FormatPeerName(playerData);
						_trackedPeers[playerData.PuId].Orphaned = false;
					}
					else
					{
						_trackedPeers.Add(playerData.PuId, new TrackedPeerInfo(playerData.PuId)
							{ InactiveTimeout = 90, Tag = playerData });

						_trackedPeers[playerData.PuId].Username = FormatPeerName(playerData);
					}
				}

			}

		}

		/// <summary>
		/// With ShowOrbatDebugInfo on, the id is padded to four digits: callsign "Alpha" with PuId
		/// 42 gives "Alpha (0042)", an empty callsign gives "(0042)". Otherwise only the callsign
		/// shows, and null formats as an empty string.
		/// </summary>
		string FormatPeerName(OrbatPlayer player)
		{
			string result;

			if (SettingsManager.ShowOrbatDebugInfo)
			{
				if (string.IsNullOrEmpty(player.Callsign))
					result = string.Format("({0:0000})", player.PuId);
				else
					result = string.Format("{0} ({1:0000})", player.Callsign, player.PuId);
			}
			else
			{
				result = string.Format("{0}", player.Callsign);
			}
			return result;
		}

		/// <summary>
		/// Reapplies FormatPeerName so names follow the current ShowOrbatDebugInfo setting; peers
		/// whose player OrbatManager no longer returns keep their old name.
		/// </summary>
		public void RegeneratePeerNames()
		{
			lock (this)
			{
				foreach (TrackedPeerInfo peer in _trackedPeers.Values)
				{
					var player = OrbatManager.Instance.GetPlayer(peer.Id);
					if (player != null)
					{
						peer.Username = FormatPeerName(player);
					}
				}
			}
		}

		/// <summary>
		/// Situational data is cleared before the request, so a failed request leaves it empty
		/// until the next successful download.
		/// </summary>
		public void DownloadSituationalAwareness()
		{
			if (!Reachability2.Instance.IsInternetAvailable())
				return;

			if (OrbatManager.Instance.Enabled)
			{

				OrbatManager.Instance.ClearSituationalData();

				_thunderCloudService.GetSituationalDataAsync(response =>
				{
					if (response.Error != null)
					{
						Logging.Instance.LogInformation("DownloadSituationalAwareness() - Problem reading data: " + response.Error);
						return;
					}

					OrbatManager.Instance.SituationalData.Load(response.Situation);

				});
			}
			else
			{
				Console.WriteLine("Orbat is disabled");
			}
		}

		/// <summary>
		/// Returns null for an unknown id, so callers raise no events. A peer marked obsolete by
		/// PlayerDisconnected counts as connecting again once a non-null location arrives.
		/// </summary>
		private TrackedPeerInfo UpdatePeer(int id, Location location, float heading, float speedMetresPerSecond, 
		                                   string username, byte status, byte contamination, byte instrumentation)
		{
			TrackedPeerInfo updatedPeer = null;
			bool connecting = false;

			lock (this)
			{
				if (!_trackedPeers.ContainsKey(id))
				{
					Console.WriteLine("UpdatePeer - unknown peer id {0}, peer count = {1}", id, _trackedPeers.Count);
				}
				else
				{
					if (_trackedPeers[id].IsObsolete && location != null)
						connecting = true;

					updatedPeer = _trackedPeers[id];
					updatedPeer.UpdateLocation(location, heading, speedMetresPerSecond);

					var player = OrbatManager.Instance.GetPlayer(updatedPeer.Id);
					if (player != null)
					{
						// The final argument is true only when the instrumentation byte is 0.
						player.UpdateStatus(location, status, contamination, instrumentation == 0);
					}

				}
			}

			if (connecting && PeerConnecting != null)
			{
				PeerConnecting(this, new EventArgs<TrackedPeerInfo>(updatedPeer));
			}

			return updatedPeer;
		}

		/// <summary>
		/// Peers last updated over three minutes ago by local clock are collected under the lock,
		/// then removed one by one through RemovePeer so each raises PeerWasRemoved.
		/// </summary>
		private void RemoveExpiredPeers()
		{
			List<TrackedPeerInfo> expiredPeers = new List<TrackedPeerInfo>();
			lock (this)
			{
				foreach (TrackedPeerInfo trackedPeer in _trackedPeers.Values)
				{
					if ((DateTime.Now - trackedPeer.LastUpdateTime).TotalMinutes > 3)
					{
						expiredPeers.Add(trackedPeer);
					}
				}
			}
			foreach (TrackedPeerInfo trackedPeer in expiredPeers)
			{
				RemovePeer(trackedPeer.Id);
			}
		}

		private void RemovePeer(int id)
		{
			TrackedPeerInfo removedPeer = null;
			lock (this)
			{
				if (_trackedPeers.ContainsKey(id))
				{
					removedPeer = _trackedPeers[id];
					_trackedPeers.Remove(id);
				}
			}
			if (removedPeer != null && PeerWasRemoved != null)
			{
				PeerWasRemoved(this, new EventArgs<TrackedPeerInfo>(removedPeer));
			}
		}

		/// <summary>
		/// The list is new but holds the live peer objects, so later changes to a peer show
		/// through; the capacity is only a size hint.
		/// </summary>
		public IList<TrackedPeerInfo> GetSnapshot()
		{
			IList<TrackedPeerInfo> peers = new List<TrackedPeerInfo>(_trackedPeers.Count);
			lock (this)
			{
				foreach (TrackedPeerInfo trackedPeer in _trackedPeers.Values)
				{
					peers.Add(trackedPeer);
				}
			}
			return peers;
		}

		#region IPlayerStatusUpdateReceiver implementation

		/// <summary>
		/// LocationsUpdated is raised only when the id belongs to a tracked peer.
		/// </summary>
		public void PlayerStatusUpdated (int id, double latitude, double longitude, float altitude, 
		                                 float heading, float speedMetresPerSecond, byte status, byte contamination, byte instrumentation)
		{
			TrackedPeerInfo updatedPeer = UpdatePeer(id, new Location(latitude, longitude, altitude), heading, speedMetresPerSecond, null, 
			                                         status, contamination, instrumentation);
			if (updatedPeer != null && LocationsUpdated != null)
			{
				LocationsUpdated(this, new EventArgs<TrackedPeerInfo>(updatedPeer));
			}
		}

		/// <summary>
		/// The peer stays in the dictionary, only flagged obsolete, yet PeerWasRemoved is raised;
		/// its next location update then triggers PeerConnecting in UpdatePeer.
		/// </summary>
		public void PlayerDisconnected(int id)
		{
			TrackedPeerInfo peer = null;
			lock (this)
			{
				if (_trackedPeers.ContainsKey(id))
				{
					peer = _trackedPeers[id];
				}
			}
			if (peer != null)
			{
				peer.IsObsolete = true;
				if (PeerWasRemoved != null)
				{
					PeerWasRemoved(this, new EventArgs<TrackedPeerInfo>(peer));
				}
			}
		}

		#endregion

		/// <summary>
		/// These connection calls pass straight to the updater built in Setup.
		/// </summary>
		public void Reconnect()
		{
			_torvavanPeerUpdater.Reconnect();
		}

		public void Disconnect()
		{
			_torvavanPeerUpdater.Disconnect();
		}

		public bool ConnectionActive()
		{
			return _torvavanPeerUpdater.ConnectionActive();
		}

		/// <summary>
		/// Matches on each peer's Id by scanning the values rather than by key, returning null when
		/// none matches.
		/// </summary>
		public TrackedPeerInfo GetPeer(int id)
		{
			TrackedPeerInfo trackedPeerInfo = null;
			lock (this)
			{
				foreach (TrackedPeerInfo peerInfo in _trackedPeers.Values)
				{
					if (peerInfo.Id == id)
					{
						trackedPeerInfo = peerInfo;
						break;
					}
				}
			}

			return trackedPeerInfo;
		}

		public void SendInit()
		{
			_torvavanPeerUpdater.SendInit();
		}

	}

}
