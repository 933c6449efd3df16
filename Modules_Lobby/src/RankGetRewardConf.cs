/*
 * Holds one reward tier for a span of rank numbers. It parses its reward string into RewardDatas
 * on the first request and reuses that result afterwards.
 */
using DummyWorld;

namespace Modules_Lobby
{
    public class RankGetRewardConf
    {
		public int startRankNo;
		public int endRankNo;
		public string reward;
        private RewardDatas rewards;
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
