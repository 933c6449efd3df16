/*
 * Keeps the lobby ranking data in static state and fetches it over HTTP by posting HTTPReqData
 * through EventCenter, handling results in callbacks. Rank lists are cached per RankType and grow
 * page by page: currentPage and pageSize pick the rank range, replies are merged by rank number,
 * and a short page lowers that type's total count so the view stops asking for more. The player's
 * own entry, reward tiers and the pending champion reward are cached alongside the lists.
 * Yesterday's list is fetched at most once per day and survives ClearAllRankData; ClearAllData
 * drops everything.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    public class RankListInfo
    {

        private static Dictionary<RankType,List<RankItemData>>
            rankDatas = new Dictionary<RankType, List<RankItemData>>(); //排行榜数据
        
        private static Dictionary<RankType,RankItemData> 
            myRankDatas = new Dictionary<RankType, RankItemData>(); //我的排行榜数据

        private static Dictionary<RankType, List<RankGetRewardConf>>  
            rewardConf = new Dictionary<RankType, List<RankGetRewardConf>>(); //领取昨日/今日冠军奖励基本情况
        
        private static RankWinReward rankWinReward = new RankWinReward(); //昨日/今日冠军奖励数据
        /// <summary>
        /// currentPage and pageSize are shared by every rank type, so the caller must set
        /// currentPage before each ReqRankList.
        /// </summary>
        public static int currentPage = 0; //当前页数
        public static int pageSize = 10; //每次请求的条数
        /// <summary>
        /// Caps every list at 100 entries until a short page reports a smaller real size.
        /// </summary>
        private const int TOTAL_COUNT = 100; //总数
        private static Dictionary<RankType, int> 
            totalCounts = new Dictionary<RankType, int>(); // 总数
        /// <summary>
        /// Timestamp of the last successful Yesterday fetch; ClearAllData resets it to 0.
        /// </summary>
        private static long yesterdayLoadTime;
        /// <summary>
        /// Resets each of the three tab types to the 100-entry cap. ClearAllRankData calls this so
        /// paging can go past an end found earlier.
        /// </summary>
        public static void InitTotalCounts()
        {
            totalCounts.Clear();
            totalCounts.Add(RankType.Today, TOTAL_COUNT);
            totalCounts.Add(RankType.WealthTab, TOTAL_COUNT);
            totalCounts.Add(RankType.Yesterday, TOTAL_COUNT);
        }
        /// <summary>
        /// 请求排行榜数据（第一页）
        /// </summary>
        /// <param name="rankType"></param>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqRankListFirstPage(RankType rankType, Action succeCallback = null, Action failCallback = null)
        {
            // For Yesterday, the cached list is reused when the last successful load happened
            // today. Otherwise the success callback is wrapped so the load time is stamped before
            // the caller's callback runs. A failed request leaves the old time in place.
            if (rankType == RankType.Yesterday)
            {
                var rankList = GetRankList(rankType);
                if (rankList != null 
                    && DateTimeUtils.IsToday(yesterdayLoadTime))
                {
                    //昨日数据源只请求一次
                    succeCallback?.Invoke();
                    return;
                }
                // onLoaded captures the original callback. Invoking succeCallback inside the
                // lambda instead would make the lambda call itself.
                var onLoaded = succeCallback;
                succeCallback = () =>
                {
                    yesterdayLoadTime = DateTimeUtils.GetTimeStamp();
                    onLoaded?.Invoke();
                };
            }
            ReqRankList(rankType,succeCallback,failCallback);
        }

        /// <summary>
        /// 请求排行榜数据
        /// </summary>
        /// <param name="rankType"></param>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqRankList(RankType rankType,Action succeCallback = null, Action failCallback = null)
        {
            // Today and Yesterday each use their own endpoint; any other type (the wealth list)
            // uses a third.
            var reqData = new HTTPReqData();
            if (rankType == RankType.Today)
            {
                reqData.url = "rank/win_chips_rank";
            }
            else if(rankType == RankType.Yesterday)
            {
                reqData.url = "rank/win_chips_rank_old";
            }
            else
            {
                reqData.url = "rank/chips_rank";
            }
           
            var wwwForm = new WWWForm();
            // The inclusive rank range comes from the page number. For example, currentPage 2 with
            // pageSize 10 asks for ranks 20 to 29.
            wwwForm.AddField("startRankNo", currentPage * pageSize);
            wwwForm.AddField("endRankNo", (currentPage + 1) * pageSize - 1);
            reqData.wwwForm  = wwwForm;

            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    Debug.Log("rankType"+rankType);
                    // The player's own entry is read only when info.me, read as a string, is
                    // non-empty. It replaces any earlier entry for this type.
                    if (!string.IsNullOrEmpty(JsonUtils.GetString(jsonData["info"], "me", "")))
                    {
                        var myRankData = JsonMapper.ToObject<RankItemData>(
                            StringUtils.ToString(jsonData["info"]["me"]));
                        if (myRankDatas == null) { myRankDatas = new Dictionary<RankType, RankItemData>();}
                        if (myRankDatas.ContainsKey(rankType))
                        {
                            myRankDatas[rankType] = myRankData;
                        }
                        else
                        {
                            myRankDatas.Add(rankType, myRankData);
                        }
                    }
                    // Replies for a type the window no longer shows are dropped: the list is not
                    // stored and neither callback is called. The own-entry update above still
                    // applies.
                    if (rankType == UIRankList.Instance.currentRankType)
                    {
                        var rankInfos = JsonMapper.ToObject<List<RankItemData>>(
                            StringUtils.ToString(jsonData["info"]["list"]));
                        var _rankList = GetRankList(rankType);
                        AddRankInfos(rankInfos, _rankList);
                        // A null or short page marks the end. For example, if the third page
                        // (ranks 20 to 29) returns 4 entries, the list holds 24 and the total
                        // count becomes 24, so no further loading item is offered.
                        if (rankInfos == null || rankInfos.Count < pageSize)
                        {
                            //已经请求到最后一页了
                            SetRankTotalCount(rankType, _rankList.Count);
                        }

                        succeCallback?.Invoke();
                    }
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// 请求昨日/今日冠军奖励基本数据
        /// </summary>
        /// <param name="rankType"></param>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void RankGetRewardConf(RankType rankType, Action succeCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "rank/get_reward_conf";
            var wwwForm = new WWWForm();
            wwwForm.AddField("rankType", (int)rankType);
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The fetched tiers replace any earlier list for this type.
                    var rankConf = JsonMapper.ToObject<List<RankGetRewardConf>>(
                        StringUtils.ToString(jsonData["info"]["rewardConf"]));

                    if (rewardConf.ContainsKey(rankType))
                    {
                        rewardConf[rankType] = rankConf;
                    }
                    else
                    {
                        rewardConf.Add(rankType, rankConf);
                    }

                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);

        }
        /// <summary>
        /// 请求冠军奖励数据（昨日或今日是否有冠军奖励：没有或有但领取过了）
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void RankIsHasReward(Action<RankWinReward> succeCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "rank/is_has_reward";
            var wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The cached reward is replaced on every successful reply. Success is reported
                    // only when WinChipsDay is present; otherwise neither callback runs.
                    rankWinReward = JsonMapper.ToObject<RankWinReward>(StringUtils.ToString(jsonData["info"]));
                    if (rankWinReward.WinChipsDay != null)
                    {
                        succeCallback?.Invoke(rankWinReward);
                    }
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// 领取昨日/今日冠军奖励
        /// </summary>
        /// <param name="rankType"></param>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void RankGetReward(RankType rankType, Action succeCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "rank/get_reward";
            var wwwForm = new WWWForm();
            wwwForm.AddField("rankType", (int)rankType);
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                // Only the return code is checked here. The reply body is not read and no cached
                // reward state is changed.
                if (retCode == 0)
                {
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Returns the zero-based index of the last page that holds data. 20 entries give
        /// ceil(20/10)-1 = 1, 25 entries give 2, and an empty list gives 0.
        /// </summary>
        public static int GetCurrentByListCount(RankType rankType)
        {
            List<RankItemData> rankList = GetRankList(rankType);
            if (rankList != null && rankList.Count > 0)
            {
                return Mathf.CeilToInt(rankList.Count / (float)pageSize) - 1;
            }

            return 0;
        }

        /// <summary>
        /// 排行榜总条数
        /// </summary>
        /// <param name="rankType"></param>
        /// <returns></returns>
        public static int GetRankTotalCount(RankType rankType)
        {
            // A type that was never set falls back to the 100 cap.
            if (totalCounts.ContainsKey(rankType))
            {
                return totalCounts[rankType];
            }

            return TOTAL_COUNT; 
        }
        /// <summary>
        /// 设置排行榜总条数
        /// </summary>
        /// <param name="rankType"></param>
        /// <param name="count"></param>
        public static void SetRankTotalCount(RankType rankType, int count)
        {
            if (totalCounts.ContainsKey(rankType))
            {
                totalCounts[rankType] = count;
            }
            else
            {
                totalCounts.Add(rankType, count);
            }
        }
        
        /// <summary>
        /// 添加排行信息
        /// </summary>
        /// <param name="list"></param>
        /// <param name="rankList"></param>
        private static void AddRankInfos(List<RankItemData> list, List<RankItemData> rankList)
        {
            // Merges a page into the cached list by rank number. An entry whose rankNo is already
            // present replaces the old one in place, and new entries are appended in arrival
            // order. Repeated or overlapping page requests therefore do not duplicate rows. A null
            // page is ignored.
            if (list == null) return;
            for (var i = 0; i < list.Count; i++)
            {
                var data = list[i];
                int index = rankList.FindIndex(
	                item =>
                    {
                        return item.rankNo == data.rankNo;
                    });
                
                if (index > -1)
                {
	                //已包含相同数据，覆盖
                    rankList[index] = data;
                }else
                {
                    rankList.Add(data);
                }
            }
        }

        /// <summary>
        /// The first time a type is requested, an empty list is created and stored, so later calls
        /// return that same instance for callers to fill.
        /// </summary>
        public static List<RankItemData> GetRankList(RankType rankType)
        {
            if (rankDatas != null)
            {
                if (rankDatas.ContainsKey(rankType))
                {
                    if (rankDatas[rankType] == null)
                    {
                        rankDatas.Add(rankType, new List<RankItemData>());
                    }
                }
                else
                {
                    rankDatas.Add(rankType, new List<RankItemData>());
                }
            }
            else
            {
                rankDatas = new Dictionary<RankType, List<RankItemData>>();
                rankDatas.Add(rankType, new List<RankItemData>());
            }
            return rankDatas[rankType];
        }

        /// <summary>
        /// 获取自己的排行榜数据
        /// </summary>
        /// <param name="rankType"></param>
        /// <returns></returns>
        public static RankItemData GetMyRankData(RankType rankType)
        {
            // When the server sent no own entry, falls back to a fresh RankItemData with default
            // fields. The fallback is not stored.
            RankItemData rankItemData = null;
            if (myRankDatas != null && myRankDatas.ContainsKey(rankType))
            {
                rankItemData = myRankDatas[rankType];
            }

            if (rankItemData != null)
            {
                return rankItemData;
            }
			//未上排行榜自己的数据
            return rankItemData = new RankItemData();
        }

        /// <summary>
        /// 获取昨日今日冠军奖励配置数据
        /// </summary>
        /// <param name="rankType"></param>
        /// <returns></returns>
        public static List<RankGetRewardConf> GetRewardConf(RankType rankType)
        {
            // Returns a new, unstored empty list when no tiers were fetched for the type.
            if (rewardConf.ContainsKey(rankType))
            {
                if (rewardConf[rankType] != null)
                {
                    return rewardConf[rankType];
                }
            }
            return new List<RankGetRewardConf>();

        }

        public static RankWinChipsDay GetRankWinChipsDay()
        {
            // Can return null, for example after ClearAllData or after a reply without
            // WinChipsDay.
            if (rankWinReward != null)
            {
                return rankWinReward.WinChipsDay;
            }

            return null;
        }
        /// <summary>
        /// 清空排行榜数据
        /// </summary>
        public static void ClearAllRankData()
        {
            // Resets paging and total counts and empties the cached lists except Yesterday's. The
            // player's own entries and the reward data are kept.
            currentPage = 0;
            InitTotalCounts();
            foreach(var kvp in rankDatas)
            {
                if (kvp.Key != RankType.Yesterday)
                {
                    //请求数据只请求一次，不用清空昨日数据
                    if (kvp.Value != null)
                    {
                        kvp.Value.Clear();
                    }
                }
            }
            
        }

        public static void ClearAllData()
        {
            // Also drops every cached list including Yesterday's, plus the own entries and the
            // pending reward, and zeroes the Yesterday load time.
            ClearAllRankData();
            rankDatas.Clear();
            myRankDatas.Clear();
            yesterdayLoadTime = 0;
            rankWinReward = new RankWinReward();
        }
      

    }

}
