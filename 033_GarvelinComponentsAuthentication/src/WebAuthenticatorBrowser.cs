/*
 * Acts as the OidcClient browser by opening MAUI's WebAuthenticator on the main thread, then
 * turning the callback's properties back into a URL that OidcClient can parse. InvokeAsync returns
 * a TaskCompletionSource task that the dispatched work completes. A one-slot semaphore per
 * instance lets only one login page open at a time; a second call that waits more than 30 seconds
 * gets a Timeout result. The start URL gains kc_idp_hint and login_hint parameters when those
 * values are set.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Common.Extensions;
using IdentityModel.OidcClient.Browser;
using Microsoft.Maui.Authentication;

namespace Garvelin.Components.Authentication;

public class WebAuthenticatorBrowser : IBrowser
{
    private readonly IMainThreadDispatcher _mainThreadDispatcher;
    private readonly ITalnotixLogManager _logger;
    private readonly string _storedUsername;
    private readonly string _callbackUrl;
    private readonly string _keycloakIdpHint;
    /// <summary>
    /// This semaphore is per instance, so it only serialises logins that go through the same
    /// browser object.
    /// </summary>
    private readonly SemaphoreSlim _keycloakLoginSemaphore;

    public WebAuthenticatorBrowser(IMainThreadDispatcher mainThreadDispatcher, ITalnotixLogManager logger, string storedUsername, string kcIdpHint, string callbackUrl)
    {
        _mainThreadDispatcher = mainThreadDispatcher;
        _logger = logger;
        _storedUsername = storedUsername;
        _keycloakIdpHint = kcIdpHint;
        _callbackUrl = callbackUrl;
        _keycloakLoginSemaphore = new SemaphoreSlim(1,1);

        _logger.LogDebug($"{nameof(WebAuthenticatorBrowser)} constructor called.");
    }

    public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken)
    {
        // The result is delivered from inside the dispatched delegate, so the returned task
        // completes when the login finishes rather than when dispatching returns.
        var tcs = new TaskCompletionSource<BrowserResult>();

        _mainThreadDispatcher.ExecuteOnMainThread(async () =>
        {
            var semaphoreAcquired = false;
            try
            {
                // Cancellation makes WaitAsync throw, and the catch block below turns that into a
                // faulted task.
                semaphoreAcquired = await _keycloakLoginSemaphore.WaitAsync(TimeSpan.FromSeconds(30), cancellationToken);
                if (semaphoreAcquired)
                {
                    _logger.LogDebug($@"Showing keycloak login page");
                    // The options.EndUrl needs to be added as a valid Callback URL in Keycloak:
                    var cbUrl = string.IsNullOrEmpty(_callbackUrl) ? options.EndUrl : _callbackUrl;
                    // The hint is appended with '&', which relies on the start URL already having
                    // a query. For example, the hint "corp" adds "&kc_idp_hint=corp".
                    var startUrl = string.IsNullOrEmpty(_keycloakIdpHint) ? options.StartUrl : $@"{options.StartUrl}&kc_idp_hint={_keycloakIdpHint}";

                    if (!string.IsNullOrWhiteSpace(_storedUsername))
                    {
                        // The username is escaped, so "a b@x" becomes "a%20b%40x".
                        startUrl += $@"&login_hint={Uri.EscapeDataString(_storedUsername)}";
                    }

                    // A private browser session is requested, so cookies from an earlier sign-in
                    // are not reused.
                    var webAuthenticatorResult = await WebAuthenticator.AuthenticateAsync(new WebAuthenticatorOptions
                    {
                        Url = new Uri(startUrl),
                        CallbackUrl = new Uri(cbUrl),
                        PrefersEphemeralWebBrowserSession = true
                    }, cancellationToken);

                    // The response is always rebuilt against options.EndUrl, even when a custom
                    // callback URL was used for the web authenticator.
                    var responseData = ToRawIdentityUrl(options.EndUrl, webAuthenticatorResult);

                    tcs.SetResult(new BrowserResult
                    {
                        ResultType = BrowserResultType.Success,
                        Response = responseData
                    });
                }
                else
                {
                    tcs.SetResult(new BrowserResult
                    {
                        ResultType = BrowserResultType.Timeout,
                        Error = "Another login page is already open."
                    });
                }
            }
            catch (Exception ex)
            {
                // Every failure, including cancellation, is logged and passed to the caller
                // through the task instead of being thrown here.
                _logger.Log(TalnotixLogLevel.Warn, "WebAuthenticatorBrowser.InvokeAsync failed: " + ex.Message);
                tcs.SetException(ex);
            }
            finally
            {
                // The semaphore is released only if it was acquired, so a timed-out wait does not
                // free another login's slot.
                if (semaphoreAcquired)
                {
                    _keycloakLoginSemaphore.Release();
                }
            }
        });
        return tcs.Task;
    }

    private string ToRawIdentityUrl(string redirectUrl, WebAuthenticatorResult result)
    {
        var parameters = result.Properties.Select(pair => pair.Key + "=" + pair.Value);
        var values = string.Join("&", parameters);
        return redirectUrl + "#" + values;
    }
}
