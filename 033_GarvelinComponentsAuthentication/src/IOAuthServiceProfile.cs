/*
 * Exposes the settings OpenIDConnectIdentityService copies into its OIDC client options:
 * authority, client id and secret, redirect URLs, scope and identity provider hint. It also tells
 * whether login forces an interactive prompt.
 */
namespace Garvelin.Components.Authentication
{
    public interface IOAuthServiceProfile
    {
        string AuthorityUrl { get; }

        string ClientId { get; }

        string RedirectUrl { get; }
        
        string IdpRedirectUrl { get; }

        string PostLogoutRedirectUrl { get; }

        string Scope { get; }
        string KcIdpHint { get; }

        string ClientSecret { get; }
        
        bool UseInteractiveLogin { get; }
    }
}
