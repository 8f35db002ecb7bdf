/*
 * Runs OIDC login, logout and token refresh through IdentityModel's OidcClient, configured from an
 * IOAuthServiceProfile. Authenticate, Logout and RefreshToken each build a fresh client through
 * CreateOidcClient, which asks the subclass's GetBrowser for the browser using the profile's
 * KcIdpHint. Any result that reports an error is thrown as a plain Exception carrying the error
 * text. Successful results are mapped to OidcCredentials, with the identity-provider fields left
 * empty on login and carried over from the old credentials on refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Parameters = IdentityModel.Client.Parameters;

namespace Garvelin.Components.Authentication;

public abstract class OpenIDConnectIdentityService : IOpenIDConnectIdentityService
{
    public IOAuthServiceProfile Profile { get; }

    public OpenIDConnectIdentityService(IOAuthServiceProfile profile)
    {
        Profile = profile;
    }

    public abstract Task Reset();
    /// <summary>
    /// Called every time a client is created, with the profile's Keycloak hint. Subclasses may
    /// return a cached browser.
    /// </summary>
    protected abstract IBrowser GetBrowser(string kcIdpHint);

    public async Task<IOidcCredentials> Authenticate(CancellationToken cancellationToken)
    {
        var client = CreateOidcClient();
        LoginResult loginResult;

        // prompt=login is the standard OIDC request to show the login page even when a session
        // already exists. Both branches ask for the same audience.
        if (Profile.UseInteractiveLogin)
        {
            var extraParameters = new Parameters();
            extraParameters.AddRequired("prompt", "login");
            extraParameters.AddRequired("audience", "Garvelin-App-client");
            loginResult = await client.LoginAsync(new LoginRequest { FrontChannelExtraParameters = extraParameters }, cancellationToken);
        }
        else
        {
            var extraParameters = new Parameters();
            extraParameters.AddRequired("audience", "Garvelin-App-client");
            loginResult = await client.LoginAsync(new LoginRequest { FrontChannelExtraParameters = extraParameters }, cancellationToken);
        }

        if (loginResult.IsError)
        {
            throw new Exception(loginResult.Error);
        }

        // This flow yields only the tokens returned by OidcClient, so the three identity-provider
        // fields are set to empty strings.
        return new OidcCredentials
        {
            IdentityToken = loginResult.IdentityToken,
            AccessToken = loginResult.AccessToken,
            RefreshToken = loginResult.RefreshToken,
            AccessTokenExpiration = loginResult.AccessTokenExpiration,
            IdpIdToken = string.Empty,
            IdpAccessToken = string.Empty,
            IdpAccountId = string.Empty
        };
    }

    /// <summary>
    /// Ends the session using the identity token as the hint, with the browser in hidden display
    /// mode. It returns true only on success and throws otherwise.
    /// </summary>
    public async Task<bool> Logout(string identityToken, CancellationToken cancellationToken, IOidcCredentials credentials)
    {
        var client = CreateOidcClient();
        var logoutResult = await client.LogoutAsync(new LogoutRequest
            { IdTokenHint = identityToken, BrowserDisplayMode = DisplayMode.Hidden }, cancellationToken);
        if (logoutResult.IsError)
        {
            throw new Exception(logoutResult.Error);
        }

        return true;
    }

    public async Task<IOidcCredentials> RefreshToken(string refreshToken, CancellationToken cancellationToken, IOidcCredentials oldCredentials = null)
    {
        Console.WriteLine($@"*** OIDC OpenIdConnectIdentityService.RefreshToken");
        var client = CreateOidcClient();
        // A refresh does not open the browser, but the client is still built with one from
        // GetBrowser.
        var refreshResult = await client.RefreshTokenAsync(refreshToken: refreshToken, cancellationToken: cancellationToken);

        if (refreshResult.IsError)
        {
            throw new Exception(refreshResult.Error);
        }

        // The identity-provider fields are copied from oldCredentials so that a refresh keeps
        // them, and they are empty when no old credentials are given.
        return new OidcCredentials
        {
            IdentityToken = refreshResult.IdentityToken,
            AccessToken = refreshResult.AccessToken,
            RefreshToken = refreshResult.RefreshToken,
            AccessTokenExpiration = refreshResult.AccessTokenExpiration,
            IdpIdToken = oldCredentials?.IdpIdToken ?? string.Empty,
            IdpAccessToken = oldCredentials?.IdpAccessToken ?? string.Empty,
            IdpAccountId = oldCredentials?.IdpAccountId ?? string.Empty,
        };
    }

    public Task<ClaimsResult> CheckClaimsChallenge(IEnumerable<string> scopes, string accountId, string claimsChallenge, CancellationToken cancellationToken)
    {
        // This service never checks a claims challenge and always reports that no check was made.
        return Task.FromResult(new ClaimsResult { HasCheckedClaims = false });
    }

    private OidcClient CreateOidcClient()
    {
        // Every setting comes from the profile, so a change to the profile is picked up on the
        // next call.
        var options = new OidcClientOptions
        {
            Authority = Profile.AuthorityUrl,
            ClientId = Profile.ClientId,
            Scope = Profile.Scope,
            RedirectUri = Profile.RedirectUrl,
            ClientSecret = Profile.ClientSecret,
            PostLogoutRedirectUri = Profile.PostLogoutRedirectUrl,
            Browser = GetBrowser(Profile.KcIdpHint)
        };

        var oidcClient = new OidcClient(options);
        return oidcClient;
    }
}
