/*
 * Drives the table screen of a card game in which seated players bet against a banker seat,
 * receive dealt cards, may ask for one more card, and are paid out at game over. OnStart finds the
 * scene layers, builds the helper panels and managers, and then replays the login data through
 * OnLoginSucces. After that, named events from EventCenter call the handlers, which keep the
 * uid-to-player dictionary and the current banker seat id up to date and move seats, cards, chips
 * and the countdown clock to match. The timed steps run as coroutines on one CoroutineBehaviour
 * through the static StartCoroutine helpers, so StopAllCoroutines cancels every pending animation
 * at once. Requests go back to the server as named packets sent through PokdengSocket.
 */
using DG.Tweening;
using ValleZo;
using LitJson;
using Modules_Lobby;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
	public class UIPokdeng : UISingletonWindow<UIPokdeng>
	{
		private Image _autoOperateIcon;

		private Transform _operateLayer;

		private Transform _seatLayer;

		private Transform _betLayer;

		private Transform _chatBubbleLayer;

		private Transform _drawLayer;

		private Transform _btnLayer;

		private RoomDownMenuPanel _menuPanel;

		private PokdengControlPanel _controlPanel;

		private PokdengSeatMgr _seatMgr;

		private PokdengPreemptBankerMgr _preemptBankerMgr;

		private PokdengChatMgr _chatMgr;

		private PokdengDealerMagicPanel _dealerMagicPanel;

		private UIRoomSlot _slot;

		private PokdengDrawCardPanel _drawCardPanel;

		private UIRoomLuckyCardTask _luckyCardRoomTask;

		private Transform _animLayer;

		private Button _menuCoverBtn;

		private Button _roomMenuBtn;

		private Button _heartBtn;

		private Button _dealerBtn;

		private Text _roomInfo;

		private Text _autoFillCardTips;

		private UIDownTimeLabel _optDownTimeText;

		private UIDownTimeLabel _fillCardTime;

		private GameObject _clock;

		private GameObject _dealerNode;

		private GameObject _betTips;

		private GameObject _bankIcon;

		private SkeletonGraphic _dealerAnim;

		private Button _shopBtn;

		private RoomGiftPackBtnIcon _giftPackBtn;

		private RoomLuckyCardBtnIcon _luckyCardShopBtn;

		private RoomRankActivityEnter _roomRankActiviyEnterBtn;

		private Transform selfWinAnimNode;

		private SkeletonGraphic selfWinAnim;

		private Text selfWinAnimChips;

		private PokdengLoginResponseData _loginResponseData;

		/// <summary>
		/// The local user's current hand. It is null whenever the user holds no cards, and the draw
		/// and ask-card handlers return early in that case. It is cleared on login, on self
		/// stand-up and at game over.
		/// </summary>
		private PokdengHandPokerData _selfHandPoker;

		private CoroutineBehaviour _coroutineMgr;

		/// <summary>
		/// Handle of the WaitToDrawCard coroutine. OnGamePauseEvent keeps it so it can stop that
		/// coroutine and restart it with the time that is left.
		/// </summary>
		private Coroutine _onWaitDrawCard;

		private Coroutine _onThinkCor;

		/// <summary>
		/// Handle of the pending StopDealerDealCard coroutine. Each new deal stops it first, so an
		/// older timer cannot switch the dealer animation to "deal3" in the middle of a later deal.
		/// </summary>
		private Coroutine _stopDealAnimCor;

		/// <summary>
		/// Timestamp at which the local user's current draw window ends. It is computed as the
		/// current timestamp plus the draw time, and compared with the current timestamp again when
		/// the app resumes from pause.
		/// </summary>
		private long _drawCardTime;

		/// <summary>
		/// Number of clock seconds that carry over into the extra-card countdown.
		/// DownSecondCallback lowers it by one on each tick while it is above zero, and
		/// OnDealOnePoker adds what is left to secondDrawTime.
		/// </summary>
		private byte _fillCardRemainTime;

		/// <summary>
		/// Current draw round: 1 for the first dealt cards, 2 after the extra card. It is kept so
		/// that a resume from pause restarts the right round.
		/// </summary>
		private int _drawCardRound;

		private const byte DELAY_DRAW_TIME = 1;

		private const int MAX_MULTIPLE = 5;

		/// <summary>
		/// Seat id of whoever holds the bank. It is set from login data, from game start, from
		/// preempt results, and by SetSelfBankerSeat. IsSelfBanker and the seat lookups in
		/// CreateNewPlayer both depend on it.
		/// </summary>
		private byte _curBankerSeatId;

		/// <summary>
		/// Every player now shown at the table, keyed by uid, including the local user and a system
		/// banker stored under PokdengConfig.SysBankerUid. CreateNewPlayer adds or replaces
		/// entries, the stand-up and logout handlers remove them, and ClearTable empties it. Most
		/// lookups go through TryGetPlayer, so a uid missing from the dictionary makes a handler
		/// skip that player.
		/// </summary>
		private Dictionary<uint, PokdengPlayer> _playerDicInGame = new Dictionary<uint, PokdengPlayer>();

		/// <summary>
		/// Checked by OnDealOnePoker before it starts the looping "deal2" animation.
		/// StopDealerDealCard sets it back to false.
		/// </summary>
		private bool isPlayingDealAnim = false;

		/// <summary>
		/// Set by the bankrupt event. StandUpReason clears it when the stand-up reason is 1.
		/// </summary>
		private bool _isUserBankrup = false;

		/// <summary>
		/// True while a round is in progress. It is set from the login game status or by game
		/// start, and cleared at the end of the game-over sequence. It decides whether the
		/// switch-table button is offered to a seated user who is not playing.
		/// </summary>
		private bool _isGamePlaying = false;

		/// <summary>
		/// Static map from event name to handler. AddEventListeners fills it and registers every
		/// entry, and RemoveEventListeners unregisters them and clears the map. Dictionary.Add
		/// throws on a duplicate key, so a second AddEventListeners without a RemoveEventListeners
		/// in between would fail.
		/// </summary>
		private static Dictionary<string, UnityAction<object>> s_eventListenerDic = new Dictionary<string, UnityAction<object>>(256);

		public PokdengPlayer PlayerSelf
		{
			get
			{
				if (TryGetPlayer(SelfUid, out var player))
				{
					return player;
				}
				return null;
			}
		}

		/// <summary>
		/// Single lookup point into the player dictionary. Most handlers use it so that events for
		/// uids not at the table are ignored.
		/// </summary>
		public bool TryGetPlayer(uint uid, out PokdengPlayer player)
		{
			return _playerDicInGame.TryGetValue(uid, out player);
		}

		/// <summary>
		/// Returns the player's display seat index, or -1 when the uid is not at the table.
		/// </summary>
		public int GetSeatVirtualIdByUid(uint uid)
		{
			if (TryGetPlayer(uid, out var player))
			{
				return player.Seat.VirtualSeatId;
			}
			return -1;
		}

		/// <summary>
		/// Returns byte.MaxValue when the local user is not in the player dictionary, so callers
		/// comparing it with a real seat id get no match.
		/// </summary>
		public byte SelfSeatId
		{
			get
			{
				PokdengPlayer playerSelf = PlayerSelf;
				if (playerSelf != null)
				{
					return playerSelf.SeatId;
				}
				return byte.MaxValue;
			}
		}

		/// <summary>
		/// False when the local user is absent, or is in one of the listed waiting or pre-bet
		/// states; any other status, such as HasBetted, counts as playing in the round.
		/// UpdatePlayer uses this to lock the leave-table button and to decide whether to offer a
		/// table switch.
		/// </summary>
		public bool IsSelfPlaying
		{
			get
			{
				if (_playerDicInGame.TryGetValue(SelfUid, out var value))
				{
					if (value.PlayerStatus == PokdengPlayerStatus.SitDownButNotInGame || value.PlayerStatus == PokdengPlayerStatus.IsBetting || value.PlayerStatus == PokdengPlayerStatus.InGameButNotBet || value.PlayerStatus == PokdengPlayerStatus.HasReady || value.PlayerStatus == PokdengPlayerStatus.HasRequestPoker)
					{
						return false;
					}
					return true;
				}
				return false;
			}
		}

		public bool IsSelfInGame => _playerDicInGame.ContainsKey(SelfUid);

		public bool IsSelfBanker => _curBankerSeatId == SelfSeatId;

		/// <summary>
		/// Parses the global user id on each access. Convert.ToUInt32 throws if the value does not
		/// fit in a uint.
		/// </summary>
		public uint SelfUid => Convert.ToUInt32(Global.user.uid);

		public bool IsSelfUid(uint uid)
		{
			return uid == SelfUid;
		}

		/// <summary>
		/// Builds a new uid-to-seat-id map on each call. Uids are cast to int, so very large uids
		/// turn into negative keys.
		/// </summary>
		public Dictionary<int, int> GetSitDownPlayers()
		{
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			foreach (KeyValuePair<uint, PokdengPlayer> item in _playerDicInGame)
			{
				dictionary.Add((int)item.Key, item.Value.SeatId);
			}
			return dictionary;
		}

		public override string Bundle => "Modules_Pokdeng/PokdengUI/UIPokdeng";

		/// <summary>
		/// Order matters here. The layers must be found before the managers that take them, the
		/// dealer animation must exist before InitChatUI hands it to the chat manager, and
		/// _drawCardPanel must be built before ResetUI hides it. A window param of login data takes
		/// the place of the cached copy held by the game manager.
		/// </summary>
		protected override void OnStart()
		{
			base.OnStart();
			isPlayCloseAudio = false;
			_coroutineMgr = transform.Find("CoroutineBehaviour").GetComponent<CoroutineBehaviour>();
			_operateLayer = transform.Find("operateLayer");
			_seatLayer = transform.Find("seatLayer");
			_betLayer = transform.Find("betLayer");
			_animLayer = transform.Find("animLayer");
			_chatBubbleLayer = transform.Find("chatBubbleLayer");
			_drawLayer = transform.Find("drawLayer");
			_btnLayer = transform.Find("btnLayer");
			_seatMgr = new PokdengSeatMgr();
			_seatMgr.Init(_seatLayer, _betLayer);
			InitOperateUI();
			InitRoomInfoUI();
			_dealerNode = _seatLayer.Find("BankerPokdengSeat/dealerNode").gameObject;
			_heartBtn = _dealerNode.transform.Find("heartBtn").GetComponent<Button>();
			_heartBtn.onClick.AddListener(OnHeartBtnClicked);
			_dealerBtn = _dealerNode.transform.Find("dealer").GetComponent<Button>();
			_dealerBtn.onClick.AddListener(OnClickDealerBtn);
			_dealerAnim = _dealerBtn.GetComponent<SkeletonGraphic>();
			_dealerAnim.Initialize(overwrite: false);
			_bankIcon = transform.Find("bgLayer/table/bankIcon").gameObject;
			_bankIcon.SetActive(value: false);
			InitChatUI();
			Transform potLayer = transform.Find("potLayer");
			Singleton<PokdengPotMgr>.Instance.Init(potLayer);
			selfWinAnimNode = _animLayer.Find("selfWinAnim");
			selfWinAnim = selfWinAnimNode.Find("anim").GetComponent<SkeletonGraphic>();
			selfWinAnimChips = selfWinAnimNode.Find("boneFollower/chips").GetComponent<Text>();
			selfWinAnim.Initialize(overwrite: false);
			selfWinAnim.AnimationState.Event += SelfWinAnimEvent;
			_drawCardPanel = new PokdengDrawCardPanel(_drawLayer.Find("drawCardPanel"));
			_loginResponseData = Singleton<PokdengGameMgr>.Instance.loginResponseData;
			// A non-null param must be a PokdengLoginResponseData, or the cast throws.
			if (param != null)
			{
				_loginResponseData = (PokdengLoginResponseData)param;
			}
			_seatMgr.InitSeat();
			ResetUI();
			// Draws the initial table from the login data. OnLoginSucces returns early if that
			// data is null.
			OnLoginSucces(_loginResponseData);
		}

		private void InitRoomInfoUI()
		{
			Transform transform = base.transform.Find("infoLayer");
			_roomInfo = transform.Find("roomInfo").GetComponent<Text>();
			_autoFillCardTips = transform.Find("autoFillCardTips").GetComponent<Text>();
			_optDownTimeText = transform.Find("clock/time").GetComponent<UIDownTimeLabel>();
			_clock = transform.Find("clock").gameObject;
			_betTips = transform.Find("betTips").gameObject;
			_fillCardTime = transform.Find("fillCardTime").GetComponent<UIDownTimeLabel>();
		}

		/// <summary>
		/// Uses _operateLayer and _btnLayer, so OnStart must assign both before calling this. The
		/// preempt-banker manager is built on the same ControlPanel node as the control panel.
		/// </summary>
		private void InitOperateUI()
		{
			_menuCoverBtn = _operateLayer.Find("menuCoverBtn").GetComponent<Button>();
			_roomMenuBtn = _operateLayer.Find("roomMenuBtn").GetComponent<Button>();
			Transform transform = _operateLayer.Find("RoomDownMenuPanel");
			_menuPanel = new RoomDownMenuPanel(transform);
			_menuPanel.SetHideCallback(DownPanelHideCallback);
			Transform controlPanelNode = _operateLayer.Find("ControlPanel");
			_controlPanel = new PokdengControlPanel(controlPanelNode);
			_controlPanel.Hide();
			_shopBtn = _operateLayer.Find("shopBtn").GetComponent<Button>();
			_giftPackBtn = new RoomGiftPackBtnIcon(_btnLayer.Find("ActivityEnterNode/RoomGiftPackBtnIcon"));
			_luckyCardShopBtn = new RoomLuckyCardBtnIcon(_btnLayer.Find("ActivityEnterNode/RoomLuckyCardBtnIcon"));
			_roomRankActiviyEnterBtn = new RoomRankActivityEnter(_btnLayer.Find("ActivityEnterNode/RoomRankActivityEnter"), RankActivityType.Pokdeng);
			_preemptBankerMgr = new PokdengPreemptBankerMgr();
			_preemptBankerMgr.Init(controlPanelNode);
			_autoOperateIcon = _operateLayer.Find("AutoOperateIcon").GetComponent<Image>();
			_luckyCardRoomTask = new UIRoomLuckyCardTask(_operateLayer.Find("UIRoomLuckyCardTask").gameObject, _operateLayer);
			Debug.Log("_luckyCardRoomTask------------------------------");
			_luckyCardRoomTask.Open();
			_menuCoverBtn.onClick.AddListener(OnClickMenuCoverBtn);
			_roomMenuBtn.onClick.AddListener(OnClickRoomMenuBtn);
			_shopBtn.onClick.AddListener(OnClickShopBtn);
		}

		/// <summary>
		/// Activates every child of the chat bubble layer and wraps each one as a bubble, in child
		/// order, before handing the array to the chat manager.
		/// </summary>
		private void InitChatUI()
		{
			List<RoomChatBubble> bubbleList = new List<RoomChatBubble>();
			for (int i = 0; i < _chatBubbleLayer.childCount; i++)
			{
				GameObject gameObject = _chatBubbleLayer.GetChild(i).gameObject;
				gameObject.SetActive(value: true);
				RoomChatBubble item = new RoomChatBubble(gameObject.transform);
				bubbleList.Add(item);
			}
			Button chatBtn = _operateLayer.Find("chatBtn").GetComponent<Button>();
			_chatMgr = new PokdengChatMgr();
			_chatMgr.Init(chatBtn, bubbleList.ToArray());
			Transform transform = base.transform.Find("prefabNode");
			GameObject magicPrefab = transform.Find("MagicEmoji").gameObject;
			GameObject emojiPrefab = transform.Find("ChatEmoji").gameObject;
			_chatMgr.SetAnimLayer(_animLayer);
			_chatMgr.SetMagicPrefab(magicPrefab);
			_chatMgr.SetEmojiPrefab(emojiPrefab);
			_chatMgr.SetDealerAnim(_dealerAnim);
			_dealerMagicPanel = new PokdengDealerMagicPanel(_animLayer.Find("DealerMagicPanel"));
		}

		/// <summary>
		/// Called when the drop-down menu hides itself, so the full-screen cover button is removed
		/// together with it.
		/// </summary>
		private void DownPanelHideCallback()
		{
			_menuCoverBtn.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Routes coroutines through the shared CoroutineBehaviour, so that StopAllCoroutines below
		/// ends every timer at once. Returns null when the coroutine, the window instance or the
		/// host is missing; callers store that null as a handle.
		/// </summary>
		public static Coroutine StartCoroutine(IEnumerator coroutine)
		{
			if (coroutine == null || UISingletonWindow<UIPokdeng>.Instance == null || UISingletonWindow<UIPokdeng>.Instance._coroutineMgr == null)
			{
				return null;
			}
			return UISingletonWindow<UIPokdeng>.Instance._coroutineMgr.StartCoroutine(coroutine);
		}

		public static void StopAllCoroutines()
		{
			if (UISingletonWindow<UIPokdeng>.Instance != null && UISingletonWindow<UIPokdeng>.Instance._coroutineMgr != null)
			{
				UISingletonWindow<UIPokdeng>.Instance._coroutineMgr.StopAllCoroutines();
			}
		}

		/// <summary>
		/// A null handle is ignored, so stopping a handle that was never started does nothing.
		/// </summary>
		public static void StopCoroutine(Coroutine coroutine)
		{
			if (coroutine != null && UISingletonWindow<UIPokdeng>.Instance != null && !(UISingletonWindow<UIPokdeng>.Instance._coroutineMgr == null))
			{
				UISingletonWindow<UIPokdeng>.Instance._coroutineMgr.StopCoroutine(coroutine);
			}
		}

		/// <summary>
		/// Puts the operation UI back into its idle state: no control panel, no auto-ask buttons,
		/// no clock, tips or draw panel. It is called on start, on table reset, on self stand-up
		/// and at game over.
		/// </summary>
		private void ResetUI()
		{
			_controlPanel.Hide();
			_controlPanel.ShowAutoAskPokerBtns(show: false);
			HideClock();
			_autoFillCardTips.gameObject.SetActive(value: false);
			_betTips.SetActive(value: false);
			HideFillCardTime();
			_drawCardPanel.Hide();
		}

		/// <summary>
		/// The pause listener added here is removed in OnClose, so resume handling only happens
		/// while the window is shown.
		/// </summary>
		protected override void OnShow()
		{
			base.OnShow();
			MonoSingleton<AppManager>.Instance.AddGamePauseEvent(OnGamePauseEvent);
		}

		protected override void AddEventListeners()
		{
			base.AddEventListeners();
			// Login and re-login both go through the same handler, which clears the table before
			// drawing it from the new data.
			s_eventListenerDic.Add("PokdengEvent.ReLoginSuccess", OnReLoginTableSuccess);
			s_eventListenerDic.Add("PokdengEvent.LoginSuccess", OnReLoginTableSuccess);
			s_eventListenerDic.Add("PokdengEvent.GameStart", OnGameStart);
			s_eventListenerDic.Add("PokdengEvent.PlayerSitDownFail", OnPlayerSitDownFail);
			s_eventListenerDic.Add("PokdengEvent.PlayerStandUp", OnPlayerStandUp);
			s_eventListenerDic.Add("PokdengEvent.PlayerLogin", OnPlayerSitDown);
			s_eventListenerDic.Add("PokdengEvent.PlayerBet", OnPlayerBet);
			s_eventListenerDic.Add("PokdengEvent.DealCards", OnDealPokers);
			s_eventListenerDic.Add("PokdengEvent.DealOnePoker", OnDealOnePoker);
			s_eventListenerDic.Add("PokdengEvent.PlayerDonotAskPoker", OnPlayerDonotAskPoker);
			s_eventListenerDic.Add("PokdengEvent.PlayerPok", OnPlayerPok);
			s_eventListenerDic.Add("PokdengEvent.PlayerSpeak", PlayerSpeak);
			s_eventListenerDic.Add("PokdengEvent.NoticePreemptResult", OnNoticePreemptResult);
			s_eventListenerDic.Add("PokdengEvent.GameOver", OnGameOver);
			s_eventListenerDic.Add("PokdengEvent.SysTableBroadcast", OnReceiveSystemTableBroadcast);
			s_eventListenerDic.Add("PokdengEvent.UserTableBroadcast", OnReceiveUserTableBroadcast);
			s_eventListenerDic.Add("PokdengEvent.OnSelfDrawCardEnd", OnSelfDrawCardEnd);
			s_eventListenerDic.Add("LobbyEventNames.EvtUserBankrupt", OnUserBankrup);
			s_eventListenerDic.Add("PokdengEvent.BroadcastDrawCard", OnStartDrawCard);
			s_eventListenerDic.Add("PokdengEvent.BroadcastDrawCardFinish", OnDrawCardFinish);
			s_eventListenerDic.Add("PokdengEvent.AskForCard", OnUserStartAskForCard);
			s_eventListenerDic.Add("CommonUIEvent.UpdateAutoQuitIcon", UpdateAutoQuitIcon);
			s_eventListenerDic.Add("CommonUIEvent.UpdateAutoSwitchIcon", UpdateAutoSwitchIcon);
			s_eventListenerDic.Add("CommonUIEvent.UpdateAutoStandIcon", UpdateAutoStandIcon);
			s_eventListenerDic.Add("LobbyEventNames.EvtUserVipLevelChange", UpdateSelfVipLevel);
			s_eventListenerDic.Add("LobbyEventNames.EvtUserChipsChange", UpdateSelfChips);
			s_eventListenerDic.Add("PokdengEvent.RepeatBetFail", RepeatBetFail);
			s_eventListenerDic.Add("PokdengEvent.MaxBetFail", MaxBetFail);
			// Registration runs after the map is complete, so every handler above is attached
			// under its event name.
			foreach (KeyValuePair<string, UnityAction<object>> s_eventListener in s_eventListenerDic)
			{
				EventCenter.AddListener(s_eventListener.Key, s_eventListener.Value);
			}
		}

		/// <summary>
		/// Clearing the static map after unregistering lets the next AddEventListeners add the same
		/// keys again without throwing.
		/// </summary>
		protected override void RemoveEventListeners()
		{
			foreach (KeyValuePair<string, UnityAction<object>> s_eventListener in s_eventListenerDic)
			{
				EventCenter.RemoveListener(s_eventListener.Key, s_eventListener.Value);
			}
			s_eventListenerDic.Clear();
		}

		private void MaxBetFail(object data)
		{
			CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.maxBetFail"), 2f);
		}

		private void RepeatBetFail(object data)
		{
			CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.repeatBetFail"), 2f);
		}

		private void OnUserBankrup(object data)
		{
			_isUserBankrup = true;
		}

		/// <summary>
		/// Stops every pending animation and timer from the previous state before rebuilding, so
		/// late callbacks cannot act on players that are about to be cleared.
		/// </summary>
		public void OnReLoginTableSuccess(object data)
		{
			StopAllCoroutines();
			StartCoroutine(ReLoginTable(data));
		}

		/// <summary>
		/// The 0.1 s wait puts one short pause between ClearTable and the rebuild done by
		/// OnLoginSucces.
		/// </summary>
		private IEnumerator ReLoginTable(object data)
		{
			ClearTable();
			yield return Yielders.GetWaitForSeconds(0.1f);
			OnLoginSucces(data);
		}

		/// <summary>
		/// Resets each player's per-round state and the pot but keeps the players and seats.
		/// ClearTable also removes them.
		/// </summary>
		private void ResetTable()
		{
			foreach (KeyValuePair<uint, PokdengPlayer> item in _playerDicInGame)
			{
				PokdengPlayer value = item.Value;
				value.Reset();
			}
			Singleton<PokdengPotMgr>.Instance.Reset();
			ResetUI();
			selfWinAnimNode.gameObject.SetActive(value: false);
		}

		private void ClearTable()
		{
			ResetTable();
			_playerDicInGame.Clear();
			_seatMgr.ClearData();
		}

		/// <summary>
		/// A null or mistyped payload makes this return before anything changes. The banker seat
		/// comes from the sysBanker entry when isSysBanker is 1, and from bankerSeatId otherwise;
		/// UpdatePlayer then relies on that value.
		/// </summary>
		private void OnLoginSucces(object data)
		{
			_loginResponseData = (data as PokdengLoginResponseData);
			if (_loginResponseData == null)
			{
				return;
			}
			CDebug.Log("_loginResponseData= " + JsonMapper.ToJson(_loginResponseData));
			ResetLuckyCardTask();
			_menuPanel.SetLeaveTableBtnEnabled(enabled: true);
			_selfHandPoker = null;
			_roomInfo.text = Language.GetText("Pokdeng.roominfoTips", _loginResponseData.blind);
			if (_loginResponseData.isSysBanker == 1)
			{
				_curBankerSeatId = _loginResponseData.sysBanker.seatId;
			}
			else
			{
				_curBankerSeatId = _loginResponseData.bankerSeatId;
			}
			UpdatePlayer();
			RoomSlotInfo.RequestSlotInfo(OnRequestSlotInfoCallback);
			_autoOperateIcon.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Creates every listed player and, when isSysBanker is 1, a system banker stored under the
		/// fixed SysBankerUid. The local user's seat is not shown through ShowSeatContent here;
		/// SelfSitDown places it instead. When the user is not seated, the view rotates to seat 0,
		/// empty seats are shown, and the sit-down tip appears only if a free seat exists.
		/// </summary>
		private void UpdatePlayer()
		{
			List<PokdengPlayerLoginData> playerList = _loginResponseData.playerList;
			List<uint> list = new List<uint>();
			for (int i = 0; i < playerList.Count; i++)
			{
				PokdengPlayer pokdengPlayer = CreateNewPlayer(playerList[i]);
				if (!IsSelfUid(playerList[i].uid))
				{
					pokdengPlayer.Seat.ShowSeatContent();
				}
				list.Add(playerList[i].uid);
			}
			if (_loginResponseData.isSysBanker == 1)
			{
				PokdengPlayerLoginData sysBanker = _loginResponseData.sysBanker;
				sysBanker.uid = PokdengConfig.SysBankerUid;
				PokdengPlayer bankerPlayer = CreateNewPlayer(sysBanker);
				bankerPlayer.Seat.ShowSeatContent();
				_dealerNode.SetActive(value: true);
				_bankIcon.SetActive(value: true);
			}
			else if (IsSelfBanker)
			{
				PokdengSeat bankerSeat = _seatMgr.GetBankerSeat();
				bankerSeat.Hide();
			}
			else
			{
				PokdengSeat bankerSeat = _seatMgr.GetBankerSeat();
				bankerSeat.Show();
				_dealerNode.SetActive(value: false);
			}
			_controlPanel.ShowSwitchTable(show: false);
			_controlPanel.ShowSitDownTips(show: false);
			// Compares the login game status as an int; values of 4 or above are treated as a
			// round in progress.
			_isGamePlaying = ((int)_loginResponseData.gameStatus >= 4);
			if (IsSelfInGame)
			{
				SelfSitDown(isInit: true);
				if (IsSelfPlaying)
				{
					_menuPanel.SetLeaveTableBtnEnabled(enabled: false);
				}
				// The switch-table button is offered only to a seated user who is sitting out a
				// running round, has no quick-bet options and is not the banker.
				if (_isGamePlaying && !IsSelfPlaying && PlayerSelf.PlayerData.fastBets == null && !IsSelfBanker)
				{
					_controlPanel.ShowSwitchTable(show: true);
				}
			}
			else
			{
				PokdengSeat selfSeat = _seatMgr.GetSelfSeat();
				selfSeat.Hide();
				_seatMgr.ShowEmptySeat();
				_preemptBankerMgr.HidePreemptBankerBtn();
				_controlPanel.Hide();
				_seatMgr.RotateSeatNotAnim(0, isSitDown: false, null);
				_controlPanel.ShowSitDownTips(_seatMgr.GetEmptySeat() != null);
			}
			// Sends one batched request for the extra info of all listed uids.
			GetUserExtInfo(list);
		}

		/// <summary>
		/// When the user is the banker, the self seat moves to the banker position with no
		/// animation. Otherwise the seats rotate with no animation so that the user's seat id sits
		/// in the self slot, and RotateSeatEnd then moves the reward tips.
		/// </summary>
		private void SelfSitDown(bool isInit)
		{
			if (IsSelfBanker)
			{
				ShowCancelBankerBtn();
				SetSelfBankerSeat(needAnim: false);
				_bankIcon.SetActive(value: true);
			}
			else
			{
				_seatMgr.RotateSeatNotAnim(SelfSeatId, isSitDown: true, RotateSeatEnd);
				if (IsSelfInGame)
				{
					ShowPreemptBankerBtn();
				}
			}
			_seatMgr.HideEmptySeat();
		}

		private void RotateSeatEnd()
		{
			SetRoomLuckyCardRewardTipsPos();
		}

		/// <summary>
		/// The seat is chosen from the banker seat id, the player's seat id and whether the uid is
		/// the local user, so _curBankerSeatId must be current before this is called. An existing
		/// dictionary entry with the same uid is replaced, not duplicated.
		/// </summary>
		private PokdengPlayer CreateNewPlayer(PokdengPlayerLoginData player)
		{
			PokdengPlayer pokdengPlayer = new PokdengPlayer();
			pokdengPlayer.PlayerData = player;
			CDebug.Log("CreateNewPlayer=====================_curBankerSeatId=" + _curBankerSeatId + "  player.seatId=" + player.seatId + " player.uid =" + player.uid + " userChips=" + player.userChips);
			pokdengPlayer.Seat = _seatMgr.GetSeat(_curBankerSeatId, player.seatId, IsSelfUid(player.uid));
			pokdengPlayer.Seat.Player = pokdengPlayer;
			if (_playerDicInGame.ContainsKey(player.uid))
			{
				_playerDicInGame[player.uid] = pokdengPlayer;
			}
			else
			{
				_playerDicInGame.Add(player.uid, pokdengPlayer);
			}
			pokdengPlayer.PlayerStatus = player.playStatus;
			// Known cards are shown face up; if only a count is given, that many card backs are
			// shown instead.
			if (player.handPoker != null)
			{
				pokdengPlayer.ShowAllHandPoker(player.handPoker);
				if (IsSelfUid(player.uid))
				{
					_selfHandPoker = player.handPoker;
				}
			}
			else if (player.cardCount > 0)
			{
				pokdengPlayer.ShowAllDealPoker(player.cardCount);
			}
			// A non-zero betChips in the data replays the bet so the chips appear on the table,
			// using the data's userChips as the balance.
			if (player.betChips != 0)
			{
				PokdengPlayerBetData pokdengPlayerBetData = new PokdengPlayerBetData();
				pokdengPlayerBetData.betChips = player.betChips;
				pokdengPlayerBetData.userChips = player.userChips;
				pokdengPlayer.Bet(pokdengPlayerBetData);
			}
			if (IsSelfUid(player.uid))
			{
				if (player.fastBets != null)
				{
					_controlPanel.ShowBetBtn(show: true);
					// The bet cap is the smaller of the server maximum and a fifth of the user's
					// chips. For example, maxBet 300 with 1000 chips gives min(300, 200) = 200.
					ulong maxBet = System.Math.Min(player.maxBet, player.userChips / 5uL);
					_controlPanel.SetFastBets(player.fastBets, (long)maxBet, _loginResponseData.blind, _loginResponseData.repeatBet);
				}
				pokdengPlayer.UpdateSeatChips(player.userChips);
				SetSlotIsSitDown(isSit: true);
			}
			return pokdengPlayer;
		}

		/// <summary>
		/// Kills any shake tween and resets the rotation before starting, so a clock reused from an
		/// earlier countdown starts upright.
		/// </summary>
		public void ShowClock(byte clockDownTime)
		{
			_clock.transform.DOKill();
			_clock.SetActive(value: true);
			_clock.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			_optDownTimeText.StartDownTime(clockDownTime, null, DownTimeEnd, DownSecondCallback);
		}

		/// <summary>
		/// Runs once per countdown second. From 3 seconds left it restarts a looping tween from +10
		/// to -10 degrees, and SetLoops(-1) repeats it until DOKill. Each tick also uses up one
		/// second of the carried-over fill time.
		/// </summary>
		public void DownSecondCallback()
		{
			long remainTime = _optDownTimeText.GetRemainTime();
			if (remainTime <= 3)
			{
				_clock.transform.DOKill();
				_clock.transform.localEulerAngles = new Vector3(0f, 0f, 10f);
				_clock.transform.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.12f).SetLoops(-1);
			}
			if (_fillCardRemainTime > 0)
			{
				_fillCardRemainTime--;
			}
		}

		public void HideClock()
		{
			_clock.transform.DOKill();
			_clock.SetActive(value: false);
		}

		private void DownTimeEnd()
		{
			HideClock();
		}

		/// <summary>
		/// Clears the last round's state before anything else. The bet clock and bet tips only
		/// appear when the start data lists players.
		/// </summary>
		private void OnGameStart(object recvData)
		{
			ResetTable();
			_controlPanel.ShowSwitchTable(show: false);
			_isGamePlaying = true;
			RefreshLuckyCardTask();
			PokdengGameStartData pokdengGameStartData = (PokdengGameStartData)recvData;
			if (pokdengGameStartData.playerList != null && pokdengGameStartData.playerList.Count > 0)
			{
				HotFixAudioPlayer.Play("PokdengAudios/pd_start_bet.ogg");
				HotFixAudioPlayer.PlayGuide("PokdengAudios/pd_begin_bet.ogg", null, 0.7f);
				ShowClock(pokdengGameStartData.betTime);
				_betTips.SetActive(value: true);
				StartCoroutine(HideBetTips());
			}
			_curBankerSeatId = pokdengGameStartData.bankerSeatId;
			CDebug.Log("gameStartData= " + JsonMapper.ToJson(pokdengGameStartData));
			// With a system banker, an entry with the banker uid is added to playerList so the
			// loop below also marks the banker as betting. A banker player is created only when
			// the banker seat is still empty.
			if (pokdengGameStartData.isSysBanker == 1)
			{
				PokdengGameStartData.PlayerData item = new PokdengGameStartData.PlayerData
				{
					uid = PokdengConfig.SysBankerUid
				};
				pokdengGameStartData.playerList.Add(item);
				PokdengSeat bankerSeat = _seatMgr.GetBankerSeat();
				if (bankerSeat != null && bankerSeat.Player == null)
				{
					PokdengPlayerLoginData pokdengPlayerLoginData = new PokdengPlayerLoginData();
					pokdengPlayerLoginData.uid = PokdengConfig.SysBankerUid;
					pokdengPlayerLoginData.seatId = _curBankerSeatId;
					PokdengPlayer pokdengPlayer = CreateNewPlayer(pokdengPlayerLoginData);
					pokdengPlayer.Seat.ShowSeatContent();
					_dealerNode.SetActive(value: true);
					_bankIcon.SetActive(value: true);
				}
			}
			foreach (PokdengGameStartData.PlayerData player in pokdengGameStartData.playerList)
			{
				if (IsSelfUid(player.uid) && player.fastBets != null)
				{
					_controlPanel.ShowBetBtn(show: true);
					// Same cap as at login: the smaller of maxBet and a fifth of userChips. Here
					// both values are long, and repeatBet comes from the player entry instead of
					// the login data.
					long maxBet = System.Math.Min(player.maxBet, (long)(player.userChips / 5));
					_controlPanel.SetFastBets(player.fastBets, maxBet, _loginResponseData.blind, player.repeatBet);
				}
				if (TryGetPlayer(player.uid, out var gamePlayer))
				{
					gamePlayer.PlayerStatus = PokdengPlayerStatus.IsBetting;
					gamePlayer.UpdateSeatChips(player.userChips);
				}
			}
		}

		private IEnumerator HideBetTips()
		{
			yield return new WaitForSeconds(1.5f);
			_betTips.SetActive(value: false);
		}

		/// <summary>
		/// Cancel opens payment and then logs out; confirm asks to switch tables; closing the
		/// dialog logs out.
		/// </summary>
		private void ShowNotEnoughDialog()
		{
			UIDialogNormalData uIDialogNormalData = new UIDialogNormalData();
			uIDialogNormalData.content = Language.GetText("Bankrupt.bankruptTips");
			uIDialogNormalData.cancelText = Language.GetText("Bankrupt.bankruptCharge");
			uIDialogNormalData.cancelBtnStyle = ValleZo.NormalBtnStyle.Red;
			uIDialogNormalData.confirmText = Language.GetText("Bankrupt.bankruptChangeTable");
			uIDialogNormalData.confirmBtnStyle = ValleZo.NormalBtnStyle.Blue;
			uIDialogNormalData.cancelCallback = delegate
			{
				PaymentOpenData paymentOpenData = new PaymentOpenData();
				paymentOpenData.openScene = "Pokdeng";
				CommonUIMgr.ShowPayment(paymentOpenData);
				Singleton<PokdengGameMgr>.Instance.Logout();
			};
			uIDialogNormalData.confirmCallback = delegate
			{
				Singleton<PokdengGameMgr>.Instance.SwitchTable();
			};
			uIDialogNormalData.closeCallback = () => Singleton<PokdengGameMgr>.Instance.Logout();
			CommonUIMgr.ShowDialogNormal(uIDialogNormalData);
		}

		/// <summary>
		/// Both cancel and close log out; only confirm moves to another table.
		/// </summary>
		private void ShowToomuchDialog()
		{
			UIDialogNormalData uIDialogNormalData = new UIDialogNormalData();
			uIDialogNormalData.content = Language.GetText("Pokdeng.chipToMuchTips");
			uIDialogNormalData.confirmText = Language.GetText("Pokdeng.goOtherRoom");
			uIDialogNormalData.cancelCallback = delegate
			{
				Singleton<PokdengGameMgr>.Instance.Logout();
			};
			uIDialogNormalData.confirmCallback = delegate
			{
				Singleton<PokdengGameMgr>.Instance.SwitchTable();
			};
			uIDialogNormalData.closeCallback = delegate
			{
				Singleton<PokdengGameMgr>.Instance.Logout();
			};
			CommonUIMgr.ShowDialogNormal(uIDialogNormalData);
		}

		public void OnPlayerSitDownFail(object recvData)
		{
			PokdengRequestFailData obj = recvData as PokdengRequestFailData;
			ErrorCode errorCode = (ErrorCode)obj.errorCode;
			// ChipsNotEnough triggers the bankrupt flow. NotEnough is handled as having too
			// many chips for this room.
			if (errorCode == ErrorCode.ChipsNotEnough)
			{
				EventCenter.Invoke("LobbyEventNames.EvtCheckBankrupt", true);
			}
			else if (errorCode == ErrorCode.NotEnough)
			{
				ShowToomuchDialog();
			}
		}

		/// <summary>
		/// Removes the player from the dictionary only after StandUp has cleared the seat, so the
		/// seat still has its player during StandUp.
		/// </summary>
		public void OnLogoutSuccess(PokdengLogoutData playerData)
		{
			if (_playerDicInGame.TryGetValue(playerData.uid, out var value))
			{
				value.StandUp();
				_playerDicInGame.Remove(playerData.uid);
			}
		}

		/// <summary>
		/// Maps server stand-up reason codes to user messages. Reason 1 only clears the bankrupt
		/// flag, and other codes show nothing.
		/// </summary>
		private void StandUpReason(int reason)
		{
			if (reason == 1)
			{
				if (_isUserBankrup)
				{
					_isUserBankrup = false;
				}
			}
			else if (reason == 2)
			{
				CommonUIMgr.ShowDialogNormal(Language.GetText("Pokdeng.standUpTimeOut"));
			}
			else if (reason == 11)
			{
				CommonUIMgr.ShowDialogNormal(Language.GetText("Pokdeng.preemptedTip"));
			}
			else if (reason == 12)
			{
				CommonUIMgr.ShowDialogNormal(Language.GetText("Pokdeng.minPreemptedTip"));
			}
		}

		/// <summary>
		/// The stand-up itself and the dictionary removal happen for any known uid. When one player
		/// or none is left, the round state is reset. When the local user stands up, the view
		/// rotates back to seat 0 and the seated-only UI is torn down.
		/// </summary>
		private void OnPlayerStandUp(object recvData)
		{
			PokdengPlayerStandUpData pokdengPlayerStandUpData = recvData as PokdengPlayerStandUpData;
			CDebug.Log("OnPlayerStandUp=========" + pokdengPlayerStandUpData.uid + ", " + pokdengPlayerStandUpData.seatId);
			if (TryGetPlayer(pokdengPlayerStandUpData.uid, out var player))
			{
				player.StandUp();
				_playerDicInGame.Remove(pokdengPlayerStandUpData.uid);
				if (_playerDicInGame.Count <= 1)
				{
					ResetTable();
				}
				if (IsSelfUid(pokdengPlayerStandUpData.uid))
				{
					PokdengSeat selfSeat = _seatMgr.GetSelfSeat();
					selfSeat.Hide();
					_seatMgr.ShowEmptySeat();
					_preemptBankerMgr.HidePreemptBankerBtn();
					_seatMgr.StartRotateSeat(0, isSitDown: false, null);
					ResetUI();
					StandUpReason(pokdengPlayerStandUpData.reason);
					SetSlotIsSitDown(isSit: false);
					_selfHandPoker = null;
					_menuPanel.SetLeaveTableBtnEnabled(enabled: true);
					_autoOperateIcon.gameObject.SetActive(value: false);
					_controlPanel.ShowSwitchTable(show: false);
					_controlPanel.ShowSitDownTips(_seatMgr.GetEmptySeat() != null);
				}
				else if (!IsSelfInGame)
				{
					_controlPanel.ShowSitDownTips(_seatMgr.GetEmptySeat() != null);
				}
				if (pokdengPlayerStandUpData.uid == PokdengConfig.SysBankerUid)
				{
					_dealerNode.SetActive(value: false);
				}
			}
		}

		/// <summary>
		/// CreateNewPlayer sets the status from the payload, and it is then overwritten with
		/// SitDownButNotInGame, since a player who has just sat down has not joined a round.
		/// </summary>
		private void OnPlayerSitDown(object recvData)
		{
			PokdengUserLoginData pokdengUserLoginData = recvData as PokdengUserLoginData;
			PokdengPlayer pokdengPlayer = CreateNewPlayer(pokdengUserLoginData.player);
			pokdengPlayer.PlayerStatus = PokdengPlayerStatus.SitDownButNotInGame;
			CDebug.Log("OnPlayerStandUp=========" + pokdengUserLoginData.player.uid + ", " + pokdengUserLoginData.player.seatId);
			if (IsSelfUid(pokdengUserLoginData.player.uid))
			{
				PokdengSeat selfSeat = _seatMgr.GetSelfSeat();
				selfSeat.MoveToSelfPos();
				selfSeat.HideEmptyNode();
				selfSeat.Hide();
				// The rotation brings the new seat id into the self slot; RotateSeatEnd then moves
				// the lucky-card reward tips next to the seat.
				_seatMgr.StartRotateSeat(pokdengUserLoginData.player.seatId, isSitDown: true, RotateSeatEnd);
				_seatMgr.HideEmptySeat();
				if (!IsSelfBanker)
				{
					ShowPreemptBankerBtn();
				}
				SetSlotIsSitDown(isSit: true);
				if (IsSelfInGame && _isGamePlaying && !IsSelfPlaying)
				{
					_controlPanel.ShowSwitchTable(show: true);
				}
				_controlPanel.ShowSitDownTips(show: false);
			}
			else
			{
				if (!IsSelfInGame)
				{
					_controlPanel.ShowSitDownTips(_seatMgr.GetEmptySeat() != null);
				}
				pokdengPlayer.Seat.PlayAppearAnim();
			}
			GetUserExtInfo(pokdengUserLoginData.player.uid);
		}

		/// <summary>
		/// For the local user, a bet closes the bet controls and the clock and locks the leave
		/// button. A betChips of zero marks the player as in the game without a bet; any other
		/// value moves the chips and marks HasBetted.
		/// </summary>
		private void OnPlayerBet(object recvData)
		{
			PokdengPlayerBetData pokdengPlayerBetData = recvData as PokdengPlayerBetData;
			if (TryGetPlayer(pokdengPlayerBetData.uid, out var player))
			{
				if (IsSelfUid(pokdengPlayerBetData.uid))
				{
					_controlPanel.Hide();
					HideClock();
					if (!IsSelfBanker)
					{
						ShowPreemptBankerBtn();
					}
					_menuPanel.SetLeaveTableBtnEnabled(enabled: false);
				}
				if (pokdengPlayerBetData.betChips != 0)
				{
					HotFixAudioPlayer.Play("PokdengAudios/pd_bet_pot_fly.ogg");
					player.Bet(pokdengPlayerBetData);
					player.PlayerStatus = PokdengPlayerStatus.HasBetted;
				}
				else
				{
					player.PlayerStatus = PokdengPlayerStatus.InGameButNotBet;
				}
			}
		}

		/// <summary>
		/// Reuses the operation clock with the given time; the time is cast to byte.
		/// </summary>
		private void ShowFillCardTime(int time, bool isBanker)
		{
			ShowClock((byte)time);
		}

		private void HideFillCardTime()
		{
			HideClock();
		}

		/// <summary>
		/// The tip stays up for 3 seconds.
		/// </summary>
		private IEnumerator HideAutoFillCardTips()
		{
			yield return new WaitForSeconds(3f);
			_autoFillCardTips.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Stores the user's hand before the animation starts, so draw steps that run later can
		/// find it.
		/// </summary>
		private void OnDealPokers(object recvData)
		{
			PokdengDealHandPokerData pokdengDealHandPokerData = recvData as PokdengDealHandPokerData;
			_selfHandPoker = pokdengDealHandPokerData.selfHandPoker;
			if (IsSelfInGame && !IsSelfBanker)
			{
				ShowPreemptBankerBtn();
			}
			PlayDealPokerAnima(pokdengDealHandPokerData);
		}

		/// <summary>
		/// Deals cards round by round, visiting the players in the order chosen by
		/// GetDealPlayerList, with 0.3 s before the first card and 0.08 s between cards.
		/// allDelayTime is the delay of the very last card. For example, with 4 players and 2 cards
		/// it is 0.3 + (3 + 1*4) * 0.08 = 0.86 s.
		/// </summary>
		private void PlayDealPokerAnima(PokdengDealHandPokerData dealData)
		{
			if (dealData.selfHandPoker != null && PlayerSelf != null)
			{
				PlayerSelf.SetSelfPokerValue(dealData.selfHandPoker.pokers);
			}
			StopCoroutine(_stopDealAnimCor);
			_dealerAnim.AnimationState.SetAnimation(0, "deal1", loop: false);
			List<uint> dealPlayerList = GetDealPlayerList(dealData.dealPlayerList);
			float startDelay = 0.3f;
			float interval = 0.08f;
			float delay = 0f;
			float allDelayTime = startDelay + (dealPlayerList.Count - 1 + (dealData.dealCardCount - 1) * dealPlayerList.Count) * interval;
			for (int i = 0; i < dealData.dealCardCount; i++)
			{
				for (int j = 0; j < dealPlayerList.Count; j++)
				{
					if (TryGetPlayer(dealPlayerList[j], out var player))
					{
						// The card index counts across rounds. For example, with 4 players, round
						// 1 at position 2 is card 6, with delay 0.3 + 6*0.08 = 0.78 s.
						delay = startDelay + (j + i * dealPlayerList.Count) * interval;
						int cardRound = i;
						float cardDelayTime = delay;
						player.DealPoker(dealData.bankerSeatId, i, delay, delegate
						{
							if (cardRound == 1)
							{
								if (player.IsSelf)
								{
									CDebug.Log(DebugType.Defalt, "OnStartDrawCard _loginResponseData.firstDrawTime + (allDelayTime - cardDelayTime)=" + (_loginResponseData.firstDrawTime + (allDelayTime - cardDelayTime)));
								}
								// For each player's second card, the countdown adds the gap
								// between that card and the last one. In the example above that is
								// firstDrawTime + (0.86 - 0.78), so every countdown ends at the
								// same moment.
								player.StartCountDown(_loginResponseData.firstDrawTime + (allDelayTime - cardDelayTime), 0);
							}
						});
						HotFixAudioPlayer.PlayGuide("PokdengAudios/pd_dealcard.ogg", null, delay);
					}
				}
			}
			CDebug.Log(DebugType.Defalt, "OnStartDrawCard PlayDealPokerAnima ==" + DateTimeUtils.GetCurrentStamp());
			CDebug.Log(DebugType.Defalt, "OnStartDrawCard allDelayTime === " + allDelayTime);
			// Here delay holds the delay of the last card dealt to a known player. The user's draw
			// step starts 0.5 s after it, and the dealer idle animation starts right when it ends.
			StartCoroutine(StartDrawCard(delay + 0.5f, 1));
			_stopDealAnimCor = StartCoroutine(StopDealerDealCard(delay));
		}

		/// <summary>
		/// Runs "deal3" after the given delay, and clears the flag that lets OnDealOnePoker start
		/// "deal2" again.
		/// </summary>
		private IEnumerator StopDealerDealCard(float delayTime)
		{
			yield return Yielders.GetWaitForSeconds(delayTime);
			isPlayingDealAnim = false;
			_dealerAnim.AnimationState.SetAnimation(0, "deal3", loop: false);
		}

		/// <summary>
		/// Does nothing unless the user is seated and has a hand. Round 1 uses firstDrawTime minus
		/// one and any other round uses secondDrawTime minus one. The end time is saved in
		/// _drawCardTime so a resume from pause can work out what is left.
		/// </summary>
		private IEnumerator StartDrawCard(float delayTime, int round)
		{
			yield return new WaitForSeconds(delayTime);
			if (PlayerSelf != null && _selfHandPoker != null)
			{
				_drawCardRound = round;
				byte drawTime = 5;
				if (_drawCardRound == 1)
				{
					drawTime = (byte)(_loginResponseData.firstDrawTime - 1);
				}
				else
				{
					drawTime = (byte)(_loginResponseData.secondDrawTime - 1);
				}
				_drawCardTime = DateTimeUtils.GetTimeStamp() + drawTime;
				_seatMgr.GetSelfSeat().DrawCard(drawTime, round);
			}
		}

		/// <summary>
		/// Clears the carried-over fill time, runs the clock for one second less than drawTime, and
		/// raises DrawCardTimeEnd only if the user still holds a hand when the wait ends.
		/// OnGamePauseEvent restarts this with the remaining time.
		/// </summary>
		private IEnumerator WaitToDrawCard(byte drawTime, int round)
		{
			_drawCardRound = round;
			_fillCardRemainTime = 0;
			byte downTime = (byte)(drawTime - 1);
			_drawCardTime = DateTimeUtils.GetTimeStamp() + downTime;
			ShowClock(downTime);
			yield return new WaitForSeconds(downTime);
			if (PlayerSelf != null && _selfHandPoker != null)
			{
				EventCenter.Invoke("PokdengEvent.DrawCardTimeEnd", null);
			}
		}

		/// <summary>
		/// Decides how the local user asks for a third card from the hand's taem value, unless the
		/// user has already requested one. For 3 to 7, the ask buttons appear unless auto-ask
		/// handles it. Below 3, a tip shows and a non-banker requests a card automatically after 1
		/// s. At 8 or more, nothing is offered.
		/// </summary>
		private void OnUserStartAskForCard(object data)
		{
			if (PlayerSelf == null || _selfHandPoker == null)
			{
				return;
			}
			HideClock();
			ShowFillCardTime(_loginResponseData.speakTime, isBanker: false);
			if (PlayerSelf.PlayerStatus != PokdengPlayerStatus.HasRequestPoker)
			{
				if (_selfHandPoker.taem >= 3 && _selfHandPoker.taem < 8)
				{
					if (!IsSelfBanker && !_controlPanel.CheckAutoAskPoker())
					{
						_controlPanel.ShowAskPokerBtns(show: true);
					}
				}
				else if (_selfHandPoker.taem < 3)
				{
					_autoFillCardTips.gameObject.SetActive(value: true);
					_autoFillCardTips.text = Language.GetText("Pokdeng.taemLessThanThree");
					if (!IsSelfBanker)
					{
						StartCoroutine(AutoReqCard());
						StartCoroutine(HideAutoFillCardTips());
					}
				}
			}
		}

		private IEnumerator AutoReqCard()
		{
			yield return new WaitForSeconds(1f);
			Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqReqCard", null);
		}

		/// <summary>
		/// ReqDrawCard is sent in each case. A user who has not yet requested a card then gets, by
		/// taem: the hand type and auto-ask buttons for 3 to 7, the auto-fill tip for below 3, and
		/// an extra ReqPok at 8 or more. The player's countdown stops at the end in every case.
		/// </summary>
		private void OnSelfDrawCardEnd(object obj)
		{
			if (_selfHandPoker == null || PlayerSelf == null)
			{
				return;
			}
			if (PlayerSelf.PlayerStatus == PokdengPlayerStatus.HasRequestPoker)
			{
				Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqDrawCard", null);
				PlayerSelf.ShowCardType(_selfHandPoker);
			}
			else
			{
				Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqDrawCard", null);
				if (_selfHandPoker.taem >= 3 && _selfHandPoker.taem < 8)
				{
					PlayerSelf.ShowCardType(_selfHandPoker);
					_controlPanel.ShowAutoAskPokerBtns(show: true);
				}
				else if (_selfHandPoker.taem < 3)
				{
					_autoFillCardTips.gameObject.SetActive(value: true);
					_autoFillCardTips.text = Language.GetText("Pokdeng.taemLessThanThree");
					PlayerSelf.ShowCardType(_selfHandPoker);
				}
				else if (_selfHandPoker.taem >= 8)
				{
					Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqPok", null);
				}
			}
			PlayerSelf.StopCoutDown();
		}

		/// <summary>
		/// Builds the deal order by walking the 9 display seat indexes in one of two fixed orders,
		/// picked at random (values 0 to 50 of Range(0, 100) pick orderB). Only uids that are in
		/// the deal list are kept, each once. A non-banker local user is inserted when index 0
		/// comes up. The banker is appended last: the user if banking, else the banker seat's
		/// player, falling back to the system banker uid.
		/// </summary>
		private List<uint> GetDealPlayerList(List<PokdengDealHandPokerData.PlayerData> dealList)
		{
			List<uint> list = new List<uint>();
			List<uint> dealUids = new List<uint>();
			for (int i = 0; i < dealList.Count; i++)
			{
				dealUids.Add(dealList[i].uid);
			}
			List<int> orderA = new List<int> { 5, 6, 7, 8, 0, 1, 2, 3, 4 };
			List<int> orderB = new List<int> { 4, 3, 2, 1, 0, 8, 7, 6, 5 };
			int num = UnityEngine.Random.Range(0, 100);
			List<int> order = ((num <= 50) ? orderB : orderA);
			for (int j = 0; j < 9; j++)
			{
				int vid = order[j];
				PokdengSeat seatByVid = _seatMgr.GetSeatByVid(vid);
				if (seatByVid != null && seatByVid.Player != null && dealUids.Contains(seatByVid.Player.Uid) && !list.Contains(seatByVid.Player.Uid))
				{
					list.Add(seatByVid.Player.Uid);
				}
				if (!IsSelfBanker && vid == 0 && dealUids.Contains(SelfUid) && !list.Contains(SelfUid))
				{
					list.Add(SelfUid);
				}
			}
			uint item = PokdengConfig.SysBankerUid;
			if (IsSelfBanker)
			{
				item = SelfUid;
			}
			else
			{
				PokdengPlayer player = _seatMgr.GetBankerSeat().Player;
				if (player != null)
				{
					item = player.Uid;
				}
			}
			if (!list.Contains(item))
			{
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// Handles one extra card. Events for unknown uids are ignored. For the local user, the
		/// controls close and, if the payload carries the new hand, it is stored and the second
		/// draw round starts after 1 s.
		/// </summary>
		private void OnDealOnePoker(object recvData)
		{
			if (!TryGetPlayer((recvData as PokdengDealThirdPokerData).uid, out var player))
			{
				return;
			}
			StopCoroutine(_stopDealAnimCor);
			if (!isPlayingDealAnim)
			{
				_dealerAnim.AnimationState.SetAnimation(0, "deal2", loop: true);
			}
			if (IsSelfUid((recvData as PokdengDealThirdPokerData).uid))
			{
				_controlPanel.Hide();
				_drawCardPanel.Hide();
				if (PlayerSelf != null)
				{
					_seatMgr.GetSelfSeat().ShowPokerNode();
					if ((recvData as PokdengDealThirdPokerData).selfHandPoker != null)
					{
						_selfHandPoker = (recvData as PokdengDealThirdPokerData).selfHandPoker;
						PlayerSelf.SetSelfPokerValue((recvData as PokdengDealThirdPokerData).selfHandPoker.pokers);
						StartCoroutine(StartDrawCard(1f, 2));
					}
				}
			}
			player.PlayerStatus = PokdengPlayerStatus.HasRequestPoker;
			HotFixAudioPlayer.Play("PokdengAudios/pd_dealcard.ogg");
			// The countdown starts when the card lands. It uses secondDrawTime plus any fill
			// seconds still left from the clock. For example, a secondDrawTime of 5 with 2 seconds
			// left gives 7.
			player.DealOnePoker(recvData as PokdengDealThirdPokerData, delegate
			{
				if (_fillCardRemainTime > 0)
				{
					player.StartCountDown(_loginResponseData.secondDrawTime + _fillCardRemainTime, 0);
				}
				else
				{
					player.StartCountDown(_loginResponseData.secondDrawTime, 0);
				}
			});
			if (player.Uid == PokdengConfig.SysBankerUid)
			{
				player.ShowAskCardFlag(show: true);
			}
			else
			{
				player.ShowAskCardFlag(show: true);
			}
			// The dealer returns to "deal3" 0.2 s after this card. The older timer was stopped
			// above so it cannot fire in between.
			_stopDealAnimCor = StartCoroutine(StopDealerDealCard(0.2f));
		}

		/// <summary>
		/// A player who declines an extra card is marked the same way as one who got one, so later
		/// steps treat both as done with the ask phase; their flag and countdown are cleared.
		/// </summary>
		private void OnPlayerDonotAskPoker(object recvData)
		{
			PokdengDonotAskPokerData pokdengDonotAskPokerData = recvData as PokdengDonotAskPokerData;
			if (IsSelfUid(pokdengDonotAskPokerData.uid))
			{
				_controlPanel.Hide();
				_drawCardPanel.Hide();
				if (PlayerSelf != null)
				{
					_seatMgr.GetSelfSeat().ShowPokerNode();
				}
			}
			if (TryGetPlayer(pokdengDonotAskPokerData.uid, out var player))
			{
				player.PlayerStatus = PokdengPlayerStatus.HasRequestPoker;
				player.ShowAskCardFlag(show: false);
				player.StopCoutDown();
			}
		}

		/// <summary>
		/// Stage 1 uses firstDrawTime and any other stage uses secondDrawTime, which also clears
		/// the carried-over fill time. The 10 is replaced on both paths. The handle is kept for the
		/// pause handler.
		/// </summary>
		private void OnStartDrawCard(object recvData)
		{
			StartDrawCardData startDrawCardData = recvData as StartDrawCardData;
			CDebug.Log(DebugType.Defalt, "OnStartDrawCard ==" + DateTimeUtils.GetCurrentStamp());
			HideFillCardTime();
			byte drawTime = 10;
			if (startDrawCardData.stage == 1)
			{
				drawTime = _loginResponseData.firstDrawTime;
			}
			else
			{
				drawTime = _loginResponseData.secondDrawTime;
				_fillCardRemainTime = 0;
			}
			_onWaitDrawCard = StartCoroutine(WaitToDrawCard(drawTime, startDrawCardData.stage));
		}

		private void OnDrawCardFinish(object recvData)
		{
			if (TryGetPlayer((recvData as DrawCardFinishData).uid, out var player))
			{
				UnityEngine.Debug.Log("OnDrawCardFinish==============" + (recvData as DrawCardFinishData).uid);
				player.StopCoutDown();
			}
		}

		private void OnPlayerPok(object recvData)
		{
			PokdengPlayerPokData pokdengPlayerPokData = recvData as PokdengPlayerPokData;
			if (TryGetPlayer(pokdengPlayerPokData.uid, out var player))
			{
				player.Pok(pokdengPlayerPokData);
			}
		}

		/// <summary>
		/// Acts only when the banker seat speaks and the local user is that banker with a hand. For
		/// taem 3 to 7 the ask buttons show unless auto-ask is on. Below 3, a card is requested
		/// right away.
		/// </summary>
		private void PlayerSpeak(object recvData)
		{
			PokdengPlayerSpeakData pokdengPlayerSpeakData = recvData as PokdengPlayerSpeakData;
			if (pokdengPlayerSpeakData.seatId == _curBankerSeatId)
			{
				if (IsSelfBanker && _selfHandPoker != null)
				{
					if (_selfHandPoker.taem >= 3 && _selfHandPoker.taem < 8)
					{
						if (!_controlPanel.CheckAutoAskPoker())
						{
							_controlPanel.ShowAskPokerBtns(show: true);
						}
						return;
					}
					if (_selfHandPoker.taem < 3)
					{
						Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqReqCard", null);
						StartCoroutine(HideAutoFillCardTips());
					}
				}
			}
		}

		private void OnGameOver(object recvData)
		{
			PokdengGameOverData pokData = recvData as PokdengGameOverData;
			CDebug.Log(JsonMapper.ToJson(pokData));
			StartCoroutine(PlayGameOverAnim(pokData));
		}

		/// <summary>
		/// Runs the payout sequence. Cards are revealed first, then after 0.5 s chips move in four
		/// timed phases: extra losses to the table, losses to the banker, banker payouts to the
		/// table, and the pot to the winners and to draws. After that, balances and deltas are
		/// shown, and 2.5 s later the auto options and the bankrupt check run.
		/// </summary>
		private IEnumerator PlayGameOverAnim(PokdengGameOverData gameOverData)
		{
			// The system banker's result is appended so that its cards and balance update like any
			// player's.
			if (gameOverData.isSysBanker == 1)
			{
				gameOverData.playerList.Add(gameOverData.sysBankder);
			}
			HotFixAudioPlayer.Play("PokdengAudios/pd_show_cards.ogg");
			ShowAllGamePlayerPoker(gameOverData);
			ResetUI();
			yield return new WaitForSeconds(0.5f);
			HotFixAudioPlayer.Play("PokdengAudios/pd_collect_chips.ogg");
			List<PokdengPlayer> lostList = new List<PokdengPlayer>();
			List<PokdengPlayer> winList = new List<PokdengPlayer>();
			List<PokdengPlayer> drawList = new List<PokdengPlayer>();
			long selfDetalChips = 0L;
			long maxDetalChips = 0L;
			foreach (PokdengGameOverData.PlayerData pData in gameOverData.playerList)
			{
				if (!TryGetPlayer(pData.uid, out var player))
				{
					continue;
				}
				player.PlayerStatus = PokdengPlayerStatus.HasRequestPoker;
				player.HideAskCardFlag();
				player.StopCoutDown();
				player.Seat.PlayGameResultAnim(pData.deltaChips);
				player.SetBetChips(pData.betChips);
				player.SetDeltaChips(pData.deltaChips);
				// The shown result is the delta plus the returned bet. For example, a bet of 100
				// with a delta of +200 shows 300, and a bet of 100 with a delta of -100 shows 0.
				// maxDetalChips starts at 0, so only a positive result can count as the top win.
				long num = pData.deltaChips + (long)pData.betChips;
				if (IsSelfUid(pData.uid))
				{
					selfDetalChips = num;
				}
				if (num > maxDetalChips)
				{
					maxDetalChips = num;
				}
				// The banker seat is left out of win, loss and draw, and so is the local user
				// while banking, since the banker's chips move through the pot manager's banker
				// paths.
				if ((!IsSelfUid(pData.uid) || !IsSelfBanker) && pData.seatId != _curBankerSeatId)
				{
					if (pData.deltaChips > 0)
					{
						winList.Add(player);
					}
					else if (pData.deltaChips < 0)
					{
						lostList.Add(player);
					}
					else
					{
						drawList.Add(player);
					}
				}
			}
			float delay = CheckLostPlayerLostChips(lostList);
			yield return Yielders.GetWaitForSeconds(delay);
			delay = CollectLostPlayerChipsAnim(lostList);
			yield return Yielders.GetWaitForSeconds(delay);
			delay = DeliverWinPlayerChipsAnim(winList);
			yield return Yielders.GetWaitForSeconds(delay);
			delay = MovePotToPlayerAnim(winList, drawList);
			foreach (PokdengGameOverData.PlayerData pData2 in gameOverData.playerList)
			{
				if (TryGetPlayer(pData2.uid, out var player))
				{
					player.Seat.HideBetLabel();
				}
			}
			yield return Yielders.GetWaitForSeconds(delay);
			ShowSelfWinAnim(selfDetalChips);
			HotFixAudioPlayer.Play("PokdengAudios/pd_detal_chips.ogg");
			bool isLessThanMinBuyin = false;
			foreach (PokdengGameOverData.PlayerData pData3 in gameOverData.playerList)
			{
				if (TryGetPlayer(pData3.uid, out var player))
				{
					if (IsSelfUid(pData3.uid))
					{
						// Only the local user's new balance is compared against minBuyin; the
						// result goes to the bankrupt check at the end.
						isLessThanMinBuyin = pData3.userChips < _loginResponseData.minBuyin;
					}
					player.Seat.SetUserChips(pData3.userChips);
					long allDetalChips = pData3.deltaChips + (long)pData3.betChips;
					// The top-win effect goes to every non-system-banker player whose result
					// equals the maximum, so ties all get it.
					bool isPlayMaxWin = allDetalChips == maxDetalChips && pData3.uid != PokdengConfig.SysBankerUid;
					player.Seat.PlayDeltaChipsAnima(allDetalChips, isPlayMaxWin);
				}
			}
			_roomRankActiviyEnterBtn.UpdateRankActivityData();
			_selfHandPoker = null;
			_isGamePlaying = false;
			yield return Yielders.GetWaitForSeconds(2.5f);
			_menuPanel.CheckAuto();
			_menuPanel.SetLeaveTableBtnEnabled(enabled: true);
			EventCenter.Invoke("LobbyEventNames.EvtCheckBankrupt", isLessThanMinBuyin);
		}

		/// <summary>
		/// Plays only for a positive result. The chip label is hidden at first and shown by
		/// SelfWinAnimEvent when the animation fires its "complete" event.
		/// </summary>
		private void ShowSelfWinAnim(long detalChips)
		{
			if (detalChips > 0)
			{
				selfWinAnimChips.text = detalChips.FormatThousands();
				selfWinAnim.AnimationState.ClearTracks();
				selfWinAnim.Skeleton.SetToSetupPose();
				selfWinAnim.AnimationState.SetAnimation(0, "play", loop: false);
				selfWinAnimChips.gameObject.SetActive(value: false);
				selfWinAnimNode.gameObject.SetActive(value: true);
				HotFixAudioPlayer.Play("PokdengAudios/pd_self_win_1.ogg");
				HotFixAudioPlayer.Play("PokdengAudios/pd_self_win_2.ogg");
			}
		}

		private void SelfWinAnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
		{
			if (e.Data.Name == "complete" && selfWinAnimChips != null)
			{
				selfWinAnimChips.gameObject.SetActive(value: true);
			}
		}

		/// <summary>
		/// Each winner gets its bet back and then its winnings from the pot, and each draw gets
		/// only its bet back. A local user who is not banking is sent to the fixed self seat
		/// position instead of the display seat position. Always returns a 1 s wait.
		/// </summary>
		private float MovePotToPlayerAnim(List<PokdengPlayer> winList, List<PokdengPlayer> drawList)
		{
			float result = 1f;
			if (winList != null && winList.Count > 0)
			{
				HotFixAudioPlayer.Play("PokdengAudios/pd_game_over_pot_fly.ogg");
				foreach (PokdengPlayer win in winList)
				{
					Vector3 vector = (Vector3)PokdengConfig.setaPos[win.Seat.VirtualSeatId];
					if (IsSelfUid(win.Uid) && !IsSelfBanker)
					{
						vector = PokdengConfig.SelfSeatPos;
					}
					Singleton<PokdengPotMgr>.Instance.MoveToSeat(vector, win.GetBetChips());
					ulong num = (ulong)System.Math.Abs(win.GetDeltaChips());
					Singleton<PokdengPotMgr>.Instance.MoveToSeat(vector, num);
					result = 1f;
				}
			}
			if (drawList != null && drawList.Count > 0)
			{
				foreach (PokdengPlayer draw in drawList)
				{
					Vector3 drawPos = (Vector3)PokdengConfig.setaPos[draw.Seat.VirtualSeatId];
					if (IsSelfUid(draw.Uid) && !IsSelfBanker)
					{
						drawPos = PokdengConfig.SelfSeatPos;
					}
					Singleton<PokdengPotMgr>.Instance.MoveToSeat(drawPos, draw.GetBetChips());
				}
				result = 1f;
			}
			return result;
		}

		/// <summary>
		/// Moves the part of a loss beyond the bet, which the pot does not yet hold, from the seat
		/// to the table. For example, a bet of 100 and a delta of -300 moves 200; a loss equal to
		/// the bet moves nothing.
		/// </summary>
		private float CheckLostPlayerLostChips(List<PokdengPlayer> lostList)
		{
			float result = 1f;
			if (lostList == null || lostList.Count == 0)
			{
				return result;
			}
			foreach (PokdengPlayer lost in lostList)
			{
				long lostChips = System.Math.Abs(lost.GetDeltaChips());
				ulong extraChips = (ulong)lostChips - lost.GetBetChips();
				if (extraChips != 0)
				{
					Vector3 vector = (Vector3)PokdengConfig.setaPos[lost.Seat.VirtualSeatId];
					if (IsSelfUid(lost.Uid) && !IsSelfBanker)
					{
						vector = PokdengConfig.SelfSeatPos;
					}
					HotFixAudioPlayer.Play("PokdengAudios/pd_game_over_pot_fly.ogg");
					Singleton<PokdengPotMgr>.Instance.MoveToTable(vector, extraChips);
					result = 1f;
				}
			}
			return result;
		}

		/// <summary>
		/// Sends the full size of each loss from the table to the banker, one move per loser.
		/// </summary>
		private float CollectLostPlayerChipsAnim(List<PokdengPlayer> lostList)
		{
			float result = 1f;
			if (lostList == null || lostList.Count == 0)
			{
				return result;
			}
			HotFixAudioPlayer.Play("PokdengAudios/pd_game_over_pot_fly.ogg");
			foreach (PokdengPlayer lost in lostList)
			{
				ulong num = (ulong)System.Math.Abs(lost.GetDeltaChips());
				Singleton<PokdengPotMgr>.Instance.MoveToBanker(num);
				result = 1f;
			}
			return result;
		}

		/// <summary>
		/// The banker puts each winner's delta on the table; MovePotToPlayerAnim later carries it
		/// to the seat.
		/// </summary>
		private float DeliverWinPlayerChipsAnim(List<PokdengPlayer> winList)
		{
			float result = 1f;
			if (winList == null || winList.Count == 0)
			{
				return result;
			}
			HotFixAudioPlayer.Play("PokdengAudios/pd_game_over_pot_fly.ogg");
			foreach (PokdengPlayer win in winList)
			{
				ulong num = (ulong)System.Math.Abs(win.GetDeltaChips());
				Singleton<PokdengPotMgr>.Instance.BankerMoveToTable(num);
				result = 1f;
			}
			return result;
		}

		/// <summary>
		/// Stops each countdown and turns over every listed player's cards; uids that are not at
		/// the table are skipped.
		/// </summary>
		private void ShowAllGamePlayerPoker(PokdengGameOverData gameOverData)
		{
			foreach (PokdengGameOverData.PlayerData player in gameOverData.playerList)
			{
				if (TryGetPlayer(player.uid, out var gamePlayer))
				{
					gamePlayer.StopCoutDown();
					gamePlayer.ShowAllHandPoker(player.handPoker);
				}
			}
		}

		private void OnNoticePreemptResult(object recvData)
		{
			PokdengNoticePreemptResultData pokdengNoticePreemptResultData = recvData as PokdengNoticePreemptResultData;
			CDebug.Log("switchBankerDat " + JsonMapper.ToJson(pokdengNoticePreemptResultData));
			// isLastDealer 1 means the same banker goes on, so only a new banker moves the seats.
			if (pokdengNoticePreemptResultData.isLastDealer == 0)
			{
				StartCoroutine(PlayOtherPlayerSwitchBankerAnim(pokdengNoticePreemptResultData));
			}
		}

		/// <summary>
		/// First the old banker leaves the bank: the local user goes back to a normal seat, or the
		/// banker seat's player plays a stand-up animation. Then the new banker takes over in one
		/// of three ways: the local user, another seated player who moves into the banker seat, or
		/// a system banker created from the login sysBanker data or from a blank record.
		/// </summary>
		private IEnumerator PlayOtherPlayerSwitchBankerAnim(PokdengNoticePreemptResultData switchBankerData)
		{
			if (IsSelfBanker && !IsSelfUid(switchBankerData.uid))
			{
				PlaySelfCancelBankerAnim();
				_curBankerSeatId = switchBankerData.dealerSeatId;
			}
			else
			{
				PokdengSeat bankerSeat = _seatMgr.GetBankerSeat();
				PokdengPlayer bankerPlayer = bankerSeat.Player;
				if (bankerPlayer != null)
				{
					bankerSeat.PlayStandUpAnim();
					if (bankerPlayer.Uid == PokdengConfig.SysBankerUid)
					{
						_dealerNode.SetActive(value: false);
					}
				}
				else
				{
					CDebug.Log("bankerPlayer is null");
				}
			}
			_curBankerSeatId = switchBankerData.dealerSeatId;
			if (IsSelfUid(switchBankerData.uid))
			{
				PlaySelfBeBankerAnim(_curBankerSeatId);
				yield return Yielders.GetWaitForSeconds(0.5f);
				_bankIcon.SetActive(value: true);
				ShowCancelBankerBtn();
			}
			else if (TryGetPlayer(switchBankerData.uid, out var tar) && switchBankerData.uid != PokdengConfig.SysBankerUid)
			{
				// The player's old display index is read before StandUp so the move animation
				// starts from the seat they left. The banker seat is then given index 9.
				int startVid = tar.Seat.VirtualSeatId;
				tar.StandUp();
				yield return Yielders.GetWaitForSeconds(0.5f);
				PokdengSeat bankerSeat = _seatMgr.GetBankerSeat();
				tar.Seat = bankerSeat;
				tar.Seat.Player = tar;
				tar.Seat.SetVirtualSeatId(9);
				bankerSeat.MoveBankerPosFromVid(startVid);
				yield return Yielders.GetWaitForSeconds(0.5f);
				_bankIcon.SetActive(value: true);
			}
			else
			{
				// When the login data has no sysBanker entry, a blank record is used. Its uid and
				// seat are set here and its hand is cleared so no cards are drawn.
				PokdengPlayerLoginData pokdengPlayerLoginData = _loginResponseData.sysBanker;
				if (pokdengPlayerLoginData == null)
				{
					pokdengPlayerLoginData = new PokdengPlayerLoginData();
				}
				pokdengPlayerLoginData.uid = PokdengConfig.SysBankerUid;
				pokdengPlayerLoginData.seatId = _curBankerSeatId;
				pokdengPlayerLoginData.handPoker = null;
				PokdengPlayer pokdengPlayer = CreateNewPlayer(pokdengPlayerLoginData);
				pokdengPlayer.Seat = _seatMgr.GetBankerSeat();
				pokdengPlayer.Seat.ShowSeatContent();
				_dealerNode.SetActive(value: true);
				_bankIcon.SetActive(value: true);
			}
		}

		private void PlaySelfBeBankerAnim(int bankerSeatId)
		{
			HotFixAudioPlayer.Play("PokdengAudios/pd_getBanker.ogg");
			SetSelfBankerSeat(needAnim: true);
		}

		/// <summary>
		/// Reads SelfSeatId before the seats rotate, so the rotation targets the seat the user
		/// held.
		/// </summary>
		private void PlaySelfCancelBankerAnim()
		{
			int seatId = SelfSeatId;
			PokdengSeat bankerSeat = _seatMgr.GetBankerSeat();
			bankerSeat.Show();
			_seatMgr.StartRotateSeat(seatId, PlayerSelf != null, null);
			PokdengSeat selfSeat = _seatMgr.GetSelfSeat();
			selfSeat.MoveToSelfPos();
			_preemptBankerMgr.HidePreemptBankerBtn();
		}

		/// <summary>
		/// The self seat moves to the banker position, over 0.5 s when animated or at once
		/// otherwise, and moves the reward tips when done. The self seat id and the banker seat id
		/// are both set to 254, so IsSelfBanker, which compares them, is true. The separate banker
		/// seat is hidden because the self seat now plays that role.
		/// </summary>
		private void SetSelfBankerSeat(bool needAnim)
		{
			PokdengSeat selfSeat = _seatMgr.GetSelfSeat();
			if (needAnim)
			{
				selfSeat.MoveToBankerPos(0.5f, delegate
				{
					SetRoomLuckyCardRewardTipsPos();
				});
			}
			else
			{
				selfSeat.MoveToBankerPos(0f, delegate
				{
					SetRoomLuckyCardRewardTipsPos();
				});
			}
			PlayerSelf.PlayerData.seatId = 254;
			_curBankerSeatId = 254;
			PokdengSeat bankerSeat = _seatMgr.GetBankerSeat();
			bankerSeat.Hide();
		}

		public PokdengPlayer GetPlayerByUid(uint uid)
		{
			if (TryGetPlayer(uid, out var player))
			{
				return player;
			}
			return null;
		}

		private void OnReceiveUserTableBroadcast(object agr)
		{
			RoomBroadcastUtil.ParseUserBroadcastMessage(agr);
		}

		/// <summary>
		/// Broadcasts for other tables are logged and dropped; only those whose tid matches the
		/// login table are parsed.
		/// </summary>
		private void OnReceiveSystemTableBroadcast(object agr)
		{
			RoomSysTableBroadcastData roomSysTableBroadcastData = agr as RoomSysTableBroadcastData;
			uint tid = _loginResponseData.tid;
			CDebug.Log(DebugType.Defalt, "[UIPokdeng OnReceiveSystemTableBroadcast] currentTid = {0} data = {1}", tid, JsonMapper.ToJson(roomSysTableBroadcastData));
			if (roomSysTableBroadcastData.tid == tid)
			{
				RoomBroadcastUtil.ParseSysBroadcastMessage(roomSysTableBroadcastData);
			}
		}

		/// <summary>
		/// The cover button closes whichever overlay opened it: the room menu and, if shown, the
		/// dealer magic panel.
		/// </summary>
		private void OnClickMenuCoverBtn()
		{
			_menuPanel.Hide();
			if (_dealerMagicPanel.IsShow)
			{
				_dealerMagicPanel.Hide();
			}
			_menuCoverBtn.gameObject.SetActive(value: false);
		}

		private void OnClickRoomMenuBtn()
		{
			HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
			_menuPanel.Show();
			_menuCoverBtn.gameObject.SetActive(value: true);
		}

		private void OnClickDealerBtn()
		{
			_menuCoverBtn.gameObject.SetActive(value: true);
			_dealerMagicPanel.Show();
		}

		/// <summary>
		/// Sending chips to the dealer needs a seat id, so a user who is not seated gets a tip
		/// instead of a request.
		/// </summary>
		private void OnHeartBtnClicked()
		{
			HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
			if (PlayerSelf == null)
			{
				CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.cannotSendDealerChips"), 2f);
				return;
			}
			CommonFuncInfo.ReqeustSendDealerChips(PlayerSelf.SeatId);
		}

		private void ShowCancelBankerBtn()
		{
			_preemptBankerMgr.ShowCancelBankerBtn();
		}

		private void ShowPreemptBankerBtn()
		{
			_preemptBankerMgr.ShowPreemptBankerBtn();
		}

		private void OnClickShopBtn()
		{
			PaymentOpenData paymentOpenData = new PaymentOpenData();
			paymentOpenData.openScene = "Pokdeng";
			CommonUIMgr.ShowPayment(paymentOpenData);
		}

		/// <summary>
		/// Only a resume does work. If the saved draw deadline has passed, the draw panel is
		/// hidden. Otherwise the wait restarts with the time that is left; for example, a deadline
		/// 4 seconds away restarts WaitToDrawCard(4), which shows a 3-second clock. The value is
		/// cast to byte.
		/// </summary>
		private void OnGamePauseEvent(bool isOnPause)
		{
			CDebug.Log("OnGamePauseEvent=======");
			if (isOnPause)
			{
				return;
			}
			int num = (int)(_drawCardTime - DateTimeUtils.GetTimeStamp());
			CDebug.Log("time================================" + num);
			if (num <= 0)
			{
				_drawCardPanel.Hide();
				return;
			}
			StopCoroutine(_onWaitDrawCard);
			_onWaitDrawCard = StartCoroutine(WaitToDrawCard((byte)num, _drawCardRound));
		}

		protected override void OnClose()
		{
			base.OnClose();
			MonoSingleton<AppManager>.Instance.RemoveGamePauseEvent(OnGamePauseEvent);
		}

		/// <summary>
		/// Tears down the pot manager, the activity buttons, the coroutines, chat and the draw
		/// panel, then drops the references. Slot and lucky-card task are destroyed only if they
		/// were created.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			Singleton<PokdengPotMgr>.Instance.Destroy();
			_giftPackBtn.Dispose();
			_luckyCardShopBtn.Dispose();
			_roomRankActiviyEnterBtn.Dispose();
			StopAllCoroutines();
			_chatMgr.Clear();
			_drawCardPanel.Dispose();
			_menuPanel = null;
			_controlPanel = null;
			_seatMgr = null;
			_preemptBankerMgr.OnDestroy();
			_preemptBankerMgr = null;
			_chatMgr = null;
			_giftPackBtn = null;
			_drawCardPanel = null;
			if (_slot != null) _slot.Destroy();
			if (_luckyCardRoomTask != null) _luckyCardRoomTask.Destroy();
		}

		/// <summary>
		/// The first reply creates the slot under the operate layer and opens it with 4; later
		/// replies update the existing slot. Both mark it seated when the user is at the table.
		/// </summary>
		private void OnRequestSlotInfoCallback(RoomSlotData data)
		{
			if (_slot != null)
			{
				_slot.OnRequestSlotInfoCallback(data);
				SetSlotIsSitDown(PlayerSelf != null);
			}
			else
			{
				_slot = new UIRoomSlot(_operateLayer);
				SetSlotIsSitDown(PlayerSelf != null);
				_slot.Open(4);
			}
		}

		private void SetSlotIsSitDown(bool isSit)
		{
			if (_slot != null)
			{
				_slot.IsSitDown = isSit;
			}
		}

		/// <summary>
		/// Places the lucky-card reward tips 60 units above the self seat, in seat-layer local
		/// space, then converts that point to world space.
		/// </summary>
		private void SetRoomLuckyCardRewardTipsPos()
		{
			RectTransform rectTransform = _seatMgr.GetSelfSeat().rectTransform;
			Vector2 position = _seatLayer.TransformPoint(new Vector2(rectTransform.localPosition.x, rectTransform.localPosition.y + 60f));
			if (_luckyCardRoomTask != null)
			{
				_luckyCardRoomTask.SetRewardTipsPos(position);
			}
		}

		private void RefreshLuckyCardTask()
		{
			if (_luckyCardRoomTask != null && _luckyCardRoomTask.IsOpened)
			{
				_luckyCardRoomTask.RefreshTask();
			}
		}

		private void ResetLuckyCardTask()
		{
			if (_luckyCardRoomTask != null && _luckyCardRoomTask.IsOpened)
			{
				_luckyCardRoomTask.ResetTask(null);
			}
		}

		/// <summary>
		/// The payload must be a bool, or the unbox throws. The shared icon is shown or hidden and,
		/// when shown, its sprite is set to the quit icon from the SpriteCache on it.
		/// </summary>
		private void UpdateAutoQuitIcon(object data = null)
		{
			bool autoQuitIconVisible = (bool)data;
			_autoOperateIcon.gameObject.SetActive(autoQuitIconVisible);
			if (autoQuitIconVisible)
			{
				SpriteCache component = _autoOperateIcon.GetComponent<SpriteCache>();
				_autoOperateIcon.sprite = component.Get("AutoQuitIcon");
			}
		}

		/// <summary>
		/// Same shared icon as the quit and stand versions; the last event received decides which
		/// sprite is shown.
		/// </summary>
		private void UpdateAutoSwitchIcon(object data = null)
		{
			bool autoQuitIconVisible = (bool)data;
			_autoOperateIcon.gameObject.SetActive(autoQuitIconVisible);
			if (autoQuitIconVisible)
			{
				SpriteCache component = _autoOperateIcon.GetComponent<SpriteCache>();
				_autoOperateIcon.sprite = component.Get("AutoSwitchIcon");
			}
		}

		private void UpdateAutoStandIcon(object data = null)
		{
			bool autoQuitIconVisible = (bool)data;
			_autoOperateIcon.gameObject.SetActive(autoQuitIconVisible);
			if (autoQuitIconVisible)
			{
				SpriteCache component = _autoOperateIcon.GetComponent<SpriteCache>();
				_autoOperateIcon.sprite = component.Get("AutoStandIcon");
			}
		}

		private void UpdateSelfVipLevel(object data)
		{
			if (PlayerSelf != null)
			{
				PlayerSelf.UpdateVipLevel(Global.user.vipLevel);
			}
		}

		/// <summary>
		/// Copies the global chip balance onto the local user's seat when the user is seated.
		/// </summary>
		private void UpdateSelfChips(object data)
		{
			if (PlayerSelf != null)
			{
				PlayerSelf.UpdateSeatChips((ulong)Global.user.chips);
			}
		}

		private void GetUserExtInfo(uint uid)
		{
			List<uint> list = new List<uint>();
			list.Add(uid);
			GetUserExtInfo(list);
		}

		/// <summary>
		/// Empty or null lists send no request. The reply can come after the window has closed, so
		/// it is applied only while IsOpened, and only to players still at the table. The keys are
		/// string uids parsed back to uint.
		/// </summary>
		private void GetUserExtInfo(List<uint> uids)
		{
			if (uids != null && uids.Count != 0)
			{
				RoomUserInfo.GetUserSeatInfo(uids, delegate (Dictionary<string, RoomUserInfoExt> datas)
				{
					if (IsOpened)
					{
						foreach (KeyValuePair<string, RoomUserInfoExt> item in datas)
						{
							uint uid = ValleZo.StringUtils.ToUint(item.Key);
							if (TryGetPlayer(uid, out var player))
							{
								player.UpdateVipLevel(item.Value.vipLevel);
							}
						}
					}
				});
			}
		}

		/// <summary>
		/// Hiding stops the dot animation through its handle; a null handle is ignored.
		/// </summary>
		private void ShowSysBankerThinking(bool isShow)
		{
			GameObject gameObject = _dealerNode.transform.Find("thinking").gameObject;
			gameObject.SetActive(isShow);
			if (isShow)
			{
				_onThinkCor = StartCoroutine(ShowSysThinkingAnim());
			}
			else
			{
				StopCoroutine(_onThinkCor);
			}
		}

		/// <summary>
		/// Lights one of three dots at a time, moving on every 0.5 s and wrapping from dot 3 back
		/// to dot 1, until the coroutine is stopped.
		/// </summary>
		private IEnumerator ShowSysThinkingAnim()
		{
			int index = 1;
			Transform think = _dealerNode.transform.Find("thinking");
			while (true)
			{
				if (index > 3)
				{
					index = 1;
				}
				for (int i = 1; i <= 3; i++)
				{
					GameObject gameObject = think.Find("dot" + i).gameObject;
					gameObject.SetActive(index == i);
				}
				index++;
				yield return Yielders.GetWaitForSeconds(0.5f);
			}
		}

		/// <summary>
		/// Sends a sit-down request for the empty seat given by the seat manager, or nothing when
		/// no seat is free.
		/// </summary>
		public void AutoSitDown()
		{
			PokdengSeat emptySeat = _seatMgr.GetEmptySeat();
			if (emptySeat != null)
			{
				PokdengSitDownReqData pokdengSitDownReqData = new PokdengSitDownReqData(emptySeat.SeatId);
				Singleton<PokdengSocket>.Instance.SendPacket("PokdengEvent.ReqSitDown", pokdengSitDownReqData);
			}
		}
	}
}
