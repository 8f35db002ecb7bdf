/*
 * Basic-credential variant of the shared web client. Before each non-anonymous request is built,
 * it fetches a username and password from the auth controller and adds them to the request
 * parameters. Those parameters then travel in the query string or in the parameter dictionary,
 * depending on paramsOnUrl. The three authenticated entry points first swap a null parameter
 * collection for an empty one, because the credentials are added to that collection in place. The
 * post-build hook does nothing here.
 */
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Authentication;
using Garvelin.Components.Network;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class BasicThunderCloudWebClient : ThunderCloudWebClient, IThunderCloudWebClient
    {
        private readonly IBasicAuthController _authController;


        public BasicThunderCloudWebClient(IBasicAuthController authController, IObbetixWebClient webClient, Garvelin.Components.Common.ITalnotixLogManager logger)
            : base(webClient, logger)
        {
            _authController = authController;
        }


        public override Task<IThunderCloudWebClientResponse> ObbetixDownloadData(string url, NameValueCollection requestParams, object userState, bool paramsOnUrl, CancellationToken cancellationToken, System.Action<IThunderCloudWebClientProgress> progressCallback)
        {
            // An empty collection lets PreRequestSetup add credentials even when the caller passed
            // none. The anonymous entry points are not overridden, so they pass a null collection
            // through unchanged.
            requestParams = requestParams ?? new NameValueCollection();
            return base.ObbetixDownloadData(url, requestParams, userState, paramsOnUrl, cancellationToken, progressCallback);
        }

        public override Task<IThunderCloudWebClientResponse> ObbetixUploadData(string url, NameValueCollection requestParams, byte[] data, object userState, bool paramsOnUrl, CancellationToken cancellationToken, System.Action<IThunderCloudWebClientProgress> progressCallback)
        {
            requestParams = requestParams ?? new NameValueCollection();
            return base.ObbetixUploadData(url, requestParams, data, userState, paramsOnUrl, cancellationToken, progressCallback);
        }

        public override Task<IThunderCloudWebClientResponse> ObbetixDownloadFile(string url, string filename, NameValueCollection requestParams, object userState, bool paramsOnUrl, bool resumable, CancellationToken cancellationToken, System.Action<IThunderCloudWebClientProgress> progressCallback)
        {
            requestParams = requestParams ?? new NameValueCollection();
            return base.ObbetixDownloadFile(url, filename, requestParams, userState, paramsOnUrl, resumable, cancellationToken, progressCallback);
        }


        /// <summary>
        /// Nothing is needed once the request exists, since the credentials are already folded into
        /// its parameters.
        /// </summary>
        protected override Task PostRequestSetup(bool isAnonymous, IObbetixHttpWebRequest request, object userState, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }


        /// <summary>
        /// This runs before the base class creates the request, which is why the credentials end up
        /// inside the URL or parameter dictionary that the base class builds.
        /// </summary>
        protected override async Task PreRequestSetup(bool isAnonymous, string url, NameValueCollection requestParams, object userState, CancellationToken cancellationToken)
        {
            if (!isAnonymous)
            {
                await SetupRequestAuthentication(requestParams, cancellationToken);
            }
        }






        /// <summary>
        /// Credentials are added only when the collection exists and both username and password are
        /// non-empty. Otherwise the request goes out without them and no error is raised.
        /// </summary>
        private async Task SetupRequestAuthentication(NameValueCollection requestParams, CancellationToken cancellationToken)
        {
            var credentials = await _authController?.GetBasicCredentials(cancellationToken);

            if (requestParams != null)
            {
                if (!string.IsNullOrEmpty(credentials?.Username))
                {
                    if (!string.IsNullOrEmpty(credentials?.Password))
                    {
                        requestParams.Add("username", credentials.Username);
                        requestParams.Add("password", credentials.Password);
                    }
                }
            }
        }
    }
}
