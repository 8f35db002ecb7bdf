/*
 * Declares an OpenID Connect service bound to one profile that authenticates, logs out by identity
 * token, refreshes tokens and checks claims challenges. In the OpenIDConnectIdentityService
 * implementation, every operation except the claims check throws on an error result instead of
 * returning a failure value.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace Garvelin.Components.Authentication
{
    /// <summary>
    /// Interface for Open ID Connect Identity Services.
    /// </summary>
    public interface IOpenIDConnectIdentityService
    {
        IOAuthServiceProfile Profile { get; }

        Task<IOidcCredentials> Authenticate(CancellationToken cancellationToken);

        Task<bool> Logout(
            string identityToken,
            CancellationToken cancellationToken,
            IOidcCredentials credentials);

        /// <summary>
        /// The credentials argument defaults to null. In OpenIDConnectIdentityService, a null value
        /// leaves the refreshed identity provider token and account fields as empty strings.
        /// </summary>
        Task<IOidcCredentials> RefreshToken(
            string refreshToken,
            CancellationToken cancellationToken,
            IOidcCredentials credentials = null);

        Task<ClaimsResult> CheckClaimsChallenge(IEnumerable<string> scopes, string accountId, string claimsChallenge, CancellationToken cancellationToken);
    }
}
