// Stand-in for the data servers the client reads map tiles, its news page and KML feeds from, which
// are not in the commit (stubs/ThunderCloudWebService): the files the user puts in the data folder.
using System;
using System.IO;
using System.Net;
using System.Web;
using Garvelin.ThunderCloud.General;

namespace ThunderCloudWebService
{
    /// <summary>
    /// The data folder (setting DataFolder, relative to this program's folder), which holds the
    /// outside data the services hand out, and the files served from it as they are: map tiles
    /// (/Tiles/{z}/{x}/{y}.png, the client's OnlineMapSourceUrl), the news page (/News/, the client's
    /// HttpNewsUrl) and KML/KMZ feeds (/kml/{name}, the address of an overlay's network link; the
    /// client sends those over https, on the port of the setting KmlHttpsPort). A missing file is
    /// answered 404.
    /// </summary>
    public sealed class DataFiles
    {
        public DataFiles(WebServer server)
        {
            server.Map("/Tiles/", context => Serve(context, "Tiles"));
            server.Map("/News/", context => Serve(context, "News"));
            server.Map("/kml/", context => Serve(context, "Kml"));
            var kmlHttpsPort = ConfigHelper.GetAppSettingInt("KmlHttpsPort", 0);
            if (kmlHttpsPort > 0)
            {
                server.ListenHttps(kmlHttpsPort);
            }
        }

        /// <summary>
        /// The path of a file of the data folder, or null where it has none.
        /// </summary>
        public static string Find(params string[] parts)
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigHelper.GetAppSetting("DataFolder") ?? "Data");
            var path = Path.Combine(folder, Path.Combine(parts));
            return File.Exists(path) ? path : null;
        }

        /// <summary>
        /// The file of a folder of the data folder that the rest of the request's path names
        /// (index.html for the folder itself).
        /// </summary>
        private static void Serve(HttpListenerContext context, string folder)
        {
            var rest = context.Request.Url.AbsolutePath.Substring(folder.Length + 2).TrimStart('/');
            var path = Find(folder, Uri.UnescapeDataString(rest.Length == 0 ? "index.html" : rest));
            if (path == null)
            {
                WebServer.Reply(context.Response, 404, "Not found", "text/plain");
                return;
            }
            WebServer.Reply(context.Response, 200, File.ReadAllBytes(path), MimeMapping.GetMimeMapping(path));
        }
    }
}
