// Stand-in for the SuperScrollView plug-in (not its code): the list view and its items.
// No virtualisation: InitListView, SetListItemCount, RefreshAllShownItem and ResetListView ask the item callback
// for every index 0..count-1 and show what it returns, in index order (items under the child "Content", see
// ItemShelf). With a negative count (endless mode) only the item at the snapped index is shown. Scroll calls
// only record the index they move to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SuperScrollView
{
    public enum ItemCornerEnum { LeftBottom }

    public class LoopListViewInitParam { }

    public class LoopListView2 : MonoBehaviour
    {
        Func<LoopListView2, int, LoopListViewItem2> _onGetItemByIndex;
        List<LoopListViewItem2> _shown = new List<LoopListViewItem2>();
        ItemShelf _shelf;
        int _count;

        /// <summary>Raised by dragging, which nothing does here.</summary>
        public Action mOnDragingAction, mOnEndDragAction;

        public int ShownItemCount => _shown.Count;
        public int CurSnapNearestItemIndex { get; private set; }
        public float ViewPortSize => ((RectTransform)transform).rect.height;
        ItemShelf Shelf => _shelf ?? (_shelf = new ItemShelf(transform));

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex, LoopListViewInitParam initParam = null)
        {
            _onGetItemByIndex = onGetItemByIndex;
            SetListItemCount(itemTotalCount);
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            _count = itemCount;
            if (resetPos) CurSnapNearestItemIndex = 0;
            ShowItems();
        }

        public void RefreshAllShownItem() { ShowItems(); }

        public void ResetListView(bool resetPos = true)
        {
            if (resetPos) CurSnapNearestItemIndex = 0;
            ShowItems();
        }

        public void MovePanelToItemIndex(int itemIndex, float offset) { SnapTo(itemIndex); }

        public void SetSnapTargetItemIndex(int itemIndex) { SnapTo(itemIndex); }

        void SnapTo(int itemIndex)
        {
            if (_count >= 0)
            {
                CurSnapNearestItemIndex = Mathf.Clamp(itemIndex, 0, Mathf.Max(0, _count - 1));
                return;
            }
            CurSnapNearestItemIndex = itemIndex;
            ShowItems();
        }

        void ShowItems()
        {
            var before = _shown;
            _shown = new List<LoopListViewItem2>();
            var indexes = _count < 0 ? new[] { CurSnapNearestItemIndex } : Enumerable.Range(0, _count);
            Shelf.Fill(before, _shown, indexes, i => _onGetItemByIndex?.Invoke(this, i), (item, i) => item.ItemIndex = i);
        }

        /// <summary>For the item callback: a copy of the template child named itemPrefabName (see ItemShelf.Take).</summary>
        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            var go = Shelf.Take(itemPrefabName);
            if (go == null) return null;
            var item = go.GetComponent<LoopListViewItem2>() ?? go.AddComponent<LoopListViewItem2>();
            item.ParentListView = this;
            return item;
        }

        public LoopListViewItem2 GetShownItemByIndex(int index) => index >= 0 && index < _shown.Count ? _shown[index] : null;

        public LoopListViewItem2 GetShownItemByItemIndex(int itemIndex) => _shown.Find(item => item.ItemIndex == itemIndex);

        /// <summary>No layout: nothing to redo.</summary>
        public void OnItemSizeChanged(int itemIndex) { }

        /// <summary>Items side by side: an item's distance from the snap centre is its index distance times its width.</summary>
        public void UpdateAllShownItemSnapData()
        {
            foreach (var item in _shown) item.DistanceWithViewPortSnapCenter = (item.ItemIndex - CurSnapNearestItemIndex) * item.CachedRectTransform.rect.width;
        }

        /// <summary>No layout: every item sits at the viewport's origin.</summary>
        public Vector3 GetItemCornerPosInViewPort(LoopListViewItem2 item, ItemCornerEnum corner = ItemCornerEnum.LeftBottom) => Vector3.zero;

        protected override void OnCloned(Component source)
        {
            base.OnCloned(source);
            _onGetItemByIndex = null;
            _shown = new List<LoopListViewItem2>();
            _shelf = null;
            _count = 0;
        }
    }

    public class LoopListViewItem2 : MonoBehaviour
    {
        public int ItemIndex { get; internal set; } = -1;
        public bool IsInitHandlerCalled { get; set; }
        public object UserObjectData { get; set; }
        public LoopListView2 ParentListView { get; internal set; }
        public RectTransform CachedRectTransform => (RectTransform)transform;
        public float DistanceWithViewPortSnapCenter { get; internal set; }
    }
}
