/*
 * Shows the player's VIP level, points progress and current privileges, plus a looping list of
 * level rewards not yet received. OnStart hides the info, current-level and reward sections, and
 * OnShow requests VIP data. Its success callback, ShowCurrentLevelInfo, reveals the sections,
 * fills them, then sets up the list and the first item to show. LateUpdate watches which list item
 * is snapped and stores its data in _curVipLevelPrivilegeData. It then updates the gift button
 * that OnClickGiftBtn reads to claim the reward. _needForceReq, set by failure, success and
 * UpdateData, decides whether the next show forces a new request.
 */
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using System;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
namespace Modules_Lobby
{
    public class VipPrivilegePanel : UIPanelExt
    {
        private Transform _infoNode;            //vip基本信息
        private Transform _currentLevelNode;    //vip当前等级特权
        private Transform _unreceiveNode;       //vip未领取奖励和特权        
        private VipIcon _vipIcon;
        private Text _nextLevelRemainTips;
        private Text _giftLevel;
        private Text _giftChips;
        private Text _vipPoints;
        private Slider _levelSlider;
        private GameObject _progressLight;
        private Text _currentVipTips;
        private Button _chargeNowBtn;
        private Button _giftBtn;
        private Button _previousBtn;
        private Button _nextBtn;
        private SkeletonGraphic _levelGiftAnim;
        private VipLevelPrivilegeItem _currentPrivilege;
        private MiniLoading _miniLoading;
        private LoopListView2 _unReceiveLoopList;
        /// <summary>
        /// Maps a pooled item's instance ID to its VipLevelPrivilegeItem wrapper, so recycled items
        /// keep their wrapper.
        /// </summary>
        private Dictionary<int, VipLevelPrivilegeItem> _itemList = new Dictionary<int, VipLevelPrivilegeItem>();
        /// <summary>
        /// Last snapped index that LateUpdate handled; resetting it to -1000 makes the next
        /// LateUpdate re-read the snapped privilege.
        /// </summary>
        private int _curSnapNearestItemIndex = -1000;
        /// <summary>
        /// True until a request succeeds, so the first show and any show after a failure or
        /// UpdateData force a fresh fetch.
        /// </summary>
        private bool _needForceReq = true;

        private VipLevelPrivilegeData _curVipLevelPrivilegeData;

        public VipPrivilegePanel(GameObject go, Transform parent) : base(go, parent)
        {

        }

        protected override void OnStart()
        {
            base.OnStart();
            _infoNode = transform.Find("info");
            _currentLevelNode = transform.Find("currentLevelNode");
            _unreceiveNode = transform.Find("nextLevelNode");
            // The three sections stay hidden until ShowCurrentLevelInfo has data to put in them.
            _infoNode.gameObject.SetActive(false);
            _currentLevelNode.gameObject.SetActive(false);
            _unreceiveNode.gameObject.SetActive(false);

            _nextLevelRemainTips = transform.Find("info/nextLevelRemainTips").GetComponent<Text>();
            _levelSlider = transform.Find("info/levelSlider").GetComponent<Slider>();
            _progressLight = transform.Find("info/levelSlider/Fill Area/Fill/progressLight").gameObject;
            _vipPoints = transform.Find("info/levelSlider/points").GetComponent<Text>();
            _vipIcon = new VipIcon(transform.Find("info/vipIcon"));
            _chargeNowBtn = transform.Find("info/chargeBtn").GetComponent<Button>();
            // The current-level node is wrapped as a privilege item too, with false where the list
            // items pass true.
            _currentPrivilege = new VipLevelPrivilegeItem(transform.Find("currentLevelNode"), false);
            _currentVipTips = transform.Find("currentLevelNode/notVipTips").GetComponent<Text>();

            var unReceiveTr = transform.Find("nextLevelNode");
            _unReceiveLoopList = unReceiveTr.Find("unReceiveList").GetComponent<LoopListView2>();
            _giftLevel = unReceiveTr.Find("giftBtn/vip").GetComponent<Text>();
            _giftChips = unReceiveTr.Find("giftBtn/boneFollower/bubble/chips").GetComponent<Text>();
            _levelGiftAnim = unReceiveTr.Find("giftBtn").GetComponent<SkeletonGraphic>();
            // Initialised here so its AnimationState exists before ShowGiftInfo sets animations on
            // it.
            _levelGiftAnim.Initialize(false);
            _giftBtn = unReceiveTr.Find("giftBtn").GetComponent<Button>();
            _previousBtn = unReceiveTr.Find("previousBtn").GetComponent<Button>();
            _nextBtn = unReceiveTr.Find("nextBtn").GetComponent<Button>();
            // A count of -1 makes the list unbounded, and OnGetLevelItemByIndex wraps negative and
            // large indices onto the privilege list.
            _unReceiveLoopList.InitListView(-1, OnGetLevelItemByIndex);

            _chargeNowBtn.onClick.AddListener(OnClickChargeNowBtn);
            _previousBtn.onClick.AddListener(OnClickPreviousBtn);
            _nextBtn.onClick.AddListener(OnClickNextBtn);
            _giftBtn.onClick.AddListener(OnClickGiftBtn);
            var miniLoadingTr = transform.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoadingTr);
        }

