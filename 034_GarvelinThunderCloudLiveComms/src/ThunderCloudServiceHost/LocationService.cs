/*
 * Relays the four kinds of position packet to the sender's group with SendPacketToAll and silently
 * drops any other packet that reaches ProcessServicePacket. It keeps no state, so there is no
 * history to play back.
 */
using Garvelin.ThunderCloud.LiveComms;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace ThunderCloudServiceHost
{
    /// <summary>
    /// Peer tracking: relays the positions of users and trackers to the sender's location group.
    /// </summary>
    public class LocationService : GroupTcpService
    {
        /// <summary>
        /// The plain port comes from the settings object, which Program fills in before
        /// construction.
        /// </summary>
        public LocationService(string serverIp, LocationSettings settings, int serverSslPort)
            : base(serverIp, settings.LocationPort, serverSslPort, settings, 2)
        {
        }

        public override string ServiceName
        {
            get { return "Location"; }
        }

        protected override void ProcessServicePacket(SocketClient client, Packet packet)
        {
            if (packet is LocationPacket || packet is LocationPacket2 || packet is GarvelinTrackerLocationPacket || packet is SierraPacket)
            {
                SendPacketToAll(client, packet);
            }
        }
    }
}
