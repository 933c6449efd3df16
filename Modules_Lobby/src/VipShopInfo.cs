/*
 * Plain data holders for the VIP shop: draw prizes and store items, grouped into one shop
 * snapshot, and the result of a single draw. They hold only public fields and no logic, and
 * nothing here checks or fills the values.
 */
using System.Collections.Generic;

namespace Modules_Lobby {
	public class VipLuckyDrawItem
    {
        public int id;                      ///<道具ID
        public int type;                    ///<道具类型
        public string name;                 ///<道具名
        public string img;                  ///<道具图片
        public long count;                  ///<道具数量
    }

    public class VipShopItem
    {
        public int id;                  ///<弹头ID tbl_shop_item的ID（自增不重复）
        public int type;                ///<弹头类型：1-Gift弹头
        public string name;                 ///<弹头名字
        public string img;              ///<弹头图片
        public long count;              ///<弹头数量
        public long price;              ///<弹头价格
        public byte status;                 ///<弹头状态：0未开启，1已开启
    }

    /// <summary>
    /// One snapshot of the shop, holding the player's balances and free draws next to the prize and
    /// store lists.
    /// </summary>
    public class VipShopInfo
    {
        public long curCrystal;             ///<当前水晶
        public long curLuckyStar;           ///<当前幸运星
        public int needLuckyStar;      ///<消耗幸运星数量
        public string rule;                ///<储能炮抽奖规则
        public List<VipLuckyDrawItem> prizes;     ///<转盘的道具
        public List<VipShopItem> store;         ///<储能炮弹头
        public int freeTimes;               ///<免费次数
        public long loadedDataTime;         ///<最后一次加载的数据
    }

    /// <summary>
    /// Result of one draw, which also carries the balances and free draw count as they stand after
    /// it.
    /// </summary>
    public class VipDarwRewardData 
    {
        public int id;
        public string prize;
        public string deliverID;//支付deliverId
        public byte status;                 ///发奖状态：1已发奖，
        public long curLuckyStar;           ///<当前幸运星
        public long curCrystal;             ///<当前水晶
        public int freeTimes;               ///<免费次数
    }

}
