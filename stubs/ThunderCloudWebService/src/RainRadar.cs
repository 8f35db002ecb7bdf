// Stand-in for the rain radar microservice (garvelin.rainradar), which is not in the commit
// (stubs/ThunderCloudWebService).
using System;
using System.Globalization;
using System.IO;
using System.Net;

namespace ThunderCloudWebService
{
    /// <summary>
    /// The radar images over the area of the data folder's RainRadar/boundingbox.json
    /// ({"topLeft":{"Latitude":..,"Longitude":..},"bottomRight":{..}}): GET /ms/rainradar/boundingbox
    /// answers that file, GET /ms/rainradar/?hour={offset} the image of the hour that many hours
    /// from now, RainRadar/{yyyyMMddHH}.png (UTC). What is missing is answered 404. Discovery:
    /// service garvelin.rainradar at /ms/rainradar/ (the client appends the paths itself).
    /// </summary>
    public sealed class RainRadar
    {
        public RainRadar(WebServer server)
        {
            server.Map("/ms/rainradar/", Handle);
        }

        private static void Handle(HttpListenerContext context)
        {
            string path = null;
            var rest = context.Request.Url.AbsolutePath.Substring("/ms/rainradar/".Length).Trim('/');
            if (rest == "boundingbox")
            {
                path = DataFiles.Find("RainRadar", "boundingbox.json");
            }
            else if (rest.Length == 0 && int.TryParse(context.Request.QueryString["hour"], out var hour))
            {
                path = DataFiles.Find("RainRadar", DateTime.UtcNow.AddHours(hour).ToString("yyyyMMddHH", CultureInfo.InvariantCulture) + ".png");
            }
            if (path == null)
            {
                WebServer.Reply(context.Response, 404, "Not found", "text/plain");
                return;
            }
            WebServer.Reply(context.Response, 200, File.ReadAllBytes(path), rest.Length == 0 ? "image/png" : "application/json");
        }
    }
}
