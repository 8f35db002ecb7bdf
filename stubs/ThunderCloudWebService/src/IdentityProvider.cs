// Stand-in for the ThunderCloud identity provider (OpenID Connect), which is not in the commit
// (stubs/ThunderCloudWebService).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;
using Garvelin.ThunderCloud.DataAccess;
using Garvelin.ThunderCloud.General;

namespace ThunderCloudWebService
{
    /// <summary>
    /// The realm garvelin: discovery document, key set, authorization (no login page: it signs in the
    /// user of the setting SignInUser and sends the browser back to the client's redirect address
    /// with a code), token (authorization code checked against its PKCE challenge, refresh token),
    /// user info and end of session. Tokens are unsigned JWTs whose subject is the user's id in
    /// Garvelin2.db; the refresh token carries its user, so it outlives a restart.
    /// </summary>
    public sealed class IdentityProvider
    {
        private const string RealmPath = "/realms/garvelin";
        private const int AccessTokenSeconds = 300;
        private const int RefreshTokenSeconds = 30 * 24 * 3600;
        private const int CodeSeconds = 60;

        private readonly string _authority;
        private readonly ConcurrentDictionary<string, AuthorizationCode> _codes = new ConcurrentDictionary<string, AuthorizationCode>();

        public IdentityProvider(WebServer server)
        {
            _authority = server.BaseUrl.TrimEnd('/') + RealmPath;
            server.Map(RealmPath + "/", Handle);
        }

        private void Handle(HttpListenerContext context)
        {
            switch (context.Request.Url.AbsolutePath.Substring(RealmPath.Length))
            {
                case "/.well-known/openid-configuration":
                    Reply(context.Response, 200, new Dictionary<string, object>
                    {
                        { "issuer", _authority },
                        { "authorization_endpoint", _authority + "/protocol/openid-connect/auth" },
                        { "token_endpoint", _authority + "/protocol/openid-connect/token" },
                        { "userinfo_endpoint", _authority + "/protocol/openid-connect/userinfo" },
                        { "end_session_endpoint", _authority + "/protocol/openid-connect/logout" },
                        { "jwks_uri", _authority + "/protocol/openid-connect/certs" },
                    });
                    break;
                case "/protocol/openid-connect/certs":
                    // The key set is empty because these tokens carry no signature, whereas a real
                    // OpenID Connect provider publishes here the public keys its tokens are signed
                    // with.
                    WebServer.Reply(context.Response, 200, "{\"keys\":[]}");
                    break;
                case "/protocol/openid-connect/auth":
                    Authorize(context);
                    break;
                case "/protocol/openid-connect/token":
                    Token(context);
                    break;
                case "/protocol/openid-connect/userinfo":
                    UserInfo(context);
                    break;
                // No session is ended here, so tokens already issued stay valid until they expire,
                // and post_logout_redirect_uri is not matched against registered addresses as a
                // real provider matches it.
                case "/protocol/openid-connect/logout":
                    var postLogout = context.Request.QueryString["post_logout_redirect_uri"];
                    if (string.IsNullOrEmpty(postLogout))
                    {
                        WebServer.Reply(context.Response, 200, "Signed out", "text/plain");
                    }
                    else
                    {
                        WebServer.Redirect(context.Response, AddQuery(postLogout, "state", context.Request.QueryString["state"]));
                    }
                    break;
                default:
                    WebServer.Reply(context.Response, 404, "Not found", "text/plain");
                    break;
            }
        }

        private void Authorize(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var redirectUri = query["redirect_uri"];
            // client_id and redirect_uri are not checked against any registered clients, and
            // request parameters such as scope and prompt are ignored; a real provider refuses a
            // redirect_uri that does not exactly match a registered one.
            if (string.IsNullOrEmpty(redirectUri) || query["response_type"] != "code")
            {
                WebServer.Reply(context.Response, 400, "A code request with a redirect_uri is needed", "text/plain");
                return;
            }

            // the settings file read again (Mono's RefreshSection reads nothing new)
            var user = KnownUsers.Find(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["SignInUser"]?.Value);
            if (user == null)
            {
                WebServer.Redirect(context.Response, AddQuery(AddQuery(redirectUri, "error", "access_denied"), "state", query["state"]));
                return;
            }

            var code = Jwt.Base64Url(Guid.NewGuid().ToByteArray());
            _codes[code] = new AuthorizationCode
            {
                UserId = user.Id,
                ClientId = query["client_id"],
                RedirectUri = redirectUri,
                Challenge = query["code_challenge"],
                ChallengeMethod = query["code_challenge_method"],
                Nonce = query["nonce"],
                Expires = DateTime.UtcNow.AddSeconds(CodeSeconds),
            };
            Console.WriteLine("Signed in {0}", user.UserName);
            WebServer.Redirect(context.Response, AddQuery(AddQuery(redirectUri, "code", code), "state", query["state"]));
        }

