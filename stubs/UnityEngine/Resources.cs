// Stand-in for Unity's Resources, AssetBundle and SceneManagement. Resources.Load reads the
// project's own settings and data from its Resources folder (a JSON file of serialized fields for
// a ScriptableObject, any file for a TextAsset); anything else, and every asset bundle and scene,
// is a blank placeholder (see Blank).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Settings of the headless player, set by the start program or a test.</summary>
    public static class Player
    {
        /// <summary>Folder holding PlayerPrefs, persistentDataPath and the cache.</summary>
        public static string DataPath
        {
            get { return s_dataPath ?? (s_dataPath = Environment.GetEnvironmentVariable("PLAYER_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), ".player-data")); }
            set { s_dataPath = value; PlayerPrefs.Forget(); }
        }
        static string s_dataPath;

        /// <summary>The project's Resources folder.</summary>
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Whether Debug.Log lines are written too (warnings and errors always are).</summary>
        public static bool Verbose { get; set; }

        /// <summary>Set when the game calls Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Places into the scene, under parent, an object carrying the behaviour with its
        /// serialized fields filled as a blank prefab's are (see Blank).</summary>
        public static GameObject Place(Type behaviour, Transform parent)
        {
            var prefab = ((Component)Blank.Make(behaviour, behaviour.Name)).gameObject;
            var go = (GameObject)Object.Instantiate(prefab, parent);
            go.name = behaviour.Name;
            return go;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        internal static void Forget() { s_loaded.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            var key = type.FullName + ":" + path;
            Object found;
            if (s_loaded.TryGetValue(key, out found) && found) return found;
            // A path with no matching file gives a blank placeholder in this stub, unlike Unity,
            // which returns null for a missing resource.
            found = FromFile(path, type) ?? Blank.Make(type, path);
            if (found != null) s_loaded[key] = found;
            return found;
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        /// <summary>
        /// The asset is loaded during this call, not over later frames as in Unity.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { m_asset = Load(path, type) }; }
        /// <summary>
        /// Gives at most the one asset at the path itself, unlike Unity, which loads every asset in
        /// the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { var o = Load<T>(path); return o == null ? new T[0] : new[] { o }; }
        public static Object[] LoadAll(string path) { return new[] { Load(path) }; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        public static void UnloadAsset(Object asset) { }

        static Object FromFile(string path, Type type)
        {
            var dir = Path.GetDirectoryName(Path.Combine(Player.ResourcesPath, path));
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            if (file == null) return null;
            if (type == typeof(TextAsset) || (type == typeof(Object) && !file.EndsWith(".json")))
                return new TextAsset(File.ReadAllBytes(file)) { name = Blank.NameOf(path), m_isAsset = true };
            if (typeof(ScriptableObject).IsAssignableFrom(type) && file.EndsWith(".json"))
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    var so = ScriptableObject.CreateInstance(type);
                    so.name = Blank.NameOf(path);
                    so.m_isAsset = true;
                    Populate(so, doc.RootElement);
                    return so;
                }
            }
            return null;
        }

        // Writes the JSON object's members into the serialized fields of the same names.
        static void Populate(object target, JsonElement json)
        {
            var fields = Cloner.SerializedFields(target.GetType()).ToDictionary(f => f.Name);
            foreach (var p in json.EnumerateObject())
            {
                FieldInfo f;
                if (fields.TryGetValue(p.Name, out f)) f.SetValue(target, Convert(p.Value, f.FieldType));
            }
        }

        static Type FindType(string fullName)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(fullName);
                if (t != null) return t;
            }
            return null;
        }

        internal static object Convert(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return v.GetString();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t);
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v.ValueKind == JsonValueKind.String) return Load(v.GetString(), t);
                // As in Unity's asset files, m_Script names the class of the object (a subclass of the field's type).
                JsonElement script;
                if (v.TryGetProperty("m_Script", out script)) t = FindType(script.GetString()) ?? t;
                var o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Cloner.New(t);
                o.m_isAsset = true;
                Populate(o, v);
                return o;
            }
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(e => Convert(e, t.GetElementType())).ToArray();
                var a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (var e in v.EnumerateArray()) l.Add(Convert(e, t.GetGenericArguments()[0]));
                return l;
            }
            var obj = Cloner.New(t);
            Populate(obj, v);
            return obj;
        }
    }

    /// <summary>A downloaded bundle: blank, every asset asked of it is a blank placeholder.</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();
        internal bool m_unloaded;

        internal AssetBundle(string name) { this.name = name; m_isAsset = true; }

        public Object mainAsset { get { return null; } }
        public bool isStreamedSceneAssetBundle { get { return false; } }
        /// <summary>
        /// True for any name until Unload, unlike Unity, which answers true only for assets the
        /// bundle holds.
        /// </summary>
        public bool Contains(string name) { return !m_unloaded; }
        public string[] GetAllAssetNames() { return m_assets.Keys.ToArray(); }
        public string[] GetAllScenePaths() { return new string[0]; }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        /// <summary>
        /// A name the bundle lacks gives a blank placeholder here, where Unity returns null.
        /// </summary>
        public Object LoadAsset(string name, Type type)
        {
            if (m_unloaded) return null;
            var key = type.FullName + ":" + name;
            Object found;
            if (!m_assets.TryGetValue(key, out found) || !found)
            {
                found = Blank.Make(type, name);
                m_assets[key] = found;
            }
            return found;
        }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { m_asset = LoadAsset(name, type) }; }
        public T[] LoadAllAssets<T>() where T : Object { return m_assets.Values.OfType<T>().ToArray(); }
        public Object[] LoadAllAssets() { return m_assets.Values.ToArray(); }
        public AssetBundleRequest LoadAllAssetsAsync() { return new AssetBundleRequest { m_all = LoadAllAssets() }; }
        /// <summary>
        /// unloadAllLoadedObjects is ignored, so assets already handed out are never destroyed,
        /// unlike Unity when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_unloaded = true; m_assets.Clear(); }

        /// <summary>
        /// Any non-null bytes give a bundle, unlike Unity, which returns null for data that is not
        /// a valid bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) { return binary == null ? null : new AssetBundle("memory"); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return new AssetBundleCreateRequest { m_bundle = LoadFromMemory(binary) }; }
        [Obsolete] public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return LoadFromMemory(binary); }
        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? new AssetBundle(Path.GetFileName(path)) : null; }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest { m_bundle = LoadFromFile(path) }; }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { }
    }

    public class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundles() { return new string[0]; }
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
        public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return true; } }
        public bool IsValid() { return name != null; }
        public int buildIndex { get { return 0; } }
        public GameObject[] GetRootGameObjects() { return UnityEngine.Scene.Roots().ToArray(); }
    }

    /// <summary>Engine scenes are not in this project: loading a scene by name places a blank view
    /// root of that name (the behaviour of the same name, if one exists) into the live scene.</summary>
    public static class SceneManager
    {
        static Scene s_active = new Scene { name = "Main" };
        public static Scene GetActiveScene() { return s_active; }
        public static int sceneCount { get { return 1; } }
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        /// <summary>
        /// mode is ignored, so Single leaves everything already in the scene in place, unlike
        /// Unity, which unloads the current scenes.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) { Place(name); }
        /// <summary>
        /// Loading by build index does nothing in this stub, unlike Unity.
        /// </summary>
        public static void LoadScene(int index) { }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            int frame = Time.frameCount;
            bool placed = false;
            var op = new AsyncOperation();
            op.m_isDone = () =>
            {
                // The scene is placed only when this check runs in a frame after the call, so an
                // operation that is never checked never places anything, unlike Unity, which loads
                // it regardless.
                if (!placed && Time.frameCount > frame) { placed = true; Place(name); }
                return placed;
            };
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string name) { return new AsyncOperation(); }
        /// <summary>
        /// Any non-null name gives a valid scene here, where Unity gives an invalid one for a scene
        /// that is not loaded.
        /// </summary>
        public static Scene GetSceneByName(string name) { return new Scene { name = name }; }

        static void Place(string name)
        {
            var prefab = (GameObject)Blank.Make(typeof(GameObject), name);
            var go = (GameObject)Object.Instantiate(prefab);
            go.name = name;
        }
    }
}
