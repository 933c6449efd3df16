/*
 * Plain data classes that LitJson fills from the lucky-charge replies by matching public field
 * names to JSON keys. Three of them keep a reward string and turn it into a GoodsRewardItem list
 * on the first GetRewardItem call, caching the result in rewardItem.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
public class LuckyChargeData
{
    public string name;
    public int lotteryCount;
    public string reward;
    public List<PaymentInfoItem> paymentList;
    public int periods;
    public long remainTime;
    public long startRemainTime;
    public string lotteryRewardUrl;
    public int status;
    public bool isSoldOut;
    public long sellCount;
    public long allCount;

    public List<GoodsRewardItem> rewardItem;
    public List<GoodsRewardItem> GetRewardItem()
    {
        // The string is parsed only once. Later changes to reward are not picked up unless
        // rewardItem is set back to null.
        if(rewardItem == null){
            rewardItem = GoodsRewardItemUtils.ToGoodsRewardItems(reward);
        }

        return rewardItem;
    }
}


public class LuckyChargeRecordData
{
    public int periods;
    public long time;
    /// <summary>
    /// Null when a period has no winners; LuckChargeRecordBriefItem treats null as an empty list.
    /// </summary>
    public List<LuckyChargeWinData> item;
}

public class LuckyChargeWinData
{
    public string uid;
    public string name;
    public string gender;
    public string pic;
    public int vipLevel;
    public string code;
    public string banner;
    public long worth;
    public string currency;
    public string reward;

    public List<GoodsRewardItem> rewardItem;
    public List<GoodsRewardItem> GetRewardItem()
    {
        if(rewardItem == null){
            rewardItem = GoodsRewardItemUtils.ToGoodsRewardItems(reward);
        }

        return rewardItem;
    }

}

public class LuckyChargeMyRecordData{
    public int periodId;
    public long createAt;
    public List<string> codes;
    public string reward;
    public int logStatus;

    /// <summary>
    /// The reward window casts this to GoodsDeliverStatus to decide whether the delivery button
    /// appears and which status the delivery editor receives.
    /// </summary>
    public int DeliverStatus;
    public string deliverId;
    public string orderId;

    public string winCode;


    //优惠券
    public string couponCode;

    public List<GoodsRewardItem> rewardItem;
    public List<GoodsRewardItem> GetRewardItem()
    {
        if(rewardItem == null){
            rewardItem = GoodsRewardItemUtils.ToGoodsRewardItems(reward);
        }
        
        return rewardItem;
    }
}
}
