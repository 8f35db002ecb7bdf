/*
 * Contract for recording the user's login route choice, setting the authority used for route
 * lookups, and resolving or clearing the resulting LoginMode.
 */
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication.Models;

namespace Garvelin.Components.Authentication.Services
{
    public interface ILoginModeService
    {
        string GetStoredUsername();

        void SelectLoginMode(LoginModeChoice loginModeChoice, string username);
        /// <summary>
        /// Resolved from the current choice and username.
        /// </summary>
        Task<LoginMode> GetLoginMode(CancellationToken cancellationToken);

        Task UpdateAuthority(string configName, string authorityUrl);
        Task UpdateAuthorityForCustomConfig(string configName, string liveServicesServerUrl);

        Task ResetLoginMode(CancellationToken cancellationToken);
    }
}
