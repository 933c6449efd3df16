/*
 * Drives a bottom button panel that slides in and out by tweening its RectTransform's anchored Y.
 * The constructor finds its four buttons by child name and subscribes to an EventCenter event, and
 * Clear removes that listener, so the two must be paired over the panel's lifetime. BindData must
 * run before any click or CheckAuto, because the callback dictionary starts empty and CheckAuto
 * indexes it. The return and switch buttons are DownPanelBtn objects given HideDownPanel and can
 * be toggled on. When the event fires, CheckAuto runs the callback of whichever toggle is on,
 * checking return first, and then switches it off.
 */
using System.Collections.Generic;
using DG.Tweening;
using DummyWorld;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Transform = UnityEngine.Transform;

namespace Modules_Dummy
{
    public class DummyDownPanel
    {
        public Transform transform { get => _panelTransform; set => _panelTransform = value; }
        private DownPanelBtn _returnBtn;
        private Button _helpBtn;
        private Button _settingBtn;
        private DownPanelBtn _switchBtn;
        private Tweener _moveTweener;
        private Transform _panelTransform;
        /// <summary>
        /// An absolute anchored Y, not an offset: showing tweens to -181 and hiding tweens to +181.
        /// </summary>
        private float _downPanelMoveY = 181f;
        private bool _isPlaying;
        public GameObject gameObject => transform.gameObject;
        /// <summary>
        /// BindData replaces this whole dictionary, and CheckAuto indexes it by Return and Switch,
        /// so calling CheckAuto before binding throws KeyNotFoundException.
        /// </summary>
        private Dictionary<DummyDownPanelClickType, UnityAction> _downBtnCallbackList = new Dictionary<DummyDownPanelClickType, UnityAction>();

        public DummyDownPanel(Transform t)
        {
            _panelTransform = t;
            _returnBtn = new DownPanelBtn(transform.Find("return_btn"), DownPanelBtnType.Quit, HideDownPanel);
            _switchBtn = new DownPanelBtn(transform.Find("switch_btn"), DownPanelBtnType.Switch, HideDownPanel);
            _helpBtn = transform.Find("help_btn").GetComponent<Button>();
            _settingBtn = transform.Find("setting_btn").GetComponent<Button>();
            DummyWorld.EventCenter.AddListener(DummyEvent.DummyChackAutoOperate, OnCheckAutoOperate);
        }

        /// <summary>
        /// The dictionary must hold all four keys (Return, Switch, Rule, Setting) or the indexer
        /// throws. The help and setting callbacks are added with AddListener, so each further call
        /// adds another listener to those buttons.
        /// </summary>
        public void BindData(Dictionary<DummyDownPanelClickType, UnityAction> callback)
        {
            _downBtnCallbackList = callback;
            _returnBtn.SetBtnClickCallback(callback[DummyDownPanelClickType.Return]);
            _switchBtn.SetBtnClickCallback(callback[DummyDownPanelClickType.Switch]);
            _helpBtn.onClick.AddListener(callback[DummyDownPanelClickType.Rule]);
            _settingBtn.onClick.AddListener(callback[DummyDownPanelClickType.Setting]);
        }

        public void ShowDownPanel()
        {
            UpdateDownPanelStatus(true);
        }

        public void HideDownPanel()
        {
            UpdateDownPanelStatus(false);
        }

        public void SetIsPlaying(bool status)
        {
            // While playing, both leave-table buttons are disabled: SetIsPlaying(true) passes
            // false to SetLeaveTableBtnEnabled.
            _isPlaying = status;
            SetLeaveTableBtnEnabled(!_isPlaying);
        }

        public void SetLeaveTableBtnEnabled(bool enable)
        {
            _returnBtn.SetBtnEnable(enable);
            _switchBtn.SetBtnEnable(enable);
        }

        private void UpdateDownPanelStatus(bool status)
        {
            var toVal = status == true ? -_downPanelMoveY : _downPanelMoveY;
            if (_moveTweener != null)
            {
                // Kill(false) stops a running tween without jumping it to its end, so a hide that
                // quickly follows a show starts from the panel's current Y.
                _moveTweener.Kill(false);
                _moveTweener = null;
            }

            // The tween lasts 0.2 seconds. The RectTransform is looked up again on each call.
            _moveTweener = transform.GetComponent<RectTransform>().DOAnchorPosY(toVal, 0.2f);
        }

        private void OnCheckAutoOperate(object agr)
        {
            CheckAuto();
        }

        public bool CheckAuto()
        {
            // Return has priority: if both toggles are on, only return's callback runs on this
            // call and switch stays on.
            if (_returnBtn.IsOn == true)
            {
                _downBtnCallbackList[DummyDownPanelClickType.Return].Invoke();
                _returnBtn.SetToggleStatus(false);
            }
            else if (_switchBtn.IsOn == true)
            {
                _downBtnCallbackList[DummyDownPanelClickType.Switch].Invoke();
                _switchBtn.SetToggleStatus(false);
            }

            // The result is true only if a toggle is still on after handling. With both on, return
            // is handled and switch remains on, so the result is true. With only one on, the
            // result is false unless its callback switched it back on.
            return _returnBtn.IsOn || _switchBtn.IsOn;
        }

        public void Clear()
        {
            // Undoes the constructor's AddListener. Without this call the handler stays registered
            // after the panel is gone.
            DummyWorld.EventCenter.RemoveListener(DummyEvent.DummyChackAutoOperate, OnCheckAutoOperate);
        }
    }
}
