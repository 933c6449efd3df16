/*
 * Shows an invite activity with up to five invitee slots, a reward summary, a status tip and one
 * action button. OnShow starts a loading animation, asks PromoterCenterInfo for the activity data,
 * sets the reward nodes from the local-pay and lucky-card flags, and may open the promoter guide.
 * The data arrives in RequestInviteActiveSucce, which stores it in _inviteData and then redraws
 * the slots, labels, tip and button from it. When status is 1 the button claims the reward, and
 * after either success or failure the activity data is fetched again. Otherwise the button raises
 * an event that opens the invite view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
	public class PromoterInviteActivePanel : UIPanel
	{
        private Text _packRewardLabel;
        private Text _rewardTipLabel;
        private Text _ruleLabel;
        private Text _localPayChipsLabel;
        private Text _localPayFocaLabel;
        private Button _commonBtn;
        private Button _ruleBtn;
        private GameObject _focaRewardNode;
        private GameObject _notLocalPayRewardNode;
        private GameObject _localPayRewardNode;

        private ObjectCache _assetCache;
        private MiniLoading _miniLoading;

        /// <summary>
        /// Stays null until the first successful response arrives, so the click and rule handlers
        /// check for null before using it.
        /// </summary>
        private PromoterInviteActiveData _inviteData;
        /// <summary>
        /// Filled in OnStart with one item per slot, where index i matches index i of
        /// _inviteLineList.
        /// </summary>
        private List<PromoterInviteActiveItem> _inviteItemList = new List<PromoterInviteActiveItem>();
        private List<GameObject> _inviteLineList = new List<GameObject>();

        public PromoterInviteActivePanel(GameObject go, Transform parent) : base(go, parent)
        { }

		protected override void OnStart()
		{
			base.OnStart();
            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
            _packRewardLabel = transform.Find("invite_active_node/pack_reward_label").GetComponent<Text>();
            _rewardTipLabel = transform.Find("invite_active_node/reward_tip").GetComponent<Text>();
            _ruleLabel = transform.Find("help_label").GetComponent<Text>();
            _commonBtn = transform.Find("invite_active_node/CommonBtn").GetComponent<Button>();
            _assetCache = transform.Find("invite_active_node/CommonBtn").GetComponent<ObjectCache>();
            _ruleBtn = transform.Find("help_btn").GetComponent<Button>();

            _focaRewardNode = transform.Find("invite_active_node/foca_reward_node").gameObject;
            _localPayChipsLabel = transform.Find("invite_active_node/foca_reward_node/chips/Text").GetComponent<Text>();
            _localPayFocaLabel = transform.Find("invite_active_node/foca_reward_node/foca/Text").GetComponent<Text>();
            _notLocalPayRewardNode = transform.Find("invite_active_node/reward1").gameObject;
            _localPayRewardNode = transform.Find("invite_active_node/reward2").gameObject;

            _inviteItemList.Clear();
            // The slot count is fixed at five, so the hierarchy needs invite_item0..4 and
            // finish_line0..4. A missing finish_line makes Find return null, and the .gameObject
            // access then throws.
            for(int i = 0; i < 5; i++)
            {
                _inviteItemList.Add(new PromoterInviteActiveItem(transform.Find("invite_active_node/invite_item" + i)));
                _inviteLineList.Add(transform.Find("invite_active_node/finish_line" + i).gameObject);
            }

            _commonBtn.onClick.AddListener(OnCommonBtnClick);
            _ruleBtn.onClick.AddListener(OnRuleBtnClick);

            // This is placeholder rule text built with a count of 5. RequestInviteActiveSucce
            // replaces it with the server's maxNum.
            _ruleLabel.text = Language.GetText("Promoter.inviteFirendRule", 5);
        }

        protected override void OnShow()
        {
            base.OnShow();
            if (_miniLoading != null)
                _miniLoading.PlayLoadingAnim();

			// No failure callback is passed here, so in this class only a successful response or
			// OnClose stops the loading animation.
			PromoterCenterInfo.Instance.GetPromoterActiveInfo(RequestInviteActiveSucce, null);

            // Exactly one of the two reward nodes is visible. The lucky-card flag shows the foca
            // node and hides the plain pack label.
            _notLocalPayRewardNode.SetActive(!LobbyMgr.Instance.IsLocalPayOpen());
            _localPayRewardNode.SetActive(LobbyMgr.Instance.IsLocalPayOpen());
            _focaRewardNode.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
            _packRewardLabel.gameObject.SetActive(!LobbyMgr.Instance.IsShowLuckyCardFunc());

            CheckInivteGuide();
        }
        
        private void CheckInivteGuide()
        {
            // The guide is only considered once the current guide step has reached Done.
            if(PromoterCenterInfo.CurStep < PromoterGuideStep.Done)
                return;

            // Each remote cache key records one guide step. When both keys are non-empty there is
            // nothing left to show.
            string friendCache = RemoteCacheInfo.GetCacheByKey("PROMOTER_INIVTE_FRIEND", "");
            string rewardCache = RemoteCacheInfo.GetCacheByKey("PROMOTER_INIVTE_REWARD", "");
            if(!string.IsNullOrEmpty(friendCache) && !string.IsNullOrEmpty(rewardCache))
                return;

            // The friend step comes first. For example, an empty friend cache with a set reward
            // cache opens the guide at InivetFriend, and a set friend cache with an empty reward
            // cache opens it at InivetReward.
            PromoterCenterInfo.CurStep = string.IsNullOrEmpty(friendCache) ? PromoterGuideStep.InivetFriend : PromoterGuideStep.InivetReward;
            UISingletonWindow<UIPromoterGuide>.Instance.Open();
        }

		private void RequestInviteActiveSucce(PromoterInviteActiveData agr)
		{
            if(_miniLoading != null)
                _miniLoading.StopLoadingAnim();
            
            _ruleLabel.text = Language.GetText("Promoter.inviteFirendRule", agr.maxNum);
            _inviteData = agr;
            UpdateInviteItemStatus();

            // The same chips amount is shown twice: in thousands format on the pack label and in
            // big-int format on the local-pay label.
            long chipsReward = agr.GetRewardDatas().GetRewardCountByType(RewardItemType.chips);
            long focaReward = agr.GetRewardDatas().GetRewardCountByType(RewardItemType.foca);

            _packRewardLabel.text = StringUtils.ToString(chipsReward.FormatToThousands(), "");
            _localPayChipsLabel.text = StringUtils.ToString(chipsReward.FormatBigInt(), "");
            _localPayFocaLabel.text = StringUtils.ToString(focaReward.FormatBigInt(), "");

            // Status 1 shows the unclaimed-reward tip. Any other status shows how many invites
            // remain: with maxNum 5 and 2 invitees, the count passed is 3.
            string tip = (agr.status == 1) ? Language.GetText("Promoter.rewardUnreceived", true) : Language.GetText("Promoter.inviteFirendGetReward", (agr.maxNum - agr.invitee.Count));

            // When status is 2, qualification 1 swaps in the update tip and qualification 0 swaps
            // in the ceiling tip. Status 2 with any other qualification keeps the tip chosen
            // above.
            tip = ((agr.qualification == 1 && agr.status == 2)) ? Language.GetText("Promoter.inviteActiveUpdateTip", true) : tip;
            tip = ((agr.qualification == 0 && agr.status == 2)) ? Language.GetText("Promoter.inviteActiveCeilingTip", true) : tip;
            _rewardTipLabel.text = tip;

            UpdateBtnStatus();

            // Only this line sets the red dot. RequestRewardSucce clears it after a claim.
            if (agr.status == 1)
            {
                LobbyMgr.Instance.UpdateLobbyRedDotValue("promoterInviteActive", true);
            }
        }

        private void UpdateInviteItemStatus()
        {
            // The first invitee.Count slots are bound and their lines shown. The index guards mean
            // invitees beyond the fifth are ignored.
            for(int i = 0; i < _inviteData.invitee.Count; i++)
            {
                if(i < _inviteItemList.Count)
                {
                    _inviteItemList[i].BindData(_inviteData.invitee[i]);
                }

                if(i < _inviteLineList.Count)
                {
                    _inviteLineList[i].SetActive(true);
                }
            }

            if(_inviteData.invitee.Count == _inviteItemList.Count)
                return;

            // The remaining slots are reset to their empty state with their lines hidden. This
            // indexes _inviteLineList without a guard and relies on it having the same length as
            // _inviteItemList.
            for(int i = _inviteData.invitee.Count; i < _inviteItemList.Count; i++)
            {
                _inviteItemList[i].UpdateInviteStatus(true);
                _inviteLineList[i].SetActive(false);
            }
        }

        private void UpdateBtnStatus()
        {
            _commonBtn.GetComponent<Image>().sprite = (_inviteData.status == 0) ? _assetCache.GetSprite("promoter_center_blue") : _assetCache.GetSprite("promoter_grey");
            // The label reads "get" for status 1, "had get" for status 2 and "invite" for anything
            // else. Only status 2 disables the button.
            string text = _inviteData.status == 1 ? Language.GetText("Common.get", true) : Language.GetText("Promoter.invite", true);
            text = _inviteData.status == 2 ? Language.GetText("Common.hadGet", true) : text;
            if(_inviteData.status == 2)
            {
                setButtonStatus(false);
            }
            else
            {
                setButtonStatus(true);
            }
            _commonBtn.transform.Find("Text").GetComponent<Text>().text = text;
        }

        /// <summary>
        /// Sets the sprite, interactivity and text outline colour together, so the button's look
        /// always matches whether it can be clicked: blue with a green outline when enabled, grey
        /// with a dark outline when disabled.
        /// </summary>
        private void setButtonStatus(bool isShow)
        {
            var sprite = isShow ? _assetCache.GetSprite("promoter_center_blue") : _assetCache.GetSprite("promoter_grey");
            Color32 textColor = isShow ? new Color32(28, 137, 7, 255) : new Color32(62, 86, 95, 255);

            _commonBtn.GetComponent<Image>().sprite = sprite;
            _commonBtn.interactable = isShow;
            _commonBtn.transform.Find("Text").GetComponent<OutlineEx>().OutlineColor = textColor;
        }

        private void OnCommonBtnClick()
        {
            // The button is disabled as soon as the claim is sent, so further taps cannot send a
            // second request before the response arrives.
            if(_inviteData != null && _inviteData.status == 1)
            {
                PromoterCenterInfo.Instance.RequestPromoterRewardByType(PromoterRewardType.inviteActiveReward, RequestRewardSucce, RequestRewardFail);
                setButtonStatus(false);
                return;
            }
            EventCenter.Invoke("LobbyEventNames.EvtOpenPromoterInviteView");
        }

        private void RequestRewardSucce(RewardDatas agr)
        {
			// Refetching brings back the post-claim status, which redraws the button and tip.
			PromoterCenterInfo.Instance.GetPromoterActiveInfo(RequestInviteActiveSucce, null);
            UISingletonWindow<UIReward>.Instance.Open(agr);
            LobbyMgr.Instance.UpdateLobbyRedDotValue("promoterInviteActive", false);
        }

        private void RequestRewardFail()
        {
            // The button was disabled when the claim was sent. Refetching restores its state from
            // the server data.
            PromoterCenterInfo.Instance.GetPromoterActiveInfo(RequestInviteActiveSucce, null);
        }

        private void OnRuleBtnClick()
        {
            // The rule text comes from the server data, so nothing opens before the first
            // response.
            if(_inviteData == null)
                return;
            UISingletonWindow<UITaskRule>.Instance.Open(_inviteData.rule);
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Stops the animation in case the panel closes before the response arrives.
            if(_miniLoading != null)
                _miniLoading.StopLoadingAnim();
        }
        
	}
}
