// Stand-in for the main app's UI framework (not the app's code): windows, the window manager and the canvas layers.
// A window has a panel's lifecycle (UIPanel.cs); its Bundle loads under the canvas layer of its WinType.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DummyWorld
{
    public enum WinType
    {
        Normal, TipWindow, Small, Page, LockingWin, Popup, UIWindow, FadeLarge, POPUP, FullScreen, UICommon, PopUp, NORMAL,
        Hor, Mask, ShowNextAfterClose, Bigger, SomethingNotice, NormalPopDown, lockWidth, popup, WIDGET, Mid, Fullscreen,
        Global, NonFullScreen, Window, AboveLobby, None, main, Window_1_0, center, Interupt, ShowOverOthers, Middle,
        Transparent, Middel, Big, TOP, Scene
    }

    /// <summary>The show animation of a popup window; its callback runs when the window has been shown.</summary>
    public class UIPopup
    {
        public Action OnShowComplete;
    }

    /// <summary>A window: a panel that the window manager shows on a canvas layer by its WinType.</summary>
    public class UIWindow : UIPanel
    {
        public virtual WinType WinType => WinType.Normal;
        public bool isPlayCloseAudio { get; set; } = true;
        public bool isEnabledUpate { get; set; }
        public bool IsDone => gameObject != null;
        public UIPopup popup { get; } = new UIPopup();

        internal override Transform LoadParent => UIManager.Instance.LayerOf(WinType);
        internal override void Shown()
        {
            transform.SetAsLastSibling();
            UIManager.Instance.Opened(this);
        }
        internal override void ShowCompleted() { popup.OnShowComplete?.Invoke(); }
        internal override void Closed() { UIManager.Instance.Closed(this); }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public GameObject Instantiate(GameObject original) => UnityEngine.Object.Instantiate(original, original.transform.parent, false);
        public Transform Instantiate(Transform original, Transform parent) => UnityEngine.Object.Instantiate(original, parent, false);

        protected virtual void OnUpdate() { }
        protected virtual void OnClickMask() { Close(); }

        internal void Update() { if (isEnabledUpate) OnUpdate(); }
    }

    public class UIManager
    {
        static UIManager s_instance;
        public static UIManager Instance => s_instance ?? (s_instance = new UIManager());

        readonly List<UIWindow> _open = new List<UIWindow>();
        /// <summary>The open popup windows, the newest last (on top).</summary>
        public List<UIWindow> PopupStsck { get; } = new List<UIWindow>();
        /// <summary>Open windows in the order they were opened (the host's screen reads it).</summary>
        public IReadOnlyList<UIWindow> OpenWindows => _open;

        protected UIManager()
        {
            EngineLoop.OnFrame += () => { foreach (var w in _open.ToArray()) w.Update(); };
            EventCenter.AddListener<string>(EventNames.CloseWindow, name => { foreach (var w in _open.ToArray()) if (w.Name == name) w.Close(); });
        }

        static bool IsPopup(WinType t) => t == WinType.Popup || t == WinType.PopUp || t == WinType.POPUP || t == WinType.popup
            || t == WinType.TipWindow || t == WinType.NormalPopDown || t == WinType.Small || t == WinType.Mid || t == WinType.Middle || t == WinType.Middel;

        internal Transform LayerOf(WinType t)
        {
            var canvas = CanvasSingleton.GetCanvas();
            if (t == WinType.Global || t == WinType.TOP || t == WinType.ShowOverOthers) return canvas.TopPopup.transform;
            return (IsPopup(t) ? canvas.Popup : canvas.Content).transform;
        }

        internal void Opened(UIWindow w)
        {
            _open.Remove(w);
            _open.Add(w);
            if (IsPopup(w.WinType))
            {
                PopupStsck.Remove(w);
                PopupStsck.Add(w);
            }
        }

        internal void Closed(UIWindow w)
        {
            _open.Remove(w);
            PopupStsck.Remove(w);
        }

        /// <summary>Closes the other popup windows, those under the newest window (the one that asks, from its OnShow).</summary>
        public void ClosePopupWindows() { foreach (var w in Enumerable.Reverse(PopupStsck.ToArray())) if (w != _open.LastOrDefault()) w.Close(); }

        public void CloseAllWinNotBottom()
        {
            foreach (var w in _open.ToArray()) if (w.WinType != WinType.Global) w.Close();
        }
    }

    /// <summary>The app's canvas root: the canvas layers, bottom to top, drawn by one UI camera.</summary>
    public class CanvasSingleton : MonoBehaviour
    {
        static CanvasSingleton s_canvas;
        public GameObject Bottom { get; private set; }
        public GameObject Content { get; private set; }
        public GameObject Popup { get; private set; }
        public GameObject TopPopup { get; private set; }
        Camera _camera;

        public static CanvasSingleton GetCanvas()
        {
            if (s_canvas != null && s_canvas.Content != null) return s_canvas;
            var root = new GameObject("Canvas");
            s_canvas = root.AddComponent<CanvasSingleton>();
            s_canvas._camera = new GameObject("UICamera", typeof(Camera)).GetComponent<Camera>();
            s_canvas._camera.transform.SetParent(root.transform, false);
            s_canvas.Bottom = s_canvas.Layer("Bottom");
            s_canvas.Content = s_canvas.Layer("Content");
            s_canvas.Popup = s_canvas.Layer("Popup");
            s_canvas.TopPopup = s_canvas.Layer("TopPopup");
            return s_canvas;
        }

        GameObject Layer(string name)
        {
            var go = new GameObject(name, typeof(Canvas), typeof(CanvasScaler));
            go.transform.SetParent(transform, false);
            var canvas = go.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = _camera;
            return go;
        }

        public static Camera GetContentCanvasCamera() => GetCanvas().Content.GetComponent<Canvas>().worldCamera;
    }
}

namespace DummyWorld
{
    /// <summary>The app's render layers (its engine project settings): UI is the engine's built-in UI layer, Capture
    /// the layer that only the share-capture camera draws.</summary>
    public enum LayerType { Capture = 8 }
    public class Layers { public const int UI = 5; }
}

// The app imports this namespace; its types are not used by the modules.
namespace DummyWorld.UI { internal class ImportedOnly { } }

namespace ValleZo
{
    public class UIManager : DummyWorld.UIManager { }
    public class CanvasSingleton : DummyWorld.CanvasSingleton { }
}
