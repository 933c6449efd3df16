/*
 * Window that hosts the first-charge panel. It builds the panel under its content node, opens it
 * on each show and closes it together with the window. An optional bool parameter marks a showing
 * caused by bankruptcy; closing through the button then raises the bankrupt-quit event. A
 * pay-delivered event closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby {
    /// <summary>
    /// 首充面板
    /// </summary>
    public class UIFirstCharge : UISingletonWindow<UIFirstCharge> {
        private Transform _panelParent;
        private FirshChargePanel _chargePanel;
        
        private Button _closeBtn;
        /// <summary>
        /// Set from the show parameter and reset on every close, so it applies to a single showing.
        /// </summary>
        private bool _isBankrupt = false; // 此界面是否可破产
        
        public override DummyWorld.WinType WinType => DummyWorld.WinType.ShowNextAfterClose;
        public override string Bundle => "Modules_Lobby/FirstChargeModule/FirstChargePrefab/UIFirstCharge";
        
        protected override void OnStart()
        {
            base.OnStart();
            
            var content = transform.Find("content");
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _panelParent = content.Find("panel");
            _chargePanel = new FirshChargePanel( _panelParent);
            _closeBtn.onClick.AddListener(OnClickCloseBtn);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            DummyWorld.EventCenter.AddListener(LobbyEventNames.EVT_ON_PAY_DELIVERD, OnPayDeliverd);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            DummyWorld.EventCenter.RemoveListener(LobbyEventNames.EVT_ON_PAY_DELIVERD, OnPayDeliverd);
        }

        private void OnPayDeliverd(object data)
        {
            Close();
        }

        protected override void OnShow()
        {
            base.OnShow();
            
            // A non-null param has to be a bool or the cast throws; a null param keeps the current
            // value, which is false after any close.
            if (param != null)
            {
                _isBankrupt = (bool)param;
            }

            _chargePanel.Open();
        }
        
        private void OnClickCloseBtn()
        {
            if (_isBankrupt)
            {
                // Raised before Close, and only for a bankruptcy showing.
                DummyWorld.EventCenter.Invoke(LobbyEventNames.EVT_BANKRUPT_QUIT_GAME);
            }
            _isBankrupt = false;
            Close();
        }
        
        protected override void OnClose()
        {
            base.OnClose();
            _isBankrupt = false;
            // Closing the inner panel also stops its loading indicator.
            _chargePanel.Close();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The panel goes with the window, and the reference is dropped.
            _chargePanel.Destroy();
            _chargePanel = null;
        }
    }
}
