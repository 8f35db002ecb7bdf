/*
 * Declares cancellable asynchronous operations that fetch, reset and replace a
 * username-and-password credential pair.
 */
using System.Threading;
using System.Threading.Tasks;


namespace Garvelin.Components.Authentication
{
    public interface IBasicAuthController
    {
        Task<IBasicCredentials> GetBasicCredentials(CancellationToken cancellationToken);

        Task<bool> ResetBasicCredentials(CancellationToken cancellationToken);
        Task<IBasicCredentials> ReplaceBasicCredentials(CancellationToken cancellationToken);
    }
}
