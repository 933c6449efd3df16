/*
 * Holds the bankruptcy grant state that the server returns: how many grants there are, how many
 * were claimed, and the normal and VIP rewards as text. Each reward string is parsed into
 * RewardDatas on first request and then reused on this object.
 */
using ValleZo;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    public class BankruptGrantInfo
    {
        public int totalTimes;
        public int receivedTimes;
        public bool isReceived;
        public string reward;
        public string vipReward;

        private RewardDatas vipRewards;
        private RewardDatas rewards;

        /// <summary>
        /// Parses vipReward only once; a later change to vipReward on this object is not picked up.
        /// </summary>
        public RewardDatas GetVipRewardDatas()
        {
            if(vipRewards == null)
            {
                vipRewards = new RewardDatas(vipReward);
            }

            return vipRewards;
        }

        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(reward);
            }

            return rewards;
        }

    }
}
