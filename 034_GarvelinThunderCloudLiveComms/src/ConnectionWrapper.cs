/*
 * Defines the common shape of a framed network connection. Subclasses implement connect, receive,
 * send and close over a concrete transport, and report progress through four events raised by the
 * protected On* helpers, each with this wrapper as sender. Logging goes through an optional
 * LoggerAction delegate, so the owner decides where messages end up. SocketClient holds one
 * wrapper and re-raises its events with itself as sender.
 */
using System;
using System.Net;

namespace Garvelin.ThunderCloud.LiveComms
{
    public abstract class ConnectionWrapper
    {
        public event EventHandler<MessageArrivedEventArgs> MessageArrived;
        public event EventHandler<SocketConnectedEventArgs> Connected;
        public event EventHandler<EventArgs> Disconnected;
        public event EventHandler<MessageSentEventArgs> MessageSent;
        public Action<string> LoggerAction { get; set; }

        public abstract bool IsConnected { get; }

        public abstract EndPoint RemoteEndPoint { get; protected set; }

        public abstract IAsyncResult BeginConnect(IPEndPoint epServer);
        public abstract IAsyncResult BeginConnect(DnsEndPoint epServer);

        public abstract void Close();

        public abstract void Disconnect(bool raiseEvent);

        public abstract IAsyncResult BeginSendData(byte[] data);
        public abstract void SendData(byte[] data);

        public abstract IAsyncResult BeginReceive();
        public abstract DateTime LastUsed { get; protected set; }

        protected virtual void OnConnected(SocketConnectedEventArgs e)
        {
            Connected?.Invoke(this, e);
        }

        protected virtual void OnDisconnected(EventArgs e)
        {
            Disconnected?.Invoke(this, e);
        }

        protected virtual void OnMessageArrived(MessageArrivedEventArgs e)
        {
            MessageArrived?.Invoke(this, e);
        }

        protected virtual void OnMessageSent(MessageSentEventArgs e)
        {
            MessageSent?.Invoke(this, e);
        }

        /// <summary>
        /// Does nothing when no LoggerAction has been assigned.
        /// </summary>
        protected void Log(string s)
        {
            LoggerAction?.Invoke(s);
        }

        /// <summary>
        /// Two wrappers of any concrete type compare equal when both RemoteEndPoint and LastUsed
        /// match. Subclasses refresh LastUsed on activity, so the result can change over a
        /// connection's life.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((obj is ConnectionWrapper other) == false)
            {
                return false;
            }

            var serverEndPointMatch = object.Equals(RemoteEndPoint, other.RemoteEndPoint);
            var lastUsedMatch = object.Equals(LastUsed, other.LastUsed);
            return serverEndPointMatch && lastUsedMatch;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
