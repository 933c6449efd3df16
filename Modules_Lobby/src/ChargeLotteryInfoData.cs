/*
 * Data shapes for the charge lottery info reply and its draw result, which LitJson fills by field
 * name. Each lottery item keeps its reward as JSON text and parses it into a GoodsRewardItem on
 * first use.
 */
using ValleZo;
using Engine;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
    public class ChargeLotteryInfoData
    {
        public int maxPayCount;
        public int todayPayCount;
        public int restOpCount;
        public long currentJackpot;
        public long sendChips;
        public long configId;
        public List<PaymentInfoItem> payments;
        public List<ChargeLotteryItemData> config;
    }

    public class ChargeLotteryItemData
    {
        public int type;
        public int percent;
        public int id;
        public string rewardCommon;
        private GoodsRewardItem rewardItem;
        /// <summary>
        /// Parses rewardCommon only once and keeps the result, so a later change to rewardCommon is
        /// not seen.
        /// </summary>
        public GoodsRewardItem GetRewardItem()
        {
            if(rewardItem == null)
            {
                rewardItem = JsonMapper.ToObject<GoodsRewardItem>(rewardCommon);
            }
            return rewardItem;
        }
    }

    /// <summary>
    /// Result of one draw: the item hit, the jackpot and the draws left.
    /// </summary>
    public class ChargeLotteryRewardData
    {
        public int restOpCount;
        public string deliverId;
        public string orderId;
        public long jackpot;
        public ChargeLotteryItemData currentConfigItem;
    }
}
