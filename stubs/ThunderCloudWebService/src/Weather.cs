// Stand-in for the weather microservice (garvelin.weather), which is not in the commit
// (stubs/ThunderCloudWebService).
using System.IO;
using System.Net;

namespace ThunderCloudWebService
{
    /// <summary>
    /// The latest METAR and TAF of an airfield: GET /ms/weather/metar/{ICAO} and /ms/weather/taf/{ICAO}
    /// answer the text of the data folder's Weather/metar/{ICAO}.TXT and Weather/taf/{ICAO}.TXT (the
    /// report's time on the first line, the report below, as in NOAA's station files). An airfield
    /// with no report is answered with no text, which the client keeps as "no current report".
    /// Discovery: service garvelin.weather at /ms/weather/ (the client appends the paths itself).
    /// </summary>
    public sealed class Weather
    {
        public Weather(WebServer server)
        {
            server.Map("/ms/weather/", Handle);
        }

        private static void Handle(HttpListenerContext context)
        {
            var parts = context.Request.Url.AbsolutePath.Substring("/ms/weather/".Length).Split('/');
            if (parts.Length != 2 || (parts[0] != "metar" && parts[0] != "taf"))
            {
                WebServer.Reply(context.Response, 404, "Not found", "text/plain");
                return;
            }
            var path = DataFiles.Find("Weather", parts[0], parts[1].ToUpperInvariant() + ".TXT");
            WebServer.Reply(context.Response, 200, path == null ? string.Empty : File.ReadAllText(path), "text/plain");
        }
    }
}
