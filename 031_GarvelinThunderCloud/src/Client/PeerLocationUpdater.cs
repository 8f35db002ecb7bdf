/*
 * Turns the shared network client into a live location channel. It sends the local position as
 * location packets and passes peer, tracker and modem position reports from the server to an
 * update receiver. Server commands about users who disconnected or were deleted become receiver
 * calls. A refused connection raises ConnectionRefused. The base client then stops reconnecting
 * until RequestConnection re-enables it and connects again.
 */
using System;

using Garvelin.Common;
using Garvelin.Core;

using Garvelin.ThunderCloud.Client.RealtimeServices;
using Garvelin.ThunderCloud.LiveComms;
using CommsPacket = Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.ThunderCloud.Client
{
	public class PeerLocationUpdater : ThunderCloudNetworkClient
	{
		/// <summary>
		/// Receives every decoded peer update and peer removal. It is assigned after the base
		/// constructor has already started connecting.
		/// </summary>
		protected readonly IPeerLocationUpdateReceiver _peerLocationUpdateReceiver;

		/// <summary>
		/// Raised from ProcessCommand on the thread that delivered the server's refusal.
		/// </summary>
		public event EventHandler ConnectionRefused;
		public override string Name { get { return "Location"; } }

		/// <summary>
		/// connectImmediately is left at its default of true, so the base constructor begins
		/// connecting before this body runs.
		/// </summary>
		public PeerLocationUpdater(string ip, int port, 
			bool isSsl, IPeerLocationUpdateReceiver peerLocationUpdateReceiver,
			int thunderCloudUserId)
			: base(thunderCloudUserId, ip, port, isSsl)
		{
			_peerLocationUpdateReceiver = peerLocationUpdateReceiver;
		}

		/// <summary>
		/// Forces an attempt to connect, also after the server refused the connection (which
		/// leaves the updater disabled and not reconnecting by itself).
		/// </summary>
		public void RequestConnection()
		{
			Enabled = true;
			Connect();
		}

		/// <summary>
		/// Location packets are not queued for acknowledgment by SendPacket. A fix sent while the
		/// connection is not ready is therefore dropped, not resent later.
		/// </summary>
		public void UpdateCurrentLocation(double latitude, double longitude, ushort altitude, float heading, float speedMetresPerSecond, byte colour)
		{
			try
			{
				// Altitude is sent only in the garveLin app scope and is zero otherwise; a
				// negative speed is sent as zero.
				var pkt = new LocationPacket(DateTime.UtcNow.Ticks, ThunderCloudUserId, (float)latitude, (float)longitude, Garvelin.Core.SettingsManager.AppScope == Garvelin.Components.Common.AppScope.Garvelin ? altitude : (ushort)0, heading, speedMetresPerSecond < 0 ? 0 : speedMetresPerSecond, colour);
				SendPacket(pkt);
			}
			catch (Exception ex)
			{
				Logging.Instance.LogError("PeerLocationUpdater.UpdateCurrentLocation", ex);
			}
		}

		/// <summary>
		/// The base class routes here every command except ping replies, disconnects and
		/// connection-established. ConnectionRefused arrives only after the base has turned off
		/// automatic reconnection.
		/// </summary>
		protected override void ProcessCommand(CommandPacket command)
		{
			if (command.Command == CommsPacket.Command.UserDisconnected)
			{
				_peerLocationUpdateReceiver.PeerDisconnected(command.UserId);
			}
			else if (command.Command == CommsPacket.Command.DeleteByUser)
			{
				// A deletion naming the locally configured user is ignored, so only other peers
				// are removed.
				if (command.UserId != SettingsManager.ThunderCloudUserId)
				{
					_peerLocationUpdateReceiver.RemovePeer(command.UserId);
				}
			}
			else if (command.Command == CommsPacket.Command.ConnectionRefused) 
			{
				if (ConnectionRefused != null)
				{
					ConnectionRefused(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// data is the whole received packet, including its leading type byte. Packet types not
		/// listed below are ignored.
		/// </summary>
		protected override void ProcessMessage(CommsPacket.PacketType packetType, byte[] data)
		{
			switch (packetType)
			{
				case CommsPacket.PacketType.Location:
					var peer = LocationPacket.FromBytes(data);

					// A NaN heading is only logged, and the update is still forwarded with it.
					if (Double.IsNaN(peer.Heading))
					{
						Logging.Instance.LogError("!!! LocationPacket.heading is NaN for user " + peer.UserId);
					}

					// Altitude is narrowed to short here. Location2 packets below do the same.
					var peerUpdate = new PeerUpdateData(peer.UserId, peer.Latitude, peer.Longitude, (short)peer.Altitude, peer.Heading, peer.SpeedMetresPerSecond, peer.Colour);
					_peerLocationUpdateReceiver.PeerLocationUpdated( peerUpdate);
					break;
				case CommsPacket.PacketType.GarvelinTrackerLocation:
					var trackerPeer = GarvelinTrackerLocationPacket.FromBytes(data);
                    // The tracker's IMEI, trimmed, becomes the update's Name.
                    var imei = trackerPeer.IMEI.Trim();

                    Console.WriteLine("Garvelin Update id {0} head {3} lat {1} lon {2} speed {4}", imei, trackerPeer.Latitude, trackerPeer.Longitude, trackerPeer.Heading, trackerPeer.Speed);

					var trackerUpdate = new TrackerUpdateData(trackerPeer.Id, imei, trackerPeer.Latitude, trackerPeer.Longitude, trackerPeer.Heading, trackerPeer.Speed);
					_peerLocationUpdateReceiver.PeerLocationUpdated(trackerUpdate);

					break;

				case CommsPacket.PacketType.SierraModem:

					var sierraPeer = SierraPacket.FromBytes(data);

					var devId = sierraPeer.DevId.Trim();
					// the last 15 characters of the device id identify the device
					var cloneId = devId.Substring(devId.Length - 15, 15);
					Console.WriteLine("Sierra Update id {0} head {3} lat {1} lon {2} speed {4} alt {5}", devId, sierraPeer.Latitude, sierraPeer.Longitude, sierraPeer.Heading, sierraPeer.Speed, sierraPeer.Altitude);

					var sierraUpdate = new SierraUpdateData(sierraPeer.Id, cloneId, sierraPeer.Latitude, sierraPeer.Longitude, sierraPeer.Altitude, sierraPeer.Heading, sierraPeer.Speed);
					_peerLocationUpdateReceiver.PeerLocationUpdated(sierraUpdate);

					break;

				case CommsPacket.PacketType.Location2:
					var peer2 = LocationPacket2.FromBytes(data);

                    var peerUpdate2 = new PeerUpdateData(peer2.UserId, peer2.Latitude, peer2.Longitude, (short)peer2.Altitude, peer2.Heading, peer2.SpeedMetresPerSecond, peer2.Colour);
					// Only Location2 packets carry flags, and they are copied into Status. Plain
					// location updates leave Status at 0.
					peerUpdate2.Status = peer2.Flags;
					_peerLocationUpdateReceiver.PeerLocationUpdated(peerUpdate2);
					break;
			}
		}
	}
}
