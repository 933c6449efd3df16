/*
 * Runs the lobby session lifecycle through EventCenter. Login success fires proxy connections and
 * starts popups, and a proxy success leads on to a broadcast-server login. A proxy loss starts a
 * retry loop every two seconds until a later success or logout. The controller also reads a
 * promoter invite code from the clipboard after login and on each resume, and restarts the app
 * after a long pause. It routes the back button to the top popup or a logout dialog. Logout closes
 * connections and clears the stores listed in ClearData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ValleZo;
using UnityEngine;
using UnityEngine.Events;
using ValleZoScripts;

namespace Modules_Lobby
{
    public class GameController : Singleton<GameController>
    {
        /// <summary>
        /// Maps each event name to its handler; AddListeners fills it once and registers every pair
        /// with EventCenter.
        /// </summary>
        private Dictionary<string, UnityAction<object>> eventList = new Dictionary<string, UnityAction<object>>();
        private float reconnectGapTime = 2f;
        /// <summary>
        /// Handle of the running ReconnectProxy loop, or null; it is always cleared before a new
        /// loop starts, so at most one runs.
        /// </summary>
        private Coroutine _reconnectProxyHandle = null;
        /// <summary>
        /// Stamp from DateTimeUtils.GetCurrentStamp at the last pause or resume; it is 0 until the
        /// first pause.
        /// </summary>
        private long _onPauseTimeStamp = 0;
        /// <summary>
        /// Longest pause, in GetCurrentStamp units, that a resume tolerates before restarting the
        /// app.
        /// </summary>
        private long _maxPauseTime = 3600;
        
        public void Init()
        {
            AddListeners();
            // System.Random.Next excludes its upper bound, so the key lies between 2 and
            // 999999998.
            Global.gameAppProcessKey=new System.Random().Next(2,999999999);
            GameObject obj = new GameObject();
            obj.name = "GameAssets";
            obj.AddComponent<GameAssets>();
            // Debug logging is on only when running inside the Windows or macOS editor.
            CDebug.EnableDebugLog(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor);
        }
        
        private void AddListeners()
        {
            
            // Dictionary.Add throws on a repeated key, so Init must run only once per
            // GameController.
            eventList.Add(EventNames.LoginSucce, OnLoginAppSuccess);
            eventList.Add(SocketEvent.CONNECT_PROXY_SUCC, OnProxyConnectSuccess);
            eventList.Add(SocketEvent.PROXY_CLOSE, OnProxyConnectClose);
            eventList.Add(SocketEvent.BROADCAST_CLOSE, OnBroadcastConnectClose);
            eventList.Add(SocketEvent.CONNECT_GAME_SUCCESS, OnConnectGameSuccess);
            eventList.Add(SocketEvent.BROADCAST_LOGOUT_SUCCESS, OnBroadcastLogoutSuccess);
            eventList.Add(EventNames.BackPressed, OnBackPressed);
            eventList.Add(SocketEvent.BROADCAST_INFO_UPDATE, OnBroadcastInfoUpdate);
            // The pause handler takes a bool rather than an object, so it is registered with
            // AppManager directly instead of through the dictionary.
            MonoSingleton<AppManager>.Instance.AddGamePauseEvent(OnGamePauseEvent);
            foreach (var pair in eventList)
            {
                EventCenter.AddListener(pair.Key, pair.Value);
            }
        }
        
        private void OnLoginAppSuccess(object agr = null)
        {
            PaymentInfo.Instance.AddEvents();
            // Once the remote cache request completes, ReqAllRemoteCacheCallback initializes
            // LuckyCardInfo.
            RemoteCacheInfo.ReqAllCache(ReqAllRemoteCacheCallback);
            if (Utils.IsAndroid())
                PaymentInfo.Instance.RequestAllGoodsIdList();

            // The clipboard is read after a one-second wait rather than at once.
            CoroutineProxy.Start(CheckClipboardText(1f));
            MyChatMgr.Instance.Init();
            Capture.GetCaptureCamera();
          
            // Without a proxy list the method stops here, so no proxy connection is attempted and
            // AutoPopupController is never initialized.
            if (Global.user.proxy == null || Global.user.proxy.Count <= 0)
            {
                CDebug.Log(DebugType.Error,"[OnLoginAppSuccess] proxy = null");
                return;
            }
            // Shuffles in place, then raises one CONNECT_PROXY event per endpoint, all in the same
            // pass, in the shuffled order.
            Shuffle(Global.user.proxy);
            foreach (ProxyData data in Global.user.proxy)
            {
                CDebug.Log(DebugType.Log, "[GameController OnLoginAppSuccess] proxy  =  {0} {1}", data.ip, data.port);
                NetWorkEndPoint ep = new NetWorkEndPoint(data.ip, data.port);
                EventCenter.Invoke(SocketEvent.CONNECT_PROXY, ep);
            }
            CDebug.Log(DebugType.Log, "[GameController OnLoginAppSuccess] Global.user.popupSort  =  {0}", Global.user.popupSort);
            AutoPopupController.Instance.Init(Global.user.popupSort);
        }
        
        private void OnGamePauseEvent(bool isOnPause)
        {
            // A pause only records the time; all checks happen on resume.
            if (isOnPause)
            {
                _onPauseTimeStamp = DateTimeUtils.GetCurrentStamp();
            }
            else
            {
                CoroutineProxy.Start(CheckClipboardText(1f));
                long stamp = DateTimeUtils.GetCurrentStamp();
                // For example, a pause at 1000 and a resume at 4700 give 3700, which reaches 3600
                // and restarts the app outside the login scene.
                int intervalTime = (int) (stamp - _onPauseTimeStamp);
                _onPauseTimeStamp = stamp;
                // The stamp is already reset at this point, so on the login scene a long pause is
                // simply forgotten.
                if (Global.CurrentSceneType == SceneType.Login) return;
                if (intervalTime >= _maxPauseTime)
                {
                    NativeInterface.RestartAPP();
                }
            }
            CDebug.Log(DebugType.Log, "[GameController OnGamePauseEvent] isOnPause  =  {0} ", isOnPause);
        }
        
        private void LogoutTabel()
        {
        }
        private void OnProxyConnectSuccess(object agr)
        {
            EventCenter.Invoke(CommonUIEvent.CLOSE_SCENE_LOADING);
            Global.IsProxyConnected = true;
            // The retry loop is stopped before moving on to the broadcast server.
            RemoveReconnectProxyTimer();
            ConnectBroadcastSvr();
        }
        
        private void OonProxyConnectFail(object agr)
        {
            Global.IsProxyConnected = false;
            ReconnectProxyTimerly();
        }
        
        private void OnProxyConnectClose(object agr)
        {
            Global.IsProxyConnected = false;
            // Reconnection is scheduled only when the user's uid renders as a non-empty string.
            if (!string.IsNullOrEmpty(Global.user.uid.ToString()))
            {
                ReconnectProxyTimerly();
            }
        }
        
        private void ReconnectProxyTimerly()
        {
            // Makes one attempt at once; the loop started below then retries every
            // reconnectGapTime seconds.
            if (!Global.IsProxyConnected)
            {
                EventCenter.Invoke(SocketEvent.RECONNECT_PROXY);
            }
            // Stopping any earlier loop first keeps a single retry loop alive.
            RemoveReconnectProxyTimer();
            _reconnectProxyHandle = CoroutineProxy.Start(ReconnectProxy());
        }
        
        private IEnumerator ReconnectProxy()
        {
            // The loop never exits by itself. It ends only through RemoveReconnectProxyTimer or
            // CoroutineProxy.StopAll, and while connected it waits without firing.
            while (true)
            {
                yield return new WaitForSeconds(reconnectGapTime);
                CDebug.Log(DebugType.Log, "[GameController ReconnectProxy] reconnectGapTime = {0}", reconnectGapTime);
                if (!Global.IsProxyConnected)
                {
                    EventCenter.Invoke(SocketEvent.RECONNECT_PROXY);
                }
            }
        }
        
        private void RemoveReconnectProxyTimer()
        {
            if (_reconnectProxyHandle != null)
            {
                CoroutineProxy.Stop(_reconnectProxyHandle);
                _reconnectProxyHandle = null;
            }
        }
        
        private void ConnectBroadcastSvr()
        {
            CDebug.Log(DebugType.Log, "[GameController ConnectBroadcastSvr] Global.proxyConnected  =  {0} {1}", Global.IsProxyConnected, Global.serverBroadcastData);
            // Without a proxy connection the broadcast login is skipped and the proxy retry cycle
            // starts instead.
            if (!Global.IsProxyConnected)
            {
                Global.IsProxyConnected = false;
                ReconnectProxyTimerly();
                return;
            }
            if (Global.serverBroadcastData != null && Global.serverBroadcastData.Count > 0)
            {
                // Integer Random.Range excludes the maximum, so three servers give an index from 0
                // to 2.
                int index = UnityEngine.Random.Range(0, Global.serverBroadcastData.Count);
                EventCenter.Invoke(SocketEvent.LOGIN_BROADCAST, Global.serverBroadcastData[index]);
                CDebug.Log(DebugType.Log, "[GameController ConnectBroadcastSvr] broadcast  =  {0} {1}", Global.serverBroadcastData[index].ip, Global.serverBroadcastData[index].port);
            }
            else
            {
                // With no cached server list, the list is requested first; the callback then picks
                // a random entry of Global.serverBroadcastData.
                CommonFuncInfo.RequsetServerBroadcastInfo((List<NetWorkEndPoint> list) =>
                {
                    int index = UnityEngine.Random.Range(0, Global.serverBroadcastData.Count);
                    EventCenter.Invoke(SocketEvent.LOGIN_BROADCAST, Global.serverBroadcastData[index]);
                    CDebug.Log(DebugType.Log, "[GameController ConnectBroadcastSvr] Requset broadcast  =  {0} {1}", Global.serverBroadcastData[index].ip, Global.serverBroadcastData[index].port);
                });
            }
        }
        
        private void OnConnectBroadcastSuccess(object agr)
        {
        }
        
        private void OnBroadcastConnectClose(object agr = null)
        {
            EventCenter.Invoke(SocketEvent.CLOSE_BROADCAST);
        }
        
        private void OnBroadcastLogoutSuccess(object agr = null)
        {
            // agr must hold a boxed LogoutErrorCode; only a duplicated login is recorded, and
            // other codes are ignored.
            LogoutErrorCode errorCode = (LogoutErrorCode) agr;
            if (errorCode == LogoutErrorCode.LOGOUT_DUPLICATED)
            {
                Global.user.isDuplicatedLogin = true;
            }
        }
        
        private void OnBroadcastInfoUpdate(object agr = null)
        {
            // Closes the current broadcast connection, then logs in again to a randomly chosen
            // broadcast server.
            EventCenter.Invoke(SocketEvent.CLOSE_BROADCAST);
            ConnectBroadcastSvr();
        }
        
        private void OnConnectGameSuccess(object agr)
        {
            GameGlobal.EnterForegroundFlag = false;
            Global.IsGameConnected = true;
        }

        public void GetClipboardText(string agr)
        {
            string clipboardStr = NativeInterface.GetClipboardContent();
            CDebug.Log(DebugType.Log, "[GameController GetClipboardText] clipboardStr = {0}", clipboardStr);
            // A missing or empty clipboard ends the check.
            if (string.IsNullOrEmpty(clipboardStr)) return;
            ResolveData(clipboardStr, agr);
        }
        
        public void ResolveData(string rawCopy, string from)
        {
            // The code is the 8 characters after the 8-letter word "promoter". In
            // "xxpromoterAB12CD34", startIndex is 2 and the length 18 reaches 2+16, so inviteCode
            // is "AB12CD34"; shorter text is ignored.
            var startIndex = rawCopy.IndexOf("promoter");
            if (startIndex < 0) return;
            if (rawCopy.Length < startIndex + 16)
                return;
            var inviteCode = rawCopy.Substring(startIndex + 8, 8);
            CDebug.Log(DebugType.Log, "[GameController ResolveData] code = {0} uid = {1}", inviteCode, Global.user.uid);
            if (string.IsNullOrEmpty(inviteCode) || inviteCode.Length < 8) return;
            LobbyMgr.Instance.AutoBindInviteCode(new BindInviteCodeData{inviteCode = inviteCode,bindType = "promoter"});
        }

        private void OnBackPressed(object agr)
        {
            CDebug.Log(DebugType.Log, "[GameController OnBackPressed]");
            // If UIManager or its popup stack is missing, the popup branch is skipped and only the
            // lobby check below runs.
            if (UIManager.Instance != null && UIManager.Instance.PopupStsck != null)
            {
                CDebug.Log(DebugType.Log, "[GameController OnBackPressed] PopupStsck.Count = {0} ", UIManager.Instance.PopupStsck.Count);
                if (UIManager.Instance.PopupStsck.Count > 0)
                {
                    // The last element of PopupStsck is taken as the topmost popup, and only that
                    // one can be closed.
                    DummyWorld.UIWindow win = UIManager.Instance.PopupStsck[UIManager.Instance.PopupStsck.Count - 1];
                    CDebug.Log(DebugType.Log,"[GameController OnBackPressed] NoviceGuideInfo.NeedShowGuide = {0}  NoviceGuideInfo.CurStep = {1}", NoviceGuideInfo.NeedShowGuide, NoviceGuideInfo.CurStep);
                    // Between the Start and Done steps of the novice guide, back is
                    // ignored completely.
                    if (NoviceGuideInfo.CurStep > NoviceGuideStep.Start && NoviceGuideInfo.CurStep < NoviceGuideStep.Done) return;
                    // Open guide windows, windows listed in WindowConfig.BlockBackBtnWin, and a
                    // normal dialog in confirm-only state all absorb the back press.
                    if (UISingletonWindow<UINoviceGuide>.Instance.IsOpened) return;
                    if (UISingletonWindow<UILuckyCardGuide>.Instance.IsOpened) return;
                    if (UISingletonWindow<UIPromoterGuide>.Instance.IsOpened) return;
                    if (WindowConfig.BlockBackBtnWin.Contains(win.Name)) return;
                    if (win.Name == "Modules_Lobby/CommonUI/UIDialogNormal" &&  UISingletonWindow<UIDialogNormal>.Instance.CheckOnlyConfirmStatus()) return;
                    EventCenter.Invoke(EventNames.CloseWindow, win.Name);
                    CDebug.Log(DebugType.Log,"[GameController OnBackPressed] win name = {0} ", win.Name);
                    // With any popup open the method ends here, so the logout dialog never appears
                    // over a popup.
                    return;
                }
            }
            // On the bare lobby, back asks for confirmation, and confirming calls Logout.
            if (UISingletonWindow<UILobby>.Instance.IsOpened)
            {
                UIDialogNormalData data = new UIDialogNormalData(Language.GetText("Common.logoutConfirmTip"), Logout);
                data.cancelBtnStyle = NormalBtnStyle.GreenAndRed;
                data.confirmBtnStyle = NormalBtnStyle.RedAndGreen;
                EventCenter.Invoke(CommonUIEvent.OPEN_DIALOG_NORMAL, data);
            }
        }
        
        private void ReqAllRemoteCacheCallback()
        {
            LuckyCardInfo.Init();
        }
        
        public void Logout()
        {
            CDebug.Log(DebugType.Log, "[GameController Logout]");
            // The retry loop is stopped before the proxy disconnect so it cannot raise
            // RECONNECT_PROXY during logout.
            RemoveReconnectProxyTimer();
            EventCenter.Invoke(SocketEvent.CLOSE_BROADCAST);
            EventCenter.Invoke(SocketEvent.DISCONNECT_PROXY);
            EventCenter.Invoke(CommonUIEvent.CLOSE_LOBBY);
            EventCenter.Invoke(LobbyEventNames.EVT_LOGOUT_SUCCE);
            CoroutineProxy.StopAll();
            LoginInfo.Instance.ResetStatus();
            // The login window opens before ClearData resets the per-user stores.
            UISingletonWindow<UILogin>.Instance.Open();
            GameAssets.UnloadUnusedAssets();
            LoginInfo.Instance.ClecnFBAndLineTokenCache();
            ClearData();
        }
        
        
        /// <summary>
        /// Clears the lobby's info stores after logout; PaymentInfo.RemoveEvents undoes the
        /// AddEvents call made in OnLoginAppSuccess.
        /// </summary>
        private void ClearData()
        {
            LobbyMgr.Instance.ClearData();
            MailInfo.ClearAllMail();
            BankruptInfo.ClearAllData();
            FeedbackInfo.ClearAllData();
            GiftPackageInfo.ClearAllData();
            RankListInfo.ClearAllData();
            MyChatMgr.Instance.OnLogout();
            ProfileInfo.Instance.ClearData();
            SignInInfo.Instance.ClearData();
            NoviceGuideInfo.Instance.ClearData();
            NoviceRewardInfo.Instance.ClearData();
            PaymentInfo.Instance.RemoveEvents();
            RemoteCacheInfo.ClearAllData();
            LuckyCardInfo.ClearAllData();
            TaskInfo.Instance.ClearAllData();
            PromoterCenterInfo.Instance.ClearData();
            VipInfo.ClearAllData();
            LuckyChargeInfo.ClearAllData();
            RankActivityInfo.ClearAllData();
            DonateInfo.ClearAllData();
            BroadcastUtil.Instance.ClearAllData();
        }

        private void TestGetJavaClass()
        {
            Dictionary<object, object> dict=new Dictionary<object, object>();

            List<object> objList = new List<object>();

            Stack<object> stack = new Stack<object>();

            Queue<object> queue = new Queue<object>();

            object[] obj = new object[1];
            Transform transform = null;
            transform.DOPath(new Vector3[3],0, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InCirc);
            transform.DOPath(new Vector3[3],0, PathType.CubicBezier, PathMode.Full3D).SetEase(Ease.InCirc);
            transform.DOLocalPath(new Vector3[3],0, PathType.CubicBezier, PathMode.Full3D).SetEase(Ease.InCirc);
            transform.DOLocalPath(new Vector3[3],0, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InCirc);
            NativeInterface.GetJavaClass();
            NativeInterface.CopyText("");
            NativeInterface.GetClipboardContent();
            NativeInterface.ClearClipboardContent();
            NativeInterface.GetPackageCodeLastModifyInNano();
            NativeInterface.OpenFacebookPages("", "");
            NativeInterface.ChackIsEmulator();
            DOTween.KillAll();
            Texture2D texture2D=null;
            texture2D.filterMode = FilterMode.Bilinear;
            texture2D.wrapMode = TextureWrapMode.Clamp;
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = HotFixConfig.GetTargetFrameRate();
        
        }

        /// <summary>
        /// After waiting the given seconds, reads the clipboard on Android always, and elsewhere
        /// only when GameSettings.versionCode is at least 2.
        /// </summary>
        private IEnumerator CheckClipboardText(float time)
        {
            CDebug.Log(DebugType.Log, "[GameController CheckClipboardText]");
            yield return new WaitForSeconds(time);
            if (Utils.IsAndroid())
            {
                GetClipboardText("enterForeground");
            }
            else
            {
                if (GameSettings.Instance.versionCode >= 2)
                {
                    GetClipboardText("enterForeground");
                }
            }
        }

        /// <summary>
        /// Static helper that runs the callback after delay seconds through a coroutine; a null
        /// callback lets it end without doing anything.
        /// </summary>
        public static void StartDelayCallback(Action succeCallback, float delay)
        {
            CoroutineProxy.Start(DelayCallback(succeCallback, delay));
        }

        private static IEnumerator DelayCallback(Action succeCallback, float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);
            succeCallback?.Invoke();
        }


        /// <summary>
        /// Swaps each position with a random index anywhere in the list; lists of 0 or 1 entries
        /// stay as they are. With three proxies, i=0 drawing 2 swaps the first and last entries,
        /// and a draw equal to i leaves that slot alone.
        /// </summary>
        private void Shuffle(List<ProxyData> list)
        {
            if(list.Count <= 1) return;
            for (int i = 0; i < list.Count; i++)
            {
                int index = UnityEngine.Random.Range(0, list.Count);
                if(i == index) continue;
                var t = list[index];
                list[index] = list[i];
                list[i] = t;
            }
        }
    }

    /// <summary>
    /// Invite-binding request that ResolveData fills with the clipboard code and the bind type
    /// "promoter".
    /// </summary>
    public class BindInviteCodeData
    {
        public string bindType;
        public string inviteCode;
    }
}
