/*
 * Exposes a read-only username and password pair.
 */
namespace Garvelin.Components.Authentication
{
    public interface IBasicCredentials
    {
        string Username { get; }

        string Password { get; }
    }
}
