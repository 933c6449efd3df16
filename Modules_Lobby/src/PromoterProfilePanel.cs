/*
 * Shows the promoter profile: binding state with a countdown, the invite code, invite and active
 * counts, and three reward lists. OnShow starts a loading animation, sets the reward nodes from
 * the local-pay flag, and requests the profile. On a user's first show on this device it also
 * plays an invite bubble, tracked by a PlayerPrefs key. RequestPromoterProfileSucce stores the
 * response in _profileData and redraws every section from it; it may also open the bind-reward
 * window. The same request runs again whenever EvtRefreshPromoterProfileData fires. The help
 * button plays a timed bubble coroutine whose handle is kept in _bubbleHanle, so that
 * StopBubbleAnim can cut it short on a global click, on close or on destroy.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using DG.Tweening;

namespace Modules_Lobby
{
	public class PromoterProfilePanel : UIPanel
	{
        private GameObject _bubble;
        private GameObject _needBindNode;
        private GameObject _rewardItemPrefab;
        private GameObject _focaIconNode;
        private GameObject _inviteBubble;
        private GameObject _notLocalPayRewardNode;
        private GameObject _localPayRewardNode;
        private Button _bindRuleBtn;
        private Button _fbInviteBtn;
        private Button _msInviteBtn;
        private Button _lineInviteBtn;
        private Button _copyLinkBtn;
        private Button _bindBtn;
        private Text _inviteCodeLabel;
        private Text _myInivteCountLabel;
        private Text _yesterdayActiveCountLabel;
        private Text _promoterIdLabel;
        private Text _bindRemainTimeLabel;
        /// <summary>
        /// Holds the help-bubble coroutine, and is null when none is running. The invite-bubble
        /// coroutine is not stored here.
        /// </summary>
        private Coroutine _bubbleHanle;
        private Transform _myRewardNode;
        private Transform _todayRewardNode;
        private Transform _bindRewardNode;
        
        /// <summary>
        /// Stays null until the first response arrives, so OnBindClick returns early before then.
        /// </summary>
        private PromoterProfileData _profileData;
        private MiniLoading _miniLoading;

        public PromoterProfilePanel(GameObject go, Transform parent) : base(go, parent)
        { }

		protected override void OnStart()
		{
			base.OnStart();
            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
            _bindRuleBtn = transform.Find("help_btn").GetComponent<Button>();
            _bubble = _bindRuleBtn.transform.Find("bubble").gameObject;
            _needBindNode = transform.Find("bind_node/need_bind_node").gameObject;
            _bindBtn = _needBindNode.transform.Find("bind_btn").GetComponent<Button>();
            // Template that CreateBindReward copies for each reward entry.
            _rewardItemPrefab = transform.Find("PrefabNode/PromoterRewardItem").gameObject;
            _fbInviteBtn = transform.Find("invite_node/fb_invite_btn").GetComponent<Button>();
            _msInviteBtn = transform.Find("invite_node/messg_invite_btn").GetComponent<Button>();
            _lineInviteBtn = transform.Find("invite_node/line_invite_btn").GetComponent<Button>();
            _copyLinkBtn = transform.Find("invite_node/copy_btn").GetComponent<Button>();
            _promoterIdLabel = transform.Find("bind_node/promoter_id_label").GetComponent<Text>();
            _bindRemainTimeLabel = transform.Find("bind_node/need_bind_node/bind_remain_time").GetComponent<Text>();
            _inviteCodeLabel = transform.Find("invite_node/invite_code_label").GetComponent<Text>();
            _myInivteCountLabel = transform.Find("bind_reward_node/my_invite_node/value_label").GetComponent<Text>();
            _yesterdayActiveCountLabel = transform.Find("bind_reward_node/yesterday_active_node/value_label").GetComponent<Text>();
            _bindRewardNode = transform.Find("bind_node/need_bind_node/reward_node");
            _myRewardNode = transform.Find("bind_reward_node/my_reward_node/reward_node");
            _todayRewardNode = transform.Find("bind_reward_node/today_reward_node/reward_node");
            _focaIconNode = transform.Find("invite_node/foca_icon").gameObject;
            _inviteBubble = transform.Find("invite_node/invite_bubble").gameObject;

            _notLocalPayRewardNode = transform.Find("invite_node/reward1").gameObject;
            _localPayRewardNode = transform.Find("invite_node/reward2").gameObject;

            _bindBtn.onClick.AddListener(OnBindClick);
            _bindRuleBtn.onClick.AddListener(OnBindRuleClick);
            _fbInviteBtn.onClick.AddListener(OnFbInviteClick);
            _msInviteBtn.onClick.AddListener(OnMessengerInviteClick);
            _lineInviteBtn.onClick.AddListener(OnLineInviteClick);
            _copyLinkBtn.onClick.AddListener(OnCopyLinkClick);
        }
         
        protected override void OnShow()
        {
            base.OnShow();            
            if (_miniLoading != null)
                _miniLoading.PlayLoadingAnim();

            _notLocalPayRewardNode.SetActive(!LobbyMgr.Instance.IsLocalPayOpen());
            _localPayRewardNode.SetActive(LobbyMgr.Instance.IsLocalPayOpen());
            RequestPromoterProfile();

            // The key is per user id. PlayerPrefs returns an empty string for a missing key, and
            // the key is written right after, so the invite bubble plays only once per user on
            // this device.
            string str = PlayerPrefs.GetString("PromoterCenterRedDot" + Global.user.uid);
			CDebug.Log(DebugType.Temp, "[PromoterProfilePanel OnShow] str = {0}", str);
            if(string.IsNullOrEmpty(str))
            {
                // This coroutine is not kept in _bubbleHanle, so StopBubbleAnim does not stop it.
                DummyWorld.CoroutineProxy.Start(ShowInviteBubbleAnim());
            }
            PlayerPrefs.SetString("PromoterCenterRedDot" + Global.user.uid, "PromoterCenterRedDot");

            _focaIconNode.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // RequestPromoterProfile takes an optional object argument, so it can serve as this
            // event handler and also be called directly.
            EventCenter.AddListener("LobbyEventNames.EvtRefreshPromoterProfileData", RequestPromoterProfile);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshPromoterProfileData", RequestPromoterProfile);
        }

        private void RequestPromoterProfile(object agr = null)
        {
            // No failure callback is passed, so in this class only a successful response or
            // OnClose stops the loading animation.
            PromoterCenterInfo.Instance.GetPromoterProfileInfo(RequestPromoterProfileSucce, null);
        }

        private void RequestPromoterProfileSucce(PromoterProfileData agr, bool isCache)
        {
            if(_miniLoading != null)
                _miniLoading.StopLoadingAnim();

            _profileData = agr;

            // The player can bind only when no promoter is set and remain is above zero. Otherwise
            // the id label shows either the promoter id or the "not bound" text.
            _needBindNode.SetActive(string.IsNullOrEmpty(agr.promoter) && agr.remain > 0);
            _bindRemainTimeLabel.gameObject.SetActive(string.IsNullOrEmpty(agr.promoter) && agr.remain > 0);
            _promoterIdLabel.gameObject.SetActive(!string.IsNullOrEmpty(agr.promoter) || agr.remain <= 0);
            _promoterIdLabel.text = (string.IsNullOrEmpty(agr.promoter)) ? Language.GetText("Promoter.notBind", true) : agr.promoter;

            if(agr.remain > 0)
            {
                // remain is treated as seconds and split into days, hours and minutes, dropping
                // leftover seconds. For 90061: 1 day, floor(3661/3600) = 1 hour, floor(61/60) = 1
                // minute. For 3000: the day-less format is used, with 0 hours and 50 minutes.
                int dayT = 24* 60 * 60;
                int hourT = 60* 60;
                int dayNum = (int)Math.Floor(agr.remain/(float)dayT);
                int hourNum = (int)Math.Floor((agr.remain - dayT*dayNum)/(float)hourT);
                int minNum = (int)Math.Floor((agr.remain - (dayT * dayNum + hourNum * hourT))/(float)60);
                _bindRemainTimeLabel.text = dayNum >= 1 ? Language.GetText("Promoter.remainTime", dayNum ,hourNum, minNum) : Language.GetText("Promoter.remainTime1", hourNum, minNum);
            }

            _inviteCodeLabel.text = PromoterCenterInfo.FormatPromoterCode(agr.code);
            _myInivteCountLabel.text = StringUtils.ToString(agr.inviteeNum, "");
            _yesterdayActiveCountLabel.text = StringUtils.ToString(agr.activeNum, "");

            // The total and today reward lists are rebuilt from the profile on every response.
            var totalRewardDatas = _profileData.GetTotalRewardDatas();
            PromoterCenterInfo.Instance.CreateBindReward(totalRewardDatas, _myRewardNode, _rewardItemPrefab);
            var todayRewardDatas = _profileData.GetTodayRewardDatas();
            PromoterCenterInfo.Instance.CreateBindReward(todayRewardDatas, _todayRewardNode, _rewardItemPrefab);

            // The bind reward node is emptied first, so a refresh does not stack entries, and the
            // node stays empty whenever binding is not available.
            _bindRewardNode.gameObject.RemoveAllChildren();
            RewardDatas bindRewardDatas = _profileData.GetBindRewardDatas();
            if(string.IsNullOrEmpty(agr.promoter) && agr.remain > 0)
            {
                PromoterCenterInfo.Instance.CreateBindReward(bindRewardDatas, _bindRewardNode, _rewardItemPrefab, false);
            }

            // Bound but unclaimed sets the red dot. The reward window opens only once the guide is
            // Done or later; before that the method returns with just the red dot set.
            if(!string.IsNullOrEmpty(agr.promoter) && agr.isReceived == 0)
            {
                LobbyMgr.Instance.UpdateLobbyRedDotValue("promoterProfile", true);
                if(PromoterCenterInfo.CurStep < PromoterGuideStep.Done)
                    return;           
                UISingletonWindow<UIPromoterBindInvite>.Instance.Open(new UIPromoterBindInviteShowData()
                {
                    type = UIPromoterBindType.reward,
                    bindReward = _profileData.GetBindRewardDatas(),
                    extraReward = _profileData.GetEextraBindRewardDatas()
                });
            }
            else
            {
                // Either unbound or already claimed, so the red dot is cleared.
                LobbyMgr.Instance.UpdateLobbyRedDotValue("promoterProfile", false);
            }
        }

        private void OnBindClick()
        {
            if(_profileData == null)
                return;
            UISingletonWindow<UIPromoterBindInvite>.Instance.Open(new UIPromoterBindInviteShowData() {
                type = UIPromoterBindType.bind,
                bindReward = _profileData.GetBindRewardDatas()
            });
        }

        private void OnBindRuleClick()
        {
            // Any running bubble is stopped first, so repeated taps restart the three-second timer
            // instead of running overlapping coroutines.
            StopBubbleAnim();
            _bubbleHanle = DummyWorld.CoroutineProxy.Start(ShowBubbleAnim());
        }

        private void OnFbInviteClick()
        {
            EventCenter.Invoke("LobbyEventNames.EVT_PROMOTER_CLICK_FB_INIVTE");
        }

        private void OnMessengerInviteClick()
        {
            EventCenter.Invoke("LobbyEventNames.EVT_PROMOTER_CLICK_MS_INIVTE");
        }

        private void OnLineInviteClick()
        {
            EventCenter.Invoke("LobbyEventNames.EVT_PROMOTER_CLICK_LINE_INIVTE");
        }

        private void OnCopyLinkClick()
        {
            EventCenter.Invoke("LobbyEventNames.EVT_PROMOTER_CLICK_COPY_INIVTE");
        }

        private IEnumerator ShowBubbleAnim()
        {
            // Registers StopBubbleAnim with UIGlobalClick. The bubble fades in, stays for three
            // seconds, then fades out, and the global-click window is closed.
            UIGlobalClick.Show(StopBubbleAnim);
            _bubble.GetComponent<CanvasGroup>().DOFade(1, 0.2f);
            yield return new WaitForSeconds(3f);
            _bubble.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
            UISingletonWindow<UIGlobalClick>.Instance.Close();
        }

        private void StopBubbleAnim()
        {
            // Setting alpha to 0 hides the bubble at once, whatever tween is running.
            if(_bubble != null && _bubble.transform != null)
            {
                _bubble.transform.DOKill();
                _bubble.GetComponent<CanvasGroup>().alpha = 0f;
            }

            if(_bubbleHanle != null)
            {
                // The handle is cleared so the next tap starts from a clean state.
                DummyWorld.CoroutineProxy.Stop(_bubbleHanle);
                _bubbleHanle = null;
            }
        }

        private IEnumerator ShowInviteBubbleAnim()
        {
            // Fades the invite bubble in, holds it for five seconds, then fades it out.
            _inviteBubble.GetComponent<CanvasGroup>().DOFade(1, 0.2f);
            yield return new WaitForSeconds(5f);
            _inviteBubble.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
        }
        
        protected override void OnClose()
        {
            base.OnClose();
            // Closing hides the help bubble and cancels its timer.
            StopBubbleAnim();
            
            if(_miniLoading != null)
                _miniLoading.StopLoadingAnim();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The help-bubble coroutine is also stopped on destroy, because it runs through
            // CoroutineProxy.
            StopBubbleAnim();
        }
	}
}
