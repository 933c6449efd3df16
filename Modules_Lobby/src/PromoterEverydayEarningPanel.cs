/*
 * Shows the promoter's day-by-day earnings as a paged list with a reward summary, or an invite
 * button when there are no records. OnShow resets the shared page counter to 1 and requests page 1
 * from PromoterCenterInfo on every show. Each response, first or later, re-reads the cached list,
 * rebuilds the reward summary under reward_node from that response's rewards, and resizes the
 * list. Drags report the record count to PageLoadingTipsCtrl, which calls
 * EverydayEarningListLoadMoreData for the next page through the same callback.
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
    /// 点击促进员收入之后
    /// </summary>
    public class PromoterEverydayEarningPanel : UIPanel
    {
        private LoopListView2 _scrollList;
        private PageLoadingTipsCtrl _scrllTipsCtrl;
        private List<PromoterEverydayEarningItemData> _everydayEarningDataList;
        /// <summary>
        /// Template for the reward summary entries, taken from the panel's own PrefabNode and
        /// passed to CreateBindReward.
        /// </summary>
        private GameObject _rewardItemPrefab;
        private GameObject _topTitleNode;
        private GameObject _notDataNode;
        private GameObject _focaNode;
        private Transform _rewardNode;
        private Button _inviteBtn;
        private MiniLoading _miniLoading;
        
        private float _loadingTipItemHeight = 70;

        public PromoterEverydayEarningPanel(GameObject go, Transform parent) : base(go, parent) { }

        protected override void OnStart()
        {
            base.OnStart();
            _miniLoading= new MiniLoading(transform.Find("MiniLoading"));
            _rewardItemPrefab = transform.Find("PrefabNode/PromoterRewardItem").gameObject;
            _rewardNode = transform.Find("reward_node");
            _topTitleNode = transform.Find("top_node").gameObject;
            _notDataNode = transform.Find("not_data_label").gameObject;
            // The invite button lives under the no-data node, so it shows only when the list is
            // empty.
            _inviteBtn = _notDataNode.transform.Find("invite_btn").GetComponent<Button>();
            _focaNode = transform.Find("top_node/foca_node").gameObject;
            _scrollList = transform.Find("scroll_list").GetComponent<LoopListView2>();
            _scrollList.InitListView(0, OnGetEverydayEarningItemByIndex);
            _scrollList.mOnDragingAction = OnEverydayEarningListDraging;
            _scrollList.mOnEndDragAction = OnEverydayEarningListEndDrag;
            _scrllTipsCtrl = new PageLoadingTipsCtrl(_scrollList, _loadingTipItemHeight, EverydayEarningListLoadMoreData);
            _inviteBtn.onClick.AddListener(OnInviteClick);

            // The header's foca column follows the same lucky-card flag that each row checks, and
            // it is read once in OnStart.
            _focaNode.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
        }

        protected override void OnShow()
        {
            base.OnShow();

            if (_miniLoading != null) _miniLoading.PlayLoadingAnim();

            // The counter is static on PromoterCenterInfo and shared with every instance of this
            // panel.
            PromoterCenterInfo.s_everydayEarningCurrentPage = 1;
            Singleton<PromoterCenterInfo>.Instance.RequestEverydayEarningData(PromoterCenterInfo.s_everydayEarningCurrentPage, RequestEverydayEarningSueec, null);
        }

        private void RequestEverydayEarningSueec(PromoterEverydayEarningData agr)
        {
            if (_miniLoading != null) _miniLoading.StopLoadingAnim();

            // Rows come from the cache, which is not limited to the response just received.
            _everydayEarningDataList = Singleton<PromoterCenterInfo>.Instance.GetEverydayEarningList();

            _topTitleNode.SetActive(_everydayEarningDataList.Count > 0);
            _notDataNode.SetActive(_everydayEarningDataList.Count <= 0);
            _scrllTipsCtrl.OnDataSourceLoadMoreFinished();
            
            // The summary comes from the response object, so a load-more response also rebuilds
            // it.
            RewardDatas rewardData = agr.GetRewardDatas();
            Singleton<PromoterCenterInfo>.Instance.CreateBindReward(rewardData, _rewardNode,_rewardItemPrefab, true);
            if (_everydayEarningDataList.Count > 0)
            {
                // The count is records + 1. With 7 days, rows 0 to 6 are days and row 7 is the
                // loading tip.
                _scrollList.SetListItemCount(_everydayEarningDataList.Count + 1, false);
                _scrollList.RefreshAllShownItem();
            }
            else
            {
                _scrollList.SetListItemCount(0, false);
            }
        }

        private void OnEverydayEarningListDraging()
        {
            // The list is re-read on each drag so the count matches the cache.
            _everydayEarningDataList = Singleton<PromoterCenterInfo>.Instance.GetEverydayEarningList();
            _scrllTipsCtrl.OnDraging(_everydayEarningDataList.Count);
        }

        private void OnEverydayEarningListEndDrag()
        {
            _everydayEarningDataList = Singleton<PromoterCenterInfo>.Instance.GetEverydayEarningList();
            _scrllTipsCtrl.OnEndDrag(_everydayEarningDataList.Count);
        }

        private void EverydayEarningListLoadMoreData()
        {
            // The next page is one past GetEverydayEarningByListCount. If that returns 2, page 3
            // is requested and stored in the shared counter.
            PromoterCenterInfo.s_everydayEarningCurrentPage = Singleton<PromoterCenterInfo>.Instance.GetEverydayEarningByListCount() + 1;
            Singleton<PromoterCenterInfo>.Instance.RequestEverydayEarningData(PromoterCenterInfo.s_everydayEarningCurrentPage, RequestEverydayEarningSueec, null);
        }

        /// <summary>
        /// 填列表everydayEarningItem
        /// </summary>
        /// <returns></returns>
        private LoopListViewItem2 OnGetEverydayEarningItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0)
            {
                return null;
            }
            LoopListViewItem2 item = null;

            // 最后一个item添加加载提示
            if (index == _everydayEarningDataList.Count)
            {
                // The row at index Count is the extra row from the count + 1 and uses the
                // PageLoadingItem template.
                item = listView.NewListViewItem("PageLoadingItem");
                _scrllTipsCtrl.UpdateLoadingTip(item);
                return item;
            }

            if (index < 0 || index >= _everydayEarningDataList.Count)
            {
                return null;
            }
            PromoterEverydayEarningItemData agr = _everydayEarningDataList[index];
            if (agr == null)
            {
                return null;
            }

            item = listView.NewListViewItem("PromoterEverydayEarningItem");
            // A new wrapper is built for each fetched row. Its constructor clears old listeners on
            // the row's button before adding its own.
            PromoterEverydayEarningItem earningItem = new PromoterEverydayEarningItem(item.transform);
            earningItem.BindData(agr);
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

        protected override void OnClose()
        {
            base.OnClose();
            // The spinner is stopped because a request from OnShow may still be pending.
            if (_miniLoading != null) _miniLoading.StopLoadingAnim();
        }
    }
}
