/*
 * Extends PlayerStatusUpdater for the TORVAVAN peer feed. All incoming messages are dropped until
 * the caller sets AllowUpdates to true. After that, player status packets go to the inherited
 * receiver while the feed setting is on, and packets of any other type are parsed and raised
 * through PacketReceived. Commands are logged, and an OrbatUpdated command raises OrbatAvailable.
 * SendInit sends the feed's initialisation packet.
 */
using System;
using Garvelin.ThunderCloud.Client.RealtimeServices;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;
using Garvelin.Core;

namespace Garvelin.ThunderCloud.Client
{
    public class TorvavanPeerUpdater : PlayerStatusUpdater
    {
        /// <summary>
        /// False after construction; the caller must set it to true before ProcessMessage passes
        /// anything on.
        /// </summary>
        public bool AllowUpdates { get; set; }

        public event EventHandler OrbatAvailable;
        public event EventHandler<Common.EventArgs<Packet>> PacketReceived;

        public TorvavanPeerUpdater(string ip, int port, IPlayerStatusUpdateReceiver playerStatusUpdateReceiver, int thunderCloudUserId)
            : base(ip, port, playerStatusUpdateReceiver, thunderCloudUserId)
        {
            // Enabled follows the TORVAVAN feed setting as it stands at construction.
            Enabled = SettingsManager.EnableAwesFeed;
            AllowUpdates = false;
            // Sets a flag of the base class.
            _initialised = true;
        }

        protected override void ProcessMessage(PacketType packetType, byte[] data)
        {
            if (!AllowUpdates)
                return;

            if (packetType == PacketType.PlayerStatus)
            {
                // The feed setting is read again for each packet, so turning it off at runtime
                // stops status updates even though Enabled was fixed at construction.
                if (!SettingsManager.EnableAwesFeed)
                    return;

                var packet = PlayerStatusPacket.FromBytes(data);
                _playerStatusUpdateReceiver.PlayerStatusUpdated(packet.UserId, packet.Latitude, packet.Longitude, packet.Altitude, packet.Heading, packet.SpeedMetresPerSecond, packet.BattleStatus, packet.Contamination, packet.Instrumentation);
            }
            else
            {
                // Packets that cannot be parsed come back as null, and no event is raised for
                // them.
                var packet = Packet.PacketFromBytes(data);
                if (packet != null)
                    PacketReceived?.Invoke(this, new Common.EventArgs<Packet>(packet));
            }
        }

        protected override void ProcessCommand(CommandPacket command)
        {
            // Every command is logged, including ones that raise no event.
            Console.WriteLine("ProcessOrbatPacket: {0}", command.Command);
            if (command.Command == Command.OrbatUpdated && OrbatAvailable != null)
                OrbatAvailable(this, EventArgs.Empty);
        }

        public void SendInit()
        {
            // Sent with the current local time in ticks and 0 as its second value.
            var outgoing = new AwesInitPacket(DateTime.Now.Ticks, 0);
            SendPacket(outgoing);
        }
    }
}
