using Garvelin.ThunderCloud.LiveComms;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace ThunderCloudServiceHost
{
    /// <summary>
    /// The AWES exercise feed: relays player status, ORBAT and situational packets from the feed
    /// to the sender's location group, and answers a client's init with OrbatUpdated so that it
    /// fetches the current ORBAT.
    /// </summary>
    public class AwesService : GroupTcpService
    {
        public AwesService(string serverIp, AwesSettings settings)
            : base(serverIp, settings.AwesPort, -1, settings, 2)
        {
        }

        public override string ServiceName
        {
            get { return "AWES"; }
        }

        protected override void ProcessServicePacket(SocketClient client, Packet packet)
        {
            if (packet is AwesInitPacket)
            {
                SendPacket(client, new CommandPacket(GeneratePacketId(), Command.OrbatUpdated, client.UserId));
            }
            else if (!(packet is CommandPacket))
            {
                SendPacketToAll(client, packet);
            }
        }
    }
}
