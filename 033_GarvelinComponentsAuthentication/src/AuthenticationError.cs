/*
 * Defines four named error categories: Unknown, Cancelled, Timeout and Unavailable.
 */
namespace Garvelin.Components.Authentication
{
    public enum AuthenticationError
    {
        Unknown,
        Cancelled,
        Timeout,
        Unavailable
    }
}
