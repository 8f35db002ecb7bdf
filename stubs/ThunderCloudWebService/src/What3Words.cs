// Stand-in for the what3words service, which is not in the commit (stubs/ThunderCloudWebService).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace ThunderCloudWebService
{
    /// <summary>
    /// GET /what3words/v3/convert-to-coordinates?words=&amp;key= (the client's What3WordsUrl): the
    /// position of the three words in the data folder's What3Words.csv (lines "words,lat,lng"), for
    /// the key of the secret W3W_ApiKey; an address it does not hold is answered as what3words
    /// answers one that does not exist.
    /// </summary>
    public sealed class What3Words
    {
        public What3Words(WebServer server)
        {
            server.Map("/what3words/v3/convert-to-coordinates", Handle);
        }

        private static void Handle(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            if (string.IsNullOrEmpty(query["key"]) || query["key"] != Secrets.Get("W3W_ApiKey"))
            {
                Error(context.Response, 401, "InvalidKey", "Authentication failed; invalid API key");
                return;
            }
            var path = DataFiles.Find("What3Words.csv");
            var line = path == null ? null : File.ReadLines(path).Select(l => l.Split(','))
                .FirstOrDefault(l => l.Length == 3 && string.Equals(l[0].Trim(), query["words"], StringComparison.OrdinalIgnoreCase));
            if (line == null)
            {
                Error(context.Response, 400, "BadWords", "Invalid or non-existent 3 word address");
                return;
            }
            WebServer.Reply(context.Response, 200, JsonSerializer.Serialize(new
            {
                coordinates = new { lat = double.Parse(line[1], CultureInfo.InvariantCulture), lng = double.Parse(line[2], CultureInfo.InvariantCulture) },
                words = line[0].Trim(),
            }));
        }

        private static void Error(HttpListenerResponse response, int status, string code, string message)
        {
            WebServer.Reply(response, status, JsonSerializer.Serialize(new { error = new { code, message } }));
        }
    }
}
