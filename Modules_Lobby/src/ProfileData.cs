/*
 * Holds a player's profile fields. The raw reward string is turned into a RewardDatas object the
 * first time it is requested, and that object is then cached.
 */
namespace Modules_Lobby {
    public class ProfileData {
        public string uid;

        public string avatar;

        public string name;

        public string gender;

        public string birthday;

        public string autograph;

        public string phone;

        public string addr;

        public string postCode;

        public long chips;

        public long gem;

        public long maxProfit;

        public long totalProfit;

        public long exp;

        public string reward;

        public int vipLevel;

        private RewardDatas rewards;

        /// <summary>
        /// Parses reward only on the first call and returns the cached object afterwards, so a
        /// later change to reward is not picked up.
        /// </summary>
        public RewardDatas GetRewardDatas() {
            if(this.rewards == null) {
                this.rewards = new RewardDatas(this.reward);
            }

            return this.rewards;
        }
    }
}
