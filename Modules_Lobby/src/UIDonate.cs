/*
 * Runs the donation home window: a search tab and a record tab, each backed by a list view panel,
 * plus a top bar with the user's chips, gems and lucky-card balance and a world chat button with a
 * red dot. OnStart finds every child by path and wires the toggles, so the prefab hierarchy must
 * match those paths. The two tab toggles drive OnTabChange, which opens or closes the panel stored
 * in _panels under the same ViewType. Event-center callbacks kept in _events update the balances
 * and red dots while the window listens. OnShow refreshes them once and reselects the search tab,
 * and OnClose and OnDestroy tear the panels down.
 */
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using DummyWorld.Utility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 捐赠首页
    /// </summary>
    class UIDonate : UISingletonWindow<UIDonate>
    {
        /// <summary>
        /// Keys for _panels; each value also names the tab whose toggle routes it to OnTabChange.
        /// </summary>
        enum ViewType
        {
            Search = 1,
            Record = 2
        }

        public override string Bundle => "Modules_Lobby/DonateModule/DonatePrefab/UIDonate";
        /// <summary>
        /// UI类型
        /// </summary>
        public override WinType WinType => WinType.UIWindow;

        /// <summary>
        /// Filled only in BindUI, so it is null until OnStart has run; OnTabChange, OnClose and
        /// OnDestroy all read it.
        /// </summary>
        private Dictionary<ViewType, UIPanel> _panels;
        // 监听事件
        private Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>>();
        // 搜索按钮
        private DonateTabButton _searchTabBtn;
        // 记录按钮
        private DonateTabButton _recordTabBtn;

        // 搜索容器
        private DonateSearchListView _donateSearchListView;
        //记录容器
        private DonateRecordListView _donateRecordListView;

        // 金币
        private Text _chipText;
        // 钻石
        private Text _gemText;
        // 福卡
        private Text _focaText;
        // 福卡按钮
        private Button _userLuckyCardBtn;

        // 世界聊天
        private Button _woldChatBtn;
        // 世界聊天红点
        private GameObject _chatRedDot;
        protected override void OnStart()
        {
            BindUI();
        }

        private void BindUI()
        {
            // 搜索
            var tabSearch = transform.Find("Tab/TabDonate").gameObject;
            _searchTabBtn = new DonateTabButton(tabSearch);
            // 记录
            var tabRecord = transform.Find("Tab/TabRecord").gameObject;
            _recordTabBtn = new DonateTabButton(tabRecord);

            Toggle tabSearchTb = tabSearch.GetComponent<Toggle>();
            // Both directions are routed: turning on opens this tab's panel and turning off closes
            // it, so switching tabs closes the panel that is left behind.
            tabSearchTb.onValueChanged.AddListener((bool isOn) =>
            {
                OnTabChange(isOn, ViewType.Search);
            });
            Toggle tabRecordTb = tabRecord.GetComponent<Toggle>();
            tabRecordTb.onValueChanged.AddListener((bool isOn) =>
            {
                OnTabChange(isOn, ViewType.Record);

            });
            // Pointer-down only plays the click sound; the panel switch comes from the toggle
            // listeners above.
            tabSearchTb.GetComponent<EventListener>().mOnPointerDownHandler = OnTabClick;
            tabRecordTb.GetComponent<EventListener>().mOnPointerDownHandler = OnTabClick;

            _panels = new Dictionary<ViewType, UIPanel>();

            GameObject searchListGo = transform.Find("ListView/SearchListView").gameObject;
            _donateSearchListView = new DonateSearchListView(searchListGo);
            // Panels start hidden; which one shows is decided when OnShow selects the search tab.
            searchListGo.SetActive(false);
            _panels.Add(ViewType.Search, _donateSearchListView);

            GameObject recordListGo = transform.Find("ListView/RecordListView").gameObject;
            _donateRecordListView = new DonateRecordListView(recordListGo);
            recordListGo.SetActive(false);
            _panels.Add(ViewType.Record, _donateRecordListView);

            //关闭按钮
            Button closeButton = transform.Find("Top/CloseButton").GetComponent<Button>();
            closeButton.onClick.AddListener(OnCloseBtnClick);

            // 金币
            _chipText = transform.Find("Top/ChipNode/Text").GetComponent<Text>();
            // 金币金库
            _chipsValueNode = transform.Find("Top/ChipNode");

            // 钻石
            _gemText = transform.Find("Top/GemNode/Text").GetComponent<Text>();

            // 福卡金库
            _focaText = transform.Find("Top/luckCardNode/Text").GetComponent<Text>();
            // Kept so OnShow can hide the whole lucky-card node when LobbyMgr reports the feature
            // as off.
            _userLuckyCardBtn = transform.Find("Top/luckCardNode").GetComponent<Button>();
            //聊天
            _woldChatBtn = transform.Find("woldChatBtn").GetComponent<Button>();
            _woldChatBtn.onClick.AddListener(OnClickChatBtn);
            _chatRedDot = transform.Find("woldChatBtn/RedDot").gameObject;
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();

            //增加的监听  
            _events.Add("LobbyEventNames.EvtUserChipsChange", ResetTopTreasure);
            // Chip and lucky-card changes share one handler, which rewrites all three balances.
            _events.Add("LobbyEventNames.EvtUserLuckyCardChange", ResetTopTreasure);
            _events.Add("LobbyEventNames.EvtRefreshLobbyRedDots", RefreshRedDot);
            //增加监听
            foreach (var item in _events)
            {
                // The same delegate instances stay in _events, so RemoveEventListeners passes
                // identical key and handler pairs to RemoveListener.
                EventCenter.AddListener(item.Key, item.Value);
            }
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();

            foreach (var item in _events)
            {
                EventCenter.RemoveListener(item.Key, item.Value);
            }
        }

        private void RefreshRedDot(object data = null)
        {
            // The record tab's dot follows the "trade" red-dot value and the chat button's dot
            // follows the "chat" value.
            _recordTabBtn.ShowRedDot(LobbyMgr.Instance.GetLobbyRedDotValue("trade"));
            _chatRedDot.SetActive(LobbyMgr.Instance.GetLobbyRedDotValue("chat"));
        }
        protected override void OnShow()
        {
            base.OnShow();
            ResetTopTreasure();
            RefreshRedDot();
            // Off then on, rather than only on, so a tab left selected on the last visit still
            // goes through a change when the window reopens.
            _searchTabBtn.SetToggle(false);
            _searchTabBtn.SetToggle(true);
            _userLuckyCardBtn.gameObject.SetActive(LobbyMgr.Instance.IsShowLuckyCardFunc());

            // Requests the donation config with no success or failure callback; the window does
            // not wait for the reply.
            DonateInfo.ReqDonateConfig(null, null);
        }

        /// <summary>
        /// 切换容器
        /// </summary>
        /// <param name="isOn"></param>
        /// <param name="type"></param>
        private void OnTabChange(bool isOn, ViewType type)
        {
            // ContainsKey guards against a type with no registered panel; BindUI only adds Search
            // and Record.
            if (isOn)
            {
                if (_panels.ContainsKey(type))
                {
                    _panels[type].Open();
                }
            }
            else
            {
                if (_panels.ContainsKey(type))
                {
                    _panels[type].Close();
                }
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void OnCloseBtnClick()
        {
            Close();
        }

        private void OnClickChatBtn()
        {
            UISingletonWindow<UIGlobalChat>.Instance.Open();
        }

        private void ResetTopTreasure(object data = null)
        {
            // Gems use FormatBigInt while chips and lucky cards use FormatThousands. The data
            // argument is ignored, so the method can be an event callback and also be called
            // directly.
            _chipText.text = Global.user.chips.FormatThousands();
            _focaText.text = Global.user.foca.FormatThousands();
            _gemText.text = Global.user.gem.FormatBigInt();
        }

        private void OnTabClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var item in _panels)
            {
                // Uses a null-conditional call; the dictionary is cleared afterwards so the window
                // keeps no references to destroyed panels.
                item.Value?.Destroy();
            }
            _panels.Clear();
        }

        protected override void OnClose()
        {
            base.OnClose();
            //清空历史搜索记录
            _donateSearchListView.ClearSerach();
            // Every panel is closed, not only the visible one, so the next OnShow starts with both
            // closed.
            foreach (var item in _panels)
            {
                item.Value.Close();
            }
        }

        #region 金库动画
        private Transform _chipsValueNode;
        /// <summary>
        /// Returns the ChipNode transform found in BindUI; it is null until OnStart has run.
        /// </summary>
        public Transform ChipsIconNode
        {
            get
            {
                return _chipsValueNode;
            }
        }
        #endregion
    }
}
