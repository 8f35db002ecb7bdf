/*
 * Declares storage for a LoginMode: asynchronous get, put and delete, plus a synchronous lookup of
 * the stored username.
 */
using Garvelin.Components.Authentication.Models;
using System.Threading;
using System.Threading.Tasks;


namespace Garvelin.Components.Authentication
{
    public interface ILoginModeStorage
    {
        Task<LoginMode> GetLoginMode(CancellationToken cancellationToken);

        Task<bool> PutLoginMode(LoginMode loginMode, CancellationToken cancellationToken);

        Task<bool> DeleteLoginMode(CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the other members, this one is synchronous. MobileLoginModeStorage answers it
        /// from a value it reads once at construction.
        /// </summary>
        string GetStoredUsername();
    }
}
