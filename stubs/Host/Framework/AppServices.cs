// Stand-in for the main app's services (not the app's code): the coroutine runner, language texts, app state and
// settings, module loading by assembly name, popups that wait their turn, the pause and focus events, and native
// bridges that only log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;
using UnityEngine;

namespace DummyWorld
{
    /// <summary>A component that runs coroutines for code that is not a MonoBehaviour.</summary>
    public class CoroutineBehaviour : MonoBehaviour { }

    public class CoroutineProxy
    {
        static CoroutineBehaviour s_stoppable, s_lasting;
        static readonly List<Coroutine> s_started = new List<Coroutine>();

        static CoroutineBehaviour Runner(ref CoroutineBehaviour runner, string name)
        {
            if (runner == null) runner = new GameObject(name).AddComponent<CoroutineBehaviour>();
            return runner;
        }

        /// <summary>Starts a coroutine that StopAll stops.</summary>
        public static Coroutine Start(IEnumerator routine)
        {
            s_started.RemoveAll(c => c.Finished);
            var co = Runner(ref s_stoppable, "CoroutineProxy").StartCoroutine(routine);
            s_started.Add(co);
            return co;
        }

        /// <summary>Starts a coroutine that StopAll leaves running.</summary>
        public static Coroutine StartWithoutStop(IEnumerator routine) => Runner(ref s_lasting, "CoroutineProxyLasting").StartCoroutine(routine);

        public static void Stop(Coroutine co)
        {
            if (co == null) return;
            co.Stop();
            s_started.Remove(co);
        }

        public static void StopAll()
        {
            foreach (var c in s_started) c.Stop();
            s_started.Clear();
        }
    }

    public class Yielders
    {
        static readonly Dictionary<float, WaitForSeconds> s_waits = new Dictionary<float, WaitForSeconds>();
        public static WaitForEndOfFrame EndOfFrame { get; } = new WaitForEndOfFrame();
        public static WaitForSeconds GetWaitForSeconds(float seconds)
        {
            if (!s_waits.TryGetValue(seconds, out var w)) s_waits[seconds] = w = new WaitForSeconds(seconds);
            return w;
        }
    }

    /// <summary>Texts of the shipped language file (StreamingAssets/Language/&lt;lang&gt;.json, or the same path under the
    /// persistent folder once a hot fix brought one); a key with no text gives the key itself.</summary>
    public class Language
    {
        static Dictionary<string, string> s_texts;

        internal static void Load(string folder)
        {
            var path = Path.Combine(folder, "Language", LanguageController.CurrentLanguage + ".json");
            if (File.Exists(path)) s_texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
        }

        public static string GetText(string key, params object[] args)
        {
            if (s_texts == null) { s_texts = new Dictionary<string, string>(); Load(Application.streamingAssetsPath); }
            if (key == null || !s_texts.TryGetValue(key, out var text)) text = key;
            if (text == null || args == null || args.Length == 0) return text;
            try { return string.Format(text, args); }
            catch (FormatException) { return text; }
        }
    }

    public class LanguageController
    {
        public static string CurrentLanguage { get; set; } = HostSettings.Current.language;
        public static bool IsInitialized { get; private set; }
        public static void Initialize() { Language.Load(Application.streamingAssetsPath); IsInitialized = true; }
        public static void LoadLanguageFromPersistentPath() { Initialize(); Language.Load(Application.persistentDataPath); }
    }

    public class GameAssets : MonoBehaviour
    {
        public SpriteCache RewardSprites => GetComponent<SpriteCache>() ?? gameObject.AddComponent<SpriteCache>();
        /// <summary>Missing art: nothing to preload.</summary>
        public IEnumerator PreloadOnStartup() { yield return null; }
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>Missing art: a named sprite is a blank placeholder of that name.</summary>
    public class SpriteCache : MonoBehaviour
    {
        readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
        public Sprite Get(string name)
        {
            if (!_sprites.TryGetValue(name, out var s)) _sprites[name] = s = Blank(name);
            return s;
        }

