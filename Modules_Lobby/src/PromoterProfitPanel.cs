/*
 * A lobby panel that shows a promoter's profit: invite counts, three reward rows and two claim
 * buttons. OnStart looks up child widgets by path and wires the button handlers. Each OnShow
 * disables both claim buttons, starts the mini loading animation and requests profit info.
 * RequestPromoterProfitInfoSucce fills the labels and reward rows, then sets button states and the
 * lobby red dot from the two status fields. A successful claim requests the profit info again, so
 * the same fill path runs, and then opens the reward display. The rule bubble fades in for three
 * seconds through a coroutine, and StopBubbleAnim is the teardown shared by the click, close and
 * destroy paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using DG.Tweening;

namespace Modules_Lobby
{

    public class PromoterProfitPanel : UIPanel
    {

        #region UI define

        /// <summary>
        /// Shown and hidden through its CanvasGroup alpha; StopBubbleAnim sets the alpha back to 0.
        /// </summary>
        private GameObject _bubble;            //活跃规则气泡框
        private GameObject _rewardItemPrefab;

        private GameObject _taskPack1;
        private GameObject _taskPack2;
        private GameObject _taskFocaPack1;     //红包
        private GameObject _taskFocaPack2;     //红包

        private GameObject _notTaskRewardNode;

        private GameObject _notRewardNode;     //无奖励提示节点

        /// <summary>
        /// Handle of the running bubble coroutine, or null when none runs; StopBubbleAnim stops it
        /// and clears it.
        /// </summary>
        private Coroutine  _bubbleHanle;

        private Button _myEarningBtn;      // 推广收益按钮
        private Button _inviteHisoryBtn;       //  邀请历史请按钮
        private Button _taskInfoBtn;       // 推广任务说明按钮
        private Button _moreEarningRuleBtn;    // 活跃收益规则按钮
        private Button _getTaskRewardBtn;      // 领取推广任务收益按钮 
        private Button _getMoreRewardBtn;      // 领取活跃任务收益按钮
        private Button _inviteBtn;             //立即邀请按钮

        private Text _myInviteVauleLabel;      //我的邀请人数数值Label
        private Text _yesterdayActiveVauleLabel;   // 昨日活跃人数

        private Transform _rewardNode;     // 顶部奖励节点
        private Transform _taskRewardNode;     //推广任务收益节点  
        private Transform _moreProfitRewardNode;   //活跃任务收益节点

        #endregion

        /// <summary>
        /// Latest profit response; stays null until the first callback, which is why
        /// UpdateGetRewardBtnStatus checks it.
        /// </summary>
        private PromoterProfitData _profitData;

        private MiniLoading _miniLoading;

        public PromoterProfitPanel(GameObject go, Transform parent) : base(go, parent){}

        protected override void OnStart()
        {
           base.OnStart();

            // Each path must match the panel hierarchy; Transform.Find returns null for a missing
            // child, and the following .gameObject or GetComponent call then throws.
            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));

            _rewardItemPrefab = transform.Find("PrefabNode/PromoterRewardItem").gameObject;

            _rewardNode = transform.Find("top_node/reward_node");
            _taskRewardNode = transform.Find("task_node/task_reward_node");
            _moreProfitRewardNode = transform.Find("task_node/more_profit_reward_node");
            _myEarningBtn = transform.Find("top_node/my_earning_btn").GetComponent<Button>();
            _inviteHisoryBtn = transform.Find("top_node/invite_history_btn").GetComponent<Button>();
            _taskInfoBtn = transform.Find("task_node/task_info_btn").GetComponent<Button>();
            _moreEarningRuleBtn = transform.Find("task_node/rule_btn").GetComponent<Button>();
            _getTaskRewardBtn = transform.Find("task_node/task_btn").GetComponent<Button>();
            _getMoreRewardBtn = transform.Find("task_node/more_profit_btn").GetComponent<Button>();
            _bubble = _moreEarningRuleBtn.transform.Find("bubble").gameObject;
            _myInviteVauleLabel = transform.Find("task_node/my_invite_vaule_label").GetComponent<Text>();
            _yesterdayActiveVauleLabel = transform.Find("task_node/yesterday_active_vaule_label").GetComponent<Text>();
            _taskPack1 = transform.Find("task_node/task_pack1").gameObject;
            _taskPack2 = transform.Find("task_node/task_pack2").gameObject;
            _taskFocaPack1 = transform.Find("task_node/task_foca_pack1").gameObject;
            _taskFocaPack2 = transform.Find("task_node/task_foca_pack2").gameObject;

            _notTaskRewardNode = transform.Find("not_task_reward_node").gameObject;
            _notRewardNode = transform.Find("not_reward_label").gameObject;
            _inviteBtn = transform.Find("not_reward_label/invite_btn").GetComponent<Button>();

            _myEarningBtn.onClick.AddListener(OnEarningClick);
            _inviteHisoryBtn.onClick.AddListener(OnInviteHisoryClick);
            _taskInfoBtn.onClick.AddListener(OnTaskInfoClick);
            _moreEarningRuleBtn.onClick.AddListener(OnMoreEarningRuleClick);
            _getTaskRewardBtn.onClick.AddListener(OnGetTaskRewardClick);
            _getMoreRewardBtn.onClick.AddListener(OnGetMoreRewardClick);
            _inviteBtn.onClick.AddListener(OnInviteClick);

            // Exactly one pair of pack visuals is shown: the foca packs when the lucky card
            // feature is on, the plain packs when it is off.
            bool isShowLuckyCard = LobbyMgr.Instance.IsShowLuckyCardFunc();
            _taskPack1.SetActive(!isShowLuckyCard);
            _taskPack2.SetActive(!isShowLuckyCard);
            _taskFocaPack1.SetActive(isShowLuckyCard);
            _taskFocaPack2.SetActive(isShowLuckyCard);
        }
    
        protected override void OnShow()
        {
            base.OnShow();

            // Both buttons start disabled on every show, so a state left from an earlier show
            // can't be clicked before fresh status arrives; only UpdateGetRewardBtnStatus enables
            // them again.
            _getTaskRewardBtn.GetComponent<NormalButton>().SetButtonDisabled();
            _getMoreRewardBtn.GetComponent<NormalButton>().SetButtonDisabled();
           
              _miniLoading?.PlayLoadingAnim();

            // The loading animation started above is stopped only in this callback or in OnClose.
            Singleton<PromoterCenterInfo>.Instance.GetPromoterProfitInfo(RequestPromoterProfitInfoSucce);

            // Runs right after the request is sent and does not wait for the profit data.
            CheckProfitGuide();
        }

        /// <summary>
        /// Returns if the guide is still before the ProfitTab step, or if both cache keys already
        /// hold values. Otherwise it picks the step from the task key and opens the guide. With
        /// task "" and more "x" the step is TaskProfit. With task "x" and more "" it is MoreProfit.
        /// When both are empty it is also TaskProfit, because the task key is checked first.
        /// </summary>
        private void CheckProfitGuide() {
            if (PromoterCenterInfo.CurStep < PromoterGuideStep.ProfitTab) { return; }
            var task = RemoteCacheInfo.GetCacheByKey("PROMOTER_TASK_REWARD", "");
            var more = RemoteCacheInfo.GetCacheByKey("PROMOTER_MORE_REWARD", "");
            if (!string.IsNullOrEmpty(task) && !string.IsNullOrEmpty(more)) { return; }
            PromoterCenterInfo.CurStep = string.IsNullOrEmpty(task) ?
                PromoterGuideStep.TaskProfit : PromoterGuideStep.MoreProfit;
            UIPromoterGuide.Instance.Open();
        }

        private void RequestPromoterProfitInfoSucce(PromoterProfitData agr)
        {
            _miniLoading?.StopLoadingAnim();

            _profitData = agr;

            // Counts are formatted through StringUtils with an empty second argument.
            _myInviteVauleLabel.text = StringUtils.ToString(_profitData.totalInvitee, "");
            _yesterdayActiveVauleLabel.text = StringUtils.ToString(_profitData.activeInvitee, "");


            var topRewardDatas = _profitData.GetProfitRewardDatas();
            // The top row passes true as the last argument, while the two task rows below pass
            // false.
            Singleton<PromoterCenterInfo>.Instance.CreateBindReward(topRewardDatas, _rewardNode, _rewardItemPrefab, true);

            var taskRewardDatas = _profitData.GetTaskRewardDatas();
            Singleton<PromoterCenterInfo>.Instance.CreateBindReward(taskRewardDatas, _taskRewardNode, _rewardItemPrefab, false);

            var moreRewardDatas = _profitData.GetMoreRewardDatas();
            Singleton<PromoterCenterInfo>.Instance.CreateBindReward(moreRewardDatas, _moreProfitRewardNode, _rewardItemPrefab, false);
            
            // Must come after _profitData is assigned, since it reads both status fields from it.
            UpdateGetRewardBtnStatus();

            // The hint node is shown only when both statuses are 0, which means there is nothing
            // to claim on either task.
            _notRewardNode.SetActive(_profitData.taskRewardStatus == 0 && _profitData.moreRewardStatus == 0);
        }

        /// <summary>
        /// A status of 0 disables a button, and any other value enables it. The red dot is turned
        /// off when both statuses are 0 and turned on when either equals 1. Other combinations
        /// leave the red dot as it was. For example, task 2 and more 0 enables the task button and
        /// does not touch the red dot.
        /// </summary>
        private void UpdateGetRewardBtnStatus()
        {
            if (_profitData == null)
                return;
            if (_profitData.taskRewardStatus == 0)
            {
                _getTaskRewardBtn.GetComponent<NormalButton>().SetButtonDisabled();
            }
            else
            {
                _getTaskRewardBtn.GetComponent<NormalButton>().SetButtonEnabled();
            }

            if (_profitData.moreRewardStatus == 0)
            {
                _getMoreRewardBtn.GetComponent<NormalButton>().SetButtonDisabled();
            }else
            {
                _getMoreRewardBtn.GetComponent<NormalButton>().SetButtonEnabled();
            }

            if (_profitData.taskRewardStatus == 0 && _profitData.moreRewardStatus == 0)
            {
                LobbyMgr.Instance.UpdateLobbyRedDotValue("promoterProfit", false);
            } else if (_profitData.taskRewardStatus == 1 || _profitData.moreRewardStatus == 1)
            {
                LobbyMgr.Instance.UpdateLobbyRedDotValue("promoterProfit", true);
            }
        }

        private void OnEarningClick()
        {
            UIPromoterEarning.Instance.Open();
        }
    
        private void OnInviteHisoryClick()
        {
            UIPromoterInivetHistory.Instance.Open();
        }

        private void OnTaskInfoClick()
        {
            UIPromoterTask.Instance.Open();
        }

        /// <summary>
        /// Stopping first makes a repeated click restart the three second display instead of
        /// running a second coroutine alongside the first.
        /// </summary>
        private void OnMoreEarningRuleClick()
        {
            StopBubbleAnim();
            _bubbleHanle = CoroutineProxy.Start(ShowBubbleAnim());
        }

        /// <summary>
        /// The button is disabled after the request is sent and stays disabled until the refreshed
        /// profit info re-enables it through UpdateGetRewardBtnStatus.
        /// </summary>
        private void OnGetTaskRewardClick()
        {
            Singleton<PromoterCenterInfo>.Instance.RequestPromoterRewardByType(PromoterRewardType.profitTaskReward, RequestRewardSucce);
            _getTaskRewardBtn.GetComponent<NormalButton>().SetButtonDisabled();
        }

        private void OnGetMoreRewardClick()
        {
            Singleton<PromoterCenterInfo>.Instance.RequestPromoterRewardByType(PromoterRewardType.moreTaskReward, RequestRewardSucce);
            _getMoreRewardBtn.GetComponent<NormalButton>().SetButtonDisabled();
        }

        private void OnInviteClick()
        {
            // No payload is sent; whoever handles this event name opens the invite view.
            EventCenter.Invoke("LobbyEventNames.EvtOpenPromoterInviteView", null);
        }

        /// <summary>
        /// Registers StopBubbleAnim with the global click layer, so a tap elsewhere can hide the
        /// bubble early. The bubble fades in over 0.2 s, holds for 3 s, fades out over 0.2 s, and
        /// then the global click layer is closed.
        /// </summary>
        private IEnumerator ShowBubbleAnim()
        {
           UIGlobalClick.Show(StopBubbleAnim);

            _bubble.GetComponent<CanvasGroup>().DOFade(1f, 0.2f);

            yield return new WaitForSeconds(3.0f);

            _bubble.GetComponent<CanvasGroup>().DOFade(0f, 0.2f);

            UIGlobalClick.Instance.Close();
        }

        /// <summary>
        /// Can be called when no bubble is showing, since both steps are guarded. It kills tweens
        /// on the bubble transform, sets the alpha to 0 at once, and stops and clears the coroutine
        /// handle.
        /// </summary>
        private void StopBubbleAnim()
        {
            if(_bubble != null && _bubble.transform != null)
            {
                _bubble.transform.DOKill();
                _bubble.GetComponent<CanvasGroup>().alpha = 0;
            }

            if(_bubbleHanle != null)
            {
                CoroutineProxy.Stop(_bubbleHanle);
                _bubbleHanle = null;
            }
        }

        /// <summary>
        /// Re-requests the profit info so that button states, labels and the red dot reflect the
        /// claim, then shows the granted rewards.
        /// </summary>
        private void RequestRewardSucce(RewardDatas agr)
        {
            //刷新界面
            Singleton<PromoterCenterInfo>.Instance.GetPromoterProfitInfo(RequestPromoterProfitInfoSucce);


            //播放奖励
            UIReward.Instance.Open(agr);

   
        }

        /// <summary>
        /// Stops the loading animation and the bubble so neither keeps running while the panel is
        /// closed.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            _miniLoading?.StopLoadingAnim();

            StopBubbleAnim();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopBubbleAnim();
        }
    }
}
