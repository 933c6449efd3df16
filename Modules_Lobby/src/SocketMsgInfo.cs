/*
 * Wraps a BestHTTP WebSocket for derived classes. SocketMsgInfo carries either a text or a binary
 * payload, and BraroliaWebSocketBase creates the socket lazily, forwards its open, message, binary
 * and error events to virtual hooks, and runs a heartbeat coroutine that reconnects. The socket
 * field is cleared on close or disconnect, so the next access to Socket builds a new connection.
 * _url, _pingFrequency and _startPingThread must be set before that access, because they are read
 * only when the socket is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using DummyWorld;
using UnityEngine;

namespace Modules_Lobby
{
    /// <summary>
    /// Only the field that matches the constructor used is set; the other payload stays null, and
    /// IsBytesMsg tells the sender which one to read.
    /// </summary>
    public class SocketMsgInfo
    {
        public enum MsgType
        {
            StringMsg,
            BytesMsg
        }
        public string Msg { get; private set; }
        public byte[] BytesMsg { get; private set; }
        public MsgType SoketMsgType { get; private set; }
        public bool IsBytesMsg { get { return SoketMsgType == MsgType.BytesMsg; } }

        public SocketMsgInfo(string msg)
        {
            Msg = msg;
            SoketMsgType = MsgType.StringMsg;
        }

        public SocketMsgInfo(byte[] bytesMsg)
        {
            BytesMsg = bytesMsg;
            SoketMsgType = MsgType.BytesMsg;
        }
    }

    public class BraroliaWebSocketBase
    {
        private int _connectionID = 0;

        WebSocket _socket;
        /// <summary>
        /// The socket is created on first access, so a ConnectSocket call after a close or
        /// disconnect opens a new WebSocket instead of reusing the old one.
        /// </summary>
        protected WebSocket Socket
        {
            get
            {
                if (_socket == null)
                {
                    Log("new socket: " + _url);
                    _connectionID = Global.SocketConnectionID;
                    _socket = new WebSocket(new Uri(_url), GameGlobal.CgiBaseUrl)
                    {
                        OnOpen = OnOpen,
                        OnClosed = OnClosed,
                        OnError = OnError,
                        OnBinary=OnBinary,
                        OnMessage = OnMessage,
                        PingFrequency=_pingFrequency,
                        StartPingThread=_startPingThread,
                    };
                }
                return _socket;
            }
        }

        private const int HeartBeatGapTime = 15;

        protected string _url = "";
        protected int _pingFrequency;
        protected bool _startPingThread;

        protected int heartBeatNoBackCount;
        long _beatSendTimestamp;

        protected virtual string LogTag()
        {
            return string.Empty;
        }

        protected virtual float WaitConnectGapTime()
        {
            return 5;
        }

        protected void Log(string log)
        {
        }

        protected void LogError(string log)
        {
            CDebug.Log(DebugType.Error, StringUtils.Format("{0}{1}", LogTag(), log));
        }

        protected void OnOpen(WebSocket socket)
        {
            Log(StringUtils.Format("OnOpen: {0}", socket.IsOpen));
            // A new connection starts with no unanswered heartbeats, so a count left over from an
            // earlier connection cannot force an immediate disconnect.
            heartBeatNoBackCount = 0;
            OnSocketOpen(socket);
        }

        protected virtual void OnSocketOpen(WebSocket socket)
        {

        }

        void OnClosed(WebSocket socket, UInt16 code, string message)
        {
            // Clearing the reference lets the heartbeat loop see that the socket is gone and
            // reconnect.
            _socket = null;
            Log(StringUtils.Format("OnClosed: {0}", message));
        }

        protected virtual void OnError(WebSocket socket, string error)
        {
            Log(StringUtils.Format("OnError: {0}", error));
        }
        protected virtual void OnBinary(WebSocket webSocket, byte[] data)
        {

        }
        private void OnMessage(WebSocket socket, string message)
        {
            Log(StringUtils.Format("OnMessage: {0}", message));
            OnReceiveMessage(socket, message);
        }

        protected virtual void OnReceiveMessage(WebSocket socket, string message)
        {

        }

        protected void ConnectSocket()
        {
            Log("Socket.Open");
            Socket.Open();
        }

        /// <summary>
        /// The socket is closed and then dropped, so the next access to Socket builds a fresh one.
        /// </summary>
        protected void DisconnectSocket()
        {
            if (_socket != null)
            {
                _socket.Close();
                _socket = null;
            }
        }

        /// <summary>
        /// isHeartBeat only adds a log line, and only for text messages.
        /// </summary>
        protected void SendSocketMsg(SocketMsgInfo msgInfo, bool isHeartBeat = false)
        {
            if (msgInfo.IsBytesMsg)
            {
                Socket.Send(msgInfo.BytesMsg);
            }
            else
            {
                Socket.Send(msgInfo.Msg);
                if (isHeartBeat)
                {
                    Log("Hearbeat sended");
                }
            }
        }

        /// <summary>
        /// Coroutine that loops until it is stopped. Every 15 seconds it sends msginfo if the
        /// socket is open and counts that send as unanswered. Within this class only OnOpen and
        /// this check reset the count. With no reset, sends at 15, 30 and 45 s bring the count to
        /// 3, the tick at 60 s closes the socket, and after WaitConnectGapTime (5 s by default) a
        /// new socket is opened.
        /// </summary>
        protected IEnumerator StartHeartbeat(SocketMsgInfo msginfo)
        {
            WaitForSeconds wait = Yielders.GetWaitForSeconds(HeartBeatGapTime);
            WaitForSeconds waitForConnect = Yielders.GetWaitForSeconds(WaitConnectGapTime());
            while (true)
            {
                yield return wait;
                if (heartBeatNoBackCount >= 3)
                {
                    heartBeatNoBackCount = 0;
                    Log("No receive heartBeat more than 3 times");
                    DisconnectSocket();
                }

                if (_socket != null && _socket.IsOpen)
                {
                    SendSocketMsg(msginfo, true);
                    _beatSendTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    heartBeatNoBackCount++;
                }
                else
                {
                    DisconnectSocket();
                    yield return waitForConnect;
                    Log("Reconnect");
                    ConnectSocket();
                }
            }
        }

        /// <summary>
        /// Returns true only while a socket object exists and reports itself open.
        /// </summary>
        public bool IsConnect()
        {
            return _socket != null && _socket.IsOpen;
        }

    }
}
