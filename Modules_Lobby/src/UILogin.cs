/*
 * Runs the login window. OnStart picks the iPhone panel (with an Apple button) or the default
 * panel (with a Google button), wires the buttons and subscribes to the login and DLL-load events.
 * Pressing a login button calls LoginInfo with a login type and disables the buttons until
 * LoginSucce or LoginFail arrives. On success the panel is hidden and a progress bar coroutine
 * runs to a random 90–97%; the DLL-load-end event finishes it at 100% and hides it. Rapid taps on
 * a hidden debug button reveal an input field whose text is matched against fixed commands that
 * toggle debug logging or switch the server environment.
 */
using System;
using System.Collections;
using DummyWorld;
using DummyWorld.HttpConnection.Protos;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Modules_Lobby
{
    public class UILogin : UISingletonWindow<UILogin>
    {
        #region config
        /// <summary>
        /// Exact texts that OnInputConfirmBtnClicked matches with a case-sensitive switch; any
        /// other text shows "Command Error".
        /// </summary>
        private const string INNERENV = "INNER@RALLARO";
        private const string HKENV = "HK@RALLARO";
        private const string PUBENV = "PUB@RALLARO";
        private const string THENV = "TH@RALLARO";
        private const string DEBUGON = "DEBUGON@RALLARO";
        private const string DEBUGOFF = "DEBUGOFF@RALLARO";
        #endregion

        private Transform _loginButtonPanel;
        private Transform _loginButtonPanelOfApple;
        /// <summary>
        /// Only one of _googleBtn and _appleBtn is assigned, depending on Utils.IsIPhone in
        /// OnStart.
        /// </summary>
        private Button _fbBtn;
        private Button _lineBtn;
        private Button _googleBtn;
        private Button _guestBtn;
        private Button _appleBtn;
        private Button _feedbackBtn;
        
        private Button _debugBtn;
        private Button _inputConfirmBtn;
        private Slider _loadProgressSlider;
        private InputField _debugInput;
        private Text _versionLabel;

        private Coroutine _loadProgressHandle;
        /// <summary>
        /// Seconds the post-login progress animation takes to reach its random target.
        /// </summary>
        private float _loadProgressNormalTime = 0.5f;
        /// <summary>
        /// Longest gap in seconds between debug taps; the code multiplies it by 1000 before
        /// comparing it with the timestamp difference.
        /// </summary>
        private const float CLICK_INTERVAL = 0.3f;
        private const int CLICK_COUNT = 10;
        private int _debugBtnClickCount = 0;
        /// <summary>
        /// -1 means no debug tap yet.
        /// </summary>
        private long _lastClickTime = -1;

        public override string Bundle
        {
            get { return "Modules_Lobby/LoginModule/LoginPrefab/UILogin"; }
        }

        public override WinType WinType
        {
            get { return WinType.None; }
        }

        #region system override

        protected override void OnStart()
        {
            base.OnStart();
            isPlayCloseAudio = false;
            _loginButtonPanel = transform.Find("login_bg/LoginButtonPanel");
            _loginButtonPanelOfApple = transform.Find("login_bg/LoginButtonPanelApple");
            _feedbackBtn = transform.Find("login_bg/feedback_btn").GetComponent<Button>();
            // The choice of panel decides which platform button gets assigned and wired; the other
            // panel is hidden.
            if( Utils.IsIPhone() )
            {
                _loginButtonPanel.gameObject.SetActive(false);
                _loginButtonPanelOfApple.gameObject.SetActive(true);
                
                _fbBtn = _loginButtonPanelOfApple.Find("login_fb_btn").GetComponent<Button>();
                _lineBtn = _loginButtonPanelOfApple.Find("login_line_btn").GetComponent<Button>();
                _appleBtn = _loginButtonPanelOfApple.Find("login_apple_btn").GetComponent<Button>();
                _guestBtn = _loginButtonPanelOfApple.Find("login_guest_btn").GetComponent<Button>();
                
                _appleBtn.onClick.AddListener(OnAppleBtnClick);
            }
            else
            {
                _loginButtonPanel.gameObject.SetActive(true);
                _loginButtonPanelOfApple.gameObject.SetActive(false);
                
                _fbBtn = _loginButtonPanel.Find("login_fb_btn").GetComponent<Button>();
                _lineBtn = _loginButtonPanel.Find("login_line_btn").GetComponent<Button>();
                _googleBtn = _loginButtonPanel.Find("login_google_btn").GetComponent<Button>();
                _guestBtn = _loginButtonPanel.Find("login_guest_btn").GetComponent<Button>();
                
                _googleBtn.onClick.AddListener(OnGoogleBtnClick);
            }
            _debugBtn = transform.Find("login_bg/DebugBtn").GetComponent<Button>();
            _debugInput = transform.Find("login_bg/InputField").GetComponent<InputField>();
            _inputConfirmBtn = transform.Find("login_bg/InputField/Button").GetComponent<Button>();
            _loadProgressSlider = transform.Find("login_bg/load_progress").GetComponent<Slider>();
            _versionLabel = transform.Find("login_bg/version_label").GetComponent<Text>();

            _debugBtn.onClick.AddListener(OnDebugBtnClicked);
            _inputConfirmBtn.onClick.AddListener(OnInputConfirmBtnClicked);
            _fbBtn.onClick.AddListener(OnFBBtnClick);
            _lineBtn.onClick.AddListener(OnLineBtnClick);
            _guestBtn.onClick.AddListener(OnGuestBtnClick);
            _feedbackBtn.onClick.AddListener(OnFeedbackBtnClick);
            
            
            EventCenter.AddListener("EventNames.LoginSucce", OnLoginSucce);
            EventCenter.AddListener("EventNames.LoginFail", OnLoginFail);
            EventCenter.AddListener("EventNames.UpdateLoginButtonStatus", OnUpdateLoginButtonPanelStatus);
            EventCenter.AddListener("LobbyEventNames.EvtLoginLoadDllEnd", OnLoadDllEnd);

            // Shows "V", the version code, "_" and the hotfix version.
            _versionLabel.text = "V" + GameSettings.Instance.versionCode + "_" + GameGlobal.hotfixVersion;

            // A GameRunningStatus object is created only when a non-production host is in use.
            if ( !GameSettings.Instance.IsUsingProductionHost )
            {
                var g = new GameObject();
                g.AddComponent<GameRunningStatus>();
                g.name = "GameRunningStatus";
            }
        }
        private void OnDebugBtnClicked()
        {
            var curTs = DateTimeUtils.GetTimeStamp(true);
            CDebug.Log(DebugType.Login, "[Login] OnDebugBtnClicked _debugBtnClickCount = " + _debugBtnClickCount);
            if ( _lastClickTime > -1 )
            {
                // A tap more than 0.3 s after the previous one starts the count again at 1.
                if ( curTs - _lastClickTime > CLICK_INTERVAL * 1000 )
                    _debugBtnClickCount = 1;
                else
                {
                    // The check runs before the increment, so the field appears on the 12th tap in
                    // a row, when the count already stands at 11.
                    if ( _debugBtnClickCount > CLICK_COUNT )
                    {
                        _debugInput.gameObject.SetActive(true);
                        _guestBtn.gameObject.SetActive(true);
                        _googleBtn.gameObject.SetActive(Utils.IsAndroid()    );
                    }
                    _debugBtnClickCount++;
                }
            }
            else
            {
                _debugBtnClickCount = 1;
            }

            _lastClickTime = curTs;
        }
        
        private void OnInputConfirmBtnClicked()
        {
            switch ( _debugInput.text )
            {
                case DEBUGON:
                    CDebug.EnableDebugLog(true);
                    UITopTip.Show("debug log was on");
                    break;
                case DEBUGOFF:
                    CDebug.EnableDebugLog(false);
                    UITopTip.Show("debug log was off");
                    break;
                case INNERENV:
                    GameSettings.Instance.SetupInnerCgi();
                    UITopTip.Show("Switch to inner env");
                    break;
                case HKENV:
                    GameSettings.Instance.SetupHkCgi();
                    UITopTip.Show("Switch to hk env");
                    break;
                case PUBENV:
                    GameSettings.Instance.SetupPubCgi();
                    UITopTip.Show("Switch to pub env");
                    break;
                case THENV:
                    GameSettings.Instance.SetupThCgi();
                    UITopTip.Show("Switch to thai env");
                    break;
                default:
                    UITopTip.Show("Command Error");
                    break;
            }
            
            // The field is hidden after any command, whether or not it matched.
            _debugInput.gameObject.SetActive(false);
        }
        
        protected override void OnShow()
        {
            base.OnShow();
            Global.CurrentSceneType = SceneType.Login;
            // Passing false shows the panel, since UpdateLoginButtonPanelStatus inverts its flag;
            // the buttons are then enabled.
            UpdateLoginButtonPanelStatus(false);
            UpdateLoginButtonStatus(true);
            // Guest login shows only in the review environment, in the editor, or off the
            // production host.
            _guestBtn.gameObject.SetActive(GameGlobal.isReviewEnv || Application.isEditor || !GameSettings.Instance.IsUsingProductionHost );
            if ( Utils.IsAndroid() )
            {
                // On Android the Google button shows only on the production host.
                _googleBtn.gameObject.SetActive(GameSettings.Instance.IsUsingProductionHost);
            }
        }

        #endregion

        private void OnLoginSucce(object agr)
        {
            // true hides the button panel once login has succeeded.
            UpdateLoginButtonPanelStatus(true);
            UpdateLoginButtonStatus(false);
            _guestBtn.gameObject.SetActive(false);
            PlayLoadProgressAnim();
        }
        
        private void OnLoginFail(object agr)
        {
            UpdateLoginButtonPanelStatus(false);
            UpdateLoginButtonStatus(true);
        }

        //唤起facebook登陆
        private void OnFBBtnClick()
        {
            LoginInfo.Instance.LoginByType(LoginType.Facebook, true);
            UpdateLoginButtonStatus(false);
        }

        //唤起line登陆
        private void OnLineBtnClick()
        {
            LoginInfo.Instance.LoginByType(LoginType.Line, true);
            UpdateLoginButtonStatus(false);
        }
        //唤起google play登陆
        private void OnGoogleBtnClick()
        {
            LoginInfo.Instance.LoginByType(LoginType.Google, true);
            UpdateLoginButtonStatus(false);
        }

        private void OnAppleBtnClick()
        {
            LoginInfo.Instance.LoginByType(LoginType.Apple, true);
            UpdateLoginButtonStatus(false);
        }
        //游客登陆
        private void OnGuestBtnClick()
        {
            LoginInfo.Instance.LoginByType(LoginType.Guest, true);
            UpdateLoginButtonStatus(false);
        }
        
        private void OnFeedbackBtnClick()
        {
            EventCenter.Invoke("CommonUIEvent.OpenRoomFeedback", null);
        }

        private void OnUpdateLoginButtonPanelStatus(object agr = null)
        {
            // The event argument must be a boxed bool; null or any other type makes the cast
            // throw.
            bool isShowButton = (bool) agr;
            UpdateLoginButtonPanelStatus(isShowButton);
        }

        //更新登陆按钮panel的显示状态
        private void UpdateLoginButtonPanelStatus(bool status)
        {
            // The flag means "hide the buttons": true turns off whichever panel this platform
            // uses.
            if( Utils.IsIPhone() )
            {
                _loginButtonPanelOfApple.gameObject.SetActive(!status);
            }
            else
            {
                _loginButtonPanel.gameObject.SetActive(!status);
            }
        }

        //更新登陆按钮的可使用状态
        private void UpdateLoginButtonStatus(bool status)
        {
            _fbBtn.interactable = status;
            _lineBtn.interactable = status;
            _guestBtn.interactable = status;
            // Only the button assigned for this platform is touched.
            if( Utils.IsIPhone() )
            {
                _appleBtn.interactable = status;
            }
            else
            {
                _googleBtn.interactable = status;
            }
        }

        private void OnLoadDllEnd(object agr)
        {
            StopLoadProgressAnim();   
            // Runs the bar from its current value to full in 0.05 s.
            _loadProgressHandle = CoroutineProxy.Start(UpdateLoadProgress(1, 0.05f));
        }

        private void PlayLoadProgressAnim()
        {
            _loadProgressSlider.value = 0;
            // Next(90, 98) excludes 98, so the target is 0.90 to 0.97.
            var nextTarget = new System.Random().Next(90, 98);
            // Stops any running animation first, so that two coroutines never move the slider at
            // once.
            StopLoadProgressAnim();
            _loadProgressHandle = CoroutineProxy.Start(UpdateLoadProgress(nextTarget / 100f, _loadProgressNormalTime));
        }

        private IEnumerator UpdateLoadProgress(float target, float time)
        {
            _loadProgressSlider.gameObject.SetActive(true);
            float curProgress = _loadProgressSlider.value;
            // Splits the distance into time / 0.016 equal steps, one per frame: going from 0 to
            // 0.95 in 0.5 s gives 31.25 steps of about 0.0304 each.
            float speed = (target - curProgress) / (time / 0.016f);
            CDebug.Log(DebugType.Login, "[UILogin UpdateLoadProgress] curProgress = {0} target = {1} speed = {2}", curProgress, target, speed);
            
            // curProgress is not updated inside the loop; the loop ends when the slider reaches
            // the target and StopLoadProgressAnim stops the coroutine held in _loadProgressHandle.
            while ( target > curProgress )
            {
                yield return Yielders.EndOfFrame;
                _loadProgressSlider.value += speed;
                if( _loadProgressSlider.value >= target)
                {
                    StopLoadProgressAnim();
                }
                // Only the final run to 1 reaches this, and it hides the bar once it is full.
                if ( _loadProgressSlider.value >= 1)
                {
                    _loadProgressSlider.gameObject.SetActive(false);
                }
            }
        }

        private void StopLoadProgressAnim()
        {
            // Does nothing when no animation is running, and clears the handle so a later call
            // cannot stop the same coroutine twice.
            if ( _loadProgressHandle != null )
            {
                CoroutineProxy.Stop(_loadProgressHandle);
                _loadProgressHandle = null;
            }
        }
    }
}
