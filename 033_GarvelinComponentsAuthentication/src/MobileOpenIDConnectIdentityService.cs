/*
 * Mobile subclass of the OIDC identity service. It supplies a WebAuthenticatorBrowser as the
 * browser for the OIDC client, passing the login mode's username as the login hint and the
 * requested Keycloak identity-provider hint. Reset does nothing here.
 */
using System.Threading.Tasks;
using Garvelin.Components.Authentication.Models;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using IdentityModel.OidcClient.Browser;

namespace Garvelin.Components.Authentication;

public class MobileOpenIDConnectIdentityService : OpenIDConnectIdentityService
{
    private readonly IMainThreadDispatcher _mainThreadDispatcher;
    private readonly ITalnotixLogManager _logger;
    private readonly LoginMode _loginMode;
    private WebAuthenticatorBrowser _webAuthenticatorBrowser;
    private string _kcIdpHint;

    public MobileOpenIDConnectIdentityService(IOAuthServiceProfile profile, IMainThreadDispatcher mainThreadDispatcher, ITalnotixLogManager logger,
        LoginMode loginMode) : base(profile)
    {
        _mainThreadDispatcher = mainThreadDispatcher;
        _logger = logger;
        _loginMode = loginMode;
        _logger.LogDebug($"{nameof(MobileOpenIDConnectIdentityService)} constructor called");
    }

    public override Task Reset()
    {
        return Task.CompletedTask;
    }

    protected override IBrowser GetBrowser(string kcIdpHint)
    {
        // The browser is reused for as long as the hint stays the same. A different hint, null
        // included, discards it so that the next browser is built with the new hint.
        if (kcIdpHint != _kcIdpHint)
        {
            _webAuthenticatorBrowser = null;
            _kcIdpHint = kcIdpHint;
        }

        // The callback URL is null, so the browser falls back to the end URL supplied in the OIDC
        // browser options.
        _webAuthenticatorBrowser ??= new WebAuthenticatorBrowser(_mainThreadDispatcher, _logger, _loginMode?.Username, kcIdpHint, null);

        return _webAuthenticatorBrowser;
    }
}
