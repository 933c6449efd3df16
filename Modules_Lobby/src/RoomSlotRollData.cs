/*
 * Holds the classes that LitJson fills from the slotroom/start and slotroom/jackpotHistory
 * responses. The field names must match the JSON keys.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    public class RoomSlotRollData
    {
        /// <summary>
        /// A nested list of sprite names for the rolled symbols.
        /// </summary>
        public List<List<string>> slotPic;
        public int odds;
        public long winChips;
        public long pot;
        public long potReward;
    }

    /// <summary>
    /// Read from the jackpotHistory response; list feeds the winner rows drawn by
    /// HitSlotPotPlayerListItem.
    /// </summary>
    public class RoomSlotJackpotData
    {
        public List<HitSlotPotCardTypeData> potInfo;
        public long pot;
        public long minJackpotBet;
        public long winPercent;
        public List<HitSlotPotPlayerData> list;
    }

    public class HitSlotPotCardTypeData
    {
        public string cardType;
        public long percent;
    }

    public class HitSlotPotPlayerData
    {
        public string uid;
        public long reward;
        /// <summary>
        /// Each character names one card-type sprite, as read by HitSlotPotPlayerListItem.
        /// </summary>
        public string cardType;
        public long time;

        public string pic;
        public string name;
        public string gender;
        public int vipLevel;
    }
}
