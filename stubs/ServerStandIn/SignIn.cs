// Stand-in for the sign-in server (OpenID Connect token service): connect/token with the password,
// authorization_code and refresh_token grants, connect/userinfo, and the browser steps of single
// sign-on. It holds, under signin/ in the data folder: users/<username>.json
// {"password": "...", "claims": {...}}, providers/<name>.json {"username": "..."} (who is signed in
// at that external provider), the codes and refresh tokens it issued (one use each) and the key it
// signs its HS256 tokens with (a new key, made when the file is missing, voids older tokens).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public sealed partial class StandInServer
    {
        private const int AccessTokenLifetimeSeconds = 3600;
        private static readonly object SignInLock = new object();

        private string SignInFolder => Path.Combine(DataFolder, "signin");

        [Route("POST", "/connect/token")]
        private void IssueTokens(HttpListenerContext context, ReceivedRequest received, Match match)
        {
            // A form field read here with [] that the request lacks throws and ends as a 500,
            // where a token endpoint answers 400 invalid_request.
            var form = ParseQuery(received.BodyText);
            var grantType = form.TryGetValue("grant_type", out var value) ? value : null;
            JObject grant = null;
            // Client id, client secret and requested scopes are never checked, and scope goes into
            // the token just as asked.
            if (grantType == "password")
            {
                var user = ReadSignInRecord("users", form["username"]);
                grant = user != null && (string)user["password"] == form["password"]
                    ? new JObject { ["username"] = form["username"] }
                    : null;
            }
            else if (grantType == "authorization_code")
            {
                // Only redirect_uri is compared here, so neither the client the code was issued
                // for nor any PKCE code_verifier is checked, unlike an OpenID server.
                grant = TakeSignInRecord("codes", form["code"]);
                grant = (string)grant?["redirect_uri"] == form["redirect_uri"] ? grant : null;
            }
            else if (grantType == "refresh_token")
            {
                grant = TakeSignInRecord("refresh_tokens", form["refresh_token"]);
            }
            else
            {
                WriteText(context.Response, 400, "application/json", "{\"error\":\"unsupported_grant_type\"}");
                return;
            }

            if (grant == null)
            {
                WriteText(context.Response, 400, "application/json", "{\"error\":\"invalid_grant\"}");
                return;
            }

            var username = (string)grant["username"];
            var claims = (JObject)ReadSignInRecord("users", username)["claims"] ?? new JObject();
            claims["preferred_username"] = username;
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var accessToken = new JObject(claims)
            {
                ["iss"] = BaseUri.ToString(),
                ["client_id"] = form.TryGetValue("client_id", out value) ? value : null,
                ["iat"] = now,
                ["exp"] = now + AccessTokenLifetimeSeconds,
                ["jti"] = Guid.NewGuid().ToString("N")
            };
            var scopes = (form.TryGetValue("scope", out value) ? value : "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (scopes.Length > 0)
            {
                accessToken["scope"] = new JArray(scopes.Cast<object>().ToArray());
            }

            var refreshToken = Guid.NewGuid().ToString("N");
            WriteSignInRecord("refresh_tokens", refreshToken, new JObject { ["username"] = username });
            var reply = new JObject
            {
                ["access_token"] = CreateJwt(accessToken),
                ["token_type"] = "Bearer",
                ["expires_in"] = AccessTokenLifetimeSeconds,
                ["refresh_token"] = refreshToken
            };

            // As an OpenID server does, the password grant answers without an id_token.
            if (grantType != "password")
            {
                reply["id_token"] = CreateJwt(new JObject(claims)
                {
                    ["iss"] = BaseUri.ToString(),
                    ["aud"] = accessToken["client_id"],
                    ["iat"] = now,
                    ["exp"] = now + AccessTokenLifetimeSeconds
                });
            }

            WriteText(context.Response, 200, "application/json", reply.ToString(Formatting.None));
        }

        [Route("GET", "/connect/userinfo")]
        private void ServeUserInfo(HttpListenerContext context, ReceivedRequest received, Match match)
        {
            var token = ReadBearerToken(context.Request);
            // No scope is required here, whereas an OpenID server answers userinfo only for tokens
            // granted the openid scope.
            var user = token == null ? null : ReadSignInRecord("users", (string)token["preferred_username"]);
            if (user == null)
            {
                context.Response.StatusCode = 401;
                return;
            }

            var claims = (JObject)user["claims"] ?? new JObject();
            claims["preferred_username"] = token["preferred_username"];
            WriteText(context.Response, 200, "application/json", claims.ToString(Formatting.None));
        }

        /// <summary>
        /// The browser's sign-in steps: /External (no external sign-in of its own: the login page),
        /// connect/authorize/callback with acr_values=idp:NAME (a code for the user signed in at that
        /// provider, sent to redirect_uri) or without (the login page).
        /// </summary>
        [Route("GET", "(/External|/connect/authorize/callback)")]
        private void Authorize(HttpListenerContext context, ReceivedRequest received, Match match)
        {
            var request = context.Request;
            var provider = Regex.Match(request.QueryString["acr_values"] ?? "", "^idp:(.+)$");
            var signedIn = provider.Success ? ReadSignInRecord("providers", provider.Groups[1].Value) : null;
            var location = "/Account/Login?ReturnUrl=" + WebUtility.UrlEncode(request.QueryString["returnUrl"] ?? request.Url.PathAndQuery);
            if (signedIn != null && received.Path == "/connect/authorize/callback")
            {
                var code = Guid.NewGuid().ToString("N");
                WriteSignInRecord("codes", code, new JObject
                {
                    ["username"] = signedIn["username"],
                    ["redirect_uri"] = request.QueryString["redirect_uri"]
                });
                // The redirect carries only the code, so a state parameter from the request is not
                // sent back, though OpenID servers return it unchanged.
                location = request.QueryString["redirect_uri"] + "?code=" + code;
            }

            context.Response.Redirect(location);
        }

        /// <summary>
        /// The payload of a well-signed, unexpired bearer token, else null.
        /// </summary>
        private JObject ReadBearerToken(HttpListenerRequest request)
        {
            var parts = Regex.Match(request.Headers["Authorization"] ?? "", @"^Bearer (\S+)$").Groups[1].Value.Split('.');
            if (parts.Length != 3 || parts[2] != Sign(parts[0] + "." + parts[1]))
            {
                return null;
            }

            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            var token = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '='))));
            return (long)token["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? token : null;
        }

        private string CreateJwt(JObject payload)
        {
            var unsigned = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "."
                           + Base64Url(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)));
            return unsigned + "." + Sign(unsigned);
        }

        private string Sign(string unsigned)
        {
            var keyPath = Path.Combine(SignInFolder, "signing.key");
            lock (SignInLock)
            {
                if (!File.Exists(keyPath))
                {
                    var newKey = new byte[32];
                    using (var random = RandomNumberGenerator.Create())
                    {
                        random.GetBytes(newKey);
                    }

                    Directory.CreateDirectory(SignInFolder);
                    File.WriteAllBytes(keyPath, newKey);
                }

                using (var hmac = new HMACSHA256(File.ReadAllBytes(keyPath)))
                {
                    return Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(unsigned)));
                }
            }
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private JObject ReadSignInRecord(string kind, string name)
        {
            var path = Path.Combine(SignInFolder, kind, name + ".json");
            lock (SignInLock)
            {
                return !string.IsNullOrEmpty(name) && File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
            }
        }

        private JObject TakeSignInRecord(string kind, string name)
        {
            lock (SignInLock)
            {
                var record = ReadSignInRecord(kind, name);
                if (record != null)
                {
                    File.Delete(Path.Combine(SignInFolder, kind, name + ".json"));
                }

                return record;
            }
        }

        private void WriteSignInRecord(string kind, string name, JObject record)
        {
            lock (SignInLock)
            {
                Directory.CreateDirectory(Path.Combine(SignInFolder, kind));
                File.WriteAllText(Path.Combine(SignInFolder, kind, name + ".json"), record.ToString());
            }
        }

        private static Dictionary<string, string> ParseQuery(string text)
        {
            return text.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : "");
        }
    }
}
