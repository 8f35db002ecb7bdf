/*
 * Collects browser options, a user data folder and an identity-provider hint through chained
 * calls. Start then builds the login window with the resolved URL, using the options' end URL as
 * callback, and returns its result task.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using IdentityModel.OidcClient.Browser;

namespace Garvelin.Components.Authentication.Windows
{
    internal class WebAuthenticatorBuilder
    {
        private readonly BrowserOptions _browserOptions;
        private string _userDataFolder;
        private string _idpHint;
        public static WebAuthenticatorBuilder CreateWith(BrowserOptions options)
        {
            return new WebAuthenticatorBuilder(options);
        }

        public WebAuthenticatorBuilder UseIdpHint(string hint)
        {
            _idpHint = hint;
            return this;
        }

        public WebAuthenticatorBuilder UseUserDataFolder(string path)
        {
            _userDataFolder = path;
            return this;
        }

        public Task<BrowserResult> Start(Form parent)
        {
            var authenticationUrl = ResolveAuthenticationUrl(_browserOptions, _idpHint);
            var form = new WebAuthenticatorBrowserForm(
                _userDataFolder,
                authenticationUrl,
                _browserOptions.EndUrl
            );
            return form.Start(parent);
        }

        /// <summary>
        /// Protected, so instances come from CreateWith.
        /// </summary>
        protected WebAuthenticatorBuilder(BrowserOptions options)
        {
            _browserOptions = options;
        }

        private static string ResolveAuthenticationUrl(BrowserOptions options, string keycloakIdpHint)
        {
            if (!string.IsNullOrEmpty(keycloakIdpHint))
            {
                return $"{options.StartUrl}&kc_idp_hint={keycloakIdpHint}";
            }
            return options.StartUrl;
        }
    }
}
