// 房间用户广播收到的有聊天内容的消息

using DummyWorld;
using UnityEngine;

namespace Modules_Lobby
{
    public class RoomUserTableBroadcastData : GameDataBase
    {
        public string message;          //消息内容(28005)

        /// <summary>
        /// The single string is JSON text that is later mapped into RoomChatMessage.
        /// </summary>
        public override void Decode(Packet packet)
        {
            message = packet.ReadString();
        }
    }

}
