using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Modules.Tests
{
    /// <summary>
    /// One run of the app stand-in, as a user drives it (screen, click, input, toggle, wait), in a load context of
    /// its own so that every run starts with fresh static state, and in a folder of its own.
    /// </summary>
    public sealed class HostRunner : IDisposable
    {
        static readonly string[] Isolated = { "UnityEngine", "Plugins", "HostFramework", "Host", "Modules_HotFix", "Modules_Lobby", "Modules_Dummy", "Modules_Pokdeng" };
        readonly AssemblyLoadContext _context;
        readonly object _session;
        readonly MethodInfo _execute;
        public string Dir { get; }
        public string Persistent => Path.Combine(Dir, "persistent");

        class Context : AssemblyLoadContext
        {
            public Context() : base(isCollectible: true) { }
            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return Isolated.Contains(name.Name) && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        /// <param name="cgiBaseUrl">The game server's HTTP base.</param>
        /// <param name="settings">Changes to the app's settings file.</param>
        /// <param name="dir">An existing folder to run in (a second start of the app keeps its persistent data).</param>
        public HostRunner(string cgiBaseUrl, Action<JsonObject> settings = null, string dir = null)
        {
            Dir = dir ?? Directory.CreateTempSubdirectory("host-").FullName;
            var json = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"))).AsObject();
            json["cgiBaseUrl"] = cgiBaseUrl;
            json["persistentDataPath"] = Persistent;
            json["streamingAssetsPath"] = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            json["realTime"] = false;
            settings?.Invoke(json);
            var settingsPath = Path.Combine(Dir, "settings.json");
            File.WriteAllText(settingsPath, json.ToJsonString());

            _context = new Context();
            var type = _context.LoadFromAssemblyName(new AssemblyName("Host")).GetType("Host.Session");
            _session = Activator.CreateInstance(type, settingsPath);
            _execute = type.GetMethod("Execute");
            type.GetMethod("Start").Invoke(_session, null);
        }

        public string Run(string command) => (string)_execute.Invoke(_session, new object[] { command });
        public string Screen() => Run("screen");
        public void Wait(double seconds) => Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public string Log => File.Exists(Path.Combine(Persistent, "host.log")) ? File.ReadAllText(Path.Combine(Persistent, "host.log")) : "";

        /// <summary>Runs frames until the screen shows the text; fails with the screen when it never does.</summary>
        public string WaitFor(string text, double seconds = 60) => WaitUntil(() => Screen().Contains(text), seconds, "the screen to show " + text);

        public string WaitUntil(Func<bool> condition, double seconds, string what)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new Xunit.Sdk.XunitException("Waited for " + what + "; the screen shows:\n" + Screen());
                Wait(0.1);
            }
            return Screen();
        }

        /// <summary>Runs frames until the lobby has the answers to all its requests of the path so far (it logs each request
        /// and answer). It sends one request of a path at a time and drops another one meanwhile, so a tap that sends the
        /// path again waits for them.</summary>
        public void WaitForAnswers(string path) => WaitUntil(() =>
        {
            var log = Log;
            return Regex.Matches(log, "Http Send request, url=" + Regex.Escape(path) + "\n").Count == Regex.Matches(log, @"DoHttpRequest \S+/" + Regex.Escape(path) + ":").Count;
        }, 10, "the answers to " + path);

        /// <summary>Clicks and checks that the click landed.</summary>
        public void Click(string path)
        {
            var result = Run("click " + path);
            Assert.True(result == "", result);
        }

        public void Dispose()
        {
            Run("quit");
            _context.Unload();
        }
    }
}
