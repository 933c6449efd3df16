/*
 * Holds the win broadcast messages as plain strings, one per row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
    public class ChargeLotteryRewardBroadcastData
    {
        public List<string> historyList;
    }
}
