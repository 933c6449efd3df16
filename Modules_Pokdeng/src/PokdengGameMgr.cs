/*
 * Drives the client side of joining, switching and leaving a Pokdeng table. OnEnterPokdeng picks a
 * server endpoint and raises CONNECT_GAME. Once the game socket connects, LoginTable sends either
 * a switch-table request or a login, and the login and logout result handlers then open the table
 * window or return to the lobby. Three request fields record what is pending between these
 * asynchronous callbacks, and which of them are null decides what a reconnect does. Pause and
 * resume timestamps are compared so that a long absence sends a home-back request.
 */
using System.Collections;
using UnityEngine;
using DummyWorld;
using Modules_Lobby;

namespace Modules_Pokdeng
{
    public class PokdengGameMgr : Singleton<PokdengGameMgr>
    {
        /// <summary>
        /// Set when an entry starts. While it is non-null, a successful connection copies it into
        /// _loginReqData and logs in. It is cleared on login success or failure, on connect
        /// failure, on the local logout and in ExitGame.
        /// </summary>
        private PokdengLoginReqData _enterReqData = null;

        /// <summary>
        /// The request LoginTable sends. It is kept after a successful login, so a backend close
        /// can reconnect to the same endpoint through OnProxyConnectSuccess.
        /// </summary>
        private PokdengLoginReqData _loginReqData = null;

        /// <summary>
        /// Pending switch-table request. SwitchTable stores it and logs out. OnLogoutSuccess then
        /// re-enters, and LoginTable sends it once in place of a login and clears it.
        /// </summary>
        private PokdengSwitchTableReqData _switchTableReqData = null;

        /// <summary>
        /// The last login response. Null means there is no joined table, and OnBackendClosed uses
        /// that to skip reconnecting. SwitchTable reuses its classId.
        /// </summary>
        public PokdengLoginResponseData loginResponseData;

        /// <summary>
        /// Values from DateTimeUtils.GetCurrentStamp, taken on pause and on resume. Their
        /// difference is compared with _shouldReLoginGapTime in the same unit.
        /// </summary>
        private long _resumeTimeStamp;
        private long _onPauseTimeStamp;

        private int _gapTime = 0;

        /// <summary>
        /// The gap must be strictly greater than this. For example, pause at 100 and resume at 111
        /// gives 11, which sends the request. Resume at 110 gives 10, which sends nothing.
        /// </summary>
        private int _shouldReLoginGapTime = 10;

        /// <summary>
        /// Set when a switch request is sent, so OnLoginSuccess raises ReLoginSuccess for the open
        /// table window instead of starting the scene coroutine. Only ExitGame resets it, so later
        /// logins in the same session also take that path.
        /// </summary>
        private bool isSwitchTable = false;

        /// <summary>
        /// Main.Initialize calls this at module start.
        /// </summary>
        public void Init()
        {
            AddEventListener();
        }

        /// <summary>
        /// The two bankruptcy events from the lobby reuse SwitchTable and Logout. Both return at
        /// once unless the current scene is Pokdeng.
        /// </summary>
        private void AddEventListener()
        {
            EventCenter.AddListener(EventNames.EnterPokdeng, OnEnterPokdeng);
            EventCenter.AddListener(SocketEvent.GAME_PACKETS_RECEVIED, OnPacketsReceived);

            EventCenter.AddListener(SocketEvent.CONNECT_PROXY_SUCC, OnProxyConnectSuccess);
            EventCenter.AddListener(SocketEvent.CONNECT_GAME_SUCCESS, OnConnectGameSucc);
            EventCenter.AddListener(SocketEvent.BACKEND_CLOSE, OnBackendClosed);
            EventCenter.AddListener(SocketEvent.CONNECT_BANKEND_FAILED, OnConnectGameFail);

            EventCenter.AddListener(LobbyEventNames.EVT_BANKRUPT_CHANGE_TABLE, SwitchTable);
            EventCenter.AddListener(LobbyEventNames.EVT_BANKRUPT_QUIT_GAME, Logout);

            AppManager.Instance.AddGamePauseEvent(OnGamePauseEvent);
        }

