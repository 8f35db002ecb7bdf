/*
 * Applies proxy settings to an HttpWebRequest for a given request URI.
 */
using System;
using System.Net;

namespace Garvelin.Components.Network
{
    public interface IWebProxyConfigurator
    {
        void Configure(HttpWebRequest request, Uri requestUri);
    }
}
