/*
 * Declares the connection settings for an SSL TCP client, and the factory contract that creates
 * plain or SSL TCP connections with a maximum message size and an optional timeout.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using Garvelin.Components.Network.Factories;

namespace Garvelin.Components.Network.Factories
{
    public class SslTcpClientHandlerOptions
    {
        public string Host { get; set; }
        public int Port { get; set; }

        public bool SslLeaveInnerStreamOpen { get; set; }

        public RemoteCertificateValidationCallback UserCertificateValidationCallback { get; set; }
    }

    public interface ITcpClientConnectionFactory
    {
        /// <summary>
        /// When omitted, timeout defaults to TimeSpan.Zero.
        /// </summary>
        ITcpClientConnection Create(AddressFamily addressFamily, int maxMessageSize, TimeSpan timeout = default);

        ITcpClientConnection CreateSsl(SslTcpClientHandlerOptions options, int maxMessageSize, TimeSpan timeout = default);
    }
}
