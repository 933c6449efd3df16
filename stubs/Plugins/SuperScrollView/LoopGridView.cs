// Stand-in for the SuperScrollView plug-in (not its code): the grid view and its items. Like the list view
// (see LoopListView2.cs) every index 0..count-1 is asked for and shown, in one column (row = index, column = 0).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SuperScrollView
{
    public class LoopGridView : MonoBehaviour
    {
        Func<LoopGridView, int, int, int, LoopGridViewItem> _onGetItemByRowColumn;
        List<LoopGridViewItem> _shown = new List<LoopGridViewItem>();
        ItemShelf _shelf;
        int _count;

        ItemShelf Shelf => _shelf ?? (_shelf = new ItemShelf(transform));

        public void InitGridView(int itemTotalCount, Func<LoopGridView, int, int, int, LoopGridViewItem> onGetItemByRowColumn)
        {
            _onGetItemByRowColumn = onGetItemByRowColumn;
            SetListItemCount(itemTotalCount);
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            _count = Math.Max(0, itemCount);
            RefreshAllShownItem();
        }

        public void RefreshAllShownItem()
        {
            var before = _shown;
            _shown = new List<LoopGridViewItem>();
            Shelf.Fill(before, _shown, Enumerable.Range(0, _count), i => _onGetItemByRowColumn?.Invoke(this, i, i, 0), (item, i) => { });
        }

        /// <summary>No viewport: nothing to scroll.</summary>
        public void MovePanelToItemByIndex(int itemIndex, float offsetX = 0, float offsetY = 0) { }

        /// <summary>For the item callback: a copy of the template child named itemPrefabName (see ItemShelf.Take).</summary>
        public LoopGridViewItem NewListViewItem(string itemPrefabName)
        {
            var go = Shelf.Take(itemPrefabName);
            if (go == null) return null;
            return go.GetComponent<LoopGridViewItem>() ?? go.AddComponent<LoopGridViewItem>();
        }

        protected override void OnCloned(Component source)
        {
            base.OnCloned(source);
            _onGetItemByRowColumn = null;
            _shown = new List<LoopGridViewItem>();
            _shelf = null;
            _count = 0;
        }
    }

    public class LoopGridViewItem : MonoBehaviour { }
}
