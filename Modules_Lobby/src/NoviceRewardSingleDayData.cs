/*
 * Holds one day of the novice reward schedule as mapped from JSON, and parses its Reward string
 * into RewardDatas on first access, then keeps that result.
 */
using LitJson;

/// <summary>
/// 新手引导单天数据
/// </summary>
namespace  Modules_Lobby{

    public class NoviceRewardSingleDayData
    {
        public int Day;
        public string Reward;
        public int Status;
        public long LeftTime;
        private RewardDatas _rewardData;

        public RewardDatas RewardDatas
        {
            get
            {
                if (_rewardData == null)
                    _rewardData = new RewardDatas(Reward);
                return _rewardData;
            }
        }
    }
}
