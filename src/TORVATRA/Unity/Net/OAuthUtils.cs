namespace TORVATRA.Unity.Net
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Signs a request with OAuth 1.0 (HMAC-SHA1) and gives the "Authorization" header line for it.
    /// </summary>
    internal static class OAuthUtils
    {
        /// <summary>
        /// The signature covers the method, the URL without its query, the query parameters and the
        /// oauth_* parameters. Three-legged requests also carry the access token and sign with its
        /// secret; two-legged ones sign with the consumer secret alone.
        /// </summary>
        public static string CreateAuthorizationHeader(
            OAuthKind oauthKind,
            OAuthParams oauthParams,
            string method,
            string url,
            IEnumerable<KeyValuePair<string, string>> queryParams,
            IEnumerable<KeyValuePair<string, string>> additionalOAuthHeaderParams
        )
        {
            var oauthHeaderParams = new Dictionary<string, string>
            {
                { "oauth_consumer_key", oauthParams.consumerKey },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long) (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString() },
                { "oauth_version", "1.0" },
            };

            string tokenSecret = string.Empty;
            if (oauthKind == OAuthKind.ThreeLegged)
            {
                oauthHeaderParams["oauth_token"] = oauthParams.accessToken.Token;
                tokenSecret = oauthParams.accessToken.TokenSecret ?? string.Empty;
            }

            if (additionalOAuthHeaderParams != null)
            {
                foreach (var param in additionalOAuthHeaderParams)
                {
                    oauthHeaderParams[param.Key] = param.Value;
                }
            }

            // Parameters are encoded, then sorted by name and value, e.g. "a=1&b=2&oauth_nonce=...".
            var signedParams = (queryParams ?? Enumerable.Empty<KeyValuePair<string, string>>())
                .Concat(oauthHeaderParams)
                .Where(x => x.Value != null)
                .Select(x => new KeyValuePair<string, string>(Encode(x.Key), Encode(x.Value)))
                .OrderBy(x => x.Key, StringComparer.Ordinal)
                .ThenBy(x => x.Value, StringComparer.Ordinal)
                .Select(x => x.Key + "=" + x.Value)
                .ToArray();

            string signatureBase = method.ToUpperInvariant() + "&" + Encode(url) + "&" + Encode(string.Join("&", signedParams));
            string signingKey = Encode(oauthParams.consumerSecret ?? string.Empty) + "&" + Encode(tokenSecret);

            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(signingKey)))
            {
                oauthHeaderParams["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signatureBase)));
            }

            return "Authorization: OAuth " + string.Join(", ", oauthHeaderParams
                .Where(x => x.Value != null)
                .Select(x => Encode(x.Key) + "=\"" + Encode(x.Value) + "\"")
                .ToArray()
            );
        }

        /// <summary>
        /// Percent-encodes everything except the unreserved characters A-Z a-z 0-9 - . _ ~.
        /// </summary>
        private static string Encode(string value)
        {
            var builder = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                char c = (char) b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
                {
                    builder.Append(c);
                }
                else
                {
                    builder.Append('%').Append(b.ToString("X2"));
                }
            }
            return builder.ToString();
        }
    }
}
