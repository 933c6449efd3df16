/*
 * Connects the Dummy table to the shared room chat UI. Init stores the chat button and the seat
 * bubbles and subscribes five EventCenter handlers. Incoming table chat, emoji, trumpet and system
 * broadcasts are turned into RoomChatMessage where needed and appended to one UIRoomChatData
 * history, which the chat button hands to the chat window. Table chat from a seated player also
 * shows a bubble over that seat. Outgoing messages are stamped with the local user's details,
 * serialized to JSON and sent as a table broadcast packet. Clear unsubscribes and disposes the
 * bubbles and has to be the last call.
 */
using System.Collections.Generic;
using Modules_Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Dummy
{
    public class DummyChatMgr
    {
        RoomChatBubble[] _bubbles;
        Button _chatBtn;
        /// <summary>
        /// Holds the exact delegate instances that were subscribed, so RemoveEvents unregisters the
        /// same ones.
        /// </summary>
        Dictionary<string, UnityEngine.Events.UnityAction<object>> _events = new Dictionary<string, UnityEngine.Events.UnityAction<object>>();

        UIRoomChatData _roomChatData;

        public void Init(Button chatBtn, RoomChatBubble[] bubbles)
        {
            _chatBtn = chatBtn;
            _bubbles = bubbles;

            _chatBtn.onClick.AddListener(OnChatBtnClicked);

            // Dictionary.Add throws on a repeated key and _events is never emptied, so Init can
            // run only once per instance.
            AddEvents();

            _roomChatData = new UIRoomChatData();
            _roomChatData.skinType = 2;
        }

        private void AddEvents()
        {
            _events.Add(DummyWorld.RoomBeanEvent.EvtBroadcastUserChat, OnReceiveUserTableBroadcast);   // 收到房间广播
            _events.Add(DummyWorld.RoomBeanEvent.EvtSvrTrumpet, OnReceiveTrumpetSpeaker);     // 处理收到的世界广播
            _events.Add(DummyWorld.RoomBeanEvent.EvtSendChatMessageClick, OnSendChatMessageClick);   // 处理聊天界面发送动作
            _events.Add(DummyWorld.RoomBeanEvent.EvtBroadcastUserEmoji, OnBroadcastUserEmoji);//发送表情回调
            _events.Add(DummyWorld.RoomBeanEvent.EvtSystemBroadcast, OnReceiveSysBroadcast);// 处理收到的系统广播

            foreach (var e in _events)
            {
                DummyWorld.EventCenter.AddListener(e.Key, e.Value);
            }
        }

        private void RemoveEvents()
        {
            foreach (var e in _events)
            {
                DummyWorld.EventCenter.RemoveListener(e.Key, e.Value);
            }
        }

        /// <summary>
        /// 收到房间聊天
        /// </summary>
        /// <param name="recvData"></param>
        private void OnReceiveUserTableBroadcast(object recvData)
        {
            var message = recvData as RoomChatMessage;
            // Messages for other game types, and messages from senders with no seat here, are
            // dropped before they reach the history.
            if (message.gameType != GameProtocol.DUMMY)
                return;
            var seatId = UIDummy.Instance.GetSeatVirtualIdByUid(message.uid);
            // -1 means the uid has no seat at this table.
            if (seatId == -1)
                return;

            ShowChatBubble(seatId, message.msg);
            _roomChatData.playerMsgList.Add(message);
        }

        /// <summary>
        /// 收到系统广播
        /// </summary>
        /// <param name="recvData"></param>
        private void OnReceiveSysBroadcast(object recvData)
        {
            var message = recvData as Message;

            var sysBroadcast = new RoomChatMessage
            {
                gameType = GameProtocol.DUMMY,
                uid = DummyWorld.StringUtils.ToUint(message.uid, 0u),
                name = message.uid,
                pic = message.image,
                timeStamp = message.createdAt,
                msg = message.text,
                isTrumpet = true,
                isSystem =message.isSystem
            };
            _roomChatData.playerMsgList.Add(sysBroadcast);
        }

        /// <summary>
        /// 收到表情
        /// </summary>
        /// <param name="agr"></param>
        private void OnBroadcastUserEmoji(object agr)
        {
            var message = agr as RoomChatMessage;
            CDebug.Log(DebugType.Normal, "[DummyChatMgr OnBroadcastUserEmoji] uid = {0}", message.uid);
            _roomChatData.playerMsgList.Add(message);
        }
        
        /// <summary>
        /// 收到大喇叭广播
        /// </summary>
        /// <param name="agr"></param>
        private void OnReceiveTrumpetSpeaker(object agr)
        {
            var message = agr as Message;
            var recvData = new RoomChatMessage
            {
                gameType = GameProtocol.DUMMY,
                uid = DummyWorld.StringUtils.ToUint(message.uid, 0u),
                name = message.uid,
                pic = message.image,
                sPic = message.sPic,
                timeStamp = message.createdAt,
                msg = message.text,
                isTrumpet = true,
                isSystem = message.isSystem
            };
            // reserved is optional; when it is null, vipLevel and gender keep their default
            // values.
            if (message.reserved != null)
            {
                recvData.vipLevel = message.reserved.vipLevel;
            }
            if (message.reserved != null)
            {
                recvData.gender = message.reserved.gender;
            }
            CDebug.Log(DebugType.Normal, "[OnReceiveTrumpetSpeaker] uid = {0}", recvData.uid);
            _roomChatData.playerMsgList.Add(recvData);
        }

        /// <summary>
        /// 聊天按钮点击
        /// </summary>
        public void OnChatBtnClicked()
        {
            CDebug.Log(DebugType.Normal, "[DummyChatMgr OnChatBtnClicked] _roomChatData = {0}", _roomChatData);
            DummyWorld.EventCenter.Invoke("CommonUIEvent.OpenRoomChat", _roomChatData);
        }

        /// <summary>
        /// 发送按钮点击
        /// </summary>
        /// <param name="data"></param>
        private void OnSendBtnClicked(object data)
        {
            var chatMsg = data as RoomChatMessage;
            CDebug.Log(DebugType.Normal, "[DummyChatMgr OnSendBtnClicked] chatMsg = {0}", chatMsg);
            // A payload that is not a RoomChatMessage becomes null through "as" and is ignored.
            if (chatMsg == null) return;
            // 没坐下不让发送
            var virId = UIDummy.Instance.GetSelfSeatId();
            if (virId == -1)
                return;
            // 复制玩家参数
            chatMsg.uid = System.Convert.ToUInt32(Global.user.uid);
            chatMsg.name = Global.user.name;
            chatMsg.sPic = Global.user.sPic;
            chatMsg.gender = Global.user.gender;
            chatMsg.timeStamp = DummyWorld.DateTimeUtils.GetCurrentStamp();
            chatMsg.seatId = virId;
            chatMsg.gameType = GameProtocol.DUMMY;
            chatMsg.vipLevel = Global.user.vipLevel;

            var reqData = new DummyUserTableBroadcastReqData();
            // The whole message, including the user fields filled in above, travels as one JSON
            // string in reqData.message.
            reqData.message = LitJson.JsonMapper.ToJson(chatMsg);
            CDebug.Log(DebugType.Normal, "[DummytChatMgr OnSendBtnClicked] reqData.message = {0}", reqData.message);
            DummySocketMgr.Instance.SendPacket("EventNames.ReqUserTableBroadcast", reqData);
        }

        /// <summary>
        /// 聊天界面发送按钮点击
        /// </summary>
        private void OnSendChatMessageClick(object agr)
        {
            var msg = agr as RoomChatMessage;

            OnSendBtnClicked(msg);

            CDebug.Log(DebugType.Normal, "[DummyChatMgr OnSendChatMessageClick] msgType = {0}", msg.msgType);

            // The chat panel closes after every send attempt, including one dropped because the
            // player has no seat.
            if (Modules_Lobby.UISingletonWindow<UIRoomChatPanel>.Instance.IsOpened)
            {
                Modules_Lobby.UISingletonWindow<UIRoomChatPanel>.Instance.Close();
            }
        }

        private void ShowChatBubble(int vid, string text)
        {
            // Seat ids past the end of the bubble array are ignored; for example, with 4 bubbles
            // vid 4 is skipped. Callers filter out -1 before this point.
            if (vid > _bubbles.Length - 1)
                return;

            _bubbles[vid].SetText(text);
            _bubbles[vid].ShowBubble(vid);
        }

        public void HideAllBubble()
        {
            foreach (var e in _bubbles)
            {
                e.Hide();
            }
        }

        public void Clear()
        {
            // Events are removed first so no handler can run against the bubbles while they are
            // disposed. Afterwards _bubbles is null, so HideAllBubble and bubble display can't be
            // used.
            RemoveEvents();

            foreach (var e in _bubbles)
            {
                e.Dispose();
            }

            _bubbles = null;
        }
    }
}
