/*
 * Plain data holders for the lucky-card screens: a player's own exchange record, a task entry, a
 * rank entry and a pair of honor lists. The record type parses its JSON reward string into a
 * GoodsRewardItem on first request and keeps it. It answers delivery-state questions by casting
 * its status byte to GoodsDeliverStatus and passing it to GoodsDeliverInfo.
 */
using System.Collections.Generic;
using LitJson;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using share.lorbelix.proto;
using DummyWorld;

namespace Modules_Lobby
{
    public class LuckyCardMyRecordData
    {
        /// <summary>
        /// JSON text that GetRewardItem parses with LitJson into a GoodsRewardItem.
        /// </summary>
        public string reward;
        public string productId;
        public string productUrl;
        public string productName;
        public long time;
        /// <summary>
        /// Raw delivery state; each query method below casts it to GoodsDeliverStatus before asking
        /// GoodsDeliverInfo.
        /// </summary>
        public byte status;
        public string orderId;

        /// <summary>
        /// Cache filled by GetRewardItem; null until the first call.
        /// </summary>
        private GoodsRewardItem rewardItem;

        /// <summary>
        /// Parses reward only while the cache is null, so changing reward after a successful first
        /// call does not change the returned item.
        /// </summary>
        public GoodsRewardItem GetRewardItem()
        {
            if (this.rewardItem == null)
            {
                this.rewardItem = JsonMapper.ToObject<GoodsRewardItem>(this.reward);
            }

            return this.rewardItem;
        }

        public bool WaitFillInfo()
        {
            return GoodsDeliverInfo.WaitFillInfo((GoodsDeliverStatus)this.status);
        }

        public bool WaitShip()
        {
            return GoodsDeliverInfo.WaitShip((GoodsDeliverStatus)this.status);
        }

        public bool CanLookUp()
        {
            return GoodsDeliverInfo.CanLookUp((GoodsDeliverStatus)this.status);
        }

        public bool IsClose()
        {
            return GoodsDeliverInfo.IsClose((GoodsDeliverStatus)this.status);
        }

        public bool IsHandBack()
        {
            return GoodsDeliverInfo.IsHandBack((GoodsDeliverStatus)this.status);
        }
    }

    public class LuckyCardTaskData
    {
        public string iconUrl;
        public string desc;
        public JumpActionItem action;
    }

    public class LuckyCardRankData
    {
        public int rankNo;
        public string name;
        public string gender;
        public string uid;
        public string pic;
        public long foca;
        public int vipLevel;
    }

    public class LuckyCardHonorData
    {
        public List<LuckyCardRankData> getHonorList;
        public List<LuckyCardRankData> costHonorList;
        public long loadedDataTime;         // 获取数据的时间戳，用来判断是否刷新数据
    }

}
