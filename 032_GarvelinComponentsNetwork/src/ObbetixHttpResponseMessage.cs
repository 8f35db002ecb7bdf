/*
 * Holds the status, success flag, length and body of one completed HTTP reply.
 */
namespace Garvelin.Components.Network
{
    public class ObbetixHttpResponseMessage : IObbetixHttpWebResponse
    {
        public int StatusCode { get; set; }

        public bool IsSuccessStatusCode { get; set; }

        public long ContentLength { get; set; }

        public byte[] Content { get; set; }
    }
}
