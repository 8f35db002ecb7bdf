/*
 * Keeps one in-memory packet list per drawing group, in arrival order, and routes each incoming
 * packet by its type. Drawing lines and group text are stored and relayed to the group, while
 * private text is stored but sent only to its recipient. Routes and invites go to their recipient
 * and notifications go to the group, and none of these are stored. Delete and command packets
 * prune the list, and a playback request sends the newest visible entries back to the asking
 * client only. Every read or write of a list happens under a lock on that list.
 */
using Garvelin.ThunderCloud.LiveComms;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ThunderCloudServiceHost
{
    /// <summary>
    /// The map whiteboard: relays drawing and group chat to the sender's drawing group, private
    /// chat, routes and group invites to their recipient, and keeps the drawing and chat of each
    /// group (in memory) for playback.
    /// </summary>
    public class WhiteboardService : GroupTcpService
    {
        // GroupId => drawing and chat packets, oldest first
        private readonly ConcurrentDictionary<int, List<Packet>> _groupPackets = new ConcurrentDictionary<int, List<Packet>>();

        public WhiteboardService(string serverIp, WhiteboardSettings settings, int serverPort, int serverSslPort)
            : base(serverIp, serverPort, serverSslPort, settings, 3)
        {
        }

        public override string ServiceName
        {
            get { return "Whiteboard"; }
        }

        protected override void ProcessServicePacket(SocketClient client, Packet packet)
        {
            // GetOrAdd keeps a single list per group id, so the locks below guard the same object
            // for every client of a group.
            var groupPackets = _groupPackets.GetOrAdd(GetClientGroupId(client), groupId => new List<Packet>());

            if (packet is LinePacket || packet is LinePacket2 || packet is TextPacket)
            {
                lock (groupPackets) { groupPackets.Add(packet); }
                SendPacketToAll(client, packet);
            }
            else if (packet is NotificationPacket)
            {
                SendPacketToAll(client, packet);
            }
            else if (packet is TextPacket2)
            {
                lock (groupPackets) { groupPackets.Add(packet); }
                // The private message is not echoed to the group. If the recipient is not
                // connected, it is still stored for later playback.
                SendToUser(((TextPacket2)packet).RecipientId, packet);
            }
            else if (packet is RoutePacket)
            {
                SendToUser(((RoutePacket)packet).RecipientId, packet);
            }
            else if (packet is GroupInvitePacket)
            {
                SendToUser(((GroupInvitePacket)packet).RecipientId, packet);
            }
            else if (packet is DeletePacket)
            {
                var packetToDeleteId = ((DeletePacket)packet).PacketToDeleteId;
                lock (groupPackets) { groupPackets.RemoveAll(p => p.PacketId == packetToDeleteId); }
                SendPacketToAll(client, packet);
            }
            else if (packet is PlaybackPacket)
            {
                List<Packet> visible;
                lock (groupPackets)
                {
                    // Private chat is played back only to its sender and recipient
                    visible = groupPackets.Where(p => !(p is TextPacket2) || ((TextPacket2)p).UserId == client.UserId || ((TextPacket2)p).RecipientId == client.UserId).ToList();
                }

                var count = ((PlaybackPacket)packet).Count;
                // Sends only the last count visible packets, oldest first: with 5 visible and a
                // count of 2, Skip(3) sends the two newest.
                foreach (var p in visible.Skip(Math.Max(0, visible.Count - count)))
                {
                    SendPacket(client, p);
                }
            }
            else if (packet is CommandPacket)
            {
                var command = ((CommandPacket)packet).Command;
                if (command == Command.DeleteAll)
                {
                    // DeleteAll clears only line packets, so stored text stays.
                    lock (groupPackets) { groupPackets.RemoveAll(p => p is LinePacket || p is LinePacket2); }
                    SendPacketToAll(client, new CommandPacket(GeneratePacketId(), command, client.UserId));
                }
                else if (command == Command.DeleteAllText)
                {
                    lock (groupPackets) { groupPackets.RemoveAll(p => p is TextPacket); }
                    SendPacketToAll(client, new CommandPacket(GeneratePacketId(), command, client.UserId));
                }
                else if (command == Command.DeletePrivateText)
                {
                    // Drops the private messages this client sent or received, and notifies no
                    // one.
                    lock (groupPackets) { groupPackets.RemoveAll(p => p is TextPacket2 && (((TextPacket2)p).UserId == client.UserId || ((TextPacket2)p).RecipientId == client.UserId)); }
                }
            }
        }

        /// <summary>
        /// Delivers to a single connected client. A user with no connection gets nothing, and the
        /// call returns without error.
        /// </summary>
        private void SendToUser(int userId, Packet packet)
        {
            var recipient = GetClientFromId(userId);
            if (recipient != null)
            {
                SendPacket(recipient, packet);
            }
        }
    }
}
