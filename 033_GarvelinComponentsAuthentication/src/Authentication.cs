using Garvelin.Components.Authentication.Models;

namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Unknown is the default value 0, so an unset error reads as Unknown.
    /// </summary>
    public enum AuthenticationError
    {
        /// <summary>
        /// An error we don't know about. Could be a change in the mobile auth library.
        /// Suggestion is to turn on login debug logging. This could be something we would want to add to our logic.
        /// </summary>
        Unknown,
        /// <summary>
        /// The authentication process is cancelled by the user e.g. while in the auth web browser, pressing the back button
        /// </summary>
        Cancelled,
        /// <summary>
        /// This will occur when a browser window (or another device) is opened with the login request
        /// This must expire within 30 minutes (not enforced/controlled by this app) otherwise, 
		/// the authorize url creation request will require a device code to be entered
        /// </summary>
        Timeout,
        /// <summary>
        /// Used when issues occur due to user agent issues, or when the browser is not installed or the desktop is locked
		/// on a desktop computer.
        /// or if the final code receipt fails. Suggestion is to re-attempt the login again
        /// </summary>
        Unavailable,
    }

    /// <summary>
    /// Interface for monitoring network activity
    /// </summary>
    public interface IKeepNetworkAliveService : IDisposable
    {
        /// <summary>
        /// Occurs when an unhandled error happened during normal network usage
        /// </summary>
        Action<Exception> OnError { get; set; }

        /// <summary>
        /// Occurs when a network warning is detected
        /// </summary>
        Action<string> OnWarning { get; set; }

        /// <summary>
        /// Occurs when the service reaches a milestone and want to send an status message update to the UI or log
        /// </summary>
        Action<string> OnMessage { get; set; }

        /// <summary>
        /// Handler to call when the network service need to start logout process due to error
        /// </summary>
        Func<Task> OnLogout { get; set; }

        /// <summary>
        /// When true, resumes checking for network activity after an error is thrown.
        /// The default value is false and NetworkService will stop checking if an error is thrown. 
        /// The error will be reported via OnError and OnLogout actions
        /// </summary>
        bool ResumeOnError { get; set; }

        /// <summary>
        /// Starts the keep alive service
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the keep alive service
        /// </summary>
        void Stop();
    }

    /// <summary>
    /// Storage for basic authentication credentials
    /// </summary>
    public interface IBasicCredentialsStorage
    {
        /// <summary>
        /// Gets stored basic authentication credentials
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>The found credentials</returns>
        Task<IBasicCredentials> GetCredentials(CancellationToken cancellationToken);

        /// <summary>
        /// Stores basic authentication credentials
        /// </summary>
        /// <param name="credentials">The credentials to store</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>True if the credentials are stored, false otherwise</returns>
        Task<bool> PutCredentials(IBasicCredentials credentials, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes the stored basic authentication credentials
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>True if the credentials are found and deleted, false otherwise</returns>
        Task<bool> DeleteCredentials(CancellationToken cancellationToken);
    }

    /// <summary>
    /// OAuth 2.0 Authentication Credentials
    /// </summary>
    public interface IOAuthCredentials
    {
        string AccessToken { get; }
        string Username { get; }
        string Email { get; }
        TimeSpan AccessTokenLifespan { get; set; }
    }

    /// <summary>
    /// OpenID Connect Authentication Credentials
    /// </summary>
    public interface IOidcCredentials
    {
        string? AccessToken { get; }
        string? IdentityToken { get; }
        string? RefreshToken { get; }
        DateTimeOffset AccessTokenExpiration { get; }
        bool IsInRole(string role);

        /// <summary>
        /// The Idp members are the only settable ones in this interface.
        /// </summary>
        string? IdpIdToken  { get; set; }
        string? IdpAccessToken  { get; set; }
        string? IdpAccountId  { get; set; }
    }

    /// <summary>
    /// OAuth 2.0 Profile
    /// </summary>
    public interface IOAuthServiceProfile
    {
        /// <summary>
        /// EntraTokenExchanger and LoginModeService take the host from the third '/'-separated
        /// part, so this must be a full URL with scheme and host.
        /// </summary>
        string AuthorityUrl { get; }
        /// <summary>
        /// Also sent as the audience when exchanging an Entra token.
        /// </summary>
        string ClientId { get; }
        string RedirectUrl { get; }
        string IdpRedirectUrl { get; }
        string PostLogoutRedirectUrl { get; }
        string Scope { get; }
        string KcIdpHint { get; }
        string ClientSecret { get; }
        bool UseInteractiveLogin { get; }
    }

    /// <summary>
    /// OAuth 2.0 Profile Manager
    /// </summary>
    public interface IOAuthServiceProfileManager
    {
        event EventHandler ProfileChanged;
        IOAuthServiceProfile GetProfile();
        /// <summary>
        /// LoginModeService calls this only when it has no cached authority URL.
        /// </summary>
        Task<string> GetRemoteAuthUrlFromConfig(string configName, CancellationToken cancellationToken);
        /// <summary>
        /// LoginModeService calls this with its own 20-second timeout.
        /// </summary>
        Task<string> GetRemoteAuthUrlFromLiveServicesUrl(string liveServicesServerUrl, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Storage for OpenID Connect authentication credentials
    /// </summary>
    public interface IOidcCredentialsStorage
    {
        /// <summary>
        /// Gets stored OpenID Connect token set
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>The found OpenID Connect token set</returns>
        Task<IOidcCredentials> GetCredentials(CancellationToken cancellationToken);

        /// <summary>
        /// Stores OpenID Connect token set
        /// </summary>
        /// <param name="credentials">The token set to store</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>True if the token set is stored, false otherwise</returns>
        Task<bool> PutCredentials(IOidcCredentials credentials, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes the stored OpenID Connect token set
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>True if the token set is found and deleted, false otherwise</returns>
        Task<bool> DeleteCredentials(CancellationToken cancellationToken);
    }

    /// <summary>
    /// Service to create an OpenIdService for the given Profile
    /// </summary>
    public interface IOidcServiceFactory
    {
        /// <summary>
        /// Gets an IOpenIDConnectIdentityService to provide authentication for the profile in the given loginMode.
        /// Components will be instanced on demand and the factory will cache the one returned last time,
        /// so the implementation of IOpenIDConnectIdentityService needs to be able to support different profiles.
        /// </summary>
        /// <param name="profile">Hostname and endpoint configuration</param>
        /// <param name="loginMode">Contains configuration flags, including for IdPs</param>
        Task<IOpenIDConnectIdentityService> CreateService(IOAuthServiceProfile profile, LoginMode loginMode);
    }

    /// <summary>
    /// General purpose interface for login functionality.
    /// https://medium.com/media-and-communications-technology/architecting-an-oidc-client-service-3ec7f352a587
    /// </summary>
    public interface IOpenIDConnectIdentityService
    {
        IOAuthServiceProfile Profile { get; }

        Task<IOidcCredentials> Authenticate(CancellationToken cancellationToken);

        Task<bool> Logout(string identityToken, CancellationToken cancellationToken, IOidcCredentials credentials);

        /// <summary>
        /// Credentials are optional and default to null.
        /// </summary>
        Task<IOidcCredentials> RefreshToken(string refreshToken, CancellationToken cancellationToken, IOidcCredentials credentials = null);
        Task<ClaimsResult> CheckClaimsChallenge(IEnumerable<string> scopes, string accountId, string claimsChallenge, CancellationToken cancellationToken);

        /// <summary>
        /// MobileOidcServiceFactory awaits this before replacing the service.
        /// </summary>
        Task Reset();
    }

    /// <summary>
    /// Interface for basic authentication logic
    /// </summary>
    public interface IBasicAuthenticationService
    {
        Task<IBasicCredentials> Authenticate(CancellationToken cancellationToken);
    }

    /// <summary>
    /// Interface for OAuth 2.0 authentication logic
    /// </summary>
    public interface IOAuthController
    {
        Task<IOAuthCredentials> GetOAuthCredentials(CancellationToken cancellationToken);
        Task<IOAuthCredentials> GetOAuthCredentials(CancellationToken cancellationToken, bool force);

        Task<bool> ResetOAuthCredentials(CancellationToken cancellationToken);

        Func<Task> OnUserCancelled { get; set; }

        Task<ClaimsResult> CheckClaimsChallenge(IEnumerable<string> scopes, string accountId, string claimsChallenge, CancellationToken cancellationToken);
        Task ResetLoginMode(CancellationToken cancellationToken);
    }

    /// <summary>
    /// Interface for basic authentication controller
    /// Coordinates user credentials and authentication
    /// </summary>
    public interface IBasicAuthController
    {
        /// <summary>
        /// Gets basic authentication credentials
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>The found credentials</returns>
        Task<IBasicCredentials> GetBasicCredentials(CancellationToken cancellationToken);

        /// <summary>
        /// Resets basic authentication credentials
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>True if credentials are reset, false otherwise</returns>
        Task<bool> ResetBasicCredentials(CancellationToken cancellationToken);

        /// <summary>
        /// Replaces basic authentication credentials
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>The updated credentials</returns>
        Task<IBasicCredentials> ReplaceBasicCredentials(CancellationToken cancellationToken);
    }

    public interface IBasicCredentials
    {
        string Username { get; }
        string Password { get; }
    }

    /// <summary>
    /// Interface for OpenID Connect authentication
    /// </summary>
    public interface IOidcAuthenticationService
    {
        /// <summary>
        /// Authenticates a user using OpenID Connect authentication
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>The found OpenID Connect token set</returns>
        Task<IOidcCredentials> Authenticate(CancellationToken cancellationToken);

        /// <summary>
        /// Logs out the authenticated user using OpenID Connect authentication
        /// </summary>
        /// <param name="identityToken">The identity token</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>True if the user is logged out, false otherwise</returns>
        Task<bool> Logout(string identityToken, CancellationToken cancellationToken, IOidcCredentials credentials);
    }

    /// <summary>
    /// GetLoginMode may return null or a mode with HasValue false. LoginModeService treats both as
    /// no stored mode.
    /// </summary>
    public interface ILoginModeStorage
    {
        Task<LoginMode> GetLoginMode(CancellationToken cancellationToken);

        Task<bool> PutLoginMode(LoginMode loginMode, CancellationToken cancellationToken);

        /// <summary>
        /// LoginModeService calls this with CancellationToken.None.
        /// </summary>
        Task<bool> DeleteLoginMode(CancellationToken cancellationToken);

        /// <summary>
        /// Synchronous, unlike the other members.
        /// </summary>
        string GetStoredUsername();
    }
}
