/*
 * Calls a game platform's HTTP APIs as UniRx observables. Command calls such as Config.Get,
 * User.Check and User.St post a JSON envelope through PostCommandAsObservable.
 * PostMakeRequestAsObservable forwards a form POST to a callback URL through the gadgets
 * makeRequest endpoint. Before doing so, it refreshes the cached security token from User.St when
 * the token is missing or expired. Every call ends in RawRequestAsObservable, which signs the
 * request with an OAuth Authorization header, writes the body and reads back the status code and
 * bytes on the thread pool. The cached token is the only mutable state shared between calls.
 */
namespace TORVATRA.Unity.Net
{
    using TORVATRA.Unity.OlgId;
    using LitJson;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using UniRx;
    using UnityEngine;

    internal static class CoreApi
    {
        /// <summary>
        /// Command endpoints; PostCommandAsObservable picks between these two with its isSandbox
        /// flag.
        /// </summary>
        private const string Endpoint = "https://www.gameplatform.example/service/freegame/-/app/=/env=develop/";
        private const string EndpointSandbox = "http://sandbox.gameplatform.example/sp/api/android";

        /// <summary>
        /// Static cache shared by every makeRequest call: it is written when User.St answers and
        /// read when the makeRequest body is built.
        /// </summary>
        private static SecurityToken? securityToken;

