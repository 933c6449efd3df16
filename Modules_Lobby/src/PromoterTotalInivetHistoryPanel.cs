/*
 * Shows the player's total and active invitee counts above a paged list of invite history rows.
 * OnShow resets the shared page counter on PromoterCenterInfo to 1 and requests page 1. Each
 * response writes the two totals, rereads the whole history list from PromoterCenterInfo and sets
 * the row count to the entry count plus one, with the last row holding the page loading tip.
 * Dragging passes the entry count to PageLoadingTipsCtrl, which calls
 * TotalInivetHistoryListLoadMoreData for the next page, and that response goes through the same
 * handler.
 */
using System;
using DummyWorld;
using System.Collections.Generic;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class PromoterTotalInivetHistoryPanel : UIPanel
    {
        private float _loadingTipItemHeight = 70f;
        private LoopListView2 _scrollList;
        private PageLoadingTipsCtrl _scrllTipsCtrl;
        /// <summary>
        /// Null until the first response arrives. The list starts with zero rows, so the row
        /// builder does not read it before then, and the drag handlers assign it before reading it.
        /// </summary>
        private List<PromoterTotalInivetHistoryItemData> _totalInivetHistoryDataList;

        private GameObject _topTitleNode;
        private GameObject _notDataNode;

        private Text _intiveCountValueLabel;
        private Text _activeCountValueLabel;

        private MiniLoading _miniLoading;

        public PromoterTotalInivetHistoryPanel(GameObject go, Transform parent) : base(go, parent)
        {

        }

        protected override void OnStart()
        {
            base.OnStart();


            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));


            _scrollList = transform.Find("scroll_list").GetComponent<LoopListView2>();
            _topTitleNode = transform.Find("title_node").gameObject;
            _notDataNode = transform.Find("not_data_label").gameObject;


            _intiveCountValueLabel = transform.Find("intive_count_value_label").GetComponent<Text>();
            _activeCountValueLabel = transform.Find("active_count_value_label").GetComponent<Text>();


            // The list starts with zero rows; rows appear only when the first page answers.
            _scrollList.InitListView(0, OnGetTotalInivetHistoryItemByIndex);
            _scrollList.mOnDragingAction = OnTotalInivetHistoryListDraging;
            _scrollList.mOnEndDragAction = OnTotalInivetHistoryListEndDrag;

            _scrllTipsCtrl = new PageLoadingTipsCtrl(_scrollList, _loadingTipItemHeight, TotalInivetHistoryListLoadMoreData);



        }

        protected override void OnShow()
        {
            base.OnShow();

            if (_miniLoading != null)
                _miniLoading.PlayLoadingAnim();


            PromoterCenterInfo.s_totalInivetHistorCurrentPage = 1;

            Singleton<PromoterCenterInfo>.Instance.RequestTotalInivetHistoryData(PromoterCenterInfo.s_totalInivetHistorCurrentPage, RequestTotalInivetHistorySueec);
        }


        private void RequestTotalInivetHistorySueec(PromoterTotalInivetHistoryData agr)
        {
            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();

            // The totals come from the response itself, while the rows come from the list
            // PromoterCenterInfo holds.
            _intiveCountValueLabel.text = StringUtils.ToString(agr.totalInvitee);
            _activeCountValueLabel.text = StringUtils.ToString(agr.activeInvitee);

            _totalInivetHistoryDataList = Singleton<PromoterCenterInfo>.Instance.GetTotalInivetHistoryList();
            _scrllTipsCtrl.OnDataSourceLoadMoreFinished();

            // The header shows only when there are entries and the empty-state label only when
            // there are none, so exactly one of them is visible.
            _topTitleNode.SetActive(_totalInivetHistoryDataList.Count > 0);
            _notDataNode.SetActive(_totalInivetHistoryDataList.Count <= 0);


            // When the list is empty the list count is set to 0.
            if (_totalInivetHistoryDataList.Count > 0)
            {
                // For example, 15 entries give 16 rows, and row 15 is the loading tip.
                _scrollList.SetListItemCount(_totalInivetHistoryDataList.Count + 1, false);
                _scrollList.RefreshAllShownItem();
            }
            else
            {
                _scrollList.SetListItemCount(0, false);
            }


        }

        private void OnTotalInivetHistoryListDraging()
        {
            // Reread on each drag so the count includes any page added since the last response.
            _totalInivetHistoryDataList = Singleton<PromoterCenterInfo>.Instance.GetTotalInivetHistoryList();
            _scrllTipsCtrl.OnDraging(_totalInivetHistoryDataList.Count);
        }

        private void OnTotalInivetHistoryListEndDrag()
        {
            _totalInivetHistoryDataList = Singleton<PromoterCenterInfo>.Instance.GetTotalInivetHistoryList();
            _scrllTipsCtrl.OnEndDrag(_totalInivetHistoryDataList.Count);
        }

        private void TotalInivetHistoryListLoadMoreData()
        {
            // The next page is one past the value GetTotalInivetHistoryByListCount returns; a
            // return of 3 requests page 4.
            PromoterCenterInfo.s_totalInivetHistorCurrentPage = Singleton<PromoterCenterInfo>.Instance.GetTotalInivetHistoryByListCount() + 1;

            Singleton<PromoterCenterInfo>.Instance.RequestTotalInivetHistoryData(PromoterCenterInfo.s_totalInivetHistorCurrentPage, RequestTotalInivetHistorySueec);
        }

        private LoopListViewItem2 OnGetTotalInivetHistoryItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0)
            {
                return null;
            }

            LoopListViewItem2 item = null;

            // The row at index Count is the loading tip, which the tips control updates.
            if (index == _totalInivetHistoryDataList.Count)
            {
                item = listView.NewListViewItem("PageLoadingItem");

                _scrllTipsCtrl.UpdateLoadingTip(item);

                return item;
            }

            if (index < 0 || index >= _totalInivetHistoryDataList.Count)
            {
                return null;
            }

            var itemData = _totalInivetHistoryDataList[index];
            if (itemData == null)
            {
                return null;
            }


            // Built from the PromoterTotalInivetHistoryItem template; its info button raises the
            // history event for this entry.
            item = listView.NewListViewItem("PromoterTotalInivetHistoryItem");
            var item1 = new PromoterTotalInivetHistoryItem(item.transform);
            item1.BindData(itemData);

            return item;
        }

        protected override void OnClose()
        {
            base.OnClose();

            // Stops the spinner if a request is still pending when the panel closes.
            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();
        }
    }
}
