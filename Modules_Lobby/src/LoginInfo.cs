/*
 * Runs the lobby login as a step machine. ExecuteLoginProgress moves _status one LoginStatus step
 * forward and runs that step, and each asynchronous step calls it again when it finishes: the
 * update check, the platform SDK callback, the server HTTP reply and module loading. Facebook,
 * Line, Google and Apple logins store their token encrypted in PlayerPrefs under a key chosen by
 * Global.loginType, and a cached token or id lets a later login skip the SDK and go straight to
 * the server request. On success the reply fills Global.user and GameGlobal, module DLLs load
 * alongside three extra lobby requests, and EnterGame either tries to rejoin a table from the
 * reconnect list or opens the lobby. Each failure handler here ends in LoginRequestFail, which
 * puts the machine back to None and re-enables the login button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using DummyWorld;
using Line.LineSDK;
using UnityEngine;
using UnityEngine.Events;
using ThinkingAnalytics;
using LitJson;

namespace Modules_Lobby
{
    /// <summary>
    /// 管理登录过程及数据
    /// </summary>
    public class LoginInfo : Singleton<LoginInfo>
    {
        /// <summary>
        /// Holds the outcome of the current attempt. ExecuteLoginProgress will not advance while
        /// IsSuccess is false, and ResetStatus puts it back to success.
        /// </summary>
        public class ResultInfo
        {
            public bool IsSuccess { get; private set; }
            public string Message { get; private set; }
            // 网络情况不好需要展示重试面板
            public bool ShowRetryPanel { get; private set; }

            /// <summary>
            /// Returns to the initial state: success, no message, no retry panel. It is reached
            /// through ResetStatus on every restart, failure and finish.
            /// </summary>
            public void Reset()
            {
                IsSuccess = true;
                Message = null;
                ShowRetryPanel = false;
            }

            /// <summary>
            /// Marks the attempt failed so that later ExecuteLoginProgress calls stop. In this
            /// class each call is followed by LoginRequestFail, whose ResetStatus clears the mark
            /// again.
            /// </summary>
            public void SetFail(string message = null, bool showRetryPanel = false)
            {
                IsSuccess = false;
                ShowRetryPanel = showRetryPanel;
            }
        }

        // 登录状态
        public enum LoginStatus
        {
            /// <summary>
            /// ExecuteLoginProgress advances by adding one to the current value, so the order of
            /// these members is the order of the login steps. Reordering or inserting members
            /// changes the flow.
            /// </summary>
            None,
            // 检查更新
            CheckUpdate,
            // 平台登录
            PlatformAuth,
            // 服务器登录
            LoginServer,
            // 加载Dll
            LoginDll,
            // 完成
            Done,
        }

        /// <summary>
        /// The step most recently started; None means idle. ChangeLoginStatus is the only writer.
        /// </summary>
        private LoginStatus _status = LoginStatus.None;
        /// <summary>
        /// Set only by LoginByType. It lets a retry skip the button wait in PlatformAuth, and it
        /// tells ClecnFBAndLineTokenCache which provider's cache to drop.
        /// </summary>
        private int _lastLoginType = LoginType.None;
        /// <summary>
        /// When true, PlatformAuth does not start the stored auto-login, even on the first pass.
        /// </summary>
        public bool IsOnlyShowLoginUI { get; private set; } = false;
        private ResultInfo _resultInfo = new ResultInfo();

        private const string FBID_CACHE_FILE = "cache/fbidCache";
        private const string FB_ACCESS_TOKEN_CACHE_FILE = "cache/fbAccessToken";
        /// <summary>
        /// Appended to every token or id before encryption and stripped after decryption.
        /// FBID_ENCRYPT_KEY is the XXTEA key used in both directions.
        /// </summary>
        private const string FBID_FLAG_STRING = "<FBID_FLAG_STRING>";
        private const string FBID_ENCRYPT_KEY = "<FBID_ENCRYPT_KEY>";

        /// <summary>
        /// 自动登录类型
        /// </summary>
        private int _autoLoginType = LoginType.None;
        /// <summary>
        /// Persisted in PlayerPrefs under "AutoLoginType", with the backing field as a cache. None
        /// counts as not yet loaded, so while the stored value is None every read goes back to
        /// PlayerPrefs. The setter writes through at once.
        /// </summary>
        private int AutoLoginType
        {
            get
            {
                if (_autoLoginType != LoginType.None)
                {
                    return _autoLoginType;
                }
                _autoLoginType = PlayerPrefs.GetInt("AutoLoginType", LoginType.None);
                return _autoLoginType;
            }
            set
            {
                _autoLoginType = value;
                PlayerPrefs.SetInt("AutoLoginType", _autoLoginType);
            }
        }

        // 是否是第一次登录
        private bool _isFirstLogin = true;

        // 登录额外请求是否全部完成
        private bool _loginExtraRequestStatus = false;

        /// <summary>
        /// Back to None, so the next ExecuteLoginProgress starts again at CheckUpdate.
        /// </summary>
        public void ResetStatus()
        {
            ChangeLoginStatus(LoginStatus.None);
            _resultInfo.Reset();
        }

        /// <summary>
        /// 开始进入登录场景
        /// </summary>
        public void ChangeToLoginScene()
        {
            // ResetStatus has to come first. From None the following call advances to CheckUpdate,
            // which begins the whole chain.
            ResetStatus();
            UISingletonWindow<UILogin>.Instance.Open();
            ExecuteLoginProgress();
        }

        /// <summary>
        /// 平台登录授权
        /// </summary>
        private void PlatformAuth()
        {
            // PlatformAuth has three outcomes. On the first pass with a stored type, it auto-logs
            // in with that type. If a type was already chosen through LoginByType, as on a retry
            // after LoginRequestFail, it goes straight on to LoginServer. Otherwise the machine
            // stays at PlatformAuth until the player presses a login button and LoginByType
            // continues it.
            CDebug.Log(DebugType.Temp, "[LoginMgr PlatformAuth] _isFirstLogin = {0} AutoLoginType = {1} IsOnlyShowLoginUI = {2}",
                _isFirstLogin, AutoLoginType, IsOnlyShowLoginUI);
            // 第一次登录, 且存储有自动登录类型, 执行自动登录
            if (_isFirstLogin && AutoLoginType != LoginType.None && !IsOnlyShowLoginUI)
            {
                LoginByType(AutoLoginType);
            }
            else if (_lastLoginType != LoginType.None)
            {
                ExecuteLoginProgress();
            }

            // Cleared after the first pass, so the stored auto-login is tried at most once for
            // this instance.
            _isFirstLogin = false;
        }

        private void ChangeLoginStatus(LoginStatus status)
        {
            // Setting the same status does nothing, so LoginSussess can pass LoginServer whether
            // or not the machine is already there.
            if (status == _status) return;
            _status = status;
        }

        /// <summary>
        /// 按照状态执行登录流程
        /// </summary>
        private void ExecuteLoginProgress()
        {
            // Example for a guest auto-login from a fresh start: None→CheckUpdate (one
            // frame)→PlatformAuth→LoginByType→Login→LoginServer (HTTP)→on retCode 0
            // LoginDll→Done→EnterGame, which resets to None. A value past Done matches no case,
            // and nothing runs.
            CDebug.Log(DebugType.Temp, "[LoginMgr ExecuteLoginProgress] _resultInfo.IsSuccess =  {0} {1}",
                _resultInfo.IsSuccess, _status);
            // 当信号为失败状态, 直接返回不往下步骤执行
            if (!_resultInfo.IsSuccess) return;

            // 当信号为成功状态, 则继续执行下一步
            ChangeLoginStatus(_status + 1);
            // Runs the step just entered. Each step's completion path calls back into this method
            // to move on.
            switch (_status)
            {
                // 检查更新
                case LoginStatus.CheckUpdate:
                    // Waits one frame and then continues; no check is made inside CheckUpdate
                    // itself.
                    CoroutineProxy.Start(CheckUpdate());
                    break;
                case LoginStatus.PlatformAuth:
                    PlatformAuth();
                    break;
                case LoginStatus.LoginServer:
                    LoginServer();
                    break;
                case LoginStatus.LoginDll:
                    CoroutineProxy.Start(LoadAllGameDll());
                    break;
                case LoginStatus.Done:
                    EnterGame();
                    break;
            }
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        private IEnumerator CheckUpdate()
        {
            yield return null;

            ExecuteLoginProgress();
        }

        /// <summary>
        /// 根据登录类型登录
        /// </summary>
        /// <param name="loginType">登录类型</param>
        /// <param name="readLocalAccount">是否读取存储的账户(进行自动登录)</param>
        public void LoginByType(int loginType, bool readLocalAccount = true)
        {
            // 关闭登录按钮
            EventCenter.Invoke("EventNames.UpdateLoginButtonStatus", false);
            // Stored before Login so that later retries and cache clearing know which provider was
            // picked.
            _lastLoginType = loginType;
            Login(loginType, readLocalAccount);
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginType">登录类型: 游客(0) / Fb(1) / Line(2)</param>
        /// <param name="readLocalAccount">是否读取本地账户会进行自动登录(自动登录时需要调用三方认证通过后做第一次本地登录获得账户信息)</param>
        private void Login(int loginType, bool readLocalAccount = true)
        {
            // Set first because every cache read and write below picks its PlayerPrefs key from
            // Global.loginType, and so does the loginType field of the server form.
            Global.loginType = loginType;
            CDebug.Log(DebugType.Temp, "[LoginMgr Login] loginType = {0}", loginType);

            // 游客登录
            if (loginType == LoginType.Guest)
            {
                // Guests need no platform token, so the machine moves on directly. That is
                // LoginServer when waiting at PlatformAuth, or CheckUpdate after a reset to None.
                ExecuteLoginProgress();
                return;
            }

            // Fb/Line登录
            var token = ReadCacheFbOrLineAccessToken();
            // A cached token or a cached id alone is enough to skip the SDK. On a miss the id
            // reader returns null and the token reader returns an empty string; IsNullOrEmpty
            // treats both alike.
            var cacheId = ReadCacheFbOrLineId();
            CDebug.Log(DebugType.Temp, "[LoginMgr Login] hasToken = {0} cacheId = {1}", !string.IsNullOrEmpty(token), cacheId);
            // 有本地缓存, 直接走下一步进行服务器认证
            if (!string.IsNullOrEmpty(token) || !string.IsNullOrEmpty(cacheId))
            {
                ExecuteLoginProgress();
                return;
            }
            // With no cache, the SDK call is asynchronous. Its callback caches the token, records
            // AutoLoginType and calls ExecuteLoginProgress. A type with no case here does nothing,
            // and the machine keeps waiting.
            switch (loginType)
            {
                // Fb
                case LoginType.Facebook:
                    FbManager.FBLogin(OnPlatformLoginSuccess, OnPlatformLoginFail);
                    break;
                // Line
                case LoginType.Line:
                    var scopes = new[] { "profile" };
                    LineSDK.Instance.Login(scopes, OnLineLoginCallback);
                    break;
                // Google
                case LoginType.Google:
                    GoogleLoginManager.GoogleLogin(true, OnGoogleLoginCallback);
                    break;
                // iOS Apple登录
                case LoginType.Apple:
                    AppleLoginManager.AppleLogin(OnAppleGetTokenCallback);
                    break;
            }
        }

        /// <summary>
        /// 苹果登录回调
        /// </summary>
        private void OnAppleGetTokenCallback(int errorCode, string userId)
        {
            CDebug.Log(DebugType.Temp, "OnAppleGetTokenCallback userId = " + userId + ", errorCode = " + errorCode);
            // Success needs errorCode 0 and a userId longer than two characters. The Apple userId
            // is kept in the access-token slot and later sent to the server as accessToken.
            if (errorCode == 0 && userId.Length > 2)
            {
                WriteCacheFbOrLineAccessToken(userId);
                AutoLoginType = LoginType.Apple;
                ExecuteLoginProgress();
            }
            else
            {
                LoginRequestFail();
            }
        }

        /// <summary>
        /// 当Line登录回调
        /// </summary>
        private void OnLineLoginCallback(Result<LoginResult> result)
        {
            // On success, the SDK's current access token is cached (not the profile) and the
            // machine advances. On failure, the Line tip is shown, the error is recorded and the
            // machine resets through LoginRequestFail.
            result.Match(
                (value) =>
                {
                    var profile = value.UserProfile;
                    CDebug.Log(DebugType.Temp, "[LoginMgr lineLoginSucce]");
                    WriteCacheFbOrLineAccessToken(LineSDK.Instance.CurrentAccessToken.Value);
                    AutoLoginType = LoginType.Line;
                    ExecuteLoginProgress();
                },
                (error) => {
                    CDebug.Log(DebugType.Temp, "[LoginMgr lineLoginFail] error = " + error);
                    UITopTip.Show(Language.GetText("Common.lineFailedTips"), null, 2);
                    _resultInfo.SetFail(error.Message);
                    LoginRequestFail();
                }
            );
        }

        /// <summary>
        /// 当Fb/Line登录回调
        /// </summary>
        private void OnPlatformLoginSuccess(string token)
        {
            // Re-enables the login button that LoginByType disabled, then caches the token and
            // advances.
            EventCenter.Invoke("EventNames.UpdateLoginButtonStatus", true);
            CDebug.Log(DebugType.Temp, "[LoginMgr OnPlatformLoginSuccess] hasToken = {0}", !string.IsNullOrEmpty(token));
            WriteCacheFbOrLineAccessToken(token);
            ExecuteLoginProgress();
            AutoLoginType = LoginType.Facebook;
        }

        /// <summary>
        /// Fb登录失败
        /// </summary>
        private void OnPlatformLoginFail(bool isCancel, string error)
        {
            // Records the failure and resets the machine, so the next button press starts again
            // from CheckUpdate.
            _resultInfo.SetFail(error);
            UITopTip.Show(Language.GetText("Common.fbLoginFail"), null, 2);
            LoginRequestFail();
            CDebug.Log(DebugType.Temp, "[LoginMgr OnPlatformLoginFail] error = {0} ", error);
        }

        /// <summary>
        /// 当Google登录回调
        /// </summary>
        private void OnGoogleLoginCallback(bool status, string token = "")
        {
            CDebug.Log(DebugType.Temp, "[LoginMgr OnGoogleLoginCallback] status = {0}", status);
            // A false status shows the Google tip and resets. On success the token, empty by
            // default, is cached only when it is non-empty, and the machine advances either way.
            if (!status)
            {
                UITopTip.Show(Language.GetText("Common.googleFailedTips"), null, 2);
                LoginRequestFail();
                return;
            }
            WriteCacheFbOrLineAccessToken(token);
            AutoLoginType = LoginType.Google;
            ExecuteLoginProgress();
        }

        /// <summary>
        /// 服务器方式登录
        /// </summary>
        public void LoginServer()
        {
            // The post goes through the event center rather than a direct call. The reply arrives
            // in OnRequestCallback with a return code and the parsed JSON.
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "user/login";
            reqData.wwwForm = ProduceLoginRequestForm();
            reqData.callback = OnRequestCallback;
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Http请求Server回调
        /// </summary>
        private void OnRequestCallback(int retCode, JsonData json)
        {
            CDebug.Log(DebugType.Temp, "[LobbyInfo OnRequestCallback] retCode = {0}", retCode);
            // 设置UserInfo信息
            if (retCode == 0)
            {
                // retCode 0: the info object fills Global.user, and the CDN, uid and login key are
                // copied into GameGlobal.
                CDebug.Log(DebugType.Temp, "[LobbyInfo OnRequestCallback] json = {0}", json);
                Global.user.Parse(json["info"]);
                GameGlobal.cdn = Global.user.cdn;
                GameGlobal.cdnUpload = Global.user.cdnUpload;
                GameGlobal.uid = Global.user.uid;
                GameGlobal.loginKey = Global.user.loginKey;
                // In the review environment local pay is forced to 0, whatever the server sent.
                Global.user.enableLocalPay = GameGlobal.isReviewEnv ? 0 : Global.user.enableLocalPay;
                // 存储uid到PlayerPrefs
                PlayerPrefs.SetString("HotFixCacheUid", StringUtils.ToString(Global.user.uid));
                // LoginSussess advances the machine towards LoginDll before the analytics and
                // attribution calls below run.
                LoginSussess();
                //TA登录  
                if (Global.IsReportTa)
                    ThinkingAnalyticsSDK.OptInTracking();
                else
                    ThinkingAnalyticsSDK.OptOutTracking();
                ThinkingAnalyticsSDK.Login();
                //ADJUST数据
                AdjustSDK.AddParameter();
                // Registration events are chosen by Global.loginType. Any type not listed, guest
                // included, is reported as GuestRegister.
                if (Global.user.isNewUser == 1)
                {
                    UnityEngine.Debug.Log("Global.loginType======="+ Global.loginType);
                    if (Global.loginType == LoginType.Facebook)
                    {
                        AdjustSDK.TrackEvent(AdjustSDK.FacebookRegister);
                    }
                    else if (Global.loginType == LoginType.Line)
                    {
                        AdjustSDK.TrackEvent(AdjustSDK.LineRegister);
                    }
                    else if (Global.loginType == LoginType.Google)
                    {
                        AdjustSDK.TrackEvent(AdjustSDK.GoogleRegister);
                    }
                    else if (Global.loginType == LoginType.Apple)
                    {
                        AdjustSDK.TrackEvent(AdjustSDK.AppleRegister);
                    }
                    else
                    {
                        AdjustSDK.TrackEvent(AdjustSDK.GuestRegister);
                    }
                    ThinkingAnalyticsSDK.TrackNewDevice();
                }
                // The success path returns here; every other return code falls through to
                // LoginRequestFail.
                LogWriter.Instance.DeleteOldLog();
                LogWriter.WriteDebugLog(json.ToString());
                return;
            }
            else if (retCode == 10024)
            {
                // 账号被锁定, 显示锁定面板
                Global.user.uid = StringUtils.ToInt(json["info"]["uid"]);
                // 10024 is treated as a locked account. The uid comes from the error payload and
                // the lock dialog is shown, and the login still resets afterwards.
                GameGlobal.uid = Global.user.uid;
                var lineId = StringUtils.ToString(json["info"]["lineId"]);
                UISingletonWindow<UILockDialog>.Instance.Open(new LockDialogData()
                {
                    uid = Global.user.uid,
                    lineId = lineId,
                });
            }
            else if (retCode == 10019)
            {
                // Show Common.authorizedLoginFail
                ClecnFBAndLineTokenCache();
                // 10019 clears the cached platform token and id first, so the next attempt goes
                // back through the SDK instead of resending them.
                UITopTip.Show(Language.GetText("Common.authorizedLoginFail"), null, 2);
            }
            else
            {
                // Show Common.badNetworkForLoging
                UITopTip.Show(Language.GetText("Common.badNetworkForLoging"), null, 2);
            }
            LoginRequestFail();
        }

        /// <summary>
        /// 当服务器登录成功时
        /// </summary>
        private void LoginSussess()
        {
            // Forces the state to LoginServer, or leaves it if already there, so the advance that
            // follows always lands on LoginDll.
            ChangeLoginStatus(LoginStatus.LoginServer);
            EventCenter.Invoke("EventNames.LoginSucce", null);
            ExecuteLoginProgress();
        }

        /// <summary>
        /// 当服务器登录失败时
        /// </summary>
        private void LoginRequestFail()
        {
            // Resetting also clears any failure mark, so the next LoginByType restarts the chain
            // from CheckUpdate. The button being re-enabled here was disabled in LoginByType.
            CDebug.Log(DebugType.Temp, "[LobbyInfo LoginRequestFail]");
            ResetStatus();
            EventCenter.Invoke("EventNames.UpdateLoginButtonStatus", true);
            EventCenter.Invoke("EventNames.LoginFail", null);
        }

        /// <summary>
        /// 产生登录Form数据
        /// </summary>
        private WWWForm ProduceLoginRequestForm()
        {
            // The index is in 0–98 because the upper bound of the int Range is exclusive. It picks
            // the hash key and is sent as hashId.
            int random = UnityEngine.Random.Range(0, 99);
            //计算时区差
            DateTime dtNow = TimeZoneInfo.ConvertTime(new System.DateTime(1970, 1, 1), TimeZoneInfo.Local);
            // theTick is the whole number of seconds between dtNow and DateTime.Now. The same
            // string goes into the signature and into the "random" field, so both must come from
            // this one value.
            long theTick = (long)(DateTime.Now - dtNow).TotalSeconds;
            MD5 md5Hash = MD5.Create();
            // Example: with random 7 and theTick 1700000000, the hashed text is HashKey.key[7] +
            // "1700000000" + the device id, and the result is lowercased before being sent as sig.
            string sig = Utils.GetMD5Hash(md5Hash,
                HashKey.key[random] + theTick.ToString() + NativeInterface.DeviceUniqueIdentifier);
            WWWForm form = new WWWForm();
            form.AddField("hashId", random);
            // The device id goes into the signature in plain form but is sent encrypted as key
            // (see GetFinalDeviceKey).
            form.AddField("key", GetFinalDeviceKey(NativeInterface.DeviceUniqueIdentifier));
            form.AddField("loginType", Global.loginType);
            form.AddField("deviceType", SystemInfo.deviceModel);
            form.AddField("os", Utils.GetPlatform(Application.platform));
            form.AddField("random", theTick.ToString());
            form.AddField("sig", sig.ToLower());
            form.AddField("version", GameGlobal.hotfixVersion);
            form.AddField("versionCode", NativeInterface.GetAppVersionCode());
            form.AddField("taId", ThinkingAnalyticsSDK.GetDistinctId());
            form.AddField("adjustId", AdjustSDK.GetAdjustId());
            form.AddField("openGLVersion", CommonUtils.GetOpenGL());

            // Preset fields are added only when the analytics SDK returns presets. Screen height
            // and width fall back to 0 when the event presets lack those keys.
            TDPresetProperties presetProperties = ThinkingAnalyticsAPI.GetPresetProperties();
            if (presetProperties != null)
            {
                form.AddField("#device_model", presetProperties.DeviceModel);
                form.AddField("#carrier", presetProperties.Carrier);
                form.AddField("#manufacturer", presetProperties.Manufacturer);
                form.AddField("#system_language", presetProperties.SystemLanguage);
                form.AddField("#os_version", presetProperties.OSVersion);
                form.AddField("#network_type", presetProperties.NetworkType);
                form.AddField("#device_id", presetProperties.DeviceId);
                var data = ThinkingAnalyticsAPI.GetPresetProperties().ToEventPresetProperties();
                 
                object screenHeigth = data.ContainsKey("#screen_height") ? data["#screen_height"] : 0;
                object screenWidth = data.ContainsKey("#screen_width") ? data["#screen_width"] : 0;
                 
                form.AddField("#screen_height", screenHeigth.ToString());
                form.AddField("#screen_width", screenWidth.ToString());
            }

 
            CDebug.Log(DebugType.Temp,"OpenGl version = {0}",CommonUtils.GetOpenGL());
            CDebug.Log(DebugType.Temp, "[LoginMgr ProduceLoginRequestForm] fcmToken = {0}", FirebaseManager.FcmToken);
            // 添加fcmToken
            if (!string.IsNullOrEmpty(FirebaseManager.FcmToken))
            {
                // fcmToken is optional and left out when empty.
                form.AddField("fcmToken", FirebaseManager.FcmToken);
            }

            // 发送Fb/Line信息
            if (Global.loginType != LoginType.Guest)
            {
                // For non-guest logins, whichever of the cached token and id exist are sent as
                // accessToken and fbid. The keys come from Global.loginType, so it must match the
                // type that wrote them.
                var token = ReadCacheFbOrLineAccessToken();
                var cacheId = ReadCacheFbOrLineId();
                CDebug.Log(DebugType.Temp, "[LoginMgr ProduceLoginRequestForm] hasToken = {0}", !string.IsNullOrEmpty(token));
                if (!string.IsNullOrEmpty(token))
                {
                    form.AddField("accessToken", token);
                }

                if (!string.IsNullOrEmpty(cacheId))
                {
                    form.AddField("fbid", cacheId);
                }
            }

            return form;
        }

        public string GetFinalDeviceKey(string _deviceUniqueIdentifier)
        {
            // k1 * k1 is 100, so the device key always uses HashKey.key[100], which lies outside
            // the 0–98 range the signature draws from. The UTF-8 bytes are XXTEA-encrypted and
            // returned as Base64.
            byte[] text = System.Text.Encoding.UTF8.GetBytes(_deviceUniqueIdentifier);
            int k1 = 10;
            byte[] enc = Xxtea.XXTEA.Encrypt(text, HashKey.key[k1 * k1]);
            return System.Convert.ToBase64String(enc);
        }
        /// <summary>
        /// 进入游戏
        /// </summary>
        private void EnterGame()
        {
            // Resets to None first so a later login starts from a clean state. The init and
            // preload calls run before either the lobby or a table is opened.
            ResetStatus();
            NoviceGuideInfo.Init();
            PromoterCenterInfo.Init();
            SettingInfo.SettingOptions();
            LobbyMgr.Instance.UpdateTodayLoginTimes();

            // 缓存支付列表
            Singleton<PaymentInfo>.Instance.PreLoadData();
            GiftPackageInfo.PreLoadData();

            // 断线
            if (Global.user.reconnect != null && Global.user.reconnect.Count > 0)
            {
                // A pending reconnect entry may take the player straight to a table. The lobby
                // opens here only when there is no entry or AutoLoginTableOnline returns false.
                if (AutoLoginTableOnline())
                {
                    // Each handler removes both listeners, so whichever event fires first ends the
                    // wait.
                    EventCenter.AddListener("LobbyEventNames.EvtAutoReconnectTableSucc", OnAutoLoginTableSucc);
                    EventCenter.AddListener("LobbyEventNames.EvtAutoReconnectTableFail", OnAutoLoginTableFail);
                    return;
                }
            }
            CoroutineProxy.Start(StartEnterGame());
        }

        /// <summary>
        /// 移除断线状态监听
        /// </summary>
        private void RemoveAutoLoginTableListener()
        {
            EventCenter.RemoveListener("LobbyEventNames.EvtAutoReconnectTableSucc", OnAutoLoginTableSucc);
            EventCenter.RemoveListener("LobbyEventNames.EvtAutoReconnectTableFail", OnAutoLoginTableFail);
        }

        /// <summary>
        /// 断线成功
        /// </summary>
        /// <param name="data"></param>
        private void OnAutoLoginTableSucc(object data = null)
        {
            // On success the player is at the table, so only the listeners are dropped and the
            // lobby is not opened here.
            RemoveAutoLoginTableListener();
        }

        /// <summary>
        /// 断线失败
        /// </summary>
        /// <param name="data"></param>
        private void OnAutoLoginTableFail(object data = null)
        {
            RemoveAutoLoginTableListener();
            // A failed rejoin falls back to the normal lobby entry.
            CoroutineProxy.Start(StartEnterGame());
        }

        /// <summary>
        /// 开始进入游戏流程
        /// </summary>
        private IEnumerator StartEnterGame()
        {
            // Waits until the lobby window reports open before scrolling it and closing the login
            // window, so the login UI stays up until the lobby is ready.
            UISingletonWindow<UILobby>.Instance.Open();
            yield return new WaitUntil(() => UISingletonWindow<UILobby>.Instance.IsOpened);
                
            UISingletonWindow<UILobby>.Instance.MoveEnterGameScroll(0);
            
            // 关闭登录界面
            UISingletonWindow<UILogin>.Instance.Close();
        }

        /// <summary>
        /// 延迟时间回调
        /// </summary>
        private IEnumerator DelayTimeCallback(float time, System.Action callback)
        {
            // A null callback is allowed; after the wait nothing is invoked.
            yield return new WaitForSeconds(time);
            callback?.Invoke();
        }

        /// <summary>
        /// 自动登录断线游戏, 判断是否能进入游戏
        /// </summary>
        private bool AutoLoginTableOnline()
        {
            // Only the first reconnect entry is used; EnterGame checks that the list is non-empty
            // before calling this.
            ReconnectData reconnectData = Global.user.reconnect[0];
            CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] online = {0} {1} {2}", reconnectData.type, reconnectData.ip, reconnectData.port);
            var enterGameItemData = LobbyMgr.Instance.GetGameItemByName(reconnectData.type);
            CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] EnterGameItemData = {0} ", enterGameItemData);
            // 没有进厅数据或需要下载资源都不自动登录
            if (enterGameItemData == null || enterGameItemData.shouldDownload)
            {
                // This early return leaves Global.user.reconnect as it is; only the path below
                // clears it.
                return false;
            }

            var status = false;
            // Each known game type fires its own enter event. The "dummy" type gets a
            // GameLoginData built from tid, port and ip, and the others get the entry itself. An
            // unknown type leaves status false, so the lobby opens instead.
            if (reconnectData.type == "dummy")
            {
                status = true;
                GameLoginData gameLoginData = new GameLoginData()
                {
                    tid = reconnectData.tid,
                    port = reconnectData.port,
                    ip = reconnectData.ip,
                };

                EventCenter.Invoke("EventNames.EnterDummy", gameLoginData);
                CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] 111111 online = {0} {1} {2}", reconnectData.type, reconnectData.ip, reconnectData.port);
            }
            else if (reconnectData.type == "pokdeng")
            {
                status = true;
                EventCenter.Invoke("EventNames.EnterPokdeng", reconnectData);
                CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] 111111 online = {0} {1} {2}", reconnectData.type, reconnectData.ip, reconnectData.port);
            }
            else if (reconnectData.type == "elephant")
            {
                status = true;
                EventCenter.Invoke("EventNames.EnterElephant", reconnectData);
                CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] 111111 online = {0} {1} {2}", reconnectData.type, reconnectData.ip, reconnectData.port);
            }
            else if (reconnectData.type == "nineke")
            {
                status = true;
                EventCenter.Invoke("EventNames.EnterNineke", reconnectData);
                CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] 111111 online = {0} {1} {2}", reconnectData.type, reconnectData.ip, reconnectData.port);
            }
            else if (reconnectData.type == "baccarat")
            {
                status = true;
                EventCenter.Invoke("EventNames.EnterBACCARAT", reconnectData);
                CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] 111111 online = {0} {1} {2}", reconnectData.type, reconnectData.ip, reconnectData.port);
            }
            else if (reconnectData.type == "dragonSlots")
            {
                status = true;
                EventCenter.Invoke("LobbyEventNames.EnterWildDragon", reconnectData);
                CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] 111111 online = {0} {1} {2}", reconnectData.type, reconnectData.ip, reconnectData.port);
            }
             
            else if (reconnectData.type == "hundredHilo")
            {
                status = true;
                EventCenter.Invoke("EventNames.EnterHilo", reconnectData);
                CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] 111111 online = {0} {1} {2}", reconnectData.type, reconnectData.ip, reconnectData.port);
            }

            else if (reconnectData.type == "dragonTiger")
            {
                status = true;
                EventCenter.Invoke("LobbyEventNames.EnterDragonTiger", reconnectData);
                CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] 111111 online = {0} {1} {2}", reconnectData.type, reconnectData.ip, reconnectData.port);
            }
            else if (reconnectData.type == "jungleSlots")
            {
                status = true;
                EventCenter.Invoke("LobbyEventNames.EnterJungleSlot", reconnectData);
                CDebug.Log(DebugType.Temp, "[AutoLoginTableOnline] 111111 online = {0} {1} {2}", reconnectData.type, reconnectData.ip, reconnectData.port);
            }

            // Once the type checks have run, matched or not, the list is emptied and nulled, so a
            // later EnterGame does not attempt the reconnect again.
            Global.user.reconnect.Clear();
            Global.user.reconnect = null;
            return status;
        }

        /// <summary>
        /// 写入FB或Line ID到本地缓存
        /// </summary>
        private void WriteCacheFbOrLineId(string id)
        {
            // Empty ids are ignored. The id is stored as Base64 of XXTEA(id + flag string) under a
            // key picked by Global.loginType. Guest and unlisted types get no key, and nothing is
            // saved.
            CDebug.Log(DebugType.Temp, "[WriteCacheFbOrLineId] id = " + id);
            if (string.IsNullOrEmpty(id)) return;
            string encryptId = Xxtea.XXTEA.EncryptToBase64String(id + FBID_FLAG_STRING, FBID_ENCRYPT_KEY);
            string key = "";
            switch (Global.loginType)
            {
                case LoginType.Facebook:
                    key = "FbIdCache";
                    break;
                case LoginType.Line:
                    key = "LineIdCache";
                    break;
                case LoginType.Google:
                    key = "GoogleIdCache";
                    break;
                case LoginType.Apple:
                    key = "AppleIdCache";
                    break;
            }
            CDebug.Log(DebugType.Temp, "[WriteCacheFbOrLineId] encryptId = " + encryptId, key);
            if (!string.IsNullOrEmpty(key))
            {
                PlayerPrefs.SetString(key, encryptId);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 写入FB或Line AccessToken到本地缓存
        /// </summary>
        private void WriteCacheFbOrLineAccessToken(string token)
        {
            // Same scheme as the id cache, but under the access-token keys. These key names must
            // match the token reader and ClecnFBAndLineTokenCache.
            CDebug.Log(DebugType.Temp, "[WriteCacheFbOrLineAccessToken] hasToken = " + !string.IsNullOrEmpty(token));
            if (string.IsNullOrEmpty(token)) return;
            string encryptToken = Xxtea.XXTEA.EncryptToBase64String(token + FBID_FLAG_STRING, FBID_ENCRYPT_KEY);
            string key = "";
            switch (Global.loginType)
            {
                case LoginType.Facebook:
                    key = "FbAccessTokenCache";
                    break;
                case LoginType.Line:
                    key = "LineAccessTokenCache";
                    break;
                case LoginType.Google:
                    key = "GoogleAccessTokenCache";
                    break;
                case LoginType.Apple:
                    key = "AppleAccessTokenCache";
                    break;
            }
            CDebug.Log(DebugType.Temp, "[WriteCacheFbOrLineAccessToken] key = {0}", key);
            if (!string.IsNullOrEmpty(key))
            {
                PlayerPrefs.SetString(key, encryptToken);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 从本地缓存读取FB或Line id
        /// </summary>
        private string ReadCacheFbOrLineId()
        {
            // Reverses WriteCacheFbOrLineId: it decrypts with the same key and strips the flag
            // string. Returns null when the type has no key or nothing is stored.
            string key = "";
            switch (Global.loginType)
            {
                case LoginType.Facebook:
                    key = "FbIdCache";
                    break;
                case LoginType.Line:
                    key = "LineIdCache";
                    break;
                case LoginType.Google:
                    key = "GoogleIdCache";
                    break;
                case LoginType.Apple:
                    key = "AppleIdCache";
                    break;
            }
            if (!string.IsNullOrEmpty(key))
            {
                var str = PlayerPrefs.GetString(key, "");
                if (string.IsNullOrEmpty(str))
                {
                    return null;
                }
                var result = Xxtea.XXTEA.DecryptBase64StringToString(str, FBID_ENCRYPT_KEY);
                return result.Replace(FBID_FLAG_STRING, "");
            }
            return null;
        }

        /// <summary>
        /// 从本地缓存读取FB或Line AccessToken
        /// </summary>
        public string ReadCacheFbOrLineAccessToken()
        {
            // Mirror of the id reader for tokens, except that a miss returns an empty string
            // instead of null.
            string key = "";
            switch (Global.loginType)
            {
                case LoginType.Facebook:
                    key = "FbAccessTokenCache";
                    break;
                case LoginType.Line:
                    key = "LineAccessTokenCache";
                    break;
                case LoginType.Google:
                    key = "GoogleAccessTokenCache";
                    break;
                case LoginType.Apple:
                    key = "AppleAccessTokenCache";
                    break;
            }
            if (!string.IsNullOrEmpty(key))
            {
                var str = PlayerPrefs.GetString(key, "");
                if (string.IsNullOrEmpty(str))
                {
                    return "";
                }
                var result = Xxtea.XXTEA.DecryptBase64StringToString(str, FBID_ENCRYPT_KEY);
                return result.Replace(FBID_FLAG_STRING, "");
            }
            return "";
        }

        /// <summary>
        /// 清除上次登录的Fb/Line信息
        /// </summary>
        public void ClecnFBAndLineTokenCache()
        {
            // Chooses the provider to sign out, and the two keys to blank, by _lastLoginType
            // rather than Global.loginType. A blank value reads back as no cache, so the next
            // Login goes through the SDK. Apple only has its keys blanked, with no sign-out call.
            CDebug.Log(DebugType.Temp, "[LoginInfo ClecnFBAndLineTokenCache] _lastLoginType = {0}", _lastLoginType);
            if (_lastLoginType == LoginType.Facebook)
            {
                FbManager.FBLogout();
                PlayerPrefs.SetString("FbAccessTokenCache", "");
                PlayerPrefs.SetString("FbIdCache", "");
            }
            else if (_lastLoginType == LoginType.Line)
            {
                LineSDK.Instance.Logout(LineLogoutCallback);
                PlayerPrefs.SetString("LineAccessTokenCache", "");
                PlayerPrefs.SetString("LineIdCache", "");
            }
            else if (_lastLoginType == LoginType.Google)
            {
                GoogleLoginManager.GoogleLogout();
                PlayerPrefs.SetString("GoogleAccessTokenCache", "");
                PlayerPrefs.SetString("GoogleIdCache", "");
            }
            else if (_lastLoginType == LoginType.Apple)
            {
                PlayerPrefs.SetString("AppleAccessTokenCache", "");
                PlayerPrefs.SetString("AppleIdCache", "");
            }

            // AutoLoginType is persisted, so clearing it stops the next run from auto-logging in
            // with the dropped provider.
            AutoLoginType = LoginType.None;
        }

        /// <summary>
        /// Line登出回调
        /// </summary>
        private void LineLogoutCallback(Result<Unit> result)
        {
            CDebug.Log(DebugType.Temp, "[LoginMgr LineLogoutCallback] result = {0}", result);
        }

        /// <summary>
        /// 加载所有游戏Dll
        /// </summary>
        IEnumerator LoadAllGameDll()
        {
            // The three extra requests start first, so they run while the modules load.
            CDebug.Log(DebugType.Temp, "[LoginInfo LoadAllGameDll] start");
            // 发送补充的请求
            LoginExtraRequest();

            // 按需外链dll
            var list = LobbyMgr.Instance.GetEnterGameData();
            Queue<string> _moduleNameQueue = new Queue<string>();
            // Only entries with shouldDownload false are queued; entries that still need
            // downloading are not loaded here.
            foreach (var item in list)
            {
                if (!item.shouldDownload)
                {
                    _moduleNameQueue.Enqueue(item.module);
                }
            }
            string moduleName = "";
            string cls = "";
            string func = "Initialize";

            while (_moduleNameQueue.Count > 0)
            {
                // While a stream load is flagged, the loop yields a single frame before entering
                // the next module.
                if (ILRuntimeManager.Instance.isLoadStream)
                {
                    yield return null;
                }
                moduleName = _moduleNameQueue.Dequeue();
                // Example: module "Foo" is entered through class "Foo.Main" and method
                // "Initialize", one module at a time in queue order.
                cls = moduleName + ".Main";
                yield return ILRuntimeManager.Instance.EnterModule(moduleName, cls, func);
            }

            // Moves on only after all three extra callbacks have run. This finishes LoginDll, and
            // the next advance reaches Done and EnterGame.
            yield return new WaitUntil(() => {
                return _loginExtraRequestStatus;
            });

            EventCenter.Invoke("LobbyEventNames.EvtLoginLoadDllEnd", null);
            ExecuteLoginProgress();
            CDebug.Log(DebugType.Temp, "[LoginInfo LoadAllGameDll] end");
        }

        /// <summary>
        /// 登录额外请求数据
        /// </summary>
        private void LoginExtraRequest()
        {
            // Clears the shared flag first. Each callback then sets its own local flag and
            // recomputes the AND of all three, so only the last one to arrive sets
            // _loginExtraRequestStatus to true, whatever the arrival order.
            _loginExtraRequestStatus = false;
            bool _serverInfoStatus = false;
            bool _broadcastInfoStatus = false;
            bool _lobbyInfoStatus = false;
            // 缓存站点信息
            CommonFuncInfo.RequsetServerInfo(()=> {
                _serverInfoStatus = true;
                _loginExtraRequestStatus = _serverInfoStatus && _broadcastInfoStatus && _lobbyInfoStatus;
            });

            // 跑马灯信息
            CommonFuncInfo.RequsetServerBroadcastInfo((agr)=> {
                _broadcastInfoStatus = true;
                _loginExtraRequestStatus = _serverInfoStatus && _broadcastInfoStatus && _lobbyInfoStatus;
            });
            // 登录进入游戏接口
            LobbyMgr.Instance.GetLobbyInfoData((agr)=> {
                // Lobby data is stored and sorted before its flag is set, so the entries exist
                // when EnterGame looks up the reconnect game by name.
                LobbyMgr.Instance.OnRequestLobbyInfoSucceCallback(agr);
                LobbyMgr.Instance.LobbyEnterItemSort();
                _lobbyInfoStatus = true;
            _loginExtraRequestStatus = _serverInfoStatus && _broadcastInfoStatus && _lobbyInfoStatus;
            });
        }
    }
}
