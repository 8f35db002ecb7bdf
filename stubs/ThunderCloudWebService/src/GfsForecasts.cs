// Stand-in for NOAA's GFS forecast filter service (filter_gfs_1p00.pl), which is not in the commit
// (stubs/ThunderCloudWebService).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace ThunderCloudWebService
{
    /// <summary>
    /// GET /cgi-bin/filter_gfs_1p00.pl?file={name}&amp;lev_{N}_mb=on&amp;var_{NAME}=on&amp;... (the
    /// client's GfsForecastsUrl): the GRIB2 messages of the data folder's Gfs/{name} (a GFS 1-degree
    /// file of a forecast hour, named as NOAA names it, e.g. gfs.t00z.pgrb2.1p00.f009) whose
    /// variable and pressure level are among those asked for, whole, as the filter's area is always
    /// the whole globe here. A missing file, or one with no such message, is answered 404.
    /// </summary>
    public sealed class GfsForecasts
    {
        /// <summary>
        /// The variables the client asks for: (discipline, parameter category, parameter number).
        /// </summary>
        private static readonly Dictionary<string, (int, int, int)> s_variables = new Dictionary<string, (int, int, int)>
        {
            { "UGRD", (0, 2, 2) },
            { "VGRD", (0, 2, 3) },
        };

        public GfsForecasts(WebServer server)
        {
            server.Map("/cgi-bin/filter_gfs_1p00.pl", Handle);
        }

        private static void Handle(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var path = Path.GetFileName(query["file"] ?? string.Empty) == query["file"] ? DataFiles.Find("Gfs", query["file"]) : null;
            var variables = query.AllKeys.Where(k => k != null && k.StartsWith("var_") && s_variables.ContainsKey(k.Substring(4))).Select(k => s_variables[k.Substring(4)]).ToList();
            var pascals = query.AllKeys.Where(k => k != null && k.StartsWith("lev_") && k.EndsWith("_mb") && int.TryParse(k.Substring(4, k.Length - 7), out _))
                .Select(k => long.Parse(k.Substring(4, k.Length - 7)) * 100).ToList();

            var output = new MemoryStream();
            var grib = path == null ? new byte[0] : File.ReadAllBytes(path);
            for (long start = 0, length; start + 16 <= grib.Length; start += length)
            {
                length = Number(grib, start + 8, 8);
                if (Number(grib, start, 4) != 0x47524942 || length < 16 || start + length > grib.Length)
                {
                    break;
                }
                // Sections 1 to 3, then the product definition (section 4): its parameter and its
                // first fixed surface (type 100, an isobaric level in Pa, as value / 10^scale).
                var section = start + 16;
                while (section < start + length && grib[section + 4] != 4)
                {
                    section += Number(grib, section, 4);
                }
                if (section >= start + length)
                {
                    continue;
                }
                var scale = grib[section + 23];
                var level = Number(grib, section + 24, 4);
                for (var i = 0; i < scale; i++)
                {
                    level /= 10;
                }
                if (variables.Contains((grib[start + 6], grib[section + 9], grib[section + 10])) && grib[section + 22] == 100 && pascals.Contains(level))
                {
                    output.Write(grib, (int)start, (int)length);
                }
            }
            if (output.Length == 0)
            {
                WebServer.Reply(context.Response, 404, "No such forecast data", "text/plain");
                return;
            }
            WebServer.Reply(context.Response, 200, output.ToArray(), "application/octet-stream");
        }

        /// <summary>
        /// The big-endian unsigned number of these bytes.
        /// </summary>
        private static long Number(byte[] bytes, long offset, int count)
        {
            long value = 0;
            for (var i = 0; i < count; i++)
            {
                value = value << 8 | bytes[offset + i];
            }
            return value;
        }
    }
}
