/*
 * Drives a recharge lottery panel with four parts: a ring of 22 reward frames that a highlight
 * spins around to land on the server-chosen prize, a rolling jackpot counter, a draw-or-pay
 * button, and a looping marquee of recent win broadcasts with an expandable scroll list. OnStart
 * finds child nodes and wires buttons and EventCenter listeners. OnShow requests lottery info and
 * the broadcast history, and their callbacks fill the frames, labels and marquee. Clicking the
 * button either requests a draw, which runs PlayLotteryAnim and then shows the reward, or opens a
 * payment selector. The marquee, the spin and the jackpot roll each run as a coroutine kept in a
 * handle field, and each is stopped through that handle before a new one starts, so only one of
 * each runs.
 */
using DG.Tweening;
using Spine.Unity;
using SuperScrollView;
using System;
using System.Collections;
using System.Collections.Generic;
using ValleZo;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{

    /// <summary>
    /// Panel content for the lottery window; what it shows is filled from ChargeLotteryInfo
    /// responses each time it is shown.
    /// </summary>
    public class ChargeLotteryPanel : UIPanel
    {
        private Button _helpBtn;
        private Button _recordBtn;
        private Button _chargeBtn;

        private Button _jackpotBtn;
        private Button _lotteryBroadcasBtn;
        private Button _closeBroadcastBtn;
        private Text _chargeTipLabel;
        private Text _countLabel;
        private Text _jackpotLabel;
        private Text _packVauleLabel;
        private SkeletonGraphic _hitItemAnim;
        private SkeletonGraphic _jackpotAnim;

        /// <summary>
        /// Handle of the running spin; StopLotteryAnim clears it, so a new draw never overlaps an
        /// earlier spin.
        /// </summary>
        private Coroutine _lotteryAnimHandle;
        /// <summary>
        /// Marquee coroutine handle; ShowInternal restarts itself through StopBroadcastMove, so
        /// this handle is replaced at the end of every cycle.
        /// </summary>
        private Coroutine _broadcastMoveHandle;

        private Transform _lotteryBroadcastNode;

        private Transform _brodcastLabelItemPrefab;
        private Transform _lotteryBroadcastScrollNode;

        /// <summary>
        /// Strip holding every marquee label; the tween slides it, and its width is set from
        /// _broadcastTotalWidth.
        /// </summary>
        private RectTransform _lotteryBroadcastMoveNode;
        
        private GameObject _lotteryStandbyAnimNode;

        private GameObject _recordRedDot;

        private GameObject _fingerAnimNode;

        private GameObject _bubble;

        /// <summary>
        /// Cap on regular marquee labels; one extra wrap-around label is always added after them.
        /// </summary>
        private const int MaxCreateBroadcastCount = 5;
        /// <summary>
        /// Width reserved per marquee label when sizing the moving strip.
        /// </summary>
        private const int BroadcastWidth = 600;
        private const float TWEEN_DURATION = 5f;
        /// <summary>
        /// Index into _chargeLotteryBroadcastData of the entry shown by the last marquee label;
        /// UpdateNextBroadcastCount starts the next cycle from it.
        /// </summary>
        private int _lastBroadcastIndex = 0;

        /// <summary>
        /// Frames in ring order; a frame's index equals the server config id minus one.
        /// </summary>
        private List<ChargeLotteryFrameItem> _lotteryFrameList = new List<ChargeLotteryFrameItem>();

        private List<Text> _broadcastLabelList = new List<Text>();

        private ChargeLotteryInfoData _chargeLotteryData;

        /// <summary>
        /// Non-empty history strings that feed both the marquee and the scroll list.
        /// </summary>
        private List<string> _chargeLotteryBroadcastData = new List<string>();

        /// <summary>
        /// Width of the marquee strip; each cycle moves the strip's anchor from plus half to minus
        /// half of this value.
        /// </summary>
        private long _broadcastTotalWidth;

        private LoopListView2 _lotteryBroadcastScroll;

        public override string Bundle { get { return "Modules_Lobby/ChargeLotteryModule/ChargeLotteryPrefab/ChargeLotteryPanel"; } }
        public override string Name { get { return Language.GetText("ChargeLottery.chargeLotteryTitle"); } }

        public ChargeLotteryPanel(Transform parent) : base(parent) { }

        protected override void OnStart()
        {
            base.OnStart();
            // param must be a bool or the cast throws. True shrinks the panel to 80% and shifts it
            // right by 100.
            bool isScale = (bool)param;
            CDebug.Log("[ChargeLotteryPanel OnStart]isScale = {0}", isScale);
            if (isScale) {
                transform.localScale = Vector3.one * 0.8f;
                transform.LocalPositionX(100);
            }

            var lotteryFrameTf = transform.Find("frame_list");
            _lotteryBroadcastNode = transform.Find("lottery_broadcast_node");
            _lotteryBroadcasBtn = _lotteryBroadcastNode.GetComponent<Button>();
            _lotteryBroadcastMoveNode = _lotteryBroadcastNode.Find("mask/brodcast_move_node").GetComponent<RectTransform>();
            _brodcastLabelItemPrefab = transform.Find("PrefadNode/BrodcastLabelItem");
            _hitItemAnim = transform.Find("HitItemAnim").GetComponent<SkeletonGraphic>();

            _lotteryBroadcastScrollNode = transform.Find("LotteryBroadcastScroll");
            _lotteryBroadcastScroll = _lotteryBroadcastScrollNode.Find("Scroll View").GetComponent<LoopListView2>();
            _closeBroadcastBtn = _lotteryBroadcastScrollNode.Find("close_btn").GetComponent<Button>();

            _fingerAnimNode = transform.Find("finger_anim").gameObject;
            _bubble = transform.Find("Bubble").gameObject;

            //创建奖池列表
            for (int i = 0; i < 22; i++) {
                // The ring has 22 frames: index 0 is the jackpot, 3, 8, 14 and 19 are physical
                // goods, 11 is big chips and the rest are normal. Later assignments override
                // earlier ones.
                ChargeLotteryFrameItem item = new ChargeLotteryFrameItem(lotteryFrameTf.Find($"LotteryFrameItem{i}"));
                ChargeLotteryFrameItemType itemType = (i == 0) ? ChargeLotteryFrameItemType.Jackpot : ChargeLotteryFrameItemType.Normal;
                itemType = ((i == 3 || i == 8 || i == 14 || i == 19) ? ChargeLotteryFrameItemType.Entity : itemType);
                itemType = (i == 11) ? ChargeLotteryFrameItemType.BigChips : itemType;
                _lotteryFrameList.Add(item);
                item.BindType(itemType);
            }

            _helpBtn = transform.Find("help_btn").GetComponent<Button>();
            _jackpotAnim = transform.Find("jackpot_num_anim").GetComponent<SkeletonGraphic>();
            _jackpotBtn = transform.Find("jackpot_num_btn").GetComponent<Button>();
            _jackpotLabel = transform.Find("jackpot_num_label").GetComponent<Text>();
            _packVauleLabel = transform.Find("reward_frame/Text").GetComponent<Text>();
            _chargeBtn = transform.Find("CommonBtn").GetComponent<Button>();
            _recordBtn = transform.Find("record_btn").GetComponent<Button>();
            _recordRedDot = transform.Find("record_btn/red_dot").gameObject;
            _countLabel = transform.Find("charge_count_label").GetComponent<Text>();
            _chargeTipLabel = transform.Find("charge_reward_tip").GetComponent<Text>();

            _helpBtn.onClick.AddListener(OnHelpClick);
            _recordBtn.onClick.AddListener(OnRecordClick);
            _chargeBtn.onClick.AddListener(OnChargeClick);
            _jackpotBtn.onClick.AddListener(OnJackpotClick);
            _lotteryBroadcasBtn.onClick.AddListener(OnLotteryBroadcasClick);
            _closeBroadcastBtn.onClick.AddListener(OnCloseLotteryBroadcasClick);

            // Stays disabled until the info callback runs UpdateLotteryBtnStatus, which may enable
            // it.
            _chargeBtn.GetComponent<NormalButton>().SetButtonDisabled();
            EventCenter.AddListener("LobbyEventNames.EvtRefreshChargeLotteryJackpot", OnRefreshChargeLottryJackpot);
            // A delivered payment refetches lottery info, which refreshes the remaining draw count
            // and the button.
            EventCenter.AddListener("LobbyEventNames.EvtOnPayDeliverd", RequestChargeLotteryInfo);
            EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyRedDots", OnRefreshRedDot);

            // The list starts empty; RequestChargeLotteryBroadcast sets the real item count later.
            _lotteryBroadcastScroll.InitListView(0, OnGetLotteryBroadcastItemByIndex);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Clears any highlight left over from a previous spin.
            HideAllItemMoveNode();
            RequestChargeLotteryInfo();
            // If data from an earlier show exists, the marquee restarts from its start position;
            // the fresh request below may rebuild it.
            if (_chargeLotteryBroadcastData.Count > 0) {
                StopBroadcastMove(true);
            }
            Singleton<ChargeLotteryInfo>.Instance.GetChargeLotteryRewardBroadcast(RequestChargeLotteryBroadcast);
            bool isOpen = LobbyMgr.Instance.GetLobbyRedDotValue("chargeLotteryRecord");
            _recordRedDot.SetActive(isOpen);
            _bubble.SetActive(isOpen);
        }

        #region 网络请求
        /// <summary>
        /// Also serves as the EvtOnPayDeliverd handler, so it takes an event argument that it
        /// ignores.
        /// </summary>
        private void RequestChargeLotteryInfo(object agr = null)
        {
            Singleton<ChargeLotteryInfo>.Instance.GetChargeLotteryInfo(RequestChargeLotteryInfoSucceCallback);
        }

        /// <summary>
        /// Stores the server data used by the click and button logic, binds configs to frames, and
        /// seeds _potChips so later jackpot rolls start from the value on screen.
        /// </summary>
        private void RequestChargeLotteryInfoSucceCallback(ChargeLotteryInfoData agr, bool isCache)
        {
            _chargeLotteryData = agr;
            UpdateLotteryFrameItem();
            _jackpotLabel.text = Utils.FormatThousands(StringUtils.ToString(_chargeLotteryData.currentJackpot, ""));
            _potChips = _chargeLotteryData.currentJackpot;

            _packVauleLabel.text = Utils.FormatBigInt(_chargeLotteryData.sendChips);
            UpdateLotteryBtnStatus();
        }

        private void RequestChargeLotteryBroadcast(ChargeLotteryRewardBroadcastData agr, bool isCache)
        {
            // A null or empty history leaves the previous marquee and list untouched.
            if (agr.historyList == null || !(agr.historyList.Count > 0)) { return; }
            _chargeLotteryBroadcastData.Clear();
            for (int i = 0; i < agr.historyList.Count; i++) {
                if (string.IsNullOrEmpty(agr.historyList[i])) { }
                else
                    _chargeLotteryBroadcastData.Add(agr.historyList[i]);
            }
            
            // Marquee labels are only created for non-cached replies; a cached reply updates the
            // data and the scroll list only.
            if (!isCache) {
                CreateBroadcastItem();
            }
            // Setting the count to zero before the real count makes the list refetch every item
            // through OnGetLotteryBroadcastItemByIndex.
            _lotteryBroadcastScroll.SetListItemCount(0, false);
            _lotteryBroadcastScroll.SetListItemCount(_chargeLotteryBroadcastData.Count, false);
        }

        /// <summary>
        /// Handles a draw result. It returns when the result is null, the config id is 0, or id
        /// minus one exceeds the frame count. Ids are 1-based, so id 1 lands on frame 0, the
        /// jackpot frame.
        /// </summary>
        private void RequestChargeLotteryReward(ChargeLotteryRewardData agr)
        {
            if (!(agr != null && agr.currentConfigItem.id - 1 <= _lotteryFrameList.Count) || agr.currentConfigItem.id == 0) { return; }
            // The button stays disabled during the spin; UpdateLotteryBtnStatus in the completion
            // callback can enable it again.
            _chargeBtn.GetComponent<NormalButton>().SetButtonDisabled(); 
            _fingerAnimNode.SetActive(false);
            EventCenter.Invoke("LobbyEventNames.EvtChangeBackgroundMusic", "CommonAudios/charge_lottery_bg.ogg");
            // Stops any earlier spin and clears its highlights, so only the new spin's highlight
            // is shown.
            StopLotteryAnim();
            HideAllItemMoveNode();
            // Runs when the highlight stops on the target. It starts the jackpot roll for id 1,
            // opens the reward UI, updates the remaining draw count from the result, refreshes the
            // button and restores lobby music.
            _lotteryAnimHandle = CoroutineProxy.Start(PlayLotteryAnim(agr.currentConfigItem.id - 1, () => {
                if (agr.currentConfigItem.id == 1) {
                    _targetValue = agr.jackpot;
                    PlayJackpotAnim();
                }
                ShowLotteryReward(agr);
                // Updated locally from the draw result instead of refetching lottery info.
                _chargeLotteryData.restOpCount = agr.restOpCount;
                UpdateLotteryBtnStatus();
                EventCenter.Invoke("LobbyEventNames.EvtChangeBackgroundMusic", "CommonAudios/lobby_bgm.mp3");
            }));
        }

        #endregion

        #region Event
        /// <summary>
        /// Both the record red dot and the bubble are shown only while the chargeLotteryRecord
        /// red-dot flag is set.
        /// </summary>
        private void OnRefreshRedDot(object agr)
        {
            _recordRedDot.SetActive(LobbyMgr.Instance.GetLobbyRedDotValue("chargeLotteryRecord"));
            bool isOpen = false;
            if(LobbyMgr.Instance.GetLobbyRedDotValue("chargeLotteryRecord"))
                isOpen = true;
            _bubble.SetActive(isOpen);
        }
        #endregion

        #region OnClick
        private void OnHelpClick()
        {
            UISingletonWindow<UIChargeLotteryRule>.Instance.Open();
        }

        private void OnRecordClick()
        {
            UISingletonWindow<UITaskLotteryRewardRecore>.Instance.Open(LotteryType.ChargeLottery);
        }

        private void OnChargeClick()
        {
            // With draws left, it asks the server to draw on the current configId. Otherwise it
            // opens the payment selector with the listed payments as a shop gift package.
            if (_chargeLotteryData.restOpCount > 0) {
                Singleton<ChargeLotteryInfo>.Instance.RequestChargeLotteryReward(_chargeLotteryData.configId, RequestChargeLotteryReward);
            }
            else {
                UIPaymentSelectData data = new UIPaymentSelectData();
                data.payments = _chargeLotteryData.payments;
                data.paymentType = MolCashcardPaymentType.shopGiftPkg;
                UISingletonWindow<UIPaymentSelect>.Instance.Open(data);
            }
        }

        private void OnJackpotClick()
        {
            UISingletonWindow<UIChargeLotteryJackpot>.Instance.Open();
        }

        private void OnLotteryBroadcasClick()
        {
            // Opens the full broadcast list only when it is not already shown.
            if (_lotteryBroadcastScrollNode == null || _lotteryBroadcastScrollNode.gameObject.activeSelf) { return; }
            _lotteryBroadcastScrollNode.gameObject.SetActive(true);
        }

        private void OnCloseLotteryBroadcasClick()
        {
            if (_lotteryBroadcastScrollNode == null) { return; }
            _lotteryBroadcastScrollNode.gameObject.SetActive(false);
        }
        #endregion

        #region 私有方法
        private void UpdateLotteryFrameItem()
        {
            if (_lotteryFrameList == null || !(_lotteryFrameList.Count > 0)) { return; }
            // Configs are bound by position. Configs beyond the 22 frames are ignored, and frames
            // without a config keep their old data.
            for (int i = 0; i < _chargeLotteryData.config.Count; i++) {
                if (i < _lotteryFrameList.Count) {
                    _lotteryFrameList[i].BindData(_chargeLotteryData.config[i]);
                }
            }
        }

        /// <summary>
        /// Builds the marquee labels and starts the scroll loop. With 8 entries, createNum is 5 and
        /// the width is 600*5+1 = 3001; labels show entries 0 to 4, one more shows entry 5, and
        /// _lastBroadcastIndex becomes 5. With 3 entries, createNum is 3-1 = 2 and the width is
        /// 1201; labels show entries 0 and 1, plus entry 0 again.
        /// </summary>
        private void CreateBroadcastItem()
        {
            if (_chargeLotteryBroadcastData == null || !(_chargeLotteryBroadcastData.Count > 0)) { return; }
            //根据剩余条数创建对应的Item
            int createNum = _chargeLotteryBroadcastData.Count > MaxCreateBroadcastCount ? MaxCreateBroadcastCount : _chargeLotteryBroadcastData.Count - 1;
            _broadcastTotalWidth = BroadcastWidth * createNum + 1;
            _lotteryBroadcastMoveNode.sizeDelta = new Vector2(_broadcastTotalWidth, 48);
            CDebug.Log("[ChargeLotteryPanel CreateBroadcastItem] _broadcastTotalWidth = {0}", _broadcastTotalWidth);

            // When the label count already equals createNum plus one, only the strip width
            // changes, and the existing labels and running marquee are kept as they are.
            if (_broadcastLabelList.Count == createNum + 1) { return; }
            // Creates only the labels not already present and fills them with entries in order.
            for (int i = _broadcastLabelList.Count; i < createNum; i++) {
                Transform tmpNode = UnityEngine.Object.Instantiate(_brodcastLabelItemPrefab);
                tmpNode.gameObject.SetActive(true);
                tmpNode.GetComponent<Text>().text = _chargeLotteryBroadcastData[i];
                tmpNode.SetParent(_lotteryBroadcastMoveNode, false);
                _broadcastLabelList.Add(tmpNode.GetComponent<Text>());
            }
            // With at least five entries, the extra label shows the entry after the last regular
            // label; otherwise it shows the first entry.
            _lastBroadcastIndex = _chargeLotteryBroadcastData.Count >= MaxCreateBroadcastCount ? createNum : 0;
            Transform newtmpNode = UnityEngine.Object.Instantiate(_brodcastLabelItemPrefab);
            newtmpNode.gameObject.SetActive(true);
            newtmpNode.GetComponent<Text>().text = _chargeLotteryBroadcastData[_lastBroadcastIndex];
            newtmpNode.SetParent(_lotteryBroadcastMoveNode, false);
            _broadcastLabelList.Add(newtmpNode.GetComponent<Text>());
            _lotteryBroadcastMoveNode.anchoredPosition = new Vector2(_broadcastTotalWidth * 0.5f, 0);   //为了消除移动的异样感先调整到起点
            _lotteryBroadcastNode.gameObject.SetActive(true);

            // Starts the loop through ShowInternal.
            StopBroadcastMove(true);
        }

        /// <summary>
        /// Runs one marquee cycle: the strip slides linearly from plus half to minus half of its
        /// width over 25 seconds. Texts then rotate when there are more entries than the cap, and
        /// StopBroadcastMove(true) starts the next cycle as a new coroutine.
        /// </summary>
        public IEnumerator ShowInternal()
        {
            Tween tween = null;
            _lotteryBroadcastMoveNode.DOKill();
            _lotteryBroadcastMoveNode.anchoredPosition = new Vector2(_broadcastTotalWidth * 0.5f, 0);   //为了消除移动的异样感先调整到起点
            tween = _lotteryBroadcastMoveNode.DOAnchorPos(new Vector2(-_broadcastTotalWidth * 0.5f, 0), 25f)
                .SetEase(Ease.Linear).OnUpdate(()=> {
                    if (null == _lotteryBroadcastMoveNode) {
                        CDebug.Log("[ChargeLotteryPanel] DOAnchorPos transform is null either");
                        tween.Kill();
                    }
                });
            yield return tween.WaitForCompletion();

            if (_chargeLotteryBroadcastData.Count > MaxCreateBroadcastCount && _lastBroadcastIndex < _chargeLotteryBroadcastData.Count) { //更新最新的广播数据
                UpdateNextBroadcastCount();
            }
            StopBroadcastMove(true);
        }

        /// <summary>
        /// Moves each label to the next entry, starting from _lastBroadcastIndex and wrapping past
        /// the end once. For 8 entries, 6 labels and last index 5, labels get entries 5, 6, 7, 0,
        /// 1, 2 and the last index becomes 2. The first label therefore repeats the entry that
        /// ended the previous cycle.
        /// </summary>
        private void UpdateNextBroadcastCount()
        {
            if (_broadcastLabelList == null || !(_broadcastLabelList.Count > 0)) { return; }
            for (int i = 0; i < _broadcastLabelList.Count; i++) {
                int index = _lastBroadcastIndex + i >= _chargeLotteryBroadcastData.Count ? _lastBroadcastIndex + i - _chargeLotteryBroadcastData.Count : _lastBroadcastIndex + i;
                _broadcastLabelList[i].text = _chargeLotteryBroadcastData[index];
                if (i == _broadcastLabelList.Count - 1) {
                    _lastBroadcastIndex = index;
                }
            }
        }

        /// <summary>
        /// Kills the strip's tweens and the marquee coroutine. With needRestart, a fresh
        /// ShowInternal cycle then starts from the strip's start position.
        /// </summary>
        private void StopBroadcastMove(bool needRestart = false)
        {
            if (_lotteryBroadcastMoveNode != null) {
                _lotteryBroadcastMoveNode.DOKill();
            }
            if (_broadcastMoveHandle != null) {
                CoroutineProxy.Stop(_broadcastMoveHandle);
                _broadcastMoveHandle = null;
            }
            if (needRestart) {
                _broadcastMoveHandle = CoroutineProxy.Start(ShowInternal());
            }
        }

        /// <summary>
        /// Steps a highlight around the ring four times, one frame per wait. At each step it turns
        /// the previous frame off, lights the current one and plays a tick sound. In the fourth
        /// pass, on reaching targetIndex, it plays the hit animation and win sound and invokes
        /// callback.
        /// </summary>
        private IEnumerator PlayLotteryAnim(int targetIndex, Action callback)
        {
            float time = 0.05f;
            float speed = 0.009f;
            int aheadCount = 12;
            // startIndex is 12 frames before the target, wrapping around the ring. For example,
            // target 5 gives 22 - 7 = 15, and target 20 gives 8.
            int startIndex = targetIndex < aheadCount ? _lotteryFrameList.Count - (aheadCount - targetIndex) : targetIndex - aheadCount;
            for (int a = 0; a < 4; a++) {
                for (int i = 0; i < _lotteryFrameList.Count; i++) {
                    yield return new WaitForSeconds(time);
                    // From startIndex on, the delay grows by speed times the distance from
                    // startIndex, and time is never reset, so the spin slows as it nears the
                    // target. Target 20 slows only in the last pass: waits go 0.05, 0.059, 0.077
                    // from frame 8. Target 5 slows from frame 15 in the third pass, then adds
                    // speed times (7 + i) in the fourth pass. A target of exactly 12 matches no
                    // branch and keeps a 0.05 s delay.
                    if (targetIndex > aheadCount && a > 2 && i >= startIndex) {
                        time += speed * (i - startIndex);
                    }
                    else if (targetIndex < aheadCount && a > 1 && i >= startIndex) {
                        time += speed * (i - startIndex);
                    }
                    else if (targetIndex < aheadCount && a > 2) {
                        time += speed * (_lotteryFrameList.Count - startIndex + i);
                    }
                    // The previous frame wraps from index 0 to the last frame.
                    int index = i == 0 ? _lotteryFrameList.Count - 1 : i - 1;
                    _lotteryFrameList[index].UpdateMoveNodeStatus(false);
                    _lotteryFrameList[i].UpdateMoveNodeStatus(true);

                    HotFixAudioPlayer.Play("CommonAudios/charge_lottery_loop.ogg");

                    // A hit only counts in the fourth pass, so the highlight always makes three
                    // full turns first.
                    if (a == 3 && i == targetIndex) {
                        _hitItemAnim.transform.position = _lotteryFrameList[targetIndex].transform.position;
                        _hitItemAnim.AnimationState.SetAnimation(0, "play1", false);

                        HotFixAudioPlayer.Play("CommonAudios/charge_lottery_normal_win.ogg");
                        StopLotteryAnim();
                        callback?.Invoke();
                        yield return null;
                    }
                }
            }
        }

        private void StopLotteryAnim()
        {
            if (_lotteryAnimHandle != null) {
                CoroutineProxy.Stop(_lotteryAnimHandle);
                _lotteryAnimHandle = null;
            }
        }

        /// <summary>
        /// Turns off the highlight on every frame, skipping null entries.
        /// </summary>
        private void HideAllItemMoveNode()
        {
            for (int i = 0; i < _lotteryFrameList.Count; i++) {
                if (_lotteryFrameList[i] != null) {
                    _lotteryFrameList[i].UpdateMoveNodeStatus(false);
                }
            }
        }
        #endregion
        #region 奖池数字滚动
        /// <summary>
        /// Jackpot value currently displayed. The info callback seeds it, and JackpotNumAnim moves
        /// it toward _targetValue.
        /// </summary>
        private long _potChips = 0;
        /// <summary>
        /// Value the roll ends on; it is set from a jackpot draw result or a jackpot refresh event.
        /// </summary>
        private long _targetValue = 0;

        private Coroutine _potNumHandler = null;

        /// <summary>
        /// Shows the looping jackpot number animation and plays its sound, then restarts the roll.
        /// JackpotNumAnim hides the animation when it finishes.
        /// </summary>
        private void PlayJackpotAnim()
        {
            _jackpotAnim.gameObject.SetActive(true);
            _jackpotAnim.AnimationState.SetAnimation(0, "number1", true);
            HotFixAudioPlayer.Play("CommonAudios/charge_lottery_jackopt.ogg");
            StopJackpotNumAnim();
            _potNumHandler = CoroutineProxy.Start(JackpotNumAnim());
        }

        /// <summary>
        /// Rolls the label from _potChips to _targetValue in steps of one thirtieth of the gap, one
        /// step per frame, clamped so it never overshoots. 1000 to 1300 steps by 10 for 30 frames.
        /// 1000 to 1010 truncates to 0, so the step becomes 1 and the roll takes 10 frames. 1300 to
        /// 1000 steps by -10.
        /// </summary>
        private IEnumerator JackpotNumAnim()
        {
            long diff = (_targetValue - _potChips) / 30;
            bool isAdd = _targetValue > _potChips;
            if (diff == 0) {
                diff = isAdd ? 1 : -1;
            }

            while (_potChips < _targetValue || _potChips > _targetValue) {
                yield return Yielders.EndOfFrame;
                _potChips += diff;
                if (isAdd) {
                    _potChips = (_potChips < _targetValue ? _potChips : _targetValue);
                }
                else {
                    _potChips = (_targetValue < _potChips ? _potChips : _targetValue);
                }

                _jackpotLabel.text = _potChips.FormatThousands();
            }

            // Settles on the exact target and hides the jackpot animation; this runs at once when
            // the values already match.
            _potChips = _targetValue;
            _jackpotLabel.text = _targetValue.FormatThousands();
            _jackpotAnim.gameObject.SetActive(false);
        }

        private void StopJackpotNumAnim()
        {
            if (_potNumHandler != null) {
                CoroutineProxy.Stop(_potNumHandler);
                _potNumHandler = null;
            }
        }
        #endregion



        /// <summary>
        /// Opens the reward UI for the drawn config item. Types 1, 2, 6 and 7 map to chips, gems,
        /// magic emoji and foca in the generic reward window. Any other type goes to the goods
        /// delivery window as a phone card awaiting a phone number. Both paths then refetch the
        /// broadcast list.
        /// </summary>
        private void ShowLotteryReward(ChargeLotteryRewardData agr)
        {
            GoodsRewardItem goodsRewardItem = agr.currentConfigItem.GetRewardItem();
            if (goodsRewardItem == null) { return; }
            if (goodsRewardItem.typ == 1 || goodsRewardItem.typ == 2 || goodsRewardItem.typ == 6 || goodsRewardItem.typ == 7) {
                RewardDatas rewardDatas = new RewardDatas();
                List<RewardData> list = new List<RewardData>();
                RewardData rewardData = new RewardData();
                if (goodsRewardItem.typ == 1) {
                    rewardData.rewardType = RewardItemType.chips;
                }
                else if (goodsRewardItem.typ == 2) {
                    rewardData.rewardType = RewardItemType.gem;
                }
                else if (goodsRewardItem.typ == 6) {
                    rewardData.rewardType = RewardItemType.magicEmoji;
                }
                else if (goodsRewardItem.typ == 7) {
                    rewardData.rewardType = RewardItemType.foca;
                }
                rewardData.count = goodsRewardItem.count;
                list.Add(rewardData);
                rewardDatas.rewardList = list;
                if (rewardData.rewardType == RewardItemType.chips) {
                    // The chip animation counts from the current balance minus the reward up to
                    // the current balance.
                    ChipsAnimData chipsAnimData = new ChipsAnimData {
                        openWindow = "Modules_Lobby/SignInModule/SignInPrefab/UISignIn",
                        moveTargetPos = UISingletonWindow<UILobby>.Instance.ChipsIconNodePos,
                        isShow = true,
                        startChips = Global.user.chips - goodsRewardItem.count,
                        endChips = Global.user.chips
                    };
                    UIReward.Show(rewardDatas, chipsAnimData);
                }
                else {
                    UIReward.Show(rewardDatas);
                }

                // Closing the reward window fires EVT_TASK_LOTTERY_RESTART.
                UISingletonWindow<UIReward>.Instance.SetCloseCallback(() => {
                    EventCenter.Invoke("LobbyEventNames.EVT_TASK_LOTTERY_RESTART");
                });
            }
            else {
                UIGoodsDeliverData deliverReward = new UIGoodsDeliverData();
                deliverReward.reward = goodsRewardItem;
                deliverReward.deliverId = agr.deliverId;
                deliverReward.orderId = agr.orderId;
                deliverReward.status = GoodsDeliverStatus.phoneCard_waitPhone;
                deliverReward.newGet = true;
                deliverReward.orderSrc = GoodsDeliverOrderSrc.taskLottery;
                GoodsDeliverInfo.GetGoodsRewardOpenWindow(deliverReward);
            }          
            Singleton<ChargeLotteryInfo>.Instance.GetChargeLotteryRewardBroadcast(RequestChargeLotteryBroadcast);
        }

        /// <summary>
        /// Refreshes the button and labels from _chargeLotteryData. With draws left, the button is
        /// green, shows the draw text and the finger hint. Otherwise it is purple and shows the
        /// first payment's price and currency, so payments must have at least one entry in that
        /// case.
        /// </summary>
        private void UpdateLotteryBtnStatus()
        {
            String btnLabel = _chargeLotteryData.restOpCount > 0 ? Language.GetText("ChargeLottery.lottery") : $"{Utils.FormatTHB(_chargeLotteryData.payments[0].price)}{_chargeLotteryData.payments[0].currency}";
            _countLabel.text = $"{_chargeLotteryData.todayPayCount}/{_chargeLotteryData.maxPayCount}";
            _chargeTipLabel.text = Language.GetText("ChargeLottery.chargeRewardTip", Utils.FormatBigInt(_chargeLotteryData.sendChips), 1);
            // The tip shows only when restOpCount is negative and today's payment count is below
            // the daily maximum.
            _chargeTipLabel.gameObject.SetActive(_chargeLotteryData.restOpCount < 0 && _chargeLotteryData.maxPayCount > _chargeLotteryData.todayPayCount);
            _countLabel.gameObject.SetActive(_chargeLotteryData.restOpCount <= 0);
            _chargeBtn.GetComponent<NormalButton>().ButtonType = _chargeLotteryData.restOpCount > 0 ? NormalBtnStyle.Green : NormalBtnStyle.Purple;
            _fingerAnimNode.SetActive(_chargeLotteryData.restOpCount > 0);
            // The button is disabled only when no draws are left and today's payment count equals
            // the daily maximum; every other state enables it.
            if (_chargeLotteryData.restOpCount <= 0 && _chargeLotteryData.maxPayCount == _chargeLotteryData.todayPayCount) {
                _chargeBtn.GetComponent<NormalButton>().SetButtonDisabled();
            }
            else {
                _chargeBtn.GetComponent<NormalButton>().SetButtonEnabled();
            }
            _chargeBtn.GetComponent<NormalButton>().SetButtonLabel(btnLabel);
        }

        /// <summary>
        /// Handles a jackpot refresh event carrying JSON with a jackpot field. A non-positive value
        /// keeps the current target, and the roll restarts from the displayed value either way.
        /// </summary>
        private void OnRefreshChargeLottryJackpot(object messageData)
        {
            var data = LitJson.JsonMapper.ToObject(StringUtils.ToString(messageData, ""));
            long jackpot = StringUtils.ToLong(data["jackpot"]);
            _targetValue = jackpot > 0 ? jackpot : _targetValue;
            StopJackpotNumAnim();
            _potNumHandler = CoroutineProxy.Start(JackpotNumAnim());
        }

        /// <summary>
        /// Item provider for the scroll list. It returns null for an index outside the list or an
        /// empty entry; otherwise it creates a ChargeLotteryBroadcastItem item and binds the text
        /// through a new wrapper on each call.
        /// </summary>
        private LoopListViewItem2 OnGetLotteryBroadcastItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index >= _chargeLotteryBroadcastData.Count) { return null; }
            List<String> dataSource = _chargeLotteryBroadcastData;
            LoopListViewItem2 item = null;
            if (index < 0 || index >= dataSource.Count) { return null; }
            String itemData = dataSource[index];
            if (itemData == null || String.IsNullOrEmpty(itemData)) { return null; }

            item = listView.NewListViewItem("ChargeLotteryBroadcastItem");
            ChargeLotteryBroadcastItem itemScript = new ChargeLotteryBroadcastItem(item.transform);
            itemScript.BindData(itemData);

            return item;
        }

        /// <summary>
        /// Stops the marquee and the jackpot roll and hides the broadcast list. OnDestroy also
        /// stops the spin and removes the three EventCenter listeners added in OnStart.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            StopBroadcastMove(false);
            StopJackpotNumAnim();
            OnCloseLotteryBroadcasClick();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshChargeLotteryJackpot", OnRefreshChargeLottryJackpot);
            EventCenter.RemoveListener("LobbyEventNames.EvtOnPayDeliverd", RequestChargeLotteryInfo);
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyRedDots", OnRefreshRedDot);
            StopBroadcastMove(false);
            StopJackpotNumAnim();
            StopLotteryAnim();
            OnCloseLotteryBroadcasClick();
        }
    }
}
