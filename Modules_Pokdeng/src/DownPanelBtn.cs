/*
 * Wraps one bottom-panel button made of a clickable Button and an "auto" Toggle, both found by
 * child name under the given Transform. SetBtnEnable switches between the two controls: while the
 * button is clickable the toggle is locked and cleared, and while it is not, the toggle becomes
 * usable. Flipping the toggle shows the auto label and moves the icon. Only while the button is
 * disabled does it also post a localized centre tip and an icon-update event, both chosen by the
 * button type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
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

        private readonly DownPanelBtnType _btnType;

        public bool IsOn => _toggle.isOn;

        public DownPanelBtn(Transform t, DownPanelBtnType btnType)
        {
            transform = t;
            gameObject = transform.gameObject;
            _btnType = btnType;
            BindUI();
        }

        private void BindUI()
        {
            _button = transform.GetComponent<Button>();
            // Transform.Find returns null when a child named Toggle, AutoText, Label or Icon is
            // missing, and the GetComponent call on it then throws, so the prefab needs all four
            // children.
            _toggle = transform.Find("Toggle").GetComponent<Toggle>();
            _autoText = transform.Find("AutoText").GetComponent<Text>();
            _btnText = transform.Find("Label").GetComponent<Text>();
            _icon = transform.Find("Icon").GetComponent<Image>();
            _toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

        public void SetBtnClickCallback(UnityEngine.Events.UnityAction callback)
        {
            // AddListener adds to the existing listeners, so calling this twice with the same
            // callback makes it run twice per click.
            _button.onClick.AddListener(callback);
        }

        private void OnToggleValueChanged(bool isOn)
        {
            Debug.Log($"============OnToggleValueChanged========={isOn.ToString()}");
            _autoText.gameObject.SetActive(isOn);
            _icon.transform.LocalPositionY(isOn ? 10 : 0);
            // ShowCenterTip decides on its own whether a tip is shown, so the label and icon
            // change happen on every toggle change.
            ShowCenterTip(isOn);
        }

        private void ShowCenterTip(bool isOn)
        {
            // SetBtnEnable(true) sets interactable before clearing isOn, so the
            // OnToggleValueChanged(false) that clearing triggers reaches this return and posts no
            // cancel tip.
            if(_button.interactable) return;//按钮能点击说明自动按钮没开启
            string content = string.Empty;
            switch (_btnType)
            {
                case DownPanelBtnType.Quit:
                    content = isOn ? DummyWorld.Language.GetText("Common.autoLogoutTips") : DummyWorld.Language.GetText("Common.cancelAutoLogoutTips");
                    EventCenter.Invoke("CommonUIEvent.UpdateAutoQuitIcon", isOn);
                    break;
                case DownPanelBtnType.Switch:
                    content = isOn ? DummyWorld.Language.GetText("Common.autoSwitchTips") : DummyWorld.Language.GetText("Common.cancelAutoSwitchTips");
                    EventCenter.Invoke("CommonUIEvent.UpdateAutoSwitchIcon", isOn);
                    break;
                case DownPanelBtnType.Stand:
                    content = isOn ? DummyWorld.Language.GetText("Common.autoStandTips") : DummyWorld.Language.GetText("Common.cancelAutoStandTips") ;
                    EventCenter.Invoke("CommonUIEvent.UpdateAutoStandIcon", isOn);
                    break;
            }
            // For a DownPanelBtnType outside the three cases, no icon-update event is raised, but
            // the centre-tip event is still invoked with the unfilled content.
            EventCenter.Invoke("CommonUIEvent.OpenCenterTip", content);
        }

        public void SetBtnEnable(bool enable)
        {
            _button.interactable = enable;
            _btnText.raycastTarget = enable;
            // The toggle is usable exactly when the button is not. Re-enabling also clears the
            // toggle, which runs OnToggleValueChanged(false), hiding AutoText and lowering the
            // icon.
            _toggle.interactable = !enable;
            if (enable) _toggle.isOn = false;
        }
    }
}
