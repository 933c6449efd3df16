/*
 * Shows a ranked leaderboard for one game-type tab at a time, for either the showing period or the
 * last one, with paged loading, a reward banner and a countdown. OnShow requests the tab list.
 * Building the tabs switches on the toggle for currentRankType, whose handler requests the
 * activity status. ShowActivityInfoReward then fills the banner and countdown and requests the
 * first rank page. The rank list holds one extra row past the loaded entries, used as a loading
 * footer by PageLoadingTipsCtrl. currentRankType, rankActivityTimeType and _currPeriodId together
 * decide which tab and period every list request asks for.
 */
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using SimpleJSON;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UIRankActivity : UISingletonWindow<UIRankActivity>
    {
        public override string Bundle { get { return "Modules_Lobby/RankActivityModule/RankActivityPrefab/UIRankActivity"; } }
        public override WinType WinType { get { return WinType.UICommon; } }

        private Button _closeBtn;
        private Button _helpBtn;
        private Button _recordBtn;
        private Button _lastBtn;
        private Button _currentBtn;
        private LoopListView2 _loopListView;
        private LoopListView2 _tabLoopList;
        private ToggleGroup _toggleGroup;
        private PageLoadingTipsCtrl _loadingTipsCtrl;

        private UINetImage _rewardBanner;
        private Button _rewardBtn;
        private UIDownTimeLabel _refreshTime;
        private Text _lastDesc;
        private Text _rewardMoney;
        private Text _rewardTime;
        /// <summary>
        /// Wraps each rank row view in one RankActivityItem, keyed by the view's instance id, so a
        /// view the list hands back again reuses its wrapper instead of getting a new one.
        /// </summary>
        private Dictionary<int, RankActivityItem> _itemList = new Dictionary<int, RankActivityItem>();

        private GameObject _emptyNode;
        private RankActivityItem _myRank;
        private MiniLoading _miniLoading;
        private GameObject _redDot;
        /// <summary>
        /// Set from the open parameter or the first tab in OnShow, and from OnTabClick when a
        /// toggle turns on.
        /// </summary>
        public RankActivityType currentRankType = RankActivityType.Nineke;
        /// <summary>
        /// Reset to Today by OnShow, OnTabClick and OnClickCurrentBtn; only OnClickLastBtn sets
        /// Yesterday.
        /// </summary>
        public RankActivityTimeType rankActivityTimeType = RankActivityTimeType.Today;
        /// <summary>
        /// Period id sent with every rank list request; OnShow resets it to 0, then it takes
        /// showPeriodId or lastPeriodId.
        /// </summary>
        private int _currPeriodId;

        float _loadingTipItemHeight = 70f;

        protected override void OnStart()
        {
            base.OnStart();
            var content = transform.Find("content");
            _loopListView = content.Find("rankList").GetComponent<LoopListView2>();
            _tabLoopList = content.Find("tabList").GetComponent<LoopListView2>();
            _toggleGroup = content.Find("tabList").GetComponent<ToggleGroup>();
            _emptyNode = content.Find("emptyNode").gameObject;
            _helpBtn = content.Find("helpBtn").GetComponent<Button>();
            _recordBtn = content.Find("recordBtn").GetComponent<Button>();
            _lastBtn = content.Find("lastBtn").GetComponent<Button>();
            _currentBtn = content.Find("currentBtn").GetComponent<Button>();
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _redDot = content.Find("recordBtn/redDot").gameObject;
            // The player's own row uses the same row class as list entries and stays hidden until
            // ShowMyRankInfo finds a uid.
            _myRank = new RankActivityItem(content.Find("myRank"));
            _myRank.Hide();
            _rewardBanner = new UINetImage(content.Find("reward/icon").GetComponent<Image>(), false);
            _rewardBtn = content.Find("reward/icon").GetComponent<Button>();
            _refreshTime = content.Find("reward/refreshTime").GetComponent<UIDownTimeLabel>();
            _lastDesc = content.Find("reward/lastDesc").GetComponent<Text>();
            _rewardMoney = content.Find("reward/rewardMoney").GetComponent<Text>();
            // Both lists start with no rows; their counts are set once tab and rank data arrive,
            // and the delegates build each row on demand.
            _tabLoopList.InitListView(0, OnGetTabItemByIndex);
            _loopListView.InitListView(0, OnGetRankItemByIndex);
            // The drag callbacks pass the loaded entry count to the footer controller, which was
            // given LoadMoreData as its load callback.
            _loopListView.mOnDragingAction = OnDraging;
            _loopListView.mOnEndDragAction = OnEndDrag;
            _loadingTipsCtrl = new PageLoadingTipsCtrl(_loopListView, _loadingTipItemHeight, LoadMoreData);

            _helpBtn.onClick.AddListener(OnClickHelpBtn);
            _recordBtn.onClick.AddListener(OnClickRecordBtn);
            _lastBtn.onClick.AddListener(OnClickLastBtn);
            _currentBtn.onClick.AddListener(OnClickCurrentBtn);
            _rewardBtn.onClick.AddListener(OnClickRewardBtn);
            _closeBtn.onClick.AddListener(Close);

            var mini = content.Find("MiniLoading");
            _miniLoading = new MiniLoading(mini);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // Keeps the record button's red dot in step with lobby red dot refreshes;
            // RemoveEventListeners drops the same handler.
            EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyRedDots", ShowRedDot);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyRedDots", ShowRedDot);
        }
        protected override void OnShow()
        {
            base.OnShow();
            // Each opening starts in Today mode with period 0; ShowActivityInfoReward fills in the
            // real period id later.
            _currPeriodId = 0;
            rankActivityTimeType = RankActivityTimeType.Today;
            ShowLoading();
            RankActivityInfo.ReqRankTabs(() =>
            {
                var tabs = RankActivityInfo.GetRankActivityTab();
                if (tabs.Count > 0)
                {
                    // An open parameter picks the starting tab; without one the first tab in the
                    // returned list is used, and with no tabs the window closes.
                    currentRankType = param != null ? (RankActivityType)param : (RankActivityType)tabs[0].gameType;
                    // Switch-off is allowed only while the tabs are rebuilt, so RefreshTabItem can
                    // set every toggle off without the group forcing the lit one back on. It is
                    // disabled again afterwards so that one tab stays selected.
                    _toggleGroup.allowSwitchOff = true;
                    _tabLoopList.SetListItemCount(tabs.Count, false);
                    _tabLoopList.RefreshAllShownItem();
                    _toggleGroup.allowSwitchOff = false;
                }
                else
                {
                    Close();
                }
            }, null);
            ShowRedDot();
        }

        /// <summary>
        /// The optional argument lets the same method serve as the EventCenter handler and as a
        /// direct call; the dot follows the lobby's "integralRank" red dot value.
        /// </summary>
        private void ShowRedDot(object data = null)
        {
            _redDot.gameObject.SetActive(LobbyMgr.Instance.GetLobbyRedDotValue("integralRank"));
        }

        void StopLoading()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }

        void ShowLoading()
        {
            if (_miniLoading != null)
            {
                _miniLoading.DelayShowLoading(0.5f);
            }
        }

        /// <summary>
        /// Reloads from page one for currentRankType and _currPeriodId. The view is emptied and
        /// scrolled to the top before the cached rank data is cleared, so no row is built from old
        /// entries while the request is pending. The second callback only stops the loading
        /// animation.
        /// </summary>
        void ReqFirstPageData()
        {
            ShowLoading();
            _loopListView.SetListItemCount(0, false);
            _loopListView.MovePanelToItemIndex(0, 0);
            RankActivityInfo.ClearAllRankData();
            RankActivityInfo.ReqRankList(currentRankType, _currPeriodId, GetRankListFirstPageCallback, () =>
            {
                _miniLoading.StopLoadingAnim();
            });
        }

        void ReqActivityInfo()
        {
            RankActivityInfo.ReqActivityStatus(currentRankType, ShowActivityInfoReward, null);
        }

        void ShowMyRankInfo()
        {
            var myRank = RankActivityInfo.GetMyRankData();
            // The row is hidden when the returned data has no uid.
            if (!string.IsNullOrEmpty(myRank.uid))
            {
                _myRank.Show(myRank, true);
            }
            else
            {
                _myRank.Hide();
            }
        }

        void GetRankListFirstPageCallback()
        {
            StopLoading();
            var list = RankActivityInfo.GetRankList();
            // One row more than the loaded entries: with 20 entries the count is 21 and index 20
            // becomes the loading footer. The empty placeholder appears only when no entries came
            // back.
            _loopListView.SetListItemCount(list.Count + 1, false);
            _loopListView.RefreshAllShownItem();
            ShowMyRankInfo();
            _emptyNode.SetActive(list.Count == 0);
        }

        LoopListViewItem2 OnGetTabItemByIndex(LoopListView2 listView, int index)
        {
            List<RankActivityTab> list = RankActivityInfo.GetRankActivityTab();
            if (index < 0 || index >= list.Count)
            {
                return null;
            }

            var tab = list[index];
            if (tab == null)
            {
                return null;
            }
            LoopListViewItem2 item = listView.NewListViewItem("TabItem");
            RefreshTabItem(item.transform, tab);
            return item;
        }

        void RefreshTabItem(Transform tab, RankActivityTab itemData)
        {
            var type = (RankActivityType)itemData.gameType;
            var toggle = tab.GetComponent<Toggle>();
            toggle.transform.Find("unCheckText").GetComponent<Text>().text = Language.GetText("RankActivity.tabName_" + itemData.gameType);
            toggle.transform.Find("checkText").GetComponent<Text>().text = Language.GetText("RankActivity.tabName_" + itemData.gameType);
            // Old listeners are cleared first because the same view can pass through here more
            // than once and would otherwise call OnTabClick once per earlier refresh.
            toggle.onValueChanged.RemoveAllListeners();
            toggle.group = _toggleGroup;
            toggle.onValueChanged.AddListener(
                                  (bool isOn) => {
                                      OnTabClick(type, isOn, toggle);
                                  });
            // Setting false first makes the next assignment a real change for the current tab.
            // onValueChanged then fires and OnTabClick requests its activity info, even if the
            // toggle was already on; other tabs stay off.
            toggle.isOn = false;
            toggle.isOn = type == currentRankType;
            SetToggleLabel(toggle);
        }

        void SetToggleLabel(Toggle toggle)
        {
            if (toggle == null) return;
            toggle.transform.Find("unCheckText").gameObject.SetActive(!toggle.isOn);
            toggle.transform.Find("checkText").gameObject.SetActive(toggle.isOn);
        }

        /// <summary>
        /// Only a toggle turning on changes the tab, resets to Today and requests activity info; a
        /// toggle turning off just swaps its label.
        /// </summary>
        void OnTabClick(RankActivityType type, bool isOn, Toggle toggle)
        {
            if (isOn)
            {
                currentRankType = type;
                rankActivityTimeType = RankActivityTimeType.Today;
                ReqActivityInfo();
            }
            SetToggleLabel(toggle);
        }

        LoopListViewItem2 OnGetRankItemByIndex(LoopListView2 listView, int index)
        {
            // Rows are bounded by totalCount first, so the footer at index list.Count is built
            // only while totalCount is above the loaded count. For example, totalCount 50 with 20
            // loaded makes index 20 the footer, while totalCount 20 with 20 loaded returns null
            // for it.
            if (index < 0 || index >= RankActivityInfo.totalCount)
            {
                return null;
            }

            var list = RankActivityInfo.GetRankList();
            LoopListViewItem2 item = null;
            if (index == list.Count)
            {
                item = listView.NewListViewItem("PageLoadingItem");
                _loadingTipsCtrl.UpdateLoadingTip(item);
                return item;
            }

            if (index < 0 || index >= list.Count)
            {
                return null;
            }

            var itemData = list[index];
            if (itemData == null)
            {
                return null;
            }

            item = listView.NewListViewItem("RankItem");
            RankActivityItem ScriptComponent = null;
            int id = item.GetInstanceID();
            if (_itemList.ContainsKey(id)) {
                ScriptComponent = _itemList[id];
            } else {
                ScriptComponent = new RankActivityItem(item.transform);
                _itemList.Add(id, ScriptComponent);
            }
            // false marks a normal list row; the player's own row passes true.
            ScriptComponent.Show(itemData, false);
            return item;
        }

        void OnDraging()
        {
            var list = RankActivityInfo.GetRankList();
            _loadingTipsCtrl.OnDraging(list.Count);
        }

        void OnEndDrag()
        {
            var list = RankActivityInfo.GetRankList();
            _loadingTipsCtrl.OnEndDrag(list.Count);
        }

        void LoadMoreData()
        {
            // Asks for the page after the one the loaded entries fill, e.g. a
            // GetCurrentByListCount result of 2 requests page 3. OnDataSourceLoadMoreFinished is
            // passed as both callbacks, so it runs whichever one ReqRankList calls.
            RankActivityInfo.currentPage = RankActivityInfo.GetCurrentByListCount() + 1;
            RankActivityInfo.ReqRankList(currentRankType, _currPeriodId, OnDataSourceLoadMoreFinished, OnDataSourceLoadMoreFinished);
        }

        void OnDataSourceLoadMoreFinished()
        {
            var list = RankActivityInfo.GetRankList();
            // When the list shows no rows the result is not applied, and the footer state and row
            // count stay as they are.
            if (_loopListView.ShownItemCount == 0)
            {
                return;
            }
            _loadingTipsCtrl.OnDataSourceLoadMoreFinished();
            _loopListView.SetListItemCount(list.Count + 1, false);
            _loopListView.RefreshAllShownItem();
        }

        void ShowActivityInfoReward()
        {
            var info = RankActivityInfo.GetActivityInfo(currentRankType);
            // The period id is taken from the status before the first page request, so this path
            // always reloads the showing period.
            _currPeriodId = info.showPeriodId;
            ReqFirstPageData();
            _rewardBanner.gameObject.SetActive(false);
            _rewardBanner.ShowImage(info.bannerImg);
            // The countdown targets the rest of the running period, or the time until the next
            // period when the activity is not running.
            long time = info.currentPeriodRestTime;
            if (!info.running)
            {
                time = info.nextPeriodTime;
            }
            if (rankActivityTimeType == RankActivityTimeType.Today)
            {
                _refreshTime.gameObject.SetActive(true);
                if (time > 0)
                {
                    // When the countdown ends, both the page and the activity status are requested
                    // again, and the status callback runs this method once more.
                    _refreshTime.StartDownTime(time, Language.GetText("RankActivity.refreshTime"), () =>
                   {
                       ReqFirstPageData();
                       ReqActivityInfo();
                   });
                }
            }
            _lastDesc.text = Language.GetText("RankActivity.lastDesc");
            // A stopped activity with no next period time shows a fixed end text instead of a
            // countdown.
            if (!info.running && time == 0)
            {
                _refreshTime.StopAllCoroutines();
                _refreshTime.SetText("the end");
            }
            SetRankTimeType();
            // Runs after SetRankTimeType, so hiding the last-period button overrides its Today
            // visibility when no last period exists.
            if (info.lastPeriodId == 0)
            {
                _lastBtn.gameObject.SetActive(false);
            }
        }

        void OnClickHelpBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UISingletonWindow<UIRankActivityRule>.Instance.Open();
        }

        void OnClickRecordBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UISingletonWindow<UITaskLotteryRewardRecore>.Instance.Open(LotteryType.RankActivity);
        }

        void SetRankTimeType()
        {
            // Today shows the last-period button and the countdown; Yesterday shows the
            // current-period button and the last-period description.
            _lastBtn.gameObject.SetActive(rankActivityTimeType == RankActivityTimeType.Today);
            _currentBtn.gameObject.SetActive(rankActivityTimeType == RankActivityTimeType.Yesterday);
            _refreshTime.gameObject.SetActive(rankActivityTimeType == RankActivityTimeType.Today);
            _lastDesc.gameObject.SetActive(rankActivityTimeType == RankActivityTimeType.Yesterday);
        }

        void OnClickLastBtn()
        {
            var info = RankActivityInfo.GetActivityInfo(currentRankType);
            // Does nothing when no last period exists. The switch reloads only the list; the
            // banner and activity info stay from the showing period.
            if (info.lastPeriodId == 0)
            {
                return;
            }
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            _currPeriodId = info.lastPeriodId;
            rankActivityTimeType = RankActivityTimeType.Yesterday;
            SetRankTimeType();
            ReqFirstPageData();
        }

        void OnClickCurrentBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // Unlike the last-period switch, this requests the activity status again, and its
            // callback reloads the list with showPeriodId.
            var info = RankActivityInfo.GetActivityInfo(currentRankType);
            _currPeriodId = info.showPeriodId;
            rankActivityTimeType = RankActivityTimeType.Today;
            SetRankTimeType();
            ReqActivityInfo();
        }

        void OnClickRewardBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            var info = RankActivityInfo.GetActivityInfo(currentRankType);
            // The reward window opens only when the status holds at least one reward config entry.
            if (info.rewardConfig != null && info.rewardConfig.Count > 0)
            {
                UISingletonWindow<UIRankActivityRewardList>.Instance.Open(info.rewardConfig);
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            StopLoading();
        }
    }
}
