// Stand-in for the Unity engine (not Unity's code): Time, Debug, Application, PlayerPrefs, Screen, SystemInfo.
// The host sets the device values with Application.Configure; PlayerPrefs persist in a JSON file under
// the persistent data folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Neither delta is scaled by timeScale, which Advance never reads, so scaled and unscaled
        /// time are the same here; in Unity deltaTime is scaled and unscaledDeltaTime is not.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static float unscaledTime => time;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where log lines go; the host points it at its log file.</summary>
        public static Action<LogType, string> Sink = (t, s) => Console.Error.WriteLine(s);
        public static bool isDebugBuild => true;
        static void Write(LogType type, string text)
        {
            Sink?.Invoke(type, text);
            Application.RaiseLog(text, type == LogType.Exception ? Environment.StackTrace : "", type);
        }
        public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString()); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message?.ToString()); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.ToString()); }
        /// <summary>
        /// A failed check logs as LogType.Error here; Unity logs it as LogType.Assert.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, Thai = 36, Chinese = 6, Unknown = 43 }

    public static class Application
    {
        public static string persistentDataPath { get; private set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string streamingAssetsPath { get; private set; } = "StreamingAssets";
        /// <summary>
        /// Gives the streaming assets folder itself; in Unity dataPath is the game data folder that
        /// holds it.
        /// </summary>
        public static string dataPath => streamingAssetsPath;
        public static string temporaryCachePath => Path.Combine(persistentDataPath, "Cache");
        public static RuntimePlatform platform { get; private set; } = RuntimePlatform.Android;
        public static string identifier { get; private set; } = "com.example.cardgames";
        public static string version { get; private set; } = "1.0.0";
        public static string productName { get; private set; } = "CardGames";
        public static string companyName => productName;
        public static string unityVersion => "2019.4.40f1";
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = 30;
        /// <summary>
        /// Always English here; Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Set when the app asked to quit; the host stops its loop.</summary>
        public static bool QuitRequested { get; private set; }
        public static event Action Quitting;
        /// <summary>URLs the app asked to open (there is no browser here); the host logs them.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        internal static void RaiseLog(string c, string s, LogType t)
        {
            logMessageReceived?.Invoke(c, s, t);
            logMessageReceivedThreaded?.Invoke(c, s, t);
        }

        public static void Configure(string persistentData, string streamingAssets, RuntimePlatform runtimePlatform, string bundleIdentifier, string appVersion)
        {
            persistentDataPath = persistentData;
            streamingAssetsPath = streamingAssets;
            platform = runtimePlatform;
            identifier = bundleIdentifier;
            version = appVersion;
            Directory.CreateDirectory(persistentData);
        }

        /// <summary>
        /// Only sets QuitRequested and raises Quitting, and Quit(int) drops the exit code; in a
        /// Unity player the application exits.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("[Application] Quit");
            QuitRequested = true;
            Quitting?.Invoke();
        }
        public static void Quit(int exitCode) { Quit(); }
        public static void OpenURL(string url)
        {
            Debug.Log("[Application] OpenURL " + url);
            OpenedUrls.Add(url);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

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
        /// Each set writes the whole file at once; Unity keeps changes in memory until Save or
        /// quit.
        /// </summary>
        static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); Save(); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue)
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
        /// <summary>Forgets the cached values so that the next read loads the file of the current persistent folder.</summary>
        public static void Reload() { s_values = null; }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 326;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed values, so every run shares one model and device id; Unity reads them
        /// from the device and its OS.
        /// </summary>
        public static string deviceModel => "StandIn Device";
        public static string deviceName => "stand-in";
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string graphicsDeviceVersion => "OpenGL ES 3.0 (stand-in)";
        public static string graphicsDeviceName => "stand-in GPU";
        public static string graphicsDeviceVendor => "stand-in";
        public static int graphicsMemorySize => 1024;
        public static int systemMemorySize => 4096;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => "stand-in CPU";
        public static int processorCount => Environment.ProcessorCount;
    }
}
