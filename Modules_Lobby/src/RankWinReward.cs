/*
 * Maps the champion-reward reply. WinChipsDay carries the rank, the reward string and the time,
 * and its reward string is parsed into RewardDatas once and cached.
 */
using DummyWorld;

namespace Modules_Lobby
{
    public class RankWinChipsDay
    {
        public int rankNo;
        public string reward;
        public long rewardTime;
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

    public class RankWinReward
    {
        public RankWinChipsDay WinChipsDay;
    }
}
