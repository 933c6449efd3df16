/*
 * Lobby panel for the task lottery, with weekly draw records on the left, the lottery button and
 * open-time text in the middle, and a prize list on the right. OnStart finds the nodes, wires both
 * week lists to one item callback with paging tips, and selects the this-week toggle. Each OnShow
 * asks TaskInfo for the lottery config; its callback fills the prize list, the hammer label and
 * the open-time text, then shows the three columns. History requests pass a week type and a page
 * number to TaskInfo, and the list data is always read back from TaskInfo's cached lists. The
 * lottery button opens a dialog, shows a tip or opens the lottery window, based on counts in the
 * config.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using SuperScrollView;

namespace Modules_Lobby {
    public class TaskLotteryPanel : DummyWorld.UIPanel {
        //左侧头部
        private UIToggleExt _lastWeekToggle;
        private UIToggleExt _thisWeekToggle;
        private Text _lastWeekToggleLabel;
        private Text _thisWeekToggleLabel;
        private Text _lotteryRecoreTimeLabel;

        //中间部分
        private Text _lotteryOpenDowncountLabel;
        private Button _lotteryBtn;
        private Button _rewardRecoreBtn;
        private Button _lotteryHelpBtn;

        /// <summary>
        /// Label colours for the selected and the unselected week tab.
        /// </summary>
        private Color32 _selectColor = new Color32 (255, 255, 255, 255);
        private Color32 _unselectColor = new Color32 (210, 183, 115, 255);

        /// <summary>
        /// One record list for each week; the toggles keep exactly one of them active.
        /// </summary>
        private LoopListView2 _lastLotteryRecoreList, _thisLotteryRecoreList;
        private LoopListView2 _lotteryRewardList;

        private PageLoadingTipsCtrl _lastWeekLoadingTipsCtrl;
        private PageLoadingTipsCtrl _thisWeekLoadingTipsCtrl;

        private GameObject _taskEmptyNode;
        private GameObject _leftNode, _contentNode, _rightNode, _recordRedDot;
        private MiniLoading _miniLoading;
        private TaskLotteryConfig _lotteryConfigData;
        /// <summary>
        /// Not owned here: both are read from TaskInfo in the drag and history callbacks, and they
        /// stay null until one of those callbacks runs.
        /// </summary>
        private List<TaskWoldLotteryRecoreItemData> _lastLotteryRecoreDataList, _thisLotteryRecoreDataList;
        /// <summary>
        /// Copy of the config prizes without the first type-0 entry; it feeds the right-hand prize
        /// list.
        /// </summary>
        private List<TaskLotteryReward> _lotteryRewardData = new List<TaskLotteryReward> ();
        /// <summary>
        /// Event name to handler, filled in AddEventListeners so that RemoveEventListeners can
        /// unregister exactly the same pairs.
        /// </summary>
        private Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>> ();
        /// <summary>
        /// Height of the paging tip row, passed to both paging controllers.
        /// </summary>
        private float _loadingTipItemHeight = 70f;
        /// <summary>
        /// Built in the config callback and passed to the dialog that OnLotteryClick opens.
        /// </summary>
        private string _openTimeStr;
        public TaskLotteryPanel (Transform parent) : base (parent) { }
        public TaskLotteryPanel (GameObject g, Transform parent) : base (g, parent) { }
        protected override void OnStart () {
            base.OnStart ();
            _miniLoading = new MiniLoading (this.transform.Find ("MiniLoading"));
            _leftNode = transform.Find ("task_left_lottery_record_node").gameObject;
            _contentNode = transform.Find ("task_content_node").gameObject;
            _rightNode = transform.Find ("task_right_lottery_reward_node").gameObject;

            _lastWeekToggle = new UIToggleExt (transform.Find ("task_left_lottery_record_node/lottery_recore_tab/LastWeekRecoreTab"));
            _thisWeekToggle = new UIToggleExt (transform.Find ("task_left_lottery_record_node/lottery_recore_tab/ThisWeekRecoreTab"));
            _lastWeekToggleLabel = _lastWeekToggle.transform.Find ("Label").GetComponent<Text> ();
            _thisWeekToggleLabel = _thisWeekToggle.transform.Find ("Label").GetComponent<Text> ();

            _lastLotteryRecoreList = transform.Find ("task_left_lottery_record_node/last_lottery_recore_list").GetComponent<LoopListView2> ();
            _thisLotteryRecoreList = transform.Find ("task_left_lottery_record_node/this_lottery_recore_list").GetComponent<LoopListView2> ();
            _taskEmptyNode = transform.Find ("task_left_lottery_record_node/task_empty_node").gameObject;

            _lotteryBtn = transform.Find ("task_content_node/CommonBtn").GetComponent<Button> ();
            _rewardRecoreBtn = transform.Find ("task_content_node/reward_record_btn").GetComponent<Button> ();
            _lotteryHelpBtn = transform.Find ("task_content_node/lottery_help_btn").GetComponent<Button> ();

            _lotteryRecoreTimeLabel = transform.Find ("task_left_lottery_record_node/time_label").GetComponent<Text> ();
            _lotteryOpenDowncountLabel = transform.Find ("task_content_node/lottery_open_downcount_label").GetComponent<Text> ();
            _lotteryRewardList = transform.Find ("task_right_lottery_reward_node/lottery_reward_list").GetComponent<LoopListView2> ();
            _recordRedDot = _rewardRecoreBtn.transform.Find ("RedDot").gameObject;

            _lastWeekToggle.OnValueChanged (OnLastWeekToggleChange);
            _thisWeekToggle.OnValueChanged (OnThisWeekToggleChange);

            // Lists start with 0 items; counts are set only when history data arrives. The drag
            // actions hand the cached row count to the paging controller, which can call the
            // load-more callback.
            _lastLotteryRecoreList.InitListView (0, OnGetLotteryRecoreItemByIndex);
            _lastLotteryRecoreList.mOnDragingAction = OnLastWeekListDraging;
            _lastLotteryRecoreList.mOnEndDragAction = () => { OnLastWeekListEndDrag (); };
            // Each paging controller is tied to one list and calls that week's load-more method.
            _lastWeekLoadingTipsCtrl = new PageLoadingTipsCtrl (_lastLotteryRecoreList, _loadingTipItemHeight, () => { LastWeekLoadMoreData (); });

            _thisLotteryRecoreList.InitListView (0, OnGetLotteryRecoreItemByIndex);
            _thisLotteryRecoreList.mOnDragingAction = OnThisWeekListDraging;
            _thisLotteryRecoreList.mOnEndDragAction = () => { OnThisWeekListEndDrag (); };
            _thisWeekLoadingTipsCtrl = new PageLoadingTipsCtrl (_thisLotteryRecoreList, _loadingTipItemHeight, () => { ThisWeekLoadMoreData (); });

            _lotteryRewardList.InitListView (0, OnGetLotteryRewardItemByIndex);

            _lotteryBtn.onClick.AddListener (OnLotteryClick);
            _rewardRecoreBtn.onClick.AddListener (OnLotteryRewardRecoreClick);
            _lotteryHelpBtn.onClick.AddListener (OnLotteryHelpClick);

            _thisWeekToggle.IsOn = true;
        }
        protected override void OnShow () {
            base.OnShow ();
            // The loading animation is stopped in the config callback, or in OnDestroy if the
            // panel is destroyed first.
            if (_miniLoading != null)_miniLoading.PlayLoadingAnim ();
            // Requested on every show, so the prizes, the hammer count and the open time are
            // refreshed each time the panel opens.
            Singleton<TaskInfo>.Instance.GetTaskLotteryConfig (RequestLotteryConfinSuccess);
            OnUpdateRecordRedDot();
        }

        protected override void AddEventListeners () {
            base.AddEventListeners ();
            _events.Add ("LobbyEventNames.EVT_UPDATE_TASK_LOTTERY_HAMMER", UpdateLotteryHammer);
            _events.Add ("LobbyEventNames.EvtRefreshLobbyRedDots", OnUpdateRecordRedDot);
            foreach (var item in _events) {
                DummyWorld.EventCenter.AddListener (item.Key, item.Value);
            }
        }
        protected override void RemoveEventListeners () {
            base.RemoveEventListeners ();
            foreach (var item in _events) {
                DummyWorld.EventCenter.RemoveListener (item.Key, item.Value);
            }
        }

        private void OnUpdateRecordRedDot(object agr = null){
            // Red dot follows the lobby red dot value stored under "taskDrawingRecord".
            _recordRedDot.SetActive(LobbyMgr.Instance.GetLobbyRedDotValue("taskDrawingRecord"));
        }
        private void RequestLotteryConfinSuccess (TaskLotteryConfig agr,bool isCache) {
            CDebug.Log (DebugType.Lobby, "[TaskLotteryPanel RequestLotteryConfinSuccess]");
            if (_miniLoading != null) _miniLoading.StopLoadingAnim ();
            _lotteryConfigData = agr;
            //转盘与本地想要展示顺序不同，此处做转换
            _lotteryRewardData.Clear ();

            // Copied item by item, so removing from the local list leaves agr.prizes unchanged.
            for (int index = 0; index < agr.prizes.Count; index++) {
                _lotteryRewardData.Add (agr.prizes[index]);
            }
            //去掉第一个选项为了位置调换
            int flagIndex = _lotteryRewardData.FindIndex (item => { return item.type == 0; });
            if (flagIndex > -1) {
                _lotteryRewardData.RemoveAt (flagIndex);
            }
            // Setting the count to 0 before the new count keeps no items from an earlier config.
            _lotteryRewardList.SetListItemCount (0, false);
            _lotteryRewardList.SetListItemCount (_lotteryRewardData.Count);

            // Label shows current and needed hammers, such as "3/5", with needHammer taken from
            // the config just stored.
            UpdateLotteryHammer (_lotteryConfigData.curHammer);
            //开始结束时间
            string startStr = FormatTaskTime (agr.openTime[0], "") + "-" + FormatTaskTime (agr.openTime[1], "");
            string dayStr = "";

            // A 0 at index 0 is skipped here. Every other day adds its localized text, followed by
            // ". ", or by " " after the last one; [1,3,5] gives day1. day3. day5 followed by a
            // space.
            for (int i = 0; i < agr.openDay.Count; i++) {
                if (agr.openDay[i] == 0 && i == 0) {
                } else {
                    dayStr += DummyWorld.Language.GetText ("Task.lotteryDay_" + agr.openDay[i]);
                    dayStr += (i == agr.openDay.Count - 1) ? " " : ". ";
                }

            }
            //显示全部的时候选值为0
            if (agr.openDay[0] == 0) dayStr += DummyWorld.Language.GetText ("Task.lotteryDay_0");
            //开启一周关闭
            dayStr = agr.openDay.Count == 7 ? "" : dayStr;
            // Final text is the open-time prefix, then the days, then the time range, for example
            // prefix + "day1. day3 " + "10:00-22:00".
            _openTimeStr = DummyWorld.Language.GetText ("Task.lotteryOpenTime") + dayStr + startStr;
            _lotteryOpenDowncountLabel.text = _openTimeStr;

            _leftNode.SetActive (true);
            _contentNode.SetActive (true);
            _rightNode.SetActive (true);
        }

        /// <summary>
        /// Formats seconds into HH:MM. The flag argument is not used. For example, 34200 becomes
        /// 9 h and (34200-32400)/60 = 30 min, giving "09:30". Values of 24 h or more give hours above 23.
        /// </summary>
        public string FormatTaskTime (long date, string flag = "") {
            //日期不足一天处理
            long hourSeconds = 3600;
            string str = "";
            int hour = (int) Math.Floor (date / (float) hourSeconds);
            // Leftover seconds are dropped: 34259 gives 9 hours and floor(1859/60) = 30 minutes.
            int min = (int) Math.Floor ((date - hour * hourSeconds) / (float) 60);
            str = hour < 10 ? "0" + hour : "" + hour;
            str += min < 10 ? ":0" + min : ":" + min;
            return str;
        }
        private void UpdateLotteryHammer (object agr) {
            // Also called by the hammer-update event, with the new hammer count as the argument.
            _lotteryBtn.GetComponent<DummyWorld.NormalButton> ().SetButtonLabel (DummyWorld.StringUtils.ToString (agr, "") + "/" + _lotteryConfigData.needHammer);
        }
        //抽奖记录列表
        private LoopListViewItem2 OnGetLotteryRecoreItemByIndex (LoopListView2 listView, int index) {
            // The extra index at agr.Count is the paging tip row. That is why the history
            // callbacks set the count to list count + 1.
            // Both week lists share this callback; the list it is called for picks the data and
            // the loading tip.
            List<TaskWoldLotteryRecoreItemData> agr = listView == _thisLotteryRecoreList ? _thisLotteryRecoreDataList : _lastLotteryRecoreDataList;
            PageLoadingTipsCtrl pageLoadingTipsCtrl = listView == _thisLotteryRecoreList ? _thisWeekLoadingTipsCtrl : _lastWeekLoadingTipsCtrl;
            // Negative indexes return no item.
            if (index < 0) {
                return null;
            }
            LoopListViewItem2 item = null;
            if (index == agr.Count) {
                item = listView.NewListViewItem ("PageLoadingItem");
                pageLoadingTipsCtrl.UpdateLoadingTip (item);
                return item;
            }
            // Indexes past the tip row, or rows whose entry is null, return no item.
            if (index < 0 || index >= agr.Count) {
                return null;
            }
            TaskWoldLotteryRecoreItemData _wrData = agr[index];
            if (_wrData == null) {
                return null;
            }
            item = listView.NewListViewItem ("TaskLotteryRecoreItem");
            // One wrapper is kept for each pooled item, so its binding must fully overwrite the
            // earlier state, and a late icon load can see that the item was bound again.
            if (item.UserObjectData == null) item.UserObjectData = new TaskLotteryRecoreItem (item.transform);
            TaskLotteryRecoreItem wRItem = (TaskLotteryRecoreItem) item.UserObjectData;
            wRItem.BindData (_wrData);
            return item;
        }
        //转盘奖励列表
        private LoopListViewItem2 OnGetLotteryRewardItemByIndex (LoopListView2 listView, int index) {
            // The prize list has no tip row, so its item count equals the data count.
            if (index < 0 || index >= _lotteryRewardData.Count) {
                return null;
            }

            List<TaskLotteryReward> agr = _lotteryRewardData;
            LoopListViewItem2 item = null;
            if (index < 0 || index >= agr.Count) {
                return null;
            }
            TaskLotteryReward _wrData = agr[index];
            if (_wrData == null) {
                return null;
            }
            item = listView.NewListViewItem ("TaskRewardItem");
            // The wrapper is made once for each pooled item and bound again each time the item is
            // reused.
            if (item.UserObjectData == null) item.UserObjectData = new TaskRewardItem (item.transform);
            TaskRewardItem wRItem = (TaskRewardItem) item.UserObjectData;
            wRItem.BindData (_wrData);
            return item;
        }
        //切换记录
        private void OnLastWeekToggleChange (bool isOn) {
            // The toggle also fires when it turns off; only the newly selected tab does any work.
            if (!isOn) return;
            _lastWeekToggleLabel.color = _selectColor;
            _thisWeekToggleLabel.color = _unselectColor;
            _lastLotteryRecoreList.gameObject.SetActive (true);
            _thisLotteryRecoreList.gameObject.SetActive (false);
            // Type 0 asks for last week and 1 for this week.
            Singleton<TaskInfo>.Instance.RequestTaskWoldLotteryHistory (0, TaskInfo.s_lastWeekCurrentPage, RequestLastWeekHustory);
        }
        /// <summary>
        /// The cached list is read again on every drag, so the controller sees the number of rows
        /// loaded so far.
        /// </summary>
        private void OnLastWeekListDraging () {
            _lastLotteryRecoreDataList = Singleton<TaskInfo>.Instance.GetLastWeekLotteryHistory ();
            _lastWeekLoadingTipsCtrl.OnDraging (_lastLotteryRecoreDataList.Count);
        }
        private void OnLastWeekListEndDrag () {
            _lastLotteryRecoreDataList = Singleton<TaskInfo>.Instance.GetLastWeekLotteryHistory ();
            _lastWeekLoadingTipsCtrl.OnEndDrag (_lastLotteryRecoreDataList.Count);
        }
        private void LastWeekLoadMoreData () {
            // The next page is TaskInfo's page count plus one. It is kept in a static field, so
            // the toggle handler asks for that page again later, including from a new panel
            // instance.
            TaskInfo.s_lastWeekCurrentPage = Singleton<TaskInfo>.Instance.GetLastWeekCurrentByListCount () + 1;
            Singleton<TaskInfo>.Instance.RequestTaskWoldLotteryHistory (0, TaskInfo.s_lastWeekCurrentPage, RequestLastWeekHustory);
        }
        private void RequestLastWeekHustory (TaskWoldLotteryRecoreData agr) {
            // Both weeks write to one date label, so the last history callback to arrive sets its
            // text.
            _lotteryRecoreTimeLabel.text = agr.date;
            _lastLotteryRecoreDataList = Singleton<TaskInfo>.Instance.GetLastWeekLotteryHistory ();
            // Tells the paging controller that loading has finished, so it can update its tip row.
            _lastWeekLoadingTipsCtrl.OnDataSourceLoadMoreFinished ();
            // On empty data the empty node is shown and the list count is set to 0. Both weeks
            // share one empty node and one date label.
            _taskEmptyNode.SetActive (_lastLotteryRecoreDataList.Count <= 0);
            if (_lastLotteryRecoreDataList.Count <= 0) {
                _lastLotteryRecoreList.SetListItemCount (0, false);
                return;
            }
            // One extra row for the paging tip.
            _lastLotteryRecoreList.SetListItemCount (_lastLotteryRecoreDataList.Count + 1, false);
            _lastLotteryRecoreList.RefreshAllShownItem ();
        }

        /// <summary>
        /// Mirrors OnLastWeekToggleChange for the current week, with type 1.
        /// </summary>
        private void OnThisWeekToggleChange (bool isOn) {
            if (!isOn) return;
            _thisWeekToggleLabel.color = _selectColor;
            _lastWeekToggleLabel.color = _unselectColor;
            _lastLotteryRecoreList.gameObject.SetActive (false);
            _thisLotteryRecoreList.gameObject.SetActive (true);
            // Asks for the page kept in TaskInfo.s_thisWeekCurrentPage, so reselecting the tab
            // does not start again from page one.
            Singleton<TaskInfo>.Instance.RequestTaskWoldLotteryHistory (1, TaskInfo.s_thisWeekCurrentPage, RequestThisWeekHustory);
        }
        /// <summary>
        /// Same as the last-week drag handlers, for this week's cached list.
        /// </summary>
        private void OnThisWeekListDraging () {
            _thisLotteryRecoreDataList = Singleton<TaskInfo>.Instance.GetThisWeekLotteryHistory ();
            _thisWeekLoadingTipsCtrl.OnDraging (_thisLotteryRecoreDataList.Count);
        }
        private void OnThisWeekListEndDrag () {
            _thisLotteryRecoreDataList = Singleton<TaskInfo>.Instance.GetThisWeekLotteryHistory ();
            _thisWeekLoadingTipsCtrl.OnEndDrag (_thisLotteryRecoreDataList.Count);
        }
        private void ThisWeekLoadMoreData () {
            // Same paging rule as LastWeekLoadMoreData, for this week's page counter.
            TaskInfo.s_thisWeekCurrentPage = Singleton<TaskInfo>.Instance.GetThisWeekCurrentByListCount () + 1;
            Singleton<TaskInfo>.Instance.RequestTaskWoldLotteryHistory (1, TaskInfo.s_thisWeekCurrentPage, RequestThisWeekHustory);
        }
        /// <summary>
        /// Same as RequestLastWeekHustory, for this week's list, empty node and tip row.
        /// </summary>
        private void RequestThisWeekHustory (TaskWoldLotteryRecoreData agr) {
            _lotteryRecoreTimeLabel.text = agr.date;
            _thisLotteryRecoreDataList = Singleton<TaskInfo>.Instance.GetThisWeekLotteryHistory ();
            _thisWeekLoadingTipsCtrl.OnDataSourceLoadMoreFinished ();
            _taskEmptyNode.SetActive (_thisLotteryRecoreDataList.Count <= 0);
            if (_thisLotteryRecoreDataList.Count <= 0) {
                _thisLotteryRecoreList.SetListItemCount (0, false);
                return;
            }
            _thisLotteryRecoreList.SetListItemCount (_thisLotteryRecoreDataList.Count + 1, false);
            _thisLotteryRecoreList.RefreshAllShownItem ();
        }

        private void OnLotteryClick () {
            // Checked in order: remain above 0 opens the dialog; otherwise too few hammers shows a
            // tip, for example curHammer 3 with needHammer 5; otherwise the lottery window opens.
            if (_lotteryConfigData.remain > 0) {
                UISingletonWindow<UITaskLotteryDialog>.Instance.Open (_openTimeStr);
            } else if (_lotteryConfigData.curHammer < _lotteryConfigData.needHammer) {
                UITopTip.Show (DummyWorld.Language.GetText ("Task.lotteryNotProp"), null, 2);
            } else {
                UISingletonWindow<UITaskLottery>.Instance.Open ();
            }
        }
        private void OnLotteryRewardRecoreClick () {
            UISingletonWindow<UITaskLotteryRewardRecore>.Instance.Open (LotteryType.Task);
        }
        private void OnLotteryHelpClick () {
            // Falls back to the localized rule text when the config gives no rule.
            string agr = string.IsNullOrEmpty (_lotteryConfigData.rule) ? DummyWorld.Language.GetText ("Task.lotteryRule") : _lotteryConfigData.rule;
            //规则窗口
            UISingletonWindow<UITaskRule>.Instance.Open (agr);
        }

        protected override void OnDestroy () {
            base.OnDestroy ();
            CDebug.Log (DebugType.Lobby, "[TaskLotteryPanel OnDestroy]");
            // Stops the loading animation in case the config callback never arrived.
            if (_miniLoading != null) _miniLoading.StopLoadingAnim ();
        }
    }

    /// <summary>
    /// Row wrapper for one lottery record; one is cached in each pooled list item's UserObjectData.
    /// </summary>
    public class TaskLotteryRecoreItem {
        private Avatar _avatar;
        private Text _name;
        private Image _rewardIcon;
        private string _prizeImg;
        private Transform _itemTransform;
        public Transform transform {
            get { return _itemTransform; }
            set { _itemTransform = value; }
        }
        public GameObject gameObject {
            get { return transform.gameObject; }
        }

        public TaskLotteryRecoreItem (Transform t) {
            _itemTransform = t;
            Init ();
        }

        private void Init () {
            _avatar = new Avatar (transform.Find ("Avatar"));
            _name = transform.Find ("name_label").GetComponent<Text> ();
            _rewardIcon = transform.Find ("icon").GetComponent<Image> ();
        }

        public void BindData (TaskWoldLotteryRecoreItemData agr) {
            _avatar.BindData (agr.avatar, agr.gender, true, agr.vipLevel);
            _name.SetTextWithEllipsis (agr.name);
            // Stored before the load starts, so the callback only applies the sprite from the
            // latest bind of this reused row.
            _prizeImg = agr.prizeImg;

            LoadImageCache.LoadImage (agr.prizeImg, (s, url) => {
                //防止加载延时后图片被复用之后再设置成老的图片作为背景图片
                if (url == _prizeImg && _rewardIcon != null) {
                    _rewardIcon.sprite = s;
                }
            }, null);
        }
    }
}
