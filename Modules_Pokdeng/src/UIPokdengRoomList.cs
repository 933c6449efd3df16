/*
 * Runs the full-screen Pokdeng room list. OnStart caches child nodes and wires the buttons. OnShow
 * syncs chips, requests room data and plays the entrance tweens. When room data arrives, ShowList
 * fills a reusable pool of RoomItem rows from RoomListInfo.GetRoomList, then chooses between a
 * scrolling layout and a centred layout. A row click checks the user's chips against that room's
 * buy-in range before raising "EventNames.EnterPokdeng" with a class id. Event handlers are kept
 * in a dictionary so that removal passes the same delegates that were added.
 */
using DG.Tweening;
using DummyWorld;
using Modules_Lobby;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class UIPokdengRoomList : UISingletonWindow<UIPokdengRoomList>
    {
        public override string Bundle
        {
            get { return "Modules_Pokdeng/PokdengTableList/UIPokdengRoomList"; }
        }

        public override WinType WinType
        {
            get { return WinType.Fullscreen; }
        }

        /// <summary>
        /// This is a pool of row wrappers that persists across shows. Rows beyond the current room
        /// count are hidden, not destroyed.
        /// </summary>
        List<RoomItem> _roomItems = new List<RoomItem>();
        /// <summary>
        /// Each key is stored with its handler delegate so RemoveEventListeners can pass the
        /// identical instance that AddListener received.
        /// </summary>
        Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>>();

        private GameObject _roomItemPrefab;
        private Transform _listParent;
        private Transform _topNode;
        private Transform _bottomNode;

        private Button _returnBtn;
        private Button _shopBtn;
        private Button _helpBtn;
        private Button _startBtn;
        private Button _userLuckyCardBtn;
        private Button _chipsBtn;

        private Text _goldValue;
        private Text _gemValue;
        private Text _focaValue;

        private CanvasGroup _topGroup;
        private Image _bg;

        private MiniLoading _miniLoading;

        private GridLayoutGroup _listContentLayout;
        private ScrollRect _scrollView;
        private TableListRankActivtyEnter _rankEnter;

        /// <summary>
        /// These are layout sizes in pixels used by ShowList. MAX_ITEM_GAP caps the spacing in the
        /// centred layout.
        /// </summary>
        private const float MAX_ITEM_GAP = 120;
        private const float ITEM_GAP = 27;
        private const float ITEM_WIDTH = 267;
        private const int LEFT_PADDING = 50;
        private const int RIGHT_PADDING = 50;

        protected override void OnStart()
        {
            base.OnStart();
            // Every lookup uses a fixed child path. If the prefab lacks one of these children,
            // Find returns null and the following GetComponent call throws.
            Transform content = transform.Find("content");
            _roomItemPrefab = content.Find("RoomItem").gameObject;
            _bg = content.Find("bg").GetComponent<Image>();
            _topNode = content.Find("topNode");
            _bottomNode = content.Find("bottomNode");
            _listParent = content.Find("list/Viewport/Content");

            _goldValue = _topNode.Find("goldNode/goldValue").GetComponent<Text>();
            _chipsBtn = _topNode.Find("goldNode").GetComponent<Button>();
            _gemValue = _topNode.Find("gemNode/gemValue").GetComponent<Text>();
            _userLuckyCardBtn = _topNode.Find("LuckyCardNode").GetComponent<Button>();
            _focaValue = _topNode.Find("LuckyCardNode/Text").GetComponent<Text>();
            _topGroup = _topNode.GetComponent<CanvasGroup>();

            _listContentLayout = _listParent.GetComponent<GridLayoutGroup>();
            _scrollView = content.Find("list").GetComponent<ScrollRect>();

            Transform miniLoading = content.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoading);

            _returnBtn = _topNode.Find("returnBtn").GetComponent<Button>();
            _shopBtn = _topNode.Find("shopBtn").GetComponent<Button>();
            _helpBtn = _topNode.Find("helpBtn").GetComponent<Button>();
            _startBtn = _bottomNode.Find("startBtn").GetComponent<Button>();

            _returnBtn.onClick.AddListener(OnClickReturnBtn);
            _shopBtn.onClick.AddListener(OnClickShopBtn);
            _helpBtn.onClick.AddListener(OnClickHelpBtn);
            _startBtn.onClick.AddListener(OnClickStartBtn);
            _chipsBtn.onClick.AddListener(OnClickShopBtn);
            _userLuckyCardBtn.onClick.AddListener(OnLuckCardClick);

            // This replaces the list created at field initialisation, so the pool starts empty
            // once the window is built.
            _roomItems = new List<RoomItem>();

            _rankEnter = new TableListRankActivtyEnter(content.Find("TableListRankActivtyEnter"), RankActivityType.Pokdeng);
        }

        protected override void OnShow()
        {
            base.OnShow();
            Global.CurrentTableListType = TableListType.Pokdeng;
            _userLuckyCardBtn.gameObject.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
            HotFixAudioPlayer.Instance.DownMusic(0.2f);
            EventCenter.Invoke("LobbyEventNames.EvtChangeBackgroundMusic", "PokdengAudios/pd_background_music2.ogg");
            // The loading indicator is scheduled with a half-second delay. Both callbacks passed
            // to RequestRoomInfos stop it, but only RespRoomInfo builds the list.
            _miniLoading.DelayShowLoading(0.5f);
            CommonFuncInfo.ReqeustSyncChips();
            // RespRoomInfo receives a flag saying whether the data came from cache. When it did,
            // ShowList skips the item animation.
            RoomListInfo.RequestRoomInfos(RespRoomInfo, () =>
            {
                _miniLoading.StopLoadingAnim();
            });

            // PlayShowAnim runs right after the request. It animates whatever rows are active at
            // that moment, which is why ShowList skips its own item animation for cached data.
            PlayShowAnim();
            OnUpdateUserInfo();

            if (_rankEnter != null)
            {
                _rankEnter.ShowGameRankEnter();
            }
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            _events.Add("LobbyEventNames.EvtUserChipsChange", OnUpdateUserInfo);
            _events.Add("LobbyEventNames.EvtUserLuckyCardChange", OnUpdateUserInfo);
            _events.Add("LobbyEventNames.EvtCloseRoomListWithEnterGamme", CloseWithEnterGame);
            foreach (var item in _events)
            {
                DummyWorld.EventCenter.AddListener(item.Key, item.Value);
            }
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            foreach (var item in _events)
            {
                DummyWorld.EventCenter.RemoveListener(item.Key, item.Value);
            }
        }

        /// <summary>
        /// This stops the indicator before laying out the rows, so it does not remain over a filled
        /// list.
        /// </summary>
        private void RespRoomInfo(bool isCache)
        {
            _miniLoading.StopLoadingAnim();
            ShowList(isCache);
        }

        /// <summary>
        /// Rows are reused by index and new ones are instantiated only when the room count exceeds
        /// the pool. Extra rows are hidden, so three rooms shown after five leaves rows 3 and 4
        /// inactive.
        /// </summary>
        private void ShowList(bool isCache)
        {
            List<RoomInfoData> classConfig = RoomListInfo.GetRoomList();
            for (int i = 0; i < classConfig.Count; i++)
            {
                RoomItem roomItem;
                if (i < _roomItems.Count)
                {
                    roomItem = _roomItems[i];
                }
                else
                {
                    var go = GameObject.Instantiate(_roomItemPrefab);
                    go.transform.SetParent(_listParent, false);
                    go.transform.localScale = Vector3.one;
                    roomItem = new RoomItem(go.transform);
                    _roomItems.Add(roomItem);
                }

                roomItem.Show(classConfig[i], OnClickRommItem);
            }

            for (int i = classConfig.Count; i < _roomItems.Count; i++)
            {
                _roomItems[i].Hide();
            }

            // The default width is the 1280-pixel design width scaled to the current resolution.
            // The scrolling branch replaces it.
            var rectWidth = 1280 * DummyWorld.Utils.GetResolutionScale();
            var showCount = 4;
            // Screen.width and Screen.height are ints, so this is integer division. 2340/1080
            // gives 2 and shows five rows, while 1920/1080 gives 1 and falls through to the pad
            // check.
            if (Screen.width / Screen.height >= 2)
                showCount = 5;
            else if (CommonUtils.IsPad())
                showCount = 3;
            // When rooms exceed the visible count, the content width is the exact sum of items,
            // gaps and padding, and scrolling is enabled. Six rooms give 6*267 + 27*5 + 50 + 50 =
            // 1837.
            if (classConfig.Count > showCount)
            {
                _listContentLayout.spacing = new Vector2(ITEM_GAP, 0);
                _listContentLayout.padding.left = LEFT_PADDING;
                _listContentLayout.padding.right = RIGHT_PADDING;
                rectWidth = classConfig.Count * ITEM_WIDTH + ITEM_GAP * (classConfig.Count - 1) + LEFT_PADDING + RIGHT_PADDING;
                _listContentLayout.childAlignment = TextAnchor.MiddleLeft;
                _scrollView.enabled = true;
            }
            else
            {
                // Free width is split into count+1 equal slots, one between each pair of items
                // plus one at each edge. The divisor is at least 1, so zero rooms do not divide by
                // zero. Example: width 1280 and 3 rooms give (1280-801)/4 = 119.75, padding
                // (int)119.75+20 = 139 per side, and a gap of 99.75.
                var pad = (rectWidth - classConfig.Count * ITEM_WIDTH) / (classConfig.Count - 1 + 2);
                _listContentLayout.padding.left = (int)pad + 20;
                _listContentLayout.padding.right = (int)pad + 20;

                // The 20 pixels added to each edge are taken back from the gap, and the gap is
                // then capped at 120 pixels.
                var gap = (pad - 20) > MAX_ITEM_GAP ? MAX_ITEM_GAP : pad - 20;
                _listContentLayout.spacing = new Vector2(gap, 0);
                _listContentLayout.childAlignment = TextAnchor.MiddleCenter;
                _scrollView.enabled = false;
            }
            // Only the width is set. Height 0 in sizeDelta leaves the height to the anchors.
            _listParent.GetComponent<RectTransform>().sizeDelta = new Vector2(rectWidth, 0);

            if (isCache)
                return;
            PlayShowListItemAnim();
        }

        private void PlayShowAnim()
        {
            // The background starts fully transparent and fades in. The top bar slides down from
            // 150 and the bottom bar slides up from -120, both over 0.2 seconds.
            _bg.color = new Color32(255, 255, 255, 0);
            _bg.DOFade(1, 0.2f);
            _topGroup.alpha = 1;
            var rectTransform = _topNode.GetComponent<RectTransform>();
            rectTransform.AnchoredPositionY(150);
            rectTransform.DOAnchorPosY(0, 0.2f).SetEase(Ease.OutCirc);
            var bottomRectTransform = _bottomNode.GetComponent<RectTransform>();
            bottomRectTransform.AnchoredPositionY(-120f);
            bottomRectTransform.DOAnchorPosY(0, 0.2f).SetEase(Ease.OutCirc);
            PlayShowListItemAnim();
        }

        /// <summary>
        /// Only active rows are animated, and showIndex counts only those, so hidden rows leave no
        /// gaps in the stagger. The third visible row starts after 0.1 + 0.05*2 = 0.2 seconds. Each
        /// row needs a CanvasGroup, because GetComponent returns null otherwise and the alpha
        /// assignment throws.
        /// </summary>
        private void PlayShowListItemAnim()
        {
            var showIndex = 0;
            for (int i = 0; i < _roomItems.Count; ++i)
            {
                if (_roomItems[i].IsShow())
                {
                    var delay = 0.05f * showIndex + 0.1f;
                    var duration = 0.3f;
                    var group = _roomItems[i].gameObject.GetComponent<CanvasGroup>();
                    var transform = _roomItems[i].gameObject.GetComponent<RectTransform>();
                    group.alpha = 0;
                    group.DOFade(1, duration).SetDelay(delay);
                    transform.localScale = Vector3.one * 0.5f;
                    transform.DOScale(1, duration).SetEase(Ease.OutBack).SetDelay(delay);
                    ++showIndex;
                }
            }
        }

        private void OnClickRommItem(uint classId)
        {
            Debug.Log("classId=" + classId);
            HotFixAudioPlayer.Play("CommonAudios/game_entrance_btn_click.mp3");
            // The chosen class id is sent as the event payload. Entering the game is left to
            // whatever listens for this event.
            EventCenter.Invoke("EventNames.EnterPokdeng", classId);
        }

        /// <summary>
        /// The window does not close here. WaitLobbyOpen, run on CoroutineProxy rather than this
        /// window, closes it only once CheckLobbyIsOpened reports true.
        /// </summary>
        private void OnClickReturnBtn()
        {
            _miniLoading.StopLoadingAnim();
            HotFixAudioPlayer.Instance.UpMusic(1f);
            EventCenter.Invoke("LobbyEventNames.EvtChangeBackgroundMusic", "CommonAudios/lobby_bgm.mp3");
            EventCenter.Invoke("CommonUIEvent.OnTableListClose", TableListType.Pokdeng);
            CoroutineProxy.Start(WaitLobbyOpen());
        }

        IEnumerator WaitLobbyOpen()
        {
            yield return new WaitUntil(() => Modules_Lobby.CommonUIMgr.CheckLobbyIsOpened());
            Close();
        }
        
        /// <summary>
        /// Both the shop button and the chips node open payment through this method, tagged with
        /// "PokdengTableList" as the opening scene.
        /// </summary>
        private void OnClickShopBtn()
        {
            Modules_Lobby.HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            PaymentOpenData _openInfo = new PaymentOpenData();
            _openInfo.openScene = "PokdengTableList";
            CommonUIMgr.ShowPayment(_openInfo);
        }
        
        private void OnLuckCardClick()
        {
            Modules_Lobby.HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            DummyWorld.EventCenter.Invoke("CommonUIEvent.OnLuckCard", null);
        }

        private void OnClickHelpBtn()
        {
            Modules_Lobby.HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UISingletonWindow<UIPokdengManual>.Instance.Open();
        }

        private void OnClickStartBtn()
        {
            Modules_Lobby.HotFixAudioPlayer.Play("CommonAudios/game_entrance_btn_click.mp3");
            // Unlike a row click, this raises the enter event with null instead of a class id.
            EventCenter.Invoke("EventNames.EnterPokdeng", null);
        }

        /// <summary>
        /// The parameter is optional, so the same method serves as an event handler and as a direct
        /// call from OnShow. The argument is never read.
        /// </summary>
        private void OnUpdateUserInfo(object agr = null)
        {
            _goldValue.text = Modules_Lobby.NumUtils.ToBigInt(Modules_Lobby.Global.user.chips, 2);
            _gemValue.text = Modules_Lobby.Global.user.gem.FormatToThousands();
			_focaValue.text = Modules_Lobby.Global.user.foca.FormatThousands();
        }

        private void CloseWithEnterGame(object data)
        {
            // Handling this while closed would call Close on a window that is not open, so the
            // event is ignored then.
            if (!IsOpened)
                return;

            Close();
        }

        protected override void OnClose()
        {
            base.OnClose();
            // This undoes the table-list type set in OnShow and cancels any pending table list
            // request.
            Global.CurrentTableListType = TableListType.None;
            EventCenter.Invoke("LobbyEventNames.EvtOnLobbyWindowClose", null);
            TableListInfo.CancelTableListReq();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_rankEnter != null)
            {
                // The rank entry is released only when the window is destroyed, not when it is
                // closed, because it is created once in OnStart.
                _rankEnter.Dispose();
            }
        }
        /// <summary>
        /// Wraps one instantiated row prefab. Show rebinds it to new room data, so the wrapper is
        /// reused rather than rebuilt.
        /// </summary>
        private class RoomItem
        {
            public Transform transform;
            public GameObject gameObject;
            Image _roomItemBg;
            Image _roomName;
            Image _icon;
            Text _buyinRange;
            Text _onlineCount;
            Button _itemBtn;
            SkeletonGraphic _lightAnim;
            GameObject _recommond;

            ObjectCache _objectCache;

            RoomInfoData _data;
            System.Action<uint> _onClickCallback;

            public RoomItem(Transform tr)
            {
                transform = tr;
                gameObject = tr.gameObject;
                _roomItemBg = transform.Find("bg").GetComponent<Image>();
                _roomName = transform.Find("roomName").GetComponent<Image>();
                _icon = transform.Find("icon").GetComponent<Image>();
                _buyinRange = transform.Find("buyinNode/buyinRange").GetComponent<Text>();
                _onlineCount = transform.Find("online/onlineCount").GetComponent<Text>();
                _itemBtn = transform.GetComponent<Button>();
                _lightAnim = transform.Find("lightAnim").GetComponent<SkeletonGraphic>();
                _recommond = transform.Find("recommond").gameObject;
                _objectCache = transform.GetComponent<ObjectCache>();
                // The click listener is added once here. Show only swaps _data and the callback,
                // so reusing a row never stacks listeners.
                _itemBtn.onClick.AddListener(OnClickItem);
            }

            public void Show(RoomInfoData data, System.Action<uint> onClickCallback)
            {
                _data = data;
                _onClickCallback = onClickCallback;
                gameObject.SetActive(true);
                // Sprite names are built from the room's color field. The icon name has no
                // underscore before the color, unlike the other two.
                _roomItemBg.sprite = _objectCache.GetSprite("pd_room_level_" + _data.color);
                _roomName.sprite = _objectCache.GetSprite("pd_roomName_" + _data.color);
                _icon.sprite = _objectCache.GetSprite("pd_room_list_icon" + _data.color);
                _roomName.SetNativeSize();

                // A maxBuyin of 0 means no upper limit, shown as "+∞".
                var maxBuyin = "+∞";
                if (_data.maxBuyin != 0)
                {
                    maxBuyin = _data.maxBuyin.FormatBigInt();
                }
                _buyinRange.text = DummyWorld.StringUtils.Format("{0} - {1}", _data.minBuyin.FormatBigInt(), maxBuyin);
                _onlineCount.text = DummyWorld.StringUtils.ToString(data.online, "");
                var suggestClassId = RoomListInfo.GetSuggestClassId();
                // The highlight animation and the recommend badge appear only on the row whose
                // classId equals the suggested class.
                _lightAnim.gameObject.SetActive(suggestClassId == data.classId);
                _recommond.SetActive(suggestClassId == data.classId);
            }

            public void Hide()
            {
                gameObject.SetActive(false);
            }

            void OnClickItem()
            {
                // The over-limit check runs first. With min 1000, max 50000 and 60000 chips, a
                // dialog appears and confirming enters the suggested class, not this one. With 500
                // chips, charge tips show and nothing is entered. A maxBuyin of 0 skips the upper
                // check.
                if (_data.maxBuyin > 0 && Global.user.chips > _data.maxBuyin)
                {
                    CommonUIMgr.ShowDialogNormal(Language.GetText("Pokdeng.tableLimit", true), () =>
                    {
                        _onClickCallback?.Invoke(RoomListInfo.GetSuggestClassId());
                    });
                }
                else if (Global.user.chips < _data.minBuyin)
                {
                    BankruptInfo.ShowGoChargeTips();
                    return;
                }
                else
                    _onClickCallback?.Invoke(_data.classId);
            }

            public bool IsShow()
            {
                // activeSelf reports the row's own flag, so a row counts as shown even while a
                // parent is inactive.
                return gameObject != null && gameObject.activeSelf;
            }
        }
    }
}
