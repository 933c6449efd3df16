/*
 * Shows a promoter's contributor list: one row per contributor with ID, name, bind date, last
 * login date and chip/foca amounts, in a paged, endlessly scrolling list with a search box and an
 * invite shortcut. PromoterContributionRankPanel asks the PromoterCenterInfo singleton for a page,
 * and every reply, whether a page load or a uid search, comes back through
 * RequestContributionRankSueec. That callback re-reads the full cached list from the singleton and
 * resizes the LoopListView2. The list view then calls OnGetContributionRankItemByIndex for each
 * visible slot, which wraps the slot in a PromoterContributionRankItem and binds one data entry.
 * The current page number is kept in the static PromoterCenterInfo.s_contributionRankCurrentPage,
 * which OnShow resets and the load-more path advances.
 */
using System.Collections;
using System.Collections.Generic;
using SuperScrollView;
using DummyWorld;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// Lightweight wrapper around one list slot's transform; it looks up its labels once and is
    /// then filled by BindData.
    /// </summary>
    public class PromoterContributionRankItem
    {
        protected          Transform _itemTransform = null;
        public Transform transform{get{return _itemTransform;} set{_itemTransform = value;}}
        
        private            Text      _idLabel;
        private            Text      _nameLabel;
        private            Text      _bindTimeLabel;
        private            Text      _loginTimeLabel;
        private            Text      _chipsLabel;
        private            Text      _focaLabel;
        private GameObject _focaNode;
        public GameObject gameObject { get { return transform.gameObject; }  }

        /// <summary>
        /// Handle of the pending end-of-frame name update, kept so a later BindData can cancel it.
        /// </summary>
        private Coroutine _handle = null;
        
        /// <summary>
        /// Child paths must match the row prefab exactly, since a missing node makes Find return
        /// null and the GetComponent call throw.
        /// </summary>
        public PromoterContributionRankItem(Transform tr)
        {
            _itemTransform = tr;

            _idLabel = transform.Find("content_node/id_node/id_label").GetComponent<Text>();
            _nameLabel = transform.Find("content_node/name_node/name_label").GetComponent<Text>();
            _bindTimeLabel = transform.Find("content_node/bind_time_node/bind_time_label").GetComponent<Text>();
            _loginTimeLabel = transform.Find("content_node/login_time_node/login_time_label").GetComponent<Text>();
            _chipsLabel = transform.Find("content_node/chips_node/chips_label").GetComponent<Text>();
            _focaLabel = transform.Find("content_node/foca_node/foca_label").GetComponent<Text>();
            _focaNode = transform.Find("content_node/foca_node").gameObject;
            // Foca column visibility is fixed here at construction from the lobby setting;
            // BindData does not re-check it.
            _focaNode.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
        }
        
        /// <summary>
        /// Fills the row from one entry; the name label is written only after the current frame
        /// ends, through DelayFunc.
        /// </summary>
        public void BindData(PromoterContributionRankItemData agr)
        {
            gameObject.SetActive(true);
            _idLabel.text = agr.uid;
            _bindTimeLabel.text = agr.bindTime.ConvertTimestampToStr("dd/MM/yyyy");
            _loginTimeLabel.text = agr.lastLoginTime.ConvertTimestampToStr("dd/MM/yyyy");
            // With no reward data the chip and foca labels keep whatever text they had before.
            if (agr.GetRewardDatas() != null)
            {
                long chip = agr.GetRewardDatas().GetRewardCountByType(RewardItemType.chips);
                long foca = agr.GetRewardDatas().GetRewardCountByType(RewardItemType.foca);
                // Values below 10000 use FormatThousands, larger ones FormatBigInt; for example
                // 9999 goes through FormatThousands and 10000 through FormatBigInt.
                _chipsLabel.text = chip < 10000 ? (chip.FormatThousands().ToString()) : (chip.FormatBigInt().ToString());
                _focaLabel.text = foca < 10000 ? (foca.FormatThousands().ToString()) : (foca.FormatBigInt().ToString());
            }
            
            // Cancels a name update still pending from an earlier BindData on this same wrapper,
            // so an old name cannot overwrite the new one.
            StopDelay();
            // The closure captures agr, so the name shown is the one from this call even though it
            // is set a frame later.
            _handle = CoroutineProxy.Start(DelayFunc(delegate ()
            {
                CustomExtensions.SetTextWithEllipsis(_nameLabel, agr.name);
            }));
        }

        /// <summary>
        /// Waits for the end of the current frame, then runs the callback once if one was given.
        /// </summary>
        private IEnumerator DelayFunc(System.Action succeCallback = null)
        {
            yield return (DummyWorld.Yielders.EndOfFrame);
             succeCallback?.Invoke();
        }
 
        //打断
        private void StopDelay()
        {
            if (_handle != null)
            {
                CoroutineProxy.Stop(_handle);
                _handle = null;
            }
        } 
    }
    
    
    /// <summary>
    /// Contributor list panel; OnStart wires the widgets once and OnShow reloads page 1 every time
    /// the panel opens.
    /// </summary>
    public class PromoterContributionRankPanel : UIPanel
    {
        private LoopListView2                          _scrollList;
        private float                                  _loadingTipItemHeight     = 70;
        /// <summary>
        /// Reference to the singleton's cached list, refreshed on every reply and drag event, and
        /// used for the row count and index lookups.
        /// </summary>
        private List<PromoterContributionRankItemData> _contributionRankDataList = null;
        private PageLoadingTipsCtrl                    _scrllTipsCtrl            = null;
        
        private GameObject                             _topTitleNode             = null;
        private GameObject                             _notDataNode              = null;
        private GameObject _focaNode;
        private Text                                   _userCountLabel           = null;
        private InputField                             _inputField               = null;
        private Button                                 _searchBtn                = null;
        private Button                                 _inviteBtn                = null;

        private MiniLoading                     _miniLoading              = null;
        
        public PromoterContributionRankPanel(GameObject go, Transform parent) : base(go, parent)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
            _scrollList = transform.Find("scroll_list").GetComponent<LoopListView2>();
            _userCountLabel = transform.Find("user_count_label").GetComponent<Text>();
            _inputField = transform.Find("InputField").GetComponent<InputField>();
            _topTitleNode = transform.Find("top_node").gameObject;
            _notDataNode = transform.Find("not_data_label").gameObject;
            _inviteBtn = transform.Find("not_data_label/invite_btn").GetComponent<Button>();
            _searchBtn = transform.Find("search_btn").GetComponent<Button>();
            _focaNode = transform.Find("top_node/foca_node").gameObject;
            // Starts with zero items; rows appear only after the first reply sets the count.
            _scrollList.InitListView(0, OnGetContributionRankItemByIndex);
            _scrollList.mOnDragingAction = OnContributionRankListDraging;
            _scrollList.mOnEndDragAction = OnContributionRankListEndDrag;
            // The tips controller gets the list, the height of the loading row and the load-more
            // callback it may trigger from the drag handlers.
            _scrllTipsCtrl = new PageLoadingTipsCtrl(_scrollList, _loadingTipItemHeight, ContributionRankListLoadMoreData);
            
            _searchBtn.onClick.AddListener(OnSearchClick);
            _inviteBtn.onClick.AddListener(OnInviteClick);
        }
        
        protected override void OnShow()
        {
            base.OnShow();
            _focaNode.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
            if (_miniLoading != null) _miniLoading.PlayLoadingAnim();
            // Resets the shared page counter so each opening starts from the first page.
            PromoterCenterInfo.s_contributionRankCurrentPage = 1;
            Singleton<PromoterCenterInfo>.Instance.RequestContributionRankData(PromoterCenterInfo.s_contributionRankCurrentPage, RequestContributionRankSueec, null);
        }

        /// <summary>
        /// Shared reply handler for page loads and uid searches; apart from the user count taken
        /// from agr.person, it rebuilds from the singleton's list rather than from agr.list.
        /// </summary>
        private void RequestContributionRankSueec(PromoterContributionRankData agr)
        {
            // The search box is cleared after every reply, including the reply to a search.
            _inputField.text = "";
            if (_miniLoading != null) _miniLoading.StopLoadingAnim();
            _userCountLabel.text = agr.person.ToString();
            _contributionRankDataList = Singleton<PromoterCenterInfo>.Instance.GetContributionRankList();
            // The header and the empty-state node are mutually exclusive: exactly one is active,
            // depending on whether any rows exist.
            _topTitleNode.SetActive(_contributionRankDataList.Count > 0);
            _notDataNode.SetActive(_contributionRankDataList.Count <= 0);
            // The tips controller is told the load finished before the list is resized, so the
            // loading row shows the finished state.
            _scrllTipsCtrl.OnDataSourceLoadMoreFinished();
            if (_contributionRankDataList.Count <= 0)
            {
                _scrollList.SetListItemCount(0, false);
                return;
            }
            // One extra slot is added for the loading row: with 20 entries the list holds 21
            // items, and index 20 becomes the "PageLoadingItem".
            _scrollList.SetListItemCount(_contributionRankDataList.Count+1, false);
            _scrollList.RefreshAllShownItem();
        }
        
        /// <summary>
        /// Both drag handlers re-read the list so the tips controller compares against the current
        /// row count.
        /// </summary>
        private void OnContributionRankListDraging()
        {
            _contributionRankDataList = Singleton<PromoterCenterInfo>.Instance.GetContributionRankList();
            _scrllTipsCtrl.OnDraging(_contributionRankDataList.Count);
        }
        private void OnContributionRankListEndDrag()
        {
            _contributionRankDataList = Singleton<PromoterCenterInfo>.Instance.GetContributionRankList();
            _scrllTipsCtrl.OnEndDrag(_contributionRankDataList.Count);
        }
        private void ContributionRankListLoadMoreData()
        {
            // The page requested is one more than the singleton's count; if that returns 2, page 3
            // is requested and its reply goes through the same success handler.
            PromoterCenterInfo.s_contributionRankCurrentPage = (Singleton<PromoterCenterInfo>.Instance.GetContributionRankByListCount() + 1);
            Singleton<PromoterCenterInfo>.Instance.RequestContributionRankData(PromoterCenterInfo.s_contributionRankCurrentPage,RequestContributionRankSueec, null);
        }
        
        /// <summary>
        /// Maps a list index to a slot: index equal to the entry count gives the loading row, a
        /// valid index gives a bound contributor row, and anything else gives null.
        /// </summary>
        private LoopListViewItem2 OnGetContributionRankItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0)
            {
                return null;
            }
            LoopListViewItem2 item = null;
            if (index == _contributionRankDataList.Count)
            {
                item = listView.NewListViewItem("PageLoadingItem");
                _scrllTipsCtrl.UpdateLoadingTip(item);
                return item;
            }
            if (index < 0 || !(index < _contributionRankDataList.Count))
                return null;
            var data = _contributionRankDataList[index];
            if (data == null) {
                return null;
            }
            item = listView.NewListViewItem("PromoterContributionRankItem");
            // A fresh wrapper is built for every returned slot, so each wrapper's pending-update
            // handle covers only its own binding.
            PromoterContributionRankItem itemScript = new PromoterContributionRankItem(item.transform);
            itemScript.BindData(data);
            return item;
        }
        
        /// <summary>
        /// An empty box shows a prompt tip, an empty list shows a failure tip, and only otherwise
        /// is a uid search sent.
        /// </summary>
        private void OnSearchClick()
        {
            string uid = _inputField.text;
            if (string.IsNullOrEmpty(uid))
            {
                UITopTip.Show(Language.GetText("Donate.SearchPlacehold", true), null, 2);
            }
            else
            {
                // Searching is refused while no contributor rows are loaded.
                if (_contributionRankDataList == null || _contributionRankDataList.Count <= 0)
                {
                    UITopTip.Show(Language.GetText("Promoter.contributionSearchFail", true), null, 2);
                }
                else
                    Singleton<PromoterCenterInfo>.Instance.RequestSearchContributionByUid(_inputField.text, RequestContributionRankSueec, null);
            }

        }
        
        /// <summary>
        /// Raises the event that opens the invite view, then closes the earnings window if it is
        /// open.
        /// </summary>
        private void OnInviteClick()
        {
            EventCenter.Invoke("LobbyEventNames.EvtOpenPromoterInviteView", null);
            if (UISingletonWindow<UIPromoterEarning>.Instance.IsOpened)
            {
                UISingletonWindow<UIPromoterEarning>.Instance.Close();
            }
        }
        
        /// <summary>
        /// Stops the spinner in case the panel closes before a reply arrives.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            if (_miniLoading != null) _miniLoading.StopLoadingAnim();
        }
    }
}
