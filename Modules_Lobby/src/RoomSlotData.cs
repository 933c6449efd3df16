/*
 * Holds the slot room settings read from the slotroom/info response.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    /// <summary>
    /// LitJson fills these public fields by matching their names to the JSON keys.
    /// </summary>
    public class RoomSlotData
    {
        public List<long> betLv;
        public long maxJackpotWin;
        public long pot;
        public long minJackpotBet;
    }
}
