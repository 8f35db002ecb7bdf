/*
 * Adapts the OIDC client's browser contract to an embedded WebView2 login window. InvokeAsync
 * moves to the main thread and builds the window through WebAuthenticatorBuilder with the
 * configured user data folder and identity-provider hint. The window is owned by the current top
 * form, and the caller gets a task tied to that window's outcome. Failures are logged before they
 * reach the caller.
 */
using System.Threading;
using System.Threading.Tasks;
using Talnotix.Core;
using Garvelin.Components.Common;
using IdentityModel.OidcClient.Browser;

namespace Garvelin.Components.Authentication.Windows
{

    public class WebAuthenticatorBrowser : IBrowser
    {
        private readonly IWindowsCurrentTopForm _mainFormResolver;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ITalnotixLogManager _logger;
        private readonly string _callbackUrl;
        private readonly string _keycloakIdpHint;
        private readonly string _userDataFolder;

        public WebAuthenticatorBrowser(
            IWindowsCurrentTopForm parentFormResolver,
            IMainThreadDispatcher mainThreadDispactcher,
            ITalnotixLogManager logger,
            string kcIdpHint,
            string callbackUrl,
            string userDataFolder)
        {
            _mainFormResolver = parentFormResolver;
            _mainThreadDispatcher = mainThreadDispactcher;
            _logger = logger;
            _keycloakIdpHint = kcIdpHint;
            _callbackUrl = callbackUrl;
            _userDataFolder = userDataFolder;
        }

        /// <summary>
        /// The returned task is not the dispatched delegate's task but a completion source filled
        /// from inside it. That way callers await the window's outcome on whichever thread the
        /// dispatcher runs it.
        /// </summary>
        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken)
        {
            var taskCompletionSource = new TaskCompletionSource<BrowserResult>();
            _mainThreadDispatcher.ExecuteOnMainThread(async () =>
            {
                try
                {
                    var result = await WebAuthenticatorBuilder
                        .CreateWith(options)
                        .UseUserDataFolder(_userDataFolder)
                        .UseIdpHint(_keycloakIdpHint)
                        .Start(_mainFormResolver.Form);
                    taskCompletionSource.SetResult(result);
                } catch (System.Exception ex)
                {
                    _logger.Log(TalnotixLogLevel.Error, $"WebAuthenticatorBrowser.InvokeAsync failed: {ex.Message}");
                    _logger.Log(TalnotixLogLevel.Error, ex.StackTrace);
                    // A user closing the window surfaces as a TaskCanceledException from the form,
                    // and this catch takes it too. The returned task therefore faults with that
                    // exception rather than ending canceled.
                    taskCompletionSource.SetException(ex);
                }
            });
            return taskCompletionSource.Task;
        }
    }
}
