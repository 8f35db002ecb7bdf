// Stand-in for the ThunderCloud web service and its service discovery, which are not in the commit
// (stubs/ThunderCloudWebService): the legacy token and the list of the microservices.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using Garvelin.Components.Microservice;

namespace ThunderCloudWebService
{
    /// <summary>
    /// GetAuthenticationToken.ashx answers the discovery address (this service's /discovery) and a
    /// token, the caller's own access token; /discovery answers the bearer of a valid token the list of
    /// the microservices the client looks up, all on this service.
    /// </summary>
    public sealed class ServiceDiscovery
    {
        // The services the client looks up by name (DiscoveryService.ResolveEndpointUrl and
        // GetAddresses), each at <this service>/ms/X/ for garvelin.X, with the endpoint names its
        // callers use and the paths they imply; the microservices' stand-in serves these paths:
        //   garvelin.appsecret        ms/appsecret/        "get app secrets" = secrets (SecretsService)
        //   garvelin.rainradar        ms/rainradar/        the address itself: ?hour=N and /boundingbox, so
        //                                                  ms/rainradar/?hour=N and ms/rainradar//boundingbox (RainRadarMapExtension)
        //   garvelin.weather          ms/weather/          metar/<ICAO> and taf/<ICAO> (WeatherDataManager)
        //   garvelin.assetmanager     ms/assetmanager/     "get asset" = assets, "patch asset by id" = assets/{assetId} (AssetManagerV2)
        //   garvelin.keycloakwrapper  ms/keycloakwrapper/  "token exchange 3" = tokenexchange (IdpAuthTokenExchangeWebService)
        //   abxkmz.kml_webfeed, abxkmz.drones, abxkmz.gis: kml/, the KML feeds, whose host gets the
        //                                                  token (KmlDownloader's host list)
        private static readonly (string Name, string Address, string[] Endpoints)[] Services =
        {
            ("garvelin.appsecret", "ms/appsecret/", new[] { "get app secrets", "secrets" }),
            ("garvelin.rainradar", "ms/rainradar/", new string[0]),
            ("garvelin.weather", "ms/weather/", new string[0]),
            ("garvelin.assetmanager", "ms/assetmanager/", new[] { "get asset", "assets", "patch asset by id", "assets/{assetId}" }),
            ("garvelin.keycloakwrapper", "ms/keycloakwrapper/", new[] { "token exchange 3", "tokenexchange" }),
            ("abxkmz.kml_webfeed", "kml/", new string[0]),
            ("abxkmz.drones", "kml/", new string[0]),
            ("abxkmz.gis", "kml/", new string[0]),
        };

        private readonly string _baseUrl;

        public ServiceDiscovery(WebServer server)
        {
            _baseUrl = server.BaseUrl;
            ApiRequest.Map(server, "/GetAuthenticationToken.ashx", request => request.ReplyZipped(ApiRequest.Element(new WebServiceConfigDTO
            {
                DiscoveryServiceUrl = _baseUrl + "discovery",
                AccessToken = request.Context.Request.Headers["Authorization"].Substring(7).Trim(),
            }, "root")));
            server.Map("/discovery", Discover);
        }

        private void Discover(HttpListenerContext context)
        {
            if (Jwt.FromBearer(context.Request) == null)
            {
                WebServer.Reply(context.Response, 401, "{\"code\":401,\"message\":\"A valid token is needed\"}");
                return;
            }
            var services = Services.Select(s => new MicroserviceConfigDTO
            {
                Name = s.Name,
                Addresses = new List<string> { _baseUrl + s.Address },
                Endpoints = Enumerable.Range(0, s.Endpoints.Length / 2)
                    .Select(i => new MicroserviceEndpointConfigDTO { Name = s.Endpoints[2 * i], Path = s.Endpoints[2 * i + 1] }).ToList(),
            }).ToList();
            var output = new MemoryStream();
            new DataContractJsonSerializer(typeof(List<MicroserviceConfigDTO>)).WriteObject(output, services);
            WebServer.Reply(context.Response, 200, output.ToArray(), "application/json");
        }
    }
}
