// Stand-in for the Unity engine (not Unity's code): GameObject, the node of the in-memory scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        internal bool Lenient;
        /// <summary>On a prefab object: its path in the prefab ("" for the root; a copy keeps the original's), and
        /// what the prefab's loader is told of each node that Find makes on first use in it or in a copy of it.</summary>
        internal string PrefabPath = "";
        internal Action<GameObject, string> NodeMade;
        bool _active = true;
        RectTransform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool lenient)
        {
            this.name = name;
            Lenient = lenient;
            // Every object gets a RectTransform here; in Unity only UI objects have one, and the
            // rest have a plain Transform.
            _transform = new RectTransform { gameObject = this };
            Components.Add(_transform);
            All.Add(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here; Unity throws when this is set to a tag that is not defined
        /// in its tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !Destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (_active == value || Destroyed) return;
            var before = Snapshot();
            _active = value;
            Notify(before);
        }

        internal List<(Component, bool)> Snapshot()
        {
            var list = new List<(Component, bool)>();
            foreach (var go in SelfAndDescendants())
                foreach (var c in go.Components) list.Add((c, go.activeInHierarchy));
            return list;
        }

        internal static void Notify(List<(Component, bool)> before)
        {
            foreach (var (c, was) in before)
            {
                if (c.Destroyed || c.gameObject.Destroyed) continue;
                bool now = c.gameObject.activeInHierarchy;
                if (now != was && (!(c is Behaviour b) || b.enabled)) EngineLoop.Safe(() => c.OnActiveChanged(now));
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in _transform.Children.ToArray())
                foreach (var d in child.gameObject.SelfAndDescendants()) yield return d;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return _transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Components.Add(c);
            c.OnAdded();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in Components) if (type.IsInstanceOfType(c)) return c;
            // On a lenient prefab object, a missing component with a parameterless constructor is
            // added and returned; Unity returns null when the object has no such component.
            if (Lenient && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return AddComponent(type);
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in SelfAndDescendants())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.Components) if (c is T t) return t;
            }
            return Lenient ? GetComponent<T>() : default; // missing art: the prefab would have held one
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.Components.OfType<T>()).ToArray();
        /// <summary>
        /// Inactive objects are searched too here; Unity's overload without includeInactive skips
        /// components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = _transform as Transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.Components) if (c is T found) return found;
            return default;
        }
        /// <summary>
        /// This collects from inactive objects as well, unlike Unity's default, which leaves them
        /// out.
        /// </summary>
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            for (var t = _transform as Transform; t != null; t = t.parent) list.AddRange(t.gameObject.Components.OfType<T>());
            return list.ToArray();
        }

        /// <summary>
        /// This is a plain string comparison here; Unity reports an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in Components.OfType<MonoBehaviour>().ToArray()) c.Call(methodName, value);
        }
        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (var go in SelfAndDescendants().ToArray()) go.SendMessage(methodName, value);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in All.ToArray())
            {
                if (go.Destroyed || !go.activeInHierarchy) continue;
                if (go.name == name || (name.Contains("/") && Path(go).EndsWith(name.TrimStart('/')))) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => All.FirstOrDefault(g => !g.Destroyed && g.activeInHierarchy && g.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => All.Where(g => !g.Destroyed && g.activeInHierarchy && g.tag == tag).ToArray();

        static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

        internal void RemoveComponent(Component c)
        {
            if (c is Transform) return;
            if (!Components.Remove(c)) return;
            EngineLoop.Safe(c.OnRemoved);
            c.Destroyed = true;
        }

        internal void DestroyTree()
        {
            if (Destroyed) return;
            foreach (var child in _transform.Children.ToArray()) child.gameObject.DestroyTree();
            foreach (var c in Components.ToArray())
            {
                if (c is Transform) continue;
                Components.Remove(c);
                EngineLoop.Safe(c.OnRemoved);
                c.Destroyed = true;
            }
            _transform.SetParent(null, false);
            Destroyed = true;
            _transform.Destroyed = true;
            All.Remove(this);
        }

        internal static GameObject CloneTree(GameObject src, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyNode(src, map);
            copy.name = src.name + "(Clone)";
            copy._active = false;
            if (parent != null) copy._transform.SetParent(parent, worldPositionStays);
            foreach (var kv in map) if (kv.Value is Component c) Remap(c, map);
            var wasInactive = copy.Snapshot();
            copy._active = src._active;
            foreach (var go in copy.SelfAndDescendants().ToList())
                foreach (var c in go.Components.ToList())
                    if (c is MonoBehaviour) EngineLoop.Behaviours.Add((MonoBehaviour)c);
            Notify(wasInactive);
            return copy;
        }

        static GameObject CopyNode(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.Lenient) { layer = src.layer, tag = src.tag, _active = src._active, PrefabPath = src.PrefabPath, NodeMade = src.NodeMade };
            map[src] = go;
            go._transform.CopyValues(src._transform);
            map[src._transform] = go._transform;
            foreach (var c in src.Components)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies every field, private and non-serialized ones included;
                // Unity's Instantiate copies only serialized fields and leaves the others at their
                // defaults.
                var nc = (Component)typeof(Object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                nc.OnCreated();
                nc.gameObject = go;
                nc.OnCloned(c);
                go.Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src._transform.Children)
            {
                var cc = CopyNode(child.gameObject, map);
                cc._transform.SetParent(go._transform, false);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            if (!s_fields.TryGetValue(c.GetType(), out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => typeof(Object).IsAssignableFrom(f.FieldType) || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)));
                s_fields[c.GetType()] = fields = list.ToArray();
            }
            foreach (var f in fields)
            {
                var v = f.GetValue(c);
                if (v is Events.UnityEventBase ev) f.SetValue(c, Activator.CreateInstance(ev.GetType()));
                else if (v is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
            }
        }
    }
}
