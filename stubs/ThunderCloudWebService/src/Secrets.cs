// Stand-in for the app secrets microservice (garvelin.appsecret), which is not in the commit
// (stubs/ThunderCloudWebService).
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace ThunderCloudWebService
{
    /// <summary>
    /// The keys of the settings whose names start with "Secret." (the user's own keys: none ships),
    /// for a bearer of an access token. Discovery: service garvelin.appsecret at /ms/appsecret/,
    /// endpoint "get app secrets" = path "secrets".
    /// </summary>
    public sealed class Secrets
    {
        private const string Prefix = "Secret.";

        public Secrets(WebServer server)
        {
            server.Map("/ms/appsecret/secrets", Handle);
        }

        /// <summary>
        /// The value of the secret of this name, or null.
        /// </summary>
        public static string Get(string name)
        {
            return ConfigurationManager.AppSettings[Prefix + name];
        }

        private static void Handle(HttpListenerContext context)
        {
            if (Jwt.FromBearer(context.Request) == null)
            {
                WebServer.Reply(context.Response, 401, "{\"error\":\"invalid_token\"}");
                return;
            }
            var secrets = ConfigurationManager.AppSettings.AllKeys.Where(k => k.StartsWith(Prefix))
                .Select(k => new { key = k.Substring(Prefix.Length), value = ConfigurationManager.AppSettings[k] });
            WebServer.Reply(context.Response, 200, JsonSerializer.Serialize(secrets));
        }
    }
}
