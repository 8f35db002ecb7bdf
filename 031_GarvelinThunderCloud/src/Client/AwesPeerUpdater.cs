using System;
using Garvelin.Core;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.ThunderCloud.Client
{
    /// <summary>
    /// A subclass of PlayerStatusUpdater, specifically designed to communicate with the AWES.
    /// </summary>
    public class AwesPeerUpdater : PlayerStatusUpdater
    {
        /// <summary>
        /// A flag to switch AWES feed updates on and off.
        /// </summary>
        public bool AllowUpdates { get; set; }

        /// <summary>
        /// AWES has sent ORBAT information.
        /// </summary>
        public event EventHandler OrbatAvailable;

        /// <summary>
        /// A packet has been received from the AWES.
        /// </summary>
        public event EventHandler<Common.EventArgs<Packet>> PacketReceived;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AwesPeerUpdater(string ip, int port, IPlayerStatusUpdateReceiver playerStatusUpdateReceiver, int thunderCloudUserId)
            : base(ip, port, playerStatusUpdateReceiver, thunderCloudUserId)
        {
            // Enabled follows the feed setting, but AllowUpdates starts false, so no message is
            // handled until a caller switches updates on.
            Enabled = SettingsManager.EnableAwesFeed;
            AllowUpdates = false;
            _initialised = true;
        }

        /// <summary>
        /// Process a received message.
        /// </summary>
        /// <param name="packetType"></param>
        /// <param name="data"></param>
        protected override void ProcessMessage(PacketType packetType, byte[] data)
        {
            // Messages are only processed while updates are allowed.
            if (AllowUpdates)
            {
                // Player status packets never raise PacketReceived; they only reach the receiver,
                // and are dropped when the feed setting is off.
                if (packetType == PacketType.PlayerStatus)
                {
                    // Pass the player's status on to the receiver.
                    if (SettingsManager.EnableAwesFeed)
                    {
                        AwesPlayerStatusPacket packet = AwesPlayerStatusPacket.FromBytes(data);
                        // The setting is read again for each packet, so turning it off takes
                        // effect without rebuilding this updater.
                        _playerStatusUpdateReceiver.PlayerStatusUpdated(packet.UserId, packet.Latitude, packet.Longitude, packet.Altitude, packet.Heading, packet.SpeedMetresPerSecond, packet.BattleStatus, packet.Contamination, packet.Instrumentation);
                    }

                }
                else
                {
                    // Convert bytes into an appropriate Packet instance.
                    Packet packet = Packet.PacketFromBytes(data);

                    // Null-checking the handler skips the event when nobody subscribes; packets
                    // that PacketFromBytes cannot turn into an instance are also dropped silently.
                    if (packet != null && PacketReceived != null)
                    {
                        PacketReceived(this, new Common.EventArgs<Packet>(packet));
                    }
                }
            }
        }

        /// <summary>
        /// Process certain commands.
        /// </summary>
        protected override void ProcessCommand(CommandPacket command)
        {

            Console.WriteLine("ProcessOrbatPacket: {0}", command.Command);
            // Any command other than AwesOrbat is only written to the console and otherwise
            // ignored.
            if (command.Command == Command.OrbatUpdated && OrbatAvailable != null)
            {
                OrbatAvailable(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Send an AWES Init message.
        /// </summary>
        public void SendInit()
        {

            // The current local time in ticks goes in the first field of the init packet.
            AwesInitPacket initPacket = new AwesInitPacket(DateTime.Now.Ticks, 0);
            SendPacket(initPacket);
        }
    }
}
