using System.Collections.Generic;
using System.Linq;
using BestHTTP.WebSocket;
using DummyWorld;
using LitJson;

namespace Modules_Lobby
{
    /// <summary>
    /// One chat message: a player bubble, an emoji (type 3), a trumpet (10), a system trumpet (100) or
    /// a local tip (1, with the tip code in ret). Field names are the JSON keys.
    /// </summary>
    public class Message
    {
        public string uid;
        public string to;
        public string text;
        public string image;
        public string sPic;
        public int type;
        public long createdAt;
        public bool isSystem;
        public bool showTime;
        public int ret;
        public MessageReserved reserved;
    }

    /// <summary>
    /// The sender's profile as it was when the message was stored.
    /// </summary>
    public class MessageReserved
    {
        public string name;
        public string sPic;
        public string gender;
        public int vipLevel;
    }

    /// <summary>
    /// The conversation with one player: the partner's profile and the messages pulled so far.
    /// </summary>
    public class PersonalChatRecord
    {
        private readonly List<Message> _messages = new List<Message>();
        public string Uid { get { return BaseData.uid; } }
        public ChatLastMessage BaseData { get; private set; }
        public bool hasNew { get; set; }
        public int MsgCount { get { return _messages.Count; } }

        public PersonalChatRecord(ChatLastMessage baseData)
        {
            BaseData = baseData;
        }

        public Message GetMsg(int index)
        {
            return _messages[index];
        }

        public void AddMsg(Message msg)
        {
            _messages.Add(msg);
        }

        public void ClearMsgs()
        {
            _messages.Clear();
        }
    }

    /// <summary>
    /// Keeps the world chat (trumpets and system messages from the broadcasts, and what the chat link
    /// brings) and the personal conversations, and sends chat messages over the player's chat link
    /// (user/login's websocketUrl, a web socket carrying Message JSON). Trumpets and system messages
    /// are handed on to the rooms with RoomBeanEvent.EvtSvrTrumpet and EvtSystemBroadcast.
    /// </summary>
    public class MyChatMgr : Singleton<MyChatMgr>
    {
        private const int MaxWorldMessages = 100;
        public List<Message> WorldMessages { get; } = new List<Message>();
        public List<PersonalChatRecord> PersonalRecords { get; } = new List<PersonalChatRecord>();
        private readonly HashSet<string> _pulledUids = new HashSet<string>();
        private ChatLink _link;

        public void Init()
        {
            OnLogout();
            EventCenter.AddListener(LobbyEventNames.GLOBAL_CHAT_SEND_TRUMPET_MSG, OnSendTrumpet);
            if (!string.IsNullOrEmpty(Global.user.websocketUrl))
                _link = new ChatLink(Global.user.websocketUrl, OnLinkMessage);
            ChatInfo.ChatLastMsgList();
        }

        public void OnLogout()
        {
            EventCenter.RemoveListener(LobbyEventNames.GLOBAL_CHAT_SEND_TRUMPET_MSG, OnSendTrumpet);
            _link?.Close();
            _link = null;
            WorldMessages.Clear();
            PersonalRecords.Clear();
            _pulledUids.Clear();
        }

        private void OnSendTrumpet(object msg)
        {
            ChatInfo.SpeakerSend((string)msg);
        }

        /// <summary>A marquee broadcast ({"data": text, …}) becomes a system trumpet.</summary>
        public void AddNewTrumpetMsg(string broadcastJson)
        {
            Message msg = FromBroadcast(broadcastJson, 100);
            AddWorldMsg(msg, LobbyEventNames.GLOBAL_CHAT_NEW_TRUMPET_MSG);
            EventCenter.Invoke(RoomBeanEvent.EvtSvrTrumpet, msg);
        }

        public void AddNewSystemMsg(string broadcastJson)
        {
            Message msg = FromBroadcast(broadcastJson, 100);
            AddWorldMsg(msg, LobbyEventNames.GLOBAL_CHAT_SYSTEM_NEW_MSG);
            EventCenter.Invoke(RoomBeanEvent.EvtSystemBroadcast, msg);
        }

        private static Message FromBroadcast(string broadcastJson, int type)
        {
            JsonData data = JsonMapper.ToObject(broadcastJson);
            return new Message
            {
                type = type,
                isSystem = true,
                text = StringUtils.ToString(data["data"], ""),
                createdAt = DateTimeUtils.GetTimeStamp(),
                showTime = true,
            };
        }

        private void AddWorldMsg(Message msg, string eventName)
        {
            WorldMessages.Add(msg);
            if (WorldMessages.Count > MaxWorldMessages) WorldMessages.RemoveAt(0);
            EventCenter.Invoke(eventName, msg);
        }

        public bool HasPullDetailByUid(string uid)
        {
            return _pulledUids.Contains(uid);
        }

        public PersonalChatRecord GetPersonalRecord(string uid)
        {
            return PersonalRecords.FirstOrDefault(r => r.Uid == uid);
        }

        /// <summary>Adds the conversation with this partner if there is none yet.</summary>
        public PersonalChatRecord AddPersonalRecord(ChatLastMessage partner)
        {
            PersonalChatRecord record = GetPersonalRecord(partner.uid);
            if (record == null)
            {
                record = new PersonalChatRecord(partner);
                PersonalRecords.Insert(0, record);
            }
            return record;
        }

