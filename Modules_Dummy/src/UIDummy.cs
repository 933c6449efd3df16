/*
 * Drives the four-seat card table screen by turning socket events from EventCenter into updates of
 * the seats, the local hand, the public row, the region controllers and the control panel, and by
 * turning control-panel clicks into packets sent through DummySocketMgr. Server seat ids 1–4 index
 * _seats. Each seat's virtual id is rotated so the local player sits at 0, and that id indexes
 * _dummyRegionControllers. A login snapshot rebuilds the whole table, and later turn events patch
 * it. Award and punish animations can be parked while a draw animation runs; a polling coroutine
 * replays them, waits for every region to go idle, then applies scores, flushes deferred logouts
 * and sit-downs, and resets the table.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using DummyWorld;
using Modules_Lobby;
using LitJson;

namespace Modules_Dummy
{
    /// <summary>
    /// The handlers below rely on the fields that OnStart and Initialize fill: layer transforms,
    /// the four seats, the four region controllers and the panels. None of these are created in a
    /// constructor or a field initializer, so any event that arrives before OnStart finishes finds
    /// them unset.
    /// </summary>
    internal class UIDummy : UISingletonWindow<UIDummy>
    {
        public override string Bundle
        {
            get { return "Modules_Dummy/DummyTable/UIDummy"; }
        }

        /// <summary>
        /// Recomputed on every read from Global.user.uid rather than cached, so IsSelfUid always
        /// compares against the current login. Convert.ToUInt32 throws rather than wrapping when
        /// the value does not fit a uint.
        /// </summary>
        public uint SelfUid
        {
            get
            {
                return Convert.ToUInt32(Global.user.uid);
            }
        }

        // base
        private Dictionary<string, UnityAction<object>> events = new Dictionary<string, UnityAction<object>>();

        /// <summary>
        /// Holds four controllers created in Initialize, in creation order. The list index is a
        /// virtual seat id, where 0 is the local player's on-screen position, not a server seat id.
        /// A lookup therefore goes through a seat's GetVirtualSeatId first, e.g.
        /// _dummyRegionControllers[seat.GetVirtualSeatId()].
        /// </summary>
        private List<DummyRegionController> _dummyRegionControllers = new List<DummyRegionController>();

        /// <summary>
        /// Holds four seats in server order: the list index is the server seatId minus 1, and each
        /// seat's SetSeatId value equals that index. RotateSeat rewrites their virtual ids and
        /// positions, and ClearTable puts the virtual ids back to 0..3.
        /// </summary>
        private List<DummySeat> _seats = new List<DummySeat>();

        /// <summary>
        /// The key is the uid cast to int and the value is the 1-based server seat id. Adds and
        /// removes are skipped until a login snapshot exists. A second add for a uid already
        /// present keeps the first seat. GetSitDownPlayers hands out this same dictionary object.
        /// </summary>
        private Dictionary<int, int> _sitDownPlayers = new Dictionary<int, int>(); // 记录已经坐下的玩家

        /// <summary>
        /// Raised when an award package with a draw cause arrives (see CheckIfDraw) and lowered in
        /// OnFinishShowWinCard. While it is true, other award and punish packages are parked in
        /// _animReadyQueue and OnFinishDrawAnim returns at once, so the result sequence cannot
        /// start before the win card has been shown.
        /// </summary>
        private bool _isPlayingDrawAnim = false;
        /// <summary>
        /// Raised by a discard whose discardType is 1, and lowered in CheckShowGameResult and
        /// ResetTable. While it is true, OnPlayerLogoutTableSuccess queues logouts and
        /// OnOtherPlayerLogin parks every login, so the seats stay unchanged until the results have
        /// been applied.
        /// </summary>
        private bool _isPlayGameOverAnim = false;

        /// <summary>
        /// Collects logouts that arrive during the game-over animation. CheckDummySeatLogoutStatus
        /// replays them in arrival order, one per frame, after CheckShowGameResult has lowered
        /// _isPlayGameOverAnim.
        /// </summary>
        private Queue<DummyLogoutResponseData> _dummyLogoutDataList = new Queue<DummyLogoutResponseData>();
        /// <summary>
        /// The key is the 0-based seat index (server seatId - 1). It holds logins that could not be
        /// seated yet, either because the game-over animation was running or because the seat was
        /// still occupied. A logout replay for that seat index applies the entry, or
        /// CheckDummySeatSitDownStatus applies all that remain.
        /// </summary>
        private Dictionary<int, DummyOtherPlayerLoginTableResponseData> _dummySitDownDataList = new Dictionary<int, DummyOtherPlayerLoginTableResponseData>();

        /// <summary>
        /// Entries are marked alreadyPlay after CheckReadyQueueEmpty replays them rather than
        /// removed. Later passes skip them, and a pass that finds nothing unplayed counts as
        /// finished.
        /// </summary>
        private List<DummyAwardPunishAnimCacheData> _animReadyQueue = new List<DummyAwardPunishAnimCacheData>(); //游戏结束 播放奖惩动画队列

        // control
        private string RoomDiscard = "RoomDiscardAudios/4k_room_discard_{0}_{1}_{2}.ogg";

        /// <summary>
        /// Each award cause maps to a list: [0] is the Spine animation name and [1] a further sound
        /// path. [2] is the clip chosen when the seat's gender string is "f", and [3] is the clip
        /// for any other gender, as read by PlayAwardPackageAnim, PlaySelfDrawAnim and
        /// PlayWinTypeSound. Win2 and WinQ hold the same values. Indexing a cause that is not
        /// listed throws KeyNotFoundException; only PlayWinTypeSound checks ContainsKey first.
        /// </summary>
        private Dictionary<DummyAwardPackageCause, List<string>> _awardPackageAnimConfig = new Dictionary<DummyAwardPackageCause, List<string>>
        {
            { DummyAwardPackageCause.GetHeadCard, new List<string>() { "DummyGetHeadCard", "DummyAudios/dummy_head.ogg", "DummyAudios/dummy_head_f.ogg", "DummyAudios/dummy_head_m.ogg" } },
            { DummyAwardPackageCause.WinDummy, new List<string>() { "WinDummy", "DummyAudios/dummy_draw.ogg", "DummyAudios/dummy_draw_dummy_m.ogg", "DummyAudios/dummy_draw_dummy_f.ogg" } },
            { DummyAwardPackageCause.Win2, new List<string>() { "Win2Q", "DummyAudios/dummy_draw.ogg", "DummyAudios/dummy_draw2q_m.ogg", "DummyAudios/dummy_draw2q_f.ogg" } },
            { DummyAwardPackageCause.WinQ, new List<string>() { "Win2Q", "DummyAudios/dummy_draw.ogg", "DummyAudios/dummy_draw2q_m.ogg", "DummyAudios/dummy_draw2q_f.ogg" } },
            { DummyAwardPackageCause.ContentWin, new List<string>() { "ContentWin", "DummyAudios/dummy_draw.ogg", "DummyAudios/dummy_draw_cont_f.ogg", "DummyAudios/dummy_draw_cont_m.ogg" } },
            { DummyAwardPackageCause.UniformWin, new List<string>() { "UniformWin", "DummyAudios/dummy_draw.ogg", "DummyAudios/dummy_uniform_m.ogg", "DummyAudios/dummy_uniform_f.ogg" } },
            { DummyAwardPackageCause.Show2Q, new List<string>() { "DummyShow2Q", "DummyAudios/dummy_show2q.ogg", "DummyAudios/dummy_show2q_f.ogg", "DummyAudios/dummy_show2q_m.ogg" } },
            { DummyAwardPackageCause.win, new List<string>() { "Win", "DummyAudios/dummy_draw.ogg", "DummyAudios/dummy_draw_f.ogg", "DummyAudios/dummy_draw_m.ogg" } },
            { DummyAwardPackageCause.UniformContWIN, new List<string>() { "UniformContWIN", "DummyAudios/dummy_draw.ogg", "DummyAudios/dummy_uniform_m.ogg", "DummyAudios/dummy_uniform_f.ogg" } }
        };

        /// <summary>
        /// Each punish cause maps to [0], the animation name, and [1], the sound path;
        /// PlayPunishPackageAnim passes both to the region's ShowPunishPackAnim. CheckIfFinishGame
        /// treats Bomb and Zero as game-ending, and those two are queued instead of played unless a
        /// replay passes flag true.
        /// </summary>
        private Dictionary<DummyPunishPackageCause, List<string>> _punishPackageAnimConfig = new Dictionary<DummyPunishPackageCause, List<string>>
        {
            { DummyPunishPackageCause.DiscardHead, new List<string>() { "DummyDiscardHead", "DummyAudios/dummy_discard_punish.ogg" } },
            { DummyPunishPackageCause.Discard2, new List<string>() { "DummyDiscardPunish2", "DummyAudios/dummy_discard_punish.ogg" } },
            { DummyPunishPackageCause.DiscardQ, new List<string>() { "DummyDiscardPunishQ", "DummyAudios/dummy_discard_punish.ogg" } },
            { DummyPunishPackageCause.BePunish2, new List<string>() { "DummyBePunish2", "DummyAudios/dummy_be_punished_2q.ogg" } },
            { DummyPunishPackageCause.BePunishQ, new List<string>() { "DummyBePunishQ", "DummyAudios/dummy_be_punished_2q.ogg" } },
            { DummyPunishPackageCause.DiscardDummy, new List<string>() { "DummyDiscardSaveDummy", "DummyAudios/dummy_discard_punish.ogg" } },
            { DummyPunishPackageCause.DiscardDCombo, new List<string>() { "DummyDiscardCarteDummy", "DummyAudios/dummy_discard_punish.ogg" } },
            { DummyPunishPackageCause.Bomb, new List<string>() { "DummyBomb", "DummyAudios/dummy_bomb.ogg" } },
            { DummyPunishPackageCause.Zero, new List<string>() { "DummyZero", "DummyAudios/dummy_zero.ogg" } }
        };

        //UI text
        private Transform _bgLayer;
        private Transform _controlLayer;
        private Transform _discardPokerLayer;
        private Transform _seatLayer;
        private Transform _regionLayer;
        private Transform _selfPokerLayer;
        private Transform _operateLayer;
        private Transform _chatBubbleLayer;
        private Transform _animLayer;
        private Transform _coverLayer;
        private Transform _menuLayer;
        private Transform _clickLayer;
        private Transform _prefabNode;

        private Button _menuBtn;
        private Button _menuCoverBtn;
        private Button _roomChatBtn;
        private Button _dummyTrustBtn;
        private Button _shopBtn;

        /// <summary>
        /// These wrappers are built in OnStart from fixed child paths under ActivityEnterNode and
        /// operate_layer. OnDestroy disposes all four; the lucky-card task is destroyed there only
        /// when it is not null.
        /// </summary>
        private RoomGiftPackBtnIcon _giftPackBtn;
        private UIRoomLuckyCardTask _luckyCardRoomTask;
        private RoomLuckyCardBtnIcon _luckyCardShopBtn;
        private RoomRankActivityEnter _roomRankActiviyEnterBtn;

        private Text _tableBlindLabel;
        private Text _tableTipLabel;
        private GameObject _noSeatPlayerLabel;

        /// <summary>
        /// These templates are taken from prefab_node. Seats, chat emojis and magic effects are
        /// created with Instantiate from them. The poker and controller templates are handed to the
        /// seat, region and public-card wrappers, which create their own cards from them.
        /// </summary>
        private GameObject _seatPrefab;
        private GameObject _pokerPrefab;
        private GameObject controllerPrefab;
        private GameObject regionControllerPrefab;
        private GameObject _chatEmojiPrfab;
        private GameObject _magicEmojiPrfab;


        /// <summary>
        /// These Spine graphics are initialized with Initialize(false) right after lookup. Their
        /// AnimationState is then used directly by PlaySwitchSequenceAnim, OnPlayGameOverAnim and
        /// PlaySelfDrawAnim.
        /// </summary>
        private SkeletonGraphic _gameOverWordAnim;
        private SkeletonGraphic _dummyGameDirectionAnim;
        private SkeletonGraphic _dummyDrawAnim;
        /// <summary>
        /// The CanvasGroup alpha of this cover is 0.3 while the local player's draw animation
        /// plays. DummyDrawAnimEvent and ResetTable set it back to 0, and ResetTable also
        /// deactivates the object.
        /// </summary>
        private GameObject _dummyDrawCover;

        /// <summary>
        /// The direction icon is never swapped; SetSwitchSequenceSprite mirrors it by setting its X
        /// scale to 1 or -1.
        /// </summary>
        private Transform _direction;

        /// <summary>
        /// Stays null until the first slot-info callback creates it. OnClose disposes it only when
        /// it exists.
        /// </summary>
        private UIRoomSlot _slot;

        private DummyAlarmClock _alarmClock;

        /// <summary>
        /// One icon is shared by the auto-quit and auto-switch events, which swap its sprite.
        /// Whichever event arrives last decides what shows, and ResetTable hides it.
        /// </summary>
        private Image _autoOperateIcon;

        //UI control
        private DummyControlPanel _controlPanel;
        private DummyPublicCardController _publicCardController;
        private DummySeatPoker _selfSeatPoker;
        private DummyDownPanel _dummyDownPanel;
        private DummyChatMgr _dummyChatMgr;

        //data
        private DummyLoginResponseData _dummyLoginResponseData;
        /// <summary>
        /// Holds the head card id of the current round, where 0 means none is known. It is set from
        /// the login snapshot or the deal event and passed to SetHeadCardValue, SetDummy and the
        /// result rows. ChackPlayCreateCardSound treats 0 as no head card. ResetTable clears it to
        /// 0.
        /// </summary>
        private int _headCardId = 0;
        /// <summary>
        /// Copies the server's hasUpDummy flag from the login, request-card and create-card
        /// responses. The lay and save buttons enable only when it equals 1, and cancelling
        /// auto-complete uses it to choose which buttons come back.
        /// </summary>
        private int _alreadyUpDummyThisRound = 0;
        /// <summary>
        /// Set in OnPlayerSpeak when the turn starts with isAutoHu 1. The separate
        /// _autoCompleteData is set after a request or create response offers auto-complete.
        /// OnCancelAutoComplete checks _autoCompleteData first, and OnAutoCompleteClick needs at
        /// least one of the two.
        /// </summary>
        private DummySpeakFirstPhraseResponseData _autoCreateCompleteData;
        private DummyAutoHuData _autoCompleteData;
        /// <summary>
        /// ShowCanSaveCardDummy builds this request with a preselected card and 1-based target ids.
        /// A region click in OnDummyRegionSaveCardClick overwrites the target ids, and confirm
        /// overwrites the card with the single selected hand card before sending.
        /// </summary>
        private DummyStoreCardReqData _saveCardRequestData;
        /// <summary>
        /// Set when ReqDummyAutoHu is sent. While it is true, the local player's create, drop and
        /// save responses skip rebuilding the control panel, so the server-driven sequence is not
        /// interrupted. The player's own discard, cancel and ResetTable clear it.
        /// </summary>
        private bool _autoCompleteProcessing = false;
        /// <summary>
        /// The full turn length from the login snapshot. Every RunTimer call passes it as the first
        /// argument; reconnect passes the server's remaining time as the second argument, and turn
        /// events pass 0.
        /// </summary>
        private int _speakTime = 0;
        /// <summary>
        /// Records which confirm flow the last Create, Save or Lay button opened.
        /// OnConfirmButtonClicked sends the packet for that flow, OnCancelButtonClicked restores
        /// the panel for it, and the card-switch events act only in the matching phase.
        /// </summary>
        private DummyControlPhraseStatus _currentOperatePhrase;
        private bool _selfIsTrust = false;
        /// <summary>
        /// Records which suggestion is currently displayed. OnCheckCreateCardSwitch and
        /// OnCheckLayAndSaveCardSwitch re-run a recommendation only when this matches the phase,
        /// and OnCheckIfPunish stays silent while a create suggestion is shown.
        /// </summary>
        private DummyControlRecommendStatus _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendNormal;
        /// <summary>
        /// _isReadyToStart is set by the local ready event. _alreadyFastStart is set once the local
        /// player has fast-started, which keeps the Ready panel from being shown again. _isPlaying
        /// is set by game start and the login snapshot, and cleared by game over and self logout.
        /// </summary>
        private bool _isReadyToStart = false;
        private bool _alreadyFastStart = false;
        private bool _isPlaying = false;
        /// <summary>
        /// Holds the draw-cause award saved by OnAwardPackage. OnFinishShowWinCard plays it once
        /// the win card has been shown.
        /// </summary>
        private DummyAwardPackageResponseData _drawAnim;
        /// <summary>
        /// Set only when the local player appears in the game-over list with a bound seat.
        /// CheckShowGameResult opens the result window only then and clears the flag.
        /// </summary>
        private bool _needShowGameResultView;
        private List<DummyResultItemData> _resultData;
        /// <summary>
        /// The coroutine handles are kept so a new start first stops the running copy. This stops
        /// two queue polls or two discard-delay timers from running side by side.
        /// </summary>
        private Coroutine _checkReadyQueueEmptyHandle;
        private Coroutine _discardBtnDisabledHandle;

        /// <summary>
        /// Set when the deal or the login snapshot shows the local player is only watching.
        /// OnRetuenTableClick then logs out even though a round is running.
        /// </summary>
        private bool _isNotPlayingThisRound = false;
        /// <summary>
        /// Set as a side effect of CheckIfDraw and read by PlayWinTypeSound after game over.
        /// ResetTable writes 0, and PlayWinTypeSound plays nothing while the value is 0.
        /// </summary>
        private DummyAwardPackageCause _winType;

        private bool _isStartCountDown; // 是否开始倒计时 预备开光

        /// <summary>
        /// The coroutine host found under this window. The static StartCoroutine and StopCoroutine
        /// helpers run every delayed callback and polling loop on it, and CheckShowGameResult also
        /// uses it directly.
        /// </summary>
        private DummyWorld.CoroutineBehaviour _coroutineMgr;

        #region MONO

        /// <summary>
        /// Child nodes are found by fixed names, so a renamed node in the bundle makes Find return
        /// null and the following GetComponent or gameObject access throw.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            CDebug.Log(DebugType.Info, "[UIDummy OnStart]");
            isPlayCloseAudio = false;
            _bgLayer = transform.Find("bg_layer");
            _controlLayer = transform.Find("control_layer");
            _discardPokerLayer = transform.Find("discard_poker_layer");
            _seatLayer = transform.Find("seat_layer");
            _regionLayer = transform.Find("region_layer");
            _selfPokerLayer = transform.Find("poker_layer");
            _operateLayer = transform.Find("operate_layer");
            _chatBubbleLayer = transform.Find("chat_bubble_layer");
            _animLayer = transform.Find("anim_layer");
            _coverLayer = transform.Find("cover_layer");
            _menuLayer = transform.Find("menu_layer");
            _clickLayer = transform.Find("click_layer");
            _prefabNode = transform.Find("prefab_node");
			
            _chatEmojiPrfab = _prefabNode.Find("ChatEmoji").gameObject;
            _menuBtn = _operateLayer.Find("room_menu_btn").GetComponent<Button>();
            _menuCoverBtn = _operateLayer.Find("menu_cover_btn").GetComponent<Button>();
            _roomChatBtn = _operateLayer.Find("room_chat_btn").GetComponent<Button>();
            _shopBtn = _operateLayer.Find("shopBtn").GetComponent<Button>();
            _giftPackBtn = new RoomGiftPackBtnIcon(_operateLayer.Find("ActivityEnterNode/RoomGiftPackBtnIcon"));
            _luckyCardShopBtn = new RoomLuckyCardBtnIcon(_operateLayer.Find("ActivityEnterNode/RoomLuckyCardBtnIcon"));
            _roomRankActiviyEnterBtn = new RoomRankActivityEnter(_operateLayer.Find("ActivityEnterNode/RoomRankActivityEnter"), RankActivityType.Dummy);
            _luckyCardRoomTask = new UIRoomLuckyCardTask(_operateLayer.Find("UIRoomLuckyCardTask").gameObject, _operateLayer);
            _luckyCardRoomTask.Open();
            _tableBlindLabel = _bgLayer.Find("romm_table/table_blind_label").GetComponent<Text>();
            _tableTipLabel = _bgLayer.Find("romm_table/table_tip_label").GetComponent<Text>();
            _gameOverWordAnim = _clickLayer.Find("GameOverWordAnim").GetComponent<SkeletonGraphic>();
            _gameOverWordAnim.Initialize(false);
            _dummyGameDirectionAnim = _clickLayer.Find("DummySwithSequence").GetComponent<SkeletonGraphic>();
            _dummyGameDirectionAnim.Initialize(false);
            _direction = _bgLayer.Find("romm_table/direction_icon");
            _alarmClock = new DummyAlarmClock(_clickLayer.Find("DummyStartDownCount"));
            _autoOperateIcon = _operateLayer.Find("AutoOperateIcon").GetComponent<Image>();
            _coroutineMgr = transform.Find("CoroutineBehaviour").GetComponent<DummyWorld.CoroutineBehaviour>();
            // Initialize must run before the two panel bindings, because it creates _controlPanel
            // and _dummyDownPanel, which they call BindData on.
            Initialize();
            InitializeControlPanel();
            InitializeDownPanel();
            // When DummyGameMgr already holds a login snapshot, it is applied at once, so a window
            // that starts after login still shows the table without waiting for another login
            // event.
            if (Singleton<DummyGameMgr>.Instance.loginResponseData != null)
            {
                CDebug.Log(DebugType.Info, "[UIDummy OnStart] data.gameStatusd = {0} players {1}", Singleton<DummyGameMgr>.Instance.loginResponseData.gameStatus, Singleton<DummyGameMgr>.Instance.loginResponseData.playerCount);
                OnLoginSuccess(Singleton<DummyGameMgr>.Instance.loginResponseData);
            }
        }

        /// <summary>
        /// Returns null when the singleton or its CoroutineBehaviour is missing, so callers may end
        /// up with a null handle; StopCoroutine below accepts null and does nothing with it.
        /// </summary>
        public static Coroutine StartCoroutine(IEnumerator coroutine)
        {
            if (UIDummy.Instance == null || UIDummy.Instance._coroutineMgr == null)
                return null;
            return UIDummy.Instance._coroutineMgr.StartCoroutine(coroutine);
        }

        public static void  StopCoroutine(Coroutine coroutine)
        {
            if (coroutine == null)
                return;
            if (UIDummy.Instance == null || UIDummy.Instance._coroutineMgr == null)
                return;
            UIDummy.Instance._coroutineMgr.StopCoroutine(coroutine);
        }

        /// <summary>
        /// Tells the socket manager that the table view can receive table traffic each time the
        /// window is shown. OnSwitchTableClick sets this back to false before leaving.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            Singleton<DummySocketMgr>.Instance.SetTableIsReady(true);
        }

        /// <summary>
        /// Builds the fixed table furniture once. It creates four seats at
        /// DummyTableConfig.Seats[i] with seat id and virtual id both i, and four region
        /// controllers bound to index j. It also sets up the local hand, the control panel, the
        /// public row and four chat bubbles. DummyTableConfig.Seats needs at least four entries, or
        /// the seat loop throws.
        /// </summary>
        private void Initialize()
        {
            Transform roomDownMenuPanel = _operateLayer.Find("RoomDownMenuPanel");
            roomDownMenuPanel.gameObject.SetActive(true);
            _dummyDownPanel = new DummyDownPanel(roomDownMenuPanel);
            _menuBtn.onClick.AddListener(OnMenuBtnClick);
            _menuCoverBtn.onClick.AddListener(OnMenuCoverClick);
            _shopBtn.onClick.AddListener(OnClickShopBtn);
            Transform selfPoker = _selfPokerLayer.Find("DummySeatPoker");
            _seatPrefab = _prefabNode.Find("DummySeat").gameObject;
            _pokerPrefab = _prefabNode.Find("DummyPoker").gameObject;
            controllerPrefab = _prefabNode.Find("DummyController").gameObject;
            regionControllerPrefab = _prefabNode.Find("DummyRegionController").gameObject;
            
            _selfSeatPoker = new DummySeatPoker(selfPoker, _pokerPrefab);
            selfPoker.gameObject.SetActive(true);

            Transform controlPanel = _selfPokerLayer.Find("DummyControlPanel");
            _controlPanel = new DummyControlPanel(controlPanel);

            Transform dummyPublicCardController = _regionLayer.Find("DummyPublicCardController");
            _publicCardController = new DummyPublicCardController(dummyPublicCardController, _pokerPrefab);
            _publicCardController.Init();
            _publicCardController.ResetPublicCardController();
            for (int i=0; i<4; i++)
            {
                GameObject seatObj = UnityEngine.Object.Instantiate(_seatPrefab);
                seatObj.SetActive(true);
                DummySeat seat = new DummySeat(seatObj.transform, _pokerPrefab);
                // SetParent with worldPositionStays false keeps the prefab's local layout under
                // the seat layer. The seat id set here never changes; only the virtual id and the
                // position are rewritten later, by RotateSeat.
                seat.transform.SetParent(_seatLayer, false);
                seat.Init();
                seat.SetSeatId(i);
                seat.SetVirtualSeatId(i);
                seat.transform.localPosition = DummyTableConfig.Seats[i];
                _seats.Add(seat);
            }

            for (int j=0; j<4; j++)
            {
                GameObject dummyRegioncontroller = UnityEngine.Object.Instantiate(regionControllerPrefab);
                dummyRegioncontroller.SetActive(true);
                DummyRegionController region = new DummyRegionController(dummyRegioncontroller.transform, controllerPrefab, _pokerPrefab);
                region.transform.SetParent(_regionLayer, false);
                // Region j starts bound to index j. RotateSeat later calls SetSeatId on the region
                // at each virtual position, so every region tracks the server seat currently shown
                // there.
                region.BindData(j);
                _dummyRegionControllers.Add(region);
            }

            List<GameObject> chatBubbleObjs = new List<GameObject>
            {
                _chatBubbleLayer.Find("Bubble").gameObject,
                _chatBubbleLayer.Find("Bubble1").gameObject,
                _chatBubbleLayer.Find("Bubble2").gameObject,
                _chatBubbleLayer.Find("Bubble3").gameObject
            };

            List<RoomChatBubble> roomBubbles = new List<RoomChatBubble>();

            foreach (GameObject item in chatBubbleObjs)
            {
                item.SetActive(true);
                RoomChatBubble bubble = new RoomChatBubble(item.transform);
                roomBubbles.Add(bubble);
            }

            _dummyChatMgr = new DummyChatMgr();
            // The bubbles are passed in the order Bubble, Bubble1, Bubble2, Bubble3, so
            // DummyChatMgr receives them as array positions 0 to 3.
            _dummyChatMgr.Init(_roomChatBtn, roomBubbles.ToArray());
            _magicEmojiPrfab = _prefabNode.Find("MagicEmoji").gameObject;
            _dummyTrustBtn = _clickLayer.Find("dummy_trust_cover").GetComponent<Button>();
            _noSeatPlayerLabel = _clickLayer.Find("no_seat_player_label").gameObject;
            _dummyDrawAnim = _clickLayer.Find("dummy_draw_anim").GetComponent<SkeletonGraphic>();
            _dummyDrawAnim.Initialize(false);
            _dummyDrawCover = _clickLayer.Find("game_over_anim_cover").gameObject;
        }

        /// <summary>
        /// Links each down-menu entry to its handler. Every one of these handlers first calls
        /// OnMenuCoverClick, so the menu closes before the action runs.
        /// </summary>
        private void InitializeDownPanel()
        {
            Dictionary<DummyDownPanelClickType, UnityAction> opts = new Dictionary<DummyDownPanelClickType, UnityAction>();
            opts.Add(DummyDownPanelClickType.Return, OnRetuenTableClick);
            opts.Add(DummyDownPanelClickType.Rule, OnRuleeClick);
            opts.Add(DummyDownPanelClickType.Setting, OnSettingClick);
            opts.Add(DummyDownPanelClickType.Switch, OnSwitchTableClick);
            _dummyDownPanel.BindData(opts);
        }

        private void OnRetuenTable(object agr)
        {
            OnRetuenTableClick();
        }

        /// <summary>
        /// Always closes the menu, clears the ready marks and resets both ready flags. It logs out
        /// only when no round is running or when the local player is just watching this round;
        /// otherwise nothing more happens. OnSwitchTableClick and the bankrupt-quit event end up
        /// here too.
        /// </summary>
        private void OnRetuenTableClick()
        {
            OnMenuCoverClick();
            RemoveAllCountDownClock();
            _isReadyToStart = false;
            _alreadyFastStart = false;
            if (!_isPlaying || _isNotPlayingThisRound)
            {
                UIDummyTableRule.Instance.Close();
                UIDummyResult.Instance.Close();
                Singleton<DummyGameMgr>.Instance.Logout();
            }
        }

        private void OnRuleeClick()
        {
            OnMenuCoverClick();
            UIDummyTableRule.Instance.Open();
        }

        private void OnSettingClick()
        {
            OnMenuCoverClick();
            EventCenter.Invoke("CommonUIEvent.OpenSetting", true);
        }

        /// <summary>
        /// The request keeps the current classId only when a login snapshot exists and the user's
        /// chips are at least its buyin. For example, 5000 chips against a buyin of 2000 keeps the
        /// class, while 1500 chips leaves classId at its default. The request is stored in
        /// DummyGameMgr before logout, and OnPlayerLogoutTableSuccess uses it to re-enter instead
        /// of quitting to the lobby.
        /// </summary>
        private void OnSwitchTableClick()
        {
            OnMenuCoverClick();
            DummySwitchTableReqData reqData = new DummySwitchTableReqData();
            reqData.uid = (uint)Global.user.uid;
            reqData.loginKey = Global.user.loginKey;
            if (_dummyLoginResponseData != null && !(Global.user.chips < (long)_dummyLoginResponseData.buyin))
            {
                reqData.classId = _dummyLoginResponseData.classId;
            }
            Singleton<DummySocketMgr>.Instance.SetTableIsReady(false);
            Singleton<DummyGameMgr>.Instance.SetSwitchTableReqData(reqData);
            OnRetuenTableClick();
        }

        private void OnSwitchTable(object agr)
        {
            OnSwitchTableClick();
        }

        /// <summary>
        /// Handlers are gathered in events first, so RemoveEventListeners can unregister the very
        /// same delegate instances. Dictionary.Add throws ArgumentException for a key that is
        /// already present, and clearing the dictionary in RemoveEventListeners lets this run again
        /// on the next show. Both the switch-table event and the bankrupt change-table event route
        /// to OnSwitchTable.
        /// </summary>
        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            CDebug.Log(DebugType.Info, "[UIDummy AddEventListeners]");
            events.Add(DummyEvent.LogoutSuccess, OnPlayerLogoutTableSuccess);
            events.Add(DummyEvent.DummyReadyToStart, OnGameReadyToStart);
            events.Add(DummyEvent.DummyPlayerIsReady, OnPlayerReady);
            events.Add(DummyEvent.DummyPlayerFastStart, OnPlayerFastStart);
            events.Add(DummyEvent.DummyFastStartCountdown, OnFastStartCountdown);
            events.Add(DummyEvent.DummyClearStartCountdown, OnClearStartCountdown);
            events.Add(DummyEvent.DummyGameStart, OnGameStart);
            events.Add(DummyEvent.DummyOtherPlayerLoginTable, OnOtherPlayerLogin);
            events.Add(DummyEvent.DummyDealCard, OnDealCards);
            events.Add(DummyEvent.DummyRequestCard, OnPlayerRequestCard);
            events.Add(DummyEvent.DummyCreateCard, OnPlayerCreateCard);
            events.Add(DummyEvent.DummyDropCard, OnPlayerDropCard);
            events.Add(DummyEvent.DummySaveCard, OnPlayerSaveCard);
            events.Add(DummyEvent.DummyDiscard, OnPlayerDiscards);
            events.Add(DummyEvent.DummySpeak, OnPlayerShow2QSpeak);
            events.Add(DummyEvent.DummySpeakFirstPhrase, OnPlayerSpeak);
            events.Add(DummyEvent.DummyShow2Q, OnPlayerShow2Q);
            events.Add(DummyEvent.DummyAwardPackage, OnAwardPackage);
            events.Add(DummyEvent.DummyPunishPackage, OnPunishPackage);
            events.Add(DummyEvent.DummyPlayerTrust, OnPlayerTrust);
            events.Add(DummyEvent.DummyGameOver, OnGameOver);
            events.Add(DummyEvent.DummySitDown, OnPlayerSitDown);
            events.Add(DummyEvent.DummyOntPokerGameOver, OnPlayGameOverAnim);
            events.Add(DummyEvent.DummySaveCardRegionClick, OnDummyRegionSaveCardClick);
            events.Add(DummyEvent.DummyCreateCardSwitch, OnCheckCreateCardSwitch);
            events.Add(DummyEvent.DummyLayCardSwitch, OnCheckLayAndSaveCardSwitch);
            events.Add(DummyEvent.DummyCheckIsPunish, OnCheckIfPunish);
            events.Add(DummyEvent.DummyShowHuCardEnd, OnFinishShowWinCard);
            events.Add(DummyEvent.DummyPlayGetHandCardAnimEnd, OnPlayGetHandCardAnimEnd);
            events.Add(DummyEvent.DummyEmptyReadyQyeue, OnFinishDrawAnim);
            events.Add(DummyEvent.SysTableBroadcast, OnReceiveSystemTableBroadcast);
            events.Add(DummyEvent.UserTableBroadcast, OnReceiveUserTableBroadcast);
            events.Add(RoomBeanEvent.EvtBroadcastMagicUse, OnBroadcastMagicUse);
            events.Add(RoomBeanEvent.EvtBroadcastUserEmoji, OnBroadcastUserEmoji);
            events.Add(DummyEvent.DummySwitchTable, OnSwitchTable);
            events.Add("LobbyEventNames.EvtBankruptChangeTable", OnSwitchTable);
            events.Add("LobbyEventNames.EvtBankruptQuitGame", OnRetuenTable);
            events.Add("CommonUIEvent.UpdateAutoQuitIcon", OnUpdateAutoQuitIcon);
            events.Add("CommonUIEvent.UpdateAutoSwitchIcon", OnUpdateAutoSwitchIcon);
            events.Add("LobbyEventNames.EvtUserVipLevelChange", UpdateSelfVipLevel);
            events.Add(DummyEvent.DummySeatStandUpEnd, CheckDunnySeatQueueStatus);
            foreach (var item in events)
            {
                EventCenter.AddListener(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Removes exactly the delegates that were registered, then empties the dictionary so the
        /// next AddEventListeners starts from zero keys.
        /// </summary>
        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            CDebug.Log(DebugType.Info, "[UIDummy RemoveEventListeners]");
            foreach (var item in events)
            {
                EventCenter.RemoveListener(item.Key, item.Value);
            }
            events.Clear();
        }

        private void OnMenuBtnClick()
        {
            _menuCoverBtn.gameObject.SetActive(true);
            _dummyDownPanel.ShowDownPanel();
        }

        /// <summary>
        /// Besides the cover button itself, each down-panel action calls this first, so the
        /// dropdown and its cover both hide before the action runs.
        /// </summary>
        private void OnMenuCoverClick()
        {
            _menuCoverBtn.gameObject.SetActive(false);
            _dummyDownPanel.HideDownPanel();
        }

        private void OnClickShopBtn()
        {
            PaymentOpenData data = new PaymentOpenData();
            data.openScene = "Dummy";
            EventCenter.Invoke("CommonUIEvent.OpenPayment", data);
        }

        /// <summary>
        /// Links each control-panel button to its handler. Several of the handlers do not send
        /// anything straight away; they set _currentOperatePhrase and wait for the Confirm button.
        /// </summary>
        private void InitializeControlPanel()
        {
            Dictionary<DummyControlPanelClickType, UnityAction> opts = new Dictionary<DummyControlPanelClickType, UnityAction>();
            opts.Add(DummyControlPanelClickType.Discard, OnDiscardButtonClicked);
            opts.Add(DummyControlPanelClickType.SaveCard, OnSaveCardButtonClicked);
            opts.Add(DummyControlPanelClickType.LayCard, OnLayCardButtonClicked);
            opts.Add(DummyControlPanelClickType.CreateCard, OnCreateCardButtonClicked);
            opts.Add(DummyControlPanelClickType.ReqCard, OnRequestCardButtonClicked);
            opts.Add(DummyControlPanelClickType.Confirm, OnConfirmButtonClicked);
            opts.Add(DummyControlPanelClickType.Cancel, OnCancelButtonClicked);
            opts.Add(DummyControlPanelClickType.Show2Q, OnShow2QClick);
            opts.Add(DummyControlPanelClickType.CancelShow2Q, OnCancelShow2QClick);
            opts.Add(DummyControlPanelClickType.Complete, OnCompleteClick);
            opts.Add(DummyControlPanelClickType.CancelComplete, OnCancelAutoComplete);
            opts.Add(DummyControlPanelClickType.AutoComplete, OnAutoCompleteClick);
            opts.Add(DummyControlPanelClickType.Ready, OnReadyClick);
            _controlPanel.BindData(opts);
        }

        /// <summary>
        /// Sends ReqFastStart with no payload. The panel hides only later, when
        /// DummyPlayerFastStart arrives for the local uid.
        /// </summary>
        private void OnReadyClick()
        {
            Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.ReqFastStart, null);
        }

        /// <summary>
        /// Sends a discard only when exactly one card is selected. With zero or several cards
        /// selected nothing is sent, yet the hand and the public row still return to Nonmal status.
        /// </summary>
        private void OnDiscardButtonClicked()
        {
            byte[] pokers = _selfSeatPoker.GetSelectedPokers();
            if (pokers.Length == 1)
            {
                Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.ReqDummyDiscard, new DummyDiscardReqData { oneCard = pokers[0] });
            }
            _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Nonmal);
            _publicCardController.SetCurrentStatus(DummyControlPanelStart.Nonmal);
        }

        /// <summary>
        /// Puts every region into save mode and records the save phrase before
        /// ShowCanSaveCardDummy, which preselects a pairing and builds _saveCardRequestData. The
        /// confirm panel appears only when at least one pairing of a hand card and a dummy exists.
        /// </summary>
        private void OnSaveCardButtonClicked()
        {
            UpdateRegionControllersCurrentStatusSave(true);
            _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendSave;
            _currentOperatePhrase = DummyControlPhraseStatus.SaveCardPhrase;
            List<int> selfPokerList = _selfSeatPoker.GetPokerValueList();
            List<DummySavePokerData> result = Singleton<DummyPokerRecommend>.Instance.CalSavePokerRecommend(GetAllRegionDummysCard(), selfPokerList);
            ShowCanSaveCardDummy();
            if (result.Count > 0)
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.ConfirmSaveCard);
            }
        }

        /// <summary>
        /// With fewer than three cards selected, it asks ShowCanLayCardList for a recommended set.
        /// With three or more selected, it keeps that selection and shows the confirm panel
        /// directly.
        /// </summary>
        private void OnLayCardButtonClicked()
        {
            _currentOperatePhrase = DummyControlPhraseStatus.LayCardPhrase;
            byte[] selfPokers = _selfSeatPoker.GetSelectedPokers();
            if (selfPokers.Length < 3)
            {
                ShowCanLayCardList();
            } 
            else
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.ConfirmLayCard);
            }

        }

        /// <summary>
        /// The confirm panel is shown first. A suggestion is applied only when either the hand or
        /// the public row has nothing selected yet, so an existing two-sided selection stays as it
        /// is. Public cards become clickable for the rest of the create phase.
        /// </summary>
        private void OnCreateCardButtonClicked()
        {
            _currentOperatePhrase = DummyControlPhraseStatus.CreateCardPhrase;
            byte[] selfPokers = _selfSeatPoker.GetSelectedPokers();
            byte[] publicPokers = _publicCardController.GetSelectedPokers();
            _controlPanel.PlayShowAnim(DummyControlPanelStart.ConfirmCreateCard);
            if (publicPokers.Length == 0 || selfPokers.Length == 0)
            {
                ShowCanCreateCardPoker();
            }
            _publicCardController.SetClickStatus(true);
        }

        private void OnRequestCardButtonClicked()
        {
            Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.ReqCard, null);
        }

        /// <summary>
        /// Sends the packet for the phase that the last Create, Save or Lay button set. Create
        /// sends both selections with their counts cast to byte. Save sends only when
        /// _saveCardRequestData exists and exactly one hand card is selected. Lay sends the
        /// selected hand cards. In the None and Discard phases nothing is sent.
        /// </summary>
        private void OnConfirmButtonClicked()
        {
            byte[] publicPokers = _publicCardController.GetSelectedPokers();
            byte[] selfPokers = _selfSeatPoker.GetSelectedPokers();
            if (_currentOperatePhrase == DummyControlPhraseStatus.CreateCardPhrase)
            {
                Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.ReqCreCard, new DummyCreateCardReqData { cardCount = (byte)selfPokers.Length, cards = selfPokers, selPubCardCount = (byte)publicPokers.Length, pubCards = publicPokers });
            } 
            else if (_currentOperatePhrase == DummyControlPhraseStatus.SaveCardPhrase)
            {
                if (_saveCardRequestData != null && selfPokers.Length == 1)
                {
                    _saveCardRequestData.oneCard = selfPokers[0];
                    CDebug.Log(DebugType.Info, "[OnPlayerSaveCard OnConfirmButtonClicked] toDummyId = {0} {1}", _saveCardRequestData.oneCard, _saveCardRequestData.toDummyId);
                    Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.ReqStoreCard, _saveCardRequestData);
                }
            }
            else if (_currentOperatePhrase == DummyControlPhraseStatus.LayCardPhrase)
            {
                Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.ReqDropCard, new DummyDropCardReqData { cardCount = (byte)selfPokers.Length, cards = selfPokers });
            }
        }

        /// <summary>
        /// Clears both selections and the hand covers, then rebuilds the panel for the phase being
        /// cancelled. Create goes back to the create panel and recomputes whether Create is
        /// possible. Save leaves save mode on every region and uncovers the dummies. Lay and
        /// Discard go back to the operate panel through ShowLayAndSaveCardBtn. The phase ends as
        /// None in every case.
        /// </summary>
        private void OnCancelButtonClicked()
        {
            ResetSeatPokerAndPublicPoker();
            _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendNormal;
            _selfSeatPoker.HideAllPokerCover();
            if (_currentOperatePhrase == DummyControlPhraseStatus.CreateCardPhrase)
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Create);
                _publicCardController.SetCurrentStatus(DummyControlPanelStart.Create);
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Create);
                _publicCardController.HideAllPokerCover();
                _publicCardController.SetClickStatus(false);
                SetCreateCardBtnEnable();
            }
            else if (_currentOperatePhrase == DummyControlPhraseStatus.SaveCardPhrase)
            {
                UpdateRegionControllersCurrentStatusSave(false);
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Operate);
                _publicCardController.SetCurrentStatus(DummyControlPanelStart.Operate);
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Operate);
                HideAllDummyPokerCover();
                ShowLayAndSaveCardBtn();
            }
            else if (_currentOperatePhrase == DummyControlPhraseStatus.LayCardPhrase)
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Operate);
                _publicCardController.SetCurrentStatus(DummyControlPanelStart.Operate);
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Operate);
                ShowLayAndSaveCardBtn();
            }
            else if (_currentOperatePhrase == DummyControlPhraseStatus.Discard)
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Operate);
                _publicCardController.SetCurrentStatus(DummyControlPanelStart.Operate);
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Operate);
                ShowLayAndSaveCardBtn();
            }
            _currentOperatePhrase = DummyControlPhraseStatus.None;
        }

        private void OnShow2QClick()
        {
            Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.DummyShow2Q, new DummyShow2QReqData { isShow = 1 });
        }

        private void OnCancelShow2QClick()
        {
            Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.DummyShow2Q, new DummyShow2QReqData { isShow = 0 });
        }

        /// <summary>
        /// Allowed only when exactly one card is left in hand, and that card is sent as the
        /// discard. A one-card hand [x] sends x, while an empty hand or a hand of two or more sends
        /// nothing.
        /// </summary>
        private void OnCompleteClick()
        {
            List<int> lastCard = _selfSeatPoker.GetPokerValueList();
            if (lastCard.Count > 1 || lastCard.Count <= 0)
            {
                return;
            }
            Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.ReqDummyDiscard, new DummyDiscardReqData { oneCard = (byte)lastCard[0] });
        }

        /// <summary>
        /// _autoCompleteData, which comes from a request or create response, takes priority over
        /// _autoCreateCompleteData, which comes from the turn-start speak event. The first goes
        /// back to the operate panel, with lay and save enabled only when a dummy has already been
        /// laid this round. The second goes back to the create panel and undoes the public-row
        /// arrangement. Both then cancel the hand arranger and reset the selections.
        /// </summary>
        private void OnCancelAutoComplete()
        {
            _publicCardController.SetClickStatus(false);
            _autoCompleteProcessing = false;
            if (_autoCompleteData != null)
            {
                if (_alreadyUpDummyThisRound == 1)
                {
                    ShowLayAndSaveCardBtn();
                }
                else
                {
                    _controlPanel.PlayShowAnim(DummyControlPanelStart.Operate);
                    _controlPanel.SetLayCardBtnEnable(false);
                    _controlPanel.SetSaveCardBtnEnable(false);
                }
                _publicCardController.SetCurrentStatus(DummyControlPanelStart.Operate);
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Operate);
                _autoCompleteData = null;
            }
            else if (_autoCreateCompleteData != null)
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Create);
                SetCreateCardBtnEnable();
                _publicCardController.CancelAutoComplete();
                _autoCreateCompleteData = null;
                _publicCardController.SetCurrentStatus(DummyControlPanelStart.Create);
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Create);
            }
            _selfSeatPoker.CancelAutoCompletePokerArranger();
            _selfSeatPoker.ResetAllSeatPokers();
        }

        /// <summary>
        /// Needs one of the two auto-complete payloads. It sends ReqDummyAutoHu with no body and
        /// hides the panel. _autoCompleteProcessing stays set until the player's own discard or a
        /// cancel, so the responses in between do not reopen the panel.
        /// </summary>
        private void OnAutoCompleteClick()
        {
            if (_autoCompleteData == null && _autoCreateCompleteData == null)
            {
                return;
            }
            _selfSeatPoker.CancelAutoCompletePokerArranger();
            _autoCompleteProcessing = true;
            Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.ReqDummyAutoHu, null);
            _controlPanel.PlayHideAnim();
        }

        //  action
        private void ShowCanCreateCardPoker(int clickValue = 0)
        {
            // Recomputes every create suggestion from the public row and the hand. clickValue 0
            // means the call came from the Create button or Cancel; a positive value comes from
            // OnCheckCreateCardSwitch after a tap. A tapped card that exists and is not selected
            // is released and the selection re-checked, the hand side before the public side.
            // Otherwise, when suggestions exist, one suggestion is shown and selected.
            List<int> publicPokerList = _publicCardController.GetPokerValueList();
            List<int> selfPokerList = _selfSeatPoker.GetPokerValueList();
            List<List<DummyPokerSuitData>> validPokerList = Singleton<DummyPokerRecommend>.Instance.CalCreatePokerRecommend(publicPokerList, selfPokerList);
            CDebug.Log(DebugType.Info, "[ShowCanCreateCardPoker] IsPokerSelected {0} {1}", _publicCardController.IsPokerSelected(clickValue), clickValue);
            if (clickValue > 0 && !_selfSeatPoker.IsPokerSelected(clickValue) && _selfSeatPoker.ExistThisCard(clickValue))
            {
                _selfSeatPoker.UnselectPokerByValue(clickValue);
                IsAllowToCreateCard();
            } 
            else if (clickValue > 0 && !_publicCardController.IsPokerSelected(clickValue) && _publicCardController.ExistThisCard(clickValue))
            {
                _publicCardController.UnselectPokerByValue(clickValue);
                IsAllowToCreateCard();
            } 
            else if (validPokerList.Count > 0)
            {
                // Covers every card on both sides, then uncovers each card that appears in any
                // suggestion. showIndex records the last suggestion containing the tapped value;
                // the public-card index only affects the fallback choice used when no suggestion
                // contains it.
                _publicCardController.ShowAllPokerCover();
                _selfSeatPoker.ShowAllPokerCover();
                int showListIndex = 0;
                int index = 52;
                int showIndex = -1;
                int x = 0;
                foreach (List<DummyPokerSuitData> tempList in validPokerList)
                {
                    int k = x;
                    foreach (DummyPokerSuitData item in tempList)
                    {
                        if (clickValue == item.value)
                        {
                            showIndex = k;
                        }
                        if (item.fromType == Singleton<DummyPokerRecommend>.Instance._fromTypePublic)
                        {
                            index = item.index < index ? item.index : index;
                            showListIndex = item.index < index ? k : showListIndex;
                            _publicCardController.HideSinglePokerCover(item.value);
                        }
                        else if (item.fromType == Singleton<DummyPokerRecommend>.Instance._fromTypeSelf)
                        {
                            _selfSeatPoker.HideSinglePokerCover(item.value);
                        }
                    }
                    x++;
                }
                showListIndex = showIndex != -1 ? showIndex : showListIndex;
                CDebug.Log(DebugType.Info, "[ShowCanCreateCardPoker] showListIndex {0} {1}", showListIndex, showIndex);
                // When a tap led here and no suggestion contains the tapped card, the covers stay
                // updated but the selection is left untouched.
                if (showIndex == -1 && clickValue != 0)
                {
                    return;
                }
                // Selects every card of the chosen suggestion on its own side, then releases every
                // other card on both sides. Only that suggestion stays selected, and
                // RecommendCreate routes later taps back into this method.
                List<int> discardArr = new List<int>();
                foreach (DummyPokerSuitData item2 in validPokerList[showListIndex])
                {
                    CDebug.Log(DebugType.Info, "[ShowCanCreateCardPoker] item.value {0} {1} {2}", item2.value, item2.fromType, validPokerList[showListIndex].Count);
                    if (item2.fromType == Singleton<DummyPokerRecommend>.Instance._fromTypePublic)
                    {
                        _publicCardController.SetSelectedPoker(item2.value, true);
                    }
                    else if (item2.fromType == Singleton<DummyPokerRecommend>.Instance._fromTypeSelf)
                    {
                        _selfSeatPoker.SetSelectedPoker(item2.value, true);
                    }
                    discardArr.Add(item2.value);
                }
                _selfSeatPoker.ResetAllOtherUnselectedPoker(discardArr);
                _publicCardController.ResetAllOtherUnselectedPoker(discardArr);
                _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendCreate;
                LastCheckCreateCard();
            }
        }

        /// <summary>
        /// Confirm is enabled only when LastCheckCreateCard passes, at least three cards are
        /// selected in total with at least one from the hand and one from the public row, and the
        /// combined set passes IsStraight or IsTong. For example, one hand card plus one public
        /// card is two cards and disables confirm, while two hand cards plus one public card that
        /// pass IsStraight enable it.
        /// </summary>
        private void IsAllowToCreateCard()
        {
            if (LastCheckCreateCard())
            {
                byte[] selfPokers = _selfSeatPoker.GetSelectedPokers();
                byte[] publicPokers = _publicCardController.GetSelectedPokers();
                List<int> selectedPokers = new List<int>();
                foreach (byte item in selfPokers)
                {
                    selectedPokers.Add(item);
                }
                foreach (byte item2 in publicPokers)
                {
                    selectedPokers.Add(item2);
                }
                if (selectedPokers.Count >= 3 && selfPokers.Length >= 1 && publicPokers.Length >= 1)
                {
                    if (Singleton<DummyPokerRecommend>.Instance.IsStraight(selectedPokers.ToArray()) || Singleton<DummyPokerRecommend>.Instance.IsTong(selectedPokers.ToArray()))
                    {
                        _controlPanel.SetConfirmBtnEnable(true);
                    }
                    else
                    {
                        _controlPanel.SetConfirmBtnEnable(false);
                    }
                }
                else
                {
                    _controlPanel.SetConfirmBtnEnable(false);
                }
            }
        }

        /// <summary>
        /// Blocks the create when every card in hand is selected and the public controller reports
        /// its last card selected. Otherwise it enables confirm and hides the bubble. The verdict
        /// is also returned, so IsAllowToCreateCard can stop early.
        /// </summary>
        private bool LastCheckCreateCard()
        {
            byte[] selfPokers = _selfSeatPoker.GetSelectedPokers();
            List<int> selfPokerList = _selfSeatPoker.GetPokerValueList();
            if (selfPokerList.Count == selfPokers.Length && _publicCardController.IsLastCardSelected())
            {
                _controlPanel.SetConfirmBtnEnable(false);
                return false;
            }
            _controlPanel.SetConfirmBtnEnable(true);
            _controlPanel.HideBubble();
            return true;
        }

        /// <summary>
        /// Lay suggestions come from the hand alone. A tapped card that exists and is not selected
        /// is released and the selection re-checked. Otherwise every card in any suggestion is
        /// uncovered, and a tapped card that is in no suggestion turns the action into a
        /// single-card discard: the selection is reset to that card, the discard confirm is shown
        /// and the recommendation status returns to normal.
        /// </summary>
        private void ShowCanLayCardList(int clickValue = 0)
        {
            List<int> selfPokerList = _selfSeatPoker.GetPokerValueList();
            List<List<DummyPokerSuitData>> validPokerList = Singleton<DummyPokerRecommend>.Instance.CalLayPokerRecommend(selfPokerList);
            if (clickValue > 0 && !_selfSeatPoker.IsPokerSelected(clickValue) && _selfSeatPoker.ExistThisCard(clickValue))
            {
                _selfSeatPoker.UnselectPokerByValue(clickValue);
                IsAllowToLayCard();
            }
            else if (validPokerList.Count > 0)
            {
            // showListIndex becomes the last suggestion that contains the tapped value, or stays
            // 0, so without a tap the first suggestion is preselected. flag records whether the
            // tapped card appears in any suggestion at all.
            int showListIndex = 0;
            bool flag = false;
            _selfSeatPoker.HideAllPokerCover();
            for (int i = 0; i < validPokerList.Count; i++)
            {
                foreach (DummyPokerSuitData item in validPokerList[i])
                {
                    showListIndex = ((clickValue > 0 && clickValue == item.value) ? i : showListIndex);
                        _selfSeatPoker.HideSinglePokerCover(item.value);
                        if(clickValue == item.value)
                            flag = true;
                }
            }
                if (!flag && clickValue > 0)
                {
                    _selfSeatPoker.ResetAllSeatPokers();
                    _selfSeatPoker.SetSelectedPoker(clickValue, true);
                    _controlPanel.PlayShowAnim(DummyControlPanelStart.ConfirmDiscard);
                    _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendNormal;
                    return;
                }
            // Selects the chosen suggestion and releases every other hand card, then runs
            // LastCheckLayCard, which disables confirm when the set would use the whole hand.
            List<int> discardArr = new List<int>();
            foreach (DummyPokerSuitData item in validPokerList[showListIndex])
            {
                CDebug.Log(DebugType.Info, "[ShowCanLayCardList] item = {0} {1}{2}", item.value, validPokerList.Count, validPokerList[showListIndex].Count);
                _selfSeatPoker.SetSelectedPoker(item.value, true);
                discardArr.Add(item.value);
            }
            _controlPanel.PlayShowAnim(DummyControlPanelStart.ConfirmLayCard);
            _selfSeatPoker.ResetAllOtherUnselectedPoker(discardArr);
            _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendLay;
            LastCheckLayCard();
        }
        }

        /// <summary>
        /// After LastCheckLayCard passes, the selected bytes are widened to int. The confirm state
        /// that remains is whatever IsStraight or IsTong returns for them.
        /// </summary>
        private void IsAllowToLayCard()
        {
            if (!LastCheckLayCard())
            {
                return;
            }
            byte[] selfPokers = _selfSeatPoker.GetSelectedPokers();
            int[] selectedPokers = new int[selfPokers.Length];
            for (int i = 0; i < selfPokers.Length; i++)
            {
                selectedPokers[i] = selfPokers[i];
            }
            if (selectedPokers.Length < 3)
            {
                _controlPanel.SetConfirmBtnEnable(false);
            }
            if (Singleton<DummyPokerRecommend>.Instance.IsStraight(selectedPokers) || Singleton<DummyPokerRecommend>.Instance.IsTong(selectedPokers))
            {
                _controlPanel.SetConfirmBtnEnable(true);
            }
            else
            {
                _controlPanel.SetConfirmBtnEnable(false);
            }
        }

        /// <summary>
        /// A lay may not use the whole hand: when the selection count equals the hand size, confirm
        /// is disabled and false is returned. With a four-card hand, selecting all 4 fails and
        /// selecting 3 passes.
        /// </summary>
        private bool LastCheckLayCard()
        {
            byte[] selfPokers = _selfSeatPoker.GetSelectedPokers();
            List<int> selfPokerList = _selfSeatPoker.GetPokerValueList();
            if(selfPokers.Length == selfPokerList.Count)
            {
                _controlPanel.SetConfirmBtnEnable(false);
                return false;
            }
            _controlPanel.HideBubble();
            _controlPanel.SetConfirmBtnEnable(true);
            return true;
        }

        /// <summary>
        /// Each DummySavePokerData pairs a hand card value with a region index and a dummy index.
        /// With no pairing the method returns without changing anything. Otherwise it covers the
        /// hand and every region, uncovers each candidate card and dummy, and picks the last
        /// pairing whose card equals the tap, or the first pairing when there is no tap or no
        /// match.
        /// </summary>
        private void ShowCanSaveCardDummy(int clickValue = 0)
        {
            List<int> selfPokerList = _selfSeatPoker.GetPokerValueList();
            List<DummySavePokerData> result = Singleton<DummyPokerRecommend>.Instance.CalSavePokerRecommend(GetAllRegionDummysCard(), selfPokerList);
            if (result.Count <= 0)
            {
                return;
            }
            _selfSeatPoker.ShowAllPokerCover();
            int showIndex = 0;
            foreach (DummyRegionController item in _dummyRegionControllers)
            {
                item.ShowAllDummyPokerCover();
            }
            int i = 0;
            foreach (DummySavePokerData item2 in result)
            {
                _dummyRegionControllers[item2.regionId].ShowCanSaveCardDummy(item2.dummyId);
                _selfSeatPoker.HideSinglePokerCover(item2.pokerValue);
                showIndex = ((clickValue > 0 && item2.pokerValue == clickValue) ? i : showIndex);
                i++;
            }
            DummySavePokerData tempData = result[showIndex];
            int seatId = _dummyRegionControllers[tempData.regionId].GetSeatId();
            // The ids are shifted to 1-based for the server. dummyId 0 on a region whose GetSeatId
            // is 2 gives toDummyId 1 and toSeatId 3.
            _saveCardRequestData = new DummyStoreCardReqData { oneCard = (byte)tempData.pokerValue, toDummyId = (byte)(tempData.dummyId + 1), toSeatId = (byte)(seatId + 1) };
            List<int> discardArr = new List<int>();
            discardArr.Add(tempData.pokerValue);
            _selfSeatPoker.ResetAllOtherUnselectedPoker(discardArr);
            _selfSeatPoker.SetSelectedPoker(tempData.pokerValue, true);
            _controlPanel.SetConfirmBtnEnable(true);
           _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendSave;
        }

        /// <summary>
        /// Clears the recommend singleton's state before computing create combinations from the
        /// public row and the whole hand. Create is enabled when at least one combination exists.
        /// </summary>
        private void SetCreateCardBtnEnable()
        {
            List<int> publicPokerList = _publicCardController.GetPokerValueList();
            List<int> selfPokerList = _selfSeatPoker.GetPokerValueList();
            Singleton<DummyPokerRecommend>.Instance.ResetPokerRecommend();
            List<List<DummyPokerSuitData>> validPokerList = Singleton<DummyPokerRecommend>.Instance.CalCreatePokerRecommend(publicPokerList, selfPokerList);
            CDebug.Log(DebugType.Info, "[Dummy SetCreateCardBtnEnable] enable {0}", validPokerList.Count);
            _controlPanel.SetCreateCardBtnEnable(validPokerList.Count > 0);
        }

        /// <summary>
        /// When the hand can be completed, the complete-hand panel is shown and nothing else
        /// changes; createFlag is passed through to CalIfCanCompleteHand. Otherwise the phase
        /// resets to None and the operate panel shows. Lay and save are enabled only when
        /// suggestions exist and a dummy was laid this round, and discard only when exactly one
        /// card is selected.
        /// </summary>
        private void ShowLayAndSaveCardBtn(bool createFlag = false)
        {
            if (_selfSeatPoker.CalIfCanCompleteHand(createFlag))
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.CompleteHand);
                return;
            }
            List<int> selfPokerList = _selfSeatPoker.GetPokerValueList();
            List<DummySavePokerData> cards = Singleton<DummyPokerRecommend>.Instance.CalSavePokerRecommend(GetAllRegionDummysCard(), selfPokerList);
            List<List<DummyPokerSuitData>> validPokerList = Singleton<DummyPokerRecommend>.Instance.CalLayPokerRecommend(selfPokerList);
            _currentOperatePhrase = DummyControlPhraseStatus.None;
            _controlPanel.PlayShowAnim(DummyControlPanelStart.Operate);
            _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Operate);
            SetLayCardBtnEnable(validPokerList);
            SetSaveCardBtnEnable(cards);
            SetDiscardBtnEnable();
        }

        /// <summary>
        /// For example, two save pairings with hasUpDummy 0 still keep Save disabled; both a
        /// non-empty list and the round flag are needed.
        /// </summary>
        private void SetSaveCardBtnEnable(List<DummySavePokerData> saveCardLists)
        {
            _controlPanel.SetSaveCardBtnEnable(saveCardLists.Count > 0 && _alreadyUpDummyThisRound == 1);
        }

        private void SetLayCardBtnEnable(List<List<DummyPokerSuitData>> layCardList)
        {
            _controlPanel.SetLayCardBtnEnable(layCardList.Count > 0 && _alreadyUpDummyThisRound == 1);
        }

        /// <summary>
        /// Discard depends only on the selection count: exactly 1 enables it, while 0 or 2 or more
        /// disable it.
        /// </summary>
        private void SetDiscardBtnEnable()
        {
            byte[] selfPokers = _selfSeatPoker.GetSelectedPokers();
            CDebug.Log(DebugType.Info, "[UIDummy SetDiscardBtnEnable] selectedPokers.Length = {0} ", selfPokers.Length);
            _controlPanel.SetDiscardBtnEnable(selfPokers.Length == 1);
        }

        /// <summary>
        /// ClearTable runs first so the seats return to virtual ids 0..3 before RotateSeat, which
        /// rotates relative to the current ids. Then the snapshot is applied, slot info is
        /// requested asynchronously, and the lucky-card tips are repositioned and the task reset.
        /// agr must be a DummyLoginResponseData; any other type throws InvalidCastException.
        /// </summary>
        public void OnLoginSuccess(object agr)
        {
            ClearTable();
            _dummyLoginResponseData = null;
            DummyLoginResponseData data = (DummyLoginResponseData)agr;
            _dummyLoginResponseData = data;
            CDebug.Log(DebugType.Info, "[UIDummy OnLoginSuccess] data.gameStatusd = {0} players = {1}", data.gameStatus, this._dummyLoginResponseData.playerCount);
            UpdateWithLoginTable();
            RoomSlotInfo.RequestSlotInfo(OnRequestSlotInfoCallback);
            SetRoomLuckyCardRewardTipsPos();
            ResetLuckyCardTask();
        }

        /// <summary>
        /// Seats are bound and rotated before SetPlayerDummy, because dummies are routed by virtual
        /// id. hasUpDummy is copied before UpdatePlayerReconnectStatus, so a restored operate panel
        /// can use it. _isPlaying is written only after the reconnect pass, so that pass sees the
        /// value held before this snapshot.
        /// </summary>
        private void UpdateWithLoginTable()
        {
            CDebug.Log(DebugType.Info, "[UpdateWithLoginTable] _dummyLoginResponseData.gameStatusd = " + _dummyLoginResponseData.gameStatus);
            if (_dummyLoginResponseData == null)
            {
                return;
            }
            _speakTime = _dummyLoginResponseData.speakTime;
            if (_dummyLoginResponseData.dummyPublic != null)
            {
                _headCardId = _dummyLoginResponseData.dummyPublic.headCardId;
                _publicCardController.ShowAllPublicCards(_dummyLoginResponseData.dummyPublic.cards, _headCardId, _dummyLoginResponseData.dummyPublic.heapLeftCount);
            }
            SetPlayerSeatCardAndPosition();
            SetPlayerDummy();
            _alreadyUpDummyThisRound = _dummyLoginResponseData.hasUpDummy;
            UpdatePlayerReconnectStatus();
            _dummyDownPanel.SetIsPlaying(_dummyLoginResponseData.gameStatus == DummyGameStatus.Playing);
            SetIsPlaying(_dummyLoginResponseData.gameStatus == DummyGameStatus.Playing);
            _tableBlindLabel.text = Utils.FormatBigInt(_dummyLoginResponseData.blind);
            SetSwitchSequenceSprite(_dummyLoginResponseData.direction);
        }

        /// <summary>
        /// Binds each player to _seats[seatId - 1]. The value 34 is passed to ShowCards when the
        /// player's club2 flag is 1, and 76 when spadeQ is 1. For the local player, the head card
        /// and hand are shown and trust is restored, and a hand count of 0 runs the watcher check.
        /// Rotation happens only when the local player is seated, and all uids go out in one
        /// extension-info request.
        /// </summary>
        private void SetPlayerSeatCardAndPosition()
        {
            DummySeat selfSeat = null;
            List<uint> uids = new List<uint>();
            foreach (DummyPlayerData item in _dummyLoginResponseData.players)
            {
                int seatId = item.seatId;
                _seats[seatId - 1].ShowContentNode();
                _seats[seatId - 1].BindData(item);
                _seats[seatId - 1].ShowScore();
                List<int> spadeQList = new List<int>();
                if (item.club2 == 1)
                {
                    spadeQList.Add(34);
                }
                if (item.spadeQ == 1)
                {
                    spadeQList.Add(76);
                }
                if (IsSelfUid(item.uid))
                {
                    _selfSeatPoker.SetHeadCardValue(_headCardId);
                    _selfSeatPoker.ShowAllSeatPokers(item.selfHandCard.cards);
                    selfSeat = _seats[seatId - 1];
                    UpdateWithTrust(item.uid, item.isTrust);
                    if (item.handCardCount <= 0)
                    {
                        CheckIfNotPlayingThisRound();
                    }
                }
                if (item.playStatus == DummyPlayerStatus.QuickStartReady)
                {
                    _seats[seatId - 1].ShowReadyCheck();
                }
                _seats[seatId - 1].ShowCards(item.handCardCount, spadeQList);
                AddOneSitDownPlayer(item.uid, seatId);
                uids.Add(item.uid);
            }
            GetUserExtInfo(uids);
            if (selfSeat == null)
            {
                return;
            }
            RotateSeat(selfSeat);
        }

        /// <summary>
        /// Pushes the virtual id list to every region first, then gives each player's dummies to
        /// the region at that player's virtual id in ReadyState. Players whose dummies are null or
        /// empty are skipped.
        /// </summary>
        private void SetPlayerDummy()
        {
            SetSeatVidListToDummy();
            foreach (DummyPlayerData item in _dummyLoginResponseData.players)
            {
                int tempId = _seats[item.seatId - 1].GetVirtualSeatId();
                if (item.dummys != null && item.dummys.Count > 0)
                {
                    _dummyRegionControllers[tempId].SetDummy(item.dummys, _headCardId, DummyControllerState.ReadyState);
                }
            }
        }

        /// <summary>
        /// arr[i] is the virtual id of server seat i + 1. With the local player at server seat 3
        /// after rotation, arr is {2, 3, 0, 1}.
        /// </summary>
        private void SetSeatVidListToDummy()
        {
            int[] arr = new int[4];
            for (int i = 0; i < _seats.Count; i++)
            {
                arr[i] = _seats[i].GetVirtualSeatId();
            }
            foreach (DummyRegionController item in _dummyRegionControllers)
            {
                item.SetSeatVideList(arr);
            }
        }

        private void UpdatePlayerReconnectStatus()
        {
            foreach (DummyPlayerData item in _dummyLoginResponseData.players)
            {
                int id = item.seatId;
                UpdatePlayerStatusAfterReconnect(id, item.playStatus, item.leftSpeadTime, item);
            }
        }
        
        /// <summary>
        /// A direction of 1 plays "play2" and any other value plays "play1"; the static icon is
        /// then mirrored to match.
        /// </summary>
        private void PlaySwitchSequenceAnim(int direction)
        {
            _dummyGameDirectionAnim.gameObject.SetActive(true);
            string aniName = direction == 1 ? "play2" : "play1";
            _dummyGameDirectionAnim.AnimationState.SetAnimation(0, aniName, false);
            SetSwitchSequenceSprite(direction);
        }

        /// <summary>
        /// Direction 0 leaves the icon at X scale 1; any other value mirrors it with -1.
        /// </summary>
        private void SetSwitchSequenceSprite(int direction)
        {
            _direction.gameObject.SetActive(true);
            _direction.LocalScaleX(direction == 0 ? 1 : -1);
        }

        /// <summary>
        /// A player with NotPlayerStart loses card stack and score, and is marked as a watcher
        /// while a round runs. Ready and QuickStartReady only take effect between rounds. Every
        /// other status restarts the turn timer with the server's remaining time when it lies in
        /// the turn range, and for the local player restores the control panel.
        /// </summary>
        private void UpdatePlayerStatusAfterReconnect(int seatId, DummyPlayerStatus playerStatus, uint leftTime, DummyPlayerData player)
        {
            DummySeat tempSeat = _seats[seatId - 1];
            if (playerStatus == DummyPlayerStatus.NotPlayerStart)
            {
                tempSeat.HideCardStack();
                tempSeat.HideScore();
                if (_isPlaying)
                {
                    tempSeat.SetAsNoSeatPlayer(true);
                }

            }
            if (playerStatus == DummyPlayerStatus.Ready && !_isPlaying)
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Ready);
            }
            else if (playerStatus == DummyPlayerStatus.QuickStartReady && !_isPlaying)
            {
                tempSeat.ShowAllReadyStateMark();
            }
            else {
                // The status values between SpeakFirstPhrase and SpeakLastPhrase are treated as
                // the turn range, so their order matters.
                if (playerStatus >= DummyPlayerStatus.SpeakFirstPhrase && playerStatus < DummyPlayerStatus.SpeakLastPhrase)
                {
                    CDebug.Log(DebugType.Info, "[SetSelfStatusAfterReconnect] playerStatus = {0} {1} {2} {3}", playerStatus, tempSeat.GetSeatUid(), _speakTime, leftTime);
                    tempSeat.RunTimer(_speakTime, (int)leftTime);
                }
                if (IsSelfUid(tempSeat.GetSeatUid()))
                {
                    SetSelfStatusAfterReconnect(playerStatus, player);
                }
            }
        }

        /// <summary>
        /// Maps the server status to a panel. Show2Q statuses show the Show2Q choice. Request and
        /// create statuses show the create panel. Lay, store and last-phrase statuses show the
        /// operate panel with lay, save and discard enabled by the same rules as
        /// ShowLayAndSaveCardBtn. GameOver reshows Ready only when the player was marked ready but
        /// has not fast-started.
        /// </summary>
        private void SetSelfStatusAfterReconnect(DummyPlayerStatus playerStatus, DummyPlayerData player)
        {
            CDebug.Log(DebugType.Info, "[SetSelfStatusAfterReconnect] playerStatus = {0}", playerStatus);
            if (playerStatus == DummyPlayerStatus.SpeakFirstPhrase || playerStatus == DummyPlayerStatus.SpeakShow2Q)
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Show2Q);
                return;
            }
            else if (playerStatus == DummyPlayerStatus.SpeakFirstPhraseReqCard || 
                playerStatus == DummyPlayerStatus.ReqReqCard || 
                playerStatus == DummyPlayerStatus.SpeakCreCard)
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Create);
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Create);
                SetCreateCardBtnEnable();
                return;
            }
            else if (playerStatus == DummyPlayerStatus.SpeakLastPhrase || playerStatus == DummyPlayerStatus.SpeakStoreCard || playerStatus == DummyPlayerStatus.SpeakDropCard)
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Operate);
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Operate);
                List<int> selfPokerList = _selfSeatPoker.GetPokerValueList();
                List<DummySavePokerData> saveCardLists = Singleton<DummyPokerRecommend>.Instance.CalSavePokerRecommend(GetAllRegionDummysCard(), selfPokerList);
                List<List<DummyPokerSuitData>> layCardList = Singleton<DummyPokerRecommend>.Instance.CalLayPokerRecommend(selfPokerList);
                SetLayCardBtnEnable(layCardList);
                SetSaveCardBtnEnable(saveCardLists);
                SetDiscardBtnEnable();
            } else if (playerStatus == DummyPlayerStatus.GameOver)
            {
                if (_isReadyToStart && !_alreadyFastStart)
                {
                    _controlPanel.PlayShowAnim(DummyControlPanelStart.Ready);
                }
            }
        }
        
        /// <summary>
        /// A negative leftTime starts the clock at 0. The Ready panel appears only when the player
        /// has not fast-started yet. The down panel counts as playing only once the player has
        /// fast-started and a countdown is running.
        /// </summary>
        private void OnFastStartCountdown(object agr)
        {
            DummyFastStartCountDownResponseData data = (DummyFastStartCountDownResponseData)agr;
            CDebug.Log(DebugType.Info, "[UIDummy OnFastStartCountdown] PlayClockAnim");
            _alarmClock.StartCount(data.leftTime > 0 ? data.leftTime : 0);
            _tableTipLabel.gameObject.SetActive(false);
            if (!_alreadyFastStart)
            {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Ready);
            }
            _isStartCountDown = true;
            _dummyDownPanel.SetIsPlaying(_alreadyFastStart && _isStartCountDown);
        }

        private void OnClearStartCountdown(object agr)
        {
            _alarmClock.gameObject.SetActive(false);
            _alarmClock.Reset();
            _controlPanel.PlayHideAnim();
        }

        /// <summary>
        /// Ignored during a round. It ticks the seat as ready; for the local uid it also hides the
        /// panel and sets _alreadyFastStart, so later countdown events do not bring Ready back.
        /// </summary>
        private void OnPlayerFastStart(object agr)
        {
            DummyCastPlayerReadyResponseData data = (DummyCastPlayerReadyResponseData)agr;
            if (_isPlaying)
                return;
            DummySeat seat = _seats[data.seatId - 1];
            CDebug.Log(DebugType.Info, "[UIDummy OnPlayerFastStart] HideReadySeatClock seat = {0} uid = {1}", seat, data.uid);
            if (seat != null)
            {
                seat.ShowReadyCheck();
            }
            if (IsSelfUid(data.uid))
            {
                _controlPanel.PlayHideAnim();
                _alreadyFastStart = true;
                _dummyDownPanel.SetIsPlaying(_alreadyFastStart && _isStartCountDown);
            }
        }

        /// <summary>
        /// Only logs the current ready state; nothing on screen changes here.
        /// </summary>
        private void OnGameReadyToStart(object agr)
        {
            CDebug.Log(DebugType.Info, "[UIDummy OnGameReadyToStart] _isReadyToStart = {0} _alreadyFastStart = {1} IsOpened = {2}", _isReadyToStart, _alreadyFastStart, UIDummyResult.Instance.IsOpened);
        }

        /// <summary>
        /// Ignored during a round. It reacts only to the local uid, marking it ready and showing
        /// the Ready panel.
        /// </summary>
        private void OnPlayerReady(object agr)
        {
            DummyCastPlayerReadyResponseData data = (DummyCastPlayerReadyResponseData)agr;
            if (_isPlaying)
                return;
            if (IsSelfUid(data.uid))
            {
                _isReadyToStart = true;
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Ready);
            }
        }

        /// <summary>
        /// ResetTable clears the last round's cards and flags before the virtual id list is pushed
        /// to the regions and _isPlaying is set. Each seat's ready mark is hidden, its score shown
        /// and its watcher state cleared.
        /// </summary>
        private void OnGameStart(object agr)
        {
            DummyGameStartResponseData data = (DummyGameStartResponseData)agr;
            ResetTable();
            RefreshLuckyCardTask();
            SetSeatVidListToDummy();
            SetIsPlaying(true);
            PlaySwitchSequenceAnim(data.direction);
            _dummyDownPanel.SetIsPlaying(true);
            _controlPanel.PlayHideAnim();
            foreach (DummySeat item in _seats)
            {
                item.HideAllReadyStateMark();
                item.ShowScore();
                item.SetAsNoSeatPlayer(false);
            }
            SetRoomLuckyCardRewardTipsPos();
        }

        /// <summary>
        /// The local hand animates only when the local player sits at virtual id 0; every other
        /// seat gets card backs for cardCount. When none of the dealt players is the local one, the
        /// user is watching this round: the flag lets OnRetuenTableClick leave mid-round, and the
        /// watcher label shows.
        /// </summary>
        private void OnDealCards(object agr)
        {
            DummyDealCardsResponseData data = (DummyDealCardsResponseData)agr;
            _headCardId = data.headCardId;
            _publicCardController.ShowFirstCard(_headCardId, data.heapLeftCount);
            bool hasSelfPlayer = false;
            foreach (DummyDealCardsResponseData.PlayerData item in data.players)
            {
                DummySeat item2 = _seats[item.seatId - 1];
                int tid = item2.GetVirtualSeatId();
                if (tid == 0 && IsSelfUid(item.uid))
                {
                    _selfSeatPoker.SetHeadCardValue(_headCardId);
                    _selfSeatPoker.PlayDealCardAnim(data.cards);
                    hasSelfPlayer = true;
                }
                else {
                    item2.DealCards(data.cardCount);
                }
            }
            if (!hasSelfPlayer)
            {
                _isNotPlayingThisRound = true;
                _noSeatPlayerLabel.SetActive(true);
            }
        }

        /// <summary>
        /// Restarts the requester's timer, updates the heap count and removes every cover. For the
        /// local player it drops any pending create auto-complete, resets selections, animates the
        /// drawn card in, and shows either the auto-complete arrangement or the normal operate
        /// panel. AddCardAnim gets false as its second argument only when auto-complete is offered.
        /// Every requester's seat, the local one included, counts one more card.
        /// </summary>
        private void OnPlayerRequestCard(object agr)
        {
            DummyRequestCardResponseData data = (DummyRequestCardResponseData)agr;
            DummySeat seat = _seats[data.seatId - 1];
            int tid = seat.GetVirtualSeatId();
            seat.StopTimer();
            seat.RunTimer(_speakTime, 0);
            _publicCardController.RequestCardAnim(data.heapLeftCount);
            _selfSeatPoker.HideAllPokerCover();
            _publicCardController.HideAllPokerCover();
            HotFixAudioPlayer.Play("DummyAudios/dummy_request_card.ogg");
            foreach (DummyRegionController region in _dummyRegionControllers)
            {
                region.HideAllDummyPokerCover();
            }
            if (tid == 0 && IsSelfUid(data.uid))
            {
                _currentOperatePhrase = DummyControlPhraseStatus.None;
                _publicCardController.SetCurrentStatus(DummyControlPanelStart.Operate);
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Operate);
                _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendNormal;
                if (_autoCreateCompleteData != null)
                {
                    _autoCreateCompleteData = null;
                    _selfSeatPoker.CancelAutoCompletePokerArranger();
                    _publicCardController.CancelAutoComplete();
                }
                ResetSeatPokerAndPublicPoker();
                _selfSeatPoker.AddCardAnim(new int[] { data.oneCard }, data.isAutoHu != 1);
                _alreadyUpDummyThisRound = data.hasUpDummy;
                if (data.isAutoHu == 1)
                {
                    _autoCompleteData = data.dummyAutoHu;
                    _controlPanel.PlayShowAnim(DummyControlPanelStart.AutoComplete);
                    _publicCardController.SetCurrentStatus(DummyControlPanelStart.AutoComplete);
                    _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.AutoComplete);
                    _selfSeatPoker.AutoCompletePokerArranger(data.dummyAutoHu);
                }
                else
                {
                    ShowLayAndSaveCardBtn();
                }
            }
            seat.AddCards(1u);
        }

        private void OnPlayerCreateCard(object agr)
        {
            DummyCreateCardResponseData data = (DummyCreateCardResponseData)agr;
            DummySeat seat = _seats[data.seatId - 1];
            int tid = seat.GetVirtualSeatId();

            seat.StopTimer();
            seat.RunTimer(_speakTime, 0);
            seat.SetScore(data.score);
            _publicCardController.HideAllPokerCover();
            _selfSeatPoker.HideAllPokerCover();
            // Dummies are replaced in the requester's region, addressed by virtual id, with
            // CreateState. The public row removes deltaPublicCardCount cards.
            _dummyRegionControllers[tid].SetDummy(data.dummys, _headCardId, DummyControllerState.CreateState, true);
            _publicCardController.TakeCardAnim(data.deltaPublicCardCount);
            if (ChackPlayCreateCardSound(data.deltaPublicCards))
            {
                HotFixAudioPlayer.Play(seat.GetGender() == "f" ? "DummyAudios/dummy_create_f.ogg" : "DummyAudios/dummy_create_m.ogg");
                HotFixAudioPlayer.Play("DummyAudios/dummy_create_di.ogg");
            }
            if (data.isShow2Q == 1 && !IsSelfUid(data.uid))
            {
                Discard2QAfterShow(seat, data.deltaDummyCards);
            }
            // When isShow2Q is 1, the hand count update waits 0.1 s after Discard2QAfterShow has
            // started; otherwise it still runs after the coroutine's first wait rather than
            // inline.
            float delayTime = data.isShow2Q == 1 ? 0.1f : 0f;
            
            StartCoroutine(DelayTiemCallback(delayTime, (object o) => {
                seat.SetCards(data.handCardCount);
            }));
            if (tid == 0 && IsSelfUid(data.uid))
            {
                _alreadyUpDummyThisRound = data.hasUpDummy;
                _currentOperatePhrase = DummyControlPhraseStatus.None;
                _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendNormal;

                // The cards that left the hand are those the server's new hand no longer has, and
                // GetHandCardDifferenceList computes them from data.cards before they are animated
                // out.
                int[] discardList = _selfSeatPoker.GetHandCardDifferenceList(data.cards);
                _selfSeatPoker.DisCardAnim(discardList, null);
                List<int> takeList = new List<int>();
                // takeList keeps the taken public cards that did not go into a dummy, so they join
                // the hand. With deltaPublicCards {5, 9, 12} and deltaDummyCards {9, 12, 20},
                // takeList is {5}. A non-empty takeList is passed on as createFlag to the
                // complete-hand check.
                foreach (int item in data.deltaPublicCards)
                {
                    bool flag = true;
                    foreach (int item2 in data.deltaDummyCards)
                    {
                        if (item == item2)
                        {
                            flag = false;
                        }
                    }
                    if (flag)
                    {
                        takeList.Add(item);
                    }
                }
                if (takeList.Count > 0)
                {
                    _selfSeatPoker.AddCardAnim(takeList.ToArray(), false);
                }
                if (_autoCompleteProcessing)
                {
                    return;
                }
                _publicCardController.SetClickStatus(false);
                if (data.isAutoHu == 1)
                {
                    _autoCompleteData = data.dummyAutoHu;
                    _controlPanel.PlayShowAnim(DummyControlPanelStart.AutoComplete);
                    _selfSeatPoker.AutoCompletePokerArranger(data.dummyAutoHu);
                    _publicCardController.SetCurrentStatus(DummyControlPanelStart.AutoComplete);
                    _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.AutoComplete);
                    return;
                }
                ShowLayAndSaveCardBtn(takeList.Count > 0);
            }
        }

        /// <summary>
        /// Returns false when the head card is known and is among the taken public cards. With
        /// _headCardId 7, taking {3, 7} gives false and taking {3, 4} gives true; with _headCardId
        /// 0 the result is always true.
        /// </summary>
        private bool ChackPlayCreateCardSound(int[] deltaPublicCards)
        {
            foreach(int takeCard in deltaPublicCards)
            {
                if (_headCardId > 0 && _headCardId == takeCard)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Restarts the timer, updates the score and replaces the player's dummies in LayState. For
        /// the local player it animates the laid cards out of the hand and, unless auto-complete is
        /// running, rebuilds the operate panel.
        /// </summary>
        private void OnPlayerDropCard(object agr)
        {
            DummyDropCardResponseData data = (DummyDropCardResponseData)agr;
            DummySeat seat = _seats[data.seatId - 1];
            int tid = seat.GetVirtualSeatId();
            seat.StopTimer();
            seat.RunTimer(_speakTime, 0);
            seat.SetScore(data.score);
            _dummyRegionControllers[tid].SetDummy(data.dummys, _headCardId, DummyControllerState.LayState, true);
            HotFixAudioPlayer.Play("DummyAudios/dummy_create_di.ogg");
            HotFixAudioPlayer.Play(seat.GetGender() == "f" ? "DummyAudios/dummy_lay_m.ogg" : "DummyAudios/dummy_lay_f.ogg");
            if (data.isShow2Q == 1 && !IsSelfUid(data.uid))
            {
                Discard2QAfterShow(seat, data.deltaDummyCards);
            }
            float delayTime = data.isShow2Q == 1 ? 0.1f : 0f;
            StartCoroutine(DelayTiemCallback(delayTime, (object o) => {
                seat.SetCards(data.handCardCount);
            }));
            if (tid == 0 && IsSelfUid(data.uid))
            {
                _selfSeatPoker.HideAllPokerCover();
                _selfSeatPoker.DisCardAnim(data.deltaDummyCards, null);
                _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendNormal;
                if (_autoCompleteProcessing)
                {
                    return;
                }
                ShowLayAndSaveCardBtn();
            }

        }

        /// <summary>
        /// toDummyId and seatId arrive 1-based and are shifted down for SaveCardToDummy. The target
        /// region is found from the target seat's virtual id. For the local player the card leaves
        /// the hand and every region leaves save mode; for anyone else the card animates off their
        /// seat instead.
        /// </summary>
        private void OnPlayerSaveCard(object agr)
        {
            DummySaveCardResponseData data = (DummySaveCardResponseData)agr;
            DummySeat seat = _seats[data.seatId - 1];
            DummySeat toSeat = _seats[data.toSeatId - 1];
            int tid = seat.GetVirtualSeatId();
            int toTid = toSeat.GetVirtualSeatId();
            seat.StopTimer();
            seat.RunTimer(_speakTime, 0);
            seat.SetScore(data.score);
            HotFixAudioPlayer.Play(seat.GetGender() == "f" ? "DummyAudios/dummy_save_f.ogg" : "DummyAudios/dummy_save_m.ogg");
            HotFixAudioPlayer.Play("DummyAudios/dummy_create_di.ogg");
            if (tid == 0 && IsSelfUid(data.uid))
            {
                HideAllDummyPokerCover();
                _selfSeatPoker.HideAllPokerCover();
                _selfSeatPoker.DisCardAnim(new int[] { data.deltaCardId }, null);
                _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendNormal;
                UpdateRegionControllersCurrentStatusSave(false);
                _dummyRegionControllers[toTid].SaveCardToDummy(data.toDummyId - 1, data.deltaCardId, data.seatId - 1);
                if (_autoCompleteProcessing)
                {
                    return;
                }
                ShowLayAndSaveCardBtn();
                return;
            }
            seat.DiscardCard(new int[] { data.deltaCardId }, true);
            _dummyRegionControllers[toTid].SaveCardToDummy(data.toDummyId - 1, data.deltaCardId, data.seatId - 1);
        }

        /// <summary>
        /// Clears every region's speak light. For the local player it drops all auto-complete state
        /// and hides the panel; for others the card animates off their seat. discardType 1 marks
        /// the game-over animation as pending, so logouts and sit-downs are deferred, and the card
        /// is neither added to the public row nor voiced.
        /// </summary>
        private void OnPlayerDiscards(object agr)
        {
            DummyDiscardResponseData data = (DummyDiscardResponseData)agr;
            CDebug.Log(DebugType.Info, "[OnPlayerDiscards] data.discardType = {0} {1}", data.discardType, data.deltaPublicCardId);
            UpdateRegionLightStatus(-1);
            DummySeat seat = _seats[data.seatId - 1];
            seat.StopTimer();
            HotFixAudioPlayer.Play("DummyAudios/dummy_discard_card.ogg");
            int tid = seat.GetVirtualSeatId();
            int cardId = data.deltaPublicCardId;
            _selfSeatPoker.HideAllPokerCover();
            if (IsSelfUid(data.uid))
            {
                _autoCompleteProcessing = false;
                _autoCompleteData = null;
                _autoCreateCompleteData = null;
                _selfSeatPoker.CancelAutoCompletePokerArranger();
                _publicCardController.CancelAutoComplete();
                _controlPanel.PlayHideAnim();
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Nonmal);
                _publicCardController.SetClickStatus(false);
            }
            else
            {
                seat.DiscardCard(new int[] { cardId }, true);
            }
            if(data.discardType == 1)
            {
                _isPlayGameOverAnim = true;
            } 
            else {
                if (IsSelfUid(data.uid))
                {
                    _selfSeatPoker.DisCardAnim(new int[] { cardId }, null);
                }
                PlayDiscardTypeSound(cardId, seat.GetGender());
                _publicCardController.AddCardAnim(cardId);
            }

        }

        /// <summary>
        /// Takes the last hex digit of the card value as the sound key. cardValue 42 is "2A", so
        /// "A" is used, giving RoomDiscardAudios/4k_room_discard_1_A_f.ogg for gender "f". A value
        /// of 0 or less, or an empty gender, plays nothing.
        /// </summary>
        private void PlayDiscardTypeSound(int cardValue, string gender)
        {
            if (cardValue <= 0 || string.IsNullOrEmpty(gender))
                return;
            var tempStr = cardValue.ToString("X");
            if (tempStr.Length <= 0)
                return;
            var tempStr1 = tempStr.Substring(tempStr.Length - 1);
            var discardSound = string.Format(RoomDiscard, 1, tempStr1, gender);
            HotFixAudioPlayer.Play(discardSound);
        }

        /// <summary>
        /// Acts on the first seat at virtual position 0, the local player's position: it restarts
        /// that seat's timer, vibrates, lights region 0, and shows the Show2Q panel with its tip
        /// bubble.
        /// </summary>
        private void OnPlayerShow2QSpeak(object agr)
        {
            DummySpeakResponseData data = (DummySpeakResponseData)agr;
            foreach (DummySeat item in _seats)
            {
                int tid = item.GetVirtualSeatId();
                if (tid == 0)
                {
                    item.StopTimer();
                    item.RunTimer(_speakTime, 0);
                    EventCenter.Invoke("CommonUIEvent.VibrateMiddle", null);
                    break;
                }
            }
            UpdateRegionLightStatus(0);
            _controlPanel.PlayShowAnim(DummyControlPanelStart.Show2Q);
            _controlPanel.CreateBubble(Language.GetText("Dummy.show2QTip"));
        }

        /// <summary>
        /// Restarts the speaker's timer, lights only the speaker's region and leaves save mode
        /// everywhere. For the local player it shows either the auto-complete arrangement, when the
        /// server offers it, or the create panel with Request enabled only while the heap has cards
        /// left. For others the panel hides and both card rows turn inert.
        /// </summary>
        private void OnPlayerSpeak(object agr)
        {
            DummySpeakFirstPhraseResponseData data = (DummySpeakFirstPhraseResponseData)agr;
            DummySeat seat = _seats[data.seatId - 1];
            int tid = seat.GetVirtualSeatId();
            seat.StopTimer();
            seat.RunTimer(_speakTime, 0);
            UpdateRegionLightStatus(tid);
            UpdateRegionControllersCurrentStatusSave(false);
            _publicCardController.SetClickStatus(false);
            if (IsSelfUid(data.uid))
            {
                EventCenter.Invoke("CommonUIEvent.VibrateMiddle", null);
                if (data.isAutoHu == 1)
                {
                    _autoCreateCompleteData = data;
                    _controlPanel.PlayShowAnim(DummyControlPanelStart.AutoComplete);
                    _selfSeatPoker.AutoCompletePokerArranger(data.dummyAutoHu);
                    _publicCardController.SetAutoCompleteStatus(data.dummyAutoHu);
                    _publicCardController.SetCurrentStatus(DummyControlPanelStart.AutoComplete);
                    _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.AutoComplete);

                } else
                {
                    _controlPanel.PlayShowAnim(DummyControlPanelStart.Create);
                    _publicCardController.SetCurrentStatus(DummyControlPanelStart.Create);
                    _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Create);
                    SetCreateCardBtnEnable();
                    _controlPanel.SetRequestBtnEnable(data.heapLeftCount > 0);
                    _currentOperatePhrase = DummyControlPhraseStatus.None;
                }
                HotFixAudioPlayer.Play("DummyAudios/dummy_speak.ogg");
                return;
            }
            _controlPanel.PlayHideAnim();
            _publicCardController.SetCurrentStatus(DummyControlPanelStart.Nonmal);
            _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Nonmal);
            _currentOperatePhrase = DummyControlPhraseStatus.None;
        }

        /// <summary>
        /// Passing -1 matches no index, so every region's light turns off.
        /// </summary>
        private void UpdateRegionLightStatus(int index)
        {
            for (int i=0; i<_dummyRegionControllers.Count; i++)
            {
                _dummyRegionControllers[i].UpdateRegionSpeakLightStatus((index == i));
            }
        }

        /// <summary>
        /// A show becomes a synthetic Show2Q award and goes through OnAwardPackage, so it waits
        /// behind a running draw animation like any other award. For isShow 0, the create panel is
        /// rebuilt whichever uid the payload carries.
        /// </summary>
        private void OnPlayerShow2Q(object agr)
        {
            DummyShow2QResponseData data = (DummyShow2QResponseData)agr;
            DummySeat seat = _seats[data.seatId - 1];
            if (data.isShow == 1U)
            {
                seat.StopTimer();
                DummyAwardPackageResponseData awardData = new DummyAwardPackageResponseData
                {
                   seatId = data.seatId, score = data.score, cause = DummyAwardPackageCause.Show2Q
                };
                OnAwardPackage(awardData);
                seat.PlayerShow2Q();
                if (IsSelfUid(data.uid))
                {
                    _controlPanel.PlayHideAnim();
                    return;
                }
            } else {
                _controlPanel.PlayShowAnim(DummyControlPanelStart.Create);
                SetCreateCardBtnEnable();
                _publicCardController.SetCurrentStatus(DummyControlPanelStart.Create);
                _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Create);
                HotFixAudioPlayer.Play("DummyAudios/dummy_speak.ogg");
            }
            
        }

        /// <summary>
        /// Animates off the seat only the values 34 and 76, the same two values
        /// SetPlayerSeatCardAndPosition passes for the club2 and spadeQ flags; all other values in
        /// cards are ignored.
        /// </summary>
        private void Discard2QAfterShow(DummySeat seat, int[] cards)
        {
            foreach (int item in cards)
            {
                CDebug.Log(DebugType.Info, "[UIDummy Discard2QAfterShow] item = {0} {1} {2}", item, item == 34, item == 76);
                if (item == 34 || item == 76)
                {
                    seat.DiscardCard(new int[] { item }, true);
                }
            }
        }

		//开奖
        private void OnAwardPackage(object agr)
        {
            // Draw causes, as judged by CheckIfDraw, are stored in _drawAnim and raise
            // _isPlayingDrawAnim instead of playing. While that flag is up, other awards are
            // parked in _animReadyQueue; otherwise they play at once. A second draw cause that
            // arrives before the win card is shown replaces _drawAnim.
            DummyAwardPackageResponseData data = (DummyAwardPackageResponseData)agr;
            CDebug.Log(DebugType.Info, "[OnAwardPunishPackage] Award _isPlayingDrawAnim = {0} {1}", _isPlayingDrawAnim, data.cause);
            if (CheckIfDraw(data.cause))
            {
                _isPlayingDrawAnim = true ;
                _drawAnim = data;
            }
            else if (_isPlayingDrawAnim)
            {
                DummyAwardPunishAnimCacheData cache = new DummyAwardPunishAnimCacheData();
                cache.package = "award";
                cache.awardPackageData = data;
                _animReadyQueue.Add(cache);  
            }
            else
                PlayAwardPackageAnim(data);
        }

        /// <summary>
        /// Empty seats are skipped. A head-card award for the local player stops its timer and
        /// hides the panel, and the turn resumes in OnPlayGetHandCardAnimEnd. A non-empty name
        /// overrides the configured animation name, which PlaySelfDrawAnim uses for the uniform
        /// variants. Both audio fields receive the gendered clip.
        /// </summary>
        private void PlayAwardPackageAnim(DummyAwardPackageResponseData data, string name = "")
        {
            CDebug.Log(DebugType.Info, "[PlayAwardPackageAnim] Award _isPlayingDrawAnim = {0} {1}", _isPlayingDrawAnim, data.cause);
            DummySeat seat = _seats[data.seatId - 1];
            if (seat.IsEmpty()) {
                return;
            }
            if (data.cause == DummyAwardPackageCause.GetHeadCard && IsSelfUid(seat.GetSeatUid()))
            {
                seat.StopTimer();
                _controlPanel.PlayHideAnim();
            }
            int tid = seat.GetVirtualSeatId();
            seat.SetScore(data.score);
            string gender = seat.GetGender() == "f" ? _awardPackageAnimConfig[data.cause][2] : _awardPackageAnimConfig[data.cause][3];
            DummyAwardPunishPackAnimData tempAwardAnimData = new DummyAwardPunishPackAnimData
            {
                seatId = data.seatId,
                animName = string.IsNullOrEmpty(name) ? _awardPackageAnimConfig[data.cause][0] : name,
                awardCause = data.cause,
                audioName = gender,
                audioNameLast = gender,
                isSelf = IsSelfUid(seat.GetSeatUid())
            };
            _dummyRegionControllers[tid].ShowAwardPackAnim(tempAwardAnimData);
        }

        /// <summary>
        /// Seven causes count as a draw; GetHeadCard and Show2Q do not. The method also writes
        /// _winType when it returns true, so calling it changes which win sound PlayWinTypeSound
        /// plays later.
        /// </summary>
        public bool CheckIfDraw(DummyAwardPackageCause cause)
        {
            if (cause == DummyAwardPackageCause.win
                || cause == DummyAwardPackageCause.UniformContWIN
                || cause == DummyAwardPackageCause.UniformWin
                || cause == DummyAwardPackageCause.Win2
                || cause == DummyAwardPackageCause.WinQ
                || cause == DummyAwardPackageCause.WinDummy
                || cause == DummyAwardPackageCause.ContentWin
            )
            {
                _winType = cause;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs when a head-card animation ends. An empty seat is ignored; for the local player the
        /// operate panel returns, and the seat's timer restarts in every case.
        /// </summary>
        private void OnPlayGetHandCardAnimEnd(object agr)
        {
            DummyAwardPunishPackAnimData data = (DummyAwardPunishPackAnimData)agr;
            DummySeat seat = _seats[data.seatId - 1];
            if (seat.IsEmpty()) {
                return;
            }
            if (IsSelfUid(seat.GetSeatUid()))
            {
                ShowLayAndSaveCardBtn();
            }
            seat.StopTimer();
            seat.RunTimer(_speakTime, 0);
        }

        private void OnPunishPackage(object agr)
        {
            DummyPunishPackageResponseData data = (DummyPunishPackageResponseData)agr;
            PlayPunishPackageAnim(data);
        }

        /// <summary>
        /// Parks the package when a draw animation is running. It also parks Bomb and Zero, unless
        /// flag is true, which CheckReadyQueueEmpty passes on replay so they finally play.
        /// Otherwise it updates the score and plays the configured animation in the seat's region.
        /// </summary>
        private void PlayPunishPackageAnim(DummyPunishPackageResponseData agr, bool flag = false)
        {
            CDebug.Log(DebugType.Info, "[PlayPunishPackageAnim] Award _isPlayingDrawAnim = {0} {1} {2} {3}", _isPlayingDrawAnim, agr.cause, CheckIfFinishGame(agr.cause), flag);
            if (_isPlayingDrawAnim)
            {
                DummyAwardPunishAnimCacheData cache = new DummyAwardPunishAnimCacheData();
                cache.package = "punish";
                cache.punishPackageData = agr;
                _animReadyQueue.Add(cache);
                return;
            }
            else if (CheckIfFinishGame(agr.cause) && !flag)
            {
                DummyAwardPunishAnimCacheData cache = new DummyAwardPunishAnimCacheData();
                cache.package = "punish";
                cache.punishPackageData = agr;
                _animReadyQueue.Add(cache);
                return;
            }
            DummySeat seat = _seats[agr.seatId - 1];
            int tid = seat.GetVirtualSeatId();
            seat.SetScore(agr.score);
            DummyAwardPunishPackAnimData tempAwardAnimData = new DummyAwardPunishPackAnimData
            {
                seatId = agr.seatId,
                animName = _punishPackageAnimConfig[agr.cause][0],
                punishCause = agr.cause,
                audioName = _punishPackageAnimConfig[agr.cause][1],
                isSelf = IsSelfUid(seat.GetSeatUid())
            };
            _dummyRegionControllers[tid].ShowPunishPackAnim(tempAwardAnimData);
        }

        private bool CheckIfFinishGame(DummyPunishPackageCause cause)
        {
            return cause == DummyPunishPackageCause.Bomb || cause == DummyPunishPackageCause.Zero;
        }

        /// <summary>
        /// _resultData is built now but shown later by CheckShowGameResult. gameoverType 1 shows
        /// the winning card on the winner's hand or region and plays the win sound chosen from
        /// _winType; any other type plays the game-over word animation. OnFinishDrawAnim then
        /// starts the queue poll unless a draw animation is still pending. The round flags reset
        /// afterwards.
        /// </summary>
        private void OnGameOver(object agr)
        {
            DummyGameOverResponseData data = (DummyGameOverResponseData)agr;
            if(_resultData != null)
            {
                _resultData.Clear();
            }
            _resultData = GetGameResultData(data);
            if (data.gameoverType == 1)
            {
                //胡卡
                DummySeat winSeat = _seats[data.winSeatId - 1];
                if(winSeat != null && !winSeat.IsEmpty())
                {
                    if (IsSelfUid(winSeat.GetSeatUid()))
                    {
                        _selfSeatPoker.ShowHuCard(data.winCard);
                    }
                    else
                    {
                        _dummyRegionControllers[winSeat.GetVirtualSeatId()].ShowHuCard(data.winCard);
                    }
                    PlayWinTypeSound(winSeat.GetGender());
                    winSeat.HideAlarm();
                    winSeat.HideCardCount();
                }
            } else
            {
                OnPlayGameOverAnim();
            }
            OnFinishDrawAnim();
            SetIsPlaying(false);
            _isReadyToStart = false;
            _alreadyFastStart = false;
            _isStartCountDown = false;
        }

        /// <summary>
        /// A _winType of 0 or a cause missing from the table plays nothing. Gender "f" picks list
        /// slot 2, and any other non-empty gender picks slot 3.
        /// </summary>
        private void PlayWinTypeSound(string gender)
        {
            CDebug.Log(DebugType.Info, "[UIDummy PlayWinTypeSound] gender = {0} _winType = {1}", gender, _winType);
            if (string.IsNullOrEmpty(gender))
                return;
            if ((uint)_winType > 0U)
            {
                if (!_awardPackageAnimConfig.ContainsKey(_winType))
                    return;
                string sound = gender == "f" ? _awardPackageAnimConfig[_winType][2] : _awardPackageAnimConfig[_winType][3];
                HotFixAudioPlayer.Play(sound);
            }
                
        }

        /// <summary>
        /// On the Spine event named "complete", the word animation hides and OnFinishDrawAnim(true)
        /// starts the queue poll; that argument is only logged there.
        /// </summary>
        private void OnPlayGameOverAnim(object agr = null)
        {
            _gameOverWordAnim.gameObject.SetActive(true);
            HotFixAudioPlayer.Play("DummyAudios/dummy_deuce.ogg");
            _gameOverWordAnim.AnimationState.SetAnimation(0, "play1", false);
            _gameOverWordAnim.AnimationState.Event += delegate (TrackEntry trackEntry, Spine.Event e)
            {
                if (e.Data.Name == "complete")
                {
                    _gameOverWordAnim.gameObject.SetActive(false);
                    OnFinishDrawAnim(true);
                }
            };
        }

        /// <summary>
        /// Builds one result row per player bound to a seat; players whose seat is missing or empty
        /// are skipped. The local player's entry also updates Global.user.chips and requests the
        /// result window. The sort puts the local player first and the rest by virtual id
        /// ascending, so rows with vid 0 (local), 3 and 1 come out as local, 1, 3.
        /// </summary>
        private List<DummyResultItemData> GetGameResultData(DummyGameOverResponseData agr)
        {
            List<DummyResultItemData> items = new List<DummyResultItemData>();
            int _vid = 0;
            foreach (DummyGameOverResponseData.PlayerData item in agr.players)
            {
                DummySeat itemSeat = GetSeatByUid(item.uid);
                if (itemSeat == null || itemSeat.IsEmpty()) {
                    continue;
                }
                string userName = itemSeat.GetUserName();
                string pic = itemSeat.GetAvatarPath();
                int vid = itemSeat.GetVirtualSeatId();
                int sid = itemSeat.GetSeatId();
                string gender = itemSeat.GetGender();
                uint vipLevel = itemSeat.GetVipLevel();
                if (IsSelfUid(item.uid))
                {
                    Global.user.chips = (long)item.userChips;
                    _needShowGameResultView = true;
                }
                DummyResultItemData tempData = new DummyResultItemData { uid = item.uid, userName = userName, pic = pic, handCardId = _headCardId, deltaChips = item.deltaChips, score = item.score, vid = vid, seatId = sid, plusScore = item.plusScore, settleScore = item.settleScore, totalAwardScore = item.totalAwardScore, totalPunishScore = item.totalPunishScore, gender = gender, vipLevel = vipLevel };
                tempData.awardIdList = item.awardPackageList;
                tempData.punishIdList = item.punishPackageList;
                tempData.handCardCount = item.handCardCount;
                tempData.handCards = item.handCards;
                tempData.dummyCount = item.dummyCount;
                tempData.dummys = item.dummys;
                tempData.minusScore = item.minusScore;
                tempData.settleTime = agr.settleTime;
                _vid++;
                items.Add(tempData);
            }
            items.Sort(new Comparison<DummyResultItemData>((ca, cb) => {
                if (IsSelfUid(ca.uid) || IsSelfUid(cb.uid))
                {
                    return IsSelfUid(ca.uid) ? -1 : 1;
                }
                else
                {
                    return ca.vid < cb.vid ? -1 : 1;
                }
            }));
            return items;
        }

        /// <summary>
        /// Returns while any region still has pending animations. It applies final scores, then
        /// lowers _isPlayGameOverAnim before the logout replay starts, so replayed logouts act
        /// instead of being queued again. The result window opens 1 s later and the table resets;
        /// watchers only get the reset.
        /// </summary>
        private void CheckShowGameResult(object agr = null)
        {
            CDebug.Log(DebugType.Info, "[UIDummy CheckShowGameResult] CheckDummyRegionReadyQueueEmpty() = {0}  _needShowGameResultView = {1}", CheckDummyRegionReadyQueueEmpty(), _needShowGameResultView);
            if (!CheckDummyRegionReadyQueueEmpty())
            {
                return;
            }
            foreach (DummyResultItemData item in _resultData)
            {
                DummySeat itemSeat = _seats[item.seatId];
                if(itemSeat != null && !itemSeat.IsEmpty())
                {
                    itemSeat.SetScore(item.score);
                }
            }
            _isPlayGameOverAnim = false;
            _coroutineMgr.StartCoroutine(CheckDummySeatLogoutStatus());
            if (_needShowGameResultView)
            {
                _needShowGameResultView = false;
                StartCoroutine(DelayTiemCallback(1.0f, (object o) => {
                    UIDummyResult.Instance.Open(_resultData);
                    ResetTable();
                }));
            } else
            {
                ResetTable();
            }
        }

        /// <summary>
        /// True only when every region reports its ready queue idle; a single busy region keeps the
        /// result sequence waiting.
        /// </summary>
        private bool CheckDummyRegionReadyQueueEmpty()
        {
            foreach (DummyRegionController item in _dummyRegionControllers)
            {
                if (!item.GetReadyQueueState())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Drains deferred logouts one per frame. Each one whose uid is still seated stands up, and
        /// after 0.05 s any deferred sit-down for that same seat index is applied. Logouts for uids
        /// no longer seated are dropped, and the sit-downs still pending are applied at the end.
        /// </summary>
        private IEnumerator CheckDummySeatLogoutStatus()
        {
            CDebug.Log(DebugType.Info, "[UIDummy CheckDummySeatLogoutStatus] _isPlayGameOverAnim _dummyLogoutDataList.Count = {0}", _dummyLogoutDataList.Count);
            while (_dummyLogoutDataList.Count > 0)
            {
                yield return Yielders.EndOfFrame;
                DummyLogoutResponseData data = _dummyLogoutDataList.Dequeue();
                DummySeat seat = GetSeatByUid(data.uid);
                if (seat != null)
                {
                    int seatId = seat.GetSeatId();
                    OnPlayerLogoutTableSuccess(data);
                    yield return new WaitForSeconds(0.05f);
                    DummySeatSitDownStatusBySeatId(seatId);
                }
            }
            CheckDummySeatSitDownStatus();
        }

        /// <summary>
        /// Replays every parked login through OnOtherPlayerLogin, then empties the store.
        /// </summary>
        private void CheckDummySeatSitDownStatus()
        {
            foreach (DummyOtherPlayerLoginTableResponseData item in _dummySitDownDataList.Values)
            {
                OnOtherPlayerLogin(item);
            }
            _dummySitDownDataList.Clear();
        }

        /// <summary>
        /// The seatId here is the 0-based index, matching the keys OnOtherPlayerLogin stores. A
        /// parked login is applied and removed only when one exists for that index.
        /// </summary>
        private void DummySeatSitDownStatusBySeatId(int seatId)
        {
            if (_dummySitDownDataList.ContainsKey(seatId))
            {
                CDebug.Log(DebugType.Info, "[UIDummy DummySeatSitDownStatusBySeatId] seatId = {0}", seatId);
                OnOtherPlayerLogin(_dummySitDownDataList[seatId]);
                _dummySitDownDataList.Remove(seatId);
            }
        }

        /// <summary>
        /// The payload is a boxed int seat index, 0 to 3; null or an out-of-range value is ignored.
        /// </summary>
        private void CheckDunnySeatQueueStatus(object agr)
        {
            if (agr == null) return;
            int seatId = (int)agr;
            CDebug.Log(DebugType.Info, "[UIDummy CheckDunnySeatQueueStatus] seatId = {0}", seatId);
            if (seatId < 0 || seatId >= _seats.Count)
                return;
            DummySeatSitDownStatusBySeatId(seatId);
        }

        private void OnPlayerTrust(object agr)
        {
            DummyPlayerTrustResponseData data = (DummyPlayerTrustResponseData)agr;
            UpdateWithTrust(data.uid, data.trustStatus);
        }

        /// <summary>
        /// Other players only get their seat's trust mark updated. For the local player, status 1
        /// shows the click cover and wires it to OnTrustCoverClick; any other status clears
        /// _selfIsTrust first and then runs OnTrustCoverClick, which hides the cover without
        /// sending a cancel request.
        /// </summary>
        private void UpdateWithTrust(uint uid, int status)
        {
            if (!IsSelfUid(uid))
            {
                DummySeat tempSeat = GetSeatByUid(uid);
                tempSeat.UpdateTrustStatus(status);
                return;
            }
            if (status == 1)
            {
                _selfIsTrust = true;
                _dummyTrustBtn.gameObject.SetActive(true);
                _dummyTrustBtn.onClick.AddListener(OnTrustCoverClick);
                return;
            }
            _selfIsTrust = false;
            OnTrustCoverClick();
        }

        /// <summary>
        /// Hides the cover and drops its listeners. ReqDummyCancelAuto is sent only while
        /// _selfIsTrust is true, so the clear path in UpdateWithTrust and ResetTable never sends
        /// it.
        /// </summary>
        private void OnTrustCoverClick()
        {
            _dummyTrustBtn.gameObject.SetActive(false);
            _dummyTrustBtn.onClick.RemoveAllListeners();
            if (_selfIsTrust)
            {
                Singleton<DummySocketMgr>.Instance.SendPacket(DummyEvent.ReqDummyCancelAuto, null);
            }
        }

        /// <summary>
        /// Counts snapshot entries whose uid is the local player and whose hand count is above 0.
        /// Watcher mode turns on only when that count reaches 2 while a round is running.
        /// </summary>
        private void CheckIfNotPlayingThisRound()
        {
            int handCardPlayerNum = 0;
            foreach(DummyPlayerData item in _dummyLoginResponseData.players)
            {
                if (IsSelfUid(item.uid) && item.handCardCount > 0)
                {
                    handCardPlayerNum++;
                }
            }
            if(handCardPlayerNum >= 2 && _isPlaying)
            {
                _isNotPlayingThisRound = true;
                _noSeatPlayerLabel.SetActive(true);
                DummySeat tempSeat = GetSeatByUid((uint)Global.user.uid);
                tempSeat.SetAsNoSeatPlayer(true);
            }
        }

        /// <summary>
        /// Looks up the seat first, so logouts for uids no longer seated are dropped even during
        /// the game-over animation, which otherwise queues them. For other players the seat stands
        /// up and the uid leaves _sitDownPlayers. For the local player, a stored switch request
        /// re-enters the table; otherwise the table is cleared, a dialog or tip shown for the known
        /// reasons, and the game returns to the lobby.
        /// </summary>
        public void OnPlayerLogoutTableSuccess(object agr)
        {
            DummyLogoutResponseData data = (DummyLogoutResponseData)agr;
            DummySeat seat = GetSeatByUid(data.uid);
            if(seat == null)
            {
                return;
            }
            if (!seat.IsEmpty())
            {
                CDebug.Log(DebugType.Info, "[UIDummy OnPlayerLogoutTableSuccess] seat.IsEmpty = {0} playerData uid = {1} uid = {2}", seat.IsEmpty(), data.uid, seat.GetSeatUid());
            }
            int tempId = seat.GetSeatId();
            if (_isPlayGameOverAnim)
            {
                _dummyLogoutDataList.Enqueue(data);
                return;
            }
            seat.PlayStandUpAnim();
            RemoveOneSitDownPlayer(data.uid);
            if (!IsSelfUid(data.uid))
            {
                return;
            }
            SetIsPlaying(false);
            _dummyDownPanel.SetIsPlaying(false);
            if (Singleton<DummyGameMgr>.Instance.switchTableReqData != null && Singleton<DummyGameMgr>.Instance.loginResponseData != null)
            {
                ResetTable();
                Singleton<DummyGameMgr>.Instance.loginResponseData = null;
                EventCenter.Invoke("EventNames.EnterDummy", null);
                return;
            }
            ClearTable();
            if (data.reason == LogoutErrorCode.LOGOUT_DUPLICATED)
            {
                Global.user.isDuplicatedLogin = true;
            }
            else if (data.reason == LogoutErrorCode.LOGOUT_SVR_UPDATE)
            {
                EventCenter.Invoke("CommonUIEvent.OpenDialogNormal", new UIDialogNormalData(Language.GetText("Common.serverUpdate"), true, null));
            }
            else if (data.reason == LogoutErrorCode.LOGOUT_SVR_STOP)
            {
                EventCenter.Invoke("CommonUIEvent.OpenDialogNormal", new UIDialogNormalData(Language.GetText("Common.serverStop"), true, null));
            }
            else if (data.reason == LogoutErrorCode.LOGOUT_NOT_ENOUGH)
            {
                EventCenter.Invoke("CommonUIEvent.OpenDialogNormal", new UIDialogNormalData(Language.GetText("Common.notEnoughChips"), true, null));
            }
            else if (data.reason == LogoutErrorCode.LOGOUT_TIMEOUT_OP)
            {
                UITopTip.Show(Language.GetText("Common.logoutForTimeUpBet"), null, 2f, true);
            }
            Singleton<DummyGameMgr>.Instance.OnQuitToLobby(null);
        }

        /// <summary>
        /// Binds the player only into an empty seat, hiding score and cards when a round is in
        /// progress. The uid is recorded in _sitDownPlayers and extension info fetched even when
        /// the seat was occupied. This path neither defers during the game-over animation nor
        /// range-checks the seat id.
        /// </summary>
        private void OnPlayerSitDown(object agr)
        {
            DummySitDownResponseData data = (DummySitDownResponseData)agr;
            DummySeat seat = _seats[data.player.seatId - 1];
            RemoveAllCountDownClock();
            CDebug.Log(DebugType.Info, "[UIDummy OnPlayerSitDown] seat = {0}", seat);
            CDebug.Log(DebugType.Info, "[UIDummy OnPlayerSitDown] seat.IsEmpty = {0}", seat.IsEmpty());
            if (seat != null && seat.IsEmpty())
            {
                seat.PlaySitDownAnim();
                seat.BindData(data.player);
                if (_isPlaying)
                {
                    seat.HideScore();
                    seat.HideCardStack();
                    seat.SetAsNoSeatPlayer(true);
                }
            }
            AddOneSitDownPlayer(data.player.uid, data.player.seatId);
            GetUserExtInfo(data.player.uid);
        }

        /// <summary>
        /// Seat ids outside 1 to 4 are ignored. During the game-over animation, or when the seat is
        /// occupied, the login is parked by seat index. Dictionary.Add throws ArgumentException if
        /// a login for that index is already parked. A player whose status is NotPlayerStart is
        /// seated as a watcher.
        /// </summary>
        private void OnOtherPlayerLogin(object agr)
        {
            DummyOtherPlayerLoginTableResponseData data = (DummyOtherPlayerLoginTableResponseData)agr;
            int id = data.player.seatId - 1;
            if(id < 0 || id > 3)
            {
                return;
            }
            DummySeat seat = _seats[id];
            if (_isPlayGameOverAnim || !seat.IsEmpty())
            {
                if (!seat.IsEmpty())
                {
                    CDebug.Log(DebugType.Info, "[UIDummy OnOtherPlayerLogin] seat.IsEmpty = {0} _isPlayGameOverAnim = {1} uid = {2}", seat.IsEmpty(), _isPlayGameOverAnim, seat.GetSeatUid());
                }
                _dummySitDownDataList.Add(id, data);
                return;
            }
            if (seat != null && seat.IsEmpty())
            {
                seat.PlaySitDownAnim();
                seat.BindData(data.player);
                if(data.player.playStatus == DummyPlayerStatus.NotPlayerStart)
                {
                    seat.HideCardStack();
                    seat.HideScore();
                    seat.SetAsNoSeatPlayer(true);
                }
                AddOneSitDownPlayer(data.player.uid, data.player.seatId);
                GetUserExtInfo(data.player.uid);
            }
        }

        /// <summary>
        /// Subtracts the local player's virtual id from every seat and wraps negatives by adding
        /// the seat count. With the local player at 2, ids 0, 1, 2, 3 become 2, 3, 0, 1, putting
        /// the local player at 0. Each seat moves to DummyTableConfig.Seats[vid], and the region at
        /// that position takes the seat's server id.
        /// </summary>
        private void RotateSeat(DummySeat mySeat)
        {
            int tid = mySeat.GetVirtualSeatId();
            int id = mySeat.GetSeatId();
            int selfOffset = tid;
            int seatCount = _seats.Count;
            CDebug.Log(DebugType.Info, "[UIDummy RotateSeat] vid = {0} seatId = {1}", tid, id);
            foreach (DummySeat item in _seats)
            {
                int vid = item.GetVirtualSeatId() - selfOffset;
                vid = vid > seatCount ? vid - seatCount : vid;
                vid = vid < 0 ? vid + seatCount : vid;
                item.SetVirtualSeatId(vid);
                item.transform.localPosition = DummyTableConfig.Seats[vid];
                _dummyRegionControllers[vid].SetSeatId(item.GetSeatId());
            }
        }

        /// <summary>
        /// Does nothing before a login snapshot exists. A uid that is already recorded keeps its
        /// first seat id instead of throwing.
        /// </summary>
        private void AddOneSitDownPlayer(uint uid, int seatId)
        {
            if(_dummyLoginResponseData == null)
            {
                return;
            }
            if (_sitDownPlayers == null)
            {
                return;
            }
            if(!_sitDownPlayers.ContainsKey((int)uid))
            {
                _sitDownPlayers.Add((int)uid, seatId);
            }
        }

        private void RemoveOneSitDownPlayer(uint uid)
        {
            if (_dummyLoginResponseData == null)
            {
                return;
            }
            if (_sitDownPlayers == null)
            {
                return;
            }
            if (_sitDownPlayers.ContainsKey((int)uid))
            {
                _sitDownPlayers.Remove((int)uid);
            }
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers see later sit-downs and
        /// logouts and would also change the table's own record.
        /// </summary>
        public Dictionary<int, int> GetSitDownPlayers()
        {
            return _sitDownPlayers;
        }

        /// <summary>
        /// The payload carries 0-based "dummyId" and "seatId" keys; both are shifted to 1-based,
        /// written over the pending save target, and confirmed at once. Without a pending save
        /// request the click is ignored.
        /// </summary>
        private void OnDummyRegionSaveCardClick(object agr)
        {
            Dictionary<string, int> tempData = (Dictionary<string, int>)agr;
            if (_saveCardRequestData == null)
                return;
            _saveCardRequestData.toDummyId = (byte)(tempData["dummyId"] + 1);
            _saveCardRequestData.toSeatId = (byte)(tempData["seatId"] + 1);
            OnConfirmButtonClicked();
        }

        /// <summary>
        /// Re-runs the create suggestion for the tapped value only while a create suggestion is on
        /// screen; other taps are ignored here.
        /// </summary>
        private void OnCheckCreateCardSwitch(object agr)
        {
            if (_alreadyShowRecommendPoker == DummyControlRecommendStatus.RecommendCreate)
            {
                int data = (int)agr;
                CDebug.Log(DebugType.Info, "[OnCheckCreateCardSwitch] value = {0}", data);
                ShowCanCreateCardPoker(data);
            }
        }

        /// <summary>
        /// Routes a tap to the lay or save recommender only when both the displayed suggestion and
        /// the active phase agree; any other combination is ignored.
        /// </summary>
        private void OnCheckLayAndSaveCardSwitch(object agr)
        {
            CDebug.Log(DebugType.Info, "[UIDummy OnCheckLayAndSaveCardSwitch] _alreadyShowRecommendPoker = {0} _currentOperatePhrase = {1}", _alreadyShowRecommendPoker, _currentOperatePhrase);
            int value = (int)agr;
            if (_alreadyShowRecommendPoker == DummyControlRecommendStatus.RecommendLay && _currentOperatePhrase == DummyControlPhraseStatus.LayCardPhrase)
            {
                ShowCanLayCardList(value);
                return;
            }
            else if (_alreadyShowRecommendPoker == DummyControlRecommendStatus.RecommendSave && _currentOperatePhrase == DummyControlPhraseStatus.SaveCardPhrase)
            {
                ShowCanSaveCardDummy(value);
            }
        }

        /// <summary>
        /// Stays silent while a create suggestion is shown or a save or lay flow is active. When
        /// several cards are selected, the selection collapses to the tapped card; with none
        /// selected, the bubble hides. If that single card could still form a create with the
        /// public row, or be saved to a dummy, a warning bubble shows and discard is disabled for 1
        /// s.
        /// </summary>
        private void OnCheckIfPunish(object agr)
        {
            CDebug.Log(DebugType.Info, "[UIDummy OnCheckIfPunish] _alreadyShowRecommendPoker = {0} _currentOperatePhrase = {1}", _alreadyShowRecommendPoker, _currentOperatePhrase);
            if (_alreadyShowRecommendPoker == DummyControlRecommendStatus.RecommendCreate)
            {
                return;
            }
            else if (_currentOperatePhrase == DummyControlPhraseStatus.SaveCardPhrase)
            {
                return;
            }
            else if (_currentOperatePhrase == DummyControlPhraseStatus.LayCardPhrase)
            {
                return;
            }
            List<int> publicPokerList = _publicCardController.GetPokerValueList();
            byte[] selfPokers = _selfSeatPoker.GetSelectedPokers();
            if (selfPokers.Length > 1)
            {
                _selfSeatPoker.ResetAllSeatPokers();
                _selfSeatPoker.SetSelectedPoker((int)agr, true);
                selfPokers = _selfSeatPoker.GetSelectedPokers();
            }
            else if (selfPokers.Length == 0)
            {
                _controlPanel.HideBubble();
                return;
            }
            // flag counts the warnings raised: 0, 1 or 2. Any non-zero count gives the warning
            // style and the one-second discard lock.
            int flag = 0;

            List<List<DummyPokerSuitData>> validPokerList = Singleton<DummyPokerRecommend>.Instance.CalCreatePokerRecommend(publicPokerList, new List<int> { selfPokers[0] });
            if (validPokerList.Count > 0)
            {
                _controlPanel.CreateBubble(Language.GetText("Dummy.discarsdCreateCard"));
                flag++;
                _controlPanel.SetDiscardBtnStyle(NormalBtnStyle.WarningNormalStyle);
            }

            List<DummySavePokerData> cards = Singleton<DummyPokerRecommend>.Instance.CalSavePokerRecommend(GetAllRegionDummysCard(), new List<int> { selfPokers[0] });
            if (cards.Count > 0)
            {
                _controlPanel.CreateBubble(Language.GetText("Dummy.discarsdDummyCard"));
                flag++;
            }

            StopDiscardHandle();
            if (flag <= 0)
            {
                _controlPanel.SetDiscardBtnStyle(NormalBtnStyle.NormalNormalStyle);
                _controlPanel.HideBubble();
                SetDiscardBtnEnable();
                return;
            }
            _controlPanel.SetDiscardBtnStyle(NormalBtnStyle.WarningNormalStyle);
            _controlPanel.SetDiscardBtnEnable(false);
            _discardBtnDisabledHandle = StartCoroutine(DelayDiscardBtnEnabledStatus());
        }

        /// <summary>
        /// After 1 s it restores the normal style and recomputes the discard button from the
        /// selection count at that moment rather than simply enabling it.
        /// </summary>
        private IEnumerator DelayDiscardBtnEnabledStatus()
        {
            yield return new WaitForSeconds(1f);
            _controlPanel.SetDiscardBtnStyle(NormalBtnStyle.NormalNormalStyle);
            SetDiscardBtnEnable();
            yield break;
        }

        /// <summary>
        /// Stops any pending one-second lock, so a new tap restarts the delay instead of letting an
        /// older timer re-enable discard early.
        /// </summary>
        private void StopDiscardHandle()
        {
            if (_discardBtnDisabledHandle != null)
            {
                StopCoroutine(_discardBtnDisabledHandle);
                _discardBtnDisabledHandle = null;
            }
        }

        /// <summary>
        /// Lowers _isPlayingDrawAnim before playing the stored draw award, so that the award plays
        /// instead of parking itself again, and so OnFinishDrawAnim can later start the queue poll.
        /// </summary>
        private void OnFinishShowWinCard(object agr)
        {
            _isPlayingDrawAnim = false;
            if(_drawAnim != null)
            {
                PlaySelfDrawAnim(_drawAnim);
            }
            CDebug.Log(DebugType.Info, "[UIDummy OnFinishShowWinCard] _drawAnim = {0}", _drawAnim != null ? (object)_drawAnim.cause : null);
        }

        /// <summary>
        /// Uniform causes pick an animation level from the high nibble of the region's uniform card
        /// value. For example, 37 &gt;&gt; 4 is 2, which gives "UniformWin3"; a level outside 1 to
        /// 4 returns with no animation. The local player at position 0 gets the full-screen
        /// animation with a dimmed cover, and a plain win skips the gendered voice. Other seats
        /// play the award in their region.
        /// </summary>
        private void PlaySelfDrawAnim(DummyAwardPackageResponseData agr)
        {
            string aniName = _awardPackageAnimConfig[agr.cause][0];
            DummySeat seat = _seats[agr.seatId - 1];
            int tid = seat.GetVirtualSeatId();
            if(agr.cause == DummyAwardPackageCause.UniformWin || agr.cause == DummyAwardPackageCause.UniformContWIN)
            {
                int uniformValue = _dummyRegionControllers[tid].GetUniformCardValue();
                List<string> uniformLevel = new List<string>() { "4", "3", "2", "1" };
                int tempLevel = uniformValue >> 4;
                if (tempLevel < 1 || tempLevel > 4)
                    return;
                aniName = uniformValue > 0 ? "UniformWin" + uniformLevel[tempLevel-1] : "UniformWin4";
            }
            string gender = seat.GetGender() == "f" ? _awardPackageAnimConfig[agr.cause][2] : _awardPackageAnimConfig[agr.cause][3];
            if (tid == 0 && IsSelfUid(seat.GetSeatUid()))
            {
                _dummyDrawAnim.gameObject.SetActive(true);
                _dummyDrawAnim.AnimationState.SetAnimation(0, aniName, false);
                _dummyDrawAnim.AnimationState.Event += DummyDrawAnimEvent;
                _dummyDrawCover.GetComponent<CanvasGroup>().alpha = 0.3f;
                seat.SetScore(agr.score);
                if (agr.cause != DummyAwardPackageCause.win)
                {
                    HotFixAudioPlayer.Play(gender);
                }
                HotFixAudioPlayer.Play("DummyAudios/dummy_result_win.ogg");
                return;
            }
            PlayAwardPackageAnim(_drawAnim, aniName);
        }

        /// <summary>
        /// Only the Spine event named "complete" acts: it hides the full-screen draw animation,
        /// clears the cover and starts the queue poll through OnFinishDrawAnim.
        /// </summary>
        private void DummyDrawAnimEvent(TrackEntry trackEntry, Spine.Event e)
        {
            CDebug.Log(DebugType.Info, "[UIDummy DummyDrawAnimEvent] Name = {0} ", e.Data.Name);
            if (e.Data.Name == "complete")
            {
                _dummyDrawAnim.gameObject.SetActive(false);
                _dummyDrawCover.GetComponent<CanvasGroup>().alpha = 0f;
                OnFinishDrawAnim();
            }
        }

        /// <summary>
        /// Does nothing while a draw animation is pending. Otherwise it replaces any running poll
        /// with a fresh one, so repeated calls from game over, animation end and the empty-queue
        /// event leave at most one poll running.
        /// </summary>
        private void OnFinishDrawAnim(object agr = null)
        {
            CDebug.Log(DebugType.Info, "[OnFinishDrawAnim] agr = {0} _isPlayingDrawAnim = {1}", agr, _isPlayingDrawAnim);
            if (_isPlayingDrawAnim)
            {
                return;
            }
            StopCheckReadyQueueEmpty();
            _checkReadyQueueEmptyHandle = StartCoroutine(CheckReadyQueueEmpty());
        }

        /// <summary>
        /// Every 0.5 s it replays parked awards and punishes, passing flag true so Bomb and Zero
        /// now play. It finishes only after a pass with nothing left to replay finds every region
        /// idle; then it shows the results and stops its own handle.
        /// </summary>
        private IEnumerator CheckReadyQueueEmpty()
        {
            _roomRankActiviyEnterBtn.UpdateRankActivityData();
            var checkStatus = true;
            do
            {
                var isPlayAnimEnd = true;
                foreach (var item in _animReadyQueue)
                {
                    if (!item.alreadyPlay)
                    {
                        isPlayAnimEnd = false;
                        if (item.package == "award")
                        {
                            OnAwardPackage(item.awardPackageData);
                        }
                        else
                        {
                            PlayPunishPackageAnim(item.punishPackageData, true);
                        }
                        item.alreadyPlay = true;
                    }
                }
                yield return new WaitForSeconds(0.5f);
                if (CheckDummyRegionReadyQueueEmpty() && isPlayAnimEnd)
                {
                    checkStatus = false;
                    CheckShowGameResult();
                    StopCheckReadyQueueEmpty();
                }
            } while (checkStatus);
        }

        private void StopCheckReadyQueueEmpty()
        {
            if (_checkReadyQueueEmptyHandle != null)
            {
                StopCoroutine(_checkReadyQueueEmptyHandle);
                _checkReadyQueueEmptyHandle = null;
            }
        }

        /// <summary>
        /// Broadcasts tagged with another table id are dropped; only this table's system messages
        /// are parsed.
        /// </summary>
        private void OnReceiveSystemTableBroadcast(object agr)
        {
            RoomSysTableBroadcastData data = agr as RoomSysTableBroadcastData;
            uint currentTid = _dummyLoginResponseData.tid;
            CDebug.Log(DebugType.Info, "[UIDummy OnReceiveSystemTableBroadcast] currentTid = {0} data.tid = {1}", currentTid, data.tid);
            if (data.tid != currentTid)
            {
                return;
            }
            RoomBroadcastUtil.ParseSysBroadcastMessage(agr);
        }

        private void OnReceiveUserTableBroadcast(object agr)
        {
            RoomBroadcastUtil.ParseUserBroadcastMessage(agr);
        }

        /// <summary>
        /// The payload must be a boxed bool. true shows the shared icon with the auto-quit sprite
        /// at native size, and false hides it.
        /// </summary>
        private void OnUpdateAutoQuitIcon(object data = null)
        {
            bool value = (bool)data;
            _autoOperateIcon.gameObject.SetActive(value);
            if (value)
            {
                ObjectCache tempObjCache = _autoOperateIcon.GetComponent<ObjectCache>();
                _autoOperateIcon.sprite = tempObjCache.GetSprite ("AutoQuitIcon");
                _autoOperateIcon.SetNativeSize();
            }
        }

        private void OnUpdateAutoSwitchIcon(object data = null)
        {
            bool value = (bool)data;
            _autoOperateIcon.gameObject.SetActive(value);
            if (value)
            {
                ObjectCache tempObjCache = _autoOperateIcon.GetComponent<ObjectCache>();
                _autoOperateIcon.sprite = tempObjCache.GetSprite("AutoSwitchIcon");
                _autoOperateIcon.SetNativeSize();
            }
        }

        /// <summary>
        /// The payload is serialized back to JSON and read as RoomSysTableBroadcastData, whose
        /// message string is itself JSON for PlayMagicMessage. Messages for other game types are
        /// ignored. The source position is used only when the named seat still holds the sender's
        /// uid. Each target pairs seatIds[i] with dstUids[i], and an effect plays only when that
        /// seat holds that uid and a source position was found.
        /// </summary>
        private void OnBroadcastMagicUse(object agr)
        {
            // Magic 
            string magicJsonbMs = JsonMapper.ToJson(agr);
            RoomSysTableBroadcastData bCast1 = JsonMapper.ToObject<RoomSysTableBroadcastData>(magicJsonbMs);
            CDebug.Log(DebugType.Info, "[UIDummy OnBroadcastMagicUse] data.message = {0}", bCast1.message);
            PlayMagicMessage magicMsg = JsonMapper.ToObject<PlayMagicMessage>(bCast1.message);
            if(GameProtocol.DUMMY != magicMsg.gameType.ToInt())
            {
                return;
            }

            string[] dstUids = magicMsg.dstUids.Split(new char[] { ',' });
            string[] seatIds = magicMsg.seatIds.Split(new char[] { ',' });
            Vector2 srcVec = Vector2.zero;
            DummySeat srcSeat = _seats[magicMsg.seatId.ToInt() - 1];
            CDebug.Log(DebugType.Info, "[UIDummy OnBroadcastMagicUse] dstUids = {0},{1}", srcSeat.GetSeatUid(), magicMsg.uid);
            if(srcSeat !=null && !srcSeat.IsEmpty() && srcSeat.GetSeatUid() == magicMsg.uid.ToInt())
            {
                srcVec = srcSeat.transform.localPosition;
            }

            for(var i=0;i< seatIds.Length; i++)
            {
                int index = i;
                DummySeat item = _seats[seatIds[index].ToInt() - 1];
                
                if (item != null && !item.IsEmpty() && item.GetSeatUid() == dstUids[index].ToInt() && srcVec != Vector2.zero)
                {
                    Vector2 dstVec = new Vector2(item.transform.localPosition.x, item.transform.localPosition.y);
                    GameObject go = UnityEngine.Object.Instantiate(_magicEmojiPrfab);
                    go.SetActive(true);
                    MagicEmoji obj = new MagicEmoji(go.transform);
                    obj.transform.SetParent(_animLayer, false);
                    obj.Init();
                    obj.PlayMagicAnimation(srcVec, dstVec, magicMsg.magicId.ToInt());
                }
            }
        }

        /// <summary>
        /// Ignores other game types and senders without a bound seat. A new emoji instance is
        /// created under the animation layer, aimed at the sender's seat; ResetTable removes all
        /// children of that layer.
        /// </summary>
        private void OnBroadcastUserEmoji(object agr)
        {
            RoomChatMessage message = (RoomChatMessage)agr;
            if(message.gameType != GameProtocol.DUMMY)
            {
                return;
            }
            DummySeat tempSeat = GetSeatByUid(message.uid);
            CDebug.Log(DebugType.Info, "[UIDummy OnBroadcastUserEmoji] UID = {0} {1}", message.uid, tempSeat);
            if(tempSeat == null || tempSeat.IsEmpty())
            {
                return;
            }
            Vector2 dest = new Vector2(tempSeat.transform.localPosition.x, tempSeat.transform.localPosition.y);
            GameObject go = UnityEngine.Object.Instantiate(_chatEmojiPrfab);
            go.SetActive(true);
            ChatEmoji obj = new ChatEmoji(go.transform);
            obj.transform.SetParent(_animLayer, false);
            obj.Init();
            ChatEmojiData tempEmojiData = new ChatEmojiData();
            tempEmojiData.emojiType = ChatEmojiType.Bubble;
            tempEmojiData.emojiId = message.emojiIndex;
            tempEmojiData.targetPos = dest;
            obj.PlayEmojiAnimation(tempEmojiData);
        }

        private void SetIsPlaying(bool status)
        {
            _isPlaying = status;
        }

        /// <summary>
        /// Compares against SelfUid, which rereads the global user id on every call.
        /// </summary>
        private bool IsSelfUid(uint uid)
        {
            return uid == SelfUid;
        }

        private void ResetSeatPokerAndPublicPoker()
        {
            _publicCardController.ResetAllPokers();
            _selfSeatPoker.ResetAllSeatPokers();
        }

        /// <summary>
        /// Only non-empty seats are considered, and the first match is returned; null means the uid
        /// is not seated.
        /// </summary>
        DummySeat GetSeatByUid(uint id)
        {
            foreach (DummySeat item in _seats)
            {
                if (!item.IsEmpty() && item.GetSeatUid() == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the 0-based seat index set in Initialize, not the server's 1-based id, or -1
        /// when the local player is not seated.
        /// </summary>
        public int GetSelfSeatId()
        {
            int tid = -1;
            foreach (DummySeat item in _seats)
            {
                if (!item.IsEmpty() && IsSelfUid(item.GetSeatUid()))
                {
                    tid = item.GetSeatId();
                }
            }
            return tid;
        }

        /// <summary>
        /// Returns the seat's on-screen position after rotation, or -1 when the uid is not seated.
        /// </summary>
        public int GetSeatVirtualIdByUid(uint uid)
        {
            int tid = -1;
            foreach (DummySeat item in _seats)
            {
                if (!item.IsEmpty() && item.GetSeatUid() == uid)
                {
                    tid = item.GetVirtualSeatId();
                }
            }
            return tid;
        }

        private void HideAllDummyPokerCover()
        {
            foreach (DummyRegionController item in _dummyRegionControllers)
            {
                item.HideAllDummyPokerCover();
            }
        }

        /// <summary>
        /// The outer list follows region order, which is virtual id order, so the regionId in each
        /// DummySavePokerData indexes straight back into _dummyRegionControllers.
        /// </summary>
        private List<List<DummyCardListData>> GetAllRegionDummysCard()
        {
            List<List<DummyCardListData>> validList = new List<List<DummyCardListData>>();
            foreach (DummyRegionController item in _dummyRegionControllers)
            {
                validList.Add(item.GetRegionDummyList());
            }
            return validList;
        }

        void UpdateRegionControllersCurrentStatusSave(bool status)
        {
            foreach (DummyRegionController item in _dummyRegionControllers)
            {
                item.SetCurrentStatusSaveCard(status);
            }

        }

        /// <summary>
        /// Even a time of 0 waits through one WaitForSeconds, so the callback never runs inline
        /// with the caller.
        /// </summary>
        private IEnumerator DelayTiemCallback(float time, UnityAction<object> callback = null, object agr = null)
        {
            yield return new WaitForSeconds(time);
            if (callback != null)
            {
                callback(agr);
            }
            yield break;
        }

        /// <summary>
        /// Hides the ready marks on all four seats; the countdown clock itself is left alone.
        /// </summary>
        private void RemoveAllCountDownClock()
        {
            foreach (DummySeat item in _seats)
            {

                item.HideAllReadyStateMark();
            }
        }

        /// <summary>
        /// Resets the per-round view and flags but keeps seat bindings, virtual ids,
        /// _sitDownPlayers and the login snapshot; ClearTable also handles those. _selfIsTrust is
        /// cleared before OnTrustCoverClick, so the trust cover goes away without sending a cancel
        /// request.
        /// </summary>
        private void ResetTable()
        {
            _publicCardController.ResetPublicCardController();
            _selfSeatPoker.ResetSeatPoker();
            _publicCardController.SetCurrentStatus(DummyControlPanelStart.Nonmal);
            _selfSeatPoker.SetCurrentStatus(DummyControlPanelStart.Nonmal);
            _controlPanel.PlayHideAnim();
            foreach (DummyRegionController item in _dummyRegionControllers)
            {
                item.ResetRegionControll();
            }
            foreach (DummySeat item2 in _seats)
            {
                item2.ResetSeat();
            }
            // Removes every emoji and magic effect instance created under the animation layer
            // during the round.
            _animLayer.gameObject.RemoveAllChildren();
            _headCardId = 0;
            _alreadyUpDummyThisRound = 0;
            _autoCompleteData = null;
            _autoCreateCompleteData = null;
            _autoCompleteProcessing = false;
            _alreadyShowRecommendPoker = DummyControlRecommendStatus.RecommendNormal;
            _dummyTrustBtn.gameObject.SetActive(false);
            _dummyTrustBtn.onClick.RemoveAllListeners();
            _gameOverWordAnim.gameObject.SetActive(false);
            _dummyDownPanel.SetIsPlaying(false);
            _noSeatPlayerLabel.SetActive(false);
            _dummyDrawCover.SetActive(false);
            _dummyDrawCover.GetComponent<CanvasGroup>().alpha = 0f;
            _dummyDrawAnim.gameObject.SetActive(false);
            _selfIsTrust = false;
            _isReadyToStart = false;
            _isPlayGameOverAnim = false;
            _isStartCountDown = false;
            _tableTipLabel.gameObject.SetActive(false);
            _winType = 0U;
            OnTrustCoverClick();
            UpdateRegionLightStatus(-1);
            _alarmClock.Reset();
            _autoOperateIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unbinds all four seats and puts their virtual ids back to 0..3, hides chat bubbles,
        /// empties the result rows, runs ResetTable and forgets who was seated. OnLoginSuccess
        /// relies on this identity order before rotating.
        /// </summary>
        public void ClearTable()
        {
            int index = 0;
            foreach (DummySeat item in _seats)
            {
                item.ClearData();
                item.HideContentNode();
                item.SetVirtualSeatId(index);
                index++;
            }
            if(_dummyChatMgr != null)
            {
                _dummyChatMgr.HideAllBubble();
            }
            if(_resultData != null)
            {
                _resultData.Clear();
            }
            ResetTable();
            _sitDownPlayers.Clear();
        }

        /// <summary>
        /// Closes the rule and result windows so they do not outlive the table, then clears the
        /// table and disposes the slot widget if it was created.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            UIDummyTableRule.Instance.Close();
            UIDummyResult.Instance.Close();
            ClearTable();
            if (_slot != null)
            {
                _slot.Dispose();
            }
        }

        /// <summary>
        /// Releases the panels and activity widgets created in OnStart; only the lucky-card task is
        /// checked for null before use.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            _dummyDownPanel.Clear();
            _dummyChatMgr.Clear();
            _giftPackBtn.Dispose();
            _roomRankActiviyEnterBtn.Dispose();
            _luckyCardShopBtn.Dispose();
            if (_luckyCardRoomTask != null) _luckyCardRoomTask.Destroy();
            CDebug.Log(DebugType.Info, "[UIDummy OnDestroy]");
        }

        #endregion MONO

        #region 奖池
        // 请求奖池数据
        private void OnRequestSlotInfoCallback(RoomSlotData data)
        {
            // The first callback creates the slot widget and opens it without passing the received
            // data on. Later callbacks reopen the existing widget and forward the data.
            if (_slot != null)
            {
                _slot.Open(4);
                _slot.OnRequestSlotInfoCallback(data);
            }
            else
            {
                _slot = new UIRoomSlot(_operateLayer);
                _slot.Open(4);
            }
        }
        #endregion

        /// <summary>
        /// Uses the local seat's world position for the reward tips; when the local player is not
        /// seated, nothing moves.
        /// </summary>
        private void SetRoomLuckyCardRewardTipsPos()
        {
            DummySeat seat = GetSeatByUid(SelfUid);
            if (seat == null) return;
            _luckyCardRoomTask.SetRewardTipsPos(seat.transform.position);
        }

        private void RefreshLuckyCardTask()
        {
            if (_luckyCardRoomTask != null)
            {
                _luckyCardRoomTask.RefreshTask();
            }
        }

        /// <summary>
        /// Resets the task only while its window is open; a closed or missing task is left as is.
        /// </summary>
        private void ResetLuckyCardTask()
        {
            if (_luckyCardRoomTask != null && _luckyCardRoomTask.IsOpened)
            {
                _luckyCardRoomTask.ResetTask(null);
            }
        }

        /// <summary>
        /// The payload is ignored; the local seat reads the new level from Global.user.vipLevel.
        /// </summary>
        private void UpdateSelfVipLevel(object data)
        {
            DummySeat seat = GetSeatByUid(SelfUid);
            if (seat != null)
            {
                seat.SetUserVipLevel(Global.user.vipLevel);
            }
        }

        private void GetUserExtInfo(uint uid)
        {
            List<uint> uids = new List<uint>();
            uids.Add(uid);
            GetUserExtInfo(uids);
        }

        /// <summary>
        /// A null or empty list sends no request. The answer arrives later, so the callback first
        /// checks that the window is still open, then updates the VIP level of each uid that is
        /// still seated.
        /// </summary>
        private void GetUserExtInfo(List<uint> uids)
        {
            if (uids == null || uids.Count == 0) return;
            RoomUserInfo.GetUserSeatInfo(uids, (datas) => {
                
                if (!this.IsOpened) return;

                foreach (var data in datas)
                {
                    uint id = data.Key.ToUint();
                    DummySeat seat = GetSeatByUid(id);
                    if (seat != null)
                    {
                        seat.SetUserVipLevel(data.Value.vipLevel);
                    }
                }

            });
        }
    }
}
