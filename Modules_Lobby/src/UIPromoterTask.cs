/*
 * A promoter-task popup with a profit-task list panel, a task-detail panel and an unfinished-task
 * notice node. The list opens after the show animation ends. An EvtCheckProfitTaskInfo event
 * closes the list and, depending on the task's status, either opens the detail panel for its task
 * id or shows the unfinished notice. A flag records that the list was left, so the close button
 * and the notice's button both return to the list first; only a second press closes the window.
 * EvtOpenPromoterInviteView closes the window outright.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DummyWorld;
using Modules_Lobby;
using UnityEngine.Events;

namespace Modules_Lobby
{
    public class UIPromoterTask : UISingletonWindow<UIPromoterTask>
    {
        //-------------------------------UI----------------------------------
        private DummyWorld.UIPanel _profitTaskPanel;
        private DummyWorld.UIPanel _taskInfoPanel;
        private Button _closeBtn;
        private Button _unfinishTaskBtn;
        private GameObject _unfinishTaskNode;
        //-----------------------------------------------------------------------

        private Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>>();

        private bool _isShowDetailPanel = false;

        public override string Bundle
        {
            get { return "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterTask"; }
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
            _unfinishTaskNode = contentNode.Find("unfinish_task_node").gameObject;
            _unfinishTaskBtn = contentNode.Find("unfinish_task_node/CommonBtn").GetComponent<Button>();
            _profitTaskPanel = new PromoterProfitTaskPanel(contentNode.Find("ProfitTaskNode").gameObject, contentNode);
            _taskInfoPanel = new PromoterTaskDetailPanel(contentNode.Find("TaskDetailNode").gameObject, contentNode);
            _closeBtn.onClick.AddListener(OnClickClose);
            
            // The notice's button shares the close handler, so it acts as a back button to the
            // list.
            _unfinishTaskBtn.onClick.AddListener(OnClickClose);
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
            _taskInfoPanel.Close();
            _profitTaskPanel.Open();
            // Each completed show starts on the list with the notice hidden.
            _unfinishTaskNode.SetActive(false);
        }

        #region 事件注册
        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            _events.Add("LobbyEventNames.EvtCheckProfitTaskInfo", OnCheckProfitTaskInfo);
            _events.Add("LobbyEventNames.EvtOpenPromoterInviteView", OnCloseView);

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
            private void OnCheckProfitTaskInfo(object agr)
            {
                // The cast is direct, so a non-null argument of another type throws. A null
                // argument returns before anything changes.
                PromoterProfitTaskCheckDetailData data = (PromoterProfitTaskCheckDetailData)agr;
                if (data == null) return;
                _isShowDetailPanel = true;

                // A true status opens the detail panel. A false status only shows the notice and
                // leaves the detail panel as it is. The list closes in both cases.
                if (data.status)
                {
                    _taskInfoPanel.Open(data.taskId);
                    _unfinishTaskNode.SetActive(false);
                }
                else 
                {
                    _unfinishTaskNode.SetActive(true);
                }
                _profitTaskPanel.Close();
            }
        #endregion

        #region 界面按钮事件
        private void OnClickClose()
        {
            if (_isShowDetailPanel) 
            {
                // The notice is hidden together with the detail panel, so returning to the list
                // leaves neither of them visible.
                _unfinishTaskNode.SetActive(false);
                _taskInfoPanel.Close();
                _profitTaskPanel.Open();
                _isShowDetailPanel = false;
            }
            else Close();
        }

        private void OnCloseView(object agr) 
        {
            // The event argument is ignored, and the window closes without returning to the list
            // first.
            Close();
        }
        #endregion

        #region 释放
            protected override void OnDestroy() 
            {
                base.OnDestroy();
                // The null checks cover a window whose OnStart never created the panels.
                if (_taskInfoPanel != null) _taskInfoPanel.Destroy();
                if (_profitTaskPanel != null) _profitTaskPanel.Destroy();
            }
        #endregion
    }
}
