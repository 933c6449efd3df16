// 房间系统广播ACTION_MAGIC_BROADCAST处理类(28005)

using DummyWorld;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
	public class RoomBroadcastUtil : Singleton<RoomBroadcastUtil>
    {
        /// <summary>
        /// Static dispatch tables keyed by message type; Init fills them with handlers bound to the
        /// singleton instance.
        /// </summary>
        private static Dictionary<RoomBroadcastType, Action<object>> s_parseFunc = new Dictionary<RoomBroadcastType, Action<object>>();
        private static Dictionary<RoomChatBroadcastType, Action<object>> s_parseUserFunc = new Dictionary<RoomChatBroadcastType, Action<object>>();

        /// <summary>
        /// Must run once before any broadcast is parsed, or every message takes the not-found
        /// branch. A second call throws because Dictionary.Add rejects duplicate keys. Message and
        /// QuickReply share one handler.
        /// </summary>
        public void Init()
        {
            s_parseFunc.Add(RoomBroadcastType.Chips, this.ProcessSystemUserChipsUpdate);
            s_parseFunc.Add(RoomBroadcastType.Magic, this.ProcessSystemMagicBroadcastMsg);
            s_parseFunc.Add(RoomBroadcastType.SendChips, this.ProcessSystemUserSendChips);

            s_parseUserFunc.Add(RoomChatBroadcastType.Message, this.ProcessUserQuickChatBroadcastMsg);
            s_parseUserFunc.Add(RoomChatBroadcastType.Emoji, this.ProcessUserEmojiBroadcastMsg);
            s_parseUserFunc.Add(RoomChatBroadcastType.QuickReply, this.ProcessUserQuickChatBroadcastMsg);
        }

        /// <summary>
        /// 通用的筹码广播，接收的数据里无法确定谁下注，故没有传参
        /// </summary>
        /// <param name="agr"></param>
        private void ProcessSystemUserChipsUpdate(object agr)
        {
            EventCenter.Invoke(DummyWorld.RoomBeanEvent.EvtBroadcastTableUserChipsUpdate,null);
        }

        private void ProcessSystemMagicBroadcastMsg(object agr)
        {
            EventCenter.Invoke(DummyWorld.RoomBeanEvent.EvtBroadcastMagicUse, agr);
        }

        private void ProcessSystemUserSendChips(object agr)
        {
            EventCenter.Invoke(DummyWorld.RoomBeanEvent.EvtBroadcastUserSendChips, agr);
        }

        /// <summary>
        /// Round-trips agr through JSON into RoomSysTableBroadcastData, then parses its message
        /// string as JSON only to read "type", with -1 as the fallback. The handler receives the
        /// original agr rather than the parsed message, so listeners decode it themselves.
        /// </summary>
        public static void ParseSysBroadcastMessage(object agr)
        {
            string str = LitJson.JsonMapper.ToJson(agr);
            RoomSysTableBroadcastData cmd = JsonMapper.ToObject<RoomSysTableBroadcastData>(str);
            JsonData data = JsonMapper.ToObject(cmd.message);
            int type = StringUtils.ToInt(data["type"], -1);
            CDebug.Log(DebugType.RED, Utils.Format("[RoomBroadcastUtil ParseSysBroadcastMessage] type = {0} ContainsKey = {1}", type, s_parseFunc.ContainsKey((RoomBroadcastType)type)));
            // Any number casts to the enum; an unregistered one fails ContainsKey and only an
            // error is logged.
            if (s_parseFunc.ContainsKey((RoomBroadcastType)type)) 
            {
                s_parseFunc[(RoomBroadcastType)type]?.Invoke(agr);
            }
            else 
            {
                CDebug.Log(DebugType.ERROR, "[RoomBroadcastUtil ProcessSystemMagicBroadcastMsg] not parseFunc");
            }
        }

        private void ProcessUserEmojiBroadcastMsg(object agr) 
        {
            EventCenter.Invoke(DummyWorld.RoomBeanEvent.EvtBroadcastUserEmoji, agr);
        }

        private void ProcessUserQuickChatBroadcastMsg(object agr) 
        {
            EventCenter.Invoke(DummyWorld.RoomBeanEvent.EvtBroadcastUserChat, agr);
        }

        private void ProcessUserNormalChatBroadcastMsg(object agr)
        {
            EventCenter.Invoke(DummyWorld.RoomBeanEvent.EvtBroadcastUserChat, agr);
        }

        /// <summary>
        /// Uses the same round trip, but maps the message JSON into a RoomChatMessage and hands
        /// that object to the handler. msgType picks the handler, so Emoji raises
        /// EvtBroadcastUserEmoji.
        /// </summary>
        public static void ParseUserBroadcastMessage(object agr)
        {
            string str = LitJson.JsonMapper.ToJson(agr);
            RoomUserTableBroadcastData cmd = JsonMapper.ToObject<RoomUserTableBroadcastData>(str);
            RoomChatMessage message = JsonMapper.ToObject<RoomChatMessage>(cmd.message);
            CDebug.Log(DebugType.RED, Utils.Format("[RoomBroadcastUtil ParseUserBroadcastMessage] message.msgType = {0} ContainsKey = {1}", message.msgType, s_parseUserFunc.ContainsKey(message.msgType)));
            if (s_parseUserFunc.ContainsKey(message.msgType))
            {
                s_parseUserFunc[message.msgType]?.Invoke(message);
            }
            else
            {
                CDebug.Log(DebugType.ERROR, "[RoomBroadcastUtil ParseUserBroadcastMessage] not parseFunc");
            }
        }
    }
}
