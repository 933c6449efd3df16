// Stand-in for the Unity engine (not Unity's code): Object, GameObject and Component.
// The scene is an in-memory tree. Objects that came from a prefab (the host's bundle loader makes them
// with EngineLoop.NewPrefabObject) are lenient: Find creates a missing child and GetComponent (or
// GetComponentInChildren, finding none) adds a missing component, as the missing art would have held them. Objects made with new GameObject() are strict.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_nextId;
        static readonly ConditionalWeakTable<Object, object> s_live = new ConditionalWeakTable<Object, object>();
        int _id;
        internal bool Destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags { get; set; }
        public Object() { OnCreated(); }
        /// <summary>Gives a new object (or a copy made by MemberwiseClone) its own id and counts it as live.</summary>
        internal void OnCreated() { _id = System.Threading.Interlocked.Increment(ref s_nextId); s_live.AddOrUpdate(this, null); }
        /// <summary>The objects not destroyed and not yet collected.</summary>
        internal static IEnumerable<Object> Live() => s_live.Select(kv => kv.Key).Where(o => !o.Destroyed).ToArray();
        public int GetInstanceID() => _id;
        public override int GetHashCode() => _id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && Destroyed;
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var o = (T)Clone(original, null, false);
            Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var o = (T)Clone(original, parent, false);
            Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }
        public static Object Instantiate(Object original) => Clone(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false);

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return GameObject.CloneTree(go, parent, worldPositionStays);
            if (original is Component c)
            {
                var copy = GameObject.CloneTree(c.gameObject, parent, worldPositionStays);
                int index = c.gameObject.Components.IndexOf(c);
                return copy.Components[index];
            }
            var o = (Object)original.MemberwiseClone();
            o.OnCreated();
            o.name = original.name + "(Clone)";
            return o;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            if (delay > 0) { new Coroutine(DestroyLater(obj, delay), null); return; }
            s_pending.Add(obj);
        }
        static readonly List<Object> s_pending = new List<Object>();
        /// <summary>Destroys what Destroy marked during this frame: the engine does so at the end of the frame, so
        /// until then the object is still there and its children still count.</summary>
        internal static void DestroyPending()
        {
            while (s_pending.Count > 0)
            {
                var obj = s_pending[0];
                s_pending.RemoveAt(0);
                DestroyImmediate(obj);
            }
        }
        static System.Collections.IEnumerator DestroyLater(Object obj, float delay)
        {
            yield return new WaitForSeconds(delay);
            DestroyImmediate(obj);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null) return;
            // Passing a Transform here destroys its whole GameObject. Unity instead refuses to
            // destroy a Transform component and destroys nothing.
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Transform t) t.gameObject.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.Destroyed = true;
        }
        /// <summary>
        /// In this stub the body is empty, so nothing changes. In Unity it keeps the object alive
        /// when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var all = new List<T>();
            foreach (var go in GameObject.All.ToArray())
            {
                if (go.Destroyed || !go.activeInHierarchy) continue;
                if (go is T g) all.Add(g);
                all.AddRange(go.Components.OfType<T>());
            }
            return all.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = gameObject.GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>() => gameObject.GetComponentsInParent<T>();
        public bool CompareTag(string t) => gameObject.tag == t;
        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }

        /// <summary>Called on a copy made by Instantiate, before references are remapped.</summary>
        internal protected virtual void OnCloned(Component source) { }
        internal virtual void OnAdded() { }
        internal virtual void OnRemoved() { }
        internal virtual void OnActiveChanged(bool active) { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                bool was = isActiveAndEnabled;
                _enabled = value;
                if (was != isActiveAndEnabled) OnActiveChanged(isActiveAndEnabled);
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject != null && !Destroyed && gameObject.activeInHierarchy;
    }
}
