/*
 * Shows the player's lucky card record list in a recycling LoopListView2. When the window finishes
 * opening, it scrolls to the top, starts a delayed loading indicator and requests the list through
 * LuckyCardInfo. The first callback, ShowInfo, marks records as read, sizes the list, scrolls to
 * the top and shows the empty placeholder when there are no records. The other callback only stops
 * the indicator. The list view pulls rows through OnGetRecordItemByIndex, which reads the cached
 * list from LuckyCardInfo. A refresh event repeats the request while the window is open and only
 * resizes and redraws the rows.
 */
using System;
using System.Collections.Generic;
using ValleZo;
using WinType = DummyWorld.WinType;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary> 对应功能设计文档中的 "福卡 - 我的记录" </summary>
    public class UILuckyCardMyRecord : UISingletonWindow<UILuckyCardMyRecord>
    {
        public override WinType WinType => WinType.Normal;
        public override string Bundle => "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardMyRecord";

        private Button _closeBtn;
        private LoopListView2 _loopListView;
        private GameObject _emptyNode;
        private MiniLoading _miniLoading;
        /// <summary>
        /// Row wrappers keyed by the instance ID of each pooled list item, so each recycled item
        /// object gets its wrapper built once and reused afterwards.
        /// </summary>
        private Dictionary<int, LuckyCardMyRecordItem> _itemList = new Dictionary<int, LuckyCardMyRecordItem>();
        private Text _limitDesc;
        private LuckyCardGoodsType _currentType;

        protected override void OnStart()
        {
            base.OnStart();
            var content = transform.Find("content");
            _loopListView = content.Find("recordList").GetComponent<LoopListView2>();
            _emptyNode = content.Find("emptyNode").gameObject;
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            // Starts with zero rows; the real count is set once the record list arrives.
            _loopListView.InitListView(0, OnGetRecordItemByIndex);
            _limitDesc = content.Find("limitDesc").GetComponent<Text>();
            var miniLoad = content.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoad);
            _closeBtn.onClick.AddListener(Close);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            EventCenter.AddListener("LobbyEventNames.EvtLuckyCardRefreshMyRecord", RefreshData);
        }
        
        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("LobbyEventNames.EvtLuckyCardRefreshMyRecord", RefreshData);
        }

        protected override void OnShow()
        {
            base.OnShow();
            _limitDesc.text = Language.GetText("LuckyCard.myRecordLimit", 60);
        }

        /// <summary>
        /// Handler for the refresh event. It does nothing while the window is closed. Unlike
        /// ShowInfo, it keeps the scroll position, does not mark records read and does not update
        /// the empty placeholder.
        /// </summary>
        private void RefreshData(object data)
        {
            if (!IsOpened) return;
            LuckyCardInfo.ReqLuckyCardMyRecordList(() =>
            {
                var myRecordList = LuckyCardInfo.GetMyRecordList();
                _loopListView.SetListItemCount(myRecordList.Count, false);
                _loopListView.RefreshAllShownItem();
            }, null);
        }

        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            _miniLoading.DelayShowLoading(0.5f);
            _loopListView.MovePanelToItemIndex(0, 0);
            // The loading indicator is stopped on both callback paths and again in OnClose, so it
            // cannot stay visible after either outcome or after the window closes.
            LuckyCardInfo.ReqLuckyCardMyRecordList(ShowInfo, () =>
            {
                StopMiniLoad();
            });
        }

        private void StopMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }

        private void ShowInfo()
        {
            LuckyCardInfo.UpdateMyRecordToRead();
            StopMiniLoad();
            var myRecordList = LuckyCardInfo.GetMyRecordList();
            _loopListView.SetListItemCount(myRecordList.Count, false);
            _loopListView.MovePanelToItemIndex(0, 0);
            _loopListView.RefreshAllShownItem();
            // With 0 records, the placeholder is shown over an empty list; with any records, it is
            // hidden.
            _emptyNode.SetActive(myRecordList.Count <= 0);
        }

        private LoopListViewItem2 OnGetRecordItemByIndex(LoopListView2 listView, int index)
        {
            List<LuckyCardMyRecordData> myRecordList = LuckyCardInfo.GetMyRecordList();
            // Returns no row when the list is null or the index is past its end, for example when
            // the list has shrunk since the count was set.
            if (myRecordList == null || index >= myRecordList.Count)
            {
                return null;
            }
            var data = myRecordList[index];
            LoopListViewItem2 item = listView.NewListViewItem("RecordItem");
            LuckyCardMyRecordItem itemData = null;
            int id = item.GetInstanceID();
            if (_itemList.ContainsKey(id))
                itemData = _itemList[id];
            else
            {
                itemData = new LuckyCardMyRecordItem(item.transform);
                _itemList.Add(id, itemData);
            }

            itemData.Show(data);
            return item;
        }

        protected override void OnClose()
        {
            base.OnClose();
            StopMiniLoad();
        }
    }
}