        /// <summary>
        /// data can be a ReconnectData for rejoining a known table, or a uint class id. It is null
        /// when OnLogoutSuccess re-enters for a table switch.
        /// </summary>
        public void OnEnterPokdeng(object data = null)
        {
            CDebug.Log("[HotFix_Pokdeng] OnEnterPokdeng");
            // A table switch keeps the table view on screen, so the scene-switch animation plays
            // only on a normal entry.
            if (this._switchTableReqData == null)
            {
                EventCenter.Invoke(CommonUIEvent.OPEN_SCENE_SWITCH_ANIM);
            }

            // An entry already in progress is reused. Only a fresh entry takes its table id and
            // endpoint from ReconnectData.
            if (this._enterReqData == null)
            {
                this._enterReqData = new PokdengLoginReqData();
                if (data is ReconnectData)
                {
                    ReconnectData _online = (ReconnectData)data;
                    if (_online != null)
                    {
                        CDebug.Log("[PokdengGameMgr OnEnterPokdeng]online.ip = {0} online.port = {1}", _online.ip, _online.port);
                        this._enterReqData.tid = _online.tid;
                        this._enterReqData.svrInfo = new NetWorkEndPoint(_online.ip, _online.port);
                    }
                }
            }

            // A uint payload sets the class id even on an entry that is already in progress.
            if (data is uint)
            {
                this._enterReqData.classId = (uint)data;
            }
            NetWorkEndPoint svrInfo = this._enterReqData.svrInfo;

            // A missing endpoint becomes an empty one, so the checks below can read ip and port
            // without a null test.
            if (svrInfo == null)
            {
                svrInfo = new NetWorkEndPoint();
            }

            if (svrInfo.ip != null)
            {
                Debug.Log(svrInfo.ip.GetType());
            }

            // An endpoint without an ip, or with port 0, is replaced by a random server from the
            // configured list. Next(0, Count) returns 0 to Count-1, so three servers give index 0,
            // 1 or 2. With no list the entry stops here, and _enterReqData stays set for the next
            // call.
            if ((string.IsNullOrEmpty(svrInfo.ip) || svrInfo.port == 0) && Global.serverData.pokdeng != null && Global.serverData.pokdeng.Count > 0)
            {
                System.Random ra = new System.Random();
                int _index = ra.Next(0, Global.serverData.pokdeng.Count);
                CDebug.Log("[PokdengGameMgr OnEnterPokdeng] index = {0} {1}", _index, Global.serverData.pokdeng.Count);
                svrInfo = Global.serverData.pokdeng[_index];
            }
            else if (string.IsNullOrEmpty(svrInfo.ip) || svrInfo.port == 0)
            {
                CDebug.LogError("[PokdengGameMgr OnEnterPokdeng] not svrData  svrInfo.ip = {0} svrInfo.port = {1}",
                    svrInfo.ip, svrInfo.port);
                return;
            }

            // The chosen endpoint is stored so that OnProxyConnectSuccess can target the same
            // server later.
            this._enterReqData.svrInfo = svrInfo;

            // The flow continues in OnConnectGameSucc or OnConnectGameFail when those socket
            // events fire.
            EventCenter.Invoke(SocketEvent.CONNECT_GAME, svrInfo);
        }

        private void OnPacketsReceived(object data)
        {
            // Incoming game packets are passed on unchanged.
            PokdengSocket.Instance.OnPacketsReceived(data);
        }

        /// <summary>
        /// Reconnects to the game server of whichever request is pending. If both requests are set,
        /// CONNECT_GAME is raised twice, first for the entry endpoint. If neither is set, nothing
        /// is raised.
        /// </summary>
        private void OnProxyConnectSuccess(object data)
        {
            CDebug.Log("[PokdengGameMgr OnProxyConnectSuccess] _enterReqData =  {0} _loginReqData = {1}", this._enterReqData, this._loginReqData);
            if (this._enterReqData != null)
            {
                EventCenter.Invoke(SocketEvent.CONNECT_GAME, this._enterReqData.svrInfo);
            }

            if (this._loginReqData != null)
            {
                EventCenter.Invoke(SocketEvent.CONNECT_GAME, this._loginReqData.svrInfo);
            }
        }

        private void OnConnectGameSucc(object data)
        {
            CDebug.Log("[PokdengGameMgr] OnConnectGameSuccess");

            // A new entry takes precedence and becomes the login request. Otherwise the kept login
            // request is sent again. With neither, nothing is sent.
            if (this._enterReqData != null)
            {
                _loginReqData = this._enterReqData;
                LoginTable();
            }
            else if (this._loginReqData != null)
            {
                LoginTable();
            }
        }

