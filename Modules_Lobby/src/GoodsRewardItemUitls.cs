/*
 * Reward entries from a JSON list become GoodsRewardItem objects, filtered by what the current
 * lobby settings allow to be shown. In-game props among them can then be converted into the common
 * RewardData shape. GoodsRewardItemUtils.ToGoodsRewardItems deserializes the list with LitJson and
 * drops each item whose ShowLimit returns true; the item methods classify and convert single
 * entries.
 */
using System.Collections.Generic;
using LitJson;
using Modules_Lobby;
using UnityEngine;

namespace Modules_Lobby
{
    public class GoodsRewardItem
    {
      

        /// <summary>
        /// 1=金币,
        /// 2=钻石,
        /// 3=实物(自提),
        /// 4=话费,
        /// 5=实物(寄送),
        /// 6=魔力聊天抵扣券
        /// 7=幸运卡（小喇叭）抵扣券
        ///  8=水晶
        ///  10 = 幸运星
        /// </summary>
        public int typ;
        public long count;
        /// <summary>
        /// cardPin, desc and pic are filled only from JSON; nothing in this class reads them.
        /// </summary>
        public string cardPin;
        public string desc;
        public string pic;
       

        public bool IsGameProp()
        {
            return typ == (int)GoodsRewardType.chips || typ == (int)GoodsRewardType.gem || typ == (int)GoodsRewardType.foca || typ == (int)GoodsRewardType.magic || typ == (int)GoodsRewardType.luckyStar || typ == (int)GoodsRewardType.crystal;
        }

        /// <summary>
        /// Maps each of the six in-game types to its RewardItemType. For any other type, rewardType
        /// keeps the default that RewardData gives it while count is still copied, so callers
        /// should check IsGameProp first.
        /// </summary>
        public RewardData ToCommonRewardData()
        {
            RewardData reward = new RewardData();
            if (typ == (int)GoodsRewardType.chips)
            {
                reward.rewardType = RewardItemType.chips;
            }
            else if (typ == (int)GoodsRewardType.gem)
            {
                reward.rewardType = RewardItemType.gem;
            }
            else if (typ == (int)GoodsRewardType.foca)
            {
                reward.rewardType = RewardItemType.foca;
            }
            else if (typ == (int)GoodsRewardType.magic)
            {
                reward.rewardType = RewardItemType.magicEmoji;
            }
            else if (typ == (int)GoodsRewardType.luckyStar)
            {
                reward.rewardType = RewardItemType.luckyStar;
            }
            else if (typ == (int)GoodsRewardType.crystal)
            {
                reward.rewardType = RewardItemType.crystal;
            }
            reward.count = count;
            return reward;
        }

        /// <summary>
        /// Wraps the single converted entry in a one-element list for code that takes RewardDatas.
        /// </summary>
        public RewardDatas ToCommonRewardDatas()
        {
            RewardDatas rewards = new RewardDatas();

            List<RewardData> datas = new List<RewardData>();

            RewardData reward = ToCommonRewardData();

            datas.Add(reward);

            rewards.rewardList = datas;

            return rewards;
        }


        /// <summary>
        /// Returns true when the item must be hidden: a lucky card when the lucky card feature is
        /// off, and a card, phone card or goods reward when IsLocalPayAndUnReview is false. Every
        /// other type is always shown.
        /// </summary>
        public bool ShowLimit()
        {

            if (typ == (int)GoodsRewardType.foca)
            {
                return !LobbyMgr.Instance.IsShowLuckyCardFunc();
            }
            else if (typ == (int)GoodsRewardType.card || typ == (int)GoodsRewardType.phoneCard || typ == (int)GoodsRewardType.goods)
            {
                return !LobbyMgr.Instance.IsLocalPayAndUnReview();
            }

            return false;
        }
        
    }


    public class GoodsRewardItemUtils
    {
        public static List<GoodsRewardItem> ToGoodsRewardItems(string rewards)
        {
            List<GoodsRewardItem> rName = new List<GoodsRewardItem>();

            // Null, an empty string and the literal text null all give an empty list, so callers
            // never receive null.
            if (!string.IsNullOrEmpty(rewards) && rewards != "null")
            {

                List<GoodsRewardItem> json = JsonMapper.ToObject<List<GoodsRewardItem>>(rewards);
                if (json != null && json.Count > 0)
                {
                    for (int i = 0; i < json.Count; i++)
                    {

                        var tmp = json[i];

                        if (!tmp.ShowLimit())
                        {
                            rName.Add(json[i]);
                        }
                    }
                }
            }

            return rName;
        }
    }
}
