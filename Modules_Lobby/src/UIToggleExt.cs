/*
 * Wraps a UI Toggle to play a tab click sound on pointer down, keep an outline's width in step
 * with the toggle state, and forward value changes to one callback. InitUI reads the outline's
 * starting width as its visible width, hooks whichever pointer listener component is present, and
 * applies the initial outline state. Every change, whether from the Toggle or from the IsOn
 * setter, goes through OnToggleValueChanged, which refreshes the outline before calling the
 * callback.
 */
using System;
using SuperScrollView;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Modules_Lobby
{
    public class UIToggleExt
    {
        public Transform transform;
        public GameObject gameObject;
        Toggle _toggle;

        Action<bool> _onValueChangedCallback;

        DummyWorld.OutlineEx _outlineEx;
        int _outLineWidth;


        /// <summary>
        /// 1:should on 2:should off
        /// </summary>
        public int controlOutLine = 1;



        /// <summary>
        /// Runs InitUI at once, so tr must carry a Toggle component.
        /// </summary>
        public UIToggleExt(Transform tr, int controlOutLine = 1)
        {
            transform = tr;
            this.controlOutLine = controlOutLine;
            InitUI();
        }
        void InitUI()
        {
            this.gameObject = transform.gameObject;
            _toggle = transform.GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener(OnToggleValueChanged);

            _outlineEx = this.transform.GetComponentInChildren<DummyWorld.OutlineEx>();

            if (_outlineEx != null)
            {
                _outLineWidth = _outlineEx.OutlineWidth;
            }

            // DummyWorld.EventListener takes priority; ClickEventListener is used only when it is
            // absent. With neither component there is no click sound.
            var eventListener = transform.GetComponent<DummyWorld.EventListener>();
            if (eventListener != null)
            {
                eventListener.mOnPointerDownHandler = OnPointerDown;
            }
            else
            {
                var eventListener2 = transform.GetComponent<ClickEventListener>();
                if (eventListener2 != null)
                {
                    eventListener2.SetPointerDownHandler(OnPointerDown);
                }
            }
            SetToggleLabel();
        }

        private void OnPointerDown(GameObject go)
        {
            HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
        }

        private void OnPointerDown(PointerEventData eventData)
        {
            HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
        }

        void SetToggleLabel()
        {
            // A positive value other than 1 or 2 leaves the width unchanged but still cycles the
            // object; 0 or less skips everything.
            if (controlOutLine > 0 && _outlineEx != null)
            {
                if (controlOutLine == 1) // 亮时，外框，暗时，没有
                {
                    _outlineEx.OutlineWidth = _toggle.isOn ? _outLineWidth : 0;
                }
                else if (controlOutLine == 2) // 亮时，没有，暗时，外框
                {
                    _outlineEx.OutlineWidth = _toggle.isOn ? 0 : _outLineWidth;
                }
                // Turning the outline off and on again after the width change re-runs its disable
                // and enable handling.
                _outlineEx.gameObject.SetActive(false);
                _outlineEx.gameObject.SetActive(true);

            }
        }

        public bool IsOn
        {
            get { return _toggle.isOn; }
            set
            {
                var cur = _toggle.isOn;
                // When the value does change, Toggle.onValueChanged calls OnToggleValueChanged
                // itself, so each set runs the handler once.
                _toggle.isOn = value;
                // 值没变，不会触发动作。
                if (cur == _toggle.isOn)
                {
                    OnToggleValueChanged(_toggle.isOn);
                }
            }
        }

        void OnToggleValueChanged(bool isOn)
        {
            SetToggleLabel();
            _onValueChangedCallback?.Invoke(isOn);
        }



        /// <summary>
        /// 因为 toggle gtoup了，不能一开始 就设置 否则开始播放动画
        /// </summary>
        /// <param name="callback"></param>
        public void OnValueChanged(Action<bool> callback)
        {
            // Replaces any earlier callback; only one is kept.
            _onValueChangedCallback = callback;
        }

    }
}
