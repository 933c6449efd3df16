/*
 * Manages how the client enters, logs into, switches and leaves a Dummy game table, driven by
 * events on DummyWorld.EventCenter. OnEnterDummy builds a pending entry request with the table's
 * address, or a random server from Global.serverData.dummy. It asks for a game connection at once
 * if the proxy is connected; otherwise OnProxyConnectSuccess asks later. When the game connection
 * succeeds, LoginTable sends either a switch or a login packet and listens for one reply. On
 * success a coroutine opens the table UI; quitting clears all state and returns to the table list
 * or the lobby. Backend drops and failed connections reconnect through OnProxyConnectSuccess,
 * using the stored login request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Modules_Lobby;

namespace Modules_Dummy
{
    public class DummyGameMgr : Singleton<DummyGameMgr>
    {
        /// <summary>
        /// Pending entry request, rebuilt on each OnEnterDummy call; it is cleared on login
        /// success, login failure, a failed game connection and quit.
        /// </summary>
        private DummyLoginReqData _enterReqData;
        /// <summary>
        /// Login request that outlives a successful login, so OnProxyConnectSuccess can reconnect
        /// to the same ip and port after the backend drops; only login failure and quit clear it.
        /// </summary>
        private DummyLoginReqData _loginReqData;
        /// <summary>
        /// When set, LoginTable sends a switch request instead of a login and then clears it;
        /// OnEnterDummy also skips the scene-switch animation while it is set.
        /// </summary>
        public DummySwitchTableReqData switchTableReqData;
        /// <summary>
        /// Non-null only while a table session is active; OnBackendClosed uses it to decide whether
        /// to reconnect, and OnQuitToLobby clears it.
        /// </summary>
        public DummyLoginResponseData loginResponseData;

        public bool _dummySeatPokerSortCache = true;

        /// <summary>
        /// Registers the five handlers that drive the connection flow; no method here removes them,
        /// so Init must run before the first enter or socket event.
        /// </summary>
        public void Init()
        {
            DummyWorld.EventCenter.AddListener("SocketEvent.ConnectProxySuccess", OnProxyConnectSuccess);
            DummyWorld.EventCenter.AddListener("EventNames.EnterDummy", OnEnterDummy);
            DummyWorld.EventCenter.AddListener("SocketEvent.ConnectGameSuccess", OnConnectGameSucc);

            DummyWorld.EventCenter.AddListener("SocketEvent.BackendClose", OnBackendClosed);
            DummyWorld.EventCenter.AddListener("SocketEvent.ConnectBackendFailed", OnConnectGameFail);
        }

        /// <summary>
        /// Once the proxy is up, asks for a game connection to each stored endpoint; after a
        /// successful login _enterReqData is null, so only the kept _loginReqData endpoint is used.
        /// </summary>
        private void OnProxyConnectSuccess(object agr)
        {
            CDebug.Log(DebugType.Log, "[DummyGameMgr] OnProxyConnectSuccess _enterReqData = {0} _loginReqData = {1}", _enterReqData != null, _loginReqData != null);
            if (_enterReqData != null)
            {
                DummyWorld.EventCenter.Invoke("SocketEvent.ConnectGame", new NetWorkEndPoint(_enterReqData.ip , _enterReqData.port));
            }
            if (_loginReqData != null)
            {
                DummyWorld.EventCenter.Invoke("SocketEvent.ConnectGame", new NetWorkEndPoint(_loginReqData.ip, _loginReqData.port));
            }
        }

        /// <summary>
        /// 进入Dummy游戏
        /// </summary>
        public void OnEnterDummy(object agr = null)
        {
            // A fresh request on every call drops any earlier pending entry, including its tid and
            // classId.
            _enterReqData = new DummyLoginReqData();

            // 第一次进入游戏时弹出切场景动画
            if (switchTableReqData == null)
            {
                DummyWorld.EventCenter.Invoke("CommonUIEvent.OpenSceneSwitchAnim", null);
            }

            // Explicit cast: a null argument gives null, but an argument of any other type throws
            // InvalidCastException.
            GameLoginData online = (GameLoginData)agr;

            // The tid is copied only together with a non-empty ip, so a table number never arrives
            // without an address.
            if (online != null && !string.IsNullOrEmpty(online.ip))
            {
                CDebug.Log(DebugType.Log, "[DummyGameMgr OnEnterDummy]online.ip = {0} online.port = {1}", online.ip, online.port);
                _enterReqData.tid = online.tid;
                _enterReqData.ip = online.ip;
                _enterReqData.port = online.port;
            }

            // A classId of 0 leaves the request's default in place.
            if (online != null && online.classId != 0)
            {
                _enterReqData.classId = online.classId;
            }

            CDebug.Log(DebugType.Log, "[DummyGameMgr OnEnterDummy] _enterReqData.ip = {0} _enterReqData.port = {1} _enterReqData.classId = {2}", 
                _enterReqData.ip ,_enterReqData.port, _enterReqData.classId);

            NetWorkEndPoint svrInfo = new NetWorkEndPoint(_enterReqData.ip, _enterReqData.port);

            //不带牌桌号，请求一个Dummy的ip
            // 无牌桌信息时，随意找一台服务器
            if ((string.IsNullOrEmpty(svrInfo.ip) || svrInfo.port == 0) && Global.serverData.dummy != null && Global.serverData.dummy.Count > 0)
            {
                // Next has an exclusive upper bound, so with 3 servers index is 0, 1 or 2, and an
                // empty address gets a random valid server.
                int index = new System.Random().Next(0, Global.serverData.dummy.Count);
                CDebug.Log(DebugType.Log, "[DummyGameMgr OnEnterDummy] index = {0} {1}", index, Global.serverData.dummy.Count);
                svrInfo = Global.serverData.dummy[index];
            }
            else if (string.IsNullOrEmpty(svrInfo.ip) || svrInfo.port == 0)
            {
                // With no address and no server list, nothing is sent; the new _enterReqData stays
                // set with no address.
                CDebug.Log(DebugType.Error, "[DummyGameMgr OnEnterDummy] not svrData  svrInfo.ip = {0} svrInfo.port = {1}" , svrInfo.ip , svrInfo.port);
                return;
            }

            // 告诉相同服务器
            _enterReqData.ip = svrInfo.ip;
            // Storing the resolved endpoint lets OnProxyConnectSuccess connect to this same server
            // if the proxy comes up later.
            _enterReqData.port = svrInfo.port;

            // Without a proxy the request waits; OnProxyConnectSuccess sends it once the proxy
            // connects.
            if (!Global.IsProxyConnected)
            {
                return;
            }
            else
            {
                DummyWorld.EventCenter.Invoke("SocketEvent.ConnectGame", svrInfo);
            }
        }

        /// <summary>
        /// A pending entry takes priority and becomes the login request, so later reconnects reuse
        /// its ip, port and tid; with neither request set, nothing happens.
        /// </summary>
        public void OnConnectGameSucc(object data)
        {
            CDebug.Log(DebugType.Log, "[DummyGameMgr] OnConnectGameSuccess ");
            if (_enterReqData != null)
            {
                _loginReqData = _enterReqData;
                LoginTable();
            }
            else if (_loginReqData != null)
            {
                LoginTable();
            }
        }

        public void LoginTable()
        {
            if (_loginReqData == null)
            {
                _loginReqData = new DummyLoginReqData();
            }
            // Convert.ToUInt32 throws when the uid can't be held in a uint, for example a negative
            // value.
            _loginReqData.uid = System.Convert.ToUInt32(Global.user.uid);
            _loginReqData.loginKey = Global.user.loginKey;
            _loginReqData.clientVer = "1.0.0";
            // A known table gives 0 and no table gives 1: tid 12 sends 0, tid 0 sends 1.
            _loginReqData.systemSelect = (byte)(_loginReqData.tid != 0 ? 0 : 1);
            CDebug.Log(DebugType.Log, "[DummyGameMgr] LoginTable _loginReqData = " + _loginReqData.uid);
            CDebug.Log(DebugType.Log, "[DummyGameMgr] LoginTable ip, port = {0} {1}", _loginReqData.ip, _loginReqData.port);

            // Removing before adding keeps exactly one pair of reply handlers if LoginTable runs
            // again before the server answers.
            RemoveReloginEvents();

            DummyWorld.EventCenter.AddListener(DummyEvent.LoginSuccess, OnLoginSuccess);
            DummyWorld.EventCenter.AddListener(DummyEvent.LoginFail, OnLoginFail);

            // A switch takes precedence over a login and is sent once; clearing it makes the next
            // reconnect send a plain login.
            if (switchTableReqData != null)
            {
                DummySocketMgr.Instance.SendPacket(DummyEvent.ReqSwitchTable, switchTableReqData);
                switchTableReqData = null;
            }
            else
            {
                DummySocketMgr.Instance.SendPacket(DummyEvent.ReqLogin, _loginReqData);
            }
        }


        /// <summary>
        /// Sends a logout packet only; request state and listeners are left as they are.
        /// </summary>
        public void Logout()
        {
            DummyLogoutReqData reqData = new DummyLogoutReqData();
            reqData.uid = System.Convert.ToUInt32(Global.user.uid);
            reqData.loginKey = Global.user.loginKey;
            CDebug.Log(DebugType.Log, "[DummyGameMgr] Logout = " + reqData.uid);
            DummySocketMgr.Instance.SendPacket(DummyEvent.ReqLogout, reqData);
        }

        /// <summary>
        /// recvData must be a DummyRequestFailData; any other type makes resultData null, and
        /// reading errorCode then throws.
        /// </summary>
        public void OnLoginFail(object recvData)
        {
            DummyWorld.EventCenter.Invoke("CommonUIEvent.CloseSceneSwitchAnim", null);

            DummyRequestFailData resultData = recvData as DummyRequestFailData;
            // With both requests cleared, later backend or connection events no longer retry this
            // table.
            _enterReqData = null;
            _loginReqData = null;

            RemoveReloginEvents();

            switch ((ErrorCode)resultData.errorCode)
            {
                case ErrorCode.ServerUpdate:
                    UITopTip.Show(DummyWorld.Language.GetText("Common.serverUpdating"));
                    break;
                case ErrorCode.ServerStop:
                    UITopTip.Show(DummyWorld.Language.GetText("Common.serverStop"));
                    break;
                case ErrorCode.NotFound:
                    UITopTip.Show(DummyWorld.Language.GetText("Common.notFoundTable"));
                    break;
                case ErrorCode.IsFull:
                    UITopTip.Show(DummyWorld.Language.GetText("Common.fullError"));
                    break;
                case ErrorCode.ChipsNotEnough:
                // All three shortage codes lead to the same top-up prompt instead of a text tip.
                case ErrorCode.NotEnough:
                case ErrorCode.ERR_NOT_ENOUGH_THIS_CLASS:
                    BankruptInfo.ShowGoChargeTips();
                    break;
                case ErrorCode.Locked:
                    UITopTip.Show(DummyWorld.Language.GetText("Common.lockTip"));
                    break;
                case ErrorCode.OverLimit:
                    UITopTip.Show(DummyWorld.Language.GetText("Common.loginTableFailOverLimit"));
                    break;
                default:
                    UITopTip.Show(DummyWorld.Language.GetText("Common.loginTableFail"));
                    break;
            }

            // The lobby is told about the failure only after the tip is shown.
            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtAutoReconnectTableFail", null);
        }

        public void OnLoginSuccess(object recvData)
        {
            // The explicit cast requires a DummyLoginResponseData; setting this field marks the
            // session active for OnBackendClosed.
            loginResponseData = (DummyLoginResponseData)recvData;
            CDebug.Log(DebugType.Log, "[OnLoginSuccess] gameStatus = {0}",loginResponseData.gameStatus);

            // Only the entry request is cleared; _loginReqData stays for reconnects.
            _enterReqData = null;
            RemoveReloginEvents();

            // Remove-then-add keeps a single quit handler when login succeeds again after a
            // reconnect or switch.
            DummyWorld.EventCenter.RemoveListener(DummyEvent.DummyQuitToLobby, OnQuitToLobby);
            DummyWorld.EventCenter.AddListener(DummyEvent.DummyQuitToLobby, OnQuitToLobby);
            DummyWorld.CoroutineProxy.Start(LoginTableScene());

            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtAutoReconnectTableSucc", null);
        }

        /// <summary>
        /// If the table UI is already open, which is the case on reconnect or switch, it marks the
        /// socket ready and passes the response in directly; otherwise it opens the UI. It waits
        /// for the UI to be open before closing the animation, the table list and the lobby, so the
        /// lobby does not close before the table is showing.
        /// </summary>
        private IEnumerator LoginTableScene()
        {
            CDebug.Log(DebugType.Log, "[DummyGmaeMgr LoginTableScene] UIDummy.Instance.IsOpened = {0}", UIDummy.Instance.IsOpened);
            Global.CurrentSceneType = SceneType.Dummy;
            if (UIDummy.Instance.IsOpened)
            {
                DummySocketMgr.Instance.SetTableIsReady(true);
                UIDummy.Instance.OnLoginSuccess(loginResponseData);
            }
            else
            {
               UIDummy.Instance.Open();
            }

            HotFixAudioPlayer.Instance.DownMusic(0.2f);
            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtChangeBackgroundMusic", "DummyAudios/dummy_bg.ogg");
            // If UIDummy never reports open, this coroutine keeps waiting and the animation stays
            // up.
            yield return new WaitUntil(()=> { return UIDummy.Instance.IsOpened; });

            // 关场景切换动画
            DummyWorld.EventCenter.Invoke("CommonUIEvent.CloseSceneSwitchAnim", null);

            if (UIDummyTableList.Instance.IsOpened)
            {
                UIDummyTableList.Instance.Close();
            }

            DummyWorld.EventCenter.Invoke("CommonUIEvent.CloseLobby", null);
        }

        /// <summary>
        /// Returns to the table list when it has loaded and the exit was not caused by a duplicate
        /// login; otherwise it restores lobby music and opens the lobby. Either way it waits until
        /// the destination is open before closing and destroying the table UI.
        /// </summary>
        public IEnumerator ExitToLobbyScene()
        {
            DummyWorld.EventCenter.Invoke("CommonUIEvent.CloseRoomCommonWin", null);

            // Marks the table not ready before any UI changes.
            DummySocketMgr.Instance.SetTableIsReady(false);
            if (UIDummyTableList.Instance.IsDone && !Global.user.isDuplicatedLogin)
            {
                UIDummyTableList.Instance.Open();
                yield return new WaitUntil(() => UIDummyTableList.Instance.IsOpened);
            }
            else
            {
                // 退出时开大厅背景音乐
                HotFixAudioPlayer.Instance.UpMusic(1f);
                DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtChangeBackgroundMusic", "CommonAudios/lobby_bgm.mp3");

                DummyWorld.EventCenter.Invoke("CommonUIEvent.OpenLobby", null);
                yield return new WaitUntil(CommonUIMgr.CheckLobbyIsOpened);
            }

            // The bankrupt check runs after the destination UI is open.
            if (BroadcastUtil.Instance.GetBankruptStatus())
            {
                DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtCheckBankrupt", null);
            }

            // The table UI is torn down only after the destination is visible.
            UIDummy.Instance.Close();
            UIDummy.Instance.Destroy();

            DummyWorld.EventCenter.Invoke("CommonUIEvent.CloseSceneSwitchAnim", null);

            // The scene types are updated last, after the whole transition has finished.
            Global.ExitFromSceneType = SceneType.Dummy;
            Global.CurrentSceneType = SceneType.Lobby;
        }

        /// <summary>
        /// Takes effect only if set before the next game connection succeeds, since LoginTable
        /// reads and clears it.
        /// </summary>
        public void SetSwitchTableReqData(DummySwitchTableReqData switchTableReqData)
        {
            this.switchTableReqData = switchTableReqData;
        }

        /// <summary>
        /// Waits the given number of seconds, then invokes the callback if it is not null.
        /// </summary>
        private IEnumerator DelayTimeCallback(float time, Action callback)
        {
            yield return new WaitForSeconds(time);
            if (null != callback)
            {
                callback.Invoke();
            }
        }

        /// <summary>
        /// Unregisters itself first so a quit is handled once, then closes the game socket and
        /// clears all four state fields; the null loginResponseData stops OnBackendClosed from
        /// reconnecting.
        /// </summary>
        public void OnQuitToLobby(object agr = null)
        {
            DummyWorld.EventCenter.RemoveListener(DummyEvent.DummyQuitToLobby, OnQuitToLobby);
            DummyWorld.EventCenter.Invoke("SocketEvent.CloseGame", null);
            _enterReqData = null;
            _loginReqData = null;
            loginResponseData = null;
            switchTableReqData = null;
            DummyWorld.CoroutineProxy.Start(ExitToLobbyScene());
        }

        /// <summary>
        /// Reconnects only during an active session, through OnProxyConnectSuccess, which then uses
        /// the stored _loginReqData endpoint.
        /// </summary>
        private void OnBackendClosed(object agr)
        {
            if (loginResponseData == null)
            {
                return;
            }

            if (Global.IsProxyConnected)
            {
                OnProxyConnectSuccess(null);
            }
        }

        /// <summary>
        /// Drops the pending entry; if an earlier login request exists, it retries that endpoint,
        /// and otherwise nothing is reconnected.
        /// </summary>
        private void OnConnectGameFail(object agr)
        {
            _enterReqData = null;

            if (Global.IsProxyConnected)
            {
                OnProxyConnectSuccess(null);
            }
        }

        /// <summary>
        /// Detaches both login-reply handlers so that each reply handles only its own request.
        /// </summary>
        private void RemoveReloginEvents()
        {
            DummyWorld.EventCenter.RemoveListener(DummyEvent.LoginFail, OnLoginFail);
            DummyWorld.EventCenter.RemoveListener(DummyEvent.LoginSuccess, OnLoginSuccess);
        }
    }
}