        public static IObservable<MakeRequestResult> PostMakeRequestAsObservable(
            string name,
            string callbackUrl,
            IEnumerable<KeyValuePair<string, string>> postData,
            IEnumerable<KeyValuePair<string, string>> queryParams,
            OAuthKind oauthKind,
            OAuthParams oauthParams,
            string exploitId,
            global::TORVATRA.Unity.OlgId.Config config
        )
        {
            // Only two-legged OAuth with a non-empty callback URL is accepted, and both checks
            // throw at call time, before any observable exists.
            if (string.IsNullOrEmpty(callbackUrl))
            {
                throw new ArgumentException("callbackUrl must not be Null or Empty");
            }

            if (oauthKind != OAuthKind.TwoLegged)
            {
                throw new ArgumentException("oauthKind must be " + OAuthKind.TwoLegged);
            }

            IObservable<Unit> securityTokenObservable = Observable.Return(Unit.Default);

            // The token is refetched when absent or when its age reaches ValidDurationMinutes: one
            // fetched at minute 0 is reused through minute 29 and refetched from minute 30 on,
            // because the test uses <=. Otherwise a single-Unit observable lets the request go
            // ahead at once.
            if (securityToken == null || securityToken.Value.DateTime.AddMinutes(SecurityToken.ValidDurationMinutes) <= DateTime.Now)
            {
                securityTokenObservable = UserStAsObservable(
                    exploitId,
                    config.AppId,
                    config.IsSandbox,
                    config.ConsumerKey,
                    config.ConsumerSecret
                ).Do(x =>
                {
                    // The token's timestamp is local time, matching the DateTime.Now comparison
                    // above.
                    securityToken = new SecurityToken(x.result.st, DateTime.Now);
                }).AsUnitObservable();
            }

            // Defer delays building the body until the token observable has emitted, so
            // securityToken.Value below reads the token just stored rather than an earlier or null
            // one.
            return securityTokenObservable.SelectMany(Observable.Defer(() =>
            {
                var osApi = config.IsSandbox ? "http://sandbox-osapi.gameplatform.example/gadgets/makeRequest" : "https://osapi.gameplatform.example/gadgets/makeRequest";

                var makeRequestParams = new Dictionary<string, string>();
                makeRequestParams["name"] = name;
                makeRequestParams["url"] = callbackUrl;
                makeRequestParams["httpMethod"] = "POST";
                // The form content type is passed as the "headers" field value of the makeRequest
                // call itself; the outer request's Content-Type is set separately below.
                makeRequestParams["headers"] = "application/x-www-form-urlencoded";
                // Pairs with an empty key are dropped. Keys and values are escaped here, and the
                // whole string is escaped once more below as a single field, e.g. {a:1, b:x} gives
                // "a=1&b=x".
                makeRequestParams["postData"] = string.Join("&", postData
                    .Where(x => !string.IsNullOrEmpty(x.Key))
                    .Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value ?? string.Empty))
                    .ToArray()
                );
                makeRequestParams["authz"] = "signed";
                makeRequestParams["st"] = securityToken.Value.Token;
                makeRequestParams["contentType"] = "JSON";
                makeRequestParams["numEntries"] = "3";
                makeRequestParams["getSummaries"] = "false";
                makeRequestParams["signOwner"] = "true";
                makeRequestParams["signViewer"] = "true";
                makeRequestParams["container"] = "torvatra";
                makeRequestParams["bypassSpecCache"] = string.Empty;
                makeRequestParams["getFullHeaders"] = "false";
                makeRequestParams["oauthState"] = string.Empty;
                makeRequestParams["OAUTH_REQUEST_TOKEN"] = string.Empty;
                makeRequestParams["OAUTH_REQUEST_TOKEN_SECRET"] = string.Empty;
                makeRequestParams["OAUTH_SIGNATURE_PUBLICKEY"] = config.OAuthSignaturePublicKey;

                // Entries with null values are dropped, and every value except "st" is
                // URL-escaped; keys are used as written. The postData field is therefore escaped
                // twice in total, so "a=1" travels as "a%3D1".
                var body = Encoding.UTF8.GetBytes(string.Join("&", makeRequestParams
                    .Where(x => x.Value != null)
                    .Select(x => x.Key == "st" ? x : new KeyValuePair<string, string>(x.Key, Uri.EscapeDataString(x.Value)))
                    .Select(x => x.Key + "=" + x.Value)
                    .ToArray()
                ));

                return RawRequestAsObservable(
                    "POST",
                    osApi,
                    queryParams,
                    new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } },
                    body,
                    oauthKind,
                    oauthParams,
                    null
                ).Select(x =>
                {
                    // The response text carries a fixed prefix followed by an object keyed by one
                    // name; the regex skips both and captures that key's value as the JSON to
                    // parse, and any other shape is reported as a WebException.
                    var regex = new Regex(@"throw 1; < don't be evil' >{""(?:.+?)"":(?<json>{.+})}", RegexOptions.IgnoreCase);
                    var match = regex.Match(Encoding.UTF8.GetString(x.Body));

                    if (!match.Success)
                    {
                        throw new WebException("MakeRequest API returned an invalid response");
                    }

                    var json = match.Groups["json"].Value;
                    var result = JsonMapper.ToObject<MakeRequestResult>(json);
                    // The HTTP status of the makeRequest call itself overwrites any statusCode in
                    // the parsed JSON.
                    result.statusCode = x.StatusCode;

                    return result;
                });
            }));
        }

        public static IObservable<ConfigGetResult> GetConfigAsObservable(bool isSandbox, string consumerKey, string consumerSecret)
        {
            return PostCommandAsObservable<ConfigGetResult>(
                "Config.Get",
                new Dictionary<string, object>(),
                isSandbox,
                consumerKey,
                consumerSecret
            );
        }

        public static IObservable<UserCheckResult> CheckUserAsObservable(string exploitId, bool isSandbox, string consumerKey, string consumerSecret)
        {
            return PostCommandAsObservable<UserCheckResult>(
                "User.Check",
                new Dictionary<string, object> { { "exploit_id", exploitId } },
                isSandbox,
                consumerKey,
                consumerSecret
            );
        }

        public static IObservable<UserCheckResult> UserStAsObservable(string exploitId, string appId, bool isSandbox, string consumerKey, string consumerSecret)
        {
            return PostCommandAsObservable<UserCheckResult>(
                "User.St",
                new Dictionary<string, object> { { "exploit_id", exploitId }, { "app_id", appId } },
                isSandbox,
                consumerKey,
                consumerSecret
            );
        }

        /// <summary>
        /// Wraps the command and its parameters as {"command": ..., "params": ...}, posts it with
        /// two-legged OAuth signed by the consumer key and secret, and maps the response body
        /// straight to TResult. Error statuses arrive as HttpException from RawRequestAsObservable,
        /// not as a result.
        /// </summary>
        public static IObservable<TResult> PostCommandAsObservable<TResult>(string command, IEnumerable<KeyValuePair<string, object>> commandParams, bool isSandbox, string consumerKey, string consumerSecret)
        {
            var bodyMap = new Dictionary<string, object> { { "command", command }, { "params", commandParams } };
            var method = "POST";
            var url = isSandbox ? EndpointSandbox : Endpoint;
            var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
            var body = Encoding.UTF8.GetBytes(JsonMapper.ToJson(bodyMap));
            var oauthParams = new OAuthParams { consumerKey = consumerKey, consumerSecret = consumerSecret };

            return RawRequestAsObservable(
                method,
                url,
                null /* queryParams */,
                headers,
                body,
                OAuthKind.TwoLegged,
                oauthParams,
                null
            ).Select(x => JsonMapper.ToObject<TResult>(Encoding.UTF8.GetString(x.Body)));
        }

        public static IObservable<RawResult> RawRequestAsObservable(
            string method,
            string url,
            IEnumerable<KeyValuePair<string, string>> queryParams,
            IEnumerable<KeyValuePair<string, string>> headers,
            byte[] body,
            OAuthKind oauthKind,
            OAuthParams oauthParams,
            IEnumerable<KeyValuePair<string, string>> additionalOAuthHeaderParams
        )
        {
            // Defer rebuilds the HttpWebRequest on each subscription, so resubscribing sends a
            // fresh request, and SubscribeOn moves that work onto the thread pool.
            return Observable.Defer(() =>
            {
                if (queryParams == null)
                {
                    queryParams = new Dictionary<string, string>();
                }

                UriBuilder uriBuilder = new UriBuilder(url);
                // Setting Query replaces any query string already in url, so all query parameters
                // must come through queryParams.
                uriBuilder.Query = ToQueryString(queryParams);
                Uri uri = uriBuilder.Uri;

                var req = WebRequest.Create(uri) as HttpWebRequest;
                req.Method = method;

                if (oauthKind != OAuthKind.None)
                {
                    // The header is built from the path-only URL, with the query parameters passed
                    // separately; the body bytes are not passed to it.
                    req.Headers.Add(
                        OAuthUtils.CreateAuthorizationHeader(
                            oauthKind, oauthParams, method, uri.GetLeftPart(UriPartial.Path), queryParams, additionalOAuthHeaderParams
                        )
                    );
                }

                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        // Content-Type is assigned through the ContentType property because
                        // HttpWebRequest rejects it in Headers.Add as a restricted header; the
                        // match ignores case.
                        if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            req.ContentType = header.Value;
                        }
                        else
                        {
                            req.Headers.Add(header.Key, header.Value);
                        }
                    }
                }

                IObservable<Unit> writeRequest = Observable.Return(Unit.Default);

                if (body != null)
                {
                    int bodyLength = body.Count();
                    req.ContentLength = bodyLength;

                    // The body is written through the async Begin/EndWrite pair, and Finally
                    // closes the request stream whether the write succeeds or fails.
                    writeRequest = req.GetRequestStreamAsObservable().Where(stream => stream != null).SelectMany(stream =>
                        {
                            return Observable.FromAsyncPattern(
                                    (callback, state) => stream.BeginWrite(body, 0 /* offset */, bodyLength, callback, state),
                                    ar => stream.EndWrite(ar)
                                )
                                .Invoke()
                                .Finally(() => stream.Close());
                        }
                    );
                }

                writeRequest = writeRequest.SelectMany(Observable.Defer(() =>
                    {
                        return Observable.Return(Unit.Default);
                    })
                );

                // The response is turned into a status code and body bytes, and the finally block
                // closes the response even when reading the body throws.
                var response = Observable.Where(req.GetResponseAsObservable(), res => res != null)
                    .Select(res =>
                        {
                            try
                            {
                                using (var stream = res.GetResponseStream())
                                {
                                    return new RawResult
                                    {
                                        StatusCode = (int) res.StatusCode,
                                        Body = ToBytesFromStream(stream, res.ContentLength)
                                    };
                                }
                            }
                            finally
                            {
                                res.Close();
                            }
                        }
                    );

                // SelectMany requests the response only after the body write has emitted. A
                // WebException that carries an HTTP response becomes an HttpException holding that
                // status and body, while one without a response, such as a connection failure,
                // passes through unchanged.
                return writeRequest.SelectMany(response).Catch<RawResult, WebException>(ex =>
                    {
                        var res = ex.Response as HttpWebResponse;

                        if (res != null)
                        {
                            return Observable.Throw<RawResult>(new HttpException(ex));
                        }

                        return Observable.Throw<RawResult>(ex);
                    }
                );
            }).SubscribeOn(Scheduler.ThreadPool);
        }

        /// <summary>
        /// Drops pairs whose value is null and escapes both sides, so {a:"x y", b:null} gives
        /// "a=x%20y"; the result carries no leading "?".
        /// </summary>
        public static string ToQueryString(IEnumerable<KeyValuePair<string, string>> queryParams)
        {
            return string.Join("&",
                queryParams.Where(param => param.Value != null)
                .Select(param =>
                    {
                        return Uri.EscapeDataString(param.Key) + "=" + Uri.EscapeDataString(param.Value);
                    }
                )
                .ToArray()
            );
        }

        /// <summary>
        /// Returns null for a null stream. A negative length reads to end of stream. Otherwise it
        /// reads up to length bytes and stops early at end of stream, leaving the rest of the array zeroed.
        /// </summary>
        public static byte[] ToBytesFromStream(Stream stream, long length)
        {
            if (stream == null)
            {
                return null;
            }

            // The limit exists because the fixed-length path below casts length to int for
            // Stream.Read.
            if (length > int.MaxValue)
            {
                throw new OverflowException("stream length is too large, that must be <= " + int.MaxValue);
            }

            // A negative length is what HttpWebResponse.ContentLength reports when the server sent
            // no length, so the stream is copied in 4096-byte chunks into a growing buffer.
            if (length < 0)
            {
                using (var memory = new MemoryStream())
                {
                    var buffer = new byte[4096];
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        memory.Write(buffer, 0, count);
                    }
                    return memory.ToArray();
                }
            }

            var data = new byte[length];

            int offset = 0;
            // Read may return fewer bytes than asked, so the loop advances offset: with length 10,
            // reads of 4 and then 6 stop at offset 10.
            while (offset < length)
            {
                int read = stream.Read(data, offset, (int) length - offset);
                if (read <= 0)
                {
                    break;
                }
                offset += read;
            }

            return data;
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to these dump helpers are removed when the
        /// calling code is built without DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DumpRequestHeaderFields(HttpWebRequest req)
        {
            UnityEngine.Debug.LogFormat("## Request ##\n{0} {1}", req.Method, req.RequestUri.ToString());

            var headers = req.Headers;
            // Prints one "Name: value" line for each header, in the order the collection holds
            // them.
            UnityEngine.Debug.LogFormat("### Request Header Fields ###\n{0}", string.Join("\n",
                Enumerable.Range(0, headers.Count)
                    .Select(i => headers.GetKey(i) + ": " + headers[i])
                    .ToArray()
            ));
        }

        [Conditional("DEBUG")]
        public static void DumpRequestBody(byte[] body)
        {
            UnityEngine.Debug.LogFormat("### Request Body ###\n{0}", body == null ? string.Empty : Encoding.UTF8.GetString(body));
        }

        [Conditional("DEBUG")]
        public static void DumpResponseHeaderFields(HttpWebResponse res)
        {
            UnityEngine.Debug.LogFormat("## Response ##\nHttp Status Code: {0}", (int) res.StatusCode);

            var headers = res.Headers;
            UnityEngine.Debug.LogFormat("### Response Header Fields ###\n{0}", string.Join("\n",
                Enumerable.Range(0, headers.Count)
                    .Select(i => headers.GetKey(i) + ": " + headers[i])
                    .ToArray()
            ));
        }

        [Conditional("DEBUG")]
        public static void DumpResponseBody(byte[] body)
        {
            UnityEngine.Debug.LogFormat("### Response Body ###\n{0}", body == null ? string.Empty : Encoding.UTF8.GetString(body));
        }
    }
}
