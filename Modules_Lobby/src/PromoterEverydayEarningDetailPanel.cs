/*
 * Shows the earnings records for one chosen day as a paged list, with an invite button in the
 * empty state and a return button. OnShow reads the day's id from a
 * PromoterEverydayEarningItemData parameter and asks PromoterCenterInfo for data.
 * RequestEverydayEarningDetailSucce re-reads the cached list for that id, toggles the title and
 * empty nodes, and resizes the list. Drags go to PageLoadingTipsCtrl, which calls
 * EverydayEarningDetailListLoadMoreData to request the next page. The buttons only raise lobby
 * events, and the invite button also closes UIPromoterEarning if it is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SuperScrollView;
using DummyWorld;
using DG.Tweening;

namespace Modules_Lobby
{
    /// <summary>
    /// 每日收益详情(包括每天的日期和金币)
    /// </summary>
    public class PromoterEverydayEarningDetailPanel : UIPanel
    {
        private PageLoadingTipsCtrl _scrllTipsCtrl;
        private LoopListView2 _scrollList;

        /// <summary>
        /// 列表详细数据
        /// </summary>
        private List<PromoterEverydayEarningDetailItemData> _taskDataList;
        private GameObject _topTitleNode;
        private GameObject _notDataNode;
        private Text _dateLabel;
        private Button _inviteBtn;
        private Button _returnBtn;
        private MiniLoading _miniLoading;

        /// <summary>
        /// This is the height of the loading-tip row, passed to PageLoadingTipsCtrl in OnStart.
        /// </summary>
        private float _loadingTipItemHeight = 70;

        //上次打开预制体时那个记录的日期
        private string _currHistoryDate;

        public PromoterEverydayEarningDetailPanel(GameObject go, Transform parent) : base(go, parent) { }

        protected override void OnStart()
        {
            base.OnStart();
            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
            _scrollList = transform.Find("scroll_list").GetComponent<LoopListView2>();
            _topTitleNode = transform.Find("title_node").gameObject;
            _notDataNode = transform.Find("not_data_label").gameObject;
            // The invite button is found under the no-data node, so it is visible only while that
            // node is active, which means the list is empty.
            _inviteBtn = _notDataNode.transform.Find("invite_btn").GetComponent<Button>();
            _returnBtn = transform.Find("return_btn").GetComponent<Button>();
            _dateLabel = transform.Find("earning_info_label").GetComponent<Text>();

            // The list starts with zero rows; rows appear only after the first response sets the
            // count.
            _scrollList.InitListView(0, OnGetEarningInfoItemByIndex);
            _scrollList.mOnDragingAction = OnEverydayEarningDetailListDraging;
            _scrollList.mOnEndDragAction = OnEverydayEarningDetailListEndDrag;
            _scrllTipsCtrl = new PageLoadingTipsCtrl(_scrollList, _loadingTipItemHeight, EverydayEarningDetailListLoadMoreData);

            // Listeners are added once here in OnStart, not on each show.
            _inviteBtn.onClick.AddListener(OnInviteClick);
            _returnBtn.onClick.AddListener(OnReturnClick);
        }

        protected override void OnShow()
        {
            base.OnShow();
           PromoterEverydayEarningItemData data= param as PromoterEverydayEarningItemData;
            // A null or wrongly typed parameter returns before the spinner starts or any request
            // is made, so the previous date's rows stay.
            if (data == null) return;
            _currHistoryDate = data.id;
            _dateLabel.text =Language.GetText("Promoter.earningHistoryDate",data.date);

            if (_miniLoading != null) _miniLoading.PlayLoadingAnim();

            // This shared static counter is reset for each newly shown date.
            PromoterCenterInfo.s_everydayEarningDetailCurrentPage = 1;

            Singleton<PromoterCenterInfo>.Instance.RequestEverydayEarningDetailData(_currHistoryDate,
                Singleton<PromoterCenterInfo>.Instance.GetEverydayEarningDetailByListCount(_currHistoryDate),
                RequestEverydayEarningDetailSucce,
                null);
        }

        /// <summary>
        /// 请求数据成功
        /// </summary>
        private void RequestEverydayEarningDetailSucce(PromoterEverydayEarningDetailData agr)
        {
            if (_miniLoading != null) _miniLoading.StopLoadingAnim();

            // The list is read from PromoterCenterInfo's cache for the current date, not from the
            // response object.
            _taskDataList = Singleton<PromoterCenterInfo>.Instance.GetEverydayEarningDetailList(_currHistoryDate);
            _topTitleNode.SetActive(_taskDataList.Count > 0);
            _notDataNode.SetActive(_taskDataList.Count <= 0);
            // The tips controller is told the load finished before the list is resized below.
            _scrllTipsCtrl.OnDataSourceLoadMoreFinished();

            // With no data the list count is set to 0, so no rows from an earlier non-empty date
            // stay.
            if (_taskDataList.Count > 0)
            {
                // One extra row is kept for the loading tip. With 4 records the count is 5, and
                // row 4 is the tip.
                _scrollList.SetListItemCount(_taskDataList.Count + 1, false);
                _scrollList.RefreshAllShownItem();
            }
            else
            {
                _scrollList.SetListItemCount(0, false);
            }
        }

        private void OnEverydayEarningDetailListDraging()
        {
            // The list is re-read on each drag so the tips controller sees the current cached
            // count.
            _taskDataList = Singleton<PromoterCenterInfo>.Instance.GetEverydayEarningDetailList(_currHistoryDate);
            _scrllTipsCtrl.OnDraging(_taskDataList.Count);
        }

        private void OnEverydayEarningDetailListEndDrag()
        {
            _taskDataList = Singleton<PromoterCenterInfo>.Instance.GetEverydayEarningDetailList(_currHistoryDate);
            _scrllTipsCtrl.OnEndDrag(_taskDataList.Count);
        }

        private void EverydayEarningDetailListLoadMoreData()
        {
            // The next page is the value PromoterCenterInfo derives from this date's cached list,
            // plus one.
            PromoterCenterInfo.s_everydayEarningDetailCurrentPage =
                Singleton<PromoterCenterInfo>.Instance.GetEverydayEarningDetailByListCount(_currHistoryDate) + 1;
            Singleton<PromoterCenterInfo>.Instance.RequestEverydayEarningDetailData(_currHistoryDate, PromoterCenterInfo.s_everydayEarningDetailCurrentPage, RequestEverydayEarningDetailSucce, null);
        }

        /// <summary>
        /// 填列表informationItem
        /// </summary>
        /// <returns></returns>
        private LoopListViewItem2 OnGetEarningInfoItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0)
            {
                return null;
            }
            LoopListViewItem2 item = null;

            // 最后一个item添加加载提示
            if (index == _taskDataList.Count)
            {
                // This extra row sits at index Count and uses the PageLoadingItem template, whose
                // state the tips controller fills in.
                item = listView.NewListViewItem("PageLoadingItem");
                _scrllTipsCtrl.UpdateLoadingTip(item);
                return item;
            }

            if (index < 0 || index >= _taskDataList.Count)
            {
                // Indices past the tip row produce no row.
                return null;
            }
            PromoterEverydayEarningDetailItemData agr = _taskDataList[index];
            if (agr == null)
            {
                return null;
            }

            item = listView.NewListViewItem("PromoterEverydayEarningDetailItem");
            PromoterEverydayEarningDetailItem agrItem = new PromoterEverydayEarningDetailItem(item.transform);
            agrItem.BindData(agr);
            return item;
        }

        private void OnInviteClick()
        {
            // The invite view is requested first, then UIPromoterEarning is closed if it is open.
            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtOpenPromoterInviteView", null);

            if (UIPromoterEarning.Instance.IsOpened)
            {
                UIPromoterEarning.Instance.Close();
            }
        }

        private void OnReturnClick()
        {
            // The panel does not close itself; going back is left to whatever handles this event.
            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtEverydayEarningDetailReturn", null);
        }

        protected override void OnClose()
        {
            base.OnClose();
            // A request from OnShow may still be pending at close, so the spinner is stopped here.
            if (_miniLoading != null) _miniLoading.StopLoadingAnim();
        } 
    }
}
