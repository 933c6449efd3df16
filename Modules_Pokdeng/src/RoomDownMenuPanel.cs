/*
 * Runs the room's bottom menu, which slides on its anchored Y, and routes its five buttons to game
 * actions. The constructor finds and wires the buttons. Show and Hide only slide the panel, and
 * Hide also runs the stored hide callback. Each button handler hides the panel and plays the click
 * sound before acting. CheckAuto lets a caller trigger whichever leave action's button is switched
 * on.
 */
using System;
using DG.Tweening;
using DummyWorld;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class RoomDownMenuPanel
    {
        private static Color s_enableColor = new Color(218 / 255f, 219 / 255f, 253 / 255f, 1);
        private static Color s_disableColor = new Color(129 / 255f, 129 / 255f, 129 / 255f, 1);

        private Transform _transform;
        private DownPanelBtn _returnBtn;
        private DownPanelBtn _switchBtn;
        private DownPanelBtn _standUpBtn;
        private Button _settingBtn;
        private Button _helpBtn;

        /// <summary>
        /// Only one callback is kept; SetHideCallback replaces it. It runs on every Hide, including
        /// those made by the button handlers.
        /// </summary>
        private Action _hideCallback;
        /// <summary>
        /// The magnitude of the anchored y of the shown and hidden positions: -218 for shown, +218
        /// for hidden.
        /// </summary>
        private float _downPanelMoveY = 218f;

        public RoomDownMenuPanel(Transform tr)
        {
            _transform = tr;
            Init();
        }

        private void Init()
        {
            var menuPanel = _transform.Find("menuPanel");
            _returnBtn = new DownPanelBtn(menuPanel.Find("returnBtn"), DownPanelBtnType.Quit);
            _switchBtn = new DownPanelBtn(menuPanel.Find("switchBtn"), DownPanelBtnType.Switch);
            _standUpBtn = new DownPanelBtn(menuPanel.Find("standUpBtn"), DownPanelBtnType.Stand);
            _settingBtn = menuPanel.Find("settingBtn").GetComponent<Button>();
            _helpBtn = menuPanel.Find("helpBtn").GetComponent<Button>();
            _returnBtn.SetBtnClickCallback(OnClickReturnBtn);
            _switchBtn.SetBtnClickCallback(OnClickSwitchBtn);
            _standUpBtn.SetBtnClickCallback(OnClickStandUpBtn);
            _settingBtn.onClick.AddListener(OnClickSettingBtn);
            _helpBtn.onClick.AddListener(OnClickHelpBtn);
        }

        public void Show()
        {
            UpdateDownPanelStatus(true);
        }

        public void Hide()
        {
            UpdateDownPanelStatus(false);
            if (_hideCallback != null)
            {
                _hideCallback();
            }
        }

        /// <summary>
        /// Enables or disables the three leave buttons together. The setting and help buttons are
        /// not affected.
        /// </summary>
        public void SetLeaveTableBtnEnabled(bool enabled)
        {
            _returnBtn.SetBtnEnable(enabled);
            _switchBtn.SetBtnEnable(enabled);
            _standUpBtn.SetBtnEnable(enabled);
        }

        public void SetHideCallback(Action callback)
        {
            _hideCallback = callback;
        }

        private void UpdateDownPanelStatus(bool status)
        {
            // Passing true moves the panel to -218 and passing false moves it to +218. DOKill
            // cancels any slide already running.
            float targetPosY = status ? -_downPanelMoveY : _downPanelMoveY;
            _transform.DOKill();
            _transform.GetComponent<RectTransform>().DOAnchorPosY(targetPosY, 0.2f);
        }

        private void OnClickReturnBtn()
        {
            Hide();
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            PokdengGameMgr.Instance.Logout();
        }

        private void OnClickSwitchBtn()
        {
            Hide();
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            PokdengGameMgr.Instance.SwitchTable();
        }

        /// <summary>
        /// A banker gets a tip and no request is sent. A player in a hand must confirm a dialog
        /// before the stand-up request goes out. Anyone else sends it at once.
        /// </summary>
        private void OnClickStandUpBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            Hide();
            if (UIPokdeng.Instance.IsSelfBanker)
            {
                CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.bankerStandUpTips", true), 2f, true);
            }
            else
            {
                // Built before the branch so the dialog's confirm closure can send the same
                // request data.
                PokdengStandUpReqData data = new PokdengStandUpReqData(Global.user.loginKey);
                if (UIPokdeng.Instance.IsSelfPlaying)
                {
                    CommonUIMgr.ShowDialogNormal(Language.GetText("Pokdeng.playingStandUpTips", true), () =>
                    {
                        PokdengSocket.Instance.SendPacket("PokdengEvent.ReqStandUp", data);
                    }, null);
                }
                else PokdengSocket.Instance.SendPacket("PokdengEvent.ReqStandUp", data);
            }
        }

        private void OnClickSettingBtn()
        {
            Hide();
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            CommonUIMgr.ShowSetting();
        }

        private void OnClickHelpBtn()
        {
            Hide();
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UISingletonWindow<UIPokdengGameRule>.Instance.Open();
        }

        /// <summary>
        /// Only the first switched-on button, in the order return, switch, stand up, has its
        /// handler run. The return value reads IsOn again after that handler has run.
        /// </summary>
        public bool CheckAuto()
        {
            if (_returnBtn.IsOn)OnClickReturnBtn();
            else if (_switchBtn.IsOn)OnClickSwitchBtn();
            else if (_standUpBtn.IsOn)OnClickStandUpBtn();
            return _returnBtn.IsOn || _switchBtn.IsOn || _standUpBtn.IsOn;
        }
        
    }
}
