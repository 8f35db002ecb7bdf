/*
 * Synchronises drawn annotations for one document over a ThunderCloud connection, naming the
 * document by an uppercase MD5 hex of its filename in annotation, delete-all and playback packets.
 * Outgoing strokes, single deletes, delete-all and playback requests are built here and handed to
 * SendPacket. Incoming data is dispatched on its first byte to DeleteReceived or
 * AnnotationReceived, and other users' annotations are dropped unless the client is shared. When
 * the base class reports an established connection, DeleteAll is raised first so the caller clears
 * its local copy, and then a playback is requested. A CompleteLiveAnnotationPlayback command for
 * the local user later raises ReloadAnnotations.
 */
using System;
using Garvelin.Components.Common;
using Garvelin.ThunderCloud.Client.RealtimeServices;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.ThunderCloud.Client
{
    public class AnnotationClient : ThunderCloudNetworkClient
    {
        readonly string _documentPathMd5;
        /// <summary>
        /// When false, ProcessMessage passes on only the annotations whose UserId matches this
        /// client's user; the value is also sent as 1 or 0 in playback requests.
        /// </summary>
        readonly bool _isShared;

        public override string Name => "Annotation";

        public event EventHandler<Common.EventArgs<AnnotationPacket>> AnnotationReceived;
        public event EventHandler<Common.EventArgs<DeletePacket>> DeleteReceived;
        public event EventHandler DeleteAll;
        public event EventHandler ReloadAnnotations;
        
        public AnnotationClient(string ip, int port, bool useSsl, int thunderCloudUserId, string documentFilename, bool isShared)
            : base(thunderCloudUserId, ip, port, useSsl, false)
        {
            _documentPathMd5 = CalculateMD5Hash(documentFilename);
            Console.WriteLine("Annotation Filename = {0}", documentFilename);
            // Sets a field of the base class; this client turns it on, and PlayerStatusUpdater
            // does not.
            _cachePackets = true;
            _isShared = isShared;
        }

        public static string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            var md5 = System.Security.Cryptography.MD5.Create();
            // UTF-8 gives an ASCII filename the same bytes (and hash) as ASCII did, and keeps
            // filenames differing only in non-ASCII characters apart.
            var inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            // MD5 always yields 16 bytes, so the result is always 32 characters long.
            var hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            var sb = new System.Text.StringBuilder();
            for (var i = 0; i < hash.Length; i++)
            {
                // "X2" writes each byte as two uppercase hex digits, so 0x0A becomes "0A" and the
                // result never contains lowercase letters.
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }

        protected override void ProcessCommand(CommandPacket command)
        {
            switch (command.Command)
            {
                case Command.DeleteAll:
                    DeleteAllLocalAnnotations();
                    break;
                case Command.CompleteLiveAnnotationPlayback:
                    // Playback completion is broadcast with the requesting user's id; only the
                    // user in the local settings reloads, and nothing happens if no handler is
                    // attached.
                    if (command.UserId == Core.SettingsManager.ThunderCloudUserId && ReloadAnnotations != null)
                        ReloadAnnotations(this, EventArgs.Empty);
                    break;
            }
        }

        protected override void ProcessMessage(PacketType packetType, byte[] data)
        {
            // An empty payload is ignored here, since data[0] below would otherwise throw.
            if (data.Length == 0)
            {
                return;
            }

            // Dispatch uses the first byte of the payload, not the packetType argument; byte
            // values that are neither Delete nor Annotation are ignored.
            var type = (PacketType)data[0];
            switch (type)
            {
                case PacketType.Delete:
                    var deletePacket = DeletePacket.FromBytes(data);
                    if (DeleteReceived != null)
                        DeleteReceived(this, new Common.EventArgs<DeletePacket>(deletePacket));
                    break;
                case PacketType.Annotation:
                    var packet = AnnotationPacket.FromBytes(data);
                    // This return drops the packet before AnnotationReceived is raised.
                    if (!_isShared && packet.UserId != ThunderCloudUserId)
                        return;
                    if (AnnotationReceived != null)
                        AnnotationReceived(this, new Common.EventArgs<AnnotationPacket>(packet));
                    break;
            }
        }

        void DeleteAllLocalAnnotations()
        {
            if (DeleteAll != null)
                DeleteAll(this, EventArgs.Empty);
        }

        protected override void ConnectionEstablished()
        {
            DeleteAllLocalAnnotations();
            // Local annotations are cleared before the playback request, so the annotations played
            // back arrive into an empty view.
            PlaybackAnnotations(500);
        }

        /// <summary>
        /// points is a flat x,y list: six values give three points. With an odd length, points[i +
        /// 1] reads past the end and throws.
        /// </summary>
        public void SendAnnotation(long packetId, byte brush, uint colourRgba, float zoomScale, float[] points, float top, float bottom, float left, float right)
        {
            var annotationPoints = new System.Collections.Generic.List<AnnotationPoint>(points.Length / 2);
            for (var i = 0; i < points.Length; i += 2)
            {
                var x = points[i];
                var y = points[i + 1];
                annotationPoints.Add(new AnnotationPoint(x, y));
            }

            Console.WriteLine("Sending annotation {0}", packetId);
            // The point count is narrowed to ushort, so it is exact only up to 65535 points.
            var outgoing = new AnnotationPacket(packetId, ThunderCloudUserId, _documentPathMd5, brush, colourRgba, zoomScale, top, bottom, left, right, (ushort)annotationPoints.Count, annotationPoints);
            SendPacket(outgoing);
        }

        public void DeleteAnnotation(long packetId)
        {
            Console.WriteLine("Deleting annotation: {0}", packetId);
            // The current local time in ticks is passed as the packet's first value, ahead of the
            // id of the annotation to delete.
            var outgoing = new DeletePacket(DateTime.Now.Ticks, packetId);
            SendPacket(outgoing);
        }

        public void DeleteAllAnnotations()
        {
            Console.WriteLine("Deleting all annotations");
            var outgoing = new DeleteAllAnnotationsPacket(DateTime.Now.Ticks, _documentPathMd5);
            SendPacket(outgoing);
        }

        public void PlaybackAnnotations(int count)
        {
            var shared = _isShared ? 1 : 0;
            var outgoing = new PlaybackAnnotationPacket2(DateTime.Now.Ticks, count, _documentPathMd5, shared);
            SendPacket(outgoing);
        }
    }
}
