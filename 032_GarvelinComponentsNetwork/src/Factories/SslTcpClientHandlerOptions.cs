/*
 * Settings for an SSL TCP handler: target host and port, whether the SSL stream leaves its inner
 * stream open, and a certificate check callback.
 */
using System.Net.Security;

namespace Garvelin.Components.Network.Factories
{
    public class SslTcpClientHandlerOptions
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public bool SslLeaveInnerStreamOpen { get; set; }

        public RemoteCertificateValidationCallback UserCertificateValidationCallback { get; set; }
    }
}
