/*
 * Declares asynchronous get, put and delete for stored OpenID Connect credentials, with put and
 * delete returning a boolean result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Authentication
{
    public interface IOidcCredentialsStorage
    {
        Task<IOidcCredentials> GetCredentials(CancellationToken cancellationToken);
        Task<bool> PutCredentials(IOidcCredentials credentials, CancellationToken cancellationToken);
        Task<bool> DeleteCredentials(CancellationToken cancellationToken);
    }
}