        private void LoginTable()
        {
            CDebug.Log("[PokdengGameMgr LoginTable] _loginReqData = {0}", _loginReqData);

            // Listeners are added on every login attempt. Each handler removes itself when it
            // fires, and the one that did not fire is removed here before it is added again.
            EventCenter.RemoveListener(PokdengEvent.LoginFail, OnLoginFail);
            EventCenter.RemoveListener(PokdengEvent.LoginSuccess, OnLoginSuccess);
            EventCenter.AddListener(PokdengEvent.LoginFail, OnLoginFail);
            EventCenter.AddListener(PokdengEvent.LoginSuccess, OnLoginSuccess);

            // A pending switch goes out in place of the login and is then cleared, so a later
            // reconnect sends a normal login.
            if (this._switchTableReqData != null)
            {
                this.isSwitchTable = true;
                PokdengSocket.Instance.SendPacket(PokdengEvent.ReqSwitchTable, this._switchTableReqData);
                this._switchTableReqData = null;
            }
            else
            {
                if (_loginReqData == null)
                {
                    _loginReqData = new PokdengLoginReqData();
                }

                // Convert.ToUInt32 throws if the uid does not fit an unsigned 32-bit value.
                _loginReqData.uid = System.Convert.ToUInt32(Global.user.uid);
                _loginReqData.loginKey = Global.user.loginKey;
                _loginReqData.clientVer = "1.0.0";
                // With no table id (tid 0), systemSelect is 1, which makes Encode append the
                // table-selection fields. A reconnect that has a tid sends 0.
                _loginReqData.systemSelect = _loginReqData.tid == 0 ? (byte)1 : (byte)0;
                _loginReqData.raceId = 0;

                PokdengSocket.Instance.SendPacket(PokdengEvent.ReqLogin, this._loginReqData);
            }
        }

        //换桌
        public void SwitchTable(object data = null)
        {
            // Outside a Pokdeng table this does nothing, so the lobby's bankruptcy event is
            // ignored elsewhere.
            if (Global.CurrentSceneType != SceneType.Pokdeng)
            {
                return;
            }

            // The banker gets a tip and a player in a hand gets a dialog. Anyone else stores a
            // switch request and logs out, and the switch continues in OnLogoutSuccess.
            if (!UISingletonWindow<UIPokdeng>.Instance.IsSelfBanker)
            {
                if (UISingletonWindow<UIPokdeng>.Instance.IsSelfPlaying)
                {
                    CommonUIMgr.ShowDialogNormal(Language.GetText("Pokdeng.playingSwitchTableTips"));
                }
                else
                {
                    PokdengSwitchTableReqData _switchTableReqData = new PokdengSwitchTableReqData();
                    _switchTableReqData.uid = (uint)Global.user.uid;
                    _switchTableReqData.loginKey = Global.user.loginKey;
                    _switchTableReqData.clientVer = "1.0.0";
                    // The new table keeps the current room class.
                    _switchTableReqData.classId = this.loginResponseData.classId;
                    SetSwitchTableReqData(_switchTableReqData);
                    // Logout re-checks scene, banker and playing state, which all pass here, and
                    // then sends ReqLogout.
                    Logout();
                }
            }
            else
            {
                CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.bankerSwitchTableTips"), 2f, true);
            }
        }

        //信求退出游戏到大厅
        public void Logout(object data = null)
        {
            if (Global.CurrentSceneType != SceneType.Pokdeng)
            {
                return;
            }

            CDebug.Log("[PokdengMgr] Logout = ");

            // Same blocking rules as SwitchTable. The server's reply arrives through
            // OnLogoutSuccess, which login success registers.
            if (UISingletonWindow<UIPokdeng>.Instance.IsSelfBanker)
            {
                CommonUIMgr.ShowTopTip(Language.GetText("Pokdeng.bankerLogoutTips"), 2f, true);
            }
            else if (UISingletonWindow<UIPokdeng>.Instance.IsSelfPlaying)
            {
                CommonUIMgr.ShowDialogNormal(Language.GetText("Pokdeng.playingLogoutTips"));
            }
            else
            {
                PokdengSocket.Instance.SendPacket(PokdengEvent.ReqLogout);
            }
        }

