// Stand-in for the main app's UI panels (not the app's code): a part of a window with the window's lifecycle.
// A panel made with a GameObject uses that object as it is (a child that the window's prefab holds); a panel
// made with only a parent loads its Bundle under that parent at the first Open, which, as the art is missing,
// gives a blank prefab object named after the bundle's last part, holding what its placeholder gives (Placeholders.cs).
// Lifecycle: Open(param) -> first time: load Bundle, OnStart, AddEventListeners -> OnShow -> OnShowComplete;
// Close -> OnClose; Destroy -> RemoveEventListeners, OnDestroy.
using System.Linq;
using UnityEngine;

namespace DummyWorld
{
    public class UIPanel
    {
        readonly Transform _parent;
        bool _started;

        protected UIPanel() { }
        public UIPanel(Transform parent) { _parent = parent; }
        public UIPanel(GameObject go, Transform parent) { gameObject = go; _parent = parent; }
        public UIPanel(GameObject go) : this(go, go == null ? null : go.transform.parent) { }

        public virtual string Bundle => null;
        /// <summary>The bundle path, by which the modules name windows (WindowConfig, EventNames.CloseWindow).</summary>
        public virtual string Name => string.IsNullOrEmpty(Bundle) ? GetType().Name : Bundle;
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject == null ? null : gameObject.transform;
        public object param { get; set; }
        public bool IsOpened { get; private set; }

        public void Open() { Show(null); }
        public virtual void Open(object param) { Show(param); }

        /// <summary>Where a loaded Bundle goes.</summary>
        internal virtual Transform LoadParent => _parent;
        internal virtual void Shown() { }
        internal virtual void ShowCompleted() { }
        internal virtual void Closed() { }

        void Show(object p)
        {
            param = p;
            if (!_started)
            {
                if (gameObject == null)
                {
                    var bundle = string.IsNullOrEmpty(Bundle) ? GetType().Name : Bundle;
                    gameObject = EngineLoop.NewPrefabObject(bundle.Split('/').Last(), Placeholders.For(bundle));
                    gameObject.transform.SetParent(LoadParent, false);
                }
                _started = true;
                OnStart();
                AddEventListeners();
            }
            gameObject.SetActive(true);
            IsOpened = true;
            Shown();
            OnShow();
            OnShowComplete();
            ShowCompleted();
        }

        public virtual void Close()
        {
            if (!IsOpened) return;
            IsOpened = false;
            if (gameObject != null) gameObject.SetActive(false);
            Closed();
            OnClose();
        }

        public void Destroy()
        {
            if (IsOpened) Close();
            if (!_started) return;
            _started = false;
            RemoveEventListeners();
            OnDestroy();
            if (gameObject != null) Object.Destroy(gameObject);
            gameObject = null;
        }

        public void Active(bool active) { if (gameObject != null) gameObject.SetActive(active); }

        protected virtual void OnStart() { }
        protected virtual void OnShow() { }
        protected virtual void OnShowComplete() { }
        protected virtual void OnClose() { }
        protected virtual void OnDestroy() { }
        protected virtual void AddEventListeners() { }
        protected virtual void RemoveEventListeners() { }
    }
}

namespace ValleZo
{
    public class UIPanel : DummyWorld.UIPanel
    {
        public UIPanel(Transform parent) : base(parent) { }
        public UIPanel(GameObject go, Transform parent) : base(go, parent) { }
        public UIPanel(GameObject go) : base(go) { }
    }
}
