/*
 * Declares one cancellable call that authenticates and yields username-password credentials.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Garvelin.Components.Authentication
{
    public interface IBasicAuthenticationService
    {
        Task<IBasicCredentials> Authenticate(CancellationToken cancellationToken);
    }
}
