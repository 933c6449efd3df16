// Stand-in for the SuperScrollView plug-in (not its code): what its list and grid views share here — making,
// reusing and ordering the item copies. There is no viewport or layout: every item of the list is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SuperScrollView
{
    /// <summary>The item copies of one view, kept under its child "Content" in index order.</summary>
    sealed class ItemShelf
    {
        readonly Transform _view;
        Transform _content;
        List<GameObject> _spare = new List<GameObject>();
        readonly List<GameObject> _lent = new List<GameObject>();

        internal ItemShelf(Transform view) { _view = view; }

        /// <summary>
        /// A copy of the template child named prefabName (deactivated once copied), named prefabName and active;
        /// during a Fill, an item of that name shown before is handed out again instead.
        /// </summary>
        internal GameObject Take(string prefabName)
        {
            GameObject go;
            int i = _spare.FindIndex(g => g != null && g.name == prefabName);
            if (i >= 0)
            {
                go = _spare[i];
                _spare.RemoveAt(i);
            }
            else
            {
                var template = _view.Find(prefabName);
                if (template == null)
                {
                    Debug.LogError("[SuperScrollView] no item template '" + prefabName + "' under " + _view.name);
                    return null;
                }
                template.gameObject.SetActive(false);
                go = Object.Instantiate(template.gameObject, Content);
                go.name = prefabName;
                go.SetActive(true);
            }
            _lent.Add(go);
            return go;
        }

        Transform Content
        {
            get
            {
                if (_content != null) return _content;
                _content = _view.Find("Content");
                if (_content == null)
                {
                    _content = new GameObject("Content").transform;
                    _content.SetParent(_view, false);
                }
                return _content;
            }
        }

        /// <summary>
        /// Asks get for the item of each index and adds the items given to shown (with their index set); the items
        /// shown before are handed out again by Take, those not shown again are destroyed.
        /// </summary>
        internal void Fill<T>(IEnumerable<T> before, List<T> shown, IEnumerable<int> indexes, Func<int, T> get, Action<T, int> setIndex) where T : Component
        {
            _spare = before.Where(item => item != null).Select(item => item.gameObject).ToList();
            _lent.Clear();
            try
            {
                foreach (int index in indexes)
                {
                    var item = get(index);
                    if (item == null) continue;
                    setIndex(item, index);
                    shown.Add(item);
                }
            }
            finally
            {
                var keep = new HashSet<GameObject>(shown.Select(item => item.gameObject));
                foreach (var go in _spare.Concat(_lent))
                    if (go != null && !keep.Contains(go)) Object.Destroy(go);
                foreach (var item in shown) item.transform.SetAsLastSibling();
                _spare.Clear();
                _lent.Clear();
            }
        }
    }
}
