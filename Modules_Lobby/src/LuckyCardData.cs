/*
 * Holds the shapes that exchange-goods and exchange-record JSON entries are mapped into. A goods
 * item turns its reward string into a GoodsRewardItem only when first asked for it.
 */
using System;
using LitJson;
using DummyWorld;

namespace Modules_Lobby
{
    /// <summary>
    /// 兑换物品数据
    /// </summary>
    [Serializable]
    public class LuckyCardGoodsItemData
    {
        public string               reward;                 //奖励列表
        public int                  dailyLimit;             //每日限购数量
        public long                 foca;                   //兑换价格
        public string               id;                     //商品ID
        public string               imageUrl;               //图片URL--商品图片
        public bool                 isRecommend;            //是否为推荐商品
        public string               name;                   //名称
        public int                  stock;                  //库存量 
        public int                  exchange;               //兑换量
        public string               remark;                 //商品挂注

        public int                  sort;                   //排序  

        public string flag;
        /// <summary>
        /// Cache for GetRewardItem; it stays null until the first call.
        /// </summary>
        private GoodsRewardItem rewardItem;
        /// <summary>
        /// Parses the reward JSON string with JsonMapper on the first call and returns that same
        /// object afterwards, so later changes to reward are not picked up. If the parse result is
        /// null, the check runs the parse again on the next call.
        /// </summary>
        public GoodsRewardItem GetRewardItem()
        {
            if (rewardItem == null)
            {
                rewardItem = JsonMapper.ToObject<GoodsRewardItem>(reward);
            }
            return rewardItem;
        }
    }

    /// <summary>
    ///  Rc兑换记录---全局所有兑换记录
    /// </summary>
     [Serializable]
    public class LuckyCardRecordData
    {
        public string                uid;                    //人物唯一ID
        public string               name;                   //玩家名称 
        public string               head;                   //玩家头像URL 
        public string               gender;                 //玩家性别 
        public int                  vipLevel;               //玩家VIP等级 
        public string               productId;              //兑换商品ID 
        public string               reward;                 //奖励 
        public string               productUrl;             //商品图片URL 
        public string               productName;            //商品名称
        public long                 time;                   //兑换时间
        /// <summary>
        /// LuckyCardInfo.UpdateAllRecords compares this value on the newest entry to tell whether a
        /// reload brought a different latest exchange.
        /// </summary>
        public string orderId;
    }

  



}
