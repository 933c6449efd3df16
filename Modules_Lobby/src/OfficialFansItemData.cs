/*
 * Holds one fan-activity entry mapped from the server JSON. GetRewardDatas parses the reward
 * string on its first call and returns that same RewardDatas after that.
 */
namespace Modules_Lobby
{
    public class OfficialFansItemData
    {
        public int type;
        public JumpActionItem action;
        public string img;
        public string name;
        public string button;
        public string reward;
        public int status;
        RewardDatas rewards;                // 奖励内容

        /// <summary>
        /// 获取奖励数据
        /// </summary>
        /// <returns></returns>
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