        internal static Sprite Blank(string name) => Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), Vector2.zero);
    }

    public class GameGlobal
    {
        static GameAssets s_assets;
        public static GameAssets Assets => s_assets != null ? s_assets : (s_assets = new GameObject("GameAssets").AddComponent<GameAssets>());
        public static bool isReviewEnv { get; set; }
        public static string cdn { get; set; }
        public static string cdnUpload { get; set; }
        public static string hotfixVersion { get; set; }
        public static int uid { get; set; }
        public static string loginKey { get; set; }
        public static bool EnterForegroundFlag { get; set; }
        public static string CgiBaseUrl => HostSettings.Current.cgiBaseUrl;
    }

    public class GameSettings
    {
        public static GameSettings Instance { get; } = new GameSettings();
        public int versionCode => HostSettings.Current.versionCode;
        public bool IsUsingProductionHost => HostSettings.Current.productionHost;
        /// <summary>A release build talks to the production host: the same setting.</summary>
        public bool IsReleaseEnv => HostSettings.Current.productionHost;
        // The app's switches between its server hosts; here there is one server, the settings' CGI base.
        public void SetupInnerCgi() { Debug.Log("[GameSettings] inner CGI: " + GameGlobal.CgiBaseUrl); }
        public void SetupHkCgi() { Debug.Log("[GameSettings] HK CGI: " + GameGlobal.CgiBaseUrl); }
        public void SetupPubCgi() { Debug.Log("[GameSettings] public CGI: " + GameGlobal.CgiBaseUrl); }
        public void SetupThCgi() { Debug.Log("[GameSettings] TH CGI: " + GameGlobal.CgiBaseUrl); }
    }

    public class ModuleSettings
    {
        public static ModuleSettings Instance { get; } = new ModuleSettings();
        public bool HotFixEnable => HostSettings.Current.hotFixEnable;

        /// <summary>The sub-packages listed in the shipped manifest.</summary>
        public List<ABMD5Module> GetAllABMD5Module()
        {
            var path = FileUtil.GetBundleABMD5FilePath(null);
            return File.Exists(path) ? BinarySerializeOpt.BinaryDeserilize<ABMD5>(path).ModuleABMD5List : new List<ABMD5Module>();
        }
    }

    /// <summary>Loads a module's assembly by name and calls its entry method, as the app's script runtime does.</summary>
    public class ILRuntimeManager
    {
        public static ILRuntimeManager Instance { get; } = new ILRuntimeManager();
        public bool isLoadStream => false;
        readonly HashSet<string> _entered = new HashSet<string>();

        /// <summary>True once the module's entry method has run.</summary>
        public bool IsEntered(string module) => _entered.Contains(module);

        public IEnumerator EnterModule(string module, string cls, string func, object param = null)
        {
            Assembly asm;
            try { asm = AssemblyLoadContext.GetLoadContext(typeof(ILRuntimeManager).Assembly).LoadFromAssemblyName(new AssemblyName(module)); }
            catch (Exception e) when (e is FileNotFoundException || e is FileLoadException)
            {
                Debug.LogError("[ILRuntimeManager] module " + module + " is not built yet");
                yield break;
            }
            var method = asm.GetType(cls)?.GetMethod(func, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                Debug.LogError("[ILRuntimeManager] " + module + " has no " + cls + "." + func);
                yield break;
            }
            Debug.Log("[ILRuntimeManager] enter " + module + ": " + cls + "." + func);
            _entered.Add(module);
            method.Invoke(null, method.GetParameters().Length == 0 ? null : new[] { param });
            yield return null;
        }
    }

    public class AndroidNative
    {
        public static void RestartAPP() { Debug.Log("[AndroidNative] RestartAPP"); Application.Quit(); }
        /// <summary>There is no SMS app here: logs the message it would open.</summary>
        public static void OpenSMS(string number, string text) { Debug.Log("[AndroidNative] OpenSMS to " + number + ": " + text); }
    }

    /// <summary>The app's asset bundles: its own in StreamingAssets/AssetBundles/&lt;platform&gt;/ (missing art: blank placeholder
    /// files), hot-fixed ones in the same layout under the persistent folder.</summary>
    public class AssetBundleManager
    {
        public static string GetLocalAssetBundlePath(string path)
            => (Application.streamingAssetsPath + "/AssetBundles/" + Utils.GetPlatformFolder() + "/" + path).Replace("\\", "/");
    }

    /// <summary>Windows that wait until no popup window is open; each then opens with its param, one a frame.</summary>
    public class PopupMgr
    {
        public static PopupMgr Instance { get; } = new PopupMgr();
        readonly Queue<(UIWindow window, object param)> _pending = new Queue<(UIWindow, object)>();

        PopupMgr() { EngineLoop.OnFrame += OpenNext; }

        public bool IsPopupActive() => UIManager.Instance.PopupStsck.Count > 0;

        public void AddToPendingQueue(UIWindow window, object param) { _pending.Enqueue((window, param)); }

        void OpenNext()
        {
            if (_pending.Count == 0 || IsPopupActive()) return;
            var (window, param) = _pending.Dequeue();
            window.Open(param);
        }
    }
}

/// <summary>A component that exists once, on its own object, made at the first use.</summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T s_instance;
    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<T>();
            }
            return s_instance;
        }
    }
}

/// <summary>The app's pause and focus events. The engine calls OnApplicationPause/OnApplicationFocus when the app goes
/// to or comes back from the background; the host (or a test) may call them the same way.</summary>
public class AppManager : MonoSingleton<AppManager>
{
    event Action<bool> _pause, _focus;

    public void AddGamePauseEvent(Action<bool> handler) { _pause += handler; }
    public void RemoveGamePauseEvent(Action<bool> handler) { _pause -= handler; }
    public void AddGameFocusEvent(Action<bool> handler) { _focus += handler; }
    public void RemoveGameFocusEvent(Action<bool> handler) { _focus -= handler; }

    public void OnApplicationPause(bool paused) { _pause?.Invoke(paused); }
    public void OnApplicationFocus(bool focused) { _focus?.Invoke(focused); }
}

namespace ValleZo
{
    public class CoroutineBehaviour : DummyWorld.CoroutineBehaviour { }
    public class CoroutineProxy : DummyWorld.CoroutineProxy { }
    public class Yielders : DummyWorld.Yielders { }
    public class GameAssets : DummyWorld.GameAssets { }
    public class SpriteCache : DummyWorld.SpriteCache { }
    public class Language : DummyWorld.Language { }
    public class GameGlobal : DummyWorld.GameGlobal { }
    public class GameSettings : DummyWorld.GameSettings { }
    public class ModuleSettings : DummyWorld.ModuleSettings { }
}

// Some module files use it without importing either namespace; the same texts, globally.
public class Language : DummyWorld.Language { }