        /// <summary>A pulled history (chat/session/detail), all with one partner.</summary>
        public void InsertMessageRecords(List<Message> messages)
        {
            foreach (Message msg in messages.OrderBy(m => m.createdAt))
            {
                string partner = msg.uid == Global.user.UidStr ? msg.to : msg.uid;
                PersonalChatRecord record = GetPersonalRecord(partner);
                if (record == null) continue;
                if (_pulledUids.Add(partner)) record.ClearMsgs(); // the history holds the session list's last message too
                record.AddMsg(msg);
            }
            EventCenter.Invoke(LobbyEventNames.GLOBAL_CHAT_FRIEND_UPDATE);
        }

        public void DeletePersonalChatByUID(string uid)
        {
            PersonalRecords.RemoveAll(r => r.Uid == uid);
            _pulledUids.Remove(uid);
            EventCenter.Invoke(LobbyEventNames.GLOBAL_CHAT_FRIEND_UPDATE);
        }

        /// <summary>The last message of each conversation (chat/session/list).</summary>
        public void OnAddNewMsgs(List<ChatLastMessage> lastMessages)
        {
            foreach (ChatLastMessage last in lastMessages)
            {
                PersonalChatRecord record = AddPersonalRecord(last);
                if (!HasPullDetailByUid(last.uid) && last.msg != null) record.AddMsg(last.msg);
                record.hasNew = !last.read;
            }
            EventCenter.Invoke(LobbyEventNames.GLOBAL_CHAT_FRIEND_UPDATE);
        }

        public void SendMessageGlobal(string text, int type)
        {
            Send(new Message { uid = Global.user.UidStr, text = text, type = type });
        }

        public void SendMessagePersonal(string text, int type, string toUid)
        {
            Send(new Message { uid = Global.user.UidStr, to = toUid, text = text, type = type });
        }

        private void Send(Message msg)
        {
            msg.createdAt = DateTimeUtils.GetTimeStamp();
            msg.reserved = new MessageReserved { name = Global.user.name, sPic = Global.user.sPic, gender = Global.user.gender, vipLevel = Global.user.vipLevel };
            if (_link == null || !_link.IsConnect())
            {
                UITopTip.Show(Language.GetText("Common.chackNetWork"));
                return;
            }
            _link.Send(JsonMapper.ToJson(msg));
        }

        /// <summary>What the chat link brings: a world message, a personal one (with "to"), or a tip.</summary>
        private void OnLinkMessage(string json)
        {
            Message msg = JsonMapper.ToObject<Message>(json);
            if (msg.type == 0 && string.IsNullOrEmpty(msg.uid)) return; // a heartbeat ({"type":0}) coming back
            if (msg.type == 1)
            {
                EventCenter.Invoke(LobbyEventNames.GLOBAL_CHAT_RESPONSE_MSG, msg);
                return;
            }
            if (string.IsNullOrEmpty(msg.to))
            {
                AddWorldMsg(msg, msg.type == (int)MessageType.TypeUserTrumpet ? LobbyEventNames.GLOBAL_CHAT_NEW_TRUMPET_MSG : LobbyEventNames.GLOBAL_CHAT_NEW_MSG);
                if (msg.type == (int)MessageType.TypeUserTrumpet) EventCenter.Invoke(RoomBeanEvent.EvtSvrTrumpet, msg);
                return;
            }
            if (msg.uid != Global.user.UidStr && msg.to != Global.user.UidStr) return; // between two other players
            string partner = msg.uid == Global.user.UidStr ? msg.to : msg.uid;
            PersonalChatRecord record = GetPersonalRecord(partner)
                ?? AddPersonalRecord(new ChatLastMessage { uid = partner, name = msg.reserved?.name, sPic = msg.reserved?.sPic, gender = msg.reserved?.gender, vipLevel = msg.reserved?.vipLevel ?? 0 });
            record.AddMsg(msg);
            record.hasNew = partner == msg.uid;
            EventCenter.Invoke(LobbyEventNames.GLOBAL_CHAT_FRIEND_UPDATE);
            EventCenter.Invoke(LobbyEventNames.GLOBAL_CHAT_RED_DOT_UPDATE);
        }

        /// <summary>The chat web socket, opened once and kept open by the heartbeat of its base.</summary>
        private class ChatLink : BraroliaWebSocketBase
        {
            private readonly System.Action<string> _onMessage;
            private readonly UnityEngine.Coroutine _heartbeat;

            public ChatLink(string url, System.Action<string> onMessage)
            {
                _url = url;
                _onMessage = onMessage;
                ConnectSocket();
                _heartbeat = CoroutineProxy.StartWithoutStop(StartHeartbeat(new SocketMsgInfo("{\"type\":0}")));
            }

            protected override void OnReceiveMessage(WebSocket socket, string message)
            {
                heartBeatNoBackCount = 0;
                _onMessage(message);
            }

            public void Send(string json)
            {
                SendSocketMsg(new SocketMsgInfo(json));
            }

            public void Close()
            {
                CoroutineProxy.Stop(_heartbeat);
                DisconnectSocket();
            }
        }
    }
}