        protected override void OnShow()
        {
            base.OnShow();
            _curSnapNearestItemIndex = -1000;
            _previousBtn.gameObject.SetActive(false);
            _nextBtn.gameObject.SetActive(false);
            _giftBtn.gameObject.SetActive(false);
            ShowMiniLoad();
            // On failure the flag is set again so the next show refetches.
            VipInfo.ReqVipInfo(_needForceReq, ShowCurrentLevelInfo, () => 
            {
                _needForceReq = true;
                StopMiniLoad();
            });
        }

        private void ShowCurrentLevelInfo()
        {
            StopMiniLoad();
            _needForceReq = false;
            _infoNode.gameObject.SetActive(true);
            _currentLevelNode.gameObject.SetActive(true);
            _unreceiveNode.gameObject.SetActive(true);
            var vipData = VipInfo.GetMyVipData();
            _vipIcon.Show(vipData.curLevel);
            _progressLight.SetActive(vipData.curPoints > 0);
            // Float division gives the fill fraction, so 300 of 1000 points gives 0.3.
            _levelSlider.value = (float)vipData.curPoints / vipData.totalPoints;
            _vipPoints.text = vipData.curPoints+"/"+vipData.totalPoints;
            // A player at level 0 sees the level 1 privileges as a preview.
            _currentPrivilege.Show(VipInfo.GetVipPrivilegeByLevel(vipData.curLevel == 0 ? 1 : vipData.curLevel));
            if (vipData.curLevel == VipInfo.MAX_VIP_LEVEL)
            {
                _nextLevelRemainTips.text = DummyWorld.Language.GetText("Vip.alreadyMaxLevel", true);
            }
            else
            {
                // The remaining amount is divided by 100 for display, so 12345 shows as 123.45
                // followed by the currency text.
                _nextLevelRemainTips.text = DummyWorld.Language.GetText("Vip.nextLevelRemainTips", (vipData.remainPrice / 100.0f) +vipData.currency);
            }
            if (vipData.curLevel <= 0)
            {
                _currentVipTips.text = DummyWorld.Language.GetText("Vip.notVip", true);
            }
            else
            {
                _currentVipTips.text = DummyWorld.Language.GetText("Vip.currentVipTips", true);
            }
            var privilegeList = VipInfo.GetUnReceivePrivilegeList();
            // Zero or one entry gets a finite count, and the method returns before the arrows are
            // shown.
            if (privilegeList.Count <= 1)
            {
                _unReceiveLoopList.SetListItemCount(privilegeList.Count, true);
                return;
            }
            // Starts on a reward that can be received; if there is none, it starts on the next
            // level's entry.
            var index = VipInfo.GetCanReceiveIndex();
            if (index < 0)
            {
                index = VipInfo.GetUnReceiveIndex(vipData.curLevel+1);
            }
            // Switches back to an unbounded list, which an earlier show with one or fewer entries
            // may have set to a finite count.
            _unReceiveLoopList.SetListItemCount(-1, false);
            _unReceiveLoopList.MovePanelToItemIndex(index, 0);

            _previousBtn.gameObject.SetActive(true);
            _nextBtn.gameObject.SetActive(true);
        }

