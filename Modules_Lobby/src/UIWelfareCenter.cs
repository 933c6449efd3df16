/*
 * A singleton scene window shows welfare panels behind a column of toggle tabs. OnStart finds its
 * child transforms, fills _panelDict with sign-in and online panels, plus novice and redeem panels
 * when LobbyMgr's checks allow, then clones one tab per entry. OnShow switches on the tab named by
 * param, else the first tab with a red dot, else the first tab. A tab switching on closes every
 * panel and opens or reactivates its own. A listener keeps red dots current, and close and destroy
 * pass on to every panel. WelfareCenterLeftTab wraps each cloned tab's toggle, labels and red dot.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using SuperScrollView;

namespace Modules_Lobby
{
    public class UIWelfareCenter : UISingletonWindow<UIWelfareCenter>
    {
        private const string LOGTAG = "UIWelfareCenter";

        private Transform _content;
        private Transform _tabPrefab;
        private Transform _leftScrollContent;
        private Button _closeBtn;
        private Dictionary<WelfareType, UIPanel> _panelDict;
        private List<WelfareCenterLeftTab> _leftTab;

        /// <summary>
        /// Red-dot key per panel type, read through LobbyMgr.GetLobbyRedDotValue in InitPanels. The
        /// indexer there throws KeyNotFoundException for a type missing here, so each type added to
        /// _panelDict needs an entry.
        /// </summary>
        private static Dictionary<WelfareType, string> s_redDotType = new Dictionary<WelfareType, string>
        {
            { WelfareType.NoviceReward, "novice"},
            { WelfareType.SignIn, "sign"},
            { WelfareType.OnlineReward, "online"},
            { WelfareType.RedeemCode, "exchangeCode"}
        };

        public override string Bundle => WindowConfig.UIWelfareCenter;

        public override WinType WinType => WinType.Scene;

        protected override void OnStart()
        {
            base.OnStart();
            // BindUI must run first: every panel constructor below takes _content, which is null
            // until then.
            BindUI();

            _panelDict = new Dictionary<WelfareType, UIPanel>();
            if (LobbyMgr.Instance.IsNoviceRewardOpen())
                _panelDict.Add(WelfareType.NoviceReward, new UINoviceReward(_content));
            _panelDict.Add(WelfareType.SignIn, new UISignIn(_content));
            _panelDict.Add(WelfareType.OnlineReward, new UIOnlineReward(_content));

            // The redeem panel needs both the exchangeCode switch and the local-pay check to pass.
            // Sign-in and online are added unconditionally, so the tab list never has fewer than
            // two entries.
            if(LobbyMgr.Instance.IsFuncOpen("exchangeCode") && LobbyMgr.Instance.IsLocalPayAndUnReview())
                _panelDict.Add(WelfareType.RedeemCode, new RedeemCodePanel(_content));

            InitPanels();
        }

        protected override void AddEventListeners()
        {
            // The event is keyed by this exact string; RemoveEventListeners must pass the same
            // text or the handler stays registered.
            EventCenter.AddListener("LobbyEventNames.EvtRefreshWelfareCenterTabRedDots", OnRefreshWelfareCenterTabRedDot);
        }

        protected override void RemoveEventListeners()
        {
            EventCenter.RemoveListener("LobbyEventNames.EvtRefreshWelfareCenterTabRedDots", OnRefreshWelfareCenterTabRedDot);
        }

        private void OnRefreshWelfareCenterTabRedDot(object data)
        {
            // A payload of another type makes the cast throw, and a null payload throws on reading
            // wType. Every tab of the matching type is updated, and InitPanels makes one tab per
            // type.
            WelfareTabRedDotData d = (WelfareTabRedDotData)data;
            foreach (var tab in _leftTab) {
                if(tab.WType == d.wType)
                    tab.SetRedDotShow(d.isShow);
            }
        }

        private void BindUI()
        {
            _tabPrefab = transform.Find("LeftTab");
            _content = transform.Find("Content");

            _leftScrollContent = _content.Find("LeftTabGroup/Viewport/Content");

            _closeBtn = _content.Find("CloseBtn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(OnCloseBtnClicked);
        }

        private void InitPanels()
        {
            _leftTab = new List<WelfareCenterLeftTab>();
            foreach (var kv in _panelDict)
            {
                var wType = kv.Key;
                var view = kv.Value;
                // Instantiate leaves the template untouched. Each clone copies the template's
                // active state, hence the SetActive below.
                Transform tab = Instantiate(_tabPrefab, _leftScrollContent);
                tab.gameObject.SetActive(true);

                WelfareCenterLeftTab tabComponent = new WelfareCenterLeftTab(tab, wType);
                tabComponent.SetName(view.Name);
                tabComponent.SetRedDotShow(LobbyMgr.Instance.GetLobbyRedDotValue(s_redDotType[wType]));
                // wType is declared inside the loop, so each lambda captures its own copy and
                // reports its own tab's type.
                tabComponent.OnValueChanged(isOn =>
                {
                    OnLeftTabValueChanged(isOn, wType);
                });

                _leftTab.Add(tabComponent);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();

            WelfareType showTabType = WelfareType.None;
            // param selects a tab only when it holds a boxed WelfareType; any other value, or
            // null, leaves None, which selects by red dot.
            if (param is WelfareType)
            {
                showTabType = (WelfareType)param;
            }
            ShowRedDotTabOrDefaultTab(showTabType);
        }

        /// <summary>
        /// Per tab, an exact type match wins, and the red-dot test applies only when showTab is
        /// None. Example: with tabs SignIn (no dot) and Online (dot), None picks index 1. A
        /// RedeemCode request with no RedeemCode tab matches nothing and falls back to index 0.
        /// </summary>
        private void ShowRedDotTabOrDefaultTab(WelfareType showTab = WelfareType.None)
        {
            int showTabIndex = 0;
            for (int i = 0; i < _leftTab.Count; ++i)
            {
                if (showTab == _leftTab[i].WType)
                {
                    showTabIndex = i;
                    break;
                }

                if (showTab == WelfareType.None && _leftTab[i].IsRedDotShow())
                {
                    showTabIndex = i;
                    break;
                }
            }

            // The IsOn setter also calls the handler directly, so the panel opens even when this
            // tab was already on and the toggle raises no event.
            _leftTab[showTabIndex].IsOn = true;
        }

        void OnLeftTabValueChanged(bool isOn, WelfareType wType)
        {
            // Every panel is closed first, also when isOn is false, so a tab turning off leaves no
            // panel shown unless another tab turns on.
            HideAllPanel();
            UIPanel panel;

            if (isOn && _panelDict.TryGetValue(wType, out panel))
            {
                if (panel.IsOpened)
                {
                    panel.Active(true);
                }
                else
                {
                    // The flag is true only for ChargeLottery, which OnStart never adds, so every
                    // panel built here is opened with false.
                    panel.Open((WelfareType.ChargeLottery == wType));
                }
            }
        }

        public void ShowPanelByType(WelfareType type)
        {
            for (int i = 0; i < _leftTab.Count; ++i)
            {
                if(_leftTab[i].WType == type)
                {
                    _leftTab[i].IsOn = true;
                }
            }
        }

        public bool GetPanelByTypeIsOpened(WelfareType type)
        {
            UIPanel panel;
            _panelDict.TryGetValue(type, out panel);
            if (panel != null)
            {
                return panel.IsOpened;
            }

            return false;
        }

        public Vector3 GetNoviceRewardPos()
        {
            UIPanel panel;
            _panelDict.TryGetValue(WelfareType.NoviceReward, out panel);
            // When there is no novice panel, panel stays null, the cast passes the null through,
            // and the method returns Vector3.zero; the log runs in both cases.
            UINoviceReward ur = (UINoviceReward)panel;
            CDebug.Log(DebugType.Normal, "[UIWelfareCenter GetNoviceRewardPos] view = {0}", ur);
            if (ur == null)
            {
                return Vector3.zero;
            }

            return ur.GetFirstRewardNode().position;
        }

        public Vector3 GetSignInRewardPos()
        {
            UIPanel panel;
            _panelDict.TryGetValue(WelfareType.SignIn, out panel);
            UISignIn si = (UISignIn)panel;
            CDebug.Log(DebugType.Normal, "[UIWelfareCenter GetSignInRewardPos] view = {0}", si);
            if (si == null)
            {
                return Vector3.zero;
            }

            return si.GetFirstRewardNode().position;
        }

        public Vector3 GetSigninTabPos()
        {
            // Returns the sign-in tab's world position. The loop has no break, so the last
            // matching tab would win, though InitPanels makes only one.
            if (!_panelDict.ContainsKey(WelfareType.SignIn))
            {
                return Vector3.zero;
            }

            WelfareCenterLeftTab signInTab = null;
            for (int i = 0; i < _leftTab.Count; ++i)
            {
                if (_leftTab[i].WType == WelfareType.SignIn)
                {
                    signInTab = _leftTab[i];
                }
            }

            if (signInTab == null)
            {
                return Vector3.zero;
            }

            return signInTab.transform.position;
        }

        public Vector3 GetCloseBtnPos()
        {
            return _closeBtn.transform.position;
        }

        private void HideAllPanel()
        {
            foreach (var kv in _panelDict)
            {
                var panel = kv.Value;
                panel.Close();
            }
        }

        private void OnCloseBtnClicked()
        {
            Close();
        }

        protected override void OnClose()
        {
            base.OnClose();
            foreach (var kv in _panelDict)
            {
                var panel = kv.Value;
                panel.Close();
            }
        }

        protected override void OnDestroy()
        {
            foreach (var kv in _panelDict)
            {
                var panel = kv.Value;
                panel.Destroy();
            }

            _panelDict.Clear();
        }

        #region static method
        public static void Show()
        {
            Instance.Open();
        }

        public static void PendingShow()
        {
            PopupMgr.Instance.AddToPendingQueue(Instance, Instance.param);
        }
        #endregion
    }

    /// <summary>
    /// Plain wrapper, not a component, around one cloned tab. The tab needs a Toggle, a
    /// ClickEventListener and children named OffText, OnText and RedDot; without them the
    /// constructor throws.
    /// </summary>
    public class WelfareCenterLeftTab
    {
        public Transform transform;
        public GameObject gameObject;

        private Toggle _toggle;
        private Text _offText;
        private Text _onText;
        private GameObject _redDot;
        WelfareType _wType;

        System.Action<bool> _callback;

        public WelfareType WType {
            get {
                return _wType;
            }
        }

        public bool IsOn {
            get
            {
                return _toggle.isOn;
            }

            set
            {
                _toggle.isOn = value;
                OnToggleValueChanged(_toggle.isOn);
            }
        }

        public WelfareCenterLeftTab(Transform t, WelfareType wType)
        {
            transform = t;
            _wType = wType;
            gameObject = transform.gameObject;
            _toggle = transform.GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener(OnToggleValueChanged);
            _offText = transform.Find("OffText").GetComponent<Text>();
            _onText = transform.Find("OnText").GetComponent<Text>();
            _redDot = transform.Find("RedDot").gameObject;
            // The red dot sits at x 95 when the tab is on and at 58 when off. OnToggleValueChanged
            // uses the same pair, so change both together.
            _redDot.GetComponent<RectTransform>().AnchoredPositionX(IsOn ? 95 : 58);

            ClickEventListener l = transform.GetComponent<ClickEventListener>();
            l.SetPointerDownHandler( ( g ) => {
                OnPointerDown( g );
            } );
        }

        void OnPointerDown( GameObject go ){
            HotFixAudioPlayer.Play( "CommonAudios/tab_btn_click.ogg" );
        }

        public void SetRedDotShow(bool isShow)
        {
            _redDot.SetActive(isShow);
        }

        public bool IsRedDotShow()
        {
            return _redDot.gameObject.activeSelf;
        }

        public void SetName(string name)
        {
            _offText.text = name;
            _onText.text = name;
        }

        void OnToggleValueChanged(bool isOn)
        {
            if (_callback != null) { _callback(isOn); }

            _onText.gameObject.SetActive(isOn);
            _offText.gameObject.SetActive(!isOn);
            _redDot.GetComponent<RectTransform>().AnchoredPositionX(isOn ? 95 : 58);
        }

        public void OnValueChanged(Action<bool> callback)
        {
            _callback = callback;
        }
    }
}
