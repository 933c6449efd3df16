/*
 * Shows a lobby list of Dummy tables along with the user's chips, gems and lucky cards. OnShow
 * starts a loading animation, hides the play-now button and requests the table list. The success
 * callback parses the "info" array and an optional suggested class id. CreateListItem then grows
 * or shrinks the reused item views to match the data, binds each one, and lays the row out either
 * centred without scrolling or left-aligned and scrollable. Lobby events registered through
 * _events refresh the currency labels or close the window when a game is entered. Returning to the
 * lobby waits until the lobby is open before closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using LitJson;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Dummy {
    internal class UIDummyTableList : UISingletonWindow<UIDummyTableList> {

        private Transform _topNode;
        private Text _chipsLabel;
        private Text _gemLabel;
        private Text _focaLabel;
        private Button _userChipsBtn;
        private Button _userGemBtn;
        private Button _userLuckyCardBtn;
        private Button _returnBtn;
        private Button _paymentBtn;
        private Button _playNowBtn;
        
        private Transform _tableListScrollCantenr;
        private GameObject _tableItemPrefab;
        private ScrollRect _scrollView;
        private GridLayoutGroup _listContentLayout;
        
        private MiniLoading _miniLoading;
        private TableListRankActivtyEnter _rankEnter;
        
        /// <summary>
        /// Reset to -1 on each response and passed to every item's BindData. It holds a server
        /// value only when the response carries a non-empty "suggestClassId".
        /// </summary>
        private int _suggestClassId = 0;

        private List<DummyTableListItemData> _tableListData;
        /// <summary>
        /// Maps event names to handlers. AddEventListeners registers these pairs and
        /// RemoveEventListeners removes the same delegate instances, so removal matches what was
        /// added.
        /// </summary>
        private Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>>();
        /// <summary>
        /// Item views reused across responses; after CreateListItem, view i shows _tableListData[i]
        /// and the count equals the data count.
        /// </summary>
        private List<DummyTableListItem> _listItem;

        /// <summary>
        /// Layout sizes in UI units. ITEM_GAP and the paddings are used in scroll mode;
        /// MAX_ITEM_GAP caps the spacing in centred mode.
        /// </summary>
        private const float MAX_ITEM_GAP = 120.0f;
        private const float ITEM_GAP = 27f;
        private const float ITEM_WIDTH = 273.0f;
        private const float ITEM_HEIGHT = 443f;
        private const int LEFT_PADDING = 32;
        private const int RIGHT_PADDING = 32;
        
        
        public override string Bundle => WindowConfig.UIDummyTableList;
        public override WinType WinType => WinType.PopUp;
        protected override void OnStart() {

            base.OnStart();
            
            CDebug.Log(DebugType.DEV,"[UIDummyTableList OnStart]");

            isPlayCloseAudio = false;
            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
            _topNode = transform.Find("TopNode");

            _userChipsBtn = _topNode.Find("ChipNode").GetComponent<Button>();
            _userGemBtn = _topNode.Find("GemNode").GetComponent<Button>();
            _userLuckyCardBtn = _topNode.Find("LuckyCardNode").GetComponent<Button>();
            
            _chipsLabel = _topNode.Find("ChipNode/Text").GetComponent<Text>();
            _gemLabel = _topNode.Find("GemNode/Text").GetComponent<Text>();
            _focaLabel = _topNode.Find("LuckyCardNode/Text").GetComponent<Text>();
            _returnBtn = _topNode.Find("ReturnBtn").GetComponent<Button>();
            _paymentBtn = _topNode.Find("PaymentBtn").GetComponent<Button>();
            _playNowBtn = transform.Find("PlayNowBtn").GetComponent<Button>();
            _scrollView = transform.Find("table_list_item_scroll").GetComponent<ScrollRect>();
            _tableListScrollCantenr = transform.Find("table_list_item_scroll/Viewport/Content");
            _listContentLayout = _tableListScrollCantenr.GetComponent<GridLayoutGroup>();
            _rankEnter = new TableListRankActivtyEnter(transform.Find("TableListRankActivtyEnter"),RankActivityType.Dummy);
            // Hidden template inside the window; CreateListItem clones it for each extra table and
            // activates the clone.
            _tableItemPrefab = transform.Find("DummyTableListItem").gameObject;
            _returnBtn.onClick.AddListener(OnReturnClick);
            
            _paymentBtn.onClick.AddListener(OnPaymentClick);
            _playNowBtn.onClick.AddListener(OnPlayNowClcik);
            _userChipsBtn.onClick.AddListener(OnPaymentClick);
            _userGemBtn.onClick.AddListener(OnPaymentClick);
            _userLuckyCardBtn.onClick.AddListener(OnLuckCardBtnClick);
            _listItem = new List<DummyTableListItem>();
        }
        
        protected override void AddEventListeners() {
            base.AddEventListeners();
            _events.Add("LobbyEventNames.EvtUserChipsChange", OnUpdateUserInfo);
            _events.Add("LobbyEventNames.EvtUserLuckyCardChange", OnUpdateUserInfo);
            _events.Add("LobbyEventNames.EvtCloseRoomListWithEnterGamme", CloseWithEnterGame);
            foreach (var ev in _events) {
                DummyWorld.EventCenter.AddListener(ev.Key, ev.Value);
            }
        }

        protected override void RemoveEventListeners() {
            base.RemoveEventListeners();
            foreach (var ev in _events) {
                DummyWorld.EventCenter.RemoveListener(ev.Key, ev.Value);
            }
        }

        protected override void OnShow() {
            
            base.OnShow();
            // Marks this list as current; OnClose sets it back to None.
            Global.CurrentTableListType = TableListType.Dummy;
            HotFixAudioPlayer.Instance.DownMusic(0.5f);
            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtChangeBackgroundMusic", "DummyAudios/dummy_bg.ogg");
            CommonFuncInfo.ReqeustSyncChips();
            CDebug.Log(DebugType.DEV,"[UIDummyTableList OnShow]");
            _miniLoading.PlayLoadingAnim();
            
            // Stays hidden until the table list arrives; the success callback turns it back on.
            _playNowBtn.gameObject.SetActive(false);
            _userLuckyCardBtn.gameObject.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());
            // The callback's isCache flag decides in CreateListItem whether the entry animation
            // plays.
            TableListInfo.RequestDummyTableList(OnRequestTableListSucceCallback, null);
            // Fills the labels at once instead of waiting for a chips or lucky card change event.
            OnUpdateUserInfo();
            if (_rankEnter != null) {
                _rankEnter.ShowGameRankEnter();
            }
        }

        private void OnRequestTableListSucceCallback(JsonData agr,bool isCache) {
            
            _miniLoading.StopLoadingAnim();
            _playNowBtn.gameObject.SetActive(true);
            // The "info" node is turned back into JSON text and parsed again as a typed list.
            _tableListData = JsonMapper.ToObject<List<DummyTableListItemData>>(agr["info"].ToString(""));
            // Reset on every response so a suggestion from an earlier response does not carry over
            // when the key is missing or empty.
            _suggestClassId = -1;
            if (!string.IsNullOrEmpty(agr.GetString("suggestClassId",""))) {
                CDebug.Log(DebugType.DEV,"[UIDummyTableList OnRequestTableListSucceCallback] suggestClassId != null");
                _suggestClassId = agr["suggestClassId"].ToInt();
            }
            CDebug.Log(DebugType.DEV,"[UIDummyTableList OnRequestTableListSucceCallback] _tableListData.count = {0} _suggestClassId = {1}",_tableListData.Count,_suggestClassId);
            CreateListItem(isCache);
        }
 
        private void CreateListItem(bool isCache) {
            
            // Pool sync. With 3 views and 5 entries, 2 views are created; with 6 views and 4
            // entries, indexes 5 and then 4 are destroyed from the end.
            if (_listItem.Count < _tableListData.Count) {
                
                for (int i = _listItem.Count; i < _tableListData.Count; i++) {
                    GameObject newListItem = GameObject.Instantiate(_tableItemPrefab);
                    newListItem.SetActive(true);
                    var tableItem = new DummyTableListItem(newListItem.transform);
                    // Passing false keeps the clone's local layout values so the GridLayoutGroup
                    // can position it inside the content.
                    tableItem.transform.SetParent(_tableListScrollCantenr,false);
                    tableItem.Init();
                    _listItem.Add(tableItem);
                    
                }
            } else if (_listItem.Count > _tableListData.Count){
                    
                for (int i = _listItem.Count - 1; i >= _tableListData.Count; i--) {
                    GameObject.Destroy(_listItem[i].gameObject);
                    _listItem.RemoveAt(i);
                }
            }
            

            for (int i = 0; i < _tableListData.Count; i++) {
                
                if (_listItem.Count > i && _listItem[i] != null) {
                    _listItem[i].BindData(_tableListData[i],i,_suggestClassId);
                }
            }
            
            // Default content width is a 1280-unit design width times the resolution scale.
            // Centred mode keeps it; scroll mode replaces it with the summed item widths.
            float newContentWidth = 1280 * Utils.GetResolutionScale();
            int itemCountOfScreen = 4;
         
            // Integer division truncates the aspect ratio. 2400/1080 gives 2, so 5 items fit;
            // 1920/1080 gives 1, so 4 fit, or 3 on a pad.
            if (Screen.width / Screen.height >= 2) {
                itemCountOfScreen = 5;
            } else if(CommonUtils.IsPad()) {
                itemCountOfScreen = 3;
            }
            
            // More tables than fit on screen: left-aligned, fixed gaps and scrolling enabled.
            if (_tableListData.Count > itemCountOfScreen) {
                _listContentLayout.spacing = new Vector2(ITEM_GAP,0);
                _listContentLayout.padding.left = LEFT_PADDING;
                _listContentLayout.padding.right = RIGHT_PADDING;
                // Example with 6 tables: 6*273 + 27*5 + 32 + 32 = 1837 units wide.
                newContentWidth = _tableListData.Count * ITEM_WIDTH + ITEM_GAP * (_tableListData.Count - 1) + LEFT_PADDING + RIGHT_PADDING;
                _listContentLayout.childAlignment = TextAnchor.MiddleLeft;
                _scrollView.enabled = true;
            } else {
                // Leftover width is split into count+1 gaps: the gaps between items plus both
                // ends. With width 1280 and 4 tables, (1280 - 1092) / 5 = 37.6.
                float centerGap = (newContentWidth - _tableListData.Count * ITEM_WIDTH)/(_tableListData.Count - 1 + 2);
                // Continuing the 4-table example, (int)37.6 + 20 gives 57 units of padding on each
                // side.
                _listContentLayout.padding.left = (int)centerGap + 20;
                _listContentLayout.padding.right = (int)centerGap + 20;
                // The inner spacing is the gap minus 20, so 17.6 in the 4-table example. It is
                // capped at 120 so a single table or a few tables do not spread too far apart.
                float spacing = centerGap - 20 > MAX_ITEM_GAP ? MAX_ITEM_GAP : centerGap - 20;
                _listContentLayout.spacing = new Vector2(spacing,0);
                _listContentLayout.childAlignment = TextAnchor.MiddleCenter;
                _scrollView.enabled = false;
            }
            
            // Only the width is set; the height delta stays 0.
            _tableListScrollCantenr.GetComponent<RectTransform>().sizeDelta = new Vector2(newContentWidth,0);

            // Cached results are laid out silently, without the entry animation.
            if (isCache) {
                return;
            }
            PlayShowListItemAnim();
        }

        private void PlayShowListItemAnim() {
            for (int i = 0; i < _listItem.Count; i++) {
                // Staggered start: item 0 begins at 0.1 s and item 3 at 0.25 s. Each item fades
                // from 0 and scales from 0.5 to 1 over 0.3 s with an overshoot ease.
                float delay = 0.05f * i + 0.1f;
                float duration = 0.3f;
                var group = _listItem[i].gameObject.GetComponent<CanvasGroup>();
                var trans = _listItem[i].gameObject.GetComponent<Transform>();
                // Items without a CanvasGroup are left as they are and shown without animation.
                if (group == null || trans == null) {
                    continue;
                }
                group.alpha = 0;
                group.DOFade(1, duration).SetDelay(delay);
                trans.localScale = Vector3.one * 0.5f;
                trans.DOScale(1, duration).SetEase(Ease.OutBack).SetDelay(delay);
            }
            
        }

        private void OnReturnClick() {
            HotFixAudioPlayer.Instance.UpMusic(1f);
            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtChangeBackgroundMusic","CommonAudios/lobby_bgm.mp3");
            DummyWorld.EventCenter.Invoke("CommonUIEvent.OnTableListClose",TableListType.Dummy);
            // The wait runs through CoroutineProxy, and Close happens only once CommonUIMgr
            // reports that the lobby is open.
            CoroutineProxy.Start(WaitLobbyOpen());
        }

        IEnumerator WaitLobbyOpen() {
            yield return new WaitUntil(() => CommonUIMgr.CheckLobbyIsOpened());
            Close();
        }

        private void OnPaymentClick() {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            DummyWorld.EventCenter.Invoke("CommonUIEvent.OpenPayment",new PaymentOpenData() {openScene = "DummyTableList"});
        }

        private void OnLuckCardBtnClick() {
            HotFixAudioPlayer.Play("CommonAudios/lobby_btn_click.ogg");
            DummyWorld.EventCenter.Invoke("CommonUIEvent.OnLuckCard",null);
        }

        private void OnPlayNowClcik() {
            HotFixAudioPlayer.Play("CommonAudios/game_entrance_btn_click.mp3");
            DummyWorld.EventCenter.Invoke("EventNames.EnterDummy",null);
        }

        /// <summary>
        /// The argument defaults to null so the method works both as an event handler and as a
        /// direct call from OnShow.
        /// </summary>
        private void OnUpdateUserInfo(object agr = null) {
            _chipsLabel.text = Global.user.chips.ToBigInt(2);
            _gemLabel.text = Global.user.gem.FormatToThousands();
            _focaLabel.text = Global.user.foca.FormatThousands();
        }
        
        private void CloseWithEnterGame(object data) {
            // The enter-game event can arrive while this list is not open; the window is then left
            // alone.
            if (!IsOpened) {
                return;
            }
            Close();
        }

        protected override void OnClose() {
            base.OnClose();
            _miniLoading.StopLoadingAnim();
            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtOnLobbyWindowClose",null);
            Global.CurrentTableListType = TableListType.None;
            // Cancels any pending table list request once the list is closed.
            TableListInfo.CancelTableListReq();
        }
        
        protected override void OnDestroy() {
            base.OnDestroy();
            // _rankEnter is created in OnStart; it is disposed here, not on close, because the
            // window can be shown again.
            if (_rankEnter != null) {
                _rankEnter.Dispose();
            }
        }
    }
}
