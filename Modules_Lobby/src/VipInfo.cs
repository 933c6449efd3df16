/*
 * Holds the client's VIP state in static fields and fills it from HTTP requests posted through the
 * event center. Each request's callback treats a return code of 0 as success and otherwise runs
 * the failure action. The overloads that take a bool first check a cache: a loaded flag, a
 * non-empty list or a same-day timestamp. When the cache holds, they call back at once and send no
 * request. The level list is sorted when loaded and the unclaimed list is rebuilt from it, holding
 * the same objects, so a status change made after a claim shows in both. Extra rewards are queued
 * by VipExtReward and shown one per CheckVipExtReward call.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    public class VipInfo
    {
        /// <summary>
        /// Last VIP detail response; each successful ReqVipInfo replaces the whole object, so a
        /// reference taken earlier from GetMyVipData keeps pointing at the old one.
        /// </summary>
        private static MyVipInfoData myVipInfoData = new MyVipInfoData();
        /// <summary>
        /// Entries of myVipInfoData.list whose status is not 2 and whose level is above 0, in
        /// ascending level order; it holds the same instances, not copies.
        /// </summary>
        private static List<VipLevelPrivilegeData> unreceivedPrivileges = new List<VipLevelPrivilegeData>();//未领取的等级
        /// <summary>
        /// An empty list counts as not loaded, so VipLuckyPkgList(false, ...) sends a request every
        /// time while the list stays empty.
        /// </summary>
        private static List<VipLuckyPkgData> vipLuckyPkgs = new List<VipLuckyPkgData>();
        /// <summary>
        /// Wheel and store configuration; its loadedDataTime is stamped on each successful load and
        /// decides whether the non-forced request can reuse it today.
        /// </summary>
        private static VipShopInfo vipShopInfo = new VipShopInfo();

        /// <summary>
        /// First-in, first-out queue of pending extra-reward payloads, filled by VipExtReward and
        /// drained one entry per CheckVipExtReward call.
        /// </summary>
        private static List<JsonData> vipExtReward = new List<JsonData>(); 

        /// <summary>最小VIP等级数</summary>
        public const int MIN_VIP_LEVEL = 1;

        /// <summary>最大VIP等级数</summary>
        public const int MAX_VIP_LEVEL = 30;

        /// <summary>
        /// 请求VIP详情
        /// </summary>
        public static void ReqVipInfo(bool isForceReq, Action succeCallback = null, Action failCallback = null)
        {
            // Without force, a loaded detail answers from cache; isLoadedData turns true only
            // after a response that carried a list, so a response without one is requested again
            // next time.
            if (!isForceReq)
            {
                if (myVipInfoData != null && myVipInfoData.isLoadedData)
                {
                    // On a cache hit the success action runs synchronously, before this method
                    // returns; on the request path it runs later, from the response callback.
                    succeCallback?.Invoke();
                    return;
                }
            }
            ReqVipInfo(succeCallback, failCallback);
        }
        public static void ReqVipInfo(Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "vip/info";
            WWWForm param = new WWWForm();
            reqData.wwwForm = param;
            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                if (retCode == 0)
                {
                    // The info object is turned back into text and mapped onto a new
                    // MyVipInfoData, which replaces the previous instance even when the mapped
                    // list is null.
                    myVipInfoData = JsonMapper.ToObject<MyVipInfoData>(DummyWorld.StringUtils.ToString(jsonData["info"]));
                    if(myVipInfoData != null && myVipInfoData.list != null)
                    {
                       // Ascending level order is needed by GetMaxLevelPrivilege, which takes the
                       // last element, and keeps the unclaimed list built next in level order.
                       myVipInfoData.list.Sort((data1, data2) => { return data1.level.CompareTo(data2.level); });
                       myVipInfoData.isLoadedData = true;
                    }
                    // Rebuilt after every successful load; if the response had no list, the
                    // unclaimed list becomes empty.
                    SetUnreceivedPrivileges();
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            // The request goes out through the HttpPost event and nothing here waits for it, so
            // callers must continue in the callbacks.
            DummyWorld.EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// 领取VIP等级奖励
        /// </summary>
        public static void VipReceiveLevelReward(int level, Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "vip/receiveLevelReward";
            WWWForm param = new WWWForm();
            param.AddField("level", level);
            reqData.wwwForm = param;
            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                if (retCode == 0)
                {
                    RewardDatas datas = new RewardDatas(DummyWorld.StringUtils.ToString(jsonData["info"]["reward"]));
                    ChipsAnimData chipsAnim = null;
                    if (datas.Chips > 0)
                    {
                        // The coin counter runs from the current balance minus the reward up to
                        // the current balance; with 5000 chips and a 1200 reward it goes from 3800
                        // to 5000, flying to the VIP window's chips icon.
                        chipsAnim = new ChipsAnimData()                       
                        {
                            openWindow = "Modules_Lobby/VipModule/VipPrefab/UIVip",
                            moveTargetPos = UISingletonWindow<UIVip>.Instance.ChipsIconNodePos,
                            isShow = true,
                            startChips = Global.user.chips - datas.Chips,
                            endChips = Global.user.chips
                        };
                    }
                    UIReward.Show(datas, chipsAnim);
                    // The level and status from the response are written into the cached entry, so
                    // the UI reflects the claim without reloading the whole VIP detail.
                    UpdateLevelPrivilegeStatus(DummyWorld.StringUtils.ToInt(jsonData["info"]["level"]), (byte)DummyWorld.StringUtils.ToInt(jsonData["info"]["status"]));
                    succeCallback?.Invoke();
                }
                else
                {
                    // The tip text key is built from the return code, so each server error code
                    // can carry its own message.
                    ErrorCodeUtils.ShowErrorCodeTips(retCode, DummyWorld.Language.GetText($"Vip.levelGiftGetFailTips_{retCode}"));
                    failCallback?.Invoke();
                }
            };
            DummyWorld.EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// vip 幸运礼包列表
        /// </summary>
        public static void VipLuckyPkgList(bool isForceReq, Action succeCallback = null, Action failCallback = null)
        {
            if (!isForceReq)
            {
                // Without force, any non-empty cached pack list is returned at once; the list has
                // no timestamp, so it stays until a forced request or ClearAllData.
                if (vipLuckyPkgs != null && vipLuckyPkgs.Count > 0)
                {
                    succeCallback?.Invoke();
                    return;
                }
            }
            VipLuckyPkgList(succeCallback, failCallback);
        }
        public static void VipLuckyPkgList(Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "vip/luckyPkgList";
            WWWForm param = new WWWForm();
            reqData.wwwForm = param;
            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                if (retCode == 0)
                {
                    vipLuckyPkgs = JsonMapper.ToObject<List<VipLuckyPkgData>>(DummyWorld.StringUtils.ToString(jsonData["info"]["list"]));
                    // Listeners are told to re-check the gift tab after the list is replaced,
                    // before the caller's success action runs.
                    DummyWorld.EventCenter.Invoke(LobbyEventNames.EVT_CHECK_VIP_GIFT_TAB, null);
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            DummyWorld.EventCenter.Invoke(EventNames.HttpPost, reqData);
        }


        /// <summary>
        /// 请求商店详情
        /// </summary>
        public static void ReqVipShopInfo(bool isForceReq, Action succeCallback = null, Action failCallback = null)
        {
            if (!isForceReq)
            {
                // Without force, shop data loaded earlier the same day is reused; on a new day a
                // fresh request is sent.
                if (vipShopInfo != null && DummyWorld.DateTimeUtils.IsToday(vipShopInfo.loadedDataTime))
                {
                    succeCallback?.Invoke();
                    return;
                }
            }
            ReqVipShopInfo(succeCallback, failCallback);
        }
        public static void ReqVipShopInfo(Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "vip/drawingConfig";
            WWWForm param = new WWWForm();
            reqData.wwwForm = param;
            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                if (retCode == 0)
                {
                    vipShopInfo = JsonMapper.ToObject<VipShopInfo>(DummyWorld.StringUtils.ToString(jsonData["info"]));
                    if (vipShopInfo != null)
                    {
                        // Stamped with the client's current time when the response is handled; the
                        // same-day check in the overload above compares this value.
                        vipShopInfo.loadedDataTime = DummyWorld.DateTimeUtils.GetTimeStamp();
                    }
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            DummyWorld.EventCenter.Invoke(EventNames.HttpPost, reqData);
        }


        /// <summary>
        /// 抽奖
        /// </summary>
        public static void VipDraw(Action<VipDarwRewardData> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "vip/draw";
            WWWForm param = new WWWForm();
            reqData.wwwForm = param;
            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                if (retCode == 0)
                {
                    // Only parses the result and hands it to the caller; the cached shop info is
                    // not updated here, so the caller copies balances such as stars and free spins
                    // itself.
                    VipDarwRewardData rewardData = JsonMapper.ToObject<VipDarwRewardData>(DummyWorld.StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(rewardData);
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode, DummyWorld.Language.GetText($"Vip.turntableFailTips_{retCode}"));
                    failCallback?.Invoke();
                }
            };
            DummyWorld.EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// 兑换商品
        /// </summary>
        public static void VipExchangeGoods(int id, Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "vip/redeem";
            WWWForm param = new WWWForm();
            param.AddField("id", id);
            reqData.wwwForm = param;
            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                if (retCode == 0)
                {
                    VipDarwRewardData rewardData = JsonMapper.ToObject<VipDarwRewardData>(DummyWorld.StringUtils.ToString(jsonData["info"]));
                  
                    // Only the crystal balance is copied into the cache before the refresh event,
                    // so listeners such as the shop panel read the new value when they redraw.
                    vipShopInfo.curCrystal = rewardData.curCrystal;
                    ShowShopRward(rewardData);
                    DummyWorld.EventCenter.Invoke(LobbyEventNames.EVT_REFRESH_VIP_SHOP_BASE_INFO,null);
                    succeCallback?.Invoke();
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode, $"Vip.exchangeGoodsFail_{retCode}");
                    failCallback?.Invoke();
                }
            };
            DummyWorld.EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// 更新等级奖励领取状态
        /// </summary>
        private static void UpdateLevelPrivilegeStatus(int level,byte status)
        {
            // If no entry has this level, the lookup returns a new detached object, and writing
            // the status to it changes nothing shared.
            VipLevelPrivilegeData data = GetVipPrivilegeByLevel(level);
            data.status = status;
            // Status 2 means claimed; only claimed levels leave the unclaimed list, and other
            // statuses leave it as it is.
            if(status == 2) //已领
            {
                int index = GetUnReceiveIndex(level);
                unreceivedPrivileges.RemoveAt(index);
            }
        }

        /// <summary>
        /// 获取特定vip等级特权信息
        /// </summary>
        public static VipLevelPrivilegeData GetVipPrivilegeByLevel(int level)
        {
            if (myVipInfoData != null && myVipInfoData.list != null)
            {
                for (int i = 0; i < myVipInfoData.list.Count; i++)
                {
                    if (myVipInfoData.list[i].level == level)
                    {
                        return myVipInfoData.list[i];
                    }
                }
            }
            // No match yields a new empty object instead of null, so callers can read fields
            // without a null check, but changes made to it are not kept.
            return new VipLevelPrivilegeData();
        }

        /// <summary>
        /// 获取等级最高特权信息
        /// </summary>
        public static VipLevelPrivilegeData GetMaxLevelPrivilege()
        {
            // Because ReqVipInfo sorts the list by ascending level, the last element is the
            // highest level; with no data an empty object is returned.
            List<VipLevelPrivilegeData> list = GetAllVipLevelPrivilege();
            if (list.Count > 0)
            {
                return list[list.Count - 1];
            }
            return new VipLevelPrivilegeData();
        }

        /// <summary>
        /// 获取我的Vip相关数据
        /// </summary>
        public static MyVipInfoData GetMyVipData()
        {
            if (myVipInfoData != null)
            {
                return myVipInfoData;
            }
            // A null cache is replaced by a new object so callers always get one; that object has
            // isLoadedData false.
            return myVipInfoData = new MyVipInfoData();
        }

        /// <summary>
        /// 获取所有Vip等级特权列表
        /// </summary>
        public static List<VipLevelPrivilegeData> GetAllVipLevelPrivilege()
        {
            if (myVipInfoData != null && myVipInfoData.list != null)
            {
                return myVipInfoData.list;
            }
            // When nothing is loaded, each call returns a new empty list, and adding to it does
            // not touch the cache.
            return new List<VipLevelPrivilegeData>();
        }

        /// <summary>
        /// 获取可领取的索引
        /// </summary>
        public static int GetCanReceiveIndex()
        {
            // Returns a position in the unclaimed list, not a level: the first entry with status 1
            // (claimable). Since that list is in ascending level order, this is the lowest
            // claimable level; -1 when there is none.
            for (int i = 0; i < unreceivedPrivileges.Count; i++)
            {
                if (unreceivedPrivileges[i].status == 1)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Position of the given level in the unclaimed list; returns 0, not -1, when the level is
        /// absent.
        /// </summary>
        public static int GetUnReceiveIndex(int level)
        {
            for (int i = 0; i < unreceivedPrivileges.Count; ++i)
            {
                if (unreceivedPrivileges[i].level == level)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取未领取的特权信息列表
        /// </summary>
        public static List<VipLevelPrivilegeData> GetUnReceivePrivilegeList()
        {
            if (unreceivedPrivileges != null)
            {
                return unreceivedPrivileges;
            }
            return unreceivedPrivileges = new List<VipLevelPrivilegeData>();
        }

        /// <summary>
        /// 设置未领取的特权信息列表
        /// </summary>
        private static void SetUnreceivedPrivileges()
        {

            List<VipLevelPrivilegeData> list = GetAllVipLevelPrivilege();
            // A new list is assigned instead of clearing the old one, so lists handed out earlier
            // by GetUnReceivePrivilegeList keep their previous contents.
            unreceivedPrivileges = new List<VipLevelPrivilegeData>();
            for (int i = 0; i < list.Count; i++)
            {
                VipLevelPrivilegeData data = list[i];
                // Keeps status 0 (not yet claimable) and status 1 (claimable), and drops entries
                // whose level is 0 or below.
                if (data.status != 2 && data.level>0)
                {
                    unreceivedPrivileges.Add(data);
                }
            }
        }

        /// <summary>
        /// 获取商店详情
        /// </summary>
        public static VipShopInfo GetVipShopInfo()
        {
            if (vipShopInfo != null)
            {
                return vipShopInfo;
            }
            return vipShopInfo = new VipShopInfo();
        }

        public static List<VipLuckyDrawItem> GetLuckyDrawList()
        {
            // The cached prize list itself is returned, so the wheel slots and
            // GetLuckyDrawItemIndex both follow its order.
            if (vipShopInfo != null && vipShopInfo.prizes != null)
            {
                return vipShopInfo.prizes;
            }
            return new List<VipLuckyDrawItem>();
        }

        /// <summary>
        /// Maps a drawn prize id to its wheel slot by linear search; returns -1 when the id is not
        /// in the current prize list, for example before shop info has loaded.
        /// </summary>
        public static int GetLuckyDrawItemIndex(int drawId)
        {
            List<VipLuckyDrawItem> list = GetLuckyDrawList();
            for(int i=0;i< list.Count; ++i)
            {
                if (list[i].id == drawId)
                {
                    return i;
                }
            }
            return -1;
        }

        public static List<VipShopItem> GetShopGoodsList()
        {
            if (vipShopInfo != null && vipShopInfo.store!=null)
            {
                return vipShopInfo.store;
            }
            return new List<VipShopItem>();
        }

        public static void ShowShopRward(VipDarwRewardData reward)
        {
            // The prize field is JSON text for a goods item; game props go through the common
            // reward popup, and any other item opens the goods delivery window.
            GoodsRewardItem goodsReward = JsonMapper.ToObject<GoodsRewardItem>(reward.prize);
            if(goodsReward.IsGameProp())
            {
                RewardDatas rewardDatas = goodsReward.ToCommonRewardDatas();
                ChipsAnimData chipsAnim = null;
                if (rewardDatas.Chips > 0)
                {
                    chipsAnim = new ChipsAnimData()
                    {
                        openWindow = "Modules_Lobby/VipModule/VipPrefab/UIVipReward",
                        moveTargetPos = UISingletonWindow<UIVip>.Instance.ChipsIconNodePos,
                        isShow = true,
                        startChips = Global.user.chips - rewardDatas.Chips,
                        endChips = Global.user.chips
                    };
                }
                UIReward.Show(rewardDatas, chipsAnim);
            }
            else
            {
                UIGoodsDeliverData goodsDeliverData = new UIGoodsDeliverData();
                goodsDeliverData.reward = goodsReward;
                // Delivery id and status come from the draw or redeem response; newGet marks the
                // item as just obtained, and the source is recorded as vipDraw for every caller of
                // this method, the exchange included.
                goodsDeliverData.deliverId = reward.deliverID;
                goodsDeliverData.status = (GoodsDeliverStatus)reward.status;
                goodsDeliverData.newGet = true;
                goodsDeliverData.orderSrc = GoodsDeliverOrderSrc.vipDraw;
                GoodsDeliverInfo.GetGoodsRewardOpenWindow(goodsDeliverData);              
            }
        }

        /// <summary>
        /// 去充值
        /// </summary>
        public static void GoToCharge()
        {
            // The VIP window is closed first; the jump then goes to the gift pack centre when the
            // lobby reports it open, and to the store otherwise.
            UISingletonWindow<UIVip>.Instance.Close();
            if (LobbyMgr.Instance.IsGiftCenterOpen())
            {
                JumpToActionMgr.JumpTo(JumpToActionType.GitPkgCenter);
            }
            else
            {
                JumpToActionMgr.JumpTo(JumpToActionType.Store);
            }
        }

        public static List<VipLuckyPkgData> GetVipPkgList()
        {
            if (vipLuckyPkgs != null)
            {
                return vipLuckyPkgs;
            }
            return vipLuckyPkgs = new List<VipLuckyPkgData>();
        }
        
        /// <summary>
        /// Scans from the end and returns the last pack index with status 1; returns -1 when
        /// nothing matches or the list is empty.
        /// </summary>
        public static int GetUnLockPackIndex()
        {
            for(int i= vipLuckyPkgs.Count-1; i>=0; i--)
            {
                if (vipLuckyPkgs[i].status == 1)
                {
                    return i;
                }
            }
            return -1;
        }

        public static void VipExtReward(JsonData jsonData)
        {
            // Only queues the payload; nothing is shown until CheckVipExtReward runs.
            vipExtReward.Add(jsonData);
        }

        public static void CheckVipExtReward(bool moveChips)
        {
            // Handles one queued entry per call, oldest first; the entry is removed before
            // processing, so it is not retried later.
            if (vipExtReward.Count>0)
            {
                JsonData jsonData = vipExtReward[0];
                vipExtReward.RemoveAt(0);

                string reward = DummyWorld.StringUtils.ToString(jsonData["reward"]);
                // The reward part and the level part are handled independently, so an entry may
                // carry only one of them.
                if (!string.IsNullOrEmpty(reward))
                {
                    RewardDatas reward1 = new RewardDatas(reward);
                    ChipsAnimData chipsAnim = null;
                    // Coins fly only when the caller asks for it and chips were awarded; the
                    // target is the payment window's chips icon if it is open, else the VIP
                    // window's icon if that is open, else the lobby's icon.
                    if (moveChips && reward1.Chips > 0)
                    {
                        Vector3 moveTargetPos = UISingletonWindow<UILobby>.Instance.ChipsIconNodePos;
                        if (UISingletonWindow<UIPayment>.Instance.IsOpened)
                        {
                            moveTargetPos = UISingletonWindow<UIPayment>.Instance.ChipsIconNodePos;
                        }
                        else if (UISingletonWindow<UIVip>.Instance.IsOpened)
                        {
                            moveTargetPos = UISingletonWindow<UIVip>.Instance.ChipsIconNodePos;
                        }

                        chipsAnim = new ChipsAnimData()
                        {
                            openWindow = "Modules_Lobby/VipModule/VipPrefab/UIVipReward",
                            moveTargetPos = moveTargetPos,//游戏中奖励飞金币
                            isShow = true,
                            startChips = Global.user.chips - reward1.Chips,
                            endChips = Global.user.chips
                        };
                    }

                    UIVipReward.Show(reward1, chipsAnim);
                }

                if (!string.IsNullOrEmpty(DummyWorld.StringUtils.ToString(jsonData["level"])))
                {
                    int level = DummyWorld.StringUtils.ToInt(jsonData["level"]);
                    int _lastVipLevel = Global.user.vipLevel;
                    // The level-up window opens only when the level rises, and it receives the
                    // previous level; the new level is stored in every case, so a lower level is
                    // applied too, followed by the change event.
                    if (level > Global.user.vipLevel)
                    {
                        Global.user.vipLevel = level;
                        UISingletonWindow<UIVipLevelUp>.Instance.Open(_lastVipLevel);
                    }
                    Global.user.vipLevel = level;
                    DummyWorld.EventCenter.Invoke(LobbyEventNames.EVT_USER_VIP_LEVEL_CHANGE, null);
                }
            }
        }

        public static void ClearAllData()
        {
            // Each cache gets a new object, so non-forced detail and pack requests go to the
            // server again (isLoadedData is false and the pack list is empty); pending extra
            // rewards are dropped.
            myVipInfoData = new MyVipInfoData();
            unreceivedPrivileges = new List<VipLevelPrivilegeData>();
            vipLuckyPkgs = new List<VipLuckyPkgData>();
            vipShopInfo = new VipShopInfo();
            vipExtReward = new List<JsonData>();
        }
    }

    /// <summary>
    /// VIP 
    /// </summary>
    public class MyVipInfoData
    {
        public int curLevel;
        public long remainPrice;
        public long curPoints;
        public long totalPoints;
        /// <summary>
        /// Per-level entries, sorted by ascending level after each load.
        /// </summary>
        public List<VipLevelPrivilegeData> list;
        public string currency;
        /// <summary>
        /// ReqVipInfo sets this to true after sorting a non-null list, and the non-forced request
        /// uses it as the loaded flag.
        /// </summary>
        public bool isLoadedData = false;
    }
    
    /// <summary>
    /// 每个等级的特权信息
    /// </summary>
    public class VipLevelPrivilegeData
    {
        /// <summary>
        /// 等级
        /// </summary>
        public int level;

        /// <summary>
        /// 升级差距
        /// </summary>
        public long remain;

        /// <summary>
        /// 币种
        /// </summary>
        public string currency;

        /// <summary>
        /// VIP特权列表数据
        /// </summary>
        public List<VipPrivilegeData> rights;

        /// <summary>
        /// 领取状态 0:不可领取 1:可领取 2：已领取
        /// </summary>
        public byte status;

        /// <summary>
        /// 奖励数据
        /// </summary>
        public string reward;
        /// <summary>
        /// Parsed from reward on first use and then cached, so later changes to reward are not
        /// reflected.
        /// </summary>
        private RewardDatas rewards;
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(reward);
            }
            return rewards;
        }
    }

    /// <summary>
    /// VIP特权信息
    /// </summary>
    public class VipPrivilegeData
    {
        /// <summary>
        /// 图片路径
        /// </summary>
        public string icon;

        /// <summary>
        /// 特权描述
        /// </summary>
        public string desc;

        /// <summary>
        /// 是否启用 0：未启用 1：启用
        /// </summary>
        public byte status;
    }

    /// <summary>
    /// vip 礼包数据
    /// </summary>
    public class VipLuckyPkgData
    {

        /// <summary>
        /// vip等级
        /// </summary>
        public int level;

        /// <summary>
        /// 名称
        /// </summary>
        public string name;

        /// <summary>
        /// 价格
        /// </summary>
        public int price;

        /// <summary>
        /// 币种
        /// </summary>
        public string currency;

        /// <summary>
        /// 面值
        /// </summary>
        public long worth;

        /// <summary>
        /// 礼包列表
        /// </summary>
        public string reward;

        /// <summary>
        /// 状态
        /// </summary>
        public byte status;

        /// <summary>
        /// 支付渠道列表
        /// </summary>
        public List<PaymentInfoItem> paymentList;

        /// <summary>
        /// Parsed from reward on first use and then cached, so later changes to reward are not
        /// reflected.
        /// </summary>
        private RewardDatas rewards;
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(reward);
            }
            return rewards;
        }
    }
}
