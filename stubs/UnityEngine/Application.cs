// Stand-in for Unity's Application, Debug, Screen, SystemInfo, PlayerPrefs, Caching and Input on a
// headless player: the game runs as the Android player of its Google Play build; data lives in a
// folder on disk (Player.DataPath); logs go to standard error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }
    public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 42 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        [Obsolete] public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static bool runInBackground { get; set; }
        /// <summary>
        /// These values are fixed here, whatever machine runs the code, whereas Unity reports the
        /// real device: the platform is always Android, the language always Japanese and the
        /// network always local-area.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool genuine { get { return true; } }
        public static bool genuineCheckAvailable { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static string productName { get { return "Brirezo"; } }
        public static string companyName { get { return "Brirezo"; } }
        public static string identifier { get { return "com.example.games.brirezo"; } }
        [Obsolete] public static string bundleIdentifier { get { return identifier; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static string persistentDataPath { get { var p = Path.Combine(Player.DataPath, "persistent"); Directory.CreateDirectory(p); return p; } }
        public static string temporaryCachePath { get { var p = Path.Combine(Player.DataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/'); } }

        /// <summary>The URLs the game asked the device to open, in order.</summary>
        public static readonly List<string> openedUrls = new List<string>();
        /// <summary>
        /// Unity opens the URL on the device; this stub only records it in openedUrls and logs it.
        /// </summary>
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Unity ends the player; here Quit only raises a flag on Player and returns at once.
        /// </summary>
        public static void Quit() { Player.QuitRequested = true; }
        /// <summary>
        /// Does nothing here; Unity calls the named function in the hosting web page.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args) { }

        [Obsolete]
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name, SceneManagement.LoadSceneMode.Additive); }
        [Obsolete] public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        [Obsolete] public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }

        /// <summary>
        /// Unity raises logMessageReceived only on the main thread, but here both events fire at
        /// once on whatever thread logged the message.
        /// </summary>
        internal static void Log(string condition, string stack, LogType type)
        {
            logMessageReceived?.Invoke(condition, stack, type);
            logMessageReceivedThreaded?.Invoke(condition, stack, type);
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Write(LogType.Log, message, null); }
        /// <summary>
        /// The context object is ignored here, while Unity uses it to link the message to an object
        /// in the Editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void Break() { }

        static void Write(LogType type, object message, string stack)
        {
            var text = message == null ? "Null" : message.ToString();
            // Plain Log messages reach standard error only when Player.Verbose is set, but every
            // message still goes to the log events below.
            if (type != LogType.Log || Player.Verbose) Console.Error.WriteLine("[" + type + "] " + text + (type == LogType.Exception ? "\n" + stack : ""));
            Application.Log(text, stack ?? string.Empty, type);
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    [Serializable]
    public struct Resolution { public int width; public int height; public int refreshRate; }

    public static class Screen
    {
        /// <summary>
        /// The screen starts at a fixed 640×1136, not the device's size, and only SetResolution
        /// changes it.
        /// </summary>
        public static int width { get; private set; } = 640;
        public static int height { get; private set; } = 1136;
        public static float dpi { get { return 326f; } }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Built from the machine name here, unlike Unity, which gives an identifier for the
        /// device.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "headless-" + Environment.MachineName; } }
        public static string deviceModel { get { return "Headless Player"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string processorType { get { return "x86_64"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static string graphicsDeviceName { get { return "None"; } }
        public static int maxTextureSize { get { return 4096; } }
    }

    /// <summary>PlayerPrefs kept in one JSON file in the player's data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_values;
        /// <summary>
        /// All keys go into playerprefs.json in Player.DataPath, not into the platform store that
        /// Unity uses.
        /// </summary>
        static string FilePath { get { return Path.Combine(Player.DataPath, "playerprefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return s_values;
            }
        }
        /// <summary>
        /// Drops the cached keys, so the next read loads the file from disk again.
        /// </summary>
        internal static void Forget() { s_values = null; }

        /// <summary>
        /// Every set writes the whole file at once, while Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            JsonElement v;
            return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Player.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        public static bool enabled { get; set; } = true;
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
        public static long spaceOccupied { get { return 0; } }
        public static long spaceFree { get { return maximumAvailableDiskSpace; } }
        public static int expirationDelay { get; set; }
        public static bool CleanCache() { return true; }
        [Obsolete] public static bool CleanCache(int _) { return true; }
        /// <summary>
        /// Always false here, so no downloaded bundle ever counts as cached, unlike Unity, which
        /// checks its cache.
        /// </summary>
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool IsVersionCached(string url, Hash128 hash) { return false; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>No device input: nothing is held or touched. The start program clicks through the
    /// UI instead.</summary>
    public static class Input
    {
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetButton(string name) { return false; }
        public static bool GetButtonDown(string name) { return false; }
        public static float GetAxis(string name) { return 0f; }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static string inputString { get { return string.Empty; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new IndexOutOfRangeException(); }
        public static bool multiTouchEnabled { get; set; }
        public static bool touchSupported { get { return true; } }
    }
}