        private void Token(HttpListenerContext context)
        {
            var form = WebServer.ReadForm(context.Request);
            User user;
            string clientId, nonce = null;
            switch (form["grant_type"])
            {
                case "authorization_code":
                    // No client secret is asked for, and client_id is compared only where the form
                    // sends one.
                    if (!_codes.TryRemove(form["code"] ?? string.Empty, out var code) || code.Expires < DateTime.UtcNow
                        || code.RedirectUri != form["redirect_uri"] || (form["client_id"] != null && code.ClientId != form["client_id"])
                        || !VerifierMatches(code, form["code_verifier"]))
                    {
                        Refuse(context.Response, "invalid_grant");
                        return;
                    }
                    user = FindUser(code.UserId);
                    clientId = code.ClientId;
                    nonce = code.Nonce;
                    break;
                // A refresh token is neither rotated nor used up, so the same one can be redeemed
                // again and again until its exp.
                case "refresh_token":
                    var refresh = Jwt.Read(form["refresh_token"]);
                    if (refresh == null || refresh["typ"].GetString() != "Refresh")
                    {
                        Refuse(context.Response, "invalid_grant");
                        return;
                    }
                    user = FindUser(int.Parse(refresh["sub"].GetString()));
                    clientId = refresh["azp"].GetString();
                    break;
                default:
                    Refuse(context.Response, "unsupported_grant_type");
                    return;
            }
            if (user == null)
            {
                Refuse(context.Response, "invalid_grant");
                return;
            }

            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var idToken = Claims(user, "ID", clientId, now, AccessTokenSeconds);
            if (!string.IsNullOrEmpty(nonce))
            {
                idToken["nonce"] = nonce;
            }
            // scope is the same fixed list whatever the client asked for.
            Reply(context.Response, 200, new Dictionary<string, object>
            {
                { "access_token", Jwt.Create(Claims(user, "Bearer", clientId, now, AccessTokenSeconds)) },
                { "token_type", "Bearer" },
                { "expires_in", AccessTokenSeconds },
                { "refresh_token", Jwt.Create(Claims(user, "Refresh", clientId, now, RefreshTokenSeconds)) },
                { "refresh_expires_in", RefreshTokenSeconds },
                { "id_token", Jwt.Create(idToken) },
                { "scope", "openid profile email offline_access" },
            });
        }

        private void UserInfo(HttpListenerContext context)
        {
            var claims = Jwt.FromBearer(context.Request);
            var user = claims == null ? null : FindUser(int.Parse(claims["sub"].GetString()));
            if (user == null)
            {
                WebServer.Reply(context.Response, 401, "{\"error\":\"invalid_token\"}");
                return;
            }
            Reply(context.Response, 200, new Dictionary<string, object>
            {
                { "sub", user.Id.ToString() },
                { "preferred_username", user.UserName },
                { "email", user.EmailAddress },
            });
        }

        private Dictionary<string, object> Claims(User user, string type, string clientId, long now, int lifetime)
        {
            return new Dictionary<string, object>
            {
                { "iss", _authority },
                { "sub", user.Id.ToString() },
                { "typ", type },
                { "azp", clientId },
                { "aud", clientId },
                { "iat", now },
                { "exp", now + lifetime },
                { "preferred_username", user.UserName },
                { "email", user.EmailAddress },
            };
        }

        private static bool VerifierMatches(AuthorizationCode code, string verifier)
        {
            if (string.IsNullOrEmpty(code.Challenge))
            {
                return true;
            }
            if (string.IsNullOrEmpty(verifier))
            {
                return false;
            }
            if (code.ChallengeMethod == "S256")
            {
                using (var sha = SHA256.Create())
                {
                    return Jwt.Base64Url(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier))) == code.Challenge;
                }
            }
            return verifier == code.Challenge;
        }

        private static User FindUser(int userId)
        {
            using (var ae = new Garvelin2Entities())
            {
                return ae.Users.Find(userId);
            }
        }

        private static string AddQuery(string uri, string name, string value)
        {
            return value == null ? uri : uri + (uri.Contains("?") ? "&" : "?") + name + "=" + HttpUtility.UrlEncode(value);
        }

        private static void Refuse(HttpListenerResponse response, string error)
        {
            WebServer.Reply(response, 400, "{\"error\":\"" + error + "\"}");
        }

        private static void Reply(HttpListenerResponse response, int status, Dictionary<string, object> body)
        {
            WebServer.Reply(response, status, JsonSerializer.Serialize(body));
        }

        private sealed class AuthorizationCode
        {
            public int UserId { get; set; }
            public string ClientId { get; set; }
            public string RedirectUri { get; set; }
            public string Challenge { get; set; }
            public string ChallengeMethod { get; set; }
            public string Nonce { get; set; }
            public DateTime Expires { get; set; }
        }
    }
}
