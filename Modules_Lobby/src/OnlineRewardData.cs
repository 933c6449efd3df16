/*
 * Holds online-reward state parsed from the server; GetRewardDatas builds a new RewardDatas from
 * the reward string on every call.
 */
using DummyWorld;

namespace Modules_Lobby
{
    public class OnlineRewardData
    {
        public long nextTime; // 下一次奖励开始时间
        public int restCount; // 剩余奖励次数
        public int todayMaxCount; // 当天最大领奖次数
        public int todayReceiveCount; // 当天已领取次数
        public string reward; // 奖励道具

        public RewardDatas GetRewardDatas()
        {
            return new RewardDatas(reward);
        }

    }
}
