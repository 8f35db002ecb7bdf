// Stand-in for the asset manager microservice (garvelin.assetmanager), which is not in the commit
// (stubs/ThunderCloudWebService).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace ThunderCloudWebService
{
    /// <summary>
    /// The assets kept in the data folder's Assets.json, a JSON array of assets in the service's
    /// shape ({"id","organisationId","name","displayName","operations":[operation uids],...}).
    /// Discovery: service garvelin.assetmanager at /ms/assetmanager/, endpoints "get asset" = path
    /// "assets" (GET ?OrganisationId=&amp;operationId=: the organisation's assets, those of the
    /// operation where one is given) and "patch asset by id" = path "assets/{assetId}" (PATCH
    /// {"assetId","changedBy","changeArray":[{"parameterName","parameterValue"}]}: sets those
    /// properties and keeps the file).
    /// </summary>
    public sealed class AssetManager
    {
        private static readonly object s_fileLock = new object();

        public AssetManager(WebServer server)
        {
            server.Map("/ms/assetmanager/assets", Handle);
        }

        private static void Handle(HttpListenerContext context)
        {
            if (Jwt.FromBearer(context.Request) == null)
            {
                WebServer.Reply(context.Response, 401, "{\"error\":\"invalid_token\"}");
                return;
            }
            var id = context.Request.Url.AbsolutePath.Substring("/ms/assetmanager/assets".Length).Trim('/');
            lock (s_fileLock)
            {
                var path = DataFiles.Find("Assets.json");
                var assets = path == null ? new JsonArray() : JsonNode.Parse(File.ReadAllText(path)).AsArray();
                if (context.Request.HttpMethod == "GET" && id.Length == 0)
                {
                    var query = context.Request.QueryString;
                    var found = assets.Where(a => SameId(a["organisationId"], query["OrganisationId"])
                        && (string.IsNullOrEmpty(query["operationId"]) || (a["operations"]?.AsArray().Any(o => SameId(o, query["operationId"])) ?? false)));
                    WebServer.Reply(context.Response, 200, new JsonArray(found.Select(a => a.DeepClone()).ToArray()).ToJsonString());
                }
                else if (context.Request.HttpMethod == "PATCH" && assets.FirstOrDefault(a => SameId(a["id"], id)) is JsonObject asset)
                {
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        var change = JsonNode.Parse(reader.ReadToEnd());
                        foreach (var property in change["changeArray"].AsArray())
                        {
                            asset[(string)property["parameterName"]] = (string)property["parameterValue"];
                        }
                        asset["changedBy"] = (string)change["changedBy"];
                    }
                    File.WriteAllText(path, assets.ToJsonString());
                    WebServer.Reply(context.Response, 200, asset.ToJsonString());
                }
                else
                {
                    WebServer.Reply(context.Response, 404, "{\"error\":\"asset not found\"}");
                }
            }
        }

        private static bool SameId(JsonNode node, string id)
        {
            return Guid.TryParse((string)node, out var a) && Guid.TryParse(id, out var b) && a == b;
        }
    }
}
