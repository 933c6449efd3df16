/*
 * Caches ranking-activity data fetched over HTTP in static fields of RankActivityInfo: the tab
 * list, the paged ranking list, the player's own entry, status info per activity type, and the
 * rules. Each Req method builds a WWWForm and passes an HTTPReqData to the "EventNames.HttpPost"
 * event. Its callback updates the cache and then invokes the success callback, while a non-zero
 * retCode invokes only the failure callback. The Get methods read the cache and return empty
 * objects in place of null. Paging state (currentPage, pageSize, totalCount) is public and shared
 * with callers, and ClearAllRankData resets it together with the list. The remaining classes are
 * plain shapes that LitJson's JsonMapper fills by member name.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    public class RankActivityInfo
    {
        //活动标签数据
        private static List<RankActivityTab> activityTabs = new List<RankActivityTab>();
        //排行数据
        private static List<RankActivityItemData> rankList = new List<RankActivityItemData>();
        //自己的排行数据
        private static RankActivityItemData myRankData = new RankActivityItemData();
        //活动整体信息
        private static Dictionary<RankActivityType, ActivityStatusInfo>
            activityInfos = new Dictionary<RankActivityType, ActivityStatusInfo>();
        //规则数据
        private static List<RankActivityRules> ruleList = new List<RankActivityRules>();
        private static string ruleListStr;

        #region 数据请求
        /// <summary>
        /// 请求排行榜数据
        /// </summary>
        /// <param name="rankType">请求类型</param>
        /// <param name="periodId">活动期数</param>
        /// <param name="succeCallback">请求成功回调</param>
        /// <param name="failCallback">请求失败回调</param>
        public static void ReqRankList(RankActivityType rankType, int periodId, Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();

            reqData.url = "integralRank/rank";

            WWWForm form = new WWWForm();

            form.AddField("gameType", (int)rankType);
            // The method only reads currentPage and never advances it, so the caller sets it
            // first. With currentPage 0 and pageSize 10, the form asks for page 1 with block 10.
            form.AddField("page", currentPage + 1);
            form.AddField("block", pageSize);
            form.AddField("periodId", periodId);
            reqData.wwwForm = form;

            reqData.callback = delegate (int retCode, JsonData jsonData)
            {
                if (retCode == 0)
                {
                    Debug.Log("rankType" + rankType);
                    // A response without selfRank keeps the previous own entry on later pages.
                    // Only on the first page (currentPage 0) is it cleared to null, which
                    // GetMyRankData later turns into a blank entry.
                    string myRankStr = JsonUtils.GetString(jsonData["info"], "selfRank");
                    if (!string.IsNullOrEmpty(myRankStr))
                    {
                        myRankData = JsonMapper.ToObject<RankActivityItemData>(myRankStr);
                    }
                    else
                    {
                        if (currentPage == 0)
                        {
                            myRankData = null;
                        }
                    }
                    // The own entry above is updated for any type, but the list merge and
                    // succeCallback happen only when the response matches the type UIRankActivity
                    // is currently showing. Responses for any other type are dropped here.
                    if (rankType == UIRankActivity.Instance.currentRankType)
                    {
                        // Concatenating with "" turns the JsonData node back into JSON text, which
                        // JsonMapper.ToObject then parses.
                        List<RankActivityItemData> list = JsonMapper.ToObject<List<RankActivityItemData>>(jsonData["info"]["playersRank"] + "");
                        AddRankInfos(list);
                        // A short or null page marks the end of the ranking, so totalCount stops
                        // being the default 100. For example, pages of 10, 10 and 4 rows leave 24
                        // cached rows, and totalCount becomes 24.
                        if (list == null || list.Count < pageSize)
                        {
                            totalCount = rankList.Count;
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
        /// 请求排行榜规则
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqRankRules(Action<List<RankActivityRules>> succeCallback = null, Action failCallback = null)
        {
            // Cached rules are delivered at once, but the request still goes out afterwards. A
            // successful response then invokes succeCallback a second time with the refreshed
            // list.
            if (ruleList != null && ruleList.Count > 0)
            {
                succeCallback?.Invoke(ruleList);
            }
            HTTPReqData reqData = new HTTPReqData();

            reqData.url = "integralRank/rules";

            WWWForm form = new WWWForm();

            reqData.wwwForm = form;

            reqData.callback = delegate (int retCode, JsonData jsonData)
            {
                if (retCode == 0)
                {
                    string str = jsonData["info"]["rules"] + "";
                    // 如果规则没有改变的话不刷新接口 减少刷新次数
                    if (!string.IsNullOrEmpty(ruleListStr) && ruleListStr == str)
                    {
                        return;
                    }
                    // The cached list is emptied and refilled in place, so a reference handed out
                    // earlier by this method sees the new rules.
                    ruleList.Clear();
                    List<RankActivityRules> list = JsonMapper.ToObject<List<RankActivityRules>>(str);
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Rules for RankActivityType.FlyShip are skipped here, just as its tab is
                        // skipped in ReqRankTabs.
                        if (list[i].gType != (int)RankActivityType.FlyShip)
                        {
                            ruleList.Add(list[i]);
                        }
                          
                    }
                    succeCallback?.Invoke(ruleList);
                }
                else
                {
                    failCallback?.Invoke();
                }

            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// 请求活动标签
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqRankTabs(Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();

            reqData.url = "integralRank/tabs";

            WWWForm form = new WWWForm();

            reqData.wwwForm = form;

            reqData.callback = delegate (int retCode, JsonData jsonData)
            {
                if (retCode == 0)
                {
                    List<RankActivityTab> list = JsonMapper.ToObject<List<RankActivityTab>>(jsonData["info"] + "");
                    // The tab list is rebuilt from scratch on every successful response, leaving
                    // out FlyShip.
                    activityTabs.Clear();
                    for (int i = 0; i < list.Count; i++)
                    {                                              
                        if (list[i].gameType != (int)RankActivityType.FlyShip)
                        {
                            activityTabs.Add(list[i]);
                        }                       
                       
                    }
                    if (activityTabs != null && activityTabs.Count > 1)
                    {
                        // The comparison is reversed, so tabs sort by descending sort value:
                        // values 3, 1, 2 end up ordered 3, 2, 1.
                        activityTabs.Sort((item1, item2) =>
                        {
                            return item2.sort.CompareTo(item1.sort);
                        });
                    }
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }

            };
            EventCenter.Invoke("EventNames.HttpPost", reqData); ;
        }

        /// <summary>
        /// 请求活动期状态
        /// </summary>
        /// <param name="rankType">请求类型</param>
        /// <param name="succeCallback">请求成功回调</param>
        /// <param name="failCallback">请求失败回调</param>
        public static void ReqActivityStatus(RankActivityType rankType, Action succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();

            reqData.url = "integralRank/status";

            WWWForm form = new WWWForm();

            form.AddField("gameType", (int)rankType);
            reqData.wwwForm = form;

            reqData.callback = delegate (int retCode, JsonData jsonData)
            {
                if (retCode == 0)
                {
                    ActivityStatusInfo statusInfo = JsonMapper.ToObject<ActivityStatusInfo>(jsonData["info"] + "");
                    // One status is kept per activity type, and a newer response overwrites the
                    // older one.
                    if (activityInfos.ContainsKey(rankType))
                    {
                        activityInfos[rankType] = statusInfo;
                    }
                    else
                    {
                        activityInfos.Add(rankType, statusInfo);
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
        #endregion

        #region 数据操作
        /// <summary>
        /// 获取当前List请求的page
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentByListCount()
        {
            if (rankList != null && rankList.Count > 0)
            {
                // Returns the 0-based index of the last page already loaded. With 25 cached rows
                // and pageSize 10, CeilToInt(2.5) is 3, minus 1 gives 2; an empty list gives 0.
                return Mathf.CeilToInt((float)rankList.Count / pageSize) - 1;
            }
            else return 0;
        }

        private static void AddRankInfos(List<RankActivityItemData> list)
        {
            if (list == null) return;
            for (int i = 0; i < list.Count; i++)
            {
                RankActivityItemData data = list[i];
                // Rows are matched by rank. Re-fetching a page replaces existing rows instead of
                // duplicating them, and new ranks are appended in arrival order without sorting.
                int index = rankList.FindIndex(item => item.rank == data.rank);
                if (index > -1)
                {
                    rankList[index] = data;
                }
                else
                {
                    rankList.Add(data);
                }
            }
        }
        #endregion
        #region 获取数据
        /// <summary>
        /// 获取排行榜数据
        /// </summary>
        /// <returns></returns>
        public static List<RankActivityItemData> GetRankList()
        {
            if (rankList != null)
            {
                // This returns the live list, so later merges show up in it. ClearAllRankData
                // swaps in a new list, so a reference obtained earlier keeps the old rows.
                return rankList;
            }
            else return rankList = new List<RankActivityItemData>();
        }

        /// <summary>
        /// 获取自己的排行数据
        /// </summary>
        /// <returns></returns>
        public static RankActivityItemData GetMyRankData()
        {
            if (myRankData != null)
            {
                // myRankData is null only after a first page without selfRank. It is then replaced
                // by a blank entry with rank 0, which RankActivityItem shows as "1000+".
                return myRankData;
            }
            else return myRankData = new RankActivityItemData();
        }

        /// <summary>
        /// 获取活动整体信息
        /// </summary>
        /// <param name="rankType"></param>
        /// <returns></returns>
        public static ActivityStatusInfo GetActivityInfo(RankActivityType rankType)
        {
            if (activityInfos.ContainsKey(rankType))
            {
                return activityInfos[rankType];
            }
            else return new ActivityStatusInfo();
        }

        /// <summary>
        /// 获取活动标签
        /// </summary>
        /// <returns></returns>
        public static List<RankActivityTab> GetRankActivityTab()
        {
            if (activityTabs == null) activityTabs = new List<RankActivityTab>();
            return activityTabs;
        }
        #endregion
        #region 数据清空
        /// <summary>
        /// currentPage is 0-based and sent as currentPage + 1. pageSize is the block size per
        /// request. totalCount stays at 100 until a short page in ReqRankList sets it to the real
        /// row count.
        /// </summary>
        public static int currentPage = 0;
        public static int pageSize = 10;
        public static int totalCount = 100;
        /// <summary>
        /// 清除所有排行榜缓存
        /// </summary>
        public static void ClearAllRankData()
        {
            // Only the paging state and the list are reset here. ClearAllData also resets the own
            // entry, the tabs and the status map, but neither method touches ruleList or
            // ruleListStr.
            currentPage = 0;
            totalCount = 100;
            rankList = new List<RankActivityItemData>();
        }

        /// <summary>
        /// 清空所有数据
        /// </summary>
        public static void ClearAllData()
        {
            ClearAllRankData();
            myRankData = new RankActivityItemData();
            activityTabs = new List<RankActivityTab>();
            activityInfos = new Dictionary<RankActivityType, ActivityStatusInfo>();
        }
        #endregion
    }
    public class RankActivityTab
    {
        public string name;
        public int gameType;
        public int sort;

        public RankActivityTab(RankActivityType type)
        {
            this.gameType = (int)type;
        }
    }
    public class RankActivityItemData
    {
        public int rank;
        public string name;
        public string pic;
        public string uid;
        public long integral;
        public string gender;
        public int vipLevel;
    }

    public class ActivityStatusInfo
    {
        //是否有下一期
        public bool hasNext;
        //本期是否正在运行
        public bool running;
        //距下一期还剩多少时间，单位为毫秒
        public long nextPeriodTime;
        //背景图
        public string bannerImg;
        //排行奖励配置
        public List<RankRewardConfig> rewardConfig;
        public int lastPeriodId;
        //本次活动剩余，单位毫秒
        public long currentPeriodRestTime;
        public int showPeriodId;
    }
    public class RankRewardConfig
    {
        public int start;
        public int end;
        public string reward;

        public List<GoodsRewardItem> rewardItem;
        public List<GoodsRewardItem> GetRewardItem() 
        {
            // The reward string is converted on the first call and cached. Later calls return the
            // cached list even if reward has changed, and a null conversion result is simply
            // retried on the next call.
            if (rewardItem == null) 
            {
                rewardItem = GoodsRewardItemUtils.ToGoodsRewardItems(reward);
            }
            return rewardItem;
        }
    }
    public class RankActivityRules
    {
        public string gameName;
        public int gType;
        public List<RankActivityRulesItem> rulesItems;
    }
    public class RankActivityRulesItem
    {
        public long blind;
        public int integral;
    }
}
