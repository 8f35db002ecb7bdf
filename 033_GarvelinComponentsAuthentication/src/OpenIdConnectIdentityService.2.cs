/*
 * Wraps the IdentityModel OidcClient for one service profile and builds a fresh client from the
 * profile's settings on each call. Authenticate runs a browser login and Logout a hidden-browser
 * logout, while RefreshToken trades a refresh token for new tokens. Each of these turns an error
 * result into an exception and maps a success into OidcCredentials, carrying identity provider
 * fields over only when refreshing. Subclasses supply the browser through GetBrowser, which
 * receives the profile's identity provider hint.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using IdentityModel.OidcClient;

namespace Garvelin.Components.Authentication
{
    public abstract class OpenIDConnectIdentityService : IOpenIDConnectIdentityService
    {
        public OpenIDConnectIdentityService(IOAuthServiceProfile profile)
        {
            Profile = profile;
        }

        public IOAuthServiceProfile Profile { get; }

        public async Task<IOidcCredentials> Authenticate(CancellationToken cancellationToken)
        {
            // Each call builds its own client, so profile values are read at call time and nothing
            // is shared between calls.
            var client = CreateOidcClient();

            LoginResult result;
            if (Profile.UseInteractiveLogin)
            {
                var parameters = new Parameters();
                // The standard prompt=login asks the provider to show its login screen even when a
                // session already exists. The audience parameter is sent in both branches; only
                // this prompt differs.
                parameters.AddRequired("prompt", "login", false, false);
                parameters.AddRequired("audience", "Garvelin-App-client", false, false);
                // FrontChannelExtraParameters are added to the authorize request that opens in the
                // browser.
                result = await client.LoginAsync(new LoginRequest {FrontChannelExtraParameters = parameters}, cancellationToken);
            }
            else
            {
                var parameters = new Parameters();
                parameters.AddRequired("audience", "Garvelin-App-client", false, false);
                result = await client.LoginAsync(new LoginRequest {FrontChannelExtraParameters = parameters}, cancellationToken);
            }

            // An error result becomes a plain Exception that holds only the library's error
            // string.
            if (result.IsError)
            {
                throw new Exception(result.Error);
            }

            // The identity provider fields start as empty strings rather than null, so later null
            // checks on them are not needed.
            var oidcCredentials = new OidcCredentials
            {
                IdentityToken = result.IdentityToken,
                AccessToken = result.AccessToken,
                RefreshToken = result.RefreshToken,
                AccessTokenExpiration = result.AccessTokenExpiration,
                IdpIdToken = string.Empty,
                IdpAccessToken = string.Empty,
                IdpAccountId = string.Empty
            };
            return oidcCredentials;
        }

        public async Task<bool> Logout(string identityToken, CancellationToken cancellationToken, IOidcCredentials credentials)
        {
            var client = CreateOidcClient();

            // The identity token goes out as the id_token_hint so the provider can tell which
            // session to end. The hidden display mode asks the browser to run the end-session
            // request without showing a window.
            var result = await client.LogoutAsync(
                new LogoutRequest
                {
                    IdTokenHint = identityToken,
                    BrowserDisplayMode = IdentityModel.OidcClient.Browser.DisplayMode.Hidden,
                }, cancellationToken);

            if (result.IsError)
            {
                throw new Exception(result.Error);
            }

            // On success the result is always true; any failure throws instead of returning false.
            return true;
        }

        public async Task<IOidcCredentials> RefreshToken(string refreshToken, CancellationToken cancellationToken, IOidcCredentials oldCredentials = null)
        {
            Console.WriteLine("*** OIDC OpenIdConnectIdentityService.RefreshToken");
            var client = CreateOidcClient();

            // The two nulls leave the optional extra request parameters unset.
            var result = await client.RefreshTokenAsync(refreshToken, null, null, cancellationToken);

            if (result.IsError)
            {
                throw new Exception(result.Error);
            }

            // The identity provider tokens and account id are copied from oldCredentials so a
            // refresh keeps them; with no old credentials, each becomes an empty string.
            var newOidcCredentials = new OidcCredentials
            {
                IdentityToken = result.IdentityToken,
                AccessToken = result.AccessToken,
                RefreshToken = result.RefreshToken,
                AccessTokenExpiration = result.AccessTokenExpiration,
                IdpIdToken = oldCredentials?.IdpIdToken ?? string.Empty,
                IdpAccessToken = oldCredentials?.IdpAccessToken ?? string.Empty,
                IdpAccountId = oldCredentials?.IdpAccountId ?? string.Empty
            };
            return newOidcCredentials;
        }

        public Task<ClaimsResult> CheckClaimsChallenge(System.Collections.Generic.IEnumerable<string> scopes, string accountId, string claimsChallenge, CancellationToken cancellationToken)
        {
            // For every input, this completes at once with HasCheckedClaims false and never
            // contacts the provider.
            return Task.FromResult(new ClaimsResult { HasCheckedClaims = false });
        }

        private OidcClient CreateOidcClient()
        {
            // Each field maps one-to-one from Profile into the client options, including the
            // secret and both redirect URIs.
            return new OidcClient(new OidcClientOptions
            {
                Authority = Profile.AuthorityUrl,
                ClientId = Profile.ClientId,
                Scope = Profile.Scope,
                RedirectUri = Profile.RedirectUrl,
                ClientSecret = Profile.ClientSecret,
                PostLogoutRedirectUri = Profile.PostLogoutRedirectUrl,
                Browser = GetBrowser(Profile.KcIdpHint)
            });
        }

        /// <summary>
        /// Receives Profile.KcIdpHint, and the browser it returns drives the login and logout pages
        /// that the client opens.
        /// </summary>
        protected abstract IdentityModel.OidcClient.Browser.IBrowser GetBrowser(string kcIdpHint);
    }
}
