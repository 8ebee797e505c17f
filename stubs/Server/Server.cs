// A plain stand-in for the game's servers, on 127.0.0.1 only: the version, maintenance, guest-account,
// login and world calls, the RPC endpoint and the asset server (encrypted index, blank bundles, blank
// images), each answered from a JSON data file holding the user's state; it computes none of the game's rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Brirezo.ServerStandIn
{
    /// <summary>One request the stand-in received.</summary>
    public sealed class ServerRequest
    {
        /// <summary>"http" (a form post to a login-server path), "rpc" or "asset".</summary>
        public string Kind;
        public string Path;
        /// <summary>The RPC method, e.g. "General.app_init" (null for other kinds).</summary>
        public string Command;
        /// <summary>The RPC args as the client sent them.</summary>
        public JsonNode Args;
        /// <summary>The posted form fields (HTTP calls).</summary>
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        /// <summary>The status_code answered (HTTP status for assets).</summary>
        public int StatusCode;

        public override string ToString()
        {
            return Kind + " " + (Command ?? Path) + " -> " + StatusCode
                + (Args != null ? " args=" + Args.ToJsonString() : string.Empty)
                + (Form.Count > 0 ? " form=" + string.Join("&", Form.Select(f => f.Key + "=" + f.Value)) : string.Empty);
        }
    }

    /// <summary>
    /// The data file is a JSON object:
    ///   "http": login-server path (or a prefix ending in "/") -> the body answered as is (a string
    ///     "base64:..." is answered as those bytes, e.g. an image);
    ///   "user": {"status", "resources"} sent with every RPC answer as "user";
    ///   "new_user": merged into "user" when /guestaccount/create makes a new account;
    ///   "rpc": command -> the "body" of a 200 answer;
    ///   "rpc_by_arg": command -> {first arg as text -> the "body"}, for a command whose answer
    ///     depends on what it asks for (e.g. one building of several); else "rpc" answers;
    ///   "rpc_status": command -> a status_code to answer instead (a wrong answer);
    ///   "rpc_writes": command, or command and first arg as text (e.g. "ItemBox.use 80006", written only
    ///     for that arg) -> {"dotted.path.in.user": what is written there: the index of an arg,
    ///     {"value": v}, or {"arg": i, "pick": "/path/of/a/list", "by": "member"} (the entries of that list
    ///     whose member equals a value of arg i, in the arg's order; none when the arg is null)}; a path
    ///     that starts with "/" runs from the data's root with its names split by "/", e.g. a command's
    ///     answer "/rpc/Event16122801.get/cards", so that a later answer holds what an earlier call sent;
    ///     a list is stepped into by the index after its name (".../items/0/quantity"); the writes are made
    ///     before the answer is taken, so that an answer can also hold what its own call sent;
    ///   "asset_bundles": bundle paths (or whole index entries) listed in the asset index;
    ///   "index_password": the password the index is encrypted with.
    /// "{server}" in any answer becomes this server's base URL. A path or command the data does not
    /// hold is answered with status_code 404 and reported on stderr.
    /// </summary>
    public sealed class Server : IDisposable
    {
        /// <summary>18080, the port in the client's shipped settings, unless BRIREZO_PORT names another
        /// (so that several runs can share a machine; the start program follows the same variable).</summary>
        public static int DefaultPort { get { int p; return int.TryParse(Environment.GetEnvironmentVariable("BRIREZO_PORT"), out p) ? p : 18080; } }
        /// <summary>The data kept with the stand-in: a folder of JSON files, one per part of the game,
        /// merged in name order.</summary>
        public static string DefaultDataFile { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "data"); } }

        // The client's path that makes a new guest account (General.GUEST_ACCOUNT_CREATE_PATH).
        const string GuestAccountCreatePath = "/guestaccount/create";

        static readonly JsonSerializerOptions s_write = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonDocumentOptions s_read = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        readonly object m_lock = new object();
        readonly List<ServerRequest> m_requests = new List<ServerRequest>();
        JsonObject m_data = new JsonObject();
        HttpListener m_listener;

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        public bool IsRunning { get { return m_listener != null; } }

        public void Start(int port = 0, string dataFile = null)
        {
            if (m_listener != null) throw new InvalidOperationException("The server stand-in is already running.");
            if (port == 0) port = DefaultPort;
            LoadData(dataFile ?? DefaultDataFile);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Port = port;
            m_listener = listener;
            Task.Run(() => Serve(listener));
        }

        public void Stop()
        {
            var listener = m_listener;
            m_listener = null;
            if (listener != null) listener.Close();
        }

        public void Dispose() { Stop(); }

        /// <summary>Replaces the data with the JSON object in this file, or with the JSON objects of the
        /// files in this folder merged (objects member by member, "asset_bundles" lists joined).</summary>
        public void LoadData(string file)
        {
            if (!Directory.Exists(file)) { SetData(File.ReadAllText(file)); return; }
            var merged = new JsonObject();
            foreach (var f in Directory.GetFiles(file, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                var part = JsonNode.Parse(File.ReadAllText(f), null, s_read) as JsonObject;
                if (part == null) throw new InvalidDataException(f + ": the server data must be a JSON object.");
                MergePart(merged, part);
            }
            lock (m_lock) m_data = merged;
        }

        static void MergePart(JsonObject into, JsonObject part)
        {
            var bundles = into["asset_bundles"] as JsonArray;
            var more = part["asset_bundles"] as JsonArray;
            Merge(into, part);
            if (bundles != null && more != null)
            {
                foreach (var e in more) bundles.Add(e?.DeepClone());
                into["asset_bundles"] = bundles;
            }
        }

        /// <summary>Replaces the data with this JSON object.</summary>
        public void SetData(string json)
        {
            var data = JsonNode.Parse(json, null, s_read) as JsonObject;
            if (data == null) throw new InvalidDataException("The server data must be a JSON object.");
            lock (m_lock) m_data = data;
        }

        /// <summary>Changes the live data, e.g. d => d["rpc"]["Gacha.exists"] = true.</summary>
        public void Edit(Action<JsonObject> edit) { lock (m_lock) edit(m_data); }

        /// <summary>The live data as JSON (it holds what the calls have written).</summary>
        public string DataJson { get { lock (m_lock) return m_data.ToJsonString(s_write); } }

        public IReadOnlyList<ServerRequest> Requests { get { lock (m_lock) return m_requests.ToArray(); } }

        /// <summary>Whether an RPC command or a path was requested.</summary>
        public bool WasCalled(string commandOrPath)
        {
            lock (m_lock) return m_requests.Any(r => r.Command == commandOrPath || r.Path == commandOrPath);
        }

        public void ClearRequests() { lock (m_lock) m_requests.Clear(); }

        async Task Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { break; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            try
            {
                byte[] body;
                using (var ms = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                string path = context.Request.Url.AbsolutePath;
                if (path.EndsWith("/json/raw")) AnswerRpc(context, path, body);
                else if (path.Contains("/sp/bundles/")) AnswerAsset(context, path);
                else if (path.EndsWith(".png") && context.Request.HttpMethod == "GET") AnswerImage(context, path);
                else AnswerHttp(context, path, body);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[server] " + e);
                try { SendText(context, 500, "{\"status_code\":500}"); } catch (Exception) { }
            }
        }

        // Version, maintenance, guest-account, savedata, world, login and inspection calls: form posts.
        void AnswerHttp(HttpListenerContext context, string path, byte[] body)
        {
            var request = new ServerRequest { Kind = "http", Path = path, Form = ParseForm(body, context.Request.ContentType) };
            string text = null;
            byte[] file = null;
            lock (m_lock)
            {
                var http = m_data["http"] as JsonObject;
                string key = http == null ? null
                    : http.ContainsKey(path) ? path
                    : http.Select(p => p.Key).Where(k => k.EndsWith("/") && path.StartsWith(k)).OrderByDescending(k => k.Length).FirstOrDefault();
                if (key != null)
                {
                    if (path == GuestAccountCreatePath && m_data["new_user"] is JsonObject newUser)
                    {
                        if (!(m_data["user"] is JsonObject)) m_data["user"] = new JsonObject();
                        Merge((JsonObject)m_data["user"], newUser);
                    }
                    var answer = http[key];
                    // A file (an image the client fetches) is written as "base64:<its bytes>".
                    if (answer is JsonValue f && f.TryGetValue(out string b64) && b64.StartsWith("base64:")) file = Convert.FromBase64String(b64.Substring(7));
                    request.StatusCode = answer is JsonObject o && o["status_code"] is JsonValue v && v.TryGetValue(out int code) ? code : 200;
                    text = answer == null ? "null" : answer.ToJsonString(s_write);
                }
                else request.StatusCode = 404;
                m_requests.Add(request);
            }
            if (file != null) { Send(context, 200, file, "application/octet-stream"); return; }
            if (text == null)
            {
                Console.Error.WriteLine("[server] the data holds no answer for " + path);
                SendText(context, 404, "{\"status_code\":404,\"error\":\"no data for " + path + "\"}");
                return;
            }
            SendText(context, 200, text);
        }

        // The RPC endpoint: {"status_code", "body", "user"} or {"status_code", "error"}.
        void AnswerRpc(HttpListenerContext context, string path, byte[] body)
        {
            JsonObject query = null;
            try { query = JsonNode.Parse(Encoding.UTF8.GetString(body)) as JsonObject; }
            catch (JsonException) { }
            string command = context.Request.QueryString["_c"];
            if (string.IsNullOrEmpty(command) && query != null && query["method"] is JsonValue m) command = m.ToString();
            var request = new ServerRequest { Kind = "rpc", Path = path, Command = command, Args = query?["args"]?.DeepClone() };

            JsonObject answer;
            bool missing = false;
            lock (m_lock)
            {
                var rpc = m_data["rpc"] as JsonObject;
                string key = command;
                string arg = request.Args is JsonArray list && list.Count > 0 && list[0] is JsonValue first ? first.ToString() : null;
                if (command != null && arg != null && m_data["rpc_by_arg"] is JsonObject byArg && byArg[command] is JsonObject answers && answers.ContainsKey(arg))
                { rpc = answers; key = arg; }
                int code = 200;
                if (command != null && m_data["rpc_status"] is JsonObject codes && codes[command] is JsonValue c) code = c.GetValue<int>();
                else if (command == null || rpc == null || !rpc.ContainsKey(key)) { code = 404; missing = true; }

                if (code == 200)
                {
                    Write(command, request.Args);
                    if (arg != null) Write(command + " " + arg, request.Args);
                    answer = new JsonObject
                    {
                        ["status_code"] = 200,
                        ["body"] = rpc != null && command != null && rpc.ContainsKey(key) ? rpc[key]?.DeepClone() : null,
                    };
                    if (m_data["user"] is JsonObject user) answer["user"] = user.DeepClone();
                }
                else
                {
                    answer = new JsonObject
                    {
                        ["status_code"] = code,
                        ["error"] = missing ? "no data for " + command : "status_code " + code + " set for " + command,
                    };
                }
                request.StatusCode = code;
                m_requests.Add(request);
            }
            if (missing) Console.Error.WriteLine("[server] the data holds no answer for RPC command " + command);
            SendText(context, 200, answer.ToJsonString(s_write));
        }

        // The index (AES-encrypted JSON) and the bundles (blank) under EXTERNAL_ASSET_URI/sp/bundles/<platform>/.
        void AnswerAsset(HttpListenerContext context, string path)
        {
            string file = path.Substring(path.LastIndexOf('/') + 1);
            var request = new ServerRequest { Kind = "asset", Path = path, StatusCode = 200 };
            if (file.StartsWith("index.") && file.EndsWith(".bytes"))
            {
                string version = file.Substring("index.".Length, file.Length - "index.".Length - ".bytes".Length);
                string index, password;
                lock (m_lock)
                {
                    index = BuildIndex().ToJsonString(s_write);
                    password = m_data["index_password"] is JsonValue p ? p.ToString() : string.Empty;
                    m_requests.Add(request);
                }
                Send(context, 200, AssetIndex.Encrypt(index.Replace("{server}", BaseUrl), password, version), "application/octet-stream");
                return;
            }
            lock (m_lock) m_requests.Add(request);
            Send(context, 200, new byte[0], "application/octet-stream");
        }

        // The external images (character and battle sprites, art that is not here): a blank palette PNG, one
        // row 2048 wide, so that any frame of a sprite sheet falls inside it.
        static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAACAAAAAABCAMAAAB9yr7AAAAAA1BMVEUAAACnej3aAAAAAXRSTlMAQObYZgAAABdJREFUeNpjYBgFo2AUjIJRMApGwYgDAAgBAAH0U/BNAAAAAElFTkSuQmCC");

        void AnswerImage(HttpListenerContext context, string path)
        {
            lock (m_lock) m_requests.Add(new ServerRequest { Kind = "asset", Path = path, StatusCode = 200 });
            Send(context, 200, BlankPng, "image/png");
        }

        JsonObject BuildIndex()
        {
            var bundles = new JsonArray();
            if (m_data["asset_bundles"] is JsonArray list)
            {
                foreach (var entry in list)
                {
                    if (entry is JsonObject whole) bundles.Add(whole.DeepClone());
                    else if (entry is JsonValue v) bundles.Add(AssetIndex.Entry(v.ToString()));
                }
            }
            return new JsonObject { ["bundles"] = bundles };
        }

        // Writes the args named by "rpc_writes" into the user's state (or the data).
        void Write(string command, JsonNode args)
        {
            if (!(m_data["rpc_writes"] is JsonObject writes) || !(writes[command] is JsonObject targets)) return;
            foreach (var target in targets)
            {
                // {"value": v} writes v itself (e.g. a stage the command completes).
                if (target.Value is JsonObject fixedValue && fixedValue.ContainsKey("value")) { WriteAt(target.Key, fixedValue["value"]?.DeepClone()); continue; }
                var pick = target.Value as JsonObject;
                int index = (pick != null ? pick["arg"] : target.Value).GetValue<int>();
                var value = args is JsonArray a && index >= 0 && index < a.Count ? a[index]?.DeepClone() : null;
                // {"arg", "pick", "by"} writes the picked entries (e.g. the cards of the seq ids sent).
                if (pick != null)
                {
                    var list = pick["pick"].ToString().Substring(1).Split('/').Aggregate((JsonNode)m_data, (n, name) => n?[name]) as JsonArray;
                    string by = pick["by"].ToString();
                    value = new JsonArray((value as JsonArray ?? new JsonArray())
                        .Select(id => list?.FirstOrDefault(e => e?[by]?.ToJsonString() == id?.ToJsonString())?.DeepClone())
                        .Where(e => e != null).ToArray());
                }
                WriteAt(target.Key, value);
            }
        }

        void WriteAt(string path, JsonNode value)
        {
            bool fromRoot = path.StartsWith("/");
            if (!fromRoot && !(m_data["user"] is JsonObject)) m_data["user"] = new JsonObject();
            var node = fromRoot ? m_data : (JsonObject)m_data["user"];
            var names = fromRoot ? path.Substring(1).Split('/') : path.Split('.');
            for (int i = 0; i < names.Length - 1; i++)
            {
                if (node[names[i]] is JsonArray list) { node = (JsonObject)list[int.Parse(names[++i])]; continue; }
                if (!(node[names[i]] is JsonObject next)) node[names[i]] = next = new JsonObject();
                node = next;
            }
            node[names[names.Length - 1]] = value;
        }

        static void Merge(JsonObject into, JsonObject from)
        {
            foreach (var pair in from.ToArray())
            {
                if (pair.Value is JsonObject sub && into[pair.Key] is JsonObject existing) Merge(existing, sub);
                else into[pair.Key] = pair.Value?.DeepClone();
            }
        }

        // application/x-www-form-urlencoded, or multipart/form-data once the client adds binary data.
        static Dictionary<string, string> ParseForm(byte[] body, string contentType)
        {
            var form = new Dictionary<string, string>();
            string text = Encoding.UTF8.GetString(body);
            string boundary = null;
            var b = Regex.Match(contentType ?? string.Empty, "boundary=\"?([^\";]+)\"?");
            if (b.Success) boundary = b.Groups[1].Value;
            else if (text.StartsWith("--") && text.IndexOf("\r\n") > 2) boundary = text.Substring(2, text.IndexOf("\r\n") - 2);
            if (boundary != null)
            {
                foreach (var part in text.Split("--" + boundary))
                {
                    int head = part.IndexOf("\r\n\r\n");
                    var name = head < 0 ? null : Regex.Match(part.Substring(0, head), "name=\"([^\"]*)\"");
                    if (name == null || !name.Success) continue;
                    string value = part.Substring(head + 4);
                    form[name.Groups[1].Value] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
                }
                return form;
            }
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return form;
        }

        void SendText(HttpListenerContext context, int status, string text)
        {
            Send(context, status, Encoding.UTF8.GetBytes(text.Replace("{server}", BaseUrl)), "application/json; charset=utf-8");
        }

        static void Send(HttpListenerContext context, int status, byte[] bytes, string contentType)
        {
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
