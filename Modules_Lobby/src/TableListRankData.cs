/*
 * Holds one user's rank entry parsed from getUserRank: profile fields, rank, integral and
 * restTime.
 */
using UnityEngine;
using LitJson;

namespace Modules_Lobby
{
    public class TableListRankData
    {
        public string name;
        public int vip;
        public string gender;
        public string uid;
        public string sPic;
        public int rank;
        public long integral;
        public long restTime;
    }
}
