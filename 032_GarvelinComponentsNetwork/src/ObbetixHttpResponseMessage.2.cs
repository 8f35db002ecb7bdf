/*
 * Carries a reply's status, success flag, body length and in-memory body bytes, as filled by
 * ObbetixHttpClient.Send.
 */
namespace Garvelin.Components.Network
{
    public class ObbetixHttpResponseMessage: IObbetixHttpWebResponse
    {
        public int StatusCode { get; set; }
        public bool IsSuccessStatusCode { get; set; }
        public long ContentLength { get; set; }
        public byte[] Content { get; set; }
    }
}
