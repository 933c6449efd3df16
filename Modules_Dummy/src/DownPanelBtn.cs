/*
 * Wraps one bottom-panel entry that has both a Button and a child Toggle, wires their listeners
 * and decides which of the two takes input. When the toggle flips, the icon shifts and the auto
 * label shows or hides. Only while the button is non-interactable does a flip also hide the panel,
 * raise an icon-update event for the entry's type and open a localized center tip, all through
 * DummyWorld.EventCenter. SetBtnEnable decides which control is live, so it also decides whether
 * toggle changes produce tips.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Dummy
{
    public class DownPanelBtn
    {
        public GameObject gameObject;
        public Transform transform;

        private Button _button;
        private Toggle _toggle;
        private Text _autoText;
        private Text _btnText;
        private Image _icon;
        private DownPanelBtnType _btnType;

        /// <summary>
        /// May be null; ShowCenterTip calls it with ?.Invoke before choosing the tip text.
        /// </summary>
        private UnityEngine.Events.UnityAction _hideDownPanelCallback;

        /// <summary>
        /// Reads the child Toggle directly, so it reflects a state set by the user or by
        /// SetToggleStatus.
        /// </summary>
        public bool IsOn => _toggle.isOn;
        
        public DownPanelBtn(Transform t ,DownPanelBtnType btnType, UnityEngine.Events.UnityAction callback)
        {
            transform = t;
            gameObject = transform.gameObject;
            _btnType = btnType;

            _hideDownPanelCallback = callback;
            // BindUI has to run after transform is assigned, because every lookup starts from it.
            BindUI();
        }
        private void BindUI()
        {
            _button = transform.GetComponent<Button>();
            // Find returns null for a missing child, so the prefab needs children named Toggle,
            // AutoText, Label and Icon, or GetComponent throws a NullReferenceException.
            _toggle = transform.Find("Toggle").GetComponent<Toggle>();
            _autoText = transform.Find("AutoText").GetComponent<Text>();
            _btnText = transform.Find("Label").GetComponent<Text>();
            _icon = transform.Find("Icon").GetComponent<Image>();

            _toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

        public void SetBtnClickCallback(UnityEngine.Events.UnityAction callback)
        {
            // AddListener adds to the existing listeners, so calling this twice makes one click
            // run both callbacks.
            _button.onClick.AddListener(callback);
        }

        private void OnToggleValueChanged(bool isOn)
        {
            _autoText.gameObject.SetActive(isOn);
            // Raises the icon to local y 10 while the toggle is on and puts it back to 0 when it
            // is off.
            _icon.transform.LocalPositionY(isOn ? 10 : 0);
            ShowCenterTip(isOn);
        }

        /// <summary>
        /// 展示中间提示文字
        /// </summary>
        /// <param name="isOn"></param>
        private void ShowCenterTip(bool isOn)
        {
            // Tips appear only while the button is non-interactable, which after
            // SetBtnEnable(false) is exactly when the toggle is the live control.
            if (!_button.interactable)
            {
                string centerTip = string.Empty;
                _hideDownPanelCallback?.Invoke();
                switch (_btnType)
                {
                    // 退出
                    case DownPanelBtnType.Quit:
                        centerTip = isOn ? DummyWorld.Language.GetText("Common.autoLogoutTips") :
                                           DummyWorld.Language.GetText("Common.cancelAutoLogoutTips");

                        DummyWorld.EventCenter.Invoke("CommonUIEvent.UpdateAutoQuitIcon", isOn);
                        break;

                    // 切换
                    case DownPanelBtnType.Switch:
                        centerTip = isOn ? DummyWorld.Language.GetText("Common.autoSwitchTips") :
                                           DummyWorld.Language.GetText("Common.cancelAutoSwitchTips");
                        DummyWorld.EventCenter.Invoke("CommonUIEvent.UpdateAutoSwitchIcon", isOn);
                        break;

                    // 起立
                    case DownPanelBtnType.Stand:
                        centerTip = isOn ? DummyWorld.Language.GetText("Common.autoStandTips") :
                                           DummyWorld.Language.GetText("Common.cancelAutoStandTips");
                        DummyWorld.EventCenter.Invoke("CommonUIEvent.UpdateAutoStandIcon", isOn);
                        break;
                }

                // Raised after the switch, so the hide callback and the per-type icon event both
                // run before the tip opens.
                DummyWorld.EventCenter.Invoke("CommonUIEvent.OpenCenterTip", centerTip);
            }
        }

        /// <summary>
        /// 设置按钮是否可用
        /// </summary>
        /// <param name="enable"></param>
        public void SetBtnEnable(bool enable)
        {
            _button.interactable = enable;
            _btnText.raycastTarget = enable;
            // Button and toggle are kept opposite: enabling the button locks the toggle, and
            // disabling it unlocks the toggle.
            _toggle.interactable = !enable;
        }

        /// <summary>
        /// 设置toggle状态
        /// </summary>
        /// <param name="status"></param>
        public void SetToggleStatus(bool status)
        {
            // Unity's Toggle raises onValueChanged only when isOn actually changes, so this can
            // run OnToggleValueChanged and show a tip; setting the current value does nothing.
            _toggle.isOn = status;
        }
    }
}
