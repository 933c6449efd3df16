/*
 * Keeps client-side copies of task, task-lottery and lottery-history data and fetches them from
 * the server by posting HTTPReqData objects through EventCenter, with each response handled in a
 * callback lambda. The novice list, daily list and lottery config share one pattern: a Get method
 * hands the cached object to the caller right away, then refreshes it from the server. Each cache
 * keeps the raw "info" JSON string next to the parsed object, and that string is used to skip a
 * callback when the server returns the same text again. History requests merge pages into lists
 * that are matched by id, and page counts come from the static pageSize. ClearAllData and
 * ClearHistoryLottery reset this shared state. The data classes at the end are the JSON shapes
 * that LitJson maps responses into.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;
using Random = System.Random;
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine.Events;

namespace Modules_Lobby
{
    /// <summary>
    /// 任务信息
    /// </summary>
    public class TaskInfo : Singleton<TaskInfo>
    {

        /// <summary>
        /// 新手任务 缓存
        /// </summary>
        private string _noviceTaskCacheStr = "";
        /// <summary>
        /// The parsed object is what callers receive. The string next to it holds the raw "info"
        /// JSON and is only compared against the next response to decide whether anything changed.
        /// </summary>
        private TaskNoviceData _noviceTaskCacheData = null;

        /// <summary>
        /// 获取新手任务信息
        /// </summary>
        public void GetNoviceTaskInfo(Action<TaskNoviceData, bool> successCallback = null, Action failCallback = null)
        {
            // isCache is raised only after the cached copy has been delivered. So the immediate
            // cached call passes false, and a later network callback passes true only when a
            // cached copy was already shown.
            bool isCache = false;
            if (_noviceTaskCacheData != null)
            {
                successCallback?.Invoke(_noviceTaskCacheData, isCache);
                isCache = true;
            }
            // The request is sent even when cached data was just delivered, so the caller can
            // receive the callback twice: once from the cache and once with newer server data.
            RequsetNoviceTaskInfo(successCallback, failCallback, isCache);
        }

        /// <summary>
        /// 请求新手任务信息
        /// </summary>
        private void RequsetNoviceTaskInfo(Action<TaskNoviceData, bool> successCallback = null, Action failCallback = null,bool isCache =false)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "task/noviceList";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            // The lambda runs when the HTTP layer answers. Only a success code updates the cache.
            // Finish is handled separately, and any other code is ignored without calling either
            // callback.
            reqData.callback = (retCode, jsonData) =>
            {
                CDebug.Log(DebugType.Zjl, "[TaskInfo RequsetNoviceTaskInfo] retCode = {0} _noviceTaskCacheStr = {1}", retCode, _noviceTaskCacheStr);
                if (retCode == (int)ErrorCode.Succ)
                {
                    // If the "info" text matches the cached text exactly, the callback is skipped,
                    // so a caller that already received cached data is not notified again. An
                    // empty cache string, such as the first fetch or the state after ClearAllData,
                    // always falls through.
                    if (!string.IsNullOrEmpty(_noviceTaskCacheStr) && StringUtils.ToString(jsonData["info"]) == _noviceTaskCacheStr)
                    {
                        return;
                    }
                    _noviceTaskCacheStr = StringUtils.ToString(jsonData["info"]);
                    // The cache is replaced by a new object parsed from the same string.
                    // References that callers kept from earlier calls are not updated.
                    _noviceTaskCacheData = JsonMapper.ToObject<TaskNoviceData>(StringUtils.ToString(jsonData["info"]));

                    CDebug.Log(DebugType.Zjl, "[TaskInfo RequsetNoviceTaskInfo] successCallback");
                    successCallback?.Invoke(_noviceTaskCacheData, isCache);
                }
                else if (retCode == (int)ErrorCode.Finish)
                {
                    // Finish shows a tip and turns off the "noviceTask" switch through LobbyMgr.
                    // The success callback is not invoked.
                    UITopTip.Show(Language.GetText("Task.taskInvalid"));
                    //将新手任务开关置为false
                    LobbyMgr.Instance.UpdateSwitchInfo("noviceTask", false);
                }
            };
            // The request is not sent here. It is raised as an HttpPost event, and the handler for
            // that event posts reqData and later calls reqData.callback.
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// Cache for the daily task response, following the same string-compare pattern as the
        /// novice cache above.
        /// </summary>
        private string _taskCacheStr = "";
        private TaskDailyData _taskCacheData = null;

        /// <summary>
        /// 获取 每日任务 信息
        /// </summary>
        public void GetTaskInfo(Action<TaskDailyData, bool> successCallback = null, Action failCallback = null)
        {
            bool isCache = false;
            if (_taskCacheData != null)
            {
                successCallback?.Invoke(_taskCacheData, isCache);
                isCache = true;
            }
            // Same flow as GetNoviceTaskInfo: deliver the cached daily data first, then refresh it
            // from the server.
            RequsatTaskInfo(successCallback, failCallback, isCache);
        }

        /// <summary>
        /// 请求 每日任务 信息
        /// </summary>
        private void RequsatTaskInfo(Action<TaskDailyData, bool> successCallback = null, Action failCallback = null,bool isCache =false)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "task/dailyList";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    // The comparison uses the raw server text, not the filtered object below. An
                    // unchanged response is therefore detected even though the cached taskList has
                    // had entries removed.
                    if (!string.IsNullOrEmpty(_taskCacheStr) && StringUtils.ToString(jsonData["info"]) == _taskCacheStr)
                    {
                        return;
                    }
                    _taskCacheStr = StringUtils.ToString(jsonData["info"]);
                    // _taskCacheStr keeps the unfiltered JSON, while _taskCacheData is filtered in
                    // place right after parsing. Anything that reads the cached object sees only
                    // the kept tasks.
                    _taskCacheData = JsonMapper.ToObject<TaskDailyData>(StringUtils.ToString(jsonData["info"]));

                    List<TaskItemData> taskLists = new List<TaskItemData>();
                    // Keeps only the tasks whose jump action type passes
                    // JumpToActionMgr.GameIsEnable, in their original order. For example, with
                    // three tasks where the second task's type is disabled, taskList ends up
                    // holding the first and third.
                    for (int i = 0; i < _taskCacheData.taskList.Count; i++)
                    {
                        JumpToActionType typ =_taskCacheData.taskList[i].action.typ;
                        if (JumpToActionMgr.GameIsEnable(typ))
                        {
                            taskLists.Add(_taskCacheData.taskList[i]);
                        }
                    }
                    // The filtered list replaces taskList on the cached object, so the cached
                    // object and the callback both get the reduced list.
                    _taskCacheData.taskList = taskLists;
                    successCallback?.Invoke(_taskCacheData, isCache);
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// 请求 任务奖励
        /// </summary>
        public void RequestTaskReward(TaskType type, int taskId, Action<TaskRewardData> successCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            WWWForm wwwForm = new WWWForm();
            // The task type picks the endpoint. Any type other than the three listed returns at
            // once, with no request and no callback.
            if (type == TaskType.NoviceTask)
                reqData.url = "task/noviceReward";
            else if (type == TaskType.NormalTask)
                reqData.url = "task/dailyReward";
            else if (type == TaskType.NormalTaskPack)
                reqData.url = "task/dailyPack";
            else
                return;

            // The server identifies the task or pack to claim by the "id" form field.
            wwwForm.AddField("id", taskId);
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                // Only success parses and returns the reward. Each known failure code shows its
                // own localized tip, and unlisted codes do nothing visible.
                if (retCode == (int)ErrorCode.Succ)
                {
                    // The reward result is not cached. Each claim parses a new TaskRewardData from
                    // "info" and passes it to the caller.
                    var taskRewardData = JsonMapper.ToObject<TaskRewardData>(StringUtils.ToString(jsonData["info"]));
                    successCallback?.Invoke(taskRewardData);
                }
                else if (retCode == (int)ErrorCode.TimeLimit)
                {
                    UITopTip.Show(Language.GetText("Donate.transferFailTips_10035"));
                }
                else if (retCode == (int)ErrorCode.NotFound)
                {
                    UITopTip.Show(Language.GetText("Donate.receiveFailTips_10014"));
                }
                else if (retCode == (int)ErrorCode.OverLimit)
                {
                    UITopTip.Show(Language.GetText("LuckyCard.recordAlreadyReceive"));
                }
                else if (retCode == (int)ErrorCode.NotSatisfy)
                {//任务尚未完成
                    UITopTip.Show(Language.GetText("Task.unfinishedTask"));
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// 任务抽奖 缓存
        /// </summary>
        TaskLotteryConfig _taskLotteryCacheData = null;
        /// <summary>
        /// Lottery config cache. Its string is compared the same way as the task caches, and
        /// GetLotteryRewardList and GetLotteryConfigData read the object.
        /// </summary>
        string _taskLotteryCacheStr = "";

        /// <summary>
        /// 获取任务抽奖配置
        /// </summary>
        public void GetTaskLotteryConfig(Action<TaskLotteryConfig, bool> successCallback = null, Action failCallback = null)
        {
            bool isCache = false;
            if (_taskLotteryCacheData != null)
            {
                successCallback?.Invoke(_taskLotteryCacheData, isCache);
                isCache = true;
            }
            // Returns any cached config first, then refreshes it from "task/drawingConfig" with
            // the same isCache rules as the task getters.
            RequestTaskLotteryConfig(successCallback, failCallback, isCache);
        }

        /// <summary>
        /// 请求 任务抽奖配置
        /// </summary>
        private void RequestTaskLotteryConfig(Action<TaskLotteryConfig, bool> successCallback = null, Action failCallback = null, bool isCache = false)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "task/drawingConfig";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    // An unchanged config text returns early, so the cached config object is left
                    // as it is.
                    if (!string.IsNullOrEmpty(_taskLotteryCacheStr) && StringUtils.ToString(jsonData["info"]) == _taskLotteryCacheStr)
                    {
                        return;
                    }
                    _taskLotteryCacheStr = StringUtils.ToString(jsonData["info"]);
                    _taskLotteryCacheData = JsonMapper.ToObject<TaskLotteryConfig>(StringUtils.ToString(jsonData["info"]));


                    successCallback?.Invoke(_taskLotteryCacheData, isCache);
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }


        /// <summary>
        /// 请求 抽奖奖励
        /// </summary>
        public void RequeatTaskLotteryReward(Action<TaskLotteryEggReward> successCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "task/draw";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    // The draw response carries curHammer. The count is copied into the cached
                    // config so later reads agree with the server.
                    TaskLotteryEggReward taskLotteryEggReward = JsonMapper.ToObject<TaskLotteryEggReward>(StringUtils.ToString(jsonData["info"]));

                    // The cached count is updated and EVT_UPDATE_TASK_LOTTERY_HAMMER is raised
                    // only when a config is cached and the response parsed to an object. The
                    // caller's callback runs either way on success.
                    if (_taskLotteryCacheData != null&& taskLotteryEggReward != null)
                    {
                        _taskLotteryCacheData.curHammer = taskLotteryEggReward.curHammer;
                        EventCenter.Invoke(LobbyEventNames.EVT_UPDATE_TASK_LOTTERY_HAMMER, taskLotteryEggReward.curHammer);
                    }
                    
                    successCallback?.Invoke(taskLotteryEggReward);
                }
                else if (retCode == (int)ErrorCode.TimeLimit)
                {
                    UITopTip.Show(Language.GetText("Donate.transferFailTips_10035"));
                }
                else if (retCode == (int)ErrorCode.Closed)
                {//[10036:錘子抽獎] 开奖时间的最后一个周日结束之后置0。
                    UITopTip.Show(Language.GetText("Task.lotteryOpenIsSunday"));
                }
                else if (retCode == (int)ErrorCode.NotEnough)
                {//道具数量错误[10008:錘子抽獎] 開獎允許抽卡次數--錘子數量不足
                    UITopTip.Show(Language.GetText("Task.lotteryNotProp"));
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }


        #region 获奖记录


        /// <summary>
        /// 请求 全服获奖纪录
        /// </summary>
        public void RequestTaskWoldLotteryHistory(int type,int page, Action<TaskWoldLotteryRecoreData> successCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "task/drawingGlobalHistory";
            WWWForm wwwForm = new WWWForm();
            // "type" selects the week. The response is merged into the last-week list for 0 and
            // into the this-week list for any other value.
            wwwForm.AddField("type", type);
            wwwForm.AddField("page", page);
            // pageCount is the static pageSize, so the server page size always matches the page
            // arithmetic in the Get...CurrentByListCount methods.
            wwwForm.AddField("pageCount", pageSize);
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {

                    TaskWoldLotteryRecoreData taskLotteryRecordReward = JsonMapper.ToObject<TaskWoldLotteryRecoreData>(StringUtils.ToString(jsonData["info"]));
                    // Merges by id into the chosen week list, so asking for the same page again
                    // updates entries instead of duplicating them.
                    AddLotteryHistory(taskLotteryRecordReward.list, type == 0 ? _lastWeekLotteryList : _thisWeekLotteryList);
                    successCallback?.Invoke(taskLotteryRecordReward);
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// 请求 个人获奖纪录
        /// </summary>
        public void RequestSelfLotteryHistory(LotteryType lotteryType,int page, Action<List<TaskLotteryEggReward>> successCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            // The lottery type only changes the endpoint. The form and response handling below are
            // shared by all four types.
            if (lotteryType == LotteryType.Task)
            {
                reqData.url = "task/drawingSelfHistory";
            }
            else if(lotteryType == LotteryType.RankActivity)
            {
                reqData.url = "integralRank/logs";
            }
            else if (lotteryType == LotteryType.ChargeLottery)
            {
                reqData.url = "paycarousel/records";
            }
            else if (lotteryType == LotteryType.Vip)
            {
                reqData.url = "vip/redeemSelfHistory";
            }
           
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("page", page);
            wwwForm.AddField("pageCount", pageSize);
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {

                    // All four endpoints are parsed as a list of TaskLotteryEggReward taken from
                    // info.list.
                    var _reward = JsonMapper.ToObject<List<TaskLotteryEggReward>>(StringUtils.ToString(jsonData["info"]["list"]));

                    // For RankActivity the list is replaced, not merged, and a null parse leaves
                    // the old list unchanged. The other types merge by id into the same shared
                    // list.
                    if (lotteryType == LotteryType.RankActivity)
                    {
                        if (_reward != null)
                        {
                            _selfHistoryLotteryList = _reward;
                        }
                    }
                    else
                    {
                        // Merging into the list that already exists means successive pages build
                        // up in _selfHistoryLotteryList until ClearHistoryLottery empties it.
                        AddSelfRewardHistory(_reward, _selfHistoryLotteryList);
                    }

                    // The callback receives only the page just parsed, not the merged list.
                    successCallback?.Invoke(_reward);
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// Number of pages already held, rounded up. For example, 23 entries with pageSize 10 gives
        /// ceil(2.3) = 3. An empty list reports 1.
        /// </summary>
        public int GetLastWeekCurrentByListCount()
        {
            if(_lastWeekLotteryList != null && _lastWeekLotteryList.Count > 0)
            {
                return Mathf.CeilToInt((float)_lastWeekLotteryList.Count / pageSize);
            }
            return 1;
        }

        /// <summary>
        /// Same page arithmetic as the last-week version, applied to the this-week list.
        /// </summary>
        public int GetThisWeekCurrentByListCount()
        {
            if (_thisWeekLotteryList != null && _thisWeekLotteryList.Count > 0)
            {
                return Mathf.CeilToInt((float)_thisWeekLotteryList.Count / pageSize);
            }
            return 1;
        }

        /// <summary>
        /// Same page arithmetic, applied to the self history list.
        /// </summary>
        public int GetSelfHistiryCurrentByListCount()
        {
            if (_selfHistoryLotteryList != null && _selfHistoryLotteryList.Count > 0)
            {
                return Mathf.CeilToInt((float)_selfHistoryLotteryList.Count / pageSize);
            }
            return 1;
        }

        /// <summary>
        /// Returns the list field itself, not a copy, so later merges and Clear calls show up in
        /// what the caller holds.
        /// </summary>
        public List<TaskWoldLotteryRecoreItemData> GetLastWeekLotteryHistory()
        {
            return _lastWeekLotteryList;
        }

        public List<TaskWoldLotteryRecoreItemData> GetThisWeekLotteryHistory()
        {
            return _thisWeekLotteryList;
        }
        public List<TaskLotteryEggReward> GetSelfLotteryRewardHistoryList()
        {
            return _selfHistoryLotteryList;
        }
        /// <summary>
        /// Scans the self history for any entry whose delivery status is phoneCard_waitPhone.
        /// </summary>
        public bool GetHasWaitStatusRecord()
        {
            if (_selfHistoryLotteryList != null)
            {
                for (int i = 0; i < _selfHistoryLotteryList.Count; i++)
                {
                    if (_selfHistoryLotteryList[i].status == GoodsDeliverStatus.phoneCard_waitPhone||
                        _selfHistoryLotteryList[i].status == GoodsDeliverStatus.phoneCard_waitPhone)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Upserts by id. An entry whose id is already in targetList replaces it in place, and a
        /// new id is appended at the end. targetList must not be null.
        /// </summary>
        private void AddLotteryHistory(List<TaskWoldLotteryRecoreItemData> newList, List<TaskWoldLotteryRecoreItemData> targetList)
        {
            if (newList == null) return;
            for (int i = 0; i < newList.Count; i++)
            {
                var data = newList[i];
                var index = targetList.FindIndex((item) => {
                    return item.id == data.id;
                });
                if (index > -1)
                {
                    targetList[index] = data;
                }
                else
                {
                    targetList.Add(data);
                }
            }
        }
        /// <summary>
        /// Same id-based upsert as AddLotteryHistory, for personal reward records.
        /// </summary>
        private void AddSelfRewardHistory(List<TaskLotteryEggReward> newList, List<TaskLotteryEggReward> targetList)
        {
            if (newList == null) return;
            for (int i = 0; i < newList.Count; i++)
            {
                var data = newList[i];
                var index = targetList.FindIndex((item) => {
                    return item.id == data.id;
                });
                if (index > -1)
                {
                    targetList[index] = data;
                }
                else
                {
                    targetList.Add(data);
                }
            }
        }
        /// <summary>
        /// These statics are shared by every user of the class. Apart from ClearHistoryLottery
        /// resetting the self page to 1, they are read and written outside this class.
        /// </summary>
        public static int s_lastWeekCurrentPage = 1;
        public static int s_thisWeekCurrentPage = 1;
        public static int s_selfHistoryCurrentPage = 1;

        /// <summary>
        /// The last-week cache object and string are only reset in ClearAllData.
        /// </summary>
        private TaskWoldLotteryRecoreData _lastWeekLotteryCacheData = null;
        private string _lastWeekLotteryCacheStr = "";
        private List<TaskWoldLotteryRecoreItemData> _lastWeekLotteryList = new List<TaskWoldLotteryRecoreItemData>(); //上周中奖记录

        private List<TaskWoldLotteryRecoreItemData> _thisWeekLotteryList = new List<TaskWoldLotteryRecoreItemData>(); //本周中奖记录
        private List<TaskLotteryEggReward> _selfHistoryLotteryList = new List<TaskLotteryEggReward>(); //个人中奖记录
        #endregion

        #region 配置处理

        /// <summary>
        /// 获取任务奖励列表
        /// </summary>
        public List<TaskLotteryReward> GetLotteryRewardList()
        {
            // Needs a config already cached by GetTaskLotteryConfig, because _taskLotteryCacheData
            // is used without a null check. row * col is multiplied as int and then widened to
            // long.
            long totalCount = _taskLotteryCacheData.row * _taskLotteryCacheData.col; //网格总数量

            List<TaskLotteryReward> rewardList = new List<TaskLotteryReward>();
            foreach (var item in _taskLotteryCacheData.prizes)
            {
                // Each prize is added once per unit of its distribution value. Only id, type, name
                // and img are copied.
                for (int i = 0; i < item.distribution; i++)
                {
                    rewardList.Add(new TaskLotteryReward() { id = item.id,type =item.type,name= item.name, img = item.img});
                }
            }

            // The remaining cells become empty entries with id 0. For example, a 3x4 grid with
            // distributions 2 and 3 gives 12 - 5 = 7 empty entries. If the distributions add up to
            // more than the cells, emptyCount is negative and nothing is added.
            long emptyCount = totalCount - rewardList.Count;
            CDebug.Log(DebugType.Zjl, "[TaskInfo GetLotteryRewardList] totalCount - rewardList.Count = {0}", emptyCount);
            for (int i = 0; i < emptyCount; i++)
            {
                rewardList.Add(new TaskLotteryReward() { id = 0,type =0});
            }

            //随机排序
            Random rm = new Random();
            // Each position is swapped with a position chosen at random from the whole list. A new
            // Random is created on every call, so the layout differs from call to call.
            for (int i = 0; i < rewardList.Count; i++)
            {
                int rmIndex = rm.Next(0, rewardList.Count);
                var item = rewardList[i];
                rewardList[i] = rewardList[rmIndex];
                rewardList[rmIndex] = item;
            }

            return rewardList;
        }
        public TaskLotteryConfig GetLotteryConfigData()
        {
            return _taskLotteryCacheData;
        }

        /// <summary>
        /// 任务系统使用的本地素材
        /// </summary>
        public bool IsUseLocalSpite(int type)
        {
            // Types 1, 2, 6 and 7 are the ones that GetLocalSpiteByType maps to a local icon.
            return (type == 1|| type == 2|| type == 6|| type == 7)?true: false;
        }

        /// <summary>
        /// Maps a reward type number to a RewardItemType. Any unmapped type falls back to chips.
        /// </summary>
        public Sprite GetLocalSpiteByType(int type)
        {
            RewardItemType emojiType;
            switch (type)
            {
                case 1:
                    emojiType = RewardItemType.chips;
                    break;
                case 2:
                    emojiType = RewardItemType.gem;
                    break;
                case 6:
                    emojiType = RewardItemType.magicEmoji;
                    break;
                case 7:
                    emojiType = RewardItemType.foca;
                    break;
                default:
                    emojiType = RewardItemType.chips;
                    break;
            }
            // The sprite key is "reward_icon_" followed by the enum member's name, because
            // string.Concat calls ToString on the enum value.
            return GameGlobal.Assets.RewardSprites.Get(string.Concat("reward_icon_" , emojiType)) ;
        }

        #endregion

        /// <summary>
        /// 格式化任务倒计时显示数据
        /// </summary>
        public string FormatTaskDownCount(long date)
        {

            // These are seconds: the input is a remaining time in seconds.
            long daySeconds = 24 * 3600;
            long hourSeconds = 3600;

            string countDownStr = "";

            // date / daySeconds is integer division done before the float cast. For example, 90061
            // seconds gives 1 day, then 1 hour, 1 minute and 1 second from the remainders below.
            var leaveD = (int)Math.Floor((float)(date / daySeconds));//天
            var lestH = (int)Math.Floor((date - daySeconds * leaveD) / (float)hourSeconds); //小时
            var lestM = (int)Math.Floor((date - (daySeconds * leaveD + lestH * hourSeconds)) / (float)60);//分钟

            var lestS = date - (daySeconds * leaveD + lestH * hourSeconds + lestM * 60); //秒
            // Clamps the seconds so a negative date never shows a negative seconds value.
            lestS = lestS < 0 ? 0 : lestS;
            // Only times strictly longer than one day use the localized days-and-hours text. For
            // example, 90061 produces Task.time with 1 and 1.
            if (date > daySeconds)
            {//显示开启时间
                countDownStr = Language.GetText("Task.time", StringUtils.ToString(leaveD), StringUtils.ToString(lestH));
            }
            else
            {//显示时分秒
                // Up to one day, the output is a zero-padded HH:MM:SS string. For example, 3725
                // seconds becomes "01:02:05".
                countDownStr = lestH < 10 ? ("0" + lestH) : StringUtils.ToString(lestH);
                countDownStr += (lestM < 10 ? (":0" + lestM) : (":"  + lestM));
                countDownStr += (lestS < 10 ? (":0" + lestS) : (":"  + lestS));
            }

            return countDownStr;
        }


        /// <summary>
        /// 清除抽奖记录(解决没有点击关闭时 中奖记录数据实时更新问题)
        /// </summary>
        public void ClearHistoryLottery()
        {
            // Resets the self page counter and empties the list, so the next
            // RequestSelfLotteryHistory starts merging into an empty list.
            s_selfHistoryCurrentPage = 1;
            _selfHistoryLotteryList.Clear();
        }

        /// <summary>
        /// 取消当前所有请求
        /// </summary>
        public void CancelCurrnRequest()
        {
            // Each cancel is raised as an event keyed by endpoint URL and covers the six listed
            // endpoints. Callbacks for requests that are cancelled never run, so the caches stay
            // as they were.
            EventCenter.Invoke(EventNames.CancelHttpRequest, new HTTPCancelData("task/noviceList", ""));
            EventCenter.Invoke(EventNames.CancelHttpRequest, new HTTPCancelData("task/dailyList", ""));
            EventCenter.Invoke(EventNames.CancelHttpRequest, new HTTPCancelData("task/dailyPack", ""));
            EventCenter.Invoke(EventNames.CancelHttpRequest, new HTTPCancelData("task/drawingConfig", ""));
            EventCenter.Invoke(EventNames.CancelHttpRequest, new HTTPCancelData("task/drawingGlobalHistory", ""));
            EventCenter.Invoke(EventNames.CancelHttpRequest, new HTTPCancelData("task/drawingSelfHistory", ""));
        }

        #region Utils
        /// <summary>
        /// Shared page size, sent as pageCount and used as the divisor for page counts.
        /// </summary>
        public static int pageSize = 10;
        #endregion

        /// <summary>
        /// After this, the Get methods have no cached copy to deliver first, and the next response
        /// is always treated as changed because the compare strings are empty.
        /// </summary>
        public void ClearAllData()
        {
            _noviceTaskCacheData = null;
            _noviceTaskCacheStr = "";
            _taskCacheData = null;
            _taskCacheStr = "";
            _taskLotteryCacheData = null;
            _taskLotteryCacheStr = "";
            _lastWeekLotteryCacheData = null;
            _lastWeekLotteryCacheStr = "";
            _lastWeekLotteryList.Clear();
            _thisWeekLotteryList.Clear();
            _selfHistoryLotteryList.Clear();
        }

    }

    /// <summary>
    /// 任务 数据
    /// </summary>
    public class TaskItemData
    {
        // 任务类型 - 通过对象多传入一个任务类型参数(保证兼容)
        public TaskType type;
        public int id;
        public string name;
        public JumpActionItem action;
        public int goal;
        public int progress;
        public long activation;
        /// <summary>
        /// Status values read by TaskItem: 1 shows the go button, 2 shows the claim button, and 3
        /// marks the task as received.
        /// </summary>
        public int status;
        public string reward;

        /// <summary>
        /// Parsed lazily from the reward string on the first call and then reused. Changes to
        /// reward after that first call are not picked up.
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
    /// 任务 奖励数据数据
    /// </summary>
    public class TaskRewardData
    {
        public TaskType type;
        public int id;
        public long activation;
        public int status;

        /// <summary>
        /// Filled from the reward response JSON and not read in this class.
        /// </summary>
        public int hammer;
        public string reward;

        //动画化 传值
        public Vector3 itemPos;
        /// <summary>
        /// Lazy and reused, like TaskItemData, so itemPos can travel with the same object to the
        /// reward animation event.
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
    ///  礼包数据
    /// </summary>
    public class TaskPackItemData
    {
        public int id;
        public long activation;
        public int status;
        public string reward;
        //1:金币 2:钻石 3;银空 4:汽车 5:iphone 6:魔法表情
        public int animId = 1;

        /// <summary>
        /// Parsed lazily from reward on first use and kept for later calls.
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
    /// 新手任务 数据
    /// </summary>
    public class TaskNoviceData
    {
        public long remain;
        public int nextTask;

        /// <summary>
        /// Novice tasks are passed on as parsed and are not filtered by action type.
        /// </summary>
        public List<TaskItemData> list;
    }

    /// <summary>
    /// 每日任务 数据
    /// </summary>
    public class TaskDailyData
    {
        /// <summary>
        /// Replaced by RequsatTaskInfo with only the tasks whose action type is enabled.
        /// </summary>
        public List<TaskItemData> taskList;

        public List<TaskPackItemData> packList;

        public int propActivation;
        public long curActivation;
        //活动时间截止
        public long remain;
        public string rule;
    }

    /// <summary>
    /// 任务抽奖 中奖数据
    /// </summary>
    public class TaskWoldLotteryRecoreItemData
    {
        public int id;
        public string uid;
        /// <summary>
        /// 玩家昵称
        /// </summary>
        public string name;
        /// <summary>
        /// 玩家头像
        /// </summary>
        public string avatar;
        /// <summary>
        /// 玩家性别
        /// </summary>
        public string gender;
        public int vipLevel;
        /// <summary>
        /// 奖品图片
        /// </summary>
        public string prizeImg;
    }

    /// <summary>
    /// 任务抽奖 个人中奖数据
    /// </summary>
    public class TaskLotteryRewardRecoreItemData
    {
        /// <summary>
        /// 中奖时间
        /// </summary>
        public string time;
        /// <summary>
        /// 领奖状态 0未领取 1已领取
        /// </summary>
        public int status;
        public string reward;
        /// <summary>
        /// Lazily built from reward on the first GetRewardDatas call.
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
    /// 任务抽奖 奖品数据
    /// </summary>
    public class TaskLotteryReward
    {
        /// <summary>
        /// 记录转盘格子index 服务器不存在
        /// </summary>
        public int index;
        public int id;
        public int type;
        public string name;
        public string img;
        public int distribution;
        /// <summary>
        /// 数值
        /// </summary>
        public long count;
        public string pin;
        /// <summary>
        /// 0:无特效 1：大奖特效
        /// </summary>
        public int specialEffect;
    }

    /// <summary>
    /// 任务抽奖 中奖奖品数据
    /// </summary>
    public class TaskLotteryEggReward
    {
        public int id;
        public string date;
        public string prize;
        /// <summary>
        /// 物流单号
        /// </summary>
        public string deliverID;
        /// <summary>
        /// 通过接口请求-
        /// 物流状态：0未完成 1已完成 2 处理中 3待输入手机
        /// </summary>
        public GoodsDeliverStatus status;

        /// <summary>
        /// The hammer count after a draw, copied into the cached lottery config.
        /// </summary>
        public int curHammer;

        private GoodsRewardItem rewardItem;
        /// <summary>
        /// prize holds a JSON string. It is parsed into a GoodsRewardItem on the first call and
        /// cached for later calls.
        /// </summary>
        public GoodsRewardItem GetRewardItem()
        {
            if (rewardItem == null)
            {
                rewardItem = JsonMapper.ToObject<GoodsRewardItem>(prize);
            }
            return rewardItem;
        }
    }

    /// <summary>
    /// 任务抽奖 配置数据
    /// </summary>
    public class TaskLotteryConfig
    {
        /// <summary>
        /// 活动时间截止 从开始到结束的秒数(开启情况下才存在)
        /// 开启情况下 当前时间小于开始时间 为未开始 大于开始小于结束 为 开启中 再显示
        /// </summary>
        public long remain;
        public string rule;
        /// <summary>
        /// Each prize fills as many grid cells as its distribution value when GetLotteryRewardList
        /// builds the grid.
        /// </summary>
        public List<TaskLotteryReward> prizes;
        public int needHammer;
        public int curHammer;
        /// <summary>
        /// row * col is the total number of grid cells that GetLotteryRewardList fills.
        /// </summary>
        public int row;
        public int col;
        public List<int> openDay;
        public List<long> openTime;

    }

    /// <summary>
    /// 任务抽奖 全服中奖记录数据
    /// </summary>
    public class TaskWoldLotteryRecoreData
    {
        public string date;
        public List<TaskWoldLotteryRecoreItemData> list;
        public int pages;
    }
}
