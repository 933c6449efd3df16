/*
 * Describes one ranking entry read from the server's JSON, with a zero-based rank number. The
 * reward string is parsed into RewardDatas on first use and cached, so later changes to reward are
 * not picked up.
 */
using DummyWorld;


namespace Modules_Lobby
{
    public class RankItemData
    {
        public int rankNo;
        public string uid;
        public string name;
        public long chips;
        public string pic;
        public string gender  ;
        public int vipLevel;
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
