// 房间系统广播data

using DummyWorld;
using UnityEngine;
using LitJson;

namespace Modules_Lobby
{
    /// <summary>
    /// Plain field holder for a magic-emoji broadcast. Apart from type, every value is a string,
    /// including the seat ids and amounts.
    /// </summary>
    public class PlayMagicMessage
    {
        public string gameType;
        public string tid;
        /**
         * 广播类型小于200代表这是一个系统广播,
         * 参考JsonUtil.MSG_TYPE_PHONE_BILLS
         */
        public int type;
        /*** 玩家账号*/
        public string uid;
        /*** 玩家椅子号*/
        public string seatId;
        /*** 收到赠送魔法表情的玩家的账号,多个用';'连接*/
        public string dstUids;
        /*** 收到赠送魔法表情的玩家的椅子号,多个用';'连接*/
        public string seatIds;
        public string magicId;
        public string deltaChips;//默认金额
    }

    /// <summary>
    /// Field holder for a chips-sent broadcast. chips, deltaChips and the flag fields are strings
    /// that readers must parse.
    /// </summary>
    public class SendChipsToDealerData
    {                
        public string chips;
        public string deltaChips;
        public string gameType;
        public string isShieldMsg;
        public string msgType;
        public string name;
        public string option;
        public string seatId;
        public string tid;
        public int type;
        public string uid;
    }
}
