/*
 * Fetches remote configuration settings. It builds a request to the GetConfigSettings.ashx handler
 * under the given base URL and sends it through the web client. It then unzips the response into
 * text, deserialises that text as a RemoteConfigSettingsDTO and returns its nested Config object.
 */
using System.Threading;
using System.Threading.Tasks;
using Garvelin.Components.Common;
using Garvelin.Components.Network;

namespace Garvelin.Components.ThunderCloud.Client
{
    public class RemoteConfigService
        : IRemoteConfigService
    {
        private readonly IObbetixWebClient _webClient;
        private readonly IXmlSerialisationService _serialisationService;

        public RemoteConfigService(IObbetixWebClient webClient, 
            IXmlSerialisationService serialisaionService)
        {
            this._webClient = webClient;
            this._serialisationService = serialisaionService;
        }

        public async Task<RemoteConfigDTO> GetConfig(string serviceBaseUrl, CancellationToken cancellationToken)
        {
            // The base URL is joined without a separator, so it must already end with a slash or
            // the handler name runs into its last path segment.
            var url = $"{serviceBaseUrl}GetConfigSettings.ashx";
            var request = this._webClient.CreateRequest(url);
            var zip = await this._webClient.SendRequest(request, cancellationToken);
            string content = ZipUtility.UnzipContent(zip);

            var config = this._serialisationService
                .DeserialiseFromString<RemoteConfigSettingsDTO>(content, true);

            return config.Config;
        }
    }
}
