// Stand-in for the ThunderCloud identity provider, which is not in the commit (stubs/ThunderCloudWebService):
// its tokens.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.Json;

namespace ThunderCloudWebService
{
    /// <summary>
    /// Unsigned JSON web tokens ("alg":"none"): the client reads their claims and checks no signature.
    /// </summary>
    public static class Jwt
    {
        public static string Create(IDictionary<string, object> claims)
        {
            return Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"none\",\"typ\":\"JWT\"}")) + "."
                + Base64Url(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(claims))) + ".";
        }

        /// <summary>
        /// The claims of a token that has not expired, or null.
        /// </summary>
        public static Dictionary<string, JsonElement> Read(string token)
        {
            var parts = (token ?? string.Empty).Split('.');
            if (parts.Length != 3)
            {
                return null;
            }
            try
            {
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                var claims = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
                return claims.TryGetValue("exp", out var exp) && exp.GetInt64() > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? claims : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The claims of the request's bearer token, or null where it has none that is a valid access
        /// token.
        /// </summary>
        public static Dictionary<string, JsonElement> FromBearer(HttpListenerRequest request)
        {
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            var claims = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? Read(authorization.Substring(7).Trim()) : null;
            return claims != null && claims.TryGetValue("typ", out var type) && type.GetString() == "Bearer" ? claims : null;
        }

        public static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
