/*
 * Client-side calls for the chip-donation feature: each static method builds a form, attaches a
 * callback that parses the reply's info node with LitJson on return code 0, and hands the request
 * to EventCenter under an event name instead of sending it itself. Results reach callers only
 * through the success and fail delegates, so nothing here returns data directly. The shared static
 * state is the sent and received record totals, which RequestRecordList fills, and the cached
 * TradeConfig, which GetTradeConfig reads and ClearAllData resets. Several failure paths turn the
 * return code into a localized top tip before calling the fail delegate. The plain classes at the
 * end are the shapes the replies are mapped onto.
 */
using ValleZo;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
    public class DonateInfo
    {
        /// <summary>
        /// Total count of type 1 records from the latest successful RequestRecordList reply for
        /// that type; it keeps its last value when a request fails.
        /// </summary>
        public static int sendTotalCount;
        /// <summary>
        /// Same as sendTotalCount, but for type 2 records.
        /// </summary>
        public static int getTotalCount;
        /// <summary>
        /// Sent as pageCount with every record list request, so each page asks for 10 records.
        /// </summary>
        const int RecordPerPage = 10;
        public enum DonateRecordStatus
        {
            UnGet = 0,
            Geted = 1,
            OutOfDate = 2
        }

        /// <summary>
        /// Fetches suggested donation targets with an empty form; the list under info.list is
        /// turned back into a string and mapped into DonateUserInfo objects. A non-zero return code
        /// calls only the fail delegate, with no tip shown.
        /// </summary>
        public static void RequseRecommendUsers(Action<List<DonateUserInfo>> successCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "trade/recommend_user";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;

            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    List<DonateUserInfo> infoList = JsonMapper.ToObject<List<DonateUserInfo>>(StringUtils.ToString(jsonData["info"]["list"], ""));

                    successCallback?.Invoke(infoList);
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Looks up one player by the target string and maps info into a single DonateUserInfo.
        /// </summary>
        public static void RequestSearchPlayer(string target, Action<DonateUserInfo> successCallback, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "trade/user_search";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("target", target);
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    DonateUserInfo info = JsonMapper.ToObject<DonateUserInfo>(StringUtils.ToString(jsonData["info"], ""));
                    successCallback?.Invoke(info);
                }
                else
                {
                    // Tip text is chosen in three steps: a search-specific key for the code, then
                    // the shared key for the code, then a fixed search message. For retCode 7 it
                    // tries Donate.searchFailTips_7, then Common.retCodeTpis_7, and shows the
                    // Donate.searchFailTips_100014 text if both come back empty.
                    string tips = Language.GetText("Donate.searchFailTips_" + retCode, true);
                    if (string.IsNullOrEmpty(tips))
                    {
                        tips = Language.GetText("Common.retCodeTpis_" + retCode, true);
                    }

                    if (string.IsNullOrEmpty(tips))
                        UITopTip.Show(Language.GetText("Donate.searchFailTips_100014", true));
                    else
                        UITopTip.Show(tips);

                    // The fail delegate runs after the tip is shown, and it gets no return code.
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Fetches the older split config with system and per-user limits; a failure is only
        /// logged, and the caller hears nothing because there is no fail delegate.
        /// </summary>
        public static void RequestDonateConfig(Action<DonateConfig> successCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "trade/config_get";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    DonateConfig configInfo = JsonMapper.ToObject<DonateConfig>(StringUtils.ToString(jsonData["info"], ""));
                    successCallback?.Invoke(configInfo);
                }
                else
                {
                    CDebug.Log(DebugType.System, "Request donate config failed! retCode:" + retCode);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public static void SetDonateConfig(int type, long value, Action successCallback, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "trade/config_update";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("type", type);
            // WWWForm.AddField takes an int or a string, so the long value is sent as its decimal
            // text; the amount fields below are sent the same way.
            wwwForm.AddField("val", value + "");
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    successCallback?.Invoke();
                }
                else
                {
                    CDebug.Log(DebugType.System, "Set donate config failed! retCode:" + retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Transfers chips to the target and, on failure, shows a tip before passing the return
        /// code to the fail delegate; ReqDonateToUser posts the same fields to transferV2 and
        /// leaves all messaging to the caller.
        /// </summary>
        public static void DonateToUser(string target, long chip, Action successCallback, Action<int> failCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "trade/transfer";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("target", target);
            wwwForm.AddField("amount", chip + "");
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    successCallback?.Invoke();
                }
                else
                {
                    // Same three-step tip lookup as the search, with Donate.GiveFail as the last
                    // fallback.
                    string tips = Language.GetText("Donate.transferFailTips_" + retCode, true);
                    if (string.IsNullOrEmpty(tips))
                    {
                        tips = Language.GetText("Common.retCodeTpis_" + retCode, true);
                    }

                    if (string.IsNullOrEmpty(tips))
                        UITopTip.Show(Language.GetText("Donate.GiveFail", true));
                    else
                        UITopTip.Show(tips);

                    failCallback?.Invoke(retCode);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Loads one page of donation records; type 1 and type 2 also refresh sendTotalCount and
        /// getTotalCount from info.total, while any other type only returns the list.
        /// </summary>
        public static void RequestRecordList(int type, int page, Action<int, List<DonateRecord>> successCallback, Action failCallback)
        {
            // The cancel event names the same URL and the type string that becomes reqData.flag
            // below, so it is aimed at an earlier record list request of this same type before the
            // new one goes out.
            EventCenter.Invoke("EventNames.CancelHttpRequest", new HTTPCancelData("trade/record_list", type.ToString()));
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "trade/record_list";
            reqData.flag = type.ToString();
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("pageCount", RecordPerPage);
            wwwForm.AddField("page", page);
            wwwForm.AddField("type", type);
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    if (type == 1)
                    {
                        //主动赠送
                        sendTotalCount = jsonData["info"]["total"].ToInt();
                    }
                    else if (type == 2)
                    {
                        //被赠送
                        getTotalCount = jsonData["info"]["total"].ToInt();
                    }

                    List<DonateRecord> recordList = JsonMapper.ToObject<List<DonateRecord>>(StringUtils.ToString(jsonData["info"]["list"], ""));
                    // The page number is passed back with the list so the caller can tell which
                    // page the records belong to.
                    successCallback?.Invoke(page, recordList);
                }
                else
                {
                    failCallback?.Invoke();
                    CDebug.Log(DebugType.System, "RequestRecordList failed! retCode:" + retCode);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Fetches the per-date sent and received sums from info.list; its failure log reuses the
        /// RequestRecordList text.
        /// </summary>
        public static void RequestRecordSum(Action<List<DonateRecordSum>> successCallback, Action failCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "trade/statistic_list";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    List<DonateRecordSum> recordList = JsonMapper.ToObject<List<DonateRecordSum>>(StringUtils.ToString(jsonData["info"]["list"], ""));
                    successCallback?.Invoke(recordList);
                }
                else
                {
                    failCallback?.Invoke();
                    CDebug.Log(DebugType.System, "RequestRecordList failed! retCode:" + retCode);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Claims a received donation record by id. On success the caller's delegate runs first,
        /// then a chips reward built from info.chips is displayed; on failure a tip is shown only
        /// when one of the two keys has text, and no delegate is called.
        /// </summary>
        public static void RequestReceiveChip(int id, Action successCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "trade/receive";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("id", id);
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    successCallback?.Invoke();

                    CommonReward rewardInfo = new CommonReward();
                    rewardInfo.count = jsonData["info"]["chips"].ToLong();
                    RewardData rewardData = new RewardData(rewardInfo, RewardItemType.chips.ToString());
                    RewardDatas datas = new RewardDatas();
                    datas.rewardList.Add(rewardData);
                    var rewardChips = datas.Chips;

                    // Zero or negative chips get the plain reward popup with no animation.
                    if (rewardChips <= 0)
                    {
                        UIReward.Show(datas);
                    }
                    else
                    {
                        // The fly-in animation needs the open donate window's chip icon as its
                        // target, so the plain popup is used when that window is closed.
                        if (!UISingletonWindow<UIDonate>.Instance.IsOpened)
                        {
                            UIReward.Show(datas);
                            return;
                        }
                        // The count animates from the balance minus the reward up to
                        // Global.user.chips, which assumes the balance already includes the
                        // claimed chips: with 5000 held and 1200 received, it runs from 3800 to
                        // 5000.
                        ChipsAnimData chipsAnimData = new ChipsAnimData()
                        {
                            openWindow = "Modules_Lobby/DonateModule/DonatePrefab/UIDonate",
                            moveTargetPos = UISingletonWindow<UIDonate>.Instance.ChipsIconNode.position,
                            isShow = true,
                            startChips = Global.user.chips - rewardChips,
                            endChips = Global.user.chips
                        };
                        UIReward.Show(datas, chipsAnimData);
                    }
                }
                else
                {
                    string desc = Language.GetText("Donate.receiveFailTips_" + retCode, true);
                    if (string.IsNullOrEmpty(desc))
                    {
                        desc = Language.GetText("Common.retCodeTpis_" + retCode, true);
                    }
                    if (!string.IsNullOrEmpty(desc))
                        UITopTip.Show(desc);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Cached V2 trade config; it starts as an empty instance, so GetTradeConfig returns a
        /// non-null object before any reply arrives.
        /// </summary>
        public static TradeConfig tradeConfig = new TradeConfig();
        /// <summary>
        /// Compared with the info text of each config reply; while it holds text, ReqDonateConfig
        /// calls back at once and ignores a reply equal to it.
        /// </summary>
        public static string tradeConfigStr = string.Empty;
        /// <summary>
        /// Fetches the V2 trade config into tradeConfig. When tradeConfigStr is not empty, the
        /// success delegate runs immediately and the request is still sent, so the delegate can run
        /// a second time when a differing reply arrives.
        /// </summary>
        public static void ReqDonateConfig(Action successCallback = null, Action failCallback = null)
        {
            if (!string.IsNullOrEmpty(tradeConfigStr))
            {
                successCallback.Invoke();
            }
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "trade/config_getV2";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    string dataStr = StringUtils.ToString(jsonData["info"], "");
                    // A reply equal to the stored text returns without updating tradeConfig or
                    // calling the success delegate.
                    if (!string.IsNullOrEmpty(tradeConfigStr) && tradeConfigStr == dataStr) return;
                    tradeConfig = JsonMapper.ToObject<TradeConfig>(dataStr);
                    successCallback?.Invoke();
                }
                else
                {
                    CDebug.Log(DebugType.System, "Request donate config failed! retCode:" + retCode);
                }
            };
            EventCenter.Invoke("EventNames.HTTP_POST_WITHOUT_CANCEL", reqData);
        }

        public static void ReqDonateToUser(string target, long chip, Action successCallback, Action<int> failCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "trade/transferV2";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("target", target);
            wwwForm.AddField("amount", chip + "");
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    successCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke(retCode);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public static TradeConfig GetTradeConfig()
        {
            return tradeConfig;
        }
        
        /// <summary>
        /// Resets the cached trade config and its comparison text; the record totals are left
        /// untouched.
        /// </summary>
        public static void ClearAllData()
        {
            tradeConfig = new TradeConfig();
            tradeConfigStr = string.Empty;
        }
    }

    public class DonateUserInfo
    {
        public int identity;
        public string uid;
        public string name;
        public long chips;
        public string avatar;
        public string gender;
        public string line;
        public string messenger;
        public int vipLevel;
        /// <summary>
        /// Starts as an empty string, so the field is non-null even when a reply omits it.
        /// </summary>
        public string fbId = "";
    }

    public class DonateConfig
    {
        public DonateConfigSys system;
        public DonateConfigUser user;
    }

    public class DonateConfigSys
    {
        public long minChips;
        public double fee;
    }

    public class DonateConfigUser
    {
        public long maxChipsPerTime;
        public long maxChipsPerDay;
        public long remain;
    }

    public class DonateRecord
    {
        public int id;
        public string name;
        public string avatar;
        public string gender;
        public int vipLevel;
        public string uid;
        public long chips;
        public long time;
        public int status;
    }

    public class DonateRecordSum
    {
        public string date;
        public long send;
        public long receive;
    }

    public class TradeConfig
    {
        /// <summary>
        /// 单次最低配置下限
        /// </summary>
        public long minChips;
        /// <summary>
        /// 手续费
        /// </summary>
        public double fee;
        /// <summary>
        /// 每天剩余赠送次数
        /// </summary>
        public int remainTimes;
        /// <summary>
        /// 单次赠送筹码总量上限
        /// </summary>
        public long chipsLimit;
        /// <summary>
        /// 返回每天剩余可用于赠送的筹码量
        /// </summary>
        public long remainChips;
        /// <summary>
        /// 0 不限制 ，1 次数限制， 2 筹码限制
        /// </summary>
        public int limitType;
        /// <summary>
        /// 玩家VIP等级
        /// </summary>
        public int selfVIPLevel;
        /// <summary>
        /// 允许赠送的最低VIP等级，0表示不限制
        /// </summary>
        public int minVIPLevel;
        /// <summary>
        /// 允许赠送的最高VIP等级，0表示不限制
        /// </summary>
        public int maxVIPLevel;
        /// <summary>
        /// 可以赠送的玩家VIP等级
        /// </summary>
        public int receiverVIPLevel;
        public long minTopUp;
        /// <summary>
        /// 1 表示在白名单内， 0 表示不在白名单
        /// </summary>
        public int isWhiteUser; 
        /// <summary>
        /// 1 表示允许自充值赠送，0 表示禁止自充值赠送
        /// </summary>
        public int selfTopUp;
        /// <summary>
        /// 赠送金额限制配置
        /// </summary>
        public List<TradeAmountConfigItem> amountConfig;
    }

    /// <summary>
    /// One row of TradeConfig.amountConfig: a chip limit and a limit type paired with a list of VIP
    /// levels.
    /// </summary>
    public class TradeAmountConfigItem
    {
        public List<int> vipLevel;
        public long chipsLimit;
        public int limitType;
    }
}
