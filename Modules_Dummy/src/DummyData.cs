namespace Modules_Dummy
{
    public class DummyAwardPackageData
    {
        public DummyAwardPackageCause awardId;  //奖励包id 参考奖励包id列表
        public int awardScore;  //奖励包分数
    }

    public class DummyPunishPackageData
    {
        public DummyPunishPackageCause punishId;  //惩罚包id 参考惩罚包id列表
        public int punishScore;  //惩罚包分数
    }

    public class DummyPokerRecordData
    {
        public byte card;
        /// <summary>
        /// The status byte holds 0, 1 or 2 as described here.
        /// </summary>
        public byte status; //0-自己不要  1-他人决定不要  2-被管上 (通生化分析为自己不要)  
    }
}
