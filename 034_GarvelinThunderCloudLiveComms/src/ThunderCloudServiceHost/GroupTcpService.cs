using Garvelin.ThunderCloud.DataAccess;
using Garvelin.ThunderCloud.LiveComms;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using System.Linq;

namespace ThunderCloudServiceHost
{
    /// <summary>
    /// A live-comms service whose users meet in the group of one type (2 location, 3 drawing,
    /// 4 annotation) they belong to in the database. Answers pings and disconnects; the
    /// subclasses handle the rest of what their clients send.
    /// </summary>
    public abstract class GroupTcpService : HostedTcpService
    {
        private readonly int _groupTypeId;

        /// <summary>
        /// A serverSslPort below zero opens no SSL listener.
        /// </summary>
        protected GroupTcpService(string serverIp, int serverPort, int serverSslPort, ServiceSettings settings, int groupTypeId)
            : base(serverIp, serverPort, serverSslPort, settings)
        {
            _groupTypeId = groupTypeId;
        }

        /// <summary>
        /// The user is null when the id is unknown; groupId is 0 when the user has no group of
        /// this service's type, and packets then go to the user's supergroup.
        /// </summary>
        public override bool UserInGroup(int id, out User user, out int groupId)
        {
            using (var ae = new Garvelin2Entities())
            {
                user = ae.Users.Where(u => u.Id == id).FirstOrDefault();
                groupId = ae.GroupUsers.Where(gu => gu.UserId == id && gu.Group.TypeId == _groupTypeId).Select(gu => gu.GroupId).FirstOrDefault();
            }

            return user != null;
        }

        protected override void ProcessPacket(SocketClient client, Packet packet)
        {
            var cmdPkt = packet as CommandPacket;
            if (cmdPkt != null && cmdPkt.Command == Command.Ping)
            {
                SendPacket(client, new CommandPacket(GeneratePacketId(), Command.PingResponse, client.UserId));
            }
            else if (cmdPkt != null && cmdPkt.Command == Command.Disconnect)
            {
                DisconnectClient(client);
            }
            else
            {
                ProcessServicePacket(client, packet);
            }
        }

        protected abstract void ProcessServicePacket(SocketClient client, Packet packet);
    }
}
