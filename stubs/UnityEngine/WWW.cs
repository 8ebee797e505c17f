// Stand-in for Unity's WWW, WWWForm and Hash128: real HTTP (and file://) requests that finish on
// their own while the frame loop runs; a downloaded bundle is a blank AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        volatile bool m_done;
        byte[] m_bytes;
        string m_error;
        Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
        readonly bool m_bundle;
        AssetBundle m_assetBundle;

        public string url { get; private set; }
        public ThreadPriority threadPriority { get; set; }

        public WWW(string url) : this(url, null, null, false) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, false) { }
        public WWW(string url, byte[] postData) : this(url, postData, null, false) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, false) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, bool bundle)
        {
            this.url = url;
            m_bundle = bundle;
            Task.Run(() => Fetch(url, postData, headers));
        }

        /// <summary>
        /// The version, hash and crc arguments are all ignored and nothing is cached, so every call
        /// downloads again, unlike Unity, which reuses a cached bundle of the same version or hash.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, null, true); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, null, null, true); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url, null, null, true); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return new WWW(url, null, null, true); }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    var path = Uri.UnescapeDataString(url.Substring("file://".Length));
                    if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
                    else m_error = "Couldn't open file " + path;
                    return;
                }
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (var res = await s_client.SendAsync(req).ConfigureAwait(false))
                {
                    var body = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in res.Headers.Concat(res.Content.Headers)) hs[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    hs["STATUS"] = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase;
                    m_responseHeaders = hs;
                    m_bytes = body;
                    if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally
            {
                if (m_error == null && m_bundle) m_assetBundle = new AssetBundle(Blank.NameOf(url.Split('?')[0]));
                m_done = true;
            }
        }

        public bool isDone { get { return m_done; } }
        public override bool keepWaiting { get { return !m_done; } }
        /// <summary>
        /// Both progress values are fixed at 0.5 until the request finishes, unlike Unity, which
        /// reports the real fraction transferred.
        /// </summary>
        public float progress { get { return m_done ? 1f : 0.5f; } }
        public float uploadProgress { get { return m_done ? 1f : 0.5f; } }
        public int size { get { return m_done && m_bytes != null ? m_bytes.Length : 0; } }
        public int bytesDownloaded { get { return m_bytes == null ? 0 : m_bytes.Length; } }
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done && m_bytes != null ? m_bytes : new byte[0]; } }
        public string text { get { return m_done && m_bytes != null ? Encoding.UTF8.GetString(m_bytes) : string.Empty; } }
        public Dictionary<string, string> responseHeaders { get { return m_done ? m_responseHeaders : new Dictionary<string, string>(); } }
        public AssetBundle assetBundle { get { return m_done ? m_assetBundle ?? (m_error == null ? m_assetBundle = new AssetBundle(Blank.NameOf(url.Split('?')[0])) : null) : null; } }
        public Texture2D texture { get { var t = new Texture2D(4, 4); t.LoadImage(bytes); return t; } }
        public Texture2D textureNonReadable { get { return texture; } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        /// <summary>
        /// The downloaded bytes are never decoded: the clip is made empty, with no samples, unlike
        /// Unity, which builds the clip from the fetched audio data.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD = false, bool stream = false) { return AudioClip.Create(Blank.NameOf(url), 0, 2, 44100, stream); }
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return GetAudioClip(threeD, stream); }
        public AudioClip audioClip { get { return GetAudioClip(); } }
        /// <summary>
        /// Dispose does nothing here, so a running request still completes, unlike Unity, which
        /// aborts the request and frees its resources.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty).Replace("%20", "+"); }
        public static string EscapeURL(string s, Encoding e) { return EscapeURL(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? string.Empty).Replace("+", " ")); }
        public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }
    }

    /// <summary>Form fields sent url-encoded, or as multipart/form-data once a binary part is added.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> m_fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<string> m_fileNames = new List<string>();
        readonly List<string> m_types = new List<string>();
        bool m_multipart;
        readonly string m_boundary = "----unity" + Guid.NewGuid().ToString("N").Substring(0, 16);

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e) { Add(fieldName, e.GetBytes(value ?? string.Empty), null, null); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_multipart = true;
            Add(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
        }
        void Add(string name, byte[] v, string file, string type) { m_fields.Add(new KeyValuePair<string, byte[]>(name, v)); m_fileNames.Add(file); m_types.Add(type); }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", m_multipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded" }
                };
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.Value)))));
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                for (int i = 0; i < m_fields.Count; i++)
                {
                    W("--" + m_boundary + "\r\n");
                    if (m_types[i] == null) W("Content-Disposition: form-data; name=\"" + m_fields[i].Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    else W("Content-Disposition: form-data; name=\"" + m_fields[i].Key + "\"; filename=\"" + m_fileNames[i] + "\"\r\nContent-Type: " + m_types[i] + "\r\n\r\n");
                    ms.Write(m_fields[i].Value, 0, m_fields[i].Value.Length);
                    W("\r\n");
                }
                W("--" + m_boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    [Serializable]
    public struct Hash128
    {
        ulong m_u64_0, m_u64_1;
        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { m_u64_0 = ((ulong)u32_1 << 32) | u32_0; m_u64_1 = ((ulong)u32_3 << 32) | u32_2; }
        public bool isValid { get { return m_u64_0 != 0 || m_u64_1 != 0; } }
        public static Hash128 Parse(string hashString)
        {
            var h = new Hash128();
            if (string.IsNullOrEmpty(hashString)) return h;
            var s = hashString.PadRight(32, '0');
            ulong.TryParse(s.Substring(0, 16), System.Globalization.NumberStyles.HexNumber, null, out h.m_u64_0);
            ulong.TryParse(s.Substring(16, 16), System.Globalization.NumberStyles.HexNumber, null, out h.m_u64_1);
            return h;
        }
        public override string ToString() { return m_u64_0.ToString("x16") + m_u64_1.ToString("x16"); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.m_u64_0 == b.m_u64_0 && a.m_u64_1 == b.m_u64_1; }
        public static bool operator !=(Hash128 a, Hash128 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Hash128 h && h == this; }
        public override int GetHashCode() { return m_u64_0.GetHashCode() ^ m_u64_1.GetHashCode(); }
    }
}
