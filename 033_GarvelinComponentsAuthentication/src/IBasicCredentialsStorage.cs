/*
 * Declares asynchronous get, put and delete for one stored username-password pair, with put and
 * delete reporting a boolean result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Authentication
{
    public interface IBasicCredentialsStorage
    {
        Task<IBasicCredentials> GetCredentials(CancellationToken cancellationToken);

        Task<bool> PutCredentials(IBasicCredentials credentials, CancellationToken cancellationToken);

        Task<bool> DeleteCredentials(CancellationToken cancellationToken);
    }
}
