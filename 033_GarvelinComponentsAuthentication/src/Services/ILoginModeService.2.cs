using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication.Models;
using Microsoft.Maui.Storage;

namespace Garvelin.Components.Authentication.Services
{
    /// <summary>
    /// Interface for login mode service
    /// </summary>
    public interface ILoginModeService
    {
        /// <summary>
        /// Gets the stored username from secure storage, or null if not found.
        /// </summary>
        string GetStoredUsername();

        /// <summary>
        /// Sets the login mode.
        /// </summary>
        /// <param name="loginModeChoice"> The login mode choice. </param>
        /// <param name="username"> The username (used for internal parsing to detect guest). </param>
        void SelectLoginMode(LoginModeChoice loginModeChoice, string username);

        /// <summary>
        /// Gets the login mode.
        /// </summary>
        Task<LoginMode> GetLoginMode(CancellationToken cancellationToken);

        /// <summary>
        /// Asynchronously checks if the SSO URL is reachable before displaying to user.
        /// Call this method early in app flow to update the feature flag asynchronously.
        /// </summary>
        /// <param name="configName">The authentication configuration name from settings.</param>
        /// <param name="authorityUrl">The authority url from settings.</param>
        Task CheckServerSideSsoFeatureFlag(string configName, string authorityUrl);

        /// <summary>
        /// Asynchronously checks if the SSO URL from custom authentication settings is reachable.
        /// </summary>
        /// <param name="configName">The authentication configuration name from settings.</param>
        /// <param name="liveServicesServerUrl">The live services url from settings.</param>
        Task CheckServerSideSsoFeatureFlagForCustomConfig(string configName, string liveServicesServerUrl);

        /// <summary>
        /// Event raised when the DirectSsoFeatureFlag value changes.
        /// </summary>
        event EventHandler DirectSsoFeatureFlagChanged;
    }
}
