/*
 * Bearer-token variant of the shared web client. It leaves the parameters untouched and, after
 * each non-anonymous request is built, asks the OAuth controller for credentials and sets an
 * Authorization header of the form "Bearer " plus the token.
 */
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Network;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class OidcThunderCloudWebClient : ThunderCloudWebClient, IThunderCloudWebClient
    {
        private readonly IOAuthController _authController;


        public OidcThunderCloudWebClient(IOAuthController authController, IObbetixWebClient webClient, Garvelin.Components.Common.ITalnotixLogManager logger)
            : base(webClient, logger)
        {
            _authController = authController;
        }

        /// <summary>
        /// The header must go on the built request, so this uses the post-build hook rather than
        /// the pre-build one.
        /// </summary>
        protected override async Task PostRequestSetup(bool isAnonymous, IObbetixHttpWebRequest request, object userState, CancellationToken cancellationToken)
        {
            if (!isAnonymous)
            {
                await SetupRequestAuthentication(request, cancellationToken);
            }
        }


        protected override Task PreRequestSetup(bool isAnonymous, string url, NameValueCollection requestParams, object userState, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }





        /// <summary>
        /// When the access token is null or empty, no header is added and the request is sent
        /// without one rather than failing.
        /// </summary>
        private async Task SetupRequestAuthentication(IObbetixHttpWebRequest request, CancellationToken cancellationToken)
        {
            var credentials = await _authController?.GetOAuthCredentials(cancellationToken);
            if (!string.IsNullOrEmpty(credentials?.AccessToken))
            {
                request.AddHeader("Authorization", "Bearer " + credentials.AccessToken);
            }
        }
    }
}