        public void OnLoginSuccess(object recvData)
        {
            // SwitchTable and Logout require this scene type.
            Global.CurrentSceneType = SceneType.Pokdeng;
            this.loginResponseData = recvData as PokdengLoginResponseData;
            CDebug.Log("[OnLoginSuccess] gameStatus = {0}", this.loginResponseData.gameStatus);
            // Removing before adding keeps a single LogoutSuccess listener across repeated logins.
            EventCenter.RemoveListener(PokdengEvent.LogoutSuccess, OnLogoutSuccess);
            EventCenter.AddListener(PokdengEvent.LogoutSuccess, OnLogoutSuccess);

            // The entry request is used up. _loginReqData stays, so a later backend close can
            // reconnect with it.
            _enterReqData = null;
            _loginReqData.enterType = null;

            if (this.isSwitchTable)
            {
                EventCenter.Invoke(PokdengEvent.ReLoginSuccess, this.loginResponseData);
            }
            else
            {
                CoroutineProxy.Start(LoginTableScene());
            }

            EventCenter.RemoveListener(PokdengEvent.LoginSuccess, OnLoginSuccess);
            // Raised after every successful login, including a first entry.
            EventCenter.Invoke(LobbyEventNames.EVT_AUTO_RECONNECT_TABLE_SUCC);
        }

        /// <summary>
        /// Lowers and changes the music, then opens the table window. When the window is already
        /// open (a reconnect), it instead marks the table ready and passes the new response to it.
        /// The switch animation, lobby and room list close only after the table window reports
        /// IsOpened.
        /// </summary>
        IEnumerator LoginTableScene()
        {
            HotFixAudioPlayer.Instance.DownMusic(0.2f);
            EventCenter.Invoke(LobbyEventNames.EVT_CHANGE_BACKGROUND_MUSIC, "PokdengAudios/pd_background_music2.ogg");

            if (UISingletonWindow<UIPokdeng>.Instance.IsOpened)
            {
                PokdengSocket.Instance.SetTableIsReady(true);
                UISingletonWindow<UIPokdeng>.Instance.OnReLoginTableSuccess(this.loginResponseData);
            }
            else
            {
                UISingletonWindow<UIPokdeng>.Instance.Open(this.loginResponseData);
            }

            yield return new WaitUntil(() =>
            {
                return UISingletonWindow<UIPokdeng>.Instance.IsOpened;
            });

            EventCenter.Invoke(CommonUIEvent.CLOSE_SCENE_SWITCH_ANIM);
            EventCenter.Invoke(CommonUIEvent.CLOSE_LOBBY);
            UISingletonWindow<UIPokdengRoomList>.Instance.Close();
        }

        public IEnumerator ExitToLobbyScene()
        {
            // Goes back to the room list when its IsDone is true and the exit was not caused by a
            // duplicate login. Otherwise it restores lobby music and reopens the lobby.
            if (UISingletonWindow<UIPokdengRoomList>.Instance.IsDone && !Global.user.isDuplicatedLogin)
            {
                UISingletonWindow<UIPokdengRoomList>.Instance.Open();
                yield return new WaitUntil(() => UISingletonWindow<UIPokdengRoomList>.Instance.IsOpened);
            }
            else
            {
                HotFixAudioPlayer.Instance.UpMusic(1.0f);
                EventCenter.Invoke(LobbyEventNames.EVT_CHANGE_BACKGROUND_MUSIC, "CommonAudios/lobby_bgm.mp3");
                EventCenter.Invoke(CommonUIEvent.OPEN_LOBBY);
                yield return new WaitUntil(Modules_Lobby.CommonUIMgr.CheckLobbyIsOpened);
            }
            // The table window is closed and destroyed only after the destination window is open.
            // The scene types are updated last.
            EventCenter.Invoke(CommonUIEvent.CLOSE_ROOM_COMMON_WIN);
            UISingletonWindow<UIPokdeng>.Instance.Close();
            UISingletonWindow<UIPokdeng>.Instance.Destroy();

            EventCenter.Invoke(CommonUIEvent.CLOSE_SCENE_SWITCH_ANIM);
            Global.ExitFromSceneType = SceneType.Pokdeng;
            Global.CurrentSceneType = SceneType.Lobby;
        }

