/*
 * Manages one proxy socket and the backend links carried over it, driven mostly by EventCenter
 * events. Connect requests create candidate sockets; the candidate whose endpoint matches a
 * connect callback becomes the active socket and starts the heartbeat, and the others are
 * disposed. Requests to reach the broadcast or game backend carry a random hash, and the server's
 * reply echoes that hash with a link byte, which records which link belongs to which backend. An
 * endless Update coroutine polls the active socket each frame and re-raises packets as events, and
 * OnSocketReceiveData routes them by command and link. Heartbeat counters detect a silent proxy,
 * and while logged in a ten-second loop reports a missing broadcast link.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 这是socket 管理器 集中处理连接 
    /// </summary>
    public class SocketMgr
    {
        /// <summary>
        /// Seconds between heartbeat sends. Together with the check in SendHeartbeat, this sets how
        /// long an unanswered proxy survives.
        /// </summary>
        private const int HeartBeatGapTime = 3;
        private const int WaitConnectGapTime = 3;
        
        /// <summary>
        /// The adopted proxy connection. Every send goes through it and is silently skipped while
        /// it is null.
        /// </summary>
        private ClientSocket _socket;
        private Coroutine _heartBeatCoroutine; //心跳包协程 用来停止心跳包防止后续新开的连接这个被kill
        private Coroutine _checkBrHandler;

        /// <summary>
        /// Sockets that are still connecting and not yet adopted. ConnectSuccessCallback and
        /// ReConnectProxy empty this list.
        /// </summary>
        private List<ClientSocket> _socketArr = new List<ClientSocket>();

        /// <summary>
        /// A link value of 0 means no backend link is assigned. A hash identifies the outstanding
        /// connect request. Random.Range with int bounds excludes the upper bound, so a hash lies
        /// in 1 to Int32.MaxValue - 1 and is never 0. That means a cleared hash of 0 never matches
        /// a reply.
        /// </summary>
        byte _broadcastLink = 0;
        int _broadcastHash = 0;

        byte _gameLink = 0;
        int _gameHash = 0;

        private bool _backendReconnecting;
        
        /// <summary>
        /// Registers every event handler and starts the per-frame polling loop, so receiving works
        /// from construction on.
        /// </summary>
        public SocketMgr()
        {
            AddEventListener();
            CoroutineProxy.StartWithoutStop(Update());
        }
        private void AddEventListener()
        {
            EventCenter.AddListener("SocketEvent.ConnectProxy", ConnectProxy);
            EventCenter.AddListener("SocketEvent.ConnectBroadcast", ConnectBroadcastServer);
            EventCenter.AddListener("SocketEvent.ConnectGame", OnConnectGame);
            EventCenter.AddListener("SocketEvent.OnPacketsReceived", OnSocketReceiveData);
            EventCenter.AddListener("SocketEvent.ReConnectProxy", ReConnectProxy);
            EventCenter.AddListener("SocketEvent.CloseBroadcast", OnCloseBroadcast);
            EventCenter.AddListener("SocketEvent.CloseGame", OnCloseGame);
            EventCenter.AddListener("SocketEvent.DisconnectProxy", OnDisconnectProxy);
            EventCenter.AddListener("SocketEvent.SendPacket", OnSendGamePacket);
            EventCenter.AddListener("SocketEvent.RequestSetGameId", OnRequestSetGameId);
            EventCenter.AddListener("EventNames.LoginSucce", OnLoginAppSuccess);
            EventCenter.AddListener("LobbyEventNames.EVT_LogoutSucce", OnLogoutAppSuccess);
        }

        /// <summary>
        /// Stops any earlier broadcast-check loop before starting a new one, so repeated logins
        /// never leave two loops running. Logout only stops it.
        /// </summary>
        private void OnLoginAppSuccess(object agr = null)
        {
            if (_checkBrHandler != null)
            {
                CoroutineProxy.Stop(_checkBrHandler);
                _checkBrHandler = null;
            }
            _checkBrHandler = CoroutineProxy.Start(CheckBroadcastLink());
        }
        
        private void OnLogoutAppSuccess(object agr = null)
        {
            if (_checkBrHandler != null)
            {
                CoroutineProxy.Stop(_checkBrHandler);
                _checkBrHandler = null;
            }
        }
        
        
        /// <summary>
        /// Disposes the active socket first, which leaves no active socket until a candidate
        /// connects. data must be a NetWorkEndPoint, otherwise the cast throws. The new candidate
        /// is added to _socketArr and reports through ConnectSuccessCallback.
        /// </summary>
        public void ConnectProxy(object data)
        {
            if (_socket != null)
            {
                _socket.Dispose();
                _socket = null;
            }
            NetWorkEndPoint endPoint = (NetWorkEndPoint) data;
            
            LogWriter.WriteDebugLog($"[SocketMgr] ConnectProxyendPoint.ip, endPoint.port = {endPoint.ip} {endPoint.port}");
            ClientSocket newSocket = new ClientSocket();
            _socketArr.Add(newSocket);
            newSocket.Connect(endPoint.ip,endPoint.port, ConnectSuccessCallback);
        }

        /// <summary>
        /// Drops every candidate and the active socket and stops the heartbeat, then dials each
        /// proxy in Global.user.proxy in parallel. With a null or empty list, nothing is dialled.
        /// </summary>
        public void ReConnectProxy(object agr = null)
        {
            foreach (var socket in _socketArr)
            {
                socket.Dispose();
            }
            _socketArr.Clear();
            if (_socket != null)
            {
                _socket.Dispose();
                _socket = null;
            }
            StopHeartBeat();
            if (Global.user.proxy != null && Global.user.proxy.Count > 0)
            {
                foreach (ProxyData proxyData in Global.user.proxy)
                {
                    LogWriter.WriteDebugLog($"[SocketMgr ReConnectProxy] proxy  =  {proxyData.ip} {proxyData.port}");
                    NetWorkEndPoint networkEndPoint = new NetWorkEndPoint(proxyData.ip, proxyData.port);
                    ConnectProxy(networkEndPoint);
                }
            }
        }

        /// <summary>
        /// Only the active socket and the heartbeat are torn down. Pending candidates and the
        /// backend link and hash fields are kept.
        /// </summary>
        private void OnDisconnectProxy(object agr)
        {
            if (_socket != null)
            {
                _socket.Dispose();
                _socket = null;
            }

            StopHeartBeat();
            LogWriter.WriteDebugLog("[SocketMgr] OnDisconnectProxy ");
        }
        
        /// <summary>
        /// Drains _socketArr from its end, adopting the socket whose ip and port match agr and
        /// disposing the rest. For example, with candidates A, B and C where B reports success, C
        /// is disposed, B becomes _socket with a fresh heartbeat, and then A is disposed.
        /// </summary>
        public void ConnectSuccessCallback(NetWorkEndPoint agr)
        {
            
            
            while (_socketArr.Count > 0)
            {
                int num = _socketArr.Count - 1;
                ClientSocket newSocket = _socketArr[num];
                _socketArr.RemoveAt(num);
                
                LogWriter.WriteDebugLog($"[SocketMgr ConnectSuccessCallback] agr.ip = {agr.ip} {agr.port} socket,_ip = {newSocket._ip} {newSocket._port}");
                if (agr.ip == newSocket._ip && agr.port == newSocket._port)
                {
                    StopHeartBeat();
                    // The old heartbeat is stopped first so that only one heartbeat loop drives
                    // the counters.
                    _heartBeatCoroutine = CoroutineProxy.Start(StartHeartbeat());
                    _socket = newSocket;
                    EventCenter.Invoke("SocketEvent.ConnectProxySuccess", null);
                }
                else
                {
                    newSocket.Dispose();
                    newSocket = null;
                }
            }
            _socketArr.Clear();
        }

        private void StopHeartBeat()
        {
            LogWriter.WriteDebugLog($"[SocketMgr] StopHeartBeat _heartBeatCoroutine = {_heartBeatCoroutine} ");
            if (_heartBeatCoroutine != null)
                CoroutineProxy.Stop(_heartBeatCoroutine);

            _heartBeatCoroutine = null;
        }


        /// <summary>
        /// Each request gets a fresh hash, so a late reply to an earlier request cannot be mistaken
        /// for this one. The request goes over the existing proxy socket.
        /// </summary>
        private void ConnectBroadcastServer(object agr)
        {
            NetWorkEndPoint networkEndPoint = (NetWorkEndPoint)agr;

            _broadcastHash = UnityEngine.Random.Range(1, Int32.MaxValue);
            ConnectBackEnd(networkEndPoint.ip, networkEndPoint.port, _broadcastHash);
        }
        
        /// <summary>
        /// Null data is ignored. Overwriting _gameHash means only the newest game connect reply is
        /// matched.
        /// </summary>
        public void OnConnectGame(object data)
        {
            if (data == null)
            {
                return;
            }
            NetWorkEndPoint networkEndPoint = (NetWorkEndPoint)data;
            _gameHash = UnityEngine.Random.Range(1, Int32.MaxValue);
            LogWriter.WriteDebugLog($"[SocketMgr] OnConnectGame {networkEndPoint.ip} {networkEndPoint.port} {_gameHash}");
            ConnectBackEnd(networkEndPoint.ip, networkEndPoint.port,_gameHash);
        }
        
        
        
        /// <summary>
        /// The request is dropped when ip is empty or there is no proxy socket. The payload order
        /// is ip, then port, then hash.
        /// </summary>
        public void ConnectBackEnd(string ip, ushort port, Int32 hash)
        {
            LogWriter.WriteDebugLog($"[SocketMgr] ConnectBackEnd {ip} {port} {_socket}");
            if (ip == "" || port < 0 || port > 65535 || _socket == null)
                return;

            Packet packet = new Packet();
            packet.SetCommand(0x3000); //连接后端协议号
            packet.WriteString(ip);
            packet.WriteUShort(port);
            packet.WriteInt(hash);
            _socket.Send(packet.ToBytes());
        }
        

        /// <summary>
        /// data must be a boxed byte, because unboxing any other type throws. The request goes out
        /// on the current game link.
        /// </summary>
        public void OnRequestSetGameId(object data)
        {
            byte game = (byte)data;
            if (_socket == null)
            {
                return;
            }              
            Packet packet = new Packet();
            packet.SetCommand(0x300A);
            packet.SetLink(_gameLink);
            packet.SetGameApp(game);
            _socket.Send(packet.ToBytes());
            CDebug.Log(DebugType.Package,"[SocketManager] RequestSetGameId command = "+((ushort)0x300A).ToString("X"));
        }
        
        /// <summary>
        /// Overwrites whatever link the caller set with the current game link before sending.
        /// </summary>
        public void OnSendGamePacket(object data)
        {
            if (_socket == null)
            {
                return;
            }              

            Packet packet = (Packet) data;
            packet.SetLink(_gameLink);
            _socket.Send(packet.ToBytes());
            CDebug.Log(DebugType.Package,"[SocketManager].SendGamePacket gameLink = "+_gameLink);
            CDebug.Log(DebugType.Package,"[SocketManager].SendGamePacket packet Command = "+packet.GetCommand().ToString("X"));
        }

        /// <summary>
        /// Called once the broadcast link is known. The payload order is uid as an int, then the
        /// login key.
        /// </summary>
        public void RequestLoginBroadcastServer()
        {
            if (_socket == null)
            {
                return;
            }
            Packet packet = new Packet();
            packet.SetCommand(0x5000); //发送到那个广播服务器协议号
            packet.SetLink(_broadcastLink);
            packet.SetGameApp(1); //固定参数
            packet.WriteInt(Convert.ToInt32(Global.user.uid));

            packet.WriteString(Global.user.loginKey);
            _socket.Send(packet.ToBytes());
        }
        
        
        /// <summary>
        /// A packet whose link equals _gameLink is forwarded to game listeners first and then still
        /// checked against the commands below. Each branch reads fields in the order the server
        /// wrote them.
        /// </summary>
        public void OnSocketReceiveData(object data)
        {
            Packet packet = (Packet) data;
            int link = packet.GetLink();
            byte gameApp = packet.GetGameApp();
            ushort command = packet.GetCommand();

            if (CheckPacketGameLink(link))
            {
                EventCenter.Invoke("SocketEvent.OnGamePacketsReceived", packet);
            }

            if (command == 0x4000) //后端
            {
                // The reply holds a link byte followed by the echoed hash. The broadcast hash is
                // checked first, and a hash matching neither request is ignored.
                byte newLink = packet.ReadUByte();
                int hash = packet.ReadInt();
                _backendReconnecting = false;
                if (_broadcastHash == hash)
                {
                    _broadcastLink = newLink;
                    RequestLoginBroadcastServer(); //连接成功后请求登录平台
                    LogWriter.WriteDebugLog($"[SocketManager] Connect broadcast backend success broadcastLink = {_broadcastLink}");
                }
                else if (_gameHash == hash)
                {
                    _gameLink = newLink;
                    LogWriter.WriteDebugLog($"[SocketManager] Connect game backend success gameLink = {_gameLink}");
                    //连接成功后请求登录
                    EventCenter.Invoke("SocketEvent.ConnectGameSuccess", null);
                }
            }
            else if (command == 0x4001)
            {
                // The failure carries an error code and a hash. Only a game-request hash raises
                // failure events; a broadcast failure is only logged.
                short errorCode = packet.ReadShort();
                int hash = packet.ReadInt();
                _backendReconnecting = false;
                LogWriter.WriteDebugLog($"[SocketManager] Connect game backend fail errorCode = {errorCode}");
                if (hash == _gameHash)
                {
                    EventCenter.Invoke("SocketEvent.ConnectBackendFailed", null);
                    EventCenter.Invoke("LobbyEventNames.EvtAutoReconnectTableFail", null);
                }
            }
            else if (command == 0x6000) //登录广播服务器成功
            {
                LogWriter.WriteDebugLog("[SocketManager] Login broadcast server success");
                EventCenter.Invoke("SocketEvent.LoginBroadcastSuccess", null);
            }
            else if (command == 0x6002) //退出登录广播服务器
            {
                LogoutErrorCode errorCode = (LogoutErrorCode) packet.ReadShort();
                LogWriter.WriteDebugLog($"[SocketManager] logout broadcast success errorCode = {errorCode}");
                EventCenter.Invoke("SocketEvent.BroadcastLogoutSuccess", errorCode);
            }
            else if (command == 0x6001) //登录广播服务器失败
            {
                ErrorCode errorCode = (ErrorCode) packet.ReadShort();
                LogWriter.WriteDebugLog($"[SocketManager] login broadcast fail errorCode = {errorCode}");
                EventCenter.Invoke("SocketEvent.BroadcastLoginFail", errorCode);
            }
            else if (command == 0x4006) //后端连接断开 和服务器断开连接或者后端进程关闭
            {
                // Link 0 is the unassigned value, so close notices for it are ignored.
                if (link <= 0)
                {
                    return;
                }

                if (_backendReconnecting)
                {
                    return;
                }

                if (_gameLink == link)
                {
                    LogWriter.WriteDebugLog("[SocketManager] game backend close");
                    Global.IsGameConnected = false;
                    //断线被T回来要延迟一点时间，不然试图断线重连被T会出现毛病，导致自动重连失效
                    CoroutineProxy.StartWithoutStop(DelayTimeCallback(1.0f, (object o) =>
                    {
                        EventCenter.Invoke("SocketEvent.BackendClose", null);

                    }));
                }
                else if (_broadcastLink == link)
                {
                    LogWriter.WriteDebugLog("[SocketManager] broadcast backend close");
                    EventCenter.Invoke("SocketEvent.BroadcastInfoUpdate", null);
                }
                else
                {
                    // A close on a link that belongs to neither backend only clears the
                    // reconnecting flag.
                    _backendReconnecting = false;
                }
            }
            else if (command == 0x4002) //收到心跳回复
            {
                ReadHeartBeat(packet);
            }
            else if (command == 0x600A)
            {
                ReadSystemMulticast(packet);
            }
            else if (command == 0x600C)
            {
                Debug.Log("GameProtol.SVR_SYSTEM_BROADCAST");
                ReadSystemBroadcast(packet);
            }
        }

        //检查这个包是不是要分发到游戏的脚本里去
        private bool CheckPacketGameLink(int link)
        {
            if (_gameLink == link)
                return true;

            return false;
        }

        public void ReadSystemMulticast(Packet packet)
        {
            string str = packet.ReadString();
            BroadcastUtil.Instance.SystemMulticast(str);
        }

        public void ReadSystemBroadcast(Packet packet)
        {
            string str = packet.ReadString();
            BroadcastUtil.Instance.SystemBroadcast(str);
        }
        
        /// <summary>
        /// Resets both counters, so a new connection does not inherit old gaps. Every three seconds
        /// it sends a heartbeat if the socket is connected. Otherwise it raises ProxyClose and,
        /// outside the lobby, opens a loading screen set to close when the game reconnects. It
        /// repeats this every three seconds until StopHeartBeat ends the loop.
        /// </summary>
        private IEnumerator StartHeartbeat()
        {
            heartBeat = 0;
            recvHeartBeat = 0;
            WaitForSeconds wait = Yielders.GetWaitForSeconds(HeartBeatGapTime);
            while (true)
            {
                yield return wait;
                if (_socket != null && _socket.IsConnected)
                {
                    SendHeartbeat();
                }
                else
                {
                    EventCenter.Invoke("SocketEvent.ProxyClose", null);
                    LogWriter.WriteDebugLog($"[SocketMgr StartHeartbeat] Reconnect Global.CurrentSceneType = {Global.CurrentSceneType}");
                    Global.IsGameConnected = false;
                    if(Global.CurrentSceneType != SceneType.Lobby)
                    {
                        SceneLoadingData data = new SceneLoadingData();
                        data.autoCloseWhenGameConnected = true;
                        EventCenter.Invoke("CommonUIEvent.OpenSceneLoading", data);
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per frame at end of frame, taking at most one packet from the active socket
        /// each time. Candidates are polled only for connect callbacks, never for packets.
        /// </summary>
        private IEnumerator Update()
        {
            while (true)
            {
                yield return Yielders.EndOfFrame;
                if (_socket != null && _socket.IsConnected)
                {
                    _socket.CheckConnectSuccessCallback();
                    var packet = _socket.CheckPacketQueue();
                    if (packet != null)
                    {
                        EventCenter.Invoke("SocketEvent.OnPacketsReceived", packet);
                    }
                }

                if (_socketArr.Count > 0)
                {
                    for (int i = 0; i < _socketArr.Count; i++)
                    {
                        if (_socketArr[i] != null && _socketArr[i].IsConnected)
                        {
                            _socketArr[i].CheckConnectSuccessCallback();
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Waits the given number of seconds, then invokes the callback with agr if a callback was
        /// given.
        /// </summary>
        private IEnumerator DelayTimeCallback(float time, UnityEngine.Events.UnityAction<object> callback,
            object agr = null)
        {
            yield return new WaitForSeconds(time);
            callback?.Invoke(agr);
        }

        /// <summary>
        /// heartBeat is the last sequence sent. recvHeartBeat is the last sequence the server
        /// echoed back.
        /// </summary>
        private int heartBeat = 0;
        private int recvHeartBeat = 0;

        private void SendHeartbeat()
        {
            // The counter is raised before the null check, so skipped sends still count.
            heartBeat++;
            if (_socket == null)
            {
                return;
            }
            Packet packet = new Packet();
            packet.SetCommand(0x3002);
            packet.WriteInt(heartBeat);
            ulong timestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            packet.WriteULong(timestamp);
            _socket.Send(packet.ToBytes());
            // The proxy is treated as dead once a send runs more than two ahead of the last echo.
            // With recvHeartBeat at 5, sends 6 and 7 pass and send 8 fails, which comes to about
            // nine seconds at the three-second gap. The heartbeat is then stopped, the socket
            // released and ProxyClose raised.
            if (heartBeat > recvHeartBeat + 2)
            {
                StopHeartBeat();
                _socket.ReleaseSocket();
                EventCenter.Invoke("SocketEvent.ProxyClose", null);
                Global.IsGameConnected = false;
                if(Global.CurrentSceneType != SceneType.Lobby)
                {
                    SceneLoadingData data = new SceneLoadingData();
                    data.autoCloseWhenGameConnected = true;
                    EventCenter.Invoke("CommonUIEvent.OpenSceneLoading", data);
                }
                LogWriter.WriteDebugLog("[SocketMgr SendHeartbeat] Reconnect Global.CurrentSceneType = " +  Global.CurrentSceneType);
            }                
        }


        /// <summary>
        /// Reads the sequence and then the timestamp. Any echoed sequence, even an older one,
        /// replaces recvHeartBeat.
        /// </summary>
        private void ReadHeartBeat(Packet packet)
        {
            HeartBeatData data = new HeartBeatData();
            data.sequence = packet.ReadInt();
            data.timeStamp = packet.ReadULong();
            LogWriter.WriteDebugLog("[SocketManager] ReadHeartBeat Sequence = " + data.sequence);

            recvHeartBeat = data.sequence;
        }

        /// <summary>
        /// Every ten seconds, while no broadcast link is assigned, raises BroadcastInfoUpdate.
        /// </summary>
        private IEnumerator CheckBroadcastLink()
        {
            while (true)
            {
                yield return Yielders.GetWaitForSeconds(10);
                if (_broadcastLink == 0)
                {
                    EventCenter.Invoke("SocketEvent.BroadcastInfoUpdate", null);
                }
            }
        }

        /// <summary>
        /// Clearing the link and hash stops later replies and close notices from matching the old
        /// game backend.
        /// </summary>
        private void OnCloseGame(object agr)
        {
            CloseBackend(_gameLink);
            _gameLink = 0;
            _gameHash = 0;
            Global.IsGameConnected = false;
        }

        /// <summary>
        /// Does nothing when no broadcast link is held. Otherwise it sends the close request and
        /// then clears the link and hash.
        /// </summary>
        private void OnCloseBroadcast(object agr)
        {
            if (_broadcastLink != 0)
            {
                CloseBackend(_broadcastLink);
                _broadcastLink = 0;
                _broadcastHash = 0;
            }
        }

        /// <summary>
        /// Sends the close request on the given link, and does nothing without a proxy socket.
        /// </summary>
        private void CloseBackend(byte link)
        {
            if (_socket == null)
            {
                return;
            }
            Packet packet = new Packet();
            packet.SetCommand(0x3004);
            packet.SetLink(link);
            _socket.Send(packet.ToBytes());
            LogWriter.WriteDebugLog($"[SocketManager]CloseBackend = {((ushort)0x3004).ToString("0x")}");
        }


        /// <summary>
        /// A decoded heartbeat reply, holding the echoed sequence and the timestamp read from the
        /// packet.
        /// </summary>
        public class HeartBeatData
        {
            public int sequence = 0;
            public ulong timeStamp = 0;
        }
    }
}
