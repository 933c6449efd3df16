/*
 * Shows a paged list of the player's own lottery reward records for one lottery type. When showing
 * completes, it clears TaskInfo's cached history, empties the list and requests the current page.
 * Each success reads the whole cached list back from TaskInfo and sets the row count to records
 * plus one, where the extra last row is a loading tip. Dragging past the end through
 * PageLoadingTipsCtrl calls LoadMoreData, which requests the next page; the page number lives in
 * the static TaskInfo.s_selfHistoryCurrentPage. Closing asks the lottery window to replay its egg
 * reveal.
 */
using DummyWorld;
using SuperScrollView;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 匠人试炼自己领取道具记录弹窗
    /// </summary>
    public class UITaskLotteryRewardRecore : UISingletonWindow<UITaskLotteryRewardRecore>
    {
        private LoopListView2 _rewardRecoreList;
        /// <summary>
        /// A list returned by TaskInfo, read again before each use so it reflects every page loaded
        /// so far.
        /// </summary>
        private List<TaskLotteryEggReward> _recoreData = new List<TaskLotteryEggReward>();
        private Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>>();
        private PageLoadingTipsCtrl _loadingTipsCtrl;
        /// <summary>
        /// Height of the loading-tip row, handed to PageLoadingTipsCtrl.
        /// </summary>
        private float _loadingTipItemHeight = 70f;
        /// <summary>
        /// Default type, reset on every show.
        /// </summary>
        private LotteryType _lotteryType = LotteryType.Task;
        private Button _closeBtn;
        private GameObject _taskEmptyNode;

        public override WinType WinType => WinType.Page;

        public override string Bundle => "Modules_Lobby/TaskModule/TaskPrefab/UITaskLotteryRewardRecore";

        protected override void OnStart()
        {
            base.OnStart();
            _rewardRecoreList = transform.Find("content/reward_list").GetComponent<LoopListView2>();
            _closeBtn = transform.Find("close_btn").GetComponent<Button>();
            _taskEmptyNode = transform.Find("content/task_empty_node").gameObject;
            // The list starts with no rows; rows are produced on demand by
            // OnGetLotteryRewardRecoreItemByIndex.
            _rewardRecoreList.InitListView(0, OnGetLotteryRewardRecoreItemByIndex);
            _rewardRecoreList.mOnDragingAction = OnDraging;
            _rewardRecoreList.mOnEndDragAction = OnEndDrag;

            // The controller watches drags and calls LoadMoreData when more data should be loaded.
            _loadingTipsCtrl = new PageLoadingTipsCtrl(_rewardRecoreList, _loadingTipItemHeight, LoadMoreData);

            _closeBtn.onClick.AddListener(Close);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // A history-exchange event requests the current page again.
            _events.Add("LobbyEventNames.EVT_TASK_LOTTERY_EXCHANGE_HISTORY", RequestHistory);

            foreach (var item in _events)
            {
                EventCenter.AddListener(item.Key, item.Value);
            }
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            foreach (var item in _events)
            {
                EventCenter.RemoveListener(item.Key, item.Value);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            // A non-null parameter must be a boxed LotteryType. A null parameter falls back to
            // Task so the previous show's type does not carry over.
            if (param != null)
            {
                _lotteryType = (LotteryType)param;
            }
            else
            {
                _lotteryType = LotteryType.Task;
            }
        }

        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            // The cache is cleared before the first request so records from an earlier open or
            // another type do not mix in.
            Singleton<TaskInfo>.Instance.ClearHistoryLottery();
            _rewardRecoreList.SetListItemCount(0);
            RequestHistory();

        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        private void RequestHistory(object agr = null)
        {
            // The static page number is not reset here, so after load-more a refresh requests the
            // last page that was loaded.
            Singleton<TaskInfo>.Instance.RequestSelfLotteryHistory(_lotteryType, TaskInfo.s_selfHistoryCurrentPage, RequestHistorySuccess);
        }

        private void RequestHistorySuccess(List<TaskLotteryEggReward> agr)
        {
            _recoreData = Singleton<TaskInfo>.Instance.GetSelfLotteryRewardHistoryList();
            // With no records, only the empty node changes and the list keeps its current row
            // count.
            _taskEmptyNode.SetActive(_recoreData.Count <= 0);
            if (_recoreData.Count > 0)
            {
                _loadingTipsCtrl.OnDataSourceLoadMoreFinished();
                // One extra row for the loading tip: 20 records give 21 rows, and index 20 is the
                // tip.
                _rewardRecoreList.SetListItemCount(_recoreData.Count + 1, false);
                _rewardRecoreList.RefreshAllShownItem();
                if (_lotteryType == LotteryType.RankActivity)
                {
                    // For the rank activity, the lobby red dot follows whether any record is in a
                    // waiting status.
                    LobbyMgr.Instance.UpdateLobbyRedDotValue("integralRank", Singleton<TaskInfo>.Instance.GetHasWaitStatusRecord());
                }
            }
        }

        private void OnDraging()
        {
            _recoreData = Singleton<TaskInfo>.Instance.GetSelfLotteryRewardHistoryList();
            // The controller needs the count of everything cached, so the list is read again on
            // each drag.
            _loadingTipsCtrl.OnDraging(_recoreData.Count);
        }

        private void OnEndDrag()
        {
            _recoreData = Singleton<TaskInfo>.Instance.GetSelfLotteryRewardHistoryList();
            _loadingTipsCtrl.OnEndDrag(_recoreData.Count);
        }

        private void LoadMoreData()
        {
            // The next page is the value derived from the list count plus one, not an increment of
            // the stored page. If it reports 2, page 3 is requested.
            TaskInfo.s_selfHistoryCurrentPage = Singleton<TaskInfo>.Instance.GetSelfHistiryCurrentByListCount() + 1;
            CDebug.Log(DebugType.View, "[UITaskLotteryRewardRecore LoadMoreData]TaskInfo.s_selfHistoryCurrentPage = {0}", TaskInfo.s_selfHistoryCurrentPage);
            Singleton<TaskInfo>.Instance.RequestSelfLotteryHistory(_lotteryType, TaskInfo.s_selfHistoryCurrentPage, RequestHistorySuccess);
        }

        private LoopListViewItem2 OnGetLotteryRewardRecoreItemByIndex(LoopListView2 listView, int index)
        {
            var ListData = _recoreData;
            if (index < 0) return null;
            // An index equal to the record count is the extra loading-tip row.
            if (index == ListData.Count)//每滑动到最后一个Item会触发回调创建一个加载样式的ListItem
            {
                var successTipsItem = listView.NewListViewItem("PageLoadingItem");
                _loadingTipsCtrl.UpdateLoadingTip(successTipsItem);
                return successTipsItem;
            }

            // Any other out-of-range index yields no item.
            if (index < 0 || index >= ListData.Count) return null;

            var data = ListData[index];
            if (data == null) return null;

            LoopListViewItem2 item = listView.NewListViewItem("TaskLotteryRewardRecoreItem");

            // One wrapper is kept for each pooled item, so a late icon load can see that the
            // item was bound again.
            if (item.UserObjectData == null) item.UserObjectData = new TaskLotteryRewardRecoreItem(item.transform);
            TaskLotteryRewardRecoreItem bItem = (TaskLotteryRewardRecoreItem)item.UserObjectData;
            bItem.BindData(data);

            return item;
        }

        /// <summary>
        /// After closing, the restart event makes an open lottery window replay its egg reveal.
        /// </summary>
        public override void Close()
        {
            base.Close();
            if (UITaskLottery.Instance.IsOpened)
            {
                EventCenter.Invoke("LobbyEventNames.EVT_TASK_LOTTERY_RESTART", null);
            }
            
        }
    }
}
