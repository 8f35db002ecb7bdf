/*
 * Keeps an in-memory list of annotation packets for each annotation group, in arrival order, and
 * relays changes to the group. ProcessServicePacket first gets the group's list, then adds to it,
 * removes from it or reads it under a lock on the list itself, because clients of one group may be
 * handled at the same time. Deletions remove entries by packet id or by document hash. A playback
 * request sends the tail of the matching entries back to the asking client only.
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
    /// Live annotations on shared documents: relays annotations and deletions to the sender's
    /// annotation group and keeps each group's annotations (in memory) for playback, per
    /// document (the MD5 of its file name).
    /// </summary>
    public class AnnotationService : GroupTcpService
    {
        // GroupId => annotations, oldest first
        private readonly ConcurrentDictionary<int, List<AnnotationPacket>> _groupAnnotations = new ConcurrentDictionary<int, List<AnnotationPacket>>();

        public AnnotationService(string serverIp, AnnotationSettings settings, int serverPort, int serverSslPort)
            : base(serverIp, serverPort, serverSslPort, settings, 4)
        {
        }

        public override string ServiceName
        {
            get { return "Annotation"; }
        }

        protected override void ProcessServicePacket(SocketClient client, Packet packet)
        {
            // GetOrAdd stores one list per group id, so all clients of a group lock the same
            // object.
            var annotations = _groupAnnotations.GetOrAdd(GetClientGroupId(client), groupId => new List<AnnotationPacket>());

            if (packet is AnnotationPacket)
            {
                lock (annotations) { annotations.Add((AnnotationPacket)packet); }
                SendPacketToAll(client, packet);
            }
            else if (packet is DeletePacket)
            {
                var packetToDeleteId = ((DeletePacket)packet).PacketToDeleteId;
                lock (annotations) { annotations.RemoveAll(a => a.PacketId == packetToDeleteId); }
                SendPacketToAll(client, packet);
            }
            else if (packet is DeleteAllAnnotationsPacket)
            {
                var filenameHash = ((DeleteAllAnnotationsPacket)packet).FilenameHash;
                lock (annotations) { annotations.RemoveAll(a => a.FilenameHash == filenameHash); }
                // Receivers get a DeleteAll command carrying the sender's user id instead of the
                // original packet.
                SendPacketToAll(client, new CommandPacket(GeneratePacketId(), Command.DeleteAll, client.UserId));
            }
            else if (packet is PlaybackAnnotationPacket2)
            {
                var playback = (PlaybackAnnotationPacket2)packet;
                Playback(client, playback.Count, playback.FilenameHash, playback.ShareState != 0, annotations);
            }
            else if (packet is PlaybackAnnotationPacket)
            {
                var playback = (PlaybackAnnotationPacket)packet;
                // The older playback packet has no share state, so it is treated as shared and
                // returns every user's annotations for the document.
                Playback(client, playback.Count, playback.FilenameHash, true, annotations);
            }
        }

        /// <summary>
        /// Sends the last count annotations of the document (only the client's own unless the
        /// document is shared), then CompleteLiveAnnotationPlayback.
        /// </summary>
        private void Playback(SocketClient client, int count, string filenameHash, bool shared, List<AnnotationPacket> annotations)
        {
            List<AnnotationPacket> found;
            lock (annotations)
            {
                // Copies the matches under the lock so that the sends below run without holding
                // it.
                found = annotations.Where(a => a.FilenameHash == filenameHash && (shared || a.UserId == client.UserId)).ToList();
            }

            // Skips all but the last count matches: with 10 matches and a count of 3, Skip(7)
            // sends the three newest. A count above the number of matches gives Skip(0), which
            // sends them all.
            foreach (var annotation in found.Skip(Math.Max(0, found.Count - count)))
            {
                SendPacket(client, annotation);
            }

            SendPacket(client, new CommandPacket(GeneratePacketId(), Command.CompleteLiveAnnotationPlayback, client.UserId));
        }
    }
}
