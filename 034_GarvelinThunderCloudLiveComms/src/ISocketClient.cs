/*
 * Describes a disposable client connection: user and group identifiers, connection state and
 * timing, events for arriving and sent messages, connection and disconnection, and methods to
 * connect, receive, send and close. Connect accepts either an IP or a DNS endpoint and returns an
 * IAsyncResult for the pending attempt.
 */
using System;
using System.Net;
using Garvelin.ThunderCloud.LiveComms.CommsPacket;

namespace Garvelin.ThunderCloud.LiveComms
{
    public interface ISocketClient : IDisposable
    {
        int  UserId     { get; set; }

        /// <summary>
        /// GroupId, SupergroupId and ClassId are nullable, so a client may have none of them.
        /// </summary>
        int? GroupId    { get; set; }

        int? SupergroupId { get; set; }

        int? ClassId { get; set; }

        string UserName { get; set; }

        EndPoint OriginalEndPoint { get; }

        string FormattedId { get; }


        DateTime? PendingConnectionTime {get; set;}

        bool IsConnected { get; }

        DateTime LastUsed { get; }
        
        bool IsSsl { get; }

        bool IsTracker { get; set; }

        event EventHandler<MessageArrivedEventArgs> MessageArrived;

        event EventHandler<SocketConnectedEventArgs> Connected;

        event EventHandler<EventArgs> Disconnected;

        event EventHandler<MessageSentEventArgs> MessageSent;

        void SetLogger(Action<string, int> logAction);

        IAsyncResult Connect (IPEndPoint epServer);

        IAsyncResult Connect (DnsEndPoint epServer);

        void Close();

        void SetupRecieveCallback();

        void Disconnect(bool raiseEvent = false);

        void SendPacket(byte[] data);

        void SendData (byte[] data);

        void SetGroupId(int? groupId);
    }
}
