// Stand-in for Unity's asset types: ScriptableObject, TextAsset, textures, sprites, audio clips,
// materials, shaders, fonts and meshes. Nothing is drawn or played; they hold what they are given.
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.InitSerialized(so);
            so.name = string.Empty;
            Messages.CallPlain(so, "Awake");
            Messages.CallPlain(so, "OnEnable");
            return so;
        }
        public static ScriptableObject CreateInstance(string className)
        {
            // Type.GetType needs the namespace-qualified name, plus the assembly name for types
            // outside this assembly or the core library, or it gives null; Unity looks the class
            // up by its name alone.
            var t = Type.GetType(className);
            return t == null ? null : CreateInstance(t);
        }
        public void SetDirty() { }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, ETC_RGB4 = 34, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
        public float mipMapBias { get; set; }
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;
        public TextureFormat format { get; private set; }
        public int mipmapCount { get { return 1; } }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            this.width = width; this.height = height; this.format = format;
            m_pixels = new Color[Math.Max(0, width * height)];
        }
        internal Texture2D() : this(4, 4) { }

        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Fill(16, Color.white)); return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Fill(16, Color.black)); return t; } }
        static Color[] Fill(int n, Color c) { var a = new Color[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here, while Unity clamps or
        /// repeats them according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_pixels.Length == 0 ? Color.clear : m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
        public Color32[] GetPixels32() { return Array.ConvertAll(m_pixels, c => (Color32)c); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length)); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { SetPixels(x, y, blockWidth, blockHeight, colors, 0); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int w, int h) { width = w; height = h; m_pixels = new Color[w * h]; return true; }
        public void Compress(bool highQuality) { }
        /// <summary>Takes the size from a PNG header; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only the size is read: bytes 16 to 19 and 20 to 23 of a PNG hold the width and
            // height, big-endian, so 00 00 02 80 gives 640. Other data of at least 24 bytes, such
            // as a JPEG, returns true with the size unchanged, while Unity decodes it.
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 0x50)
            {
                Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
            }
            return true;
        }
        public void LoadRawTextureData(byte[] data) { }
        /// <summary>
        /// Both encoders return an empty array here, unlike Unity, which returns the encoded image.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
        public byte[] EncodeToJPG() { return new byte[0]; }
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depth) { return new RenderTexture(width, height, depth); }
        public static void ReleaseTemporary(RenderTexture temp) { }
        public bool Create() { return true; }
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        /// <summary>
        /// The box is always centred on the origin, whatever the pivot, while Unity offsets it by
        /// the pivot. A 200×100 rect at 100 pixels per unit gives a 2×1 box.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
        public Vector2[] uv { get { return new Vector2[0]; } }
        public Vector2[] vertices { get { return new Vector2[0]; } }
        public ushort[] triangles { get { return new ushort[0]; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, border = border, name = texture == null ? string.Empty : texture.name };
        }
    }

    public enum AudioType { UNKNOWN = 0, OGGVORBIS = 14, WAV = 20, MPEG = 13 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 2;
        public int frequency { get; private set; } = 44100;
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        [Obsolete] public bool isReadyToPlay { get { return true; } }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
        /// <summary>
        /// Returns true without filling the buffer, so it stays as the caller passed it; Unity
        /// copies the clip's samples into it.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples) { return true; }
        public bool SetData(float[] data, int offsetSamples) { return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        /// <summary>
        /// The number is the name's hash code. Material.SetFloat(int) stores it under that number
        /// as text, so GetFloat with the name won't find it, unlike Unity, where the ID and the
        /// name reach the same property.
        /// </summary>
        public static int PropertyToID(string name) { return name.GetHashCode(); }
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> m_values = new System.Collections.Generic.Dictionary<string, object>();
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Only the shader and the stored values are copied. Texture offset, scale and render queue
        /// keep their defaults, while Unity copies all of them.
        /// </summary>
        public Material(Material source) { shader = source.shader; foreach (var p in source.m_values) m_values[p.Key] = p.Value; }
        internal Material() { }
        T Get<T>(string name, T def) { object v; return m_values.TryGetValue(name, out v) && v is T t ? t : def; }
        public void SetColor(string name, Color c) { m_values[name] = c; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float v) { m_values[name] = v; }
        public void SetFloat(int id, float v) { m_values[id.ToString()] = v; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int v) { m_values[name] = v; }
        public int GetInt(string name) { return Get(name, 0); }
        public void SetVector(string name, Vector4 v) { m_values[name] = v; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTexture(string name, Texture t) { m_values[name] = t; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetMatrix(string name, Matrix4x4 m) { m_values[name] = m; }
        /// <summary>
        /// Always true here, while Unity answers from the material's shader.
        /// </summary>
        public bool HasProperty(string name) { return true; }
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
        public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m.m_values) m_values[p.Key] = p.Value; }
        public bool SetPass(int pass) { return true; }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public bool dynamic { get { return true; } }
        public int fontSize { get { return 14; } }
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        public bool HasCharacter(char c) { return true; }
        /// <summary>
        /// The advance is just the requested size, so the default size 0 gives 0, while Unity uses
        /// the glyph's real metrics.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal) { info = new CharacterInfo { advance = size }; return true; }
        public static event Action<Font> textureRebuilt { add { } remove { } }
    }

    public struct CharacterInfo { public int index; public int advance; public int size; public FontStyle style; }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Bounds bounds { get; set; }
        public int vertexCount { get { return vertices.Length; } }
        public int subMeshCount { get; set; } = 1;
        /// <summary>
        /// Normals and uv2 survive Clear here, while Unity clears all vertex data.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
        public void Clear(bool keepVertexLayout) { Clear(); }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
        public void Optimize() { }
        public void SetTriangles(int[] t, int submesh) { triangles = t; }
        public int[] GetTriangles(int submesh) { return triangles; }
        public void SetVertices(System.Collections.Generic.List<Vector3> v) { vertices = v.ToArray(); }
        /// <summary>
        /// The channel is ignored and uv is always written, so channel 1 never reaches uv2 as it
        /// would in Unity.
        /// </summary>
        public void SetUVs(int channel, System.Collections.Generic.List<Vector2> v) { uv = v.ToArray(); }
        public void SetColors(System.Collections.Generic.List<Color32> c) { colors32 = c.ToArray(); }
    }
}
