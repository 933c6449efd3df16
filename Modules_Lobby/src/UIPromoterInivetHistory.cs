/*
 * A popup window that switches between two invite-history panels: the total history, shown by
 * default, and the per-day history. When the popup's show animation ends, the total panel opens.
 * An "LobbyEventNames.EvtCheckEverydayIniverHistory" event opens the day panel with the event's
 * argument and sets a flag. The close button uses that flag to step back from the day panel to the
 * total panel first, and closes the window only when the total panel is showing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DummyWorld;
using Modules_Lobby;
using UnityEngine.Events;

namespace Modules_Lobby
{
    public class UIPromoterInivetHistory : UISingletonWindow<UIPromoterInivetHistory>
    {
        //-------------------------------UI----------------------------------
        private DummyWorld.UIPanel _totalHistoryPanel;
        private DummyWorld.UIPanel _everdayHistoryPanel;
        private Button _closeBtn;
        //-----------------------------------------------------------------------

        private Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>>();

        private bool _isShowHistoryPanel = false;

        public override string Bundle
        {
            get { return "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterInivetHistory"; }
        }

        public override DummyWorld.WinType WinType
        {
            get { return DummyWorld.WinType.Normal; }
        }

        //重写父类的start
        protected override void OnStart()
        {
            base.OnStart();
            Transform contentNode = transform.Find("content");
            _closeBtn = contentNode.Find("close_btn").GetComponent<Button>();
            _totalHistoryPanel = new PromoterTotalInivetHistoryPanel(contentNode.Find("TotalInvetHistoryNode").gameObject, contentNode);
            _everdayHistoryPanel = new PromoterEverdayInviteHistoryPanel(contentNode.Find("EverdayInvetHistoryNode").gameObject, contentNode);
            _closeBtn.onClick.AddListener(OnClickClose);
            // Opening the panels is deferred until the popup animation finishes, instead of
            // happening in OnShow.
            popup.OnShowComplete = OnShowComplete;
        }
        //重写父类的Show
        protected override void OnShow()
        {
            base.OnShow();
        }

        //popup动画结束
        private void OnShowComplete()
        {
            _everdayHistoryPanel.Close();
            _totalHistoryPanel.Open();
        }

        #region 事件注册
        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            _events.Add("LobbyEventNames.EvtCheckEverydayIniverHistory", OnCheckEverydayIniverHistory);

            foreach (var item in _events)
            {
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
        #endregion

        #region 监听回调
            private void OnCheckEverydayIniverHistory(object agr)
            {
                CDebug.Log("[UIPromoterInivetHistory OnCheckEverydayIniverHistory]");
                _isShowHistoryPanel = true;
                // The event argument is passed to the day panel unchanged.
                _everdayHistoryPanel.Open(agr);
                _totalHistoryPanel.Close();
            }
        #endregion

        #region 界面按钮事件
        private void OnClickClose()
        {
            // The flag is true only while the day panel is open, so the first press goes back to
            // the total panel and a second press closes the window.
            if (_isShowHistoryPanel) 
            {
                _everdayHistoryPanel.Close();
                _totalHistoryPanel.Open();
                _isShowHistoryPanel = false;
            }
            else Close();
        }
        #endregion

        #region close 释放
            protected override void OnClose()
            {
                base.OnClose();
                // The null checks cover a window whose OnStart never created the panels.
                if (_everdayHistoryPanel != null) _everdayHistoryPanel.Close();
                if (_totalHistoryPanel != null) _totalHistoryPanel.Close();
            }
            protected override void OnDestroy()
            {
                base.OnDestroy();
                // OnDestroy destroys both panels, whereas OnClose above only closes them.
                if (_everdayHistoryPanel != null) _everdayHistoryPanel.Destroy();
                if (_totalHistoryPanel != null) _totalHistoryPanel.Destroy();
            }
        #endregion
    }
}
