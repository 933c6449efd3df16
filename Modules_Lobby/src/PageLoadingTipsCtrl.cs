/*
 * Drives a "load more" tip item at the end of a LoopListView2 with a small state machine: None
 * hides the tip at zero height, while WaitRelease and WaitLoad show it at the configured height.
 * Drag handlers take the current data count and expect the tip at index dataCount, right after the
 * last data item. Dragging far enough moves None to WaitRelease, and releasing in WaitRelease
 * moves to WaitLoad and calls the load callback. OnDataSourceLoadMoreFinished returns to None.
 * UpdateLoadingTip applies the current state to a given list item.
 */
using System;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class PageLoadingTipsCtrl
    {
        private LoopListView2 _loopListView;
        private Action _loadDataFunc;
        /// <summary>
        /// The only constructor calls Init, which always replaces this default with the
        /// tipItemHeight argument.
        /// </summary>
        private float _loadingTipItemHeight = 70;
        private PageLoadingItem _pageLoadingItem;

        PageLoadingTipStatus _loadingTipStatus = PageLoadingTipStatus.None; // 列表加载状态
        public PageLoadingTipsCtrl(LoopListView2 loopList, float tipItemHeight, Action loadDataFunc)
        {
            Init(loopList, tipItemHeight, loadDataFunc);
        }

        public void Init(LoopListView2 loopList, float tipItemHeight, Action loadDataFunc)
        {
            _loopListView = loopList;
            _loadingTipItemHeight = tipItemHeight;
            _loadDataFunc = loadDataFunc;
            _pageLoadingItem = new PageLoadingItem();
        }
        
        /// <summary>
        /// 更新加载列表
        /// </summary>
        public void UpdateLoadingTip(LoopListViewItem2 item)
        {
            if (item == null) return;
            if (_pageLoadingItem == null) return;
            // The one PageLoadingItem helper is re-bound to whatever list item is passed, so it
            // follows recycled items.
            _pageLoadingItem.Init(item.transform);
            if (_loadingTipStatus == PageLoadingTipStatus.None)
            {
                _pageLoadingItem.Hide();
                // Zero height keeps the hidden tip from taking space at the end of the list.
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
                return;
            }
            if (_loadingTipStatus == PageLoadingTipStatus.WaitRelease)
            {
                _pageLoadingItem.ShowWaitRelease();
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _loadingTipItemHeight);
            }
            else if (_loadingTipStatus == PageLoadingTipStatus.WaitLoad)
            {
                _pageLoadingItem.ShowWaitLoad();
                item.CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _loadingTipItemHeight);
            }
        }

        /// <summary>
        /// 拖拽时检测下滑提示刷新
        /// </summary>
        /// <param name="dataCount"></param>
        public void OnDraging(int dataCount)
        {
            if (_loopListView.ShownItemCount == 0) return;
            // Only None and WaitRelease can change while dragging; in WaitLoad drags are ignored
            // until the load finishes.
            if (_loadingTipStatus != PageLoadingTipStatus.None && _loadingTipStatus != PageLoadingTipStatus.WaitRelease) return;

            var loadingItem = _loopListView.GetShownItemByItemIndex(dataCount);
            if (loadingItem == null) return;

            LoopListViewItem2 item = _loopListView.GetShownItemByItemIndex(dataCount - 1);
            if (item == null) return;

            // p is the y of the last data item's bottom-left corner in viewport coordinates. With
            // a viewport of 800 and a tip height of 70, the tip arms once p reaches -730 or
            // higher, and disarms below that.
            float p = _loopListView.GetItemCornerPosInViewPort(item, ItemCornerEnum.LeftBottom).y;
            if (p + _loopListView.ViewPortSize >= _loadingTipItemHeight) {
                // Already armed, so nothing is re-rendered on further drag frames.
                if (_loadingTipStatus != PageLoadingTipStatus.None) return;
                _loadingTipStatus = PageLoadingTipStatus.WaitRelease;
                UpdateLoadingTip(loadingItem);
            }
            else {
                // Dragging back under the threshold only disarms a tip that is armed.
                if (_loadingTipStatus != PageLoadingTipStatus.WaitRelease) return;
                _loadingTipStatus = PageLoadingTipStatus.None;
                UpdateLoadingTip(loadingItem);
            }
        }

        /// <summary>
        /// 拖拽后触发加载
        /// </summary>
        /// <param name="dataCount"></param>
        public void OnEndDrag(int dataCount)
        {
            if (_loopListView.ShownItemCount == 0) return;
            if (_loadingTipStatus != PageLoadingTipStatus.None && _loadingTipStatus != PageLoadingTipStatus.WaitRelease) return;

            var loadingItem = _loopListView.GetShownItemByItemIndex(dataCount);
            if (loadingItem == null) return;

            // Asks the list to re-measure the tip item, whose height UpdateLoadingTip may have
            // changed during the drag.
            _loopListView.OnItemSizeChanged(loadingItem.ItemIndex);
            if (_loadingTipStatus == PageLoadingTipStatus.WaitRelease) {
                _loadingTipStatus = PageLoadingTipStatus.WaitLoad;
                UpdateLoadingTip(loadingItem);
                // The load is requested once per release; WaitLoad blocks further drags and
                // releases until OnDataSourceLoadMoreFinished.
                _loadDataFunc?.Invoke();
            }
        }

        /// <summary>
        /// 数据加载完成回调
        /// </summary>
        public void OnDataSourceLoadMoreFinished()
        {
            // Only a pending load is cleared; the tip item is not re-rendered here, so its hidden
            // state appears when UpdateLoadingTip next runs for it.
            if (_loadingTipStatus == PageLoadingTipStatus.WaitLoad) {
                _loadingTipStatus = PageLoadingTipStatus.None;
            }
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Destory()
        {
            if (_pageLoadingItem != null) {
                _pageLoadingItem.Hide();
            }
            _loopListView = null;
            _loadDataFunc = null;
            _pageLoadingItem = null;
            _loadingTipStatus = PageLoadingTipStatus.None;
        }
    }
}
