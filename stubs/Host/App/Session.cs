// Stand-in for the main app (not the app's code): one run of the app. It boots the engine stand-in, enters
// Modules_HotFix as the app does, ticks the frames, and stands in for the screen and the touch screen:
// screen, click PATH (a button or toggle, else a tap on the object's pointer handlers), input PATH TEXT, toggle PATH,
// drag PATH DX DY, back, wait SECONDS, away SECONDS, copy TEXT. PATH is the object path from the window, e.g.
// UILogin/login_bg/LoginButtonPanel/login_guest_btn; Name#n picks the n-th child of that name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DummyWorld;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class Session
    {
        readonly HostSettings _settings;
        readonly StreamWriter _log;
        public float FrameTime => 1f / _settings.frameRate;
        public bool Quit => Application.QuitRequested;

        public Session(string settingsPath)
        {
            _settings = HostSettings.Load(settingsPath);
            HostSettings.Current = _settings;
            var persistent = Path.GetFullPath(_settings.persistentDataPath);
            Application.Configure(persistent, _settings.streamingAssetsPath,
                Enum.TryParse<RuntimePlatform>(_settings.platform, out var p) ? p : RuntimePlatform.Android, _settings.packageName, _settings.appVersion);
            PlayerPrefs.Reload();
            _log = new StreamWriter(Path.Combine(persistent, _settings.logFile), true) { AutoFlush = true };
            UnityEngine.Debug.Sink = (type, text) =>
            {
                _log.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + type + " " + text);
                if (type == LogType.Error || type == LogType.Exception) Console.Error.WriteLine(text);
            };
            Line.LineSDK.LineSDK.StandInToken = _settings.lineToken;
        }

        /// <summary>Enters the updater module as the app does, then shows it.</summary>
        public void Start()
        {
            EventCenter.AddListener(EventNames.EnterModule, module => CoroutineProxy.StartWithoutStop(EnterModule((string)module)));
            CoroutineProxy.StartWithoutStop(Boot());
            Tick();
        }

        /// <summary>Opens a module, first entering it if it is not loaded yet (a game downloaded after the login).</summary>
        static IEnumerator EnterModule(string module)
        {
            if (!ILRuntimeManager.Instance.IsEntered(module))
                yield return ILRuntimeManager.Instance.EnterModule(module, module + ".Main", "Initialize");
            EventCenter.Invoke(EventNames.OpenSubModule, module);
        }

        static IEnumerator Boot()
        {
            yield return ILRuntimeManager.Instance.EnterModule("Modules_HotFix", "Modules_HotFix.Main", "Initialize");
            EventCenter.Invoke(EventNames.OpenSubModule, "Modules_HotFix");
        }

        public void Tick() { EngineLoop.Tick(FrameTime); }

        /// <summary>Runs the frames of the given time as fast as they go, giving the network a moment each frame.</summary>
        public void Wait(double seconds)
        {
            var end = Time.time + seconds;
            while (Time.time < end && !Quit)
            {
                Tick();
                Thread.Sleep(1);
            }
        }

        /// <summary>The user leaves the app (e.g. for a link that opened another app) and comes back after that many
        /// seconds of wall-clock time; the app runs no frames meanwhile, as on a phone.</summary>
        public static void Away(double seconds)
        {
            MonoSingleton<AppManager>.Instance.OnApplicationFocus(false);
            MonoSingleton<AppManager>.Instance.OnApplicationPause(true);
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            MonoSingleton<AppManager>.Instance.OnApplicationPause(false);
            MonoSingleton<AppManager>.Instance.OnApplicationFocus(true);
        }

        /// <summary>Runs one command line and returns what it prints.</summary>
        public string Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            try
            {
                switch (parts[0])
                {
                    case "screen": return Screen();
                    case "click": return Click(parts[1]);
                    case "toggle": return Toggle(parts[1]);
                    case "input": return Input(parts[1], parts.Length > 2 ? parts[2] : "");
                    case "drag": return Drag(parts[1], parts[2].Split(' '));
                    case "back": EventCenter.Invoke(EventNames.BackPressed, null); Tick(); return ""; // the device's Back key, as the app raises it
                    case "wait": Wait(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); return "";
                    case "away": Away(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); return "";
                    case "quit": Application.Quit(); return "";
                    case "copy": NativeInterface.CopyText(line.Trim().Substring(4).Trim()); return "";
                    default: return "unknown command: " + parts[0] + " (screen, click PATH, input PATH TEXT, toggle PATH, drag PATH DX DY, back, wait SECONDS, away SECONDS, copy TEXT, quit)";
                }
            }
            catch (IndexOutOfRangeException) { return "missing argument: " + line; }
            catch (Exception e)
            {
                // A handler's exception (a tap, the Back key): the engine's event system logs it and goes on.
                Debug.LogException(e);
                Tick();
                return "";
            }
        }

        public string Screen()
        {
            var sb = new StringBuilder();
            foreach (var w in UIManager.Instance.OpenWindows)
            {
                if (w.gameObject == null || !w.gameObject.activeInHierarchy) continue;
                sb.AppendLine("== " + w.gameObject.name + " ==");
                Print(w.transform, w.gameObject.name, sb);
            }
            return sb.ToString();
        }

        static void Print(Transform t, string path, StringBuilder sb)
        {
            var items = new List<string>();
            foreach (var c in t.gameObject.GetComponents<Component>())
            {
                if (c is Behaviour b && !b.enabled) continue;
                switch (c)
                {
                    case InputField f: items.Add("[input \"" + f.text + "\"" + (f.interactable ? "" : ", disabled") + "]"); break;
                    case Text x when x.text.Length > 0: items.Add("\"" + x.text.Replace("\n", "\\n") + "\""); break;
                    case Button btn: items.Add(btn.interactable ? "[button]" : "[button, disabled]"); break;
                    case UnityEngine.UI.Toggle tg: items.Add("[toggle " + (tg.isOn ? "on" : "off") + (tg.interactable ? "" : ", disabled") + "]"); break;
                    case Slider s: items.Add("[slider " + s.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "]"); break;
                }
            }
            if (items.Count > 0) sb.AppendLine(path + " " + string.Join(" ", items));
            else if (t.childCount == 0) sb.AppendLine(path);
            var seen = new Dictionary<string, int>();
            foreach (Transform child in t)
            {
                seen.TryGetValue(child.name, out var n);
                seen[child.name] = n + 1;
                if (!child.gameObject.activeSelf) continue;
                bool many = t.Cast<Transform>().Count(x => x.name == child.name) > 1;
                Print(child, path + "/" + child.name + (many ? "#" + n : ""), sb);
            }
        }

        /// <summary>Finds an object by its path from a window, without creating anything.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            var window = UIManager.Instance.OpenWindows.LastOrDefault(w => w.gameObject != null && w.gameObject.name == parts[0]);
            if (window == null) return null;
            Transform cur = window.transform;
            foreach (var part in parts.Skip(1))
            {
                var name = part;
                int index = 0, hash = part.LastIndexOf('#');
                if (hash > 0 && int.TryParse(part.Substring(hash + 1), out index)) name = part.Substring(0, hash);
                cur = cur.Cast<Transform>().Where(c => c.name == name).ElementAtOrDefault(index);
                if (cur == null) return null;
            }
            return cur.gameObject;
        }

        static GameObject Target(string path, out string error)
        {
            var go = Find(path);
            error = go == null ? "no such object: " + path : !go.activeInHierarchy ? "not shown: " + path : null;
            return error == null ? go : null;
        }

        string Click(string path)
        {
            var go = Target(path, out var error);
            if (go == null) return error;
            var button = go.GetComponents<Button>().FirstOrDefault();
            if (button != null)
            {
                if (!button.enabled || !button.interactable) return "disabled: " + path;
                button.onClick.Invoke();
                Tick();
                return "";
            }
            if (go.GetComponents<UnityEngine.UI.Toggle>().Any()) return Toggle(path);
            var handlers = go.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.enabled).ToArray();
            if (handlers.Any(c => c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler))
            {
                // No button: a tap on the object's pointer handlers (a card in a hand), down and up at its position.
                var tap = new PointerEventData(EventSystem.current) { position = go.transform.position, pressPosition = go.transform.position, pointerPress = go, clickCount = 1 };
                foreach (var h in handlers.OfType<IPointerDownHandler>()) h.OnPointerDown(tap);
                foreach (var h in handlers.OfType<IPointerUpHandler>()) h.OnPointerUp(tap);
                foreach (var h in handlers.OfType<IPointerClickHandler>()) h.OnPointerClick(tap);
                Tick();
                return "";
            }
            return "not clickable: " + path;
        }

        string Toggle(string path)
        {
            var go = Target(path, out var error);
            if (go == null) return error;
            var toggle = go.GetComponents<UnityEngine.UI.Toggle>().FirstOrDefault();
            if (toggle == null) return "not a toggle: " + path;
            if (!toggle.enabled || !toggle.interactable) return "disabled: " + path;
            toggle.isOn = !toggle.isOn;
            Tick();
            return "";
        }

        string Input(string path, string text)
        {
            var go = Target(path, out var error);
            if (go == null) return error;
            var field = go.GetComponents<InputField>().FirstOrDefault();
            if (field == null && go.GetComponents<Slider>().FirstOrDefault() is Slider slider && slider.interactable)
            {
                // a drag of the slider's handle to the value TEXT
                slider.value = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                Tick();
                return "";
            }
            if (field == null) return "not an input field: " + path;
            if (!field.interactable) return "disabled: " + path;
            field.Type(text);
            Tick();
            return "";
        }

        /// <summary>A finger that presses the object at its position and moves by (DX, DY) screen units in five frames:
        /// the object's drag handlers get the begin, each move and the end.</summary>
        string Drag(string path, string[] by)
        {
            var go = Target(path, out var error);
            if (go == null) return error;
            var handlers = go.GetComponents<MonoBehaviour>().Where(b => b is IBeginDragHandler || b is IDragHandler || b is IEndDragHandler).ToArray();
            if (handlers.Length == 0) return "not draggable: " + path;
            if (!handlers.Any(h => h.enabled)) return "disabled: " + path;
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            var move = new Vector2(float.Parse(by[0], culture), float.Parse(by[1], culture));
            Vector2 start = go.transform.position;
            var e = new PointerEventData(EventSystem.current) { position = start, pressPosition = start, dragging = true };
            foreach (var h in handlers.Where(h => h.enabled).OfType<IBeginDragHandler>()) h.OnBeginDrag(e);
            for (int i = 1; i <= 5; i++)
            {
                e.delta = move / 5;
                e.position = start + move * i / 5;
                foreach (var h in handlers.Where(h => h.enabled).OfType<IDragHandler>()) h.OnDrag(e);
                Tick();
            }
            e.dragging = false;
            foreach (var h in handlers.Where(h => h.enabled).OfType<IEndDragHandler>()) h.OnEndDrag(e);
            Tick();
            return "";
        }
    }
}