        /// <summary>
        /// Clears both requests so the next attempt starts fresh, then shows a tip for the error
        /// code. It leaves the table only if the table window is already open, as in a failed
        /// reconnect. On a first entry the player stays where they were.
        /// </summary>
        public void OnLoginFail(object recvData)
        {
            CDebug.Log("[PokdengGameMgr OnLoginFail] ");
            EventCenter.Invoke(CommonUIEvent.CLOSE_SCENE_SWITCH_ANIM);
            PokdengRequestFailData data = recvData as PokdengRequestFailData;
            _enterReqData = null;
            _loginReqData = null;
            EventCenter.RemoveListener(PokdengEvent.LoginFail, OnLoginFail);

            Debug.Log("PokdengGameMgr OnLoginFail data.errorCode ==" + data.errorCode);

            // Chip-related codes open the recharge prompt instead of a tip. Any unlisted code
            // shows the generic login-failure tip.
            switch ((ErrorCode)data.errorCode)
            {
                case ErrorCode.ServerUpdate:
                    CommonUIMgr.ShowTopTip(Language.GetText("Common.serverUpdating"), 2f, true);
                    break;
                case ErrorCode.ServerStop:
                case ErrorCode.ServerRedisError:
                case ErrorCode.ServerSqlError:
                    CommonUIMgr.ShowTopTip(Language.GetText("Common.serverStop"), 2f, true);
                    break;
                case ErrorCode.NotFound:
                    CommonUIMgr.ShowTopTip(Language.GetText("Common.notFoundTable"), 2f, true);
                    break;
                case ErrorCode.IsFull:
                    CommonUIMgr.ShowTopTip(Language.GetText("Common.fullError"), 2f, true);
                    break;
                case ErrorCode.ChipsNotEnough:
                case ErrorCode.TotalChipsNotEnough:
                case ErrorCode.OverLimitMaxChips:
                    BankruptInfo.ShowGoChargeTips();
                    break;
                case ErrorCode.Locked:
                    CommonUIMgr.ShowTopTip(Language.GetText("Common.lockTip"), 2f, true);
                    break;
                case ErrorCode.OverLimit:
                    UITopTip.Show(Language.GetText("Common.loginTableFailOverLimit"));
                    break;
                default:
                    CommonUIMgr.ShowTopTip(Language.GetText("Common.loginTableFail"), 2f, true);
                    break;
            }

            if (UISingletonWindow<UIPokdeng>.Instance.IsOpened)
            {
                ExitGame();
            }

            EventCenter.Invoke(LobbyEventNames.EVT_AUTO_RECONNECT_TABLE_FAIL);
        }

        void ExitGame()
        {
            // Resets every piece of table state, including the switch flag and the logout
            // listener, before the lobby coroutine starts, so the next entry begins from scratch.
            isSwitchTable = false;
            EventCenter.RemoveListener(PokdengEvent.LogoutSuccess, OnLogoutSuccess);
            PokdengSocket.Instance.SetTableIsReady(false);
            this._enterReqData = null;
            this._loginReqData = null;
            this.loginResponseData = null;
            this._switchTableReqData = null;

            CoroutineProxy.Start(ExitToLobbyScene());
        }

