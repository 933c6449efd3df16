/*
 * Shows the invite records for one chosen day as a paged list that loads more rows as the user
 * scrolls. OnShow takes the day's id from the panel parameter, resets the shared page counter to 1
 * and asks the PromoterCenterInfo singleton for page 1. RequestEverydayEarningSueec handles that
 * response and every later one: it re-reads the cached list for the id and resizes the list view.
 * Drag callbacks report the record count to PageLoadingTipsCtrl, which calls
 * EverydayInivetHistoryListLoadMoreData to request the next page through the same success
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SuperScrollView;
using DummyWorld;
using SimpleJson;

namespace Modules_Lobby
{
    public class PromoterEverdayInviteHistoryPanel : UIPanel
    {
        private LoopListView2 _scrollList;
        private PageLoadingTipsCtrl _scrllTipsCtrl;
        private List<PromoterEverydayInivetHistoryItemData> _everydayHistoryDataList;
        /// <summary>
        /// Key for every cache lookup and request. It is set only in OnShow from the parameter's
        /// id, so a null or wrongly typed parameter leaves the previous day in place.
        /// </summary>
        private string _currHistoryDate;
        private GameObject _topTitleNode;
        private GameObject _notDataNode;
        private Text _dateLabel;
        private MiniLoading _miniLoading;

        private float _loadingTipItemHeight = 70;

        public PromoterEverdayInviteHistoryPanel(GameObject go, Transform parent) : base(go, parent) { }

        protected override void OnStart()
        {
            base.OnStart();
            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
            _topTitleNode = transform.Find("title_node").gameObject;
            _notDataNode = transform.Find("not_data_label").gameObject;
            _dateLabel = transform.Find("date_label").GetComponent<Text>();
            _scrollList = transform.Find("scroll_list").GetComponent<LoopListView2>();

            // The list starts with zero rows, so no row is built until the first response sets a
            // count.
            _scrollList.InitListView(0, OnGetEverydayInivetHistoryItemByIndex);
            _scrollList.mOnDragingAction = OnEverydayInivetHistoryListDraging;
            _scrollList.mOnEndDragAction = OnEverydayInivetHistoryListEndDrag;
            // The tips controller gets the list, the tip row height and the load-more callback,
            // which it calls when the user drags past the end.
            _scrllTipsCtrl = new PageLoadingTipsCtrl(_scrollList, _loadingTipItemHeight, EverydayInivetHistoryListLoadMoreData);
        }

        protected override void OnShow()
        {
            base.OnShow();
            PromoterTotalInivetHistoryItemData data=param as PromoterTotalInivetHistoryItemData;
            if (data == null) return;
            _currHistoryDate = data.id;
            _dateLabel.text = Language.GetText("Promoter.inviteHistoryDate",data.date);

            if (_miniLoading != null) _miniLoading.PlayLoadingAnim();

            // The page counter is static on PromoterCenterInfo, so every instance of this panel
            // shares it.
            PromoterCenterInfo.s_everydayInivetHistorCurrentPage = 1;
            Singleton<PromoterCenterInfo>.Instance.RequestEverydayInivetHistoryData(_currHistoryDate,PromoterCenterInfo.s_everydayInivetHistorCurrentPage, RequestEverydayEarningSueec, null);
        }

        private void RequestEverydayEarningSueec(PromoterEverydayInivetHistoryData agr)
        {
            if (_miniLoading != null) _miniLoading.StopLoadingAnim();

            // Rows come from whatever PromoterCenterInfo has stored for this date, not only from
            // the response object passed in.
            _everydayHistoryDataList = Singleton<PromoterCenterInfo>.Instance.GetEverydayInivetHistoryList(_currHistoryDate);

            // The finished load is reported to the tips controller before the row count changes.
            _scrllTipsCtrl.OnDataSourceLoadMoreFinished();

            _topTitleNode.SetActive(_everydayHistoryDataList.Count > 0);
            _notDataNode.SetActive(_everydayHistoryDataList.Count <= 0);
            // An empty result sets the item count to 0, and the no-data node is shown.
            if (_everydayHistoryDataList.Count > 0)
            {
                // The list holds one row more than the records. With 12 records the count is 13:
                // rows 0 to 11 are records and row 12 is the loading tip.
                _scrollList.SetListItemCount(_everydayHistoryDataList.Count + 1, false);
                _scrollList.RefreshAllShownItem();
            }
            else
            {
                _scrollList.SetListItemCount(0, false);
            }

        }

        private void OnEverydayInivetHistoryListDraging()
        {
            // The list is re-read on each drag, so the count passed on matches the cache even if a
            // response arrived during the drag.
            _everydayHistoryDataList = Singleton<PromoterCenterInfo>.Instance.GetEverydayInivetHistoryList(_currHistoryDate);
            _scrllTipsCtrl.OnDraging(_everydayHistoryDataList.Count);
        }

        private void OnEverydayInivetHistoryListEndDrag()
        {
            _everydayHistoryDataList = Singleton<PromoterCenterInfo>.Instance.GetEverydayInivetHistoryList(_currHistoryDate);
            _scrllTipsCtrl.OnEndDrag(_everydayHistoryDataList.Count);
        }

        private void EverydayInivetHistoryListLoadMoreData()
        {
            // The next page is one past the value PromoterCenterInfo derives from the cached list
            // for this date, and it is also stored in the shared counter.
            PromoterCenterInfo.s_everydayInivetHistorCurrentPage = Singleton<PromoterCenterInfo>.Instance.GetEverydayInivetHistoryByListCount(_currHistoryDate)+1;
            Singleton<PromoterCenterInfo>.Instance.RequestEverydayInivetHistoryData(_currHistoryDate, PromoterCenterInfo.s_everydayInivetHistorCurrentPage, RequestEverydayEarningSueec, null);
        }

        /// <summary>
        /// 填列表everydayInivetHistoryItem
        /// </summary>
        /// <returns></returns>
        private LoopListViewItem2 OnGetEverydayInivetHistoryItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0)
            {
                return null;
            }
            LoopListViewItem2 item = null;

            // 最后一个item添加加载提示
            if (index == _everydayHistoryDataList.Count)
            {
                // The row at index Count is the extra row added by the count + 1 in the success
                // callback. It uses the PageLoadingItem template, and the tips controller draws
                // its state.
                item = listView.NewListViewItem("PageLoadingItem");
                _scrllTipsCtrl.UpdateLoadingTip(item);
                return item;
            }

            // An index past the tip row, or a null record, yields no row.
            if (index < 0 || index >= _everydayHistoryDataList.Count)
            {
                return null;
            }
            PromoterEverydayInivetHistoryItemData agr = _everydayHistoryDataList[index];
            if (agr == null)
            {
                return null;
            }

            item = listView.NewListViewItem("PromoterEverydayInivetHistoryItem");
            // A fresh wrapper is made each time a row is fetched, and the panel keeps no reference
            // to it.
            PromoterEverydayInivetHistoryItem agrItem = new PromoterEverydayInivetHistoryItem(item.transform);
            agrItem.BindData(agr);
            return item;
        }

        protected override void OnClose()
        {
            base.OnClose();
            // The spinner is stopped on close because a request started in OnShow may still be
            // pending.
            if (_miniLoading != null) _miniLoading.StopLoadingAnim();
        }
    }
}
