/*
 * Sends the local user's position to a ThunderCloud server and forwards incoming player status
 * packets and disconnect commands to an IPlayerStatusUpdateReceiver. The receiver is supplied once
 * and kept for the life of the object. It also serves as the base of TorvavanPeerUpdater, which
 * reuses the receiver and the Name.
 */
using System;
using Garvelin.ThunderCloud.Client.RealtimeServices;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.ThunderCloud.Client
{
    public class PlayerStatusUpdater : ThunderCloudNetworkClient
    {
        /// <summary>
        /// Protected so that subclasses can send their own updates to the same receiver.
        /// </summary>
        protected readonly IPlayerStatusUpdateReceiver _playerStatusUpdateReceiver;

        public override string Name => "Torvavan";

        /// <summary>
        /// SSL follows the value in the settings at construction, unlike AnnotationClient, which
        /// takes it as an argument.
        /// </summary>
        public PlayerStatusUpdater(string ip, int port, IPlayerStatusUpdateReceiver playerStatusUpdateReceiver, int thunderCloudUserId)
            : base(thunderCloudUserId, ip, port, Core.SettingsManager.UseSsl, true)
        {
            _playerStatusUpdateReceiver = playerStatusUpdateReceiver;
        }

        public void UpdateCurrentLocation(double latitude, double longitude, ushort altitude, float heading, float speedMetresPerSecond, byte colour)
        {
            try
            {
                // Altitude is sent only in the Garvelin app scope and is zero otherwise; a
                // negative speed is sent as 0. Latitude and longitude lose precision in the cast
                // to float.
                var outgoing = new LocationPacket(DateTime.Now.Ticks, ThunderCloudUserId, (float)latitude, (float)longitude, Core.SettingsManager.AppScope == Components.Common.AppScope.Garvelin ? altitude : (ushort)0, heading, speedMetresPerSecond < 0 ? 0 : speedMetresPerSecond, colour);
                SendPacket(outgoing);
            }
            catch (Exception ex)
            {
                // Any failure while the packet is built or sent is logged and not rethrown, so a
                // caller sending frequent location updates is not interrupted.
                Common.Logging.Instance.LogError("PlayerStatusUpdater.UpdateCurrentLocation", ex);
            }
        }

        protected override void ProcessCommand(CommandPacket command)
        {
            if (command.Command == Command.Disconnect)
                _playerStatusUpdateReceiver.PlayerDisconnected(command.UserId);
        }

        protected override void ProcessMessage(PacketType packetType, byte[] data)
        {
            // Only PlayerStatus packets reach the receiver; all other packet types are dropped.
            if (packetType == PacketType.PlayerStatus)
            {
                var packet = PlayerStatusPacket.FromBytes(data);
                _playerStatusUpdateReceiver.PlayerStatusUpdated(packet.UserId, packet.Latitude, packet.Longitude, packet.Altitude, packet.Heading, packet.SpeedMetresPerSecond, packet.BattleStatus, packet.Contamination, packet.Instrumentation);
            }
        }
    }
}
