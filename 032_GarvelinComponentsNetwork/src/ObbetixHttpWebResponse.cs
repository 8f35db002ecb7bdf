/*
 * Wraps a WebResponse and exposes its content length and body stream. Dispose releases the
 * underlying response and clears the field, so none of the members can be used afterwards.
 */
using System;
using System.IO;
using System.Net;

namespace Garvelin.Components.Network
{
    internal class ObbetixHttpWebResponse : IObbetixHttpWebResponse, IDisposable
    {
        private WebResponse _response;

        public ObbetixHttpWebResponse(WebResponse response)
        {
            _response = response;
        }

        public long ContentLength
        {
            get { return _response.ContentLength; }
        }

        public void Dispose()
        {
            _response.Dispose();
            _response = null;

            GC.SuppressFinalize(this);
        }

        public Stream GetResponseStream()
        {
            return _response.GetResponseStream();
        }
    }
}
