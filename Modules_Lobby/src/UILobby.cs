/*
 * Builds and drives the lobby window. OnStart looks up every button, label and countdown under
 * fixed child paths, registers red-dot objects by key, wires click handlers and fills the
 * horizontal list of game entries. Each time the window is shown, OnShow asks LobbyMgr for lobby
 * data; if the window is still open when the reply arrives, it refreshes jackpots, the slideshow,
 * balances, the store discount and the task lottery tip. Later refreshes arrive as EventCenter
 * events, and the slideshow auto-advances in a coroutine held in _slideShowHandle that drag events
 * and OnClose stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using UnityEngine.Events;
using DummyWorld;
using Spine.Unity;
using Modules_HotFix;

namespace Modules_Lobby
{
    public class UILobby : UISingletonWindow<UILobby>
    {
        private const string LOGTAG = "UILobby";

        /// <summary>
        /// Template objects that live under content/PrefabNode and are cloned with Instantiate; the
        /// enter-game template is deactivated in OnStart, and each clone is activated right after
        /// creation.
        /// </summary>
        private GameObject _enterGameItemPrefab;
        private GameObject _slideShowItemPrefab;
        private GameObject _slideShowPointPrefab;

        /// <summary>
        /// Parent transform of the scrolling game-entry list; CreateEnterGameItem clears all of its
        /// children before adding new entries.
        /// </summary>
        private Transform _enterGameScrollContent;
        private ObjectCache _objectCache;
        /// <summary>
        /// Maps a red-dot key, as used in LobbyMgr.GetRedDotInfo, to the object that shows it; most
        /// values are a RedDot child, but "focaGoodsNew" maps to the NewTag object on the lucky
        /// card button.
        /// </summary>
        private Dictionary<string, GameObject> _redDotDict;
        /// <summary>
        /// Wrappers for the entries in the scroll list, in creation order; because "Modules_Dummy"
        /// entries are skipped, a position here need not match the same position in
        /// GetEnterGameData.
        /// </summary>
        private List<LobbyEnterGameItem> _gameItemList = new List<LobbyEnterGameItem>();
        /// <summary>
        /// Iterated by FreezeModuleAnim to set the Spine freeze flag; OnStart clears it.
        /// </summary>
        private List<SkeletonGraphic> _moduleIconAnimList = new List<SkeletonGraphic>();
        /// <summary>
        /// Two widths captured in OnStart: index 0 is the screen width at that time and index 1 is
        /// 70 percent of it, both used by OnUpdateLobbyAnimFreezeStatus.
        /// </summary>
        private List<int> _resolutionWidths = new List<int>();

        /// <summary>
        /// One indicator toggle per slideshow entry, in slide order; the duplicate of the first
        /// slide appended for wrapping gets no toggle.
        /// </summary>
        private List<Toggle> _slideShowPointList = new List<Toggle>();
        /// <summary>
        /// Page index the slideshow is on; set by the auto-advance loop and by
        /// OnSlideShowPageChanged when the page view reports a change.
        /// </summary>
        private int _slideShowCurIndex = 0;
        /// <summary>
        /// Page count read from the page view on each auto-advance tick; UpdateSlideshowPoint
        /// compares the current index against it.
        /// </summary>
        private int _slideShowTotalIndex = 0;

        private Button _mainGameEnterBtn;
        private Button _avatarBtn;
        private Button _vipBtn;
        private Avatar _avatar;
        private Button _userChipBtn;
        private Button _userGemBtn;
        private Button _userLuckyCardBtn;
        private Text _userChipsLabel;
        private Text _userGemLabel;
        private Text _userLuckyCardLabel;
        private Button _sendChipsBtn;
        private Button _mailBtn;
        private Button _feedbackBtn;
        private Button _promoterCenterBtn;
        private Button _flaseSaleBtn;
        private Button _firstChargeBtn;
        private Button _rankActivityBtn;
        private Button _luckyChargeBtn;
        private Button _chargeLotteryBtn;
        private UIDownTimeLabel _flashSaleDownTime;
        private UIDownTimeLabel _giftCenterDownTime;
        private UIDownTimeLabel _taskLotteryDowncountLabel;
        private UIDownTimeLabel _luckyChargeDownTime;
        private GameObject _giftCenterDownTimeNode;
        private Button _paymetnBtn;
        private Transform _paymentDiscountNode;
        private Transform _taskLotteryTipNode;
        private Transform _chipsValueNode;
        private Text _paymentDiscountLabel;
        
        private Button _actCenterBtn;
        private Button _rankBtn;
        private Button _taskBtn;
        private Button _welfareCenterBtn;
        private Button _giftPackBtn;
        private Button _settingBtn;
        private Button _luckCardBtn;
        private Button _woldChatBtn;
        private Button _errLogBtn;

        private ScrollRect _enterGameScrollRect;
        private PageView _slideShowView;
        private Transform _slideShowContenr;
        private ToggleGroup _slideShowPointToggleGroup;
        /// <summary>
        /// Handle of the running UpdateSlideshow coroutine, or null when none runs;
        /// StopUpdateSlideshow is the only place that clears it.
        /// </summary>
        private Coroutine _slideShowHandle;

        /// <summary>
        /// Set the first time lobby data arrives in OnShow and never reset in this class, so
        /// AutoPopupController.Check runs once per instance rather than once per show.
        /// </summary>
        private bool _isCheckAutoPopup = false;
        /// <summary>
        /// Reset to false in every OnShow, so the novice guide check runs at most once per show
        /// even if the lobby data callback fires more than once.
        /// </summary>
        private bool _hasCheckAdditionalGuide = false;

        /// <summary>
        /// World position of the chip balance node, or Vector3.zero while _chipsValueNode is still
        /// null because OnStart has not run.
        /// </summary>
        public Vector3 ChipsIconNodePos
        {
            get
            {
                if(_chipsValueNode != null)
                {
                    return _chipsValueNode.position;
                }
                return Vector3.zero;
            }
        }

        public override string Bundle
        {
            get
            {
                return "Modules_Lobby/LobbyModule/LobbyPrefab/UILobby";
            }
        }

        public override WinType WinType 
        {
            get
            {
                return WinType.Normal;
            }
        }

        /// <summary>
        /// All lookups use Transform.Find with fixed paths; Find returns null for a missing child,
        /// so a renamed node makes the following GetComponent or transform access throw
        /// NullReferenceException. Dictionary.Add throws on a repeated key, so each red-dot key
        /// must appear once here.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            isPlayCloseAudio = false;

            _moduleIconAnimList.Clear();
            _objectCache = transform.GetComponent<ObjectCache>();
            
            var topNode = transform.Find("content/TopNode");
            var centerNode = transform.Find("content/CenterNode");
            _redDotDict = new Dictionary<string, GameObject>();
            //顶部
            var topLeftBtns = topNode.Find("TopLeftBtns");
            _avatarBtn = topNode.Find("AvatarBtn").GetComponent<Button>();
            _avatar = new Avatar(_avatarBtn.transform.Find("Avatar"));
            _vipBtn = topLeftBtns.Find("VipBtn").GetComponent<Button>();
            _redDotDict.Add("vipLevelReward", _vipBtn.transform.Find("RedDot").gameObject);
            _userGemBtn = topLeftBtns.Find("GemNode").GetComponent<Button>();
            _userChipBtn = topLeftBtns.Find("ChipNode").GetComponent<Button>();
            _chipsValueNode = topLeftBtns.Find("ChipNode");
            _userLuckyCardBtn = topLeftBtns.Find("LuckyCardNode").GetComponent<Button>();
            _userChipsLabel = topLeftBtns.Find("ChipNode/Text").GetComponent<Text>();
            _userGemLabel = topLeftBtns.Find("GemNode/Text").GetComponent<Text>();
            _userLuckyCardLabel = topLeftBtns.Find("LuckyCardNode/Text").GetComponent<Text>();

            var topRightBtns = topNode.Find("TopRightBtns");
            _firstChargeBtn = topRightBtns.Find("FirstChargeBtn").GetComponent<Button>();
            _redDotDict.Add("firstcharge", _firstChargeBtn.transform.Find("RedDot").gameObject);
            _flaseSaleBtn = topRightBtns.Find("FlaseSaleBtn").GetComponent<Button>();
            _redDotDict.Add("flasesale", _flaseSaleBtn.transform.Find("RedDot").gameObject);
            _flashSaleDownTime = _flaseSaleBtn.transform.Find("downTimeLabel").GetComponent<UIDownTimeLabel>();
            _promoterCenterBtn = topRightBtns.Find("PromoterCenterBtn").GetComponent<Button>();
            _redDotDict.Add("promoterCenter", _promoterCenterBtn.transform.Find("RedDot").gameObject);
            _mailBtn = topRightBtns.Find("MailBtn").GetComponent<Button>();
            _redDotDict.Add("mail", _mailBtn.transform.Find("RedDot").gameObject);
            _feedbackBtn = topRightBtns.Find("FeedbackBtn").GetComponent<Button>();
            _redDotDict.Add("feedback", _feedbackBtn.transform.Find("RedDot").gameObject);
            _sendChipsBtn = topRightBtns.Find("SendChipBtn").GetComponent<Button>();
            _redDotDict.Add("trade", _sendChipsBtn.transform.Find("RedDot").gameObject);

            //场景中部
            var leftGiftNode = centerNode.Find("LeftGiftPackNode");
            _luckyChargeBtn = leftGiftNode.Find("LuckyChargeBtn").GetComponent<Button>();
            _redDotDict.Add("luckyPay", _luckyChargeBtn.transform.Find("RedDot").gameObject);
            _luckyChargeDownTime = leftGiftNode.Find("LuckyChargeBtn/downTimeLabel").GetComponent<UIDownTimeLabel>();
            _chargeLotteryBtn = leftGiftNode.Find("ChargeLotteryBtn").GetComponent<Button>();
            _redDotDict.Add("chargeLotteryEnter", _chargeLotteryBtn.transform.Find("RedDot").gameObject);
            _rankActivityBtn = leftGiftNode.Find("RankActivityBtn").GetComponent<Button>();
            _redDotDict.Add("integralRank", _rankActivityBtn.transform.Find("RedDot").gameObject);

            var bottomNode = transform.Find("content/BottomNode");
            _rankBtn = bottomNode.Find("Layout/RankBtn").GetComponent<Button>();
            _redDotDict.Add("rank", _rankBtn.transform.Find("RedDot").gameObject);
            _taskBtn = bottomNode.Find("Layout/TaskBtn").GetComponent<Button>();
            _redDotDict.Add("task", _taskBtn.transform.Find("RedDot").gameObject);
            _taskLotteryTipNode = _taskBtn.transform.Find("LotteryTip");
            _taskLotteryDowncountLabel = _taskLotteryTipNode.Find("downcount_label").GetComponent<UIDownTimeLabel>();

            _welfareCenterBtn = bottomNode.Find("Layout/WelfareCenterBtn").GetComponent<Button>();
            _redDotDict.Add("welfarecenter", _welfareCenterBtn.transform.Find("RedDot").gameObject);
            _paymetnBtn = bottomNode.Find("PaymentBtn").GetComponent<Button>();
            _paymentDiscountNode = _paymetnBtn.transform.Find("SkeletonGraphic/discount_bg");
            _paymentDiscountLabel = _paymentDiscountNode.Find("discount_label").GetComponent<Text>();
            _redDotDict.Add("shop", _paymetnBtn.transform.Find("RedDot").gameObject);
            _settingBtn = bottomNode.Find("Layout/SettingBtn").GetComponent<Button>();
            _redDotDict.Add("setting", _settingBtn.transform.Find("RedDot").gameObject);
            _giftPackBtn = bottomNode.Find("Layout/GiftPackBtn").GetComponent<Button>();
            _redDotDict.Add("giftpack", _giftPackBtn.transform.Find("RedDot").gameObject);
            _giftCenterDownTime = _giftPackBtn.transform.Find("downTime/downTimeLabel").GetComponent<UIDownTimeLabel>();
            _giftCenterDownTimeNode = _giftPackBtn.transform.Find("downTime").gameObject;
            _luckCardBtn = bottomNode.Find("LuckCardBtn").GetComponent<Button>();
            _redDotDict.Add("foca", _luckCardBtn.transform.Find("RedDot").gameObject);
            _redDotDict.Add("focaGoodsNew", _luckCardBtn.transform.Find("boneFollower/NewTag").gameObject);
            _actCenterBtn = bottomNode.Find("Layout/ActCenterBtn").GetComponent<Button>();
            _redDotDict.Add("activity", _actCenterBtn.transform.Find("RedDot").gameObject);
            _woldChatBtn = centerNode.Find("WoldChatBtn").GetComponent<Button>();
            _redDotDict.Add("chat", _woldChatBtn.transform.Find("RedDot").gameObject);

            _mainGameEnterBtn = centerNode.Find("MainGameEnter").GetComponent<Button>();
            _errLogBtn = centerNode.Find("ErrLogBtn").GetComponent<Button>();

            _enterGameItemPrefab = transform.Find("content/PrefabNode/LobbyEnterGameItem").gameObject;
            _slideShowItemPrefab = transform.Find("content/PrefabNode/LobbySlideshowItem").gameObject;
            _slideShowPointPrefab = transform.Find("content/PrefabNode/LobbySlideshowPoint").gameObject;

            _enterGameScrollContent = centerNode.Find("EnterGameList/Viewport/Content");
            _enterGameScrollRect = centerNode.Find("EnterGameList").GetComponent<ScrollRect>();
            _slideShowView = centerNode.Find("SlideshowBg/Slideshow").GetComponent<PageView>();
            _slideShowContenr = _slideShowView.transform.Find("Viewport/Content");
            _slideShowPointToggleGroup = centerNode.Find("SlideshowBg/SlideshowPointNode").GetComponent<ToggleGroup>();
            // The page view calls OnSlideShowViewDragStatusChanged so a user drag pauses
            // auto-advance and releasing it restarts the loop.
            _slideShowView.OnDragStatusChanged = OnSlideShowViewDragStatusChanged;

            _enterGameItemPrefab.SetActive(false);
            _gameItemList.Clear();
            
            _mailBtn.onClick.AddListener(OnMailBtnClick);
            _rankBtn.onClick.AddListener(OnRankBtnClick);
            _taskBtn.onClick.AddListener(OnTaskBtnClick);
            _welfareCenterBtn.onClick.AddListener(OnWelfareBtnClick);
            _avatarBtn.onClick.AddListener(OnUserAvatarBtnClick);
            _paymetnBtn.onClick.AddListener(OnPaymentBtnClick);
            _settingBtn.onClick.AddListener(OnSettingBtnClick);
            // The gem and chip nodes open the same payment window as the payment button, and the
            // lucky card balance node opens the same window as the lucky card button.
            _userGemBtn.onClick.AddListener(OnPaymentBtnClick);
            _userChipBtn.onClick.AddListener(OnPaymentBtnClick);
            _userLuckyCardBtn.onClick.AddListener(OnLuckCardBtnClick);
            _feedbackBtn.onClick.AddListener(OnFeedbackBtnClick);
            _giftPackBtn.onClick.AddListener(OnGiftPackBtnClick);
            _luckCardBtn.onClick.AddListener(OnLuckCardBtnClick);
            _woldChatBtn.onClick.AddListener(OnWoldChatBtnClick);
            _sendChipsBtn.onClick.AddListener(OnSendChipsBtnClick);
            _actCenterBtn.onClick.AddListener(OnActCenterBtnClick);
            _flaseSaleBtn.onClick.AddListener(OnFlaseSaleBtnClick);
            _firstChargeBtn.onClick.AddListener(OnFirstChargeBtnClick);
            _vipBtn.onClick.AddListener(OnVipBtnClick);
            _rankActivityBtn.onClick.AddListener(OnRankActivityBtnClick);
            _promoterCenterBtn.onClick.AddListener(OnPromoterBtnClick);
            _luckyChargeBtn.onClick.AddListener(OnLuckyChargeBtnClick);
            _chargeLotteryBtn.onClick.AddListener(OnChargeLotteryBtnClick);
            _errLogBtn.onClick.AddListener(OnErrLogBtnClick);
            _mainGameEnterBtn.onClick.AddListener(OnMainGameEnterBtnClick);
            
            // Game entries are built once here from the current enter-game data; later lobby
            // refreshes only update their jackpots through UpdateEnterGameItemJackpot.
            CreateEnterGameItem();

            // The error log button is shown only when the game is not using the production host.
            _errLogBtn.gameObject.SetActive(!GameSettings.Instance.IsUsingProductionHost);

            _resolutionWidths.Clear();
            // Widths are taken from the resolution at window start; a later change of resolution
            // by other code does not update them.
            int currentWidth = Screen.currentResolution.width;
            _resolutionWidths.Add(currentWidth);
            var width = (int)(currentWidth * 0.7f);
            _resolutionWidths.Add(width);
        }

        /// <summary>
        /// Each EventCenter listener added here has a matching removal in RemoveEventListeners; the
        /// game pause handler is removed in OnClose instead, so both places must change together.
        /// </summary>
        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            EventCenter.AddListener("LobbyEventNames.EvtUserChipsChange", OnUserInfoChange);
            EventCenter.AddListener("LobbyEventNames.EvtUserGemChange", OnUserInfoChange);
            EventCenter.AddListener("LobbyEventNames.EvtUserAvatarChange", OnUserInfoChange);
            EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyBtns", OnRefreshLobbyBtns);
            EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyRedDots", OnRefreshLobbyRedDots);
            EventCenter.AddListener("LobbyEventNames.EvtRefreshLobbyInfo", OnRefreshLobbyInfo);
            EventCenter.AddListener("SocketEvent.BroadcastLogoutSuccess", OnBroadcastLogoutSuccess);
            EventCenter.AddListener("SocketEvent.BroadcastLoginFail", OnLoginFailBroadcastSuccess);
            EventCenter.AddListener("LobbyEventNames.EvtUserLuckyCardChange", OnUserInfoChange);
            EventCenter.AddListener("LobbyEventNames.EvtUserVipLevelChange", OnUserInfoChange);
            EventCenter.AddListener("LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE", OnUpdateLobbyAnimFreezeStatus);
            AppManager.Instance.AddGamePauseEvent(OnGamePauseEvent);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("LobbyEventNames.EvtUserChipsChange", OnUserInfoChange);
            EventCenter.RemoveListener("LobbyEventNames.EvtUserGemChange", OnUserInfoChange);
            EventCenter.RemoveListener("LobbyEventNames.EvtUserAvatarChange", OnUserInfoChange);
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyBtns", OnRefreshLobbyBtns);
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyRedDots", OnRefreshLobbyRedDots);
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshLobbyInfo", OnRefreshLobbyInfo);
            EventCenter.RemoveListener("SocketEvent.BroadcastLogoutSuccess", OnBroadcastLogoutSuccess);
            EventCenter.RemoveListener("SocketEvent.BroadcastLoginFail", OnLoginFailBroadcastSuccess);
            EventCenter.RemoveListener("LobbyEventNames.EvtUserLuckyCardChange", OnUserInfoChange);
            EventCenter.RemoveListener("LobbyEventNames.EvtUserVipLevelChange", OnUserInfoChange);
            EventCenter.RemoveListener("LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE", OnUpdateLobbyAnimFreezeStatus);
        }

        /// <summary>
        /// Runs on every show: it marks the scene as the lobby, unfreezes entry animations and asks
        /// for a chip sync. A pending duplicated login skips the lobby data request entirely and
        /// only schedules the forced logout dialog.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            CDebug.Log(DebugType.Normal, "[UILobby OnShow]");
            _hasCheckAdditionalGuide = false;
            Global.CurrentSceneType = SceneType.Lobby;
            UpdateLobbyAnimFreezeStatus(false);
            CommonFuncInfo.ReqeustSyncChips();
            if (Global.user.isDuplicatedLogin)
            {
                CoroutineProxy.Start(ShowForceLogoutDialog());
                return;
            }
            // The reply can arrive after the window has closed, so the callback returns early when
            // the lobby is no longer open. OnRequestLobbyInfoSucceCallback runs first so the
            // jackpot, slideshow and balance updates that follow read the new data.
            LobbyMgr.Instance.GetLobbyInfoData((agr) => {
                CDebug.Log(DebugType.Normal, "[UILobby OnShow] GetLobbyInfoData succe");
                if (!UILobby.Instance.IsOpened) return;
                LobbyMgr.Instance.OnRequestLobbyInfoSucceCallback(agr);
                UpdateEnterGameItemJackpot();
                CreateSlideShowList();
                OnUserInfoChange();
                // storeTag is a whole percentage; for example 15 shows the discount badge with
                // "15%", while 0 or less hides it but still writes the label.
                _paymentDiscountNode.gameObject.SetActive(agr.storeTag > 0);
                _paymentDiscountLabel.text =  agr.storeTag + "%";
                if (!_hasCheckAdditionalGuide)
                {
                    _hasCheckAdditionalGuide = true;
                    NoviceGuideInfo.CheckShouldShowGuide(LobbyMgr.Instance.GetLobbyInfoData().rebate);
                }
                // The tip shows only for a positive taskDrawing; the callback given to the
                // countdown hides the tip again.
                _taskLotteryTipNode.gameObject.SetActive(agr.taskDrawing > 0);
                _taskLotteryDowncountLabel.StartDownTime(agr.taskDrawing, ()=> {
                    _taskLotteryTipNode.gameObject.SetActive(false);
                });
                // Auto popups are checked only on the first successful data reply of this
                // instance; later shows skip to the end here.
                if (_isCheckAutoPopup) return;
                _isCheckAutoPopup = true;
                Singleton<AutoPopupController>.Instance.Check();
            }, null);
            Singleton<BroadcastUtil>.Instance.CheckExchangeGuide();
        }

        /// <summary>
        /// Each entry refreshes its jackpot from hall data already stored by LobbyMgr; no request
        /// is made here.
        /// </summary>
        private void UpdateEnterGameItemJackpot ()
        {
            foreach (var item in _gameItemList) item.UpdateGamePotByHallData();
        }

        /// <summary>
        /// Handles the refresh-lobby-info event: fetches lobby data again and rebuilds only the
        /// slideshow, leaving balances, jackpots and buttons unchanged.
        /// </summary>
        private void OnRefreshLobbyInfo(object data)
        {
            LobbyMgr.Instance.GetLobbyInfoData((agr) => {
                if (!UILobby.Instance.IsOpened) return;
                LobbyMgr.Instance.OnRequestLobbyInfoSucceCallback(agr);
                CreateSlideShowList();
            }, null);
        }

        /// <summary>
        /// Removes every existing child of the list content, then clones one entry per enter-game
        /// record except "Modules_Dummy", which is entered through the separate main game button.
        /// Each clone is parented with worldPositionStays false and its scale reset to one so it
        /// takes the layout of the content.
        /// </summary>
        private void CreateEnterGameItem()
        {
            _enterGameScrollContent.gameObject.RemoveAllChildren();
            var list = LobbyMgr.Instance.GetEnterGameData();
            for (int i = 0; i < list.Count; i++)
            {
                if(list[i].module == "Modules_Dummy")
                {
                    continue;
                }                
                GameObject go = GameObject.Instantiate(_enterGameItemPrefab);
                go.SetActive(true);
                LobbyEnterGameItem item = new LobbyEnterGameItem(go.transform);
                go.transform.SetParent(_enterGameScrollContent, false);
                item.Init();
                go.transform.localScale = Vector3.one;
                _gameItemList.Add(item);
                CDebug.Log(DebugType.Normal, "[LobbyEnterGameItem CreateEnterGameItem] list[i] = {0} ", list[i].gameAnimName);
                item.BindData(list[i], OnEnterGameItemClick);
            }
        }

        /// <summary>
        /// Shared click path for list entries and the main game button: plays the entrance sound
        /// and broadcasts EnterModule with the module name.
        /// </summary>
        private void OnEnterGameItemClick(string module)
        {
            CDebug.Log(DebugType.Normal, "[UILobby OnEnterGameItemClick] module = {0}", module);
            HotFixAudioPlayer.Play("CommonAudios/game_entrance_btn_click.mp3");
            EventCenter.Invoke("EventNames.EnterModule", module);
        }

        public Vector3 GetMainGameItemWorldPos()
        {
            return _mainGameEnterBtn.transform.position;
        }

        /// <summary>
        /// id is a position in _gameItemList, not a game id; a value outside 0 to count minus one
        /// makes the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public Vector3 GetGameItemWorldPos(int id)
        {
            LobbyEnterGameItem item = _gameItemList[id];
            return item.transform.position;
        }

        /// <summary>
        /// value is a normalized horizontal position where 0 is the left end and 1 the right end;
        /// anything outside that range, or a call before OnStart, is ignored.
        /// </summary>
        public void MoveEnterGameScroll(float value = 0)
        {
            if (_enterGameScrollRect == null || value < 0 ||  value > 1) return;
            _enterGameScrollRect.horizontalNormalizedPosition = value;
        }

        /// <summary>
        /// Stops any running loop first so two auto-advance coroutines never run at once.
        /// </summary>
        private void PlaySlideshowAnim()
        {
            StopUpdateSlideshow();
            _slideShowHandle = CoroutineProxy.Start(UpdateSlideshow());
        }

        /// <summary>
        /// Rebuilds the slideshow from LobbyMgr data. With no entries it stops after clearing. With
        /// one entry it creates the slide and its toggle but hides the indicator group and does not
        /// start auto-advance. With two or more, the first toggle is switched on, a second copy of
        /// the first slide is appended after the last, and auto-advance starts.
        /// </summary>
        private void CreateSlideShowList()
        {
            ClearSlideShowItem();          
            StopUpdateSlideshow();
            var list = LobbyMgr.Instance.GetSlideshowData();
            if (list.Count <= 0) {
                return;
            }
            
            for (int i = 0; i < list.Count; i++)
            {
                LobbySlideShowItem item = CreateOneSlideShowItem(list[i]);    
                item.transform.SetParent(_slideShowContenr, false);

                GameObject pointTog = GameObject.Instantiate<GameObject>(_slideShowPointPrefab);
                pointTog.SetActive(true);
                pointTog.transform.SetParent(_slideShowPointToggleGroup.transform, false);
                Toggle toggle = pointTog.GetComponent<Toggle>();
                toggle.group = _slideShowPointToggleGroup;
                if (i == 0)
                {
                    toggle.isOn = true;
                }
                _slideShowPointList.Add(toggle);
            }
            _slideShowPointToggleGroup.gameObject.SetActive(list.Count > 1);
            
            if (list.Count == 1)
            {
                return;
            }
            // For example, three slides produce pages A, B, C, A; when the loop reaches the last
            // page it jumps to page 0, which shows the same slide, so the wrap from C back to A
            // keeps moving forward.
            LobbySlideShowItem item2 = CreateOneSlideShowItem(list[0]);
            item2.transform.SetParent(_slideShowContenr, false);
            _slideShowView.OnPageChanged = OnSlideShowPageChanged;
            PlaySlideshowAnim();
        }

        /// <summary>
        /// Keeps the loop index in step with pages the user reaches by dragging, so auto-advance
        /// continues from where the user left off.
        /// </summary>
        private void OnSlideShowPageChanged(int index)
        {
            _slideShowCurIndex = index;
            UpdateSlideshowPoint();
        }

        /// <summary>
        /// status true means a drag has started: the loop stays stopped. On release the loop
        /// restarts from the current index, beginning with its short wait and a page view refresh.
        /// </summary>
        private void OnSlideShowViewDragStatusChanged(bool status)
        {
            StopUpdateSlideshow();
            if (status)
            {
                return;
            }
            _slideShowHandle = CoroutineProxy.Start(UpdateSlideshow());
        }

        /// <summary>
        /// Clones the slide template, activates it and binds one notification record; the caller is
        /// responsible for parenting the result.
        /// </summary>
        private LobbySlideShowItem CreateOneSlideShowItem(LobbyNotificationsData agr)
        {
            GameObject go = GameObject.Instantiate(_slideShowItemPrefab);
            go.SetActive(true);
            LobbySlideShowItem item = new LobbySlideShowItem(go.transform);
            item.Init();
            item.BindData(agr);
            return item;
        }

        /// <summary>
        /// GameObject.Destroy is deferred to the end of the frame, so childCount does not drop
        /// while these loops run and every existing child is visited.
        /// </summary>
        private void ClearSlideShowItem()
        {
            for (int i = 0; i < _slideShowContenr.childCount; i++)
            {
                GameObject.Destroy(_slideShowContenr.GetChild(i).gameObject);
            }
            for (int i = 0; i < _slideShowPointToggleGroup.transform.childCount; i++)
            {
                GameObject.Destroy(_slideShowPointToggleGroup.transform.GetChild(i).gameObject);
            }
            _slideShowPointList.Clear();
        }

        /// <summary>
        /// WaitForSeconds resumes no earlier than the next frame, so children destroyed in
        /// ClearSlideShowItem are gone before UpdatePageView recomputes the pages. Every two
        /// seconds the loop moves one page forward. From the last page, for example index 3 of 4
        /// pages, it first jumps to page 0 with the false flag, then advances to page 1.
        /// </summary>
        private IEnumerator UpdateSlideshow()
        {
            yield return new WaitForSeconds(0.016f);
            _slideShowView.UpdatePageView();
            while (true)
            {
                yield return new WaitForSeconds(2);
                _slideShowTotalIndex = _slideShowView.GetTotalPageCount();
                if (_slideShowCurIndex >= _slideShowTotalIndex - 1)
                {
                    _slideShowCurIndex = 0;
                    _slideShowView.pageTo(_slideShowCurIndex, false);
                }
                _slideShowCurIndex++;
                _slideShowView.pageTo(_slideShowCurIndex);
                UpdateSlideshowPoint();
            }
        }

        /// <summary>
        /// Switches on the toggle that matches the current page. On the appended duplicate page,
        /// for example index 3 with three toggles and four pages, no toggle exists at that index,
        /// so the first toggle is switched on because that page repeats the first slide.
        /// </summary>
        private void UpdateSlideshowPoint()
        {
            if (_slideShowPointList.Count > _slideShowCurIndex)
            {
                _slideShowPointList[_slideShowCurIndex].isOn = true;
            }
            if (_slideShowCurIndex >= _slideShowTotalIndex - 1 && _slideShowCurIndex == _slideShowPointList.Count)
            {
                _slideShowPointList[0].isOn = true;
            }
        }

        /// <summary>
        /// The coroutine is started through CoroutineProxy rather than on this component, so it is
        /// stopped explicitly here and the handle is cleared so later calls do nothing.
        /// </summary>
        private void StopUpdateSlideshow()
        {
            if(_slideShowHandle != null)
            {
                CoroutineProxy.Stop(_slideShowHandle);
                _slideShowHandle = null;
            }
        }

        private void OnUserAvatarBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UIProfile.Instance.Open(Global.user.uid);
        }

        private void OnSendChipsBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIDonate.Instance.Open();
        }

        private void OnMailBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIMail.Instance.Open();
        }

        private void OnFeedbackBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIFeedback.Instance.Open();
        }

        private void OnPaymentBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIPayment.Instance.Open(new PaymentOpenData { openScene = "lobby" });
        }

        private void OnActCenterBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIActivityCenter.Show();
        }

        private void OnRankBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIRankList.Instance.Open();
        }

        private void OnTaskBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UITask.Instance.Open();
        }

        private void OnWelfareBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIWelfareCenter.Show();
        }

        private void OnGiftPackBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIGiftPackCenter.Instance.Open();
        }

        private void OnSettingBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UISetting.Instance.Open();
        }

        private void OnLuckCardBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UILuckyCard.Instance.Open();
        }

        private void OnWoldChatBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIGlobalChat.Instance.Open();
        }

        /// <summary>
        /// 限时特惠
        /// </summary>
        private void OnFlaseSaleBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIFlashSale.Instance.Open();
        }

        /// <summary>
        /// 新人充值
        /// </summary>
        private void OnFirstChargeBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIFirstCharge.Instance.Open();
        }

        /// <summary>
        /// 等级
        /// </summary>
        private void OnVipBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIVip.Instance.Open();
        }

        /// <summary>
        /// 积分排行活动
        /// </summary>
        private void OnRankActivityBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIRankActivity.Instance.Open();
        }

        /// <summary>
        /// 推广员中心
        /// </summary>
        private void OnPromoterBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIPromoterCenter.Instance.Open();
        }

        private void OnLuckyChargeBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UILuckyCharge.Instance.Open();
        }

        /// <summary>
        /// 幸运充值活动
        /// </summary>
        private void OnChargeLotteryBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            UIChargeLottery.Instance.Open();
        }
        /// <summary>
        /// Enters "Modules_Dummy" only when the enter-game data is not empty; that module is left
        /// out of the scroll list and is reached only through this button.
        /// </summary>
        private void OnMainGameEnterBtnClick()
        {
            var list = LobbyMgr.Instance.GetEnterGameData();
            if(list.Count > 0)
            {
                OnEnterGameItemClick("Modules_Dummy");
            }
        }

        private void DetectTexture(out long textureMemory, out int textureNum)
        {
            textureMemory = 0;
            textureNum = 0;
            Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture));
            foreach (Texture t in textures)
            {
                if (t.hideFlags != 0) continue;
                textureNum += 1;
                long memSize = Profiler.GetRuntimeMemorySizeLong(t);
                Debug.Log("Texture: " + t.name + ": Memory: " + memSize /(1024f*1024));
                textureMemory += memSize;
            }
        }

        private void TestMemory()
        {
            Debug.Log(StringUtils.Format("Low Memory! texture={0}, system={1}", Texture.desiredTextureMemory, System.GC.GetTotalMemory(false)));
            long textureMemory; //贴图内存大小
            int textureNum;  //贴图个数
            DetectTexture(out textureMemory, out textureNum);
            Debug.Log("textureMemory = " + textureMemory + ", textureNum = " + textureNum);
        }

        private void OnErrLogBtnClick()
        {
            UILogWin.Instance.Open();
        }

        /// <summary>
        /// Handles the chips, gem, avatar, lucky card and VIP level events; the event argument is
        /// ignored and every field is read again from Global.user, so one handler covers all five.
        /// </summary>
        private void OnUserInfoChange(object agr = null)
        {
            _userChipsLabel.text = NumUtils.ToBigInt(Global.user.chips);
            _userGemLabel.text = Global.user.gem.FormatToThousands();
            _userLuckyCardLabel.text = Global.user.foca.FormatThousands();
            _avatar.BindData(Global.user.sPic, Global.user.gender, true, Global.user.vipLevel);
        }

        /// <summary>
        /// agr must be a boxed LogoutErrorCode; unboxing null or another type throws. Only a
        /// duplicated login leads to the forced logout dialog.
        /// </summary>
        private void OnBroadcastLogoutSuccess(object agr = null)
        {
            LogoutErrorCode errcode = (LogoutErrorCode)agr;
            if (errcode == LogoutErrorCode.LOGOUT_DUPLICATED)
            {
                CoroutineProxy.Start(ShowForceLogoutDialog());
            }
        }

        /// <summary>
        /// agr must be a boxed ErrorCode; only Disabled leads to the forced logout dialog, and
        /// other login failures are ignored here.
        /// </summary>
        private void OnLoginFailBroadcastSuccess(object agr = null)
        {
            ErrorCode errcode = (ErrorCode)agr;
            if(errcode == ErrorCode.Disabled)
            {
                CoroutineProxy.Start(ShowForceLogoutDialog());
            }
        }

        /// <summary>
        /// Shared by the duplicated-login check in OnShow and both broadcast handlers. After a one
        /// second wait it clears isDuplicatedLogin, so the next OnShow does not schedule the dialog
        /// again, then shows a dialog whose only button closes all windows and logs out.
        /// </summary>
        private IEnumerator ShowForceLogoutDialog()
        {
            yield return new WaitForSeconds(1);
            Global.user.isDuplicatedLogin = false;
            UIDialogNormalData data = new UIDialogNormalData()
            {
                content = Language.GetText("Common.loginDublicated"),
                isOnlyConfirmBtn = true,
                confirmText = Language.GetText("Common.logout"),
                confirmBtnStyle = DummyWorld.NormalBtnStyle.Yellow,
                confirmCallback = () =>
                {
                    EventCenter.Invoke("CommonUIEvent.CloseAllWindow", null);
                    GameController.Instance.Logout();
                }
            };
            UIDialogNormal.Show(data);
        }

        /// <summary>
        /// 根据服务器数据刷新大厅底部按钮
        /// </summary>
        private void OnRefreshLobbyBtns(object agr = null)
        {
            // Visibility for each button comes from LobbyMgr state. The trade and promoter buttons
            // are also hidden in the review environment, and chat needs both its function flag and
            // IsLocalPayAndUnReview.
            RefreshFlashSaleBtn();
            RefreshLuckyChargeBtn();
            _firstChargeBtn.gameObject.SetActive(LobbyMgr.Instance.IsFristChargeOpen());
            _giftPackBtn.gameObject.SetActive(LobbyMgr.Instance.IsGiftCenterOpen());
            _sendChipsBtn.gameObject.SetActive(LobbyMgr.Instance.IsTradeOpen() && !GameGlobal.isReviewEnv);
            _luckCardBtn.gameObject.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());

            _woldChatBtn.gameObject.SetActive(LobbyMgr.Instance.IsFuncOpen("chat") && LobbyMgr.Instance.IsLocalPayAndUnReview());
            _taskBtn.gameObject.SetActive(LobbyMgr.Instance.IsFuncOpen("task"));
            _userLuckyCardBtn.gameObject.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
            _vipBtn.gameObject.SetActive(LobbyMgr.Instance.IsFuncOpen("vip"));
            _rankActivityBtn.gameObject.SetActive(LobbyMgr.Instance.IsFuncOpen("integralRank"));
            _promoterCenterBtn.gameObject.SetActive(LobbyMgr.Instance.IsFuncOpen("promoter") && !GameGlobal.isReviewEnv);
            _chargeLotteryBtn.gameObject.SetActive(LobbyMgr.Instance.IsFuncOpen("chargeLottery"));
        }

        /// <summary>
        /// The gift center countdown node is hidden first and is shown again only when
        /// FlashSaleRedPoint runs. The remaining time is the sale end timestamp minus now, for
        /// example 1000 minus 400 gives 600 seconds, and it is passed on without a check for zero
        /// or negative values.
        /// </summary>
        private void RefreshFlashSaleBtn()
        {
            _giftCenterDownTimeNode.SetActive(false);
            if (LobbyMgr.Instance.IsFlashSaleOpen())
            {
                long remindSeconds = LobbyMgr.Instance.GetFlashSaleTime() - DateTimeUtils.GetTimeStamp();
                _flaseSaleBtn.gameObject.SetActive(true);
                _flashSaleDownTime.SetRemainCallback(600, FlashSaleRedPoint);
                _flashSaleDownTime.StartDownTime(remindSeconds, null, FlashSaleDownTimeEnd);
            }
            else
            {
                _flaseSaleBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Uses the same end-minus-now calculation as the flash sale. A positive remainder starts
        /// the countdown, which writes the about-to-begin text when it runs its callback; zero or
        /// less writes that text at once.
        /// </summary>
        private void RefreshLuckyChargeBtn()
        {
            if (LobbyMgr.Instance.IsLuckyChargeOpen())
            {
                long remindSeconds = LobbyMgr.Instance.GetLuckyChargeTime() - DateTimeUtils.GetTimeStamp();
                _luckyChargeBtn.gameObject.SetActive(true);
                if (remindSeconds > 0)
                {
                    _luckyChargeDownTime.StartDownTime(remindSeconds, null, () =>
                    {
                        _luckyChargeDownTime.SetText(Language.GetText("LuckyCharge.aboutToBegin"));
                    });
                }
                else
                {
                    _luckyChargeDownTime.SetText(Language.GetText("LuckyCharge.aboutToBegin"));
                }                
            }
            else
            {
                _luckyChargeBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs when the flash sale countdown finishes: it broadcasts the sale end, hides the
        /// button, clears the sale red dot in LobbyMgr, and calls the no-argument GetLobbyInfoData.
        /// </summary>
        private void FlashSaleDownTimeEnd()
        {
            EventCenter.Invoke("LobbyEventNames.EvtFlashSaleTimeEnd", null);
            _flaseSaleBtn.gameObject.SetActive(false);
            LobbyMgr.Instance.UpdateFlashSaleRedDot(false);
            LobbyMgr.Instance.GetLobbyInfoData();
        }

        /// <summary>
        /// Registered through SetRemainCallback in RefreshFlashSaleBtn; it turns the sale red dot
        /// on, shows the gift center countdown node and counts down from remainTime, and the
        /// callback it passes hides the node again.
        /// </summary>
        private void FlashSaleRedPoint(long remainTime) {
            LobbyMgr.Instance.UpdateFlashSaleRedDot(true);
            _giftCenterDownTimeNode.SetActive(true);
            _giftCenterDownTime.StartDownTime(remainTime, () =>
            {
                _giftCenterDownTimeNode.SetActive(false);
            });
        }
        /// <summary>
        /// 刷新红点
        /// </summary>
        private void OnRefreshLobbyRedDots(object data = null)
        {
            Dictionary<string, bool> tempDict = LobbyMgr.Instance.GetRedDotInfo();
            foreach (KeyValuePair<string, bool> v in tempDict)
            {
                string key = v.Key;
                bool value = v.Value;
                GameObject go;
                if (_redDotDict.TryGetValue(key, out go))
                {
                    go.SetActive(value);
                }
            }
        }
        public Vector3 GetFlashSaleBtnWorldPos() {
            return _flaseSaleBtn.transform.position;
        }
        /// <summary>
        /// The null checks cover calls made before OnStart; Vector2.zero converts implicitly to
        /// Vector3.zero.
        /// </summary>
        public Vector3 GetWelfareCenterBtnWorldPos() {
            if (_welfareCenterBtn == null) return Vector2.zero;

            return _welfareCenterBtn.transform.position;
        }
        public Vector3 GetActivityCenterBtnWorldPos() {
            if (_actCenterBtn == null) return Vector2.zero;

            return _actCenterBtn.transform.position;
        }
        public Vector3 GetGiftPackCenterBtnWorldPos() {
            if (_giftPackBtn == null) return Vector2.zero;

            return _giftPackBtn.transform.position;
        }
        public Vector3 GetLuckyCardBtnWorldPos() {
            if (_luckCardBtn == null) return Vector3.zero;

            return _luckCardBtn.transform.position;
        }
        public Vector3 GetPromoterBtnWorldPos() {
            if (_promoterCenterBtn == null) return Vector3.zero;

            return _promoterCenterBtn.transform.position;
        }
        public Vector3 GetSendChipsBtnWorldPos() {
            if (_sendChipsBtn == null) return Vector3.zero;

            return _sendChipsBtn.transform.position;
        }

        /// <summary>
        /// agr must be a boxed bool; true freezes animations and false unfreezes them. The
        /// resolution choice uses index 1, the 70 percent width, only when unfreezing while the
        /// lobby is open, and index 0, the full width, otherwise. Height keeps the current aspect
        /// ratio in integer math, for example 1080 times 1344 divided by 1920 gives 756. The new
        /// resolution is always set to full screen.
        /// </summary>
        private void OnUpdateLobbyAnimFreezeStatus(object agr = null)
        {
            bool status = (bool)agr;
            UpdateLobbyAnimFreezeStatus(status);
            int index = status == false && UILobby.Instance.IsOpened ? 1 : 0;
            if (_resolutionWidths.Count <= index) return;
            var currentWidth = Screen.currentResolution.width;
            var currentHeight = Screen.currentResolution.height;
            var width = _resolutionWidths[index];
            var height = currentHeight * width / currentWidth;
            Screen.SetResolution(width, height, true);
            CDebug.Log(DebugType.Normal, "[UILobby OnUpdateLobbyAnimFreezeStatus] width = {0} height = {1} currentWidth = {2} currentHeight = {3} UILobby.Instance.IsOpened = {4}",
                width, height, currentWidth, currentHeight, UILobby.Instance.IsOpened);
        }

        /// <summary>
        /// Applies the same freeze flag to the game entry animations and to the Spine icons.
        /// </summary>
        private void UpdateLobbyAnimFreezeStatus(bool status)
        {
            FreezeGameItemEnterAnim(status);
            FreezeModuleAnim(status);
        }

        /// <summary>
        /// Null entries in the list are skipped rather than dereferenced.
        /// </summary>
        private void FreezeGameItemEnterAnim(bool status)
        {
            for (int i = 0; i < _gameItemList.Count; i++)
            {
                if (_gameItemList[i] != null)
                    _gameItemList[i].FreezeAnimStatus(status);
            }
        }

        private void FreezeModuleAnim(bool status)
        {
            for (int i = 0; i < _moduleIconAnimList.Count; i++)
            {
                if(_moduleIconAnimList[i] != null)
                    _moduleIconAnimList[i].freeze = status;
            }
        }

        /// <summary>
        /// Only the resume case is handled: the lucky charge countdown is recomputed from its end
        /// timestamp and the current time, so time spent paused is counted.
        /// </summary>
        private void OnGamePauseEvent(bool isOnPause)
        {
            if(!isOnPause)
            {
                RefreshLuckyChargeBtn();
            }
        }
        /// <summary>
        /// Stops the slideshow loop and removes the game pause handler that AddEventListeners
        /// registered with AppManager.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            StopUpdateSlideshow();
            AppManager.Instance.RemoveGamePauseEvent(OnGamePauseEvent);
        }

        /// <summary>
        /// Opens the singleton lobby window; opening is what leads to OnStart and OnShow.
        /// </summary>
        public static void Show()
        {
            UILobby.Instance.Open();
        }
    }
}
