/*
 * Shows promoter earnings records of the currently selected type in a paged, endlessly scrolling
 * list, with the summed reward for that type drawn above it. PromoterEachEarningPanel holds an
 * earnings type from 0 to 4 that the switch button cycles. That type goes into every request and
 * every read of the PromoterCenterInfo singleton's cached list. Each reply arrives in
 * RequestEachEarningSueec, which redraws the summary rewards and resizes the list. The list view
 * then builds PromoterEachEarningItem rows that render one record's date, time, source and reward
 * icons. The page number lives in the static PromoterCenterInfo.s_eachEarningCurrentPage, reset on
 * show and on switch.
 */
using System.Collections.Generic;
using SuperScrollView;
using DummyWorld;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// Wrapper around one earnings row's transform; it looks up its child nodes once and is filled
    /// by BindData.
    /// </summary>
    public class PromoterEachEarningItem
    {
        protected          Transform _itemTransform = null;
        public Transform transform{get{return _itemTransform;} set{_itemTransform = value;}}
        
        private            Text      _timeLabel;
        private            Text      _channel;
        private            Text      _dateLabel;
        
        private            GameObject      _rewardItemPrefab;
        private            Transform       _rewardNode;
        
        public GameObject gameObject { get { return transform.gameObject; }  }
        
        /// <summary>
        /// The row prefab must contain its own reward-item template under PrefabNode, which it
        /// clones into reward_node.
        /// </summary>
        public PromoterEachEarningItem(Transform tr)
        {
            _itemTransform = tr;

            _timeLabel = transform.Find("time_label").GetComponent<Text>();
            _dateLabel = transform.Find("date_label").GetComponent<Text>();
            _channel = transform.Find("channel_label").GetComponent<Text>();
            _rewardItemPrefab = transform.Find("PrefabNode/PromoterRewardItem").gameObject;
            _rewardNode = transform.Find("reward_node");
        }
        
        /// <summary>
        /// The same timestamp feeds the date label and the clock-time label through two different
        /// format strings.
        /// </summary>
        public void BindData(PromoterEachEarningItemData agr)
        {
            _dateLabel.text = agr.time.ConvertTimestampToStr("dd/MM/yyyy");
            _timeLabel.text = agr.time.ConvertTimestampToStr("HH:mm:ss");
            _channel.text = agr.source;
            // Old reward icons are cleared first so a reused slot doesn't keep icons from its
            // previous binding.
            _rewardNode.gameObject.RemoveAllChildren();
            if (agr.GetRewardDatas() == null) return;
            Singleton<PromoterCenterInfo>.Instance.CreateBindReward(agr.GetRewardDatas(),  _rewardNode, _rewardItemPrefab,false);
        }
    }
    
    
    /// <summary>
    /// Earnings panel; unlike the contribution panel, its reward summary is redrawn on every reply.
    /// </summary>
    public class PromoterEachEarningPanel : UIPanel
    {
        private LoopListView2                _scrollList;
        private float                        _loadingTipItemHeight = 70;
        private PageLoadingTipsCtrl          _scrllTipsCtrl        = null;
        private List<PromoterEachEarningItemData> _eachEarningDataList = null;
        private GameObject                   _rewardItemPrefab     = null;
        private GameObject                   _topTitleNode         = null;
        private GameObject                   _notDataNode          = null;
        private Transform                    _rewardNode           = null;
        private Button                       _switchBtn            = null;
        private Button                       _inviteBtn            = null;
        
        private MiniLoading                     _miniLoading              = null;

        /// <summary>
        /// Selected earnings type, cycled 0 to 4 by the switch button and reset to 0 on close.
        /// </summary>
        private int                          _currEarningType      = 0;

        public PromoterEachEarningPanel(GameObject go, Transform parent) : base(go, parent)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
            _scrollList = transform.Find("scroll_list").GetComponent<LoopListView2>();
            _rewardItemPrefab = transform.Find("PrefabNode/PromoterRewardItem").gameObject;
            _topTitleNode = transform.Find("top_node").gameObject;
            _notDataNode = transform.Find("not_data_label").gameObject;
            _switchBtn = transform.Find("top_node/switch_btn").GetComponent<Button>();
            _inviteBtn = _notDataNode.transform.Find("invite_btn").GetComponent<Button>();
            _rewardNode = transform.Find("reward_node");
            _scrollList.InitListView(0, OnGetEachEarningItemByIndex);
            _scrollList.mOnDragingAction = OnEarningListDraging;
            _scrollList.mOnEndDragAction = OnEarningListEndDrag;
            _scrllTipsCtrl = new PageLoadingTipsCtrl(_scrollList, _loadingTipItemHeight, EarningListLoadMoreData);
            
            _switchBtn.onClick.AddListener(OnSwitchClick);
            _inviteBtn.onClick.AddListener(OnInviteClick);
        }
        
        /// <summary>
        /// Each opening shows the spinner and reloads page 1 of the current type.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            if (_miniLoading != null) _miniLoading.PlayLoadingAnim();
            PromoterCenterInfo.s_eachEarningCurrentPage = 1;
            Singleton<PromoterCenterInfo>.Instance.RuquestEachEarningData(_currEarningType, PromoterCenterInfo.s_eachEarningCurrentPage, RequestEachEarningSueec, null);
        }

        /// <summary>
        /// Shared reply handler for first loads, type switches and load-more requests.
        /// </summary>
        private void RequestEachEarningSueec(PromoterEachEarningData agr)
        {
            if (_miniLoading != null) _miniLoading.StopLoadingAnim();
            // Clears the old summary icons before drawing the new ones so they don't pile up
            // across replies.
            _rewardNode.gameObject.RemoveAllChildren();
            RewardDatas rewards = agr.GetRewardDatas();
            // The summary uses the true flag while list rows pass false, so summary icons and row
            // icons are built differently.
            Singleton<PromoterCenterInfo>.Instance.CreateBindReward(rewards,  _rewardNode, _rewardItemPrefab, true);
            // The list is read for the current type, so after a switch only that type's records
            // are shown.
            _eachEarningDataList = Singleton<PromoterCenterInfo>.Instance.GetEachEarningListByType(_currEarningType);
            _notDataNode.SetActive(_eachEarningDataList.Count <= 0);
            _scrllTipsCtrl.OnDataSourceLoadMoreFinished();
            if (_eachEarningDataList.Count <= 0)
            {
                _scrollList.SetListItemCount(0, false);
                return;
            }
            // One extra slot for the loading row: with 15 records, index 15 is the loading row and
            // indices 0 to 14 are data rows.
            _scrollList.SetListItemCount(_eachEarningDataList.Count+1, false);
            _scrollList.RefreshAllShownItem();
        }
        
        private void OnEarningListDraging()
        {
            _eachEarningDataList = Singleton<PromoterCenterInfo>.Instance.GetEachEarningListByType(_currEarningType);
            _scrllTipsCtrl.OnDraging(_eachEarningDataList.Count);
        }
        private void OnEarningListEndDrag()
        {
            _eachEarningDataList = Singleton<PromoterCenterInfo>.Instance.GetEachEarningListByType(_currEarningType);
            _scrllTipsCtrl.OnEndDrag(_eachEarningDataList.Count);
        }
        /// <summary>
        /// Requests the next page of the current type, one more than the singleton's count for that
        /// type; a returned 3 asks for page 4.
        /// </summary>
        private void EarningListLoadMoreData()
        {
            PromoterCenterInfo.s_eachEarningCurrentPage = (Singleton<PromoterCenterInfo>.Instance.GetEachEarningCurrentByListCount(_currEarningType) + 1);
            Singleton<PromoterCenterInfo>.Instance.RuquestEachEarningData(_currEarningType, PromoterCenterInfo.s_eachEarningCurrentPage, RequestEachEarningSueec, null);
        }
        /// <summary>
        /// Index equal to the record count gives the loading row, a valid index gives a bound
        /// record, and anything else gives null.
        /// </summary>
        private LoopListViewItem2 OnGetEachEarningItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0)
            {
                return null;
            }
            LoopListViewItem2 item = null;
            if (index == _eachEarningDataList.Count)
            {
                item = listView.NewListViewItem("PageLoadingItem");
                _scrllTipsCtrl.UpdateLoadingTip(item);
                return item;
            }
            if (index < 0 || !(index < _eachEarningDataList.Count))
                return null;
            var data = _eachEarningDataList[index];
            if (data == null) {
                return null;
            }
            item = listView.NewListViewItem("PromoterEachEarningItem");
            PromoterEachEarningItem itemScript = new PromoterEachEarningItem(item.transform);
            itemScript.BindData(data);
            return item;
        }
        
        /// <summary>
        /// Advances the type, empties the list at once and requests page 1 of the new type.
        /// </summary>
        private void OnSwitchClick()
        {
            _currEarningType++;
            // Wraps after 4: type 4 becomes 5, which is reset to 0.
            _currEarningType = _currEarningType > 4 ? 0 : _currEarningType;
            // Emptying the list right away keeps the previous type's rows from showing until the
            // reply arrives.
            _scrollList.SetListItemCount(0,false);
            PromoterCenterInfo.s_eachEarningCurrentPage = 1;
            Singleton<PromoterCenterInfo>.Instance.RuquestEachEarningData(_currEarningType, PromoterCenterInfo.s_eachEarningCurrentPage, RequestEachEarningSueec, null);
        }

        private void OnInviteClick()
        {
            EventCenter.Invoke("LobbyEventNames.EvtOpenPromoterInviteView", null);
            if (UISingletonWindow<UIPromoterEarning>.Instance.IsOpened)
            {
                UISingletonWindow<UIPromoterEarning>.Instance.Close();
            }
        }
        
        protected override void OnClose()
        {
            base.OnClose();
            // Resetting the type means the next opening always starts with type 0.
            _currEarningType = 0;
            if (_miniLoading != null) _miniLoading.StopLoadingAnim();
        }
    }
}
