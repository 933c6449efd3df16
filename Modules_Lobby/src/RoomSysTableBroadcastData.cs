// 房间系统广播收到的有consoleMessage字段的消息

using DummyWorld;
using UnityEngine;

namespace Modules_Lobby
{
    public class RoomSysTableBroadcastData : GameDataBase
    {
        public byte gameApp;          //广播游戏类型
        public uint tid;              //账号id
        public string message;          //消息内容(28005)

        /// <summary>
        /// Reads fields in packet order: the game app through the packet's own accessor, then a
        /// uint tid, then the message string, which RoomBroadcastUtil parses as JSON.
        /// </summary>
        public override void Decode(Packet packet)
        {
            gameApp = packet.GetGameApp();

            tid = packet.ReadUInt();

            message = packet.ReadString();
        }
    }

}
