/*
 * Contract for a completed HTTP response: status code, success flag, length and body bytes.
 */
namespace Garvelin.Components.Network
{
    public interface IObbetixHttpWebResponse
    {
        int StatusCode { get; }

        bool IsSuccessStatusCode { get; }

        long ContentLength { get; }

        byte[] Content { get; }
    }
}
