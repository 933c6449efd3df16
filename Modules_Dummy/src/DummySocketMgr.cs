/*
 * Routes all network traffic for the Dummy game. Outgoing requests are looked up by event name,
 * encoded, and handed to the socket layer as packets tagged with the Dummy game id. Incoming
 * packets for that game id are decoded and republished through EventCenter under the matching
 * event name. While the table is not ready, incoming packets wait in a queue, except a few login,
 * logout, game-over and sit-down commands. A coroutine started by SetTableIsReady(true) or by an
 * app resume drains that queue while the table is ready. Pause and resume timestamps decide
 * whether a resume sends a home-back request and whether later packets are dropped until one of
 * those exempt commands arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DummyWorld;
using LitJson;
using Modules_Lobby;

using UnityEngine;

namespace Modules_Dummy
{
    /// <summary>
    /// DispatchPacket checks the failure table first, so a command listed there is decoded as
    /// DummyRequestFailData and raised under its fail event, never looked up in the receive table;
    /// commands in neither table are dropped.
    /// </summary>
    public class DummySocketMgr : Singleton<DummySocketMgr>
    {
        
        /// <summary>
        /// 只存放请求发生失败的事件，沟通引用自Dummyevent.cs
        /// </summary>
        static Dictionary<ushort, string> s_reqFailEvtDic = new Dictionary<ushort, string>
        {
            { 0x9401 , DummyEvent.LoginFail},
            { 0x9405 , DummyEvent.LogoutFail},
            { 0x9411 , DummyEvent.DummyShow2QFail },
            { 0x9415 , DummyEvent.DummyRequestCardFail },
            { 0x9417 , DummyEvent.DummyCreateCardFail },
            { 0x9419 , DummyEvent.DummyDropCardFail },
            { 0x941B , DummyEvent.DummySaveCardFail },
            { 0x941D , DummyEvent.DummyDealCardFail },
            { 0x9427 , DummyEvent.DummyHomeForeFail},


            { 0x9441 , DummyEvent.DummyAutoHuFail},
            { 0x942D , DummyEvent.DummyPlayerFastStartFaill},
        };

        /// <summary>
        /// Maps a request event name to its command number and the method that builds and sends the
        /// packet; Encoder&lt;T&gt; entries expect a payload of type T, and OnRequestLogin and
        /// OnSwitchTable hard-cast theirs. ReqDummyHomeFore and ReqHomeBack share command 0x8426
        /// and the same payload type, so both send the same request.
        /// </summary>
        static Dictionary<string, SendCmdAndEncoder> s_sendEncoderDic = new Dictionary<string, SendCmdAndEncoder>
        {
                     { DummyEvent.ReqLogin,                              new SendCmdAndEncoder(0x8400, OnRequestLogin) },
                     { DummyEvent.ReqSwitchTable,                        new SendCmdAndEncoder(0x8402,OnSwitchTable) },
                     { DummyEvent.ReqLogout,                             new SendCmdAndEncoder(0x8404, Encoder<DummyLogoutReqData>) },
                     { DummyEvent.DummyShow2Q,                           new SendCmdAndEncoder(0x8410, Encoder<DummyShow2QReqData>)},
                     { DummyEvent.ReqCard,                               new SendCmdAndEncoder(0x8414, Encoder<GameDataBase>) },
                     { DummyEvent.ReqCreCard,                            new SendCmdAndEncoder(0x8416, Encoder<DummyCreateCardReqData>) },
                     { DummyEvent.ReqDropCard,                           new SendCmdAndEncoder(0x8418, Encoder<DummyDropCardReqData>)},
                     { DummyEvent.ReqStoreCard,                          new SendCmdAndEncoder(0x841A, Encoder<DummyStoreCardReqData>) },
                     { DummyEvent.ReqDummyDiscard,                       new SendCmdAndEncoder(0x841C, Encoder<DummyDiscardReqData>)},
                     { DummyEvent.ReqDummyHomeFore,                      new SendCmdAndEncoder(0x8426, Encoder<DummyHomeForeReqData>) },
                     { DummyEvent.ReqDummyCancelAuto,                    new SendCmdAndEncoder(0x842A, Encoder<GameDataBase>) },
                     { DummyEvent.ReqDummyAutoHu,                        new SendCmdAndEncoder(0x8440, Encoder<GameDataBase>) },
                     { DummyEvent.ReqHomeBack,                           new SendCmdAndEncoder(0x8426, Encoder<DummyHomeForeReqData>) },
                     { "EventNames.ReqUserTableBroadcast",               new SendCmdAndEncoder(0xC004, Encoder<DummyUserTableBroadcastReqData>)},
                     { DummyEvent.ReqDummyReady,                         new SendCmdAndEncoder(0x8408, Encoder<GameDataBase>) },
                     { DummyEvent.ReqFastStart,                          new SendCmdAndEncoder(0x842C, Encoder<GameDataBase>) },
        };

        /// <summary>
        /// 协议号与回调的映射表
        /// </summary>
        static Dictionary<ushort, RecvEvtAndDecoder> s_recvDecoderDic = new Dictionary<ushort, RecvEvtAndDecoder>
        {

                 {0x9400 , new RecvEvtAndDecoder(DummyEvent.LoginSuccess, Decoder<DummyLoginResponseData> ) },
                 {0x9404 , new RecvEvtAndDecoder(DummyEvent.LogoutSuccess,Decoder<DummyLogoutResponseData> ) },
                 {0x940A , new RecvEvtAndDecoder(DummyEvent.DummyGameStart, Decoder<DummyGameStartResponseData> ) },
                 {0x940C , new RecvEvtAndDecoder(DummyEvent.DummyDealCard, Decoder<DummyDealCardsResponseData> ) },
                 {0x940E , new RecvEvtAndDecoder(DummyEvent.DummySpeak , Decoder<DummySpeakResponseData> ) },
                 {0x9412 , new RecvEvtAndDecoder(DummyEvent.DummySpeakFirstPhrase , Decoder<DummySpeakFirstPhraseResponseData> ) },
                 {0x9410 , new RecvEvtAndDecoder(DummyEvent.DummyShow2Q, Decoder<DummyShow2QResponseData> ) },
                 {0x9414 , new RecvEvtAndDecoder(DummyEvent.DummyRequestCard, Decoder<DummyRequestCardResponseData> ) },
                 {0x9416 , new RecvEvtAndDecoder(DummyEvent.DummyCreateCard, Decoder<DummyCreateCardResponseData> ) },
                 {0x9418 , new RecvEvtAndDecoder(DummyEvent.DummyDropCard, Decoder<DummyDropCardResponseData> ) },
                 {0x941A , new RecvEvtAndDecoder(DummyEvent.DummySaveCard, Decoder<DummySaveCardResponseData> ) },
                 {0x941C , new RecvEvtAndDecoder(DummyEvent.DummyDiscard , Decoder<DummyDiscardResponseData> )},
                 {0x941E , new RecvEvtAndDecoder(DummyEvent.DummyAwardPackage , Decoder <DummyAwardPackageResponseData>)},
                 {0x9420 , new RecvEvtAndDecoder(DummyEvent.DummyPunishPackage , Decoder<DummyPunishPackageResponseData>)},
                 {0x9422 , new RecvEvtAndDecoder(DummyEvent.DummyGameOver ,Decoder<DummyGameOverResponseData> ) },
                 {0x9428 , new RecvEvtAndDecoder(DummyEvent.DummyPlayerTrust,Decoder<DummyPlayerTrustResponseData>  ) },
                 {0x9440 , new RecvEvtAndDecoder(DummyEvent.DummyAutoHuSucce, Decoder<GameDataBase> ) },
                 {0x9432 , new RecvEvtAndDecoder(DummyEvent.DummySitDown, Decoder<DummySitDownResponseData> ) },
                 {0x9424 , new RecvEvtAndDecoder(DummyEvent.DummyOtherPlayerLoginTable, Decoder<DummyOtherPlayerLoginTableResponseData> ) },
                 {0x9450 , new RecvEvtAndDecoder(DummyEvent.DummyOntPokerGameOver, Decoder<GameDataBase> ) },
                 {0x9408 , new RecvEvtAndDecoder(DummyEvent.DummyPlayerIsReady, Decoder<DummyCastPlayerReadyResponseData> ) },
                 {0x942C , new RecvEvtAndDecoder(DummyEvent.DummyPlayerFastStart, Decoder<DummyCastPlayerReadyResponseData> ) },
                 {0x942E , new RecvEvtAndDecoder(DummyEvent.DummyFastStartCountdown, Decoder<DummyFastStartCountDownResponseData> ) },
                 {0x9406 , new RecvEvtAndDecoder(DummyEvent.DummyReadyToStart, Decoder<GameDataBase> ) },
                 {0x9444 , new RecvEvtAndDecoder(DummyEvent.DummyClearStartCountdown, Decoder<GameDataBase> ) },

                // 广播
                 {0xC002,  new RecvEvtAndDecoder(DummyEvent.SysTableBroadcast, Decoder<RoomSysTableBroadcastData> ) },
                 {0xC004,  new RecvEvtAndDecoder(DummyEvent.UserTableBroadcast, Decoder<RoomUserTableBroadcastData> ) },
        };

        /// <summary>
        /// Stamp taken on resume; it is only used to compute _gapTime.
        /// </summary>
        private long _resumeTimeStamp;

        /// <summary>
        /// Stamp taken on pause; it stays 0 until a pause is seen while a user id is present in the
        /// Dummy scene, and a resume before that subtracts 0 from the current stamp.
        /// </summary>
        private long _onPauseTimeStamp;

        /// <summary>
        /// 在复位过程中暂存接下来需要处理的数据包
        /// </summary>
        private Queue<Packet> _recvPacketQueue;

        /// <summary>
        /// Handle of the running drain coroutine, or null when none runs; every start is preceded
        /// by StopInovkPacketQueue, so a restart does not leave two drains running.
        /// </summary>
        private Coroutine _inovkPacketQueueHandle;

        // 后台返回时间间隔
        private int _gapTime = 0;

        // 后台时间超过该值时需重新进行登录
        private int _shouldReLoginGapTime = 10;

        private bool _hasPause = false;

        // 桌子是否准备好
        private bool _tableIsReady = false;

        /// <summary>
        /// The queue is created before the packet listener is added, so OnPacketReceived never
        /// finds it null.
        /// </summary>
        public DummySocketMgr()
        {
            CDebug.Log("[DummySocketMgr Init]");
            _recvPacketQueue = new Queue<Packet>();
            EventCenter.AddListener("SocketEvent.OnGamePacketsReceived", OnPacketReceived);
            AppManager.Instance.AddGamePauseEvent(OnGamePauseEvent);
        }

        /// <summary>
        /// client 发起请求包
        /// 进行序列化得到数据，构造成sockdataPacket， dispatch SocketEvent.SendPacket
        /// </summary>
        public static void Encoder<T>(UInt16 command, object data) where T : GameDataBase
        {
            // data is expected to be a T, because the result of the as-cast is used directly for
            // logging and for Encode. The encoded packet goes to the static SendPacket with the
            // command taken from s_sendEncoderDic.
            T encodeData = data as T;
            // Logging only: the payload's ToString text is parsed as JSON and logged under a
            // "Data" key; it does not change the packet that is sent.
            if (CDebug.enabled)
            {
                JsonData jsonData = new JsonData();
                JsonWriter jsonWriter = new JsonWriter();
                jsonData["Data"] = JsonMapper.ToObject(encodeData.ToString());
                jsonWriter.PrettyPrint = true;
                jsonData.ToJson(jsonWriter);
                CDebug.Log("{0}", jsonData.ToJson());
            }
            SendPacket(command, encodeData.Encode());
        }

        public static void Decoder<T>(string eventName, Packet packet) where T : GameDataBase, new()
        {
            // A fresh T is filled from the packet and then published under eventName, so listeners
            // receive the typed object as their argument.
            var decodeData = new T();
            decodeData.Decode(packet);

            if (CDebug.enabled)
            {
                JsonData jsonData = new JsonData();
                JsonWriter jsonWriter = new JsonWriter();
                jsonData["Data"] = JsonMapper.ToObject(decodeData.ToString());
                jsonWriter.PrettyPrint = true;
                jsonData.ToJson(jsonWriter);
                CDebug.Log("{0} : {1}", eventName, jsonData.ToJson());
            }

            EventCenter.Invoke(eventName, decodeData);
        }

        private void OnGamePauseEvent(bool isOnPause)
        {
            CDebug.Log("[DummySocketMgr OnGamePauseEvent] _hasPause = {0}", _hasPause);
            // Pauses and resumes are ignored unless a user id string is present and the Dummy
            // scene is active, so stamps are only taken in that scene.
            if (string.IsNullOrEmpty(Global.user.uid.ToString()))
            {
                CDebug.Log("[DummySocketMgr OnGamePauseEvent] Global.user.uid = null not login");
                return;
            }
            if (Global.CurrentSceneType != SceneType.Dummy)
            {
                CDebug.Log("[DummySocketMgr OnGamePauseEvent] Global.CurrentSceneType != SceneType.Dummy");
                return;
            }
            if (isOnPause)
            {
                _onPauseTimeStamp = DateTimeUtils.GetCurrentStamp();
            }
            else
            {
                // The drain is restarted on every resume; if the table is not ready, the coroutine
                // stops itself on its first tick.
                StopInovkPacketQueue();
                _inovkPacketQueueHandle = CoroutineProxy.Start(InovkPacketQueue());
                _resumeTimeStamp = DateTimeUtils.GetCurrentStamp();
                // Both stamps come from the same source, and the gap is compared with
                // _shouldReLoginGapTime (10). Pause at 1000 and resume at 1015 gives 15, which
                // sends ReqHomeBack with the login key, while a resume at 1008 gives 8 and sends
                // nothing. OnPacketReceived reads the same _gapTime afterwards.
                _gapTime = (int)(_resumeTimeStamp - _onPauseTimeStamp);
                CDebug.Log("[DummySocketMgr OnGamePauseEvent] _gapTime = {0} {1}", _gapTime, _shouldReLoginGapTime);
                if (_gapTime > _shouldReLoginGapTime)
                {
                    DummyHomeForeReqData data = new DummyHomeForeReqData() { loginKey = Global.user.loginKey };
                    SendPacket(DummyEvent.ReqHomeBack, data);
                }
                CDebug.Log("[DummySocketMgr] OnGamePauseEvent OnApplicationPause gap time = " + _gapTime);
            }
        }

        /// <summary>
        /// Command 0 or a null packet is dropped without raising any event. Otherwise the command
        /// and the Dummy game id are set on the packet before it is handed on through
        /// SocketEvent.SendPacket.
        /// </summary>
        public static void SendPacket(UInt16 command, Packet packet)
        {
            if (command.Equals(ushort.MinValue) || packet == null)
            {
                return;
            }
            packet.SetCommand(command);
            //Make sure use dummy GameApp id 
            packet.SetGameApp((byte)GameApp.Dummy);
            EventCenter.Invoke("SocketEvent.SendPacket", packet);
            CDebug.Log("[DummySocket SendPacket] Packet Sent, command = " + command.ToString("X"));
        }

        /// <summary>
        /// data must be a DummyLoginReqData, because the hard cast throws otherwise;
        /// RequestSetGameId is raised with the Dummy id before the login packet is sent.
        /// </summary>
        public static void OnRequestLogin(UInt16 command, object data)
        {
            CDebug.Log("[DummySocket]OnRequestLogin");
            DummyLoginReqData decodeData = (DummyLoginReqData)data;
            CDebug.Log("Packet Sent, command = " + command.ToString("X"));
            EventCenter.Invoke("SocketEvent.RequestSetGameId", (byte)GameApp.Dummy);
            SendPacket(command, decodeData.Encode());
        }

        /// <summary>
        /// Same steps as OnRequestLogin, but the payload must be a DummySwitchTableReqData.
        /// </summary>
        public static void OnSwitchTable(UInt16 command, object data)
        {
            CDebug.Log("[DummySocket]OnSwitchTable");
            DummySwitchTableReqData decodeData = (DummySwitchTableReqData)data;
            CDebug.Log("Packet Sent, command = " + command.ToString("X"));
            EventCenter.Invoke("SocketEvent.RequestSetGameId", (byte)GameApp.Dummy);
            SendPacket(command, decodeData.Encode());
        }

        /// <summary>
        /// 外部调用发送请求
        /// </summary>
        /// <param name="evtName"> 请求事件名在DummyEvent.cs中定义</param>
        public void SendPacket(string evtName, System.Object sendData = null)
        {
            // Unknown event names are ignored silently. A null payload becomes a bare
            // GameDataBase, which only suits entries whose encoder type is GameDataBase (ReqCard,
            // ReqDummyCancelAuto, ReqDummyAutoHu, ReqDummyReady, ReqFastStart); the other entries
            // need a real payload.
            SendCmdAndEncoder sendCmdAndEncoder;
            if (s_sendEncoderDic.TryGetValue(evtName, out sendCmdAndEncoder))
            {
                CDebug.Log("[DummySocket]SendPacket evtName = " + evtName);
                CDebug.Log("[DummySocket]SendPacket encoder = " + sendCmdAndEncoder);
                if (sendData == null)
                    sendData = new GameDataBase();
                sendCmdAndEncoder.Invoke(sendData);
            }
        }

        /// <summary>
        /// SocketMgr在调用dispatch后会调用OnPacketRecieved然后封装处理回调事件分发
        /// </summary>
        private void OnPacketReceived(System.Object data)
        {
            // The cast assumes the event argument is a Packet; packets for other game ids are
            // ignored.
            var packet = (Packet)data;
            var gameApp = packet.GetGameApp();
            if ((byte)GameApp.Dummy != gameApp)
            {
                return;
            }

            var command = packet.GetCommand(); //获取封包类型        
            CDebug.Log("[DummySocketMgr OnPacketReceived] command = {0} {1} {2} {3} {4}",command.ToString("X"), Global.enterForegroundFlag, _tableIsReady, _recvPacketQueue.Count, _shouldReLoginGapTime);
            // While the table is not ready, or while earlier packets are still queued, only
            // DispatchInUnready commands bypass the queue. Everything else is enqueued, so it is
            // dispatched later in arrival order behind what is already waiting.
            if (!_tableIsReady || _recvPacketQueue.Count > 0)
            {
                if (DispatchInUnready(command))
                { 
                    DispatchPacket(packet);
                }
                else {
                    _recvPacketQueue.Enqueue(packet);
                }
            }
            else
            {
                // After a resume, Global.enterForegroundFlag, which this class only clears, gates
                // the stream. With a gap above the threshold, packets are dropped rather than
                // queued until a DispatchInUnready command arrives and clears the flag; with a
                // short gap the flag is cleared at once. Example: after a gap of 15, a 0x940E
                // packet is discarded, then 0x9400 is dispatched and later packets flow normally.
                if (Global.enterForegroundFlag)
                {
                    if (_gapTime > _shouldReLoginGapTime)
                    {
                        if (DispatchInUnready(command))
                            Global.enterForegroundFlag = false;
                        else {
                            return;
                        }
                    }
                    else
                    {
                        Global.enterForegroundFlag = false;
                    }
                }
                DispatchPacket(packet);
            }
        }

        public void SetTableIsReady(bool ready)
        {
            // Setting false only flips the flag, and a running drain stops itself at its next
            // tick; setting true restarts the drain so queued packets are delivered.
            _tableIsReady = ready;
            if (!_tableIsReady) return;
            StopInovkPacketQueue();
            _inovkPacketQueueHandle = CoroutineProxy.Start(InovkPacketQueue());
        }

        IEnumerator InovkPacketQueue()
        {
            // Dispatches one packet per 0.016 s tick, so 30 queued packets take about 0.48 s. The
            // drain stops itself as soon as the queue is empty or the table turns unready, and
            // only SetTableIsReady or a resume starts it again.
            var wait = Yielders.GetWaitForSeconds(0.016f);
            while (true)
            {
                yield return wait;
                if (_recvPacketQueue.Count > 0 && _tableIsReady)
                {
                    Packet packet = _recvPacketQueue.Dequeue();
                    var command = packet.GetCommand();
                    
                    CDebug.Log("[DummySocketMgr InovkPacketQueue] command = {0}", command.ToString("X"));
                    DispatchPacket(packet);
                }
                else
                {
                    StopInovkPacketQueue();
                }
            }
        }

        private void StopInovkPacketQueue()
        {
            CDebug.Log("[DummySocketMgr StopInovkPacketQueue]");
            // Does nothing when no drain is running; clearing the handle lets the next start
            // replace it.
            if (_inovkPacketQueueHandle != null)
            {
                CoroutineProxy.Stop(_inovkPacketQueueHandle);
                _inovkPacketQueueHandle = null;
            }
        }

        /// <summary>
        /// 转换成回调事件，在monoBehaviour中去完成挂接
        /// </summary>
        private void DispatchPacket(Packet packet)
        {
            ushort command = packet.GetCommand();
            if (s_reqFailEvtDic.ContainsKey(command))
            {
                CDebug.Log("Error command = " + command.ToString("X"));
                Decoder<DummyRequestFailData>(s_reqFailEvtDic[command], packet);
            }
            else
            {
                RecvEvtAndDecoder recvDecoder;
                if (s_recvDecoderDic.TryGetValue(command, out recvDecoder))
                {
                    recvDecoder.Invoke(packet);
                }
            }
        }

        /// <summary>
        /// Commands let through before the table is ready and after a long background gap: 0x9400
        /// login success, 0x9401 login failure, 0x9404 logout success, 0x9422 game over and 0x9432
        /// sit down, as named in the tables above.
        /// </summary>
        private bool DispatchInUnready (ushort command) {
            return command == 0x9400 || command == 0x9401 || command == 0x9404 || command == 0x9422 || command == 0x9432;
        }
    }
}
