using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.ThunderCloud.LiveComms
{
    /// <summary>
    /// Holds a queue of packets for each client until the client collects them.
    /// </summary>
    public class ClientPacketManager
    {
        private ConcurrentDictionary<SocketClient, ConcurrentQueue<Packet>> _clientPacketDic;

        public ClientPacketManager()
        {
            _clientPacketDic = new ConcurrentDictionary<SocketClient, ConcurrentQueue<Packet>>();
        }

        /// <summary>
        /// Adds a packet ready for a client to receive later.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="packet"></param>
        public void Add(SocketClient client, Packet packet)
        {
            // Two threads can both pass this check; TryAdd lets only one queue win, and both then
            // enqueue into that same queue through TryGetValue.
            if (!_clientPacketDic.ContainsKey(client))
            {
                // Register the client in the packet dictionary:
                _clientPacketDic.TryAdd(client, new ConcurrentQueue<Packet>());
            }

            // Get the queue of packets for this specific client:
            ConcurrentQueue<Packet> packetQueue;
            // If Remove runs between the add and this lookup, the packet is silently dropped.
            if (_clientPacketDic.TryGetValue(client, out packetQueue))
            {
                // Add the packet to the queue:
                packetQueue.Enqueue(packet);
            }
        }

        /// <summary>
        /// A client with no queue gets an empty list, not null.
        /// </summary>
        public List<Packet> GetAllPackets(SocketClient client)
        {
            List<Packet> allPackets = new List<Packet>();

            ConcurrentQueue<Packet> packetQueue;
            if (_clientPacketDic.TryGetValue(client, out packetQueue))
            {
                Packet packet;
                // Dequeuing empties the queue, so each packet is handed out only once; packets
                // enqueued during the loop may be included or left for the next call.
                while (packetQueue.TryDequeue(out packet))
                {
                    // Get all the packets for the client:
                    allPackets.Add(packet);
                }
            }

            return allPackets;
        }

        public bool Remove(SocketClient client)
        {
            bool result = false;

            // If the client is missing, or another thread removes it first, the result is false,
            // and any packets still queued are discarded along with the queue.
            if (_clientPacketDic.ContainsKey(client))
            {
                ConcurrentQueue<Packet> packetQueue;
                result = _clientPacketDic.TryRemove(client, out packetQueue);
            }

            return result;
        }

        public void Clear()
        {
            _clientPacketDic.Clear();
        }

        public List<SocketClient> GetClients()
        {
            return _clientPacketDic.Keys.ToList<SocketClient>();
        }
    }
}