        private void ShowGiftInfo()
        {
            // Status 2 hides the button; status 1 plays "play2" and any other visible status plays
            // "play1".
            _giftBtn.gameObject.SetActive(_curVipLevelPrivilegeData.status != 2);
            if (_curVipLevelPrivilegeData.status == 1)
            {
                _levelGiftAnim.AnimationState.SetAnimation(0, "play2", true);
            }
            else
            {
                _levelGiftAnim.AnimationState.SetAnimation(0, "play1", true);
            }
            _giftLevel.text = "V"+ _curVipLevelPrivilegeData.level;
            // The bubble shows the chips reward of the snapped level, and the label above it shows
            // the level as, for example, "V5".
            _giftChips.text = _curVipLevelPrivilegeData.GetRewardDatas().Chips.FormatBigInt();
        }

        private void OnClickGiftBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // Status 0 only shows a tip; status 2 needs no branch because the button is hidden for
            // it.
            if (_curVipLevelPrivilegeData.status == 0)
            {
                UITopTip.Show(DummyWorld.Language.GetText("Vip.levelGiftGetFailTips_10021", true));
                return;
            }
            if (_curVipLevelPrivilegeData.status == 1)
            {
                // On success the shown items are redrawn and the sentinel is reset, so LateUpdate
                // reloads this entry and ShowGiftInfo reflects its new status.
                VipInfo.VipReceiveLevelReward(_curVipLevelPrivilegeData.level, () =>
                {
                    _curSnapNearestItemIndex = -1000; 
                    _unReceiveLoopList.RefreshAllShownItem();
                }, null);
            }
        }

        public void LateUpdate()
        {
            // Gift info is rebuilt only when the snapped item changes or the sentinel has been
            // reset.
            var _curIndex = _unReceiveLoopList.CurSnapNearestItemIndex;
            if (_curIndex == _curSnapNearestItemIndex)
            {
                return;
            }
            var tempList = VipInfo.GetUnReceivePrivilegeList();
            var listCount = tempList.Count;
            if (listCount <= 0)
            {
                return;
            }
            // Wraps the unbounded index exactly as OnGetLevelItemByIndex does, so the data matches
            // the item shown at the centre.
            if (_curIndex < 0)
            {
                _curIndex = listCount - 1 + ((_curIndex + 1) % listCount);
            }
            else
            {
                _curIndex = _curIndex % listCount;
            }
            _curVipLevelPrivilegeData = tempList[_curIndex];
            // Stores the raw list index, not the wrapped one, so the comparison above matches the
            // list's own value.
            _curSnapNearestItemIndex = _unReceiveLoopList.CurSnapNearestItemIndex;
            ShowGiftInfo();
        }

        private LoopListViewItem2 OnGetLevelItemByIndex(LoopListView2 listView, int index)
        {
            var tempList = VipInfo.GetUnReceivePrivilegeList();
            if (tempList == null || tempList.Count == 0)
            {
                return null;
            }
            // A single entry is not drawn at negative positions and so does not repeat.
            if (tempList.Count <= 1 && index < 0)
            {
                return null;
            }
            int itemCount = tempList.Count;
            if (index >= 0)
            {
                index = index % itemCount;
            }
            else
            {
                // With 4 entries, -1 maps to 3, -4 to 0 and -5 to 3 again.
                index = itemCount - 1+((index + 1) % itemCount) ;
            }
            LoopListViewItem2 item = listView.NewListViewItem("Item");
            VipLevelPrivilegeItem vipItem = null;
            var index2 = item.GetInstanceID();
            if (_itemList.ContainsKey(index2))
            {
                vipItem = _itemList[index2];
            }
            else
            {
                // List items are wrapped with true, unlike the current-level node built in
                // OnStart.
                vipItem = new VipLevelPrivilegeItem(item.transform, true);
                _itemList.Add(index2, vipItem);
            }
            vipItem.Show(tempList[index]);
            return item;

        }

        private void OnClickChargeNowBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            VipInfo.GoToCharge();
        }

        private void OnClickPreviousBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // The index may go negative; the looping list and the wrapping in LateUpdate handle
            // it.
            int index = _unReceiveLoopList.CurSnapNearestItemIndex - 1;
            _unReceiveLoopList.SetSnapTargetItemIndex(index);
        }

        private void OnClickNextBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            int index = _unReceiveLoopList.CurSnapNearestItemIndex+1;
            _unReceiveLoopList.SetSnapTargetItemIndex(index);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Cleared so that a late request callback's StopMiniLoad does nothing.
            _miniLoading = null;
        }

        public override void UpdateData()
        {
            // Marks the VIP data as stale so the next OnShow forces a request.
            _needForceReq = true;
        }
        private void ShowMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.DelayShowLoading(0.5f);
            }
        }

        private void StopMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }
    }
}