        public void OnLogoutSuccess(object recvData)
        {
            PokdengLogoutData data = recvData as PokdengLogoutData;
            CDebug.Log("[PokdengGameMgr OnLogoutSuccess] playerData =  {0} {1}", data.uid, data.reason);
            // The event also reports other players leaving. Only the local uid ends the session;
            // other departures go to the table window.
            if (data.uid == Global.user.uid)
            {
                this._enterReqData = null;
                this._loginReqData = null;
                this.loginResponseData = null;

                // A pending switch re-enters at once with null data. The animation is skipped, a
                // server is picked from the list, and LoginTable sends the stored switch request.
                if (this._switchTableReqData != null)
                {
                    OnEnterPokdeng();
                }
                else
                {
                    // A duplicate login sets a flag that makes ExitToLobbyScene open the lobby
                    // rather than the room list. Most other reasons show a dialog.
                    switch (data.reason)
                    {
                        case LogoutErrorCode.LOGOUT_DUPLICATED:
                            Global.user.isDuplicatedLogin = true;
                            break;
                        case LogoutErrorCode.LOGOUT_SVR_UPDATE:
                            EventCenter.Invoke(CommonUIEvent.OPEN_DIALOG_NORMAL, new UIDialogNormalData(Language.GetText("Common.serverUpdate")));
                            break;
                        case LogoutErrorCode.LOGOUT_SVR_STOP:
                            EventCenter.Invoke(CommonUIEvent.OPEN_DIALOG_NORMAL, new UIDialogNormalData(Language.GetText("Common.serverStop")));
                            break;
                        case LogoutErrorCode.LOGOUT_KICK_OUT:
                        case LogoutErrorCode.DuplicatedPokdeng:
                            EventCenter.Invoke(CommonUIEvent.OPEN_DIALOG_NORMAL, new UIDialogNormalData(Language.GetText("Common.loginKicked")));
                            break;
                        case LogoutErrorCode.LOGOUT_NOT_ENOUGH:
                            EventCenter.Invoke(CommonUIEvent.OPEN_DIALOG_NORMAL, new UIDialogNormalData(Language.GetText("Common.notEnoughChips")));
                            break;
                        case LogoutErrorCode.LOGOUT_TIMEOUT_OP:
                            EventCenter.Invoke(CommonUIEvent.OPEN_DIALOG_NORMAL, new UIDialogNormalData(Language.GetText("Common.logoutForTimeUpBet")));
                            break;
                        case LogoutErrorCode.LOGOUT_DISMISS:
                        case LogoutErrorCode.TimeOutPlay:
                        default:
                            break;
                    }

                    ExitGame();
                }
            }
            else
            {
                UISingletonWindow<UIPokdeng>.Instance.OnLogoutSuccess(data);
            }
        }

        public void SetSwitchTableReqData(PokdengSwitchTableReqData switchTableReqData)
        {
            _switchTableReqData = switchTableReqData;
        }

        private void OnBackendClosed(object agr)
        {
            Debug.Log("OnBackendClosed=======================================");

            // Nothing to restore if no table was joined.
            if (this.loginResponseData == null)
            {
                return;
            }

            // With _enterReqData null, this reconnects to _loginReqData's endpoint, and
            // OnConnectGameSucc then resends that login.
            if (Global.IsProxyConnected)
            {
                OnProxyConnectSuccess(null);
            }
        }

        private void OnConnectGameFail(object agr)
        {
            // Dropping the entry makes the retry go through _loginReqData. If that is also null,
            // OnProxyConnectSuccess raises nothing.
            this._enterReqData = null;
            if (Global.IsProxyConnected)
            {
                OnProxyConnectSuccess(null);
            }
        }

        private void OnGamePauseEvent(bool isOnPause)
        {
            // Pause handling applies only while the table window is open.
            if (!UISingletonWindow<UIPokdeng>.Instance.IsOpened)
                return;

            CDebug.Log("[PokdengGameMgr OnGamePauseEvent] isOnPause = {0}", isOnPause);

            if (string.IsNullOrEmpty(Global.user.uid.ToString()))
            {
                CDebug.Log("[PokdengGameMgr OnGamePauseEvent] Global.user.uid = null not login");
                return;
            }
            else
            {
                if (isOnPause)
                {
                    _onPauseTimeStamp = DateTimeUtils.GetCurrentStamp();
                }
                else
                {
                    _resumeTimeStamp = DateTimeUtils.GetCurrentStamp();
                    // The gap is resume minus pause, cast to int, and uses the most recent pause
                    // stamp.
                    _gapTime = (int)(_resumeTimeStamp - _onPauseTimeStamp);
                    CDebug.Log("[PokdengGameMgr OnGamePauseEvent] _gapTime = {0} {1}", _gapTime, _shouldReLoginGapTime);
                    if (_gapTime > _shouldReLoginGapTime)
                    {
                        PokdengHomeBackReqData _pokdengHomeBackReqData = new PokdengHomeBackReqData(Global.user.loginKey);
                        PokdengSocket.Instance.SendPacket(PokdengEvent.ReqHomeBack, _pokdengHomeBackReqData);
                    }
                    CDebug.Log("[PokdengGameMgr] OnGamePauseEvent OnApplicationPause gap time = " + _gapTime);
                }
            }
        }
    }
}
