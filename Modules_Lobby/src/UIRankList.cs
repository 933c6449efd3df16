/*
 * Runs the ranking window. Three toggles choose a RankType; each switch clears the non-Yesterday
 * caches and requests the first page through RankListInfo. The loop list view then builds rows on
 * demand from the cached list. The view is given one extra slot past the loaded entries, which
 * becomes a loading item, and PageLoadingTipsCtrl watches drags and calls LoadMoreData to fetch
 * the next page. currentRankType is also read by RankListInfo to drop replies for tabs no longer
 * shown. A Spine intro animation plays on open and reveals the close button when it signals.
 */
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using SuperScrollView;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UIRankList : UISingletonWindow<UIRankList>
    {

        /// <summary>
        /// Row controllers keyed by the instance ID of the pooled list item, so each reused view
        /// keeps one RankItem.
        /// </summary>
        private Dictionary<int, RankItem> _itemList = new Dictionary<int, RankItem>();
        private Button _closeBtn;
        private LoopListView2 _loopListView;
        private Toggle _todayTab;
        private Toggle _yesterdayTab;
        private Toggle _wealthTab;
        private PageLoadingTipsCtrl _loadingTipsCtrl;
        private SkeletonGraphic _bgAnim;
        private Transform _titlesNode;
        private Transform _selfInfoNode;
        private Text _rankRewardTitle;
        private Text _winChipsTitle;
        private Avatar _myAvatar;
        private Text _myRank;
        private Text _myRankList;
        private Text _myWinChipsValue;
        private Button _helpBtn;
        private MiniLoading _miniLoading;

        /// <summary>
        /// Height handed to PageLoadingTipsCtrl for the loading row.
        /// </summary>
        private float _loadingTipItemHeight = 70;
        /// <summary>
        /// An own rank above this value shows the not-on-list text.
        /// </summary>
        private int MAX_RANK_LIST_COUNT = 100;
        /// <summary>
        /// Local X of the reward title on the wealth tab and on the other tabs.
        /// </summary>
        private float _wealthTitleX = 303.2f;
        private float _normalTitleX = 329;
        public override string Bundle
        {
            get
            {
                return "Modules_Lobby/RankListModule/RankListPrefab/UIRankList";
            }
        }
        public override WinType WinType { get { return WinType.Interupt; } }

        protected override void OnStart()
        {
            base.OnStart();
            var contentRoot = transform.Find("content");
            _loopListView = contentRoot.Find("infos/rankList").GetComponent<LoopListView2>();
            _todayTab = contentRoot.Find("tabs/todayTab").GetComponent<Toggle>();
            _yesterdayTab = contentRoot.Find("tabs/yesterdayTab").GetComponent<Toggle>();
            _wealthTab = contentRoot.Find("tabs/wealthTab").GetComponent<Toggle>();
            _closeBtn = contentRoot.Find("closeBtn").GetComponent<Button>();
            _bgAnim = contentRoot.Find("bgAnim").GetComponent<SkeletonGraphic>();
            _bgAnim.Initialize(false);
            _titlesNode = contentRoot.Find("infos/titles");
            _rankRewardTitle = _titlesNode.Find("rankRewardTitle").GetComponent<Text>();
            _winChipsTitle = _titlesNode.Find("winChipsTitle").GetComponent<Text>();
            var _MiniLoading = contentRoot.Find("MiniLoading");
            _miniLoading = new MiniLoading(_MiniLoading);

            _selfInfoNode = contentRoot.Find("selfInfo");
            var avatarTransform = _selfInfoNode.Find("Avatar");
            _myAvatar = new Avatar(avatarTransform);

            _myRank = _selfInfoNode.Find("myRank").GetComponent<Text>();
            _myRankList = _selfInfoNode.Find("myRankList").GetComponent<Text>();
            _myWinChipsValue = _selfInfoNode.Find("myWinChips/myWinChipsValue").GetComponent<Text>();
            _helpBtn = _selfInfoNode.Find("helpBtn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(Close);
            // The list starts empty; rows are added once the first page arrives.
            _loopListView.InitListView(0, OnGetRankItemByIndex);
            _loopListView.mOnDragingAction = OnDraging;
            _loopListView.mOnEndDragAction = OnEndDrag;
            _loadingTipsCtrl = new PageLoadingTipsCtrl(_loopListView, _loadingTipItemHeight, LoadMoreData);

            _todayTab.onValueChanged.AddListener(isOn =>
            {
                OnClickToggle(_todayTab, isOn, RankType.Today);
            });
            _yesterdayTab.onValueChanged.AddListener(isOn =>
            {
                OnClickToggle(_yesterdayTab, isOn, RankType.Yesterday);
            });
            _wealthTab.onValueChanged.AddListener(isOn =>
            {
                OnClickToggle(_wealthTab, isOn, RankType.WealthTab);
            });

            _helpBtn.onClick.AddListener(OnClickHelpBtn);
            _bgAnim.AnimationState.Event += AnimEvent;
            _todayTab.GetComponent<EventListener>().mOnPointerDownHandler = OnTabClick;
            _yesterdayTab.GetComponent<EventListener>().mOnPointerDownHandler = OnTabClick;
            _wealthTab.GetComponent<EventListener>().mOnPointerDownHandler = OnTabClick;
        }
        private void OnTabClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
        }
        /// <summary>
        /// None means no tab has been chosen yet. OnClickToggle ignores a click on the tab that is
        /// already current.
        /// </summary>
        public RankType currentRankType = RankType.None;
        protected override void OnShow()
        {
            base.OnShow();
            // Resetting to None and toggling the wealth tab off then on forces OnClickToggle to
            // run on every open. This holds even when that tab was already on, so the wealth list
            // is refetched.
            currentRankType = RankType.None;
            _wealthTab.isOn = false;
            _wealthTab.isOn = true;
            // The close button stays hidden until the intro animation sends its complete or next
            // event.
            _closeBtn.gameObject.SetActive(false);
            _bgAnim.AnimationState.ClearTracks();
            _bgAnim.Skeleton.SetToSetupPose();
            _bgAnim.AnimationState.SetAnimation(0, "play1", false);
            // A champion reward not yet claimed shows its notice once the rankings are seen.
            RankListInfo.RankIsHasReward(reward => UIRankRewardNotif.PendingShow());
        }

        private void ReqFirstPageData()
        {
            // Empties the view, scrolls to the top and parks the titles to the right at x 900
            // before clearing cached pages, so old rows never show under the new tab. On failure,
            // only the loading animation stops.
            _miniLoading.DelayShowLoading();
            _loopListView.SetListItemCount(0, false);
            _loopListView.MovePanelToItemIndex(0,0);
            _titlesNode.localPosition = new Vector3(900, _titlesNode.localPosition.y);
            RankListInfo.ClearAllRankData();
            RankListInfo.ReqRankListFirstPage(currentRankType,GetRankListFirstPageCallback,
                () =>
                {
                   _miniLoading.StopLoadingAnim();
                });
        }
        void AnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            // The intro sends named Spine events: complete reveals the close button, and next
            // switches to the looping play2 animation.
            if ("complete".Equals(e.Data.Name))
            {
                _closeBtn.gameObject.SetActive(true);
            }
            else if ("next".Equals(e.Data.Name))
            {
                OnAnimComplete(trackEntry);
            }
        }
        void OnAnimComplete(Spine.TrackEntry trackEntry)
        {
            _bgAnim.AnimationState.SetAnimation(0, "play2", true);
            _closeBtn.gameObject.SetActive(true);
        }
        private void GetRankListFirstPageCallback()
        {

            // Sets the item count to the loaded entries plus one loading slot. It hides the
            // own-rank panel for Yesterday and the help button outside Today. Titles and list then
            // slide in from x 900 over half a second.
            _miniLoading.StopLoadingAnim();
            var list = RankListInfo.GetRankList(currentRankType);
            _loopListView.SetListItemCount(list.Count + 1, false);
            _loopListView.RefreshAllShownItem();
            _selfInfoNode.gameObject.SetActive(currentRankType != RankType.Yesterday);
            _helpBtn.gameObject.SetActive(currentRankType == RankType.Today);

            ShowMyRankInfo();

            _titlesNode.localPosition = new Vector3(900, _titlesNode.localPosition.y);
            _titlesNode.DOLocalMoveX(-6, .5f);

            _loopListView.transform.localPosition = new Vector3(900, _loopListView.transform.localPosition.y);
            _loopListView.transform.DOLocalMoveX(0, .5f);
        }

        private void ShowMyRankInfo()
        {
            // The display rank is the stored zero-based rank plus one. A stored -1 gives 0 and
            // shows 1000+; ranks 1 to 100 use the on-list text and anything else the not-on-list
            // text.
            var myRankData = RankListInfo.GetMyRankData(currentRankType);
            var rankNo = myRankData.rankNo + 1;
            var rankNoStr = rankNo > 0 ? rankNo + "" : "1000+";
            rankNoStr = "<size=24><color=#FFFFFF>" + rankNoStr + "</color></size>";
            string rankNoStr1 = rankNo > 0 && rankNo <= MAX_RANK_LIST_COUNT ? Language.GetText("RankList.myRankList",rankNo) : Language.GetText("RankList.notOnRankList",true);

            _myRank.text = Language.GetText("RankList.myRank", rankNoStr);
            var winChips = myRankData.chips;
            _myWinChipsValue.text = NumUtils.ToBigInt(winChips, 2);
            _myRankList.text = rankNoStr1;
            _myAvatar.BindData(myRankData.pic, myRankData.gender, true, myRankData.vipLevel);
        }
        /// <summary>
        /// 滑动条显示的item项目从index开始
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        LoopListViewItem2 OnGetRankItemByIndex(LoopListView2 listView, int index)
        {
            // Slot indices run from 0 to the total count minus one. The slot right after the last
            // loaded entry becomes the loading item. Once a short page has set the total to the
            // list size, that slot is at or past the total and nothing is built, so the loading
            // row disappears. For example, with 24 entries and total 24, index 24 returns null.
            int totalCount = RankListInfo.GetRankTotalCount(currentRankType);
            if (index < 0 || index >= totalCount)
            {
                return null;
            }

            var list = RankListInfo.GetRankList(currentRankType);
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
            var dataSource = list[index];
            if (dataSource == null)
            {
                return null;
            }

            // Pooled items are reused, so the RankItem for an item is created once and rebound
            // with Show each time.
            item = listView.NewListViewItem("RankItem");
            RankItem rankItem = null;
            var id = item.GetInstanceID();
            if (_itemList.ContainsKey(id))
            {
                rankItem = _itemList[id];
            }
            else
            {
                rankItem = new RankItem(item.transform);
                _itemList.Add(id, rankItem);
            }
            rankItem.Show(dataSource, currentRankType);
            return item;

        }
        private void OnDraging()
        {
            // Both drag callbacks pass the current loaded count to the loading controller.
            var list = RankListInfo.GetRankList(currentRankType);
            _loadingTipsCtrl.OnDraging(list.Count);
        }

        private void OnEndDrag()
        {
            var list = RankListInfo.GetRankList(currentRankType);
            _loadingTipsCtrl.OnEndDrag(list.Count);
        }
        private void LoadMoreData()
        {
            // Derives the next page from what is cached rather than from currentPage. With 20
            // entries the last filled page is 1, so page 2 (ranks 20 to 29) is requested.
            RankListInfo.currentPage = RankListInfo.GetCurrentByListCount(currentRankType) + 1;
            // The same handler serves success and failure, so the loading row is reset either way.
            RankListInfo.ReqRankList(currentRankType,
                OnDataSourceLoadMoreFinished,
                OnDataSourceLoadMoreFinished);
        }

        void OnDataSourceLoadMoreFinished()
        {
            var list = RankListInfo.GetRankList(currentRankType);
            // Skips the refresh when the view shows no items.
            if (_loopListView.ShownItemCount == 0)
            {
                return;
            }
            _loadingTipsCtrl.OnDataSourceLoadMoreFinished();
            _loopListView.SetListItemCount(list.Count + 1, false);
            _loopListView.RefreshAllShownItem();
        }



        private void OnClickHelpBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UIRankListHelp.Instance.Open();
        }

        private void SetToggleLabel(Toggle toggle)
        {
            if (toggle == null) return;
            toggle.transform.Find("unCheckText").gameObject.SetActive(!toggle.isOn);
            toggle.transform.Find("checkText").gameObject.SetActive(toggle.isOn);
        }

        private void OnClickToggle(Toggle toggle, bool isOn, RankType type)
        {
            // Only a toggle turning on switches the tab, but both on and off update its label
            // pair. The title text is chosen by the enum's integer value, and the own-rank panel
            // stays hidden until the first page arrives.
            if (isOn)
            {
                if (type == currentRankType) return;
                _rankRewardTitle.text = Language.GetText("RankList.rankRewardTitle_" + (int)type);
                _selfInfoNode.gameObject.SetActive(false);
                currentRankType = type;
                ReqFirstPageData();
                _rankRewardTitle.transform.LocalPositionX(type == RankType.WealthTab ? _wealthTitleX : _normalTitleX);
                _winChipsTitle.gameObject.SetActive(type != RankType.WealthTab);
            }
            SetToggleLabel(toggle);
        }

        override protected void OnDestroy()
        {
            base.OnDestroy();
            _loadingTipsCtrl.Destory();
            // The cached RankItem controllers belong to the destroyed views, so the map is
            // replaced rather than reused.
            _itemList = new Dictionary<int, RankItem>();
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Stops the loading animation so it does not keep running after the window closes.
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }
    }
}
