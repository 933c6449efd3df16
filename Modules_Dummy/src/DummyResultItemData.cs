/*
 * Holds one player's settlement row for the result screen: seat, profile, rank, score parts, chip
 * change, award and punish lists, leftover hand cards and laid melds.
 */
using System.Collections.Generic;

namespace Modules_Dummy
{
    public class DummyResultItemData
    {
        public uint uid;
        /// <summary>
        /// The result window uses vid 1 to 3 to pick a display slot and skips rows whose vid is 0.
        /// </summary>
        public int vid;
        public int seatId;
        public string pic;
        public int frameId;
        public string gender;
        public string userName;
        public int handCardId;
        public int rank;
        public int score;
        public int plusScore;
        public int settleScore;
        public int minusScore; //惩罚的和
        public int totalAwardScore;
        public int totalPunishScore;
        public long deltaChips;
        public List<DummyAwardPackageData> awardIdList;
        public List<DummyPunishPackageData> punishIdList;
        public int handCardCount;
        public int[] handCards;
        public int dummyCount;
        public List<DummyCardListData> dummys;
        /// <summary>
        /// The result window reads this only from the first row and multiplies it by 1000 to set
        /// the countdown length.
        /// </summary>
        public ushort settleTime;
        public uint vipLevel;
    }
}
