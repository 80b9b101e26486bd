// Plain stand-in for the OpenID Connect sign-in server of the online services: discovery, signing
// keys, an authorization endpoint that signs in the store's one account without asking, the token
// endpoint (authorization code with PKCE, refresh token), user info and end session. Its tokens
// are RS256-signed with the store's key and checked against the tokens it issued.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace PelteMex.Stubs.BmoOnline
{
    public partial class BmoOnlineServer
    {
        private class AuthorizationCode { public string ClientId, RedirectUri, Nonce, Challenge; }

        private readonly ConcurrentDictionary<string, AuthorizationCode> codes = new ConcurrentDictionary<string, AuthorizationCode>();

        public string Authority => BaseUrl + "identity";

        private void SignIn(HttpListenerContext context, string[] path)
        {
            string endpoint = string.Join("/", path, 1, path.Length - 1);
            var query = context.Request.QueryString;
            switch (endpoint)
            {
                case ".well-known/openid-configuration":
                    Json(context, new Dictionary<string, object>
                    {
                        { "issuer", Authority },
                        { "jwks_uri", Authority + "/jwks" },
                        { "authorization_endpoint", Authority + "/connect/authorize" },
                        { "token_endpoint", Authority + "/connect/token" },
                        { "userinfo_endpoint", Authority + "/connect/userinfo" },
                        { "end_session_endpoint", Authority + "/connect/endsession" },
                        { "scopes_supported", new[] { "openid", "profile", "offline_access" } },
                        { "response_types_supported", new[] { "code" } },
                        { "subject_types_supported", new[] { "public" } },
                        { "id_token_signing_alg_values_supported", new[] { "RS256" } },
                        { "code_challenge_methods_supported", new[] { "S256" } }
                    });
                    break;
                case "jwks":
                    using (var rsa = SigningKey())
                    {
                        var key = rsa.ExportParameters(false);
                        Json(context, new Dictionary<string, object>
                        {
                            { "keys", new[] { new Dictionary<string, object> {
                                { "kty", "RSA" }, { "use", "sig" }, { "alg", "RS256" }, { "kid", "standin" },
                                { "n", Base64Url(key.Modulus) }, { "e", Base64Url(key.Exponent) } } } }
                        });
                    }
                    break;
                case "connect/authorize":
                    string redirect = query["redirect_uri"];
                    // Any client_id and any absolute redirect_uri are accepted here, whereas an
                    // OpenID Connect provider only redirects to a URI registered for that client.
                    if (query["response_type"] != "code" || !Uri.IsWellFormedUriString(redirect, UriKind.Absolute))
                    {
                        Status(context, 400, "invalid_request");
                        break;
                    }
                    string code = Base64Url(Guid.NewGuid().ToByteArray());
                    // Codes stay valid here until redeemed, with no expiry, whereas OAuth 2.0
                    // requires an authorization code to expire shortly after it is issued.
                    codes[code] = new AuthorizationCode { ClientId = query["client_id"], RedirectUri = redirect, Nonce = query["nonce"], Challenge = query["code_challenge"] };
                    Redirect(context, redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code +
                        "&state=" + Uri.EscapeDataString(query["state"] ?? string.Empty) + "&scope=" + Uri.EscapeDataString(query["scope"] ?? string.Empty));
                    break;
                case "connect/token":
                    Token(context);
                    break;
                case "connect/userinfo":
                    var auth = context.Request.Headers["Authorization"] ?? string.Empty;
                    if (!auth.StartsWith("Bearer ") || !Store.IsValidToken(auth.Substring(7), false))
                    {
                        Status(context, 401);
                        break;
                    }
                    var account = Store.Records;
                    Json(context, new Dictionary<string, object>
                    {
                        { "sub", account.SsoGuid }, { "given_name", account.FirstName }, { "family_name", account.LastName }, { "name", account.Email }
                    });
                    break;
                case "connect/endsession":
                    // Every token is revoked, not only those of the session signing out, and
                    // post_logout_redirect_uri is followed unchecked, whereas OpenID Connect
                    // logout only redirects to a registered URI.
                    Store.RevokeAllTokens();
                    if (query["post_logout_redirect_uri"] != null)
                    {
                        Redirect(context, query["post_logout_redirect_uri"]);
                    }
                    else
                    {
                        Status(context, 200, "Signed out");
                    }
                    break;
                default:
                    Status(context, 404);
                    break;
            }
        }

        private void Token(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }
            // Parsed here rather than with System.Web's HttpUtility, which on Mono swaps the
            // process's configuration for a web one.
            var form = new NameValueCollection();
            foreach (var pair in body.Split('&').Where(p => p.Contains("=")))
            {
                int equals = pair.IndexOf('=');
                form[Uri.UnescapeDataString(pair.Substring(0, equals).Replace('+', ' '))] = Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
            }
            string clientId = form["client_id"];
            var basic = context.Request.Headers["Authorization"];
            if (clientId == null && basic != null && basic.StartsWith("Basic "))
            {
                string pair = Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6)));
                clientId = Uri.UnescapeDataString(pair.Substring(0, pair.IndexOf(':')));
            }

            string nonce = null;
            if (form["grant_type"] == "authorization_code")
            {
                AuthorizationCode grant;
                if (!codes.TryRemove(form["code"] ?? string.Empty, out grant) || grant.RedirectUri != form["redirect_uri"] || grant.ClientId != clientId
                    || grant.Challenge != null && grant.Challenge != Base64Url(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(form["code_verifier"] ?? string.Empty))))
                {
                    TokenError(context);
                    return;
                }
                nonce = grant.Nonce;
            }
            else if (form["grant_type"] == "refresh_token" && Store.IsValidToken(form["refresh_token"], true))
            {
                Store.RevokeToken(form["refresh_token"]);
            }
            else
            {
                TokenError(context);
                return;
            }

            // A refresh answers with new access and refresh tokens only; the identity token comes
            // with the sign-in.
            var tokens = new Dictionary<string, object>
            {
                { "access_token", Store.IssueToken(false, TimeSpan.FromHours(1)) },
                { "refresh_token", Store.IssueToken(true, TimeSpan.FromDays(30)) },
                { "token_type", "Bearer" },
                { "expires_in", 3600 },
                { "scope", "openid profile offline_access" }
            };
            if (form["grant_type"] == "authorization_code")
            {
                tokens["id_token"] = IdentityToken(clientId, nonce);
            }
            Json(context, tokens);
        }

        private void TokenError(HttpListenerContext context)
        {
            context.Response.StatusCode = 400;
            Json(context, new Dictionary<string, object> { { "error", "invalid_grant" } });
        }

        private string IdentityToken(string clientId, string nonce)
        {
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            var claims = new Dictionary<string, object>
            {
                { "iss", Authority }, { "aud", clientId }, { "sub", Store.Records.SsoGuid },
                { "iat", now }, { "nbf", now }, { "exp", now + 3600 }, { "auth_time", now },
                { "given_name", Store.Records.FirstName }, { "family_name", Store.Records.LastName }, { "name", Store.Records.Email }
            };
            if (nonce != null)
            {
                claims["nonce"] = nonce;
            }
            string header = Base64Url(Encoding.UTF8.GetBytes(serializer.Serialize(new Dictionary<string, object> { { "alg", "RS256" }, { "typ", "JWT" }, { "kid", "standin" } })));
            string payload = Base64Url(Encoding.UTF8.GetBytes(serializer.Serialize(claims)));
            using (var rsa = SigningKey())
            {
                byte[] signature = rsa.SignData(Encoding.ASCII.GetBytes(header + "." + payload), "SHA256");
                return header + "." + payload + "." + Base64Url(signature);
            }
        }

        private RSACryptoServiceProvider SigningKey()
        {
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(Store.Records.SigningKey);
            return rsa;
        }
    }
}
