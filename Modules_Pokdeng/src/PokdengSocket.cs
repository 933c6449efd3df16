/*
 * Routes Pokdeng game traffic between event names and network packets. To send,
 * SendPacket(evtName, data) looks the name up in s_sendEncoderDic. The matching SendCmdAndEncoder
 * runs its encoder, which passes the serialized packet to the static SendPacket. That method
 * stamps the command and game app id and raises the socket send event. On receipt,
 * OnPacketsReceived drops packets for other game apps. DispatchPacket then checks the failure
 * table first and decodes those packets as PokdengRequestFailData; otherwise s_recvDecoderDic
 * decodes the packet into a typed object raised under its event name. Commands in neither table
 * are ignored.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using Modules_Lobby;
using Protocol;
using UnityEngine;

namespace Modules_Pokdeng
{
    /// <summary>
    /// Binds one outgoing command code to the function that encodes its payload; s_sendEncoderDic
    /// holds one per request event name.
    /// </summary>
    public class SendCmdAndEncoder
    {
        private ushort command;
        private Action<ushort, object> encoder;

        public SendCmdAndEncoder(ushort _command, Action<ushort, object> _encoder)
        {
            command = _command;
            encoder = _encoder;
        }

        public void Invoke(object sendData)
        {
            // A zero command or a null payload sends nothing and reports nothing.
            if (command.Equals(0)) return;
            if(sendData == null) return;
            encoder.Invoke(command, sendData);
        }
    }

    /// <summary>
    /// Binds an incoming command's event name to the decoder that turns the packet into a typed
    /// object and raises that event.
    /// </summary>
    public class RecvEvtAndDecoder
    {
        private string eventName;
        private Action<string, Packet> decoder;

        public RecvEvtAndDecoder(string _eventName, Action<string, Packet> _decoder)
        {
            eventName = _eventName;
            decoder   = _decoder;
        }

        public void Invoke(Packet packet)
        {
            if(eventName == null) return;
            if(packet == null) return;
            CDebug.Log($"RecvEvtAndDecoder eventName= {eventName}");
            decoder.Invoke(eventName, packet);
        }
    }

    public class PokdengSocket : Singleton<PokdengSocket>
    {
        /// <summary>
        /// Stamped on every outgoing packet and compared on every incoming one. Packets with
        /// another id are dropped in OnPacketsReceived.
        /// </summary>
        private const byte GameAppId = 3;

        private Queue<Packet> _recvPacketQueue;

        private bool _tableIsReady = false;

        /// <summary>
        /// 构建函数
        /// </summary>
        public PokdengSocket()
        {
            _recvPacketQueue = new Queue<Packet>();
        }

        /// <summary>
        /// data must be a T or derive from it. The as-cast yields null for any other type, and
        /// Encode then throws.
        /// </summary>
        public static void Encoder<T>(ushort command, object data)  where T : GameDataBase
        {
            var packetData = data as T;
            SendPacket(command, packetData.Encode());
        }

        /// <summary>
        /// Creates a fresh T for each packet and fills it from the packet, so listeners receive the
        /// decoded object rather than the raw Packet.
        /// </summary>
        public static void Decoder<T>(string eventName, Packet packet) where T : GameDataBase, new()
        {
            var packetData = new T();
            packetData.Decode(packet);
            EventCenter.Invoke(eventName, packetData);
        }

        /// <summary>
        /// Sets the command and GameAppId on the packet object itself before raising the send
        /// event; a zero command or null packet is dropped.
        /// </summary>
        public static void SendPacket(ushort command, Packet packet)
        {
            if (command.Equals(0))
                return;
            if (packet == null)
                return;
            packet.SetCommand(command);
            packet.SetGameApp(GameAppId);
            EventCenter.Invoke("SocketEvent.SendPacket", packet);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        public void SendPacket(string evtName, object sendData = null)
        {
            SendCmdAndEncoder packetEncoder;
            if (s_sendEncoderDic.TryGetValue(evtName, out packetEncoder))
            {
                if (sendData == null)
                    sendData = new GameDataBase();
                packetEncoder.Invoke(sendData);
            }
        }

        /// <summary>
        /// 网络消息监听回调 + 通过dispatch向所有监听者广播包体
        /// </summary>
        public void OnPacketsReceived(object data)
        {
            // The cast throws InvalidCastException if data is not a Packet.
            Packet packet = (Packet)data;
            ushort command = packet.GetCommand();
            byte gameApp = packet.GetGameApp();
            if (gameApp != GameAppId)
                return;
            Debug.Log($"OnPacketsReceived ==== command={command.ToString("X")} gameApp= {gameApp}");
            // 直接推送给handlers
            DispatchPacket(packet);
        }

        public void SetTableIsReady(bool ready)
        {
            _tableIsReady = ready;
        }

        private void DispatchPacket(Packet packet)
        {
            ushort command = packet.GetCommand();
            CDebug.Log($"DispatchPacket========================" + command.ToString("X"));
            // Failure codes are checked before the normal table. A failure reply therefore always
            // arrives as PokdengRequestFailData under its failure event, and a command listed in
            // both tables would take this path.
            if (s_reqFailEvtDic.ContainsKey(command))
            {
                CDebug.Log(DebugType.Error, "Error command = " + command.ToString("X"));
                Decoder<PokdengRequestFailData>(s_reqFailEvtDic[command], packet);
                return ;
            }
            RecvEvtAndDecoder packetDecoder;
            // A command found in neither table falls through without raising any event.
            if (s_recvDecoderDic.TryGetValue(command, out packetDecoder))
            {
                CDebug.Log($"DispatchPacket Invoke command = " + command.ToString("X"));
                packetDecoder.Invoke(packet);
            }
        }

        /// <summary>
        /// Login and table switching use their own encoders so that they can raise
        /// SocketEvent.RequestSetGameId with GameAppId before sending, which Encoder&lt;T&gt; does
        /// not do. The hard cast throws if data is not a PokdengLoginReqData.
        /// </summary>
        public static void OnRequestLogin(ushort command, object data)
        {
            CDebug.Log(DebugType.Error, "[PokdengSocket]OnRequestLogin");
            var loginData = (PokdengLoginReqData)data;


            CDebug.Log(DebugType.Error, "Packet Sent, command = " + command.ToString("X"));
            CDebug.Log(DebugType.Error, "{0}", new object[] { loginData.ToString() });

            EventCenter.Invoke("SocketEvent.RequestSetGameId", GameAppId);

            SendPacket(command, loginData.Encode());
        }

        public static void OnSwitchTable(ushort command, object data)
        {
            // Throws InvalidCastException if the caller passed anything other than
            // PokdengSwitchTableReqData.
            var switchTableData = (PokdengSwitchTableReqData)data;

            CDebug.Log(DebugType.Error, "Packet Sent, command = " + command.ToString("X"));
            CDebug.Log(DebugType.Error, "{0}",new object[]{switchTableData.ToString()});

            EventCenter.Invoke("SocketEvent.RequestSetGameId", GameAppId);

            SendPacket(command,  switchTableData.Encode());
        }

        /// <summary>
        /// Keyed by event name, and several names may share one command, e.g. ReqPlayerPok and
        /// ReqPok both send POK_CLI_POK. Entries using Encoder&lt;GameDataBase&gt; accept the empty
        /// GameDataBase that SendPacket supplies for a null payload.
        /// </summary>
        private static Dictionary<string, SendCmdAndEncoder> s_sendEncoderDic = new Dictionary<string, SendCmdAndEncoder>()
        {
            { "PokdengEvent.ReqLogin", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_LOGIN, OnRequestLogin)},
            { "PokdengEvent.ReqLogout", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_LOGOUT, Encoder<GameDataBase>)},
            { "PokdengEvent.ReqBet", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_BET, Encoder<PokdengBetReqData>)},
            { "PokdengEvent.ReqRepeatBet", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_REPEAT_BET, Encoder<PokdengRepeatBetReqData>)},
            { "PokdengEvent.ReqMaxBet", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_MAX_BET, Encoder<PokdengMaxBetReqData>)},
            { "PokdengEvent.ReqReqCard", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_REQ_CARD, Encoder<GameDataBase>)},
            { "PokdengEvent.ReqDonReqCard", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_DONOT_REQ_CARD, Encoder<GameDataBase>)},
            { "PokdengEvent.ReqPlayerPok", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_POK, Encoder<GameDataBase>)},
            { "PokdengEvent.ReqReady", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_READY, Encoder<GameDataBase>)},
            { "PokdengEvent.ReqSwitchTable", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_SWITCH, OnSwitchTable)},
            { "PokdengEvent.ReqHomeBack", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_HOME_FORE, Encoder<PokdengHomeBackReqData>)},
            { "PokdengEvent.ReqAddToPreemptList", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_PREEMPT_BANKER, Encoder<PokdengPreemptBankerReqData>)},
            { "PokdengEvent.ReqRemoveFromPreemptList", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_CANCEL_PREEMPT_BANKER, Encoder<PokdengCancelPreemptBankerReqData>)},
            { "PokdengEvent.ReqStandUp", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_STAND_UP, Encoder<PokdengStandUpReqData>)},
            { "PokdengEvent.ReqSitDown", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_SIT_DOWN, Encoder<PokdengSitDownReqData>)},
            { "PokdengEvent.ReqCancelBanker", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_REFUSE_PREEMPT_BANKER, Encoder<PokdengRefusePreemptBankerReqData>)},
            { "PokdengEvent.ReqPreemptBankerList", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_PREEMPT_BANKER_LIST, Encoder<PokdengPreemptBankerListReqData>)},
            { "PokdengEvent.ReqPok", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_POK, Encoder<GameDataBase>)},
            { "PokdengEvent.ReqDrawCard", new SendCmdAndEncoder(PokdengProtocol.POK_CLI_DRAW_CARD, Encoder<GameDataBase>)},
            { "EventNames.ReqUserTableBroadcast", new SendCmdAndEncoder(PokdengProtocol.USER_TABLE_BROADCAST, Encoder<PokdengUserTableBroadcastReqData>)},
        };

        /// <summary>
        /// Keyed by command, so each command has one decoder, though codes may share events or
        /// types. RACE_BLIND and RACE_ALLOCATE_TABLE raise the same event, and both ready-to-start
        /// codes share a type. A new entry needs a data type with a parameterless constructor, as
        /// Decoder&lt;T&gt; requires new().
        /// </summary>
        private static Dictionary<ushort, RecvEvtAndDecoder> s_recvDecoderDic = new Dictionary<ushort, RecvEvtAndDecoder>()
        {
            { PokdengProtocol.POK_SVR_LOGIN_SUCC, new RecvEvtAndDecoder("PokdengEvent.LoginSuccess", Decoder<PokdengLoginResponseData>)},
            { PokdengProtocol.POK_SVR_LOGOUT_SUCC, new RecvEvtAndDecoder("PokdengEvent.LogoutSuccess", Decoder<PokdengLogoutData>)},
            { PokdengProtocol.POK_BROADCAST_GAME_START, new RecvEvtAndDecoder("PokdengEvent.GameStart", Decoder<PokdengGameStartData>)},
            { PokdengProtocol.POK_BROADCAST_SPEAK, new RecvEvtAndDecoder("PokdengEvent.PlayerSpeak", Decoder<PokdengPlayerSpeakData>)},
            { PokdengProtocol.POK_BROADCAST_BET, new RecvEvtAndDecoder("PokdengEvent.PlayerBet", Decoder<PokdengPlayerBetData>)},
            { PokdengProtocol.POK_BROADCAST_DEAL_CARDS, new RecvEvtAndDecoder("PokdengEvent.DealCards", Decoder<PokdengDealHandPokerData>)},
            { PokdengProtocol.POK_BROADCAST_DEAL_ONE_CARD, new RecvEvtAndDecoder("PokdengEvent.DealOnePoker", Decoder<PokdengDealThirdPokerData>)},
            { PokdengProtocol.POK_BROADCAST_DONOT_REQ_CARD, new RecvEvtAndDecoder("PokdengEvent.PlayerDonotAskPoker", Decoder<PokdengDonotAskPokerData>)},
            { PokdengProtocol.POK_BROADCAST_POK, new RecvEvtAndDecoder("PokdengEvent.PlayerPok", Decoder<PokdengPlayerPokData>)},
            { PokdengProtocol.POK_BROADCAST_GAME_OVER, new RecvEvtAndDecoder("PokdengEvent.GameOver", Decoder<PokdengGameOverData>)},
            { PokdengProtocol.POK_BROADCAST_READY_TO_START, new RecvEvtAndDecoder("PokdengEvent.ReadyToStart", Decoder<PokdengReadyToStartData>)},
            { PokdengProtocol.POK_BROADCAST_PLAYER_IS_READY, new RecvEvtAndDecoder("PokdengEvent.PlayerIsReady", Decoder<PokdengPlayerIsReadyData>)},
            { PokdengProtocol.POK_BROADCAST_PLAYER_LOGIN, new RecvEvtAndDecoder("PokdengEvent.PlayerLogin", Decoder<PokdengUserLoginData>)},
            { PokdengProtocol.POK_SVR_POK_SPEAK, new RecvEvtAndDecoder("PokdengEvent.PlayerPokSpeak", Decoder<PokdengPokSpeakData>)},
            { PokdengProtocol.POK_SVR_PREEMPT_BANKER_RESULT, new RecvEvtAndDecoder("PokdengEvent.PreemptBankerResult", Decoder<PokdengPreemptBankerResultData>)},
            { PokdengProtocol.POK_BROADCAST_QUICK_READY_TO_START, new RecvEvtAndDecoder("PokdengEvent.QuickReadyToStart", Decoder<PokdengReadyToStartData>)},
            { PokdengProtocol.POK_SVR_RACE_USER_RANK, new RecvEvtAndDecoder("PokdengEvent.RaceUserRank", Decoder<PokdengRaceUserRankData>)},
            { PokdengProtocol.POK_BROADCAST_RACE_BLIND, new RecvEvtAndDecoder("PokdengEvent.RaceBlind", Decoder<PokdengRaceBlindData>)},
            { PokdengProtocol.POK_BROADCAST_RACE_ALLOCATE_TABLE, new RecvEvtAndDecoder("PokdengEvent.RaceBlind", Decoder<PokdengRaceBlindData>)},
            { PokdengProtocol.POK_BROADCAST_USER_STAND_UP, new RecvEvtAndDecoder("PokdengEvent.PlayerStandUp", Decoder<PokdengPlayerStandUpData>)},
            { PokdengProtocol.POK_SVR_CANCEL_PREEMPT_BANKER_RESULT, new RecvEvtAndDecoder("PokdengEvent.RemoveFromPreemptListSucc", Decoder<PokdengCancelPreemptBankerResultData>)},
            { PokdengProtocol.POK_SVR_NOTIFY_BANKER_AUTO_BUYIN, new RecvEvtAndDecoder("PokdengEvent.NotifyBankerAutoBuyin", Decoder<PokdengNotifyBankerAutoBuyinData>)},
            { PokdengProtocol.POK_SVR_NOTIFY_BANKER_NOT_ENOUGH, new RecvEvtAndDecoder("PokdengEvent.NotifyBankerNotEnough", Decoder<PokdengNotifyBankerNotEnoughData>)},
            { PokdengProtocol.POK_BROADCAST_PREEMPT_RESULT, new RecvEvtAndDecoder("PokdengEvent.NoticePreemptResult", Decoder<PokdengNoticePreemptResultData>)},
            { PokdengProtocol.POK_SVR_REFUSE_PREEMPT_BANKER_SUCC, new RecvEvtAndDecoder("PokdengEvent.RefusePreemptBankerSucc", Decoder<PokdengRefusePreemptBankerSuccData>)},
            { PokdengProtocol.POK_BROADCAST_ASK_FOR_CARD, new RecvEvtAndDecoder("PokdengEvent.AskForCard", Decoder<PokdengAskForCardData>)},
            { PokdengProtocol.POK_SVR_PREEMPT_BANKER_LIST_SUCC, new RecvEvtAndDecoder("PokdengEvent.BroadcastPreemptList", Decoder<PokdengPreemptListData>)},
            { PokdengProtocol.POK_SVR_START_DRAW_CARD, new RecvEvtAndDecoder("PokdengEvent.BroadcastDrawCard", Decoder<StartDrawCardData>)},
            { PokdengProtocol.POK_SVR_START_DRAW_CARD_FINISH, new RecvEvtAndDecoder("PokdengEvent.BroadcastDrawCardFinish", Decoder<DrawCardFinishData>)},
            { PokdengProtocol.USER_TABLE_BROADCAST, new RecvEvtAndDecoder("PokdengEvent.UserTableBroadcast", Decoder<RoomUserTableBroadcastData>)},
            { PokdengProtocol.SYS_TABLE_BROADCAST, new RecvEvtAndDecoder("PokdengEvent.SysTableBroadcast", Decoder<RoomSysTableBroadcastData>)},
        };

        /// <summary>
        /// Maps each failure reply to its event name. DispatchPacket consults this table before
        /// s_recvDecoderDic, and every entry decodes to the same PokdengRequestFailData.
        /// </summary>
        private static Dictionary<ushort, string> s_reqFailEvtDic = new Dictionary<ushort, string>()
        {
            { PokdengProtocol.POK_SVR_LOGIN_FAIL, "PokdengEvent.LoginFail"},
            { PokdengProtocol.POK_SVR_LOGOUT_FAIL, "PokdengEvent.LogoutFail"},
            { PokdengProtocol.POK_SVR_BET_FAIL, "PokdengEvent.PlayerBetFail"},
            { PokdengProtocol.POK_SVR_DONOT_REQ_CARD_FAIL, "PokdengEvent.PlayerDonotAskPokerFail"},
            { PokdengProtocol.POK_SVR_POK_FAIL, "PokdengEvent.PlayerPokFail"},
            { PokdengProtocol.POK_SVR_PK_REQ_FAIL, "PokdengEvent.PokerPKFail"},
            { PokdengProtocol.POK_SVR_READY_REQ_FAIL, "PokdengEvent.ReadyFail"},
            { PokdengProtocol.POK_SVR_PREEMPT_BANKER_FAIL, "PokdengEvent.PreemptBankerFail"},
            { PokdengProtocol.POK_SVR_CANCEL_PREEMPT_BANKER_FAIL, "PokdengEvent.CancelPreemptBankerFail"},
            { PokdengProtocol.POK_BROADCAST_USER_STAND_UP_FAIL, "PokdengEvent.PlayerStandUpFail"},
            { PokdengProtocol.POK_SVR_SIT_DOWN_FAIL, "PokdengEvent.PlayerSitDownFail"},
            { PokdengProtocol.POK_SVR_CANCEL_PREEMPT_BANKER_RESULT_FAIL, "PokdengEvent.RemoveFromPreemptListFail"},
            { PokdengProtocol.SVR_HOME_FORE_FAIL, "PokdengEvent.HomeBackFail"},
            { PokdengProtocol.POK_SVR_REFUSE_PREEMPT_BANKER_FAIL, "PokdengEvent.RefusePreemptBankerFail"},
            { PokdengProtocol.POK_SVR_PREEMPT_BANKER_LIST_FAIL, "PokdengEvent.PreemptBankerListFail"},
            { PokdengProtocol.POK_SVR_REPEAT_BET_FAIL, "PokdengEvent.RepeatBetFail"},
            { PokdengProtocol.POK_SVR_MAX_BET_FAIL, "PokdengEvent.MaxBetFail"},
        };
    }
}
