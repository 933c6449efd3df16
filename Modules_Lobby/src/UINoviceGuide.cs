/*
 * Runs a step-by-step lobby tutorial in a pop-up window. A dealer character slides in, a speech
 * bubble shows or types localized text, and a voice clip plays. A darkening mask with a hole, a
 * click-catching button and a finger animation then spotlight one lobby control at a time. OnShow
 * reads the stored step from NoviceGuideInfo and starts the matching coroutine; each coroutine
 * lays out the overlay, waits for a click flag, writes and reports the next step, and starts the
 * next coroutine or closes. OnBoreholeBtnClicked chooses which flag to set from
 * NoviceGuideInfo.CurStep, so that stored step is the state every coroutine and click shares.
 */
using System.Collections;
using DG.Tweening;
using DummyWorld;
using LitJson;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// The guide window is a pop-up singleton whose overlay parts are shared by every step; each
    /// step repositions and resizes the same nodes rather than owning its own.
    /// </summary>
    public class UINoviceGuide : UISingletonWindow<UINoviceGuide>
    {
        private const string LOGTAG = "UINoviceGuide";

        /// <summary>
        /// Prefab path the window is loaded from; the novice gift reward also passes it as the
        /// window its chip animation belongs to.
        /// </summary>
        public override string Bundle 
        { 
            get { return "Modules_Lobby/NoviceGuideModule/NoviceGuidePrefab/UINoviceGuide"; } 
        }

        public override WinType WinType 
        { 
            get { return WinType.PopUp; } 
        }

        /// <summary>
        /// Root of the dealer character; steps move it on local X with LocalPositionX and
        /// DOLocalMoveX, and flip it with a negative X scale when it stands on the right.
        /// </summary>
        private Transform _dealerNode;
        private Transform _tipBubble;
        /// <summary>
        /// Finger pointer placed with an offset from each step's target and shown only after the
        /// hole is laid out.
        /// </summary>
        private Transform _fingerSpNode;
        /// <summary>
        /// Extra content inside the bubble, shown only by the lucky card step through
        /// UpdateFocaConfig.
        /// </summary>
        private Transform _luckyCardNode;
        private Text _welcomeText;
        private Text _luckyCardPropText;
        private Text _luckyCardPriceText;
        private Text _luckCardNumText;
        /// <summary>
        /// Assigned nowhere in this class.
        /// </summary>
        private Button _giftBtn;
        /// <summary>
        /// Click catcher laid over the hole, or over the whole screen when any tap should advance;
        /// every click goes to OnBoreholeBtnClicked.
        /// </summary>
        private Button _boreholeBtn;
        /// <summary>
        /// Lives inside the bubble and is wired to the same handler as the hole button, so it
        /// advances whichever step is current.
        /// </summary>
        private Button _nextBtn;
        /// <summary>
        /// Play game bubble buttons, shown only in the play game step: one skips playing and
        /// continues the tour, the other jumps into the game.
        /// </summary>
        private Button _clearPlayGameBtn;
        private Button _playGameBtn;
        private Button _luckyCardbtn;
        private Image _phoneCardImg;
        /// <summary>
        /// Alpha on this group is the only thing that shows or hides the bubble; its GameObject
        /// stays active between steps.
        /// </summary>
        private CanvasGroup _welcomeBubbleGroup;
        private SkeletonGraphic _dealerSp;
        private SkeletonGraphic _giftSp;
        /// <summary>
        /// Mask with a cut-out hole; sizeDelta and localPosition are set per step so the hole
        /// frames the target control.
        /// </summary>
        private RectTransform _boreholeMask;
        /// <summary>
        /// Rect of the click catcher; most steps give it the hole's size and position so only the
        /// framed area advances the guide.
        /// </summary>
        private RectTransform _boreholeBtnRect;
        /// <summary>
        /// Second hole, used only in the sign-in reward step so the sign-in tab stays visible
        /// beside the reward.
        /// </summary>
        private RectTransform _leftTabBoreholeMask;
        /// <summary>
        /// Single bubble used by every step; its size, position and X scale change from step to
        /// step.
        /// </summary>
        private RectTransform _welcomeBubble;

        /// <summary>
        /// Target local X for the dealer's slide in the welcome step.
        /// </summary>
        private const float DEALER_WELCOME_POS_X = -425f;
        private const float DEALER_PLAY_GAME_POS_X = -410f;
        /// <summary>
        /// Lucky card step slides the dealer from 462 to this X while it is mirrored on the right.
        /// </summary>
        private const float DEALER_LUCKY_CARD_POS_X = 421f;
        private const float DEALER_WIDTH = 335f;
        private const float DEALER_LEFT_POS_X = -410f;
        /// <summary>
        /// Activity center step slides the mirrored dealer from 462 to this X.
        /// </summary>
        private const float DEALER_RIGHT_POS_X = 262f;
        /// <summary>
        /// Durations in seconds for the dealer fade-in and slide tweens.
        /// </summary>
        private const float DEALER_SHOW_TIME = 0.5f;
        private const float DEALER_MOVE_TIME = 0.5f;

        /// <summary>
        /// Parsed in OnShow from the parameter that Show(rebate) passes to Open.
        /// </summary>
        private int _rebate = 0;
        /// <summary>
        /// Hole sizes in canvas units, one per step; the click catcher usually takes the same size.
        /// </summary>
        private Vector2 _playNowBoreholeSize = new Vector2(325f, 432f);
        private Vector2 _welfareCenterBoreholeSize = new Vector2(100f, 80f);
        private Vector2 _noviceRewardBoreholeSize = new Vector2(245, 390f);
        private Vector2 _signinTabBoreholeSize = new Vector2(259f, 89f);
        private Vector2 _signinRewardBoreholeSize = new Vector2(170, 166);
        private Vector2 _luckyCardBoreholeSize = new Vector2(140, 130);
        private Vector2 _redeemCodeBoreholeSize = new Vector2(380, 100);
        private Vector2 _promoterCenterBoreholeSize = new Vector2(90, 80);
        /// <summary>
        /// Fixed bubble and finger offsets for steps whose layout does not depend on a looked-up
        /// target position.
        /// </summary>
        private Vector2 _playNowBubblePos = new Vector2(10f, -32f);
        private Vector2 _playNowFingerSpPos = new Vector2(380f, -8f);
        private Vector2 _welfareCenterBubblePos = new Vector2(-230f, -100f);
        private Vector2 _activityCenterBubblePos = new Vector2(35f, -100f);
        private Vector2 _activityCenterFingerSpPos = new Vector2(-71f, -75f);
        private Vector2 _giftPackCenterFingerSpPos = new Vector2(80f, -60f);
        private Vector2 _luckyCardBubblePos = new Vector2(-311f, -150f);
        private Vector2 _luckyCardFingerSpPos = new Vector2(219, -183);
        private Vector2 _promoterBubblePos = new Vector2(-54f, 22f);
        private Vector2 _redeemCodeBubblePos = new Vector2(-238, 120);
        private Vector2 _welcomeBubblePos = new Vector2(-200f, -1f);
        /// <summary>
        /// Bubble sizes; the big one fits the lucky card content, the small one the short one-line
        /// steps.
        /// </summary>
        private Vector2 _smallBubbleSize = new Vector2(400f, 205f);
        private Vector2 _middleBubbleSize = new Vector2(379, 240);
        private Vector2 _bigBubbleSize = new Vector2(478, 392);
        /// <summary>
        /// Snapshot of the stored step taken when the window is shown, used only to choose the
        /// starting coroutine.
        /// </summary>
        private NoviceGuideStep _curStep;
        /// <summary>
        /// Preview reward fetched in OnStart; static so it is kept at class level, and used by
        /// OnGiftAnimEvent when no claimed reward has arrived.
        /// </summary>
        private static RewardDatas s_guideReward;
        /// <summary>
        /// Reward actually granted by the novice gift claim; once set, it also blocks
        /// OnGiftBtnClicked from claiming again.
        /// </summary>
        private RewardDatas _guideReward;
        /// <summary>
        /// Kept so that a tap during the final step can stop ShowGuideEnd before its 5 second
        /// auto-close.
        /// </summary>
        private Coroutine _guideEndHandle;
        /// <summary>
        /// Handle returned by HotFixAudioPlayer.Play; -1 means no clip has been started.
        /// </summary>
        private int _guideAudio = -1;
        /// <summary>
        /// Click flags polled by the WaitUntil in each coroutine. OnBoreholeBtnClicked sets them
        /// according to the current step, and apart from _isClickRedeemCode, which is reset after
        /// each use, they only ever go from false to true.
        /// </summary>
        private bool _isClickNoviceGift = false;
        private bool _isClickWelfareCenter = false;
        private bool _isClickGetNovicePackReward = false;
        private bool _isClickSigninTab = false;
        private bool _isClickGetSigninReward = false;
        private bool _isClickActivityCenter = false;
        private bool _isClickGiftPackCenter = false;
        private bool _isClickLuckyCard = false;
        private bool _isClickPromoter = false;
        private bool _isClickSendChips = false;
        private bool _isClickRedeemCode = false;
        /// <summary>
        /// Makes the novice gift popup appear at most once even if the dealer animation raises its
        /// complete event more than once.
        /// </summary>
        private bool _hasShowReward = false;

        /// <summary>
        /// Runs once when the window is created: binds the nodes, then fetches the novice gift
        /// preview in the background.
        /// </summary>
        protected override void OnStart()
        {
            // Clears the base window's close-audio flag.
            isPlayCloseAudio = false;
            BindUI();
            // Only fills the fallback reward; the guide does not wait for this request before
            // showing the welcome step.
            NoviceGuideInfo.GetNoviceGiftPreview(jsonData =>
            {
                s_guideReward = new RewardDatas(jsonData["info"]["reward"].ToString());
            });
        }

        /// <summary>
        /// Looks up every overlay node by path under the prefab. Transform.Find returns null for a
        /// wrong path, so a renamed child makes the GetComponent call after it throw.
        /// </summary>
        private void BindUI()
        {
            _dealerNode = transform.Find("Content/Dealer");
            _dealerSp = _dealerNode.Find("DealerSp").GetComponent<SkeletonGraphic>();
            _boreholeBtn = transform.Find("Content/BoreholeBtn").GetComponent<Button>();
            _boreholeBtnRect = _boreholeBtn.GetComponent<RectTransform>();
            _boreholeMask = transform.Find("Content/BoreholeMask").GetComponent<RectTransform>();
            _leftTabBoreholeMask = transform.Find("Content/LeftTabBoreholeMask").GetComponent<RectTransform>();
            _welcomeBubble = transform.Find("Content/Bubble").GetComponent<RectTransform>();
            _welcomeText = _welcomeBubble.Find("Text").GetComponent<Text>();
            _welcomeBubbleGroup = _welcomeBubble.GetComponent<CanvasGroup>();
            _nextBtn = _welcomeBubble.Find("NextBtn").GetComponent<Button>();
            _clearPlayGameBtn = _welcomeBubble.Find("ClearPlayGameBtn").GetComponent<Button>();
            _playGameBtn = _welcomeBubble.Find("PlayGmaeBtn").GetComponent<Button>();
            // Initializes the skeleton before its AnimationState is used, so the event
            // subscription on the next line has a state to attach to.
            _dealerSp.Initialize(false);
            _dealerSp.AnimationState.Event += OnGiftAnimEvent;
            _fingerSpNode = transform.Find("Content/FingerSp");
            // Both the hole button and the bubble's next button call the same step-driven handler.
            _boreholeBtn.onClick.AddListener(OnBoreholeBtnClicked);
            _nextBtn.onClick.AddListener(OnBoreholeBtnClicked);
            _clearPlayGameBtn.onClick.AddListener(OnClearPlayGameClcik);
            _playGameBtn.onClick.AddListener(OnPlayGameClcik);
            _luckyCardNode = transform.Find("Content/Bubble/LuckyCardNode");
            _luckCardNumText = _luckyCardNode.Find("NumText").GetComponent<Text>();
            _luckyCardPropText = _luckyCardNode.Find("RichText/PropText").GetComponent<Text>();
            _luckyCardPriceText = _luckyCardNode.Find("RichText/PriceText").GetComponent<Text>();
            _luckyCardbtn = _luckyCardNode.Find("CommonBtn").GetComponent<Button>();
            _luckyCardbtn.onClick.AddListener(OnLuckyCardBtnClick);
            _phoneCardImg = _luckyCardNode.Find("RichText/PhoneCard").GetComponent<Image>();
        }

        /// <summary>
        /// Reacts to a Spine event named complete from the dealer skeleton, which plays play3 after
        /// the gift click, and turns it into the novice gift popup. Chip example: user holds 0
        /// because the balance has not been refreshed, and the reward is 1000. Start = 0 − 1000 →
        /// clamped to 0, and end 0 → replaced by 1000, so the animation counts from 0 to 1000.
        /// </summary>
        private void OnGiftAnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            if (e.Data.Name == "complete")
            {
                if (_hasShowReward)
                    return;

                // Prefers the reward the server actually granted and falls back to the preview
                // when the claim has not answered.
                var reward = _guideReward != null ? _guideReward : s_guideReward;
                // Duration 0 hides the dealer at once, so it is gone before the popup appears.
                _dealerSp.DOFade(0, 0);

                if (reward.Chips > 0)
                {
                    ChipsAnimData chipsData = new ChipsAnimData
                    {
                        openWindow = Bundle,
                        moveTargetPos = UISingletonWindow<UILobby>.Instance.ChipsIconNodePos,
                        isShow = true,
                        startChips = Global.user.chips - reward.Chips,
                        endChips = Global.user.chips,
                    };

                    // Clamp so the counter never starts below zero when the balance already
                    // includes less than the reward.
                    if (chipsData.startChips < 0)
                    {
                        chipsData.startChips = 0;
                    }
                    // If the balance is not positive, the reward amount becomes the end value so
                    // the counter still has somewhere to go.
                    if (chipsData.endChips <= 0)
                    {
                        chipsData.endChips = reward.Chips;
                    }

                    UIReward.Show(reward, chipsData);
                }
                else 
                {
                    UIReward.Show(reward);
                }

                _hasShowReward = true;
                // Only closing the popup moves the tour on: overlay reset, step set to PlayGame
                // and reported, then the play game step starts.
                UIReward.Instance.SetCloseCallback(() =>
                {
                    HideGuideAnimAndBubble();
                    NoviceGuideInfo.CurStep = NoviceGuideStep.PlayGame;
                    NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.PlayGame, GuideStepType.Lobby);
                    CoroutineProxy.Start(ShowPlayGameGuide());
                });
            }
        }

        /// <summary>
        /// Runs on every open. It closes other pop-ups first so the overlay sits over the bare
        /// lobby, then resumes from whatever step NoviceGuideInfo has stored.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            _rebate = StringUtils.ToInt(param);
            UIManager.Instance.ClosePopupWindows();
            _curStep = NoviceGuideInfo.CurStep;
            LobbyLog.Log(LOGTAG, "OnShow _curStep = " + _curStep.ToString());

            switch (_curStep)
            {
                // First entry ever: the step is promoted to Welcome and reported before the
                // welcome animation starts.
                case NoviceGuideStep.Start:
                    NoviceGuideInfo.CurStep = NoviceGuideStep.Welcome;
                    NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.Welcome, GuideStepType.Lobby);
                    CoroutineProxy.Start(ShowWelComeAnim());
                    break;
                case NoviceGuideStep.Welcome:
                    CoroutineProxy.Start(ShowWelComeAnim());
                    break;
                case NoviceGuideStep.PlayGame:
                    CoroutineProxy.Start(ShowPlayGameGuide());
                    break;
                case NoviceGuideStep.WelfareCenter:
                    CoroutineProxy.Start(ShowWelfareCenterGuide());
                    break;
                case NoviceGuideStep.NoviceReward:
                    CoroutineProxy.Start(ShowNoviceRewardGuide());
                    break;
                case NoviceGuideStep.SigninTab:
                    CoroutineProxy.Start(ShowSigninTabGuide());
                    break;
                case NoviceGuideStep.SigninReward:
                    CoroutineProxy.Start(ShowSignInRewardGuide());
                    break;
                case NoviceGuideStep.ActivityCenter:
                    CoroutineProxy.Start(ShowActivityCenterGuide());
                    break;
                case NoviceGuideStep.GiftPack:
                    CoroutineProxy.Start(ShowGiftPackCenterGuide());
                    break;
                // The handle is kept here as well as at the end of the gift pack step, so
                // OnBoreholeBtnClicked can stop the final step whichever way it was reached.
                case NoviceGuideStep.GuideEnd:
                    _guideEndHandle = CoroutineProxy.Start(ShowGuideEnd());
                    break;
                case NoviceGuideStep.LuckyCard:
                    CoroutineProxy.Start(ShowLuckyCardGuide());
                    break;
                case NoviceGuideStep.Promoter:
                    CoroutineProxy.Start(ShowPromoterGuide());
                    break;
                case NoviceGuideStep.RedeemCode:
                    CoroutineProxy.Start(ShowRedeemCodeGuide());
                    break;
                case NoviceGuideStep.SendChips:
                    CoroutineProxy.Start(ShowSendChipsGuide());
                    break;
                // Done and any step without a guide here finish the tour: it is recorded as Done
                // and the window closes.
                default:
                    NoviceGuideInfo.CurStep = NoviceGuideStep.Done;
                    NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.Done, GuideStepType.Lobby);
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Opening step. The dealer starts off-screen at −Screen.width / 2 using integer division,
        /// for example width 1920 gives −960. It slides to −425 and the welcome text types out. A
        /// full-screen catcher then waits for any tap, which claims the gift and switches to the
        /// play3 animation.
        /// </summary>
        private IEnumerator ShowWelComeAnim()
        {
            NoviceGuideInfo.CurStep = NoviceGuideStep.Welcome;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.Welcome, GuideStepType.Lobby);
            _welcomeBubble.sizeDelta = _smallBubbleSize;
            _welcomeBubble.localPosition = _welcomeBubblePos;
            _dealerSp.DOFade(1, DEALER_SHOW_TIME);
            // −(Screen.width) / 2 is integer division, so an odd width rounds toward zero, for
            // example 1921 gives −960.
            _dealerNode.LocalPositionX(-(Screen.width) / 2);
            _dealerSp.AnimationState.SetAnimation(0, "play2", true);
            // The local variable is reused for the typing tween below, so each WaitForCompletion
            // waits on a different tween.
            var twn = _dealerNode.DOLocalMoveX(DEALER_WELCOME_POS_X, DEALER_MOVE_TIME);
            yield return twn.WaitForCompletion();
            _welcomeBubbleGroup.alpha = 1;
            // Types the localized welcome over 2 seconds at constant speed; the application's
            // product name is passed as the text argument.
            twn = _welcomeText.DOText(Language.GetText("NoviceGuide.welcome", Application.productName), 2f, true).SetEase(Ease.Linear);
            _guideAudio = HotFixAudioPlayer.Play("GuideAudios/lobby_guide_welcome.ogg");
            // Catcher covers the whole screen at the centre, so any tap counts as the gift click.
            _boreholeBtnRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            _boreholeBtnRect.localPosition = Vector2.zero;
            _fingerSpNode.localPosition = new Vector2(-225.0f, -80.0f);
            _boreholeBtn.gameObject.SetActive(true);
            _fingerSpNode.gameObject.SetActive(true);
            // A tap during typing already sets the flag, so the WaitUntil that follows passes at
            // once when typing ends.
            yield return twn.WaitForCompletion();
            yield return new WaitUntil(() => { return _isClickNoviceGift; });
            StopGuideAudio();
            // Starts the server claim; the popup itself comes from OnGiftAnimEvent when the dealer
            // skeleton raises its complete event.
            OnGiftBtnClicked();
            _dealerSp.AnimationState.SetAnimation(0, "play3", false);
            _welcomeBubbleGroup.alpha = 0;
            _fingerSpNode.gameObject.SetActive(false);
        }

        /// <summary>
        /// Claims the novice gift once. The callback sets the step to PlayGame whatever the return
        /// code; the granted reward is stored only when retCode is 0, leaving the preview as the
        /// fallback otherwise.
        /// </summary>
        private void OnGiftBtnClicked()
        {
            if (_guideReward != null)
                return;

            NoviceGuideInfo.GetNoviceGift((retCode, jsonData) =>
            {
                NoviceGuideInfo.CurStep = NoviceGuideStep.PlayGame;
                NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.PlayGame, GuideStepType.Lobby);

                if (retCode == 0)
                {
                    _guideReward = new RewardDatas(jsonData["info"]["reward"].ToString());
                }
            });
        }

        /// <summary>
        /// Spotlights the main game entry, with its position taken from the lobby and converted
        /// into this window's local space. The coroutine ends without waiting for a click, because
        /// the two bubble buttons decide the next move.
        /// </summary>
        private IEnumerator ShowPlayGameGuide()
        {
            _boreholeMask.sizeDelta = _playNowBoreholeSize;
            _welcomeBubble.sizeDelta = _smallBubbleSize;
            NoviceGuideInfo.CurStep = NoviceGuideStep.PlayGame;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.PlayGame, GuideStepType.Lobby);
            Vector3 gameEntryWorldPos = UISingletonWindow<UILobby>.Instance.GetMainGameItemWorldPos();
            Vector3 gameEntryPos = transform.InverseTransformPoint(gameEntryWorldPos);
            // 167.5 is half of DEALER_WIDTH. For an entry at x = 100 the target is 100 − 167.5 −
            // 200 = −267.5; the dealer starts 200 further left at −467.5 and slides right.
            var dealerTargetX = gameEntryPos.x - 167.5f - 200f;
            _dealerSp.AnimationState.SetAnimation(0, "play1", true);
            _dealerNode.LocalPositionX(dealerTargetX - 200f);
            _dealerSp.DOFade(1, 0);
            var twn = _dealerNode.DOLocalMoveX(dealerTargetX, DEALER_MOVE_TIME);
            yield return twn.WaitForCompletion();
            // The bubble sits 180 to the right of the entry and the finger 540 to the right, for
            // example at 280 and 640 when the entry is at x = 100.
            _welcomeBubble.localPosition = new Vector2(gameEntryPos.x + 180, gameEntryPos.y);
            _welcomeBubble.gameObject.SetActive(true);
            _welcomeBubbleGroup.alpha = 1;
            _welcomeText.text = Language.GetText("NoviceGuide.playNowDummy", true);
            _guideAudio = HotFixAudioPlayer.Play("GuideAudios/lobby_guide_play_game.ogg");
            _fingerSpNode.localPosition = new Vector2(gameEntryPos.x + 540.0f, gameEntryPos.y + 20.0f);
            _fingerSpNode.gameObject.SetActive(true);
            _boreholeMask.localPosition = gameEntryPos;
            _clearPlayGameBtn.gameObject.SetActive(true);
            _playGameBtn.gameObject.SetActive(true);
            _boreholeMask.gameObject.SetActive(true);
        }

        /// <summary>
        /// Stores WelfareCenter before jumping into the game, so the next time the guide opens it
        /// resumes at the welfare center step.
        /// </summary>
        private void OnPlayGameClcik()
        {
            StopGuideAudio();
            NoviceGuideInfo.CurStep = NoviceGuideStep.WelfareCenter;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.WelfareCenter, GuideStepType.Lobby);
            JumpToActionMgr.JumpTo(JumpToActionType.Dummy);
            HideGuideAnimAndBubble();
            Close();
        }

        /// <summary>
        /// Skips playing and goes straight on to the welfare center step without closing the
        /// window.
        /// </summary>
        private void OnClearPlayGameClcik()
        {
            StopGuideAudio();
            NoviceGuideInfo.CurStep = NoviceGuideStep.WelfareCenter;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.WelfareCenter, GuideStepType.Lobby);
            HideGuideAnimAndBubble();
            CoroutineProxy.Start(ShowWelfareCenterGuide());
        }

        /// <summary>
        /// Frames the lobby's welfare center button with a hole and catcher of the same size at the
        /// same spot. The dealer slides in from −610 to −410, and after the tap the tour continues
        /// with the novice reward step.
        /// </summary>
        private IEnumerator ShowWelfareCenterGuide()
        {
            _boreholeMask.sizeDelta = _welfareCenterBoreholeSize;
            _boreholeBtnRect.sizeDelta = _welfareCenterBoreholeSize;
            _welcomeBubble.sizeDelta = _smallBubbleSize;
            Vector3 WelfareCenterPos = transform.InverseTransformPoint(UISingletonWindow<UILobby>.Instance.GetWelfareCenterBtnWorldPos());
            _boreholeMask.localPosition = new Vector2(WelfareCenterPos.x, WelfareCenterPos.y);
            _boreholeBtn.transform.localPosition = new Vector2(WelfareCenterPos.x, WelfareCenterPos.y);
            _dealerNode.LocalPositionX(-610f);
            _welcomeBubble.localPosition = _welfareCenterBubblePos;
            _fingerSpNode.localPosition = new Vector2(WelfareCenterPos.x + 70.0f, WelfareCenterPos.y - 0.0f);
            _dealerSp.DOFade(1, 0);
            var twn = _dealerNode.DOLocalMoveX(-410f, DEALER_MOVE_TIME);
            yield return twn.WaitForCompletion();
            _boreholeMask.gameObject.SetActive(true);
            _boreholeBtn.gameObject.SetActive(true);
            _welcomeBubbleGroup.alpha = 1;
            _welcomeText.text = Language.GetText("NoviceGuide.welfareCenterGuide", true);
            _guideAudio = HotFixAudioPlayer.Play("GuideAudios/lobby_guide_welfare_center.ogg");
            _fingerSpNode.gameObject.SetActive(true);
            yield return new WaitUntil(() => { return _isClickWelfareCenter; });
            StopGuideAudio();
            HideGuideAnimAndBubble();
            NoviceGuideInfo.CurStep = NoviceGuideStep.NoviceReward;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.NoviceReward, GuideStepType.Lobby);
            CoroutineProxy.Start(ShowNoviceRewardGuide());
        }

        /// <summary>
        /// If the novice reward is not flagged or not open, the whole tour ends as Done and the
        /// remaining steps are skipped. Otherwise it opens the novice reward panel and waits for
        /// both the window and the panel before reading the target position. After the tap it
        /// claims reward 0 and moves on only once the reward popup is closed.
        /// </summary>
        private IEnumerator ShowNoviceRewardGuide()
        {
            if (!LobbyMgr.Instance.GetLobbyRedDotValue("novice") ||
                !LobbyMgr.Instance.IsNoviceRewardOpen())
            {
                NoviceGuideInfo.CurStep = NoviceGuideStep.Done;
                NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.Done, GuideStepType.Lobby);
                Close();
                yield break;
            }

            UIWelfareCenter.Instance.Open(WelfareType.NoviceReward);
            yield return new WaitUntil(() => { return UIWelfareCenter.Instance.IsOpened; });
            _boreholeMask.sizeDelta = _noviceRewardBoreholeSize;
            _boreholeBtnRect.sizeDelta = _noviceRewardBoreholeSize;
            // Sizes are set before this wait; the position is read only after the panel reports
            // itself open.
            yield return new WaitUntil(() => { return UIWelfareCenter.Instance.GetPanelByTypeIsOpened(WelfareType.NoviceReward); });
            Vector3 noviceRewardPos = transform.InverseTransformPoint(UIWelfareCenter.Instance.GetNoviceRewardPos());
            _fingerSpNode.localPosition = new Vector2(noviceRewardPos.x + 106f, noviceRewardPos.y - 160f);
            _boreholeMask.localPosition = new Vector2(noviceRewardPos.x, noviceRewardPos.y - 8f);
            _boreholeBtnRect.localPosition = new Vector2(noviceRewardPos.x, noviceRewardPos.y - 8f);
            _boreholeMask.gameObject.SetActive(true);
            _boreholeBtn.gameObject.SetActive(true);
            _fingerSpNode.gameObject.SetActive(true);
            yield return new WaitUntil(() => { return _isClickGetNovicePackReward; });
            // Button and finger are hidden while the claim is in flight.
            _boreholeBtn.gameObject.SetActive(false);
            _fingerSpNode.gameObject.SetActive(false);
            bool isGetRewardSucce = false;
            // Nothing on this path sets isGetRewardSucce apart from the popup close inside this
            // callback.
            NoviceRewardInfo.RequestGetReward(0, (rewardData) =>
            {
                if (rewardData.Chips > 0)
                {
                    ChipsAnimData chipsData = new ChipsAnimData
                    {
                        openWindow = "Modules_Lobby/SignInModule/SignInPrefab/UISignIn",
                        moveTargetPos = UISingletonWindow<UILobby>.Instance.ChipsIconNodePos,
                        isShow = true,
                        startChips = Global.user.chips - rewardData.Chips,
                        endChips = Global.user.chips,
                    };

                    UIReward.Show(rewardData, chipsData);
                }
                else
                {
                    UIReward.Show(rewardData);
                }

                UIReward.Instance.SetCloseCallback(() => { isGetRewardSucce = true; });
                // Notifies listeners that novice item 0 has been claimed.
                EventCenter.Invoke("LobbyEventNames.EvtSetNoviceItemHasGot", 0);
            });
            yield return new WaitUntil(() => { return isGetRewardSucce; });
            HideGuideAnimAndBubble();
            NoviceGuideInfo.CurStep = NoviceGuideStep.SigninTab;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.SigninTab, GuideStepType.Lobby);
            CoroutineProxy.Start(ShowSigninTabGuide());
        }

        /// <summary>
        /// Frames the sign-in tab of the welfare center. The 0.05 second wait gives the opened
        /// window a moment before the tab position is sampled. The hole sits 120 to the right of
        /// the tab's reported point.
        /// </summary>
        private IEnumerator ShowSigninTabGuide()
        {
            _boreholeMask.sizeDelta = _signinTabBoreholeSize;
            _boreholeBtnRect.sizeDelta = _signinTabBoreholeSize;
            UIWelfareCenter.Instance.Open();
            yield return new WaitUntil(() => { return UIWelfareCenter.Instance.IsOpened; });
            yield return Yielders.GetWaitForSeconds(0.05f);
            Vector3 siginTabPos = transform.InverseTransformPoint(UIWelfareCenter.Instance.GetSigninTabPos());
            _boreholeMask.localPosition = new Vector2(siginTabPos.x + 120f, siginTabPos.y);
            _boreholeBtnRect.localPosition = new Vector2(siginTabPos.x + 120f, siginTabPos.y);
            _fingerSpNode.localPosition = new Vector2(siginTabPos.x + 210f, siginTabPos.y - 30f);
            _boreholeMask.gameObject.SetActive(true);
            _boreholeBtn.gameObject.SetActive(true);
            _fingerSpNode.gameObject.SetActive(true);
            yield return new WaitUntil(() => { return _isClickSigninTab; });
            // The catcher covers the real tab, so the guide switches the welfare center to the
            // sign-in panel itself after the tap.
            UIWelfareCenter.Instance.Open(WelfareType.SignIn);
            HideGuideAnimAndBubble();
            NoviceGuideInfo.CurStep = NoviceGuideStep.SigninReward;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.SigninReward, GuideStepType.Lobby);
            CoroutineProxy.Start(ShowSignInRewardGuide());
        }

        /// <summary>
        /// Ends the tour as Done when the sign-in item is not flagged or the sign-in function is
        /// closed. Otherwise the tab stays visible through the second hole while the main hole
        /// frames the reward. A tap claims day 1 of the daily sign-in and waits for the popup to
        /// close before closing the welfare center.
        /// </summary>
        private IEnumerator ShowSignInRewardGuide()
        {
            if (!LobbyMgr.Instance.GetLobbyRedDotValue("sign") ||
                !LobbyMgr.Instance.IsFuncOpen("sign"))
            {
                NoviceGuideInfo.CurStep = NoviceGuideStep.Done;
                NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.Done, GuideStepType.Lobby);
                Close();
                yield break;
            }
            
            _boreholeMask.sizeDelta = _signinRewardBoreholeSize;
            _boreholeBtnRect.sizeDelta = _signinRewardBoreholeSize;
            _leftTabBoreholeMask.sizeDelta = _signinTabBoreholeSize;
            UIWelfareCenter.Instance.Open(WelfareType.SignIn);
            yield return new WaitUntil(() => { return UIWelfareCenter.Instance.IsOpened; });
            yield return new WaitUntil(() => { return UIWelfareCenter.Instance.GetPanelByTypeIsOpened(WelfareType.SignIn); });
            Vector3 siginRewardTabPos = transform.InverseTransformPoint(UIWelfareCenter.Instance.GetSignInRewardPos());
            Vector3 siginTabPos = transform.InverseTransformPoint(UIWelfareCenter.Instance.GetSigninTabPos());
            _leftTabBoreholeMask.localPosition = new Vector2(siginTabPos.x + 120f, siginTabPos.y + 5f);
            _boreholeMask.localPosition = new Vector2(siginRewardTabPos.x + 20f, siginRewardTabPos.y + 30f);
            _boreholeBtnRect.localPosition = new Vector2(siginRewardTabPos.x + 20f, siginRewardTabPos.y + 30f);
            _fingerSpNode.localPosition = new Vector2(siginRewardTabPos.x + 55f, siginRewardTabPos.y - 30f);
            _leftTabBoreholeMask.gameObject.SetActive(true);
            _boreholeMask.gameObject.SetActive(true);
            _boreholeBtn.gameObject.SetActive(true);
            _fingerSpNode.gameObject.SetActive(true);
            yield return new WaitUntil(() => { return _isClickGetSigninReward; });
            _boreholeBtn.gameObject.SetActive(false);
            _fingerSpNode.gameObject.SetActive(false);
            bool isGetRewardSucce = false;
            SignInInfo.GetSignInReward(SignInType.Day, 1, (rewardData) =>
            {
                // Raised as soon as the claim answers, before the popup is shown.
                EventCenter.Invoke("LobbyEventNames.EvtSetSigninItemHasGot", 0);

                if (rewardData.Chips > 0)
                {
                    ChipsAnimData chipsData = new ChipsAnimData
                    {
                        openWindow = "Modules_Lobby/SignInModule/SignInPrefab/UISignIn",
                        moveTargetPos = UISingletonWindow<UILobby>.Instance.ChipsIconNodePos,
                        isShow = true,
                        startChips = Global.user.chips - rewardData.Chips,
                        endChips = Global.user.chips,
                    };

                    UIReward.Show(rewardData, chipsData);
                }
                else
                {
                    UIReward.Show(rewardData);
                }

                UIReward.Instance.SetCloseCallback(() => { isGetRewardSucce = true; });
            });
            yield return new WaitUntil(() => { return isGetRewardSucce; });
            HideGuideAnimAndBubble();
            // The welfare center is closed here so the next step spotlights the bare lobby.
            UIWelfareCenter.Instance.Close();
            NoviceGuideInfo.CurStep = NoviceGuideStep.ActivityCenter;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.ActivityCenter, GuideStepType.Lobby);
            CoroutineProxy.Start(ShowActivityCenterGuide());
        }

        /// <summary>
        /// Spotlights the activity center button with the dealer on the right side. The dealer and
        /// bubble are mirrored with an X scale of −1, and the text is flipped back so it reads
        /// normally inside the mirrored bubble. The next button gets −0.5 so it keeps its half size
        /// under the mirror, and HideGuideAnimAndBubble restores all of these scales.
        /// </summary>
        private IEnumerator ShowActivityCenterGuide()
        {
            _boreholeMask.sizeDelta = _welfareCenterBoreholeSize;
            _welcomeBubble.sizeDelta = _smallBubbleSize;
            Vector3 activityCenterPos = transform.InverseTransformPoint(UISingletonWindow<UILobby>.Instance.GetActivityCenterBtnWorldPos());
            _boreholeMask.localPosition = activityCenterPos;
            _boreholeBtnRect.localPosition = activityCenterPos;
            _dealerNode.LocalPositionX(462f);
            _welcomeBubble.localPosition = _activityCenterBubblePos;
            _fingerSpNode.localPosition = new Vector2(activityCenterPos.x + 70.0f, activityCenterPos.y - 0.0f);
            _welcomeText.text = Language.GetText("NoviceGuide.activityCenterGuide", true);
            _guideAudio = HotFixAudioPlayer.Play("GuideAudios/lobby_guide_activity_center.ogg");
            _dealerNode.LocalScaleX(-1f);
            _welcomeBubble.LocalScaleX(-1f);
            _welcomeText.transform.LocalScaleX(-1f);
            _nextBtn.transform.LocalScaleX(-0.5f);
            _dealerSp.DOFade(1, 0);
            // Dealer is placed at 462 and slides left to 262.
            var twn = _dealerNode.DOLocalMoveX(DEALER_RIGHT_POS_X, DEALER_MOVE_TIME);
            yield return twn.WaitForCompletion();
            _boreholeMask.gameObject.SetActive(true);
            _fingerSpNode.gameObject.SetActive(true);
            _boreholeBtn.gameObject.SetActive(true);
            _welcomeBubbleGroup.alpha = 1;
            yield return new WaitUntil(() => { return _isClickActivityCenter; });
            StopGuideAudio();
            HideGuideAnimAndBubble();
            // No panel is opened after the tap; the tour goes straight on to the gift pack step.
            NoviceGuideInfo.CurStep = NoviceGuideStep.GiftPack;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.GiftPack, GuideStepType.Lobby);
            CoroutineProxy.Start(ShowGiftPackCenterGuide());
        }

        /// <summary>
        /// Ends the tour as Done when the gift center is closed. Otherwise it frames the gift pack
        /// button with the dealer back on the left, then hands over to the final step and keeps its
        /// coroutine handle.
        /// </summary>
        private IEnumerator ShowGiftPackCenterGuide()
        {
            if (!LobbyMgr.Instance.IsGiftCenterOpen())
            {
                NoviceGuideInfo.CurStep = NoviceGuideStep.Done;
                NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.Done, GuideStepType.Lobby);
                Close();
                yield break;
            }

            _boreholeMask.sizeDelta = _welfareCenterBoreholeSize;
            _welcomeBubble.sizeDelta = _smallBubbleSize;
            Vector3 giftPackCenterPos = transform.InverseTransformPoint(UISingletonWindow<UILobby>.Instance.GetGiftPackCenterBtnWorldPos());
            _boreholeMask.localPosition = giftPackCenterPos;
            _boreholeBtnRect.localPosition = giftPackCenterPos;
            _dealerNode.LocalPositionX(-610f);
            _welcomeBubble.localPosition = _welfareCenterBubblePos;
            _fingerSpNode.localPosition = new Vector2(giftPackCenterPos.x + 70.0f, giftPackCenterPos.y - 0.0f);
            _welcomeText.text = Language.GetText("NoviceGuide.giftPackCenterGuide", true);
            _guideAudio = HotFixAudioPlayer.Play("GuideAudios/lobby_guide_gift_pack.ogg");
            _dealerSp.DOFade(1, 0);
            var twn = _dealerNode.DOLocalMoveX(-410f, DEALER_MOVE_TIME);
            yield return twn.WaitForCompletion();
            _boreholeMask.gameObject.SetActive(true);
            _fingerSpNode.gameObject.SetActive(true);
            _boreholeBtn.gameObject.SetActive(true);
            _welcomeBubbleGroup.alpha = 1;
            yield return new WaitUntil(() => { return _isClickGiftPackCenter; });
            StopGuideAudio();
            HideGuideAnimAndBubble();
            NoviceGuideInfo.CurStep = NoviceGuideStep.GuideEnd;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.GuideEnd, GuideStepType.Lobby);
            _guideEndHandle = CoroutineProxy.Start(ShowGuideEnd());
        }

        /// <summary>
        /// Final message. After the end tip has typed, a full-screen catcher is enabled, and the
        /// guide closes itself after 5 seconds. A tap within those 5 seconds goes through the
        /// GuideEnd branch, which stops this coroutine through _guideEndHandle and closes at once.
        /// </summary>
        private IEnumerator ShowGuideEnd()
        {
            _welcomeBubble.sizeDelta = _smallBubbleSize;
            _welcomeBubble.localPosition = _welcomeBubblePos;
            _welcomeText.text = "";
            _dealerSp.DOFade(1, DEALER_SHOW_TIME);
            _dealerNode.LocalPositionX(-(Screen.width) / 2);
            _dealerSp.AnimationState.SetAnimation(0, "play1", true);
            var twn = _dealerNode.DOLocalMoveX(DEALER_WELCOME_POS_X, DEALER_MOVE_TIME);
            yield return twn.WaitForCompletion();
            _welcomeBubbleGroup.alpha = 1;
            twn = _welcomeText.DOText(Language.GetText("NoviceGuide.guideEndTip", true), 2f, true).SetEase(Ease.Linear);
            _guideAudio = HotFixAudioPlayer.Play("GuideAudios/lobby_guide_end.ogg");
            _boreholeBtnRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            _boreholeBtnRect.localPosition = Vector2.zero;
            yield return twn.WaitForCompletion();
            // The catcher appears only after typing ends, so taps during typing cannot end the
            // guide.
            _boreholeBtn.gameObject.SetActive(true);
            yield return Yielders.GetWaitForSeconds(5);
            StopGuideAudio();
            NoviceGuideInfo.CurStep = NoviceGuideStep.Done;
            NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.Done, GuideStepType.Lobby);
            Close();
        }

        /// <summary>
        /// Fills the lucky card content inside the bubble from NoviceGuideInfo.Config. The price
        /// shows as "=" followed by phoneCount and THB. The card image loads asynchronously and is
        /// assigned whenever it arrives, possibly after the bubble is visible.
        /// </summary>
        private void UpdateFocaConfig()
        {
            _welcomeText.SetText(Language.GetText("NoviceGuide.guideLuckyCard", true));
            _luckCardNumText.text = NoviceGuideInfo.Config.GetRewardDatas().Foca.ToString();
            _luckyCardPropText.text = NoviceGuideInfo.Config.focaCount.ToString();
            _luckyCardPriceText.text = string.Format("={0}THB", NoviceGuideInfo.Config.phoneCount.ToString());
            LoadImageCache.LoadImage(NoviceGuideInfo.Config.phoneUrl, (sp, url) => { _phoneCardImg.sprite = sp; });
            _luckyCardNode.gameObject.SetActive(true);
        }

        /// <summary>
        /// The flag waited on here can be set only after OnLuckyCardBtnClick's reward popup closes,
        /// because only then is the hole over the lobby's lucky card button re-enabled. The flow is
        /// bubble button, claim and popup, then a tap on the spotlighted button, which records the
        /// cache key, opens the lucky card window and closes the guide.
        /// </summary>
        private IEnumerator ShowLuckyCardGuide()
        {
            UpdateFocaConfig();
            _welcomeBubble.sizeDelta = _bigBubbleSize;
            _welcomeBubble.localPosition = _luckyCardBubblePos;
            _dealerNode.LocalScaleX(-1f);
            _dealerNode.LocalPositionX(462);
            _dealerSp.DOFade(1, DEALER_SHOW_TIME);
            var twn = _dealerNode.DOLocalMoveX(DEALER_LUCKY_CARD_POS_X, DEALER_MOVE_TIME);
            yield return twn.WaitForCompletion();
            // Fades the bubble in over DEALER_SHOW_TIME instead of setting the alpha at once.
            _welcomeBubbleGroup.DOFade(1, DEALER_SHOW_TIME);
            _guideAudio = HotFixAudioPlayer.Play("GuideAudios/lobby_guide_lucky_card_reward.ogg");
            _fingerSpNode.localPosition = _luckyCardFingerSpPos;
            _fingerSpNode.gameObject.SetActive(true);
            _nextBtn.gameObject.SetActive(false);
            _boreholeMask.gameObject.SetActive(false);
            _fingerSpNode.gameObject.SetActive(false);
            yield return new WaitUntil(() => { return _isClickLuckyCard; });
            StopGuideAudio();
            // Records in the remote cache under this key that this extra guide was completed.
            RemoteCacheInfo.ReqCacheUpdate("ADDITION_GUDIE_LUCKY_CARD", "1");
            UILuckyCard.Instance.Open();
            Close();
        }

        /// <summary>
        /// Claims the lucky card reward from the bubble's button. On retCode 0 it shows the
        /// server's reward; on any other code it shows the reward defined in the config. Closing
        /// the popup spotlights the lobby's lucky card button with the hole, the catcher and the
        /// finger.
        /// </summary>
        private void OnLuckyCardBtnClick()
        {
            NoviceGuideInfo.GetNoviceFocaReward((retCode, jsonData) =>
            {
                HideGuideAnimAndBubble();

                if (retCode == 0)
                    UIReward.Show(new RewardDatas(jsonData["info"]["reward"].ToString()));
                else
                    UIReward.Show(NoviceGuideInfo.Config.GetRewardDatas());

                UIReward.Instance.SetCloseCallback(() =>
                {
                    var LuckyCardPos = transform.InverseTransformPoint(UISingletonWindow<UILobby>.Instance.GetLuckyCardBtnWorldPos());
                    _boreholeMask.gameObject.SetActive(true);
                    _boreholeMask.sizeDelta = _luckyCardBoreholeSize;
                    _boreholeBtnRect.sizeDelta = _luckyCardBoreholeSize;
                    _boreholeMask.localPosition = LuckyCardPos;
                    _boreholeBtn.transform.localPosition = LuckyCardPos;
                    _boreholeBtn.gameObject.SetActive(true);
                    _fingerSpNode.gameObject.SetActive(true);
                    _fingerSpNode.localPosition = new Vector2(LuckyCardPos.x + 50f, LuckyCardPos.y - 20f);
                });
            });
        }

        /// <summary>
        /// Spotlights the promoter button. The slide tween is not awaited, so the hole and finger
        /// appear while the dealer is still moving from −610 to −210. After the tap it records the
        /// cache key, opens the promoter center and closes.
        /// </summary>
        private IEnumerator ShowPromoterGuide()
        {
            _welcomeBubble.sizeDelta = _smallBubbleSize;
            _welcomeText.SetText(Language.GetText("NoviceGuide.guidePromote", true));
            _welcomeBubble.localPosition = _promoterBubblePos;
            _dealerNode.LocalPositionX(-610f);
            var twn = _dealerNode.DOLocalMoveX(-210f, 0.5f);
            _dealerSp.DOFade(1, DEALER_SHOW_TIME);
            _welcomeBubbleGroup.DOFade(1, DEALER_SHOW_TIME);
            _boreholeMask.sizeDelta = _promoterCenterBoreholeSize;
            _boreholeBtnRect.sizeDelta = _promoterCenterBoreholeSize;
            Vector3 promoterPos = transform.InverseTransformPoint(UISingletonWindow<UILobby>.Instance.GetPromoterBtnWorldPos());
            _boreholeMask.localPosition = promoterPos;
            _boreholeMask.gameObject.SetActive(true);
            _boreholeBtn.transform.localPosition = promoterPos;
            _boreholeBtn.gameObject.SetActive(true);
            _fingerSpNode.transform.localPosition = new Vector2(promoterPos.x + 50f, promoterPos.y - 50f);
            _fingerSpNode.gameObject.SetActive(true);
            yield return new WaitUntil(() => { return _isClickPromoter; });
            RemoteCacheInfo.ReqCacheUpdate("ADDITION_GUDIE_PROMOTER", "1");
            UIPromoterCenter.Instance.Open();
            Close();
        }

        /// <summary>
        /// Guides the redeem code panel through three taps on the shared _isClickRedeemCode flag,
        /// reset after each tap. The first tap anywhere spotlights the exchange button and fills in
        /// the configured code. The second submits the code and waits until a reward popup closes
        /// or an error tip appears. The third, after the fans page text, closes the guide.
        /// </summary>
        private IEnumerator ShowRedeemCodeGuide()
        {
            UIWelfareCenter.Instance.Open(WelfareType.RedeemCode);
            yield return new WaitUntil(() => UIWelfareCenter.Instance.IsOpened);
            _welcomeBubble.sizeDelta = _smallBubbleSize;
            _welcomeText.SetText(Language.GetText("NoviceGuide.guideRedeemCode", true));
            _welcomeBubble.localPosition = _redeemCodeBubblePos;
            _dealerNode.LocalPositionX(-610f);
            Tween twn = _dealerNode.DOLocalMoveX(-410f, 0.5f);
            _dealerSp.DOFade(1, DEALER_SHOW_TIME);
            _welcomeBubbleGroup.DOFade(1, DEALER_SHOW_TIME);
            yield return twn.WaitForCompletion();
            _boreholeMask.sizeDelta = _redeemCodeBoreholeSize;
            Vector3 inputPos = transform.InverseTransformPoint(RedeemCodePanel.GetInputPos());
            _boreholeMask.localPosition = new Vector2(inputPos.x, inputPos.y - 5f);
            _boreholeMask.gameObject.SetActive(true);
            _boreholeBtn.gameObject.SetActive(true);
            // Sized to the full screen but left where the previous step put it.
            _boreholeBtnRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            yield return new WaitUntil(() => _isClickRedeemCode);
            _isClickRedeemCode = false;
            _boreholeMask.sizeDelta = new Vector2(580, 100);
            // Widens the hole from 380 to 580 and moves it by (580 − 380) / 2 = 100 on X.
            _boreholeMask.localPosition = new Vector2(inputPos.x + ((_boreholeMask.sizeDelta.x - _redeemCodeBoreholeSize.x) / 2), inputPos.y - 5f);
            _boreholeBtnRect.sizeDelta = new Vector2(178, 100);
            Vector3 btnPos = transform.InverseTransformPoint(RedeemCodePanel.GetExchangeBtnPos());
            _boreholeBtnRect.localPosition = btnPos;
            _fingerSpNode.transform.localPosition = new Vector2(btnPos.x + 20, btnPos.y - 20);
            _fingerSpNode.gameObject.SetActive(true);
            // The configured code is typed into the real input, so the exchange goes through
            // RedeemCodeInfo with that same code.
            RedeemCodePanel.SetInputText(NoviceGuideInfo.Config.code);
            yield return new WaitUntil(() => _isClickRedeemCode);
            _isClickRedeemCode = false;
            bool isGetReward = false;
            
            RedeemCodeInfo.GuideCodeChange(NoviceGuideInfo.Config.code, (JsonData jsonData) =>
            {
                RewardDatas rewardData = new RewardDatas(StringUtils.ToString(jsonData["reward"]));

                if (rewardData.Chips > 0)
                {
                    ChipsAnimData chipsData = new ChipsAnimData
                    {
                        openWindow = "Modules_Lobby/RedeemCodeModule/RedeemCodePrefab/RedeemCodePanel",
                        moveTargetPos = UISingletonWindow<UILobby>.Instance.ChipsIconNodePos,
                        isShow = true,
                        startChips = Global.user.chips - rewardData.Chips,
                        endChips = Global.user.chips,
                    };

                    UIReward.Show(rewardData, chipsData);
                }
                else
                {
                    UIReward.Show(rewardData);
                }

                UIReward.Instance.SetCloseCallback(() => { isGetReward = true; });
            }, (retCode) =>
            {
                int nRetCode = (int)retCode;
                // Looks up a return-code-specific tip first and falls back to the generic tip when
                // that key gives an empty string.
                string errContext = Language.GetText("RedeemCode.exchangeFailTips_" + retCode, true);

                if (string.IsNullOrEmpty(errContext))
                {
                    errContext = Language.GetText("RedeemCode.exchangeFailTips", true);
                }

                UITopTip.Show(errContext, null);
                isGetReward = true;
            });
            yield return new WaitUntil(() => isGetReward);
            _fingerSpNode.gameObject.SetActive(false);
            _welcomeText.SetText(Language.GetText("NoviceGuide.guideFansPage", true));
            _welcomeBubble.localPosition = new Vector2(_redeemCodeBubblePos.x, _redeemCodeBubblePos.y - 100f);
            // Moves the hole 6 left and 165 down from where it was, relative to the widened hole
            // position.
            _boreholeMask.localPosition = new Vector2(_boreholeMask.localPosition.x - 6, _boreholeMask.localPosition.y - 165);
            _boreholeBtnRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            _boreholeBtnRect.transform.localPosition = Vector3.zero;
            yield return new WaitUntil(() => _isClickRedeemCode);
            RemoteCacheInfo.ReqCacheUpdate("ADDITION_GUDIE_REDEEM_CODE", "1");
            // Clears the code the guide put into the input before leaving.
            RedeemCodePanel.SetInputText("");
            Close();
        }

        /// <summary>
        /// Same layout as the promoter step, targeting the lobby's send chips button. After the tap
        /// it records the cache key, opens the donate window and closes.
        /// </summary>
        private IEnumerator ShowSendChipsGuide()
        {
            _welcomeBubble.sizeDelta = _smallBubbleSize;
            _welcomeText.SetText(Language.GetText("NoviceGuide.guideSendChips", true));
            _welcomeBubble.localPosition = _promoterBubblePos;
            _dealerNode.LocalPositionX(-610f);
            var twn = _dealerNode.DOLocalMoveX(-210f, 0.5f);
            _dealerSp.DOFade(1, DEALER_SHOW_TIME);
            _welcomeBubbleGroup.DOFade(1, DEALER_SHOW_TIME);
            _boreholeMask.sizeDelta = _promoterCenterBoreholeSize;
            _boreholeBtnRect.sizeDelta = _promoterCenterBoreholeSize;
            Vector3 sendChipsPos = transform.InverseTransformPoint(UISingletonWindow<UILobby>.Instance.GetSendChipsBtnWorldPos());
            _boreholeMask.localPosition = sendChipsPos;
            _boreholeMask.gameObject.SetActive(true);
            _boreholeBtn.transform.localPosition = sendChipsPos;
            _boreholeBtn.gameObject.SetActive(true);
            _fingerSpNode.transform.localPosition = new Vector2(sendChipsPos.x + 50f, sendChipsPos.y - 50f);
            _fingerSpNode.gameObject.SetActive(true);
            yield return new WaitUntil(() => { return _isClickSendChips; });
            RemoteCacheInfo.ReqCacheUpdate("ADDITION_GUDIE_SEND_CHIPS", "1");
            UIDonate.Instance.Open();
            Close();
        }

        /// <summary>
        /// Resets every shared overlay element between steps: masks, catcher, buttons and finger
        /// hidden, bubble alpha 0, dealer faded out at once. It restores the X scales that the
        /// mirrored steps flip. Sizes and positions are not reset, because each step sets its own.
        /// </summary>
        private void HideGuideAnimAndBubble()
        {
            _boreholeMask.gameObject.SetActive(false);
            _leftTabBoreholeMask.gameObject.SetActive(false);
            _boreholeBtn.gameObject.SetActive(false);
            _welcomeBubbleGroup.alpha = 0;
            _dealerSp.DOFade(0, 0);
            _welcomeBubbleGroup.alpha = 0;
            _fingerSpNode.gameObject.SetActive(false);
            _nextBtn.gameObject.SetActive(false);
            _clearPlayGameBtn.gameObject.SetActive(false);
            _playGameBtn.gameObject.SetActive(false);
            // The next button's normal scale is 0.5, matching the −0.5 used while mirrored.
            _dealerNode.LocalScaleX(1f);
            _welcomeBubble.LocalScaleX(1f);
            _welcomeText.transform.LocalScaleX(1f);
            _nextBtn.transform.LocalScaleX(0.5f);
        }

        /// <summary>
        /// Routes every catcher or next-button tap to the flag of the step stored in
        /// NoviceGuideInfo, not _curStep, so it follows step changes made by the coroutines. Steps
        /// not listed, such as PlayGame, ignore the tap.
        /// </summary>
        private void OnBoreholeBtnClicked()
        {
            LobbyLog.Log(LOGTAG, "OnBoreholeBtnClicked Step = " + NoviceGuideInfo.CurStep.ToString());

            switch (NoviceGuideInfo.CurStep)
            {
                case NoviceGuideStep.Welcome:
                    _isClickNoviceGift = true;
                    break;
                case NoviceGuideStep.WelfareCenter:
                    _isClickWelfareCenter = true;
                    break;
                case NoviceGuideStep.NoviceReward:
                    _isClickGetNovicePackReward = true;
                    break;
                case NoviceGuideStep.SigninTab:
                    _isClickSigninTab = true;
                    break;
                case NoviceGuideStep.SigninReward:
                    _isClickGetSigninReward = true;
                    break;
                case NoviceGuideStep.ActivityCenter:
                    _isClickActivityCenter = true;
                    break;
                case NoviceGuideStep.GiftPack:
                    _isClickGiftPackCenter = true;
                    break;
                case NoviceGuideStep.LuckyCard:
                    _isClickLuckyCard = true;
                    break;
                case NoviceGuideStep.Promoter:
                    _isClickPromoter = true;
                    break;
                case NoviceGuideStep.SendChips:
                    _isClickSendChips = true;
                    break;
                case NoviceGuideStep.RedeemCode:
                    _isClickRedeemCode = true;
                    break;
                case NoviceGuideStep.GuideEnd:
                    // Stops the pending 5 second auto-close first, so Close is not called a second
                    // time by the coroutine.
                    if (_guideEndHandle != null)
                    {
                        CoroutineProxy.Stop(_guideEndHandle);
                        _guideEndHandle = null;
                    }

                    StopGuideAudio();
                    NoviceGuideInfo.CurStep = NoviceGuideStep.Done;
                    NoviceGuideInfo.ReportGuideStep(NoviceGuideStep.Done, GuideStepType.Lobby);
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Stops the last clip only when one was started.
        /// </summary>
        private void StopGuideAudio()
        {
            if (_guideAudio > -1)
            {
                HotFixAudioPlayer.Instance.Stop(_guideAudio);
            }
        }

        /// <summary>
        /// Waits the given number of seconds, then calls the callback if it is not null.
        /// </summary>
        private IEnumerator DelayTimeCallback(System.Action callback, float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);
            callback?.Invoke();
        }

        /// <summary>
        /// Opens the window only when it is not already open, so a repeated call leaves a running
        /// step undisturbed; rebate becomes the param read back in OnShow.
        /// </summary>
        public static void Show(int rebate = 0)
        {
            if (!UINoviceGuide.Instance.IsOpened)
                UINoviceGuide.Instance.Open(rebate);
        }
    }
}
