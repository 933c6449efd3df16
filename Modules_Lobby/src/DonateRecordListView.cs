/*
 * Shows a three-tab donation history panel: records sent, records received, and per-date sums,
 * each in its own recycled scroll list. Switching tabs shows the matching list and header, and
 * fetches data through DonateInfo only when that tab's cache is empty; the response callbacks
 * append to the cache and resize the list. The send and received lists are paged: their item count
 * is one more than the loaded records, so the last slot becomes a loading row, and its
 * page-loading controller calls LoadMoreData for the next page. The sum list is fetched whole.
 * OnClose clears every cache and page counter, so the next show starts over from page 1.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using SuperScrollView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Modules_Lobby
{
    class DonateRecordListView : UIPanel
    {
        DonateTabButton _sendTabBtn;
        DonateTabButton _getTabBtn;
        DonateTabButton _sumTabBtn;
        LoopListView2 _sendListView;
        LoopListView2 _getListView;
        LoopListView2 _sumListView;
        GameObject _topSendTxt;
        GameObject _topGetTxt;
        GameObject _topSumTxt;
        MiniLoading _miniLoading;
        GameObject _emptyNode;
        PageLoadingTipsCtrl _sendLoadingTipsCtrl;
        PageLoadingTipsCtrl _getLoadingTipsCtrl;

        /// <summary>
        /// Tab whose data is visible. Response callbacks compare against it before touching the
        /// shared empty marker, and LoadMoreData requests data for it.
        /// </summary>
        private ListViewType _curViewType = ListViewType.Send;
        /// <summary>
        /// Cached records per tab; an empty cache is what makes OnTabChange request from the
        /// server.
        /// </summary>
        private List<DonateRecord> _sendRecordList = new List<DonateRecord>();
        private List<DonateRecord> _getRecordList = new List<DonateRecord>();
        private List<DonateRecordSum> _sumRecordList = new List<DonateRecordSum>();
        /// <summary>
        /// One wrapper per pooled row GameObject, found by object identity in the item callbacks so
        /// each recycled row gets its wrapper built only once.
        /// </summary>
        private List<DonateSendListItem> _sendListItems = new List<DonateSendListItem>();
        private List<DonateGetListItem> _getListItems = new List<DonateGetListItem>();
        private List<DonateSumListItem> _sumListItems = new List<DonateSumListItem>();

        /// <summary>
        /// Height given to both page-loading controllers for their trailing loading row.
        /// </summary>
        private float _loadingTipItemHeight = 70;

        /// <summary>
        /// Next page number to request for the send and received lists; each advances by one only
        /// when a response for exactly that page arrives.
        /// </summary>
        private int _sendRecordPage = 1;
        private int _getRecordPage = 1;

        public DonateRecordListView(GameObject go) : base(go)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            BindUI();
        }

        /// <summary>
        /// Children are looked up by fixed path, so a renamed or missing node in the prefab throws
        /// a null reference here at startup.
        /// </summary>
        private void BindUI()
        {
            var tabSendGo = gameObject.transform.Find("Tab/TabSend").gameObject;
            _sendTabBtn = new DonateTabButton(tabSendGo);

            var tabGetGo = gameObject.transform.Find("Tab/TabGet").gameObject;
            _getTabBtn = new DonateTabButton(tabGetGo);

            var tabSumtGo = gameObject.transform.Find("Tab/TabSum").gameObject;
            _sumTabBtn = new DonateTabButton(tabSumtGo);

            // Each tab listener reacts only to being switched on, so the off event from the
            // previously selected tab does not trigger a second OnTabChange.
            var sendTab = tabSendGo.GetComponent<Toggle>();
            sendTab.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    OnTabChange(ListViewType.Send);
                }
            });

            var getTab = tabGetGo.GetComponent<Toggle>();
            getTab.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    OnTabChange(ListViewType.Get);
                }
            });

            var sumTab = tabSumtGo.GetComponent<Toggle>();
            sumTab.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    OnTabChange(ListViewType.Sum);
                }
            });

            // The click sound is played on pointer-down, separately from the value change, so it
            // plays even when the already-selected tab is pressed.
            sendTab.GetComponent<EventListener>().mOnPointerDownHandler = OnTabClick;
            getTab.GetComponent<EventListener>().mOnPointerDownHandler = OnTabClick;
            sumTab.GetComponent<EventListener>().mOnPointerDownHandler = OnTabClick;

            _sendListView = gameObject.transform.Find("SendListView").GetComponent<LoopListView2>();
            _getListView = gameObject.transform.Find("GetListView").GetComponent<LoopListView2>();
            _sumListView = gameObject.transform.Find("SumListView").GetComponent<LoopListView2>();

            // Lists start with zero items; counts are set only when data arrives in
            // RequesetListData.
            _sendListView.InitListView(0, OnGetSendListViewItem);
            _getListView.InitListView(0, OnGetGetListViewItem);
            _sumListView.InitListView(0, OnGetSumListViewItem);

            // Only the paged send and received lists get drag handlers and loading controllers;
            // the sum list has no paging.
            _sendListView.mOnDragingAction = OnSendScrollDraging;
            _sendListView.mOnEndDragAction = OnSendScrollEndDrag;
            _getListView.mOnDragingAction = OnGetScrollDraging;
            _getListView.mOnEndDragAction = OnGetScrollEndDrag;

            // Both controllers call the same LoadMoreData, which requests data for _curViewType,
            // so this relies on the dragged list being the visible one.
            _sendLoadingTipsCtrl = new PageLoadingTipsCtrl(_sendListView, _loadingTipItemHeight, LoadMoreData);
            _getLoadingTipsCtrl = new PageLoadingTipsCtrl(_getListView, _loadingTipItemHeight, LoadMoreData);

            Transform miniLoadingNode = transform.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoadingNode);

            _topSendTxt = gameObject.transform.Find("Top/sendTxt").gameObject;
            _topGetTxt = gameObject.transform.Find("Top/getTxt").gameObject;
            _topSumTxt = gameObject.transform.Find("Top/sumTxt").gameObject;

            _emptyNode = transform.Find("emptyNode").gameObject;

        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // Re-evaluates the received tab's red dot whenever the lobby broadcasts a red-dot
            // refresh.
            EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyRedDots", RefreshRedDot);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyRedDots", RefreshRedDot);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Clearing and then setting the send toggle gives it a value change, so its listener
            // fires and OnTabChange(Send) loads or resets the send list even when Send was already
            // selected.
            _sendTabBtn.SetToggle(false);
            _sendTabBtn.SetToggle(true);
            RefreshRedDot();
        }

        private void OnTabClick(PointerEventData eventData)
        {
            HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
        }

        private void RefreshRedDot(object data = null)
        {
            // Only the received tab has a red dot, driven by the lobby value under the key
            // "trade".
            _getTabBtn.ShowRedDot(LobbyMgr.Instance.GetLobbyRedDotValue("trade"));
        }

        void OnTabChange(ListViewType type)
        {
            _curViewType = type;
            _sendListView.gameObject.SetActive(type == ListViewType.Send);
            _getListView.gameObject.SetActive(type == ListViewType.Get);
            _sumListView.gameObject.SetActive(type == ListViewType.Sum);
            _topSendTxt.SetActive(type == ListViewType.Send);
            _topGetTxt.SetActive(type == ListViewType.Get);
            _topSumTxt.SetActive(type == ListViewType.Sum);
            // The shared empty marker is hidden on every switch and shown again only by a response
            // callback for the current tab, so a tab with cached records keeps it hidden.
            _emptyNode.SetActive(false);
            switch (type)
            {
                case ListViewType.Send:
                    // An empty cache, meaning a first visit since the panel opened or an earlier
                    // failed request, triggers a fetch with the loading indicator scheduled after
                    // a 0.5 delay. Otherwise the cached records are reused without a request.
                    if (_sendRecordList.Count == 0)
                    {
                        _miniLoading.DelayShowLoading(0.5f);
                        RequesetListData(type);
                    }
                    else
                    {
                        _sendListView.ResetListView();
                    }
                    break;
                case ListViewType.Get:
                    if (_getRecordList.Count == 0)
                    {
                        _miniLoading.DelayShowLoading(0.5f);
                        RequesetListData(type);
                    }
                    else
                    {
                        _getListView.ResetListView();
                    }
                    break;
                case ListViewType.Sum:
                    if (_sumRecordList.Count == 0)
                    {
                        _miniLoading.DelayShowLoading(0.5f);
                        RequesetListData(type);
                    }
                    else
                    {
                        _sumListView.ResetListView();
                    }
                    break;
                default:
                    break;
            }
        }

        public void SetActive(bool act)
        {
            if (gameObject != null)
                gameObject.SetActive(act);
        }

        /// <summary>
        /// Builds the send-list row at itemIndex. The upper bound is the server total
        /// DonateInfo.sendTotalCount, not the cache size, because the list's count is the cache
        /// size plus one.
        /// </summary>
        LoopListViewItem2 OnGetSendListViewItem(LoopListView2 view, int itemIndex)
        {
            if (itemIndex < 0 || itemIndex >= DonateInfo.sendTotalCount)
            {
                return null;
            }
            LoopListViewItem2 item = null;
            // The slot just past the loaded records is the loading row. Example: 20 of 45 records
            // loaded gives an item count of 21, and index 20 becomes PageLoadingItem. Once all 45
            // are loaded, index 45 fails the total check above and no loading row appears.
            if (itemIndex == _sendRecordList.Count)
            {
                item = _sendListView.NewListViewItem("PageLoadingItem");
                _sendLoadingTipsCtrl.UpdateLoadingTip(item);
                return item;
            }

            var record = _sendRecordList[itemIndex];
            item = view.NewListViewItem("DonateSendListItem");
            DonateSendListItem itemLayoutView = null;
            // Rows are recycled, so the wrapper is found by matching the pooled GameObject; a new
            // wrapper is created only for an object not seen before.
            foreach (var tempItem in _sendListItems)
            {
                if (tempItem.gameObject == item.gameObject)
                {
                    itemLayoutView = tempItem;
                }
            }
            if (itemLayoutView == null)
            {
                itemLayoutView = new DonateSendListItem(item.gameObject);
                _sendListItems.Add(itemLayoutView);
            }
            itemLayoutView.SetItemData(record);
            return item;
        }

        /// <summary>
        /// Same scheme as the send list, bounded by DonateInfo.getTotalCount and reading from the
        /// received cache.
        /// </summary>
        LoopListViewItem2 OnGetGetListViewItem(LoopListView2 view, int itemIndex)
        {
            if (itemIndex < 0 || itemIndex >= DonateInfo.getTotalCount)
            {
                return null;
            }
            LoopListViewItem2 item = null;

            if (itemIndex == _getRecordList.Count)
            {
                item = _getListView.NewListViewItem("PageLoadingItem");
                _getLoadingTipsCtrl.UpdateLoadingTip(item);
                return item;
            }

            var record = _getRecordList[itemIndex];
            item = view.NewListViewItem("DonateGetListItem");
            DonateGetListItem itemLayoutView = null;
            foreach (var tempItem in _getListItems)
            {
                if (tempItem.gameObject == item.gameObject)
                {
                    itemLayoutView = tempItem;
                }
            }
            if (itemLayoutView == null)
            {
                itemLayoutView = new DonateGetListItem(item.gameObject);
                _getListItems.Add(itemLayoutView);
            }
            itemLayoutView.SetItemData(record);
            return item;
        }

        /// <summary>
        /// The sum list has no loading row: its count equals the cache size, so any index at or
        /// past it returns null.
        /// </summary>
        LoopListViewItem2 OnGetSumListViewItem(LoopListView2 view, int itemIndex)
        {
            if (itemIndex >= _sumRecordList.Count)
            {
                return null;
            }
            var record = _sumRecordList[itemIndex];
            LoopListViewItem2 item = view.NewListViewItem("DonateSumListItem");
            DonateSumListItem itemLayoutView = null;
            foreach (var tempItem in _sumListItems)
            {
                if (tempItem.gameObject == item.gameObject)
                {
                    itemLayoutView = tempItem;
                }
            }
            if (itemLayoutView == null)
            {
                itemLayoutView = new DonateSumListItem(item.gameObject);
                _sumListItems.Add(itemLayoutView);
            }
            itemLayoutView.SetItemData(record);

            return item;
        }

        /// <summary>
        /// Fetches data for one tab. The send and received tabs request their next page, passing 1
        /// and 2 respectively as the first argument; the sum tab fetches all sums at once. On
        /// failure only the loading indicator stops, and the cache is left as it was.
        /// </summary>
        void RequesetListData(ListViewType type)
        {
            if (type == ListViewType.Send)
            {
                DonateInfo.RequestRecordList(1, _sendRecordPage, (int page, List<DonateRecord> list) =>
                  {
                      _sendLoadingTipsCtrl.OnDataSourceLoadMoreFinished();
                      // Only the response for the page currently expected is appended, and then
                      // the counter moves to the next page. Example: two replies both for page 3
                      // arrive; the first appends and sets the counter to 4, and the second fails
                      // this check instead of duplicating records.
                      if (page == _sendRecordPage)
                      {
                          _sendRecordPage++;
                          _sendRecordList.AddRange(list);
                          // Count plus one reserves the trailing loading slot that
                          // OnGetSendListViewItem fills.
                          _sendListView.SetListItemCount(_sendRecordList.Count + 1, true);
                      }
                      // The empty marker is shared by all tabs, so it is only updated when this
                      // tab is still the visible one.
                      if (type == _curViewType)
                      {
                          _emptyNode.SetActive(_sendRecordList == null || _sendRecordList.Count == 0);
                      }
                      _miniLoading.StopLoadingAnim();
                  }, () => _miniLoading.StopLoadingAnim());
            }
            else if (type == ListViewType.Get)
            {
                DonateInfo.RequestRecordList(2, _getRecordPage, (int page, List<DonateRecord> list) =>
                {
                    _getLoadingTipsCtrl.OnDataSourceLoadMoreFinished();
                    if (page == _getRecordPage)
                    {
                        _getRecordPage++;
                        _getRecordList.AddRange(list);
                        _getListView.SetListItemCount(_getRecordList.Count + 1, true);
                    }
                    if (type == _curViewType)
                    {
                        _emptyNode.SetActive(_getRecordList == null || _getRecordList.Count == 0);
                    }
                    _miniLoading.StopLoadingAnim();
                }, () => _miniLoading.StopLoadingAnim());
            }
            else if (type == ListViewType.Sum)
            {
                DonateInfo.RequestRecordSum((List<DonateRecordSum> list) =>
                {
                    // Sums replace the cache wholesale rather than appending, and the view is
                    // scrolled to the top before the new count is applied.
                    _sumRecordList = list;
                    _sumListView.MovePanelToItemIndex(0, 0);
                    _sumListView.SetListItemCount(_sumRecordList.Count, true);
                    _sendListView.RefreshAllShownItem();
                    _miniLoading.StopLoadingAnim();
                    if (type == _curViewType)
                    {
                        _emptyNode.SetActive(_sumRecordList == null || _sumRecordList.Count == 0);
                    }
                }, () => _miniLoading.StopLoadingAnim());
            }
        }

        void OnSendScrollDraging()
        {
            // Passes the loaded record count, which is also the index of the loading row, to the
            // send list's page-loading controller while dragging.
            _sendLoadingTipsCtrl.OnDraging(_sendRecordList.Count);
        }

        void OnSendScrollEndDrag()
        {
            _sendLoadingTipsCtrl.OnEndDrag(_sendRecordList.Count);
        }

        void OnGetScrollDraging()
        {
            _getLoadingTipsCtrl.OnDraging(_getRecordList.Count);
        }

        void OnGetScrollEndDrag()
        {
            _getLoadingTipsCtrl.OnEndDrag(_getRecordList.Count);
        }

        /// <summary>
        /// Callback from both page-loading controllers; requests the next page for whichever tab is
        /// current.
        /// </summary>
        void LoadMoreData()
        {
            RequesetListData(_curViewType);
        }

        protected override void OnClose()
        {
            base.OnClose();
            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();
            // Resetting the pages and clearing the caches makes the next OnShow refetch each tab
            // from page 1. Row wrappers are kept, since they stay tied to the pooled row objects.
            _getRecordPage = 1;
            _sendRecordPage = 1;
            _getRecordList.Clear();
            _sendRecordList.Clear();
            _sumRecordList.Clear();
        }

        /// <summary>
        /// Identifies the three tabs. Their numeric values are not read in this file.
        /// </summary>
        private enum ListViewType
        {
            Send = 1,
            Get = 2,
            Sum = 3,
        }
    }
}
