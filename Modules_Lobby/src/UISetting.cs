/*
 * Runs the settings window as a single reused instance. It shows the user's profile, music volume,
 * sound and vibration switches, links out, the version, and a language switch available only
 * outside production. OnStart finds the child nodes and wires listeners once. OnShow fills
 * everything from Global.user and Settings on each open. Its bool parameter, when true, means the
 * window was opened inside a game room. Each handler writes straight to Settings or calls a
 * platform service and redraws only the control it changed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class UISetting : UISingletonWindow<UISetting>
    {
        public override string Bundle
        {
            get { return "Modules_Lobby/SettingModule/SettingPrefab/UISetting"; }
        }
        
        public override DummyWorld.WinType WinType
        {
            // The value is spelled Middel, as the enum defines it.
            get { return DummyWorld.WinType.Middel; }
        }

        private Slider _musicSlider;
        private Button _soundSwitchBtn, _vibrateSwitchBtn, _fbBtn, _evaluateBtn, _updateBtn;
        private GameObject _grilIcon, _boyIcon;
        private GameObject _updateRedDot;
        private Text _userName;
        private Text _userId;
        private Text _version;
        private Text _languageText;
        
        private Avatar _userAvatar;
        private Button _switchAccountBtn;
        private Button _closeBtn;
        private Button _switchLanguageBtn;

        /// <summary>
        /// All paths are relative to the content child of the prefab. A missing node throws here,
        /// before any listener is attached.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            var content = transform.Find("content");
            _musicSlider = content.Find("musicNode/Slider").GetComponent<Slider>();
            _soundSwitchBtn = content.Find("soundNode/soundSwitchBtn").GetComponent<Button>();
            _vibrateSwitchBtn = content.Find("vibrateNode/vibrateSwitchBtn").GetComponent<Button>();
            _fbBtn = content.Find("fbNode").GetComponent<Button>();
            _evaluateBtn = content.Find("evaluateNode").GetComponent<Button>();
            _updateBtn = content.Find("updateNode").GetComponent<Button>();
            // The red dot sits under the update button and is shown from OnShow when an APK update
            // is needed.
            _updateRedDot = _updateBtn.transform.Find("redDot").gameObject;
            var userInfo = content.Find("userInfo");
            _grilIcon = userInfo.Find("grilIcon").gameObject;
            _boyIcon = userInfo.Find("boyIcon").gameObject;
            _userName = userInfo.Find("userName").GetComponent<Text>();
            _userId = userInfo.Find("userId").GetComponent<Text>();
            _version = content.Find("version").GetComponent<Text>();
            var avatarNode = userInfo.Find("Avatar");
            _userAvatar = new Avatar(avatarNode);
            _switchAccountBtn = content.Find("switchAccountBtn").GetComponent<Button>();
            _switchLanguageBtn = content.Find("switchLanguageBtn").GetComponent<Button>();
            _languageText = content.Find("switchLanguageBtn/text").GetComponent<Text>();
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            
            _musicSlider.onValueChanged.AddListener(OnMusicValueChange);
            _soundSwitchBtn.onClick.AddListener(OnClickSoundSwitchBtn);
            _vibrateSwitchBtn.onClick.AddListener(OnClickVibrateSwitchBtn);
            _fbBtn.onClick.AddListener(OnClickFbBtn);
            _evaluateBtn.onClick.AddListener(OnClickEvaluateBtn);
            _updateBtn.onClick.AddListener(OnClickUpdateBtn);
            _switchAccountBtn.onClick.AddListener(OnClickSwitchAccountBtn);
            // The close button calls the window's own Close directly.
            _closeBtn.onClick.AddListener(Close);
            _switchLanguageBtn.onClick.AddListener(OnSwitchLanguageBtnClick);
            
            SetLanguageText();
        }

        /// <summary>
        /// The label names the language the button will switch to, not the current one. For
        /// example, while Thai is active it reads Chinese.
        /// </summary>
        private void SetLanguageText()
        {
            if (DummyWorld.LanguageController.CurrentLanguage == "Thai")
            {
                _languageText.text = "Chinese";
            }
            else
            {
                _languageText.text = "Thai";
            }
        }
        
        /// <summary>
        /// Only two languages are cycled. Any language other than Thai switches to Thai.
        /// </summary>
        private void OnSwitchLanguageBtnClick()
        {
            if(DummyWorld.LanguageController.CurrentLanguage == "Thai")
            {
                DummyWorld.LanguageController.CurrentLanguage = "Chinese";
            }
            else
            {
                DummyWorld.LanguageController.CurrentLanguage = "Thai";
            }
            
            SetLanguageText();
            
            // Initialize reloads language data for the new setting. Fonts are refreshed only after
            // it reports ready.
            DummyWorld.LanguageController.Initialize();
            
            DummyWorld.CoroutineProxy.Start(ReLoadLanguage());
            
        }
        
        private System.Collections.IEnumerator ReLoadLanguage()
        {
            // wait until manager initialize to refresh
            yield return new WaitUntil(() =>
            {
                // Checked once per frame until the controller finishes, which may be immediate.
                return DummyWorld.LanguageController.IsInitialized;
            });
            
            // Broadcasts with no payload so open views can swap fonts and text for the new
            // language.
            DummyWorld.EventCenter.Invoke("EventNames.FontReloaded", null);
        }

        /// <summary>
        /// A second call while the window is open does nothing, so the room flag of the open
        /// instance isn't updated.
        /// </summary>
        public static void Show(bool isInRoom)
        {
            if (!Instance.IsOpened)
            {
                Instance.Open(isInRoom);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            var isInRoom = false;
            // A missing parameter counts as not being in a room.
            if (param != null)
            {
                isInRoom = (bool)param;
            }
            // User Info
            _userAvatar.BindData(Global.user.sPic, Global.user.gender,true,Global.user.vipLevel);
            _userName.SetTextWithEllipsis(Global.user.name);
            _userId.text = DummyWorld.StringUtils.ToString(Global.user.uid, "");
            // Exactly one of the two gender icons is active, chosen by IsMale.
            _grilIcon.SetActive(!Global.user.IsMale());
            _boyIcon.SetActive(Global.user.IsMale());

            // Setting info
            _musicSlider.value = Settings.music;
            // The stored flag is soundOff, so it is inverted to get the switch's on state.
            // Vibration is stored as on and passed as is.
            SetSwitchBtn(_soundSwitchBtn, !Settings.soundOff);
            SetSwitchBtn(_vibrateSwitchBtn, Settings.vibrate);

            // Switching account is hidden while in a room.
            _switchAccountBtn.gameObject.SetActive(!isInRoom);
            _updateRedDot.SetActive(LobbyMgr.Instance.NeedUpdateApk());
            // For example, versionCode 12 with hotfix 3 shows V12_3.
            _version.text = "V" + DummyWorld.GameSettings.Instance.versionCode + "_" + DummyWorld.GameGlobal.hotfixVersion;
            
            // In Editor or using develop server, we can change language
            _switchLanguageBtn.gameObject.SetActive(Application.isEditor || !DummyWorld.GameSettings.Instance.IsUsingProductionHost);
        }

        private void OnMusicValueChange(float value)
        {
            // Writes on every slider change, with no debounce or confirmation.
            Settings.music = value;
        }

        /// <summary>
        /// Each switch button has open and close children, and exactly one is active.
        /// </summary>
        private void SetSwitchBtn(Button btn, bool isOpen)
        {
            btn.transform.Find("open").gameObject.SetActive(isOpen);
            btn.transform.Find("close").gameObject.SetActive(!isOpen);
        }

        private void OnClickSoundSwitchBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            
            // Flipped in Settings first, then the button is redrawn from the stored value so the
            // view matches what was saved.
            Settings.soundOff = !Settings.soundOff;
            SetSwitchBtn(_soundSwitchBtn, !Settings.soundOff);
        }

        private void OnClickVibrateSwitchBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            
            Settings.vibrate = !Settings.vibrate;
            SetSwitchBtn(_vibrateSwitchBtn, Settings.vibrate);
        }

        private void OnClickFbBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            
            DummyWorld.NativeInterface.OpenFacebookPages(Global.settingConfig.fansUrl, string.Format("fb://page/{0}",Global.settingConfig.fansPageId));
        }

        private void OnClickEvaluateBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            
            Application.OpenURL(Global.settingConfig.storeUrl);
        }

        private void OnClickUpdateBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            
            // Rechecks the update need on click rather than trusting the red dot drawn at show
            // time.
            if (LobbyMgr.Instance.NeedUpdateApk())
            {
                var data = new UIDialogNormalData();
                data.content = DummyWorld.Language.GetText("Setting.notTheLatestVersion", true);
                data.confirmText = DummyWorld.Language.GetText("Setting.updateNow", true);
                // Only the outdated case has a confirm action, which opens the store page. The
                // up-to-date dialog just closes.
                data.confirmCallback = delegate
                {
                    Application.OpenURL(Global.settingConfig.storeUrl);
                };
                UIDialogNormal.Show(data);
            }
            else
            {
                var data = new UIDialogNormalData();
                data.content = DummyWorld.Language.GetText("Setting.alreadyTheLatestVersion", true);
                data.confirmText = DummyWorld.Language.GetText("Common.confirm", true);
                UIDialogNormal.Show(data);
            }
        }

        private void OnClickSwitchAccountBtn()
        {
            // Logs out first, then closes this window.
            Singleton<GameController>.Instance.Logout();
            Close();
        }
    }
}
