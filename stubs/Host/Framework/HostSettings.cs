// Stand-in for the main app's settings (not the app's code): one small JSON file beside the host.
// No address is fixed in code: the CGI base URL comes from here.
using System.IO;
using System.Text.Json;

namespace DummyWorld
{
    public class HostSettings
    {
        /// <summary>Base URL of the game's HTTP API (CGI); relative request paths are joined to it.</summary>
        public string cgiBaseUrl { get; set; } = "http://127.0.0.1:8620/";
        public int versionCode { get; set; } = 10;
        public string appVersion { get; set; } = "1.0.0";
        /// <summary>Android or IPhonePlayer (any UnityEngine.RuntimePlatform name).</summary>
        public string platform { get; set; } = "Android";
        public string packageName { get; set; } = "com.example.cardgames";
        public bool hotFixEnable { get; set; } = true;
        /// <summary>The app's writable folder; relative paths are taken from the current folder.</summary>
        public string persistentDataPath { get; set; } = ".run/persistent";
        /// <summary>The app's shipped read-only files (asset manifest, language file); relative to the app's folder.</summary>
        public string streamingAssetsPath { get; set; } = "StreamingAssets";
        public bool productionHost { get; set; }
        public string language { get; set; } = "en";
        /// <summary>Tokens that the sign-in SDK stand-ins hand back; empty means the sign-in fails.</summary>
        public string facebookToken { get; set; } = "";
        public string facebookId { get; set; } = "";
        public string lineToken { get; set; } = "";
        public string googleToken { get; set; } = "";
        public string appleToken { get; set; } = "";
        /// <summary>Frames per second of the host's frame loop.</summary>
        public int frameRate { get; set; } = 30;
        /// <summary>Ticks the frames at real time (a person at the screen) rather than as fast as they run (tests).</summary>
        public bool realTime { get; set; } = true;
        public string logFile { get; set; } = "host.log";

        public static HostSettings Current { get; set; } = new HostSettings();

        public static HostSettings Load(string path)
        {
            var settings = JsonSerializer.Deserialize<HostSettings>(File.ReadAllText(path));
            if (!Path.IsPathRooted(settings.streamingAssetsPath)) settings.streamingAssetsPath = Path.Combine(System.AppContext.BaseDirectory, settings.streamingAssetsPath);
            return settings;
        }
    }
}
