/*
 * Jackpot reply data: the current pot, its percent, and the list of past hit records.
 */
using ValleZo;
using Engine;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
    public class ChargeLotteryJackpotInfoData
    {
        public int jackpotPercent;
        public List<ChargeLotteryJackpotData> logs;
        public long currentJackpot;
    }
}
