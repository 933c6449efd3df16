/*
 * Implements the task window with three tabbed panels: novice, normal and lottery. OnStart builds
 * the tab wrappers, a map of red-dot objects keyed by red-dot info names, and a map of panels
 * keyed by TaskType. The novice and lottery toggles are wired and shown only when their feature is
 * open. OnShow reads the requested TaskType from the window parameter. OnShowComplete refreshes
 * the red dots and then turns on that tab or one chosen by red-dot priority. Each toggle turned on
 * hides every panel and opens or reactivates its own. Closing hides all panels, and destroying
 * them also cancels the pending task request.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 任务
    /// </summary>
    public class UITask : UISingletonWindow<UITask>
    {
        private Button _closeBtn;
        private ActCenterTopTab _noviceTaskToggle;
        private ActCenterTopTab _normalTaskToggle;
        private ActCenterTopTab _lotteryToggle;
        /// <summary>
        /// The keys match the names used by IsFuncOpen and GetRedDotInfo, so OnRefreshTaskRedDots
        /// can look up the dots directly.
        /// </summary>
        private Dictionary<string, GameObject> _redDotDict;
        private Dictionary<TaskType, DummyWorld.UIPanel> _panelDict;
        /// <summary>
        /// AddEventListeners registers each entry and RemoveEventListeners unregisters the same
        /// delegates.
        /// </summary>
        private Dictionary<string, UnityEngine.Events.UnityAction<object>> _events = new Dictionary<string, UnityEngine.Events.UnityAction<object>>();
        /// <summary>
        /// Set in OnShow; None means no tab was requested.
        /// </summary>
        private TaskType _openType;

        public override DummyWorld.WinType WinType
        {
            get
            {
                return DummyWorld.WinType.Big;
            }
        }

        public override string Bundle
        {
            get { return "Modules_Lobby/TaskModule/TaskPrefab/UITask"; }
        }

        protected override void OnStart()
        {
            base.OnStart();
            CDebug.Log(DebugType.Modules, "[UITask OnStart]");
            _closeBtn = transform.Find("Content/CloseBtn").GetComponent<Button>();
            _noviceTaskToggle = new ActCenterTopTab(transform.Find("TopGroup/NoviceTaskToggle"));
            _normalTaskToggle = new ActCenterTopTab(transform.Find("TopGroup/NormalTaskToggle"));
            _lotteryToggle = new ActCenterTopTab(transform.Find("TopGroup/LotteryToggle"));
            _redDotDict = new Dictionary<string, GameObject>();
            _redDotDict.Add("noviceTask", _noviceTaskToggle.transform.Find("RedDot").gameObject);
            _redDotDict.Add("dailyTask", _normalTaskToggle.transform.Find("RedDot").gameObject);
            _redDotDict.Add("taskDrawing", _lotteryToggle.transform.Find("RedDot").gameObject);
            _panelDict = new Dictionary<TaskType, DummyWorld.UIPanel>();
            _panelDict.Add(TaskType.NoviceTask, new NoviceTaskPanel(transform.Find("Content/NoviceTaskNode").gameObject, transform.Find("Content")));
            _panelDict.Add(TaskType.NormalTask, new NormalTaskPanel(transform.Find("Content/NormalTaskNode").gameObject, transform.Find("Content")));
            _panelDict.Add(TaskType.TaskLottery, new TaskLotteryPanel(transform.Find("Content/LotteryNode").gameObject, transform.Find("Content")));

            _closeBtn.onClick.AddListener(OnCloseBtnClick);
            // The normal tab is always wired. The other two get handlers only when their feature
            // is open, and are hidden otherwise.
            _normalTaskToggle.OnValueChanged(OnNormalTaskToggleChange);

            if (LobbyMgr.Instance.IsFuncOpen("noviceTask"))
            {
                _noviceTaskToggle.OnValueChanged(OnNoviceTaskToggleChange);
            }
            if (LobbyMgr.Instance.IsFuncOpen("taskDrawing"))
            {
                _lotteryToggle.OnValueChanged(OnLotteryToggleChange);
            }

            _noviceTaskToggle.gameObject.SetActive(LobbyMgr.Instance.IsFuncOpen("noviceTask"));
            _lotteryToggle.gameObject.SetActive(LobbyMgr.Instance.IsFuncOpen("taskDrawing"));
        }

        protected override void OnShow()
        {
            base.OnShow();
            // A null parameter becomes None; any other value is cast to TaskType.
            this._openType = (this.param == null) ? TaskType.None : (TaskType)this.param;
        }

        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            this.OnRefreshTaskRedDots();
            // NormalTaskPack is treated like None and falls through to the priority choice.
            if (this._openType != TaskType.None && this._openType != TaskType.NormalTaskPack)
            {
                // The early return keeps the priority choice from overriding the requested tab.
                this.ShowPanelByType(this._openType);
                return;
            }
            this.UpdatePriorityShowTab();
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // OnRefreshTaskRedDots fits the UnityAction<object> signature, with the event payload
            // filling its unused parameter.
            this._events.Add("LobbyEventNames.EvtRefreshLobbyRedDots", this.OnRefreshTaskRedDots);
            foreach (var e in this._events)
            {
                DummyWorld.EventCenter.AddListener(e.Key, e.Value);
            }
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            foreach (var e in this._events)
            {
                DummyWorld.EventCenter.RemoveListener(e.Key, e.Value);
            }
        }

        private void UpdatePriorityShowTab()
        {
            // The tab is chosen in this order: the novice red dot if the feature is open, then the
            // daily red dot, then the lottery red dot if open, then novice if open, and otherwise
            // normal. For example, with novice closed, dailyTask false and taskDrawing true and
            // open, the lottery tab is chosen.
            Dictionary<string, bool> redConfig = LobbyMgr.Instance.GetRedDotInfo();

            // Toggle visibility is set again in case a feature's open state changed since OnStart.
            _noviceTaskToggle.gameObject.SetActive(LobbyMgr.Instance.IsFuncOpen("noviceTask"));
            _lotteryToggle.gameObject.SetActive(LobbyMgr.Instance.IsFuncOpen("taskDrawing"));

            if (redConfig.ContainsKey("noviceTask") && redConfig["noviceTask"] && LobbyMgr.Instance.IsFuncOpen("noviceTask"))
                _noviceTaskToggle.IsOn = true;
            else if (redConfig.ContainsKey("dailyTask") && redConfig["dailyTask"])
                _normalTaskToggle.IsOn = true;
            else if (redConfig.ContainsKey("taskDrawing") && redConfig["taskDrawing"] && LobbyMgr.Instance.IsFuncOpen("taskDrawing"))
                _lotteryToggle.IsOn = true;
            else if (LobbyMgr.Instance.IsFuncOpen("noviceTask"))
                _noviceTaskToggle.IsOn = true;
            else
                _normalTaskToggle.IsOn = true;
        }

        private void OnNoviceTaskToggleChange(bool isOn)
        {
            // Off events are ignored because the toggle that turns on hides the others through
            // HideAllPanel.
            if (isOn == false)
                return;
            this.UpdatePanelStatus(isOn, TaskType.NoviceTask);
        }

        private void OnNormalTaskToggleChange(bool isOn)
        {
            if (isOn == false)
                return;
            this.UpdatePanelStatus(isOn, TaskType.NormalTask);
        }

        private void OnLotteryToggleChange(bool isOn)
        {
            if (isOn == false)
                return;
            this.UpdatePanelStatus(isOn, TaskType.TaskLottery);
        }

        private void UpdatePanelStatus(bool isOn, TaskType type)
        {
            // Hiding everything first leaves at most one panel active. A panel opened before is
            // only reactivated, not opened again.
            HideAllPanel();
            DummyWorld.UIPanel panel;
            if (isOn && this._panelDict.TryGetValue(type, out panel))
            {
                if (panel.IsOpened)
                {
                    panel.Active(true);
                }
                else
                {
                    panel.Open();
                }
            }
        }

        private void HideAllPanel()
        {
            foreach (var item in _panelDict)
            {
                DummyWorld.UIPanel panel = item.Value;
                panel.Active(false);
            }
        }

        /// <summary>
        /// Only keys present in both the red-dot info and _redDotDict are updated. A dot whose key
        /// is absent from the info keeps its current state.
        /// </summary>
        private void OnRefreshTaskRedDots(object agr = null)
        {
            Dictionary<string, bool> redConfig = LobbyMgr.Instance.GetRedDotInfo();

            foreach (var item in redConfig)
            {
                string key = item.Key;
                bool value = item.Value;
                GameObject exitNode;
                if (this._redDotDict.TryGetValue(key, out exitNode))
                {
                    CDebug.Log(DebugType.Modules, "[UITask OnRefreshTaskRedDots] name = {0} isShow = {1}", new object[]{
                        key,
                        value
                    });
                    exitNode.SetActive(value);
                }
            }
        }

        private void ShowPanelByType(TaskType type)
        {
            // Any other type, such as None, turns on no toggle.
            if (TaskType.NoviceTask == type) this._noviceTaskToggle.IsOn = true;
            if (TaskType.NormalTask == type) this._normalTaskToggle.IsOn = true;
            if (TaskType.TaskLottery == type) this._lotteryToggle.IsOn = true;
        }

        private void OnCloseBtnClick()
        {
            this.Close();
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Every panel is hidden on close, so a reopened window shows none until a tab is
            // turned on.
            this.HideAllPanel();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            CDebug.Log(DebugType.Modules, "[UITask OnDestroy]");
            // The map is null if OnStart never ran. The pending task request is cancelled only
            // when panels exist.
            if (this._panelDict != null && this._panelDict.Count > 0)
            {
                foreach (var item in this._panelDict)
                {
                    DummyWorld.UIPanel panel = item.Value;
                    panel.Destroy();
                }
                Singleton<TaskInfo>.Instance.CancelCurrnRequest();
            }
        }
    }
}
