/*
 * Fetches and caches the novice reward schedule and claims a single day's reward. Both requests
 * are built as an HTTPReqData and passed to whatever listens for the "EventNames.HttpPost" event.
 * The schedule lives in one static list shared by all callers. That list is filled only when the
 * schedule request returns code 0, and ClearData drops it. A successful claim also turns off the
 * lobby "novice" red dot and the welfare center's novice tab dot.
 */
using System;
using System.Collections.Generic;
using ValleZo;
using UnityEngine;
using LitJson;

//新手奖励数据详情
namespace Modules_Lobby{
    public class NoviceRewardInfo : Singleton<NoviceRewardInfo>
    {
        /// <summary>
        /// Null until the first successful schedule response, and null again after ClearData.
        /// </summary>
        private static List<NoviceRewardSingleDayData> s_rewardData;

        public static void GetRewardData(System.Action<List<NoviceRewardSingleDayData>> successCallback)
        {
            // When a list is already cached, the callback runs at once with it. The request below
            // still goes out, so on success the callback runs a second time with the fresh list.
            if (s_rewardData != null) successCallback?.Invoke(s_rewardData);
            RequestRewardData(successCallback);
        }

        /// <summary>
        /// 请求每日签到数据
        /// </summary>
        public static void RequestRewardData(System.Action <List<NoviceRewardSingleDayData>> successCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "novice/get_reward_info";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                // A non-zero code leaves the cache as it was and does not call the callback.
                if (retCode == 0)
                {
                    s_rewardData = JsonMapper.ToObject<List<NoviceRewardSingleDayData>>(jsonData["info"]["DayInfo"].ToString(""));
                    successCallback?.Invoke(s_rewardData);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }
        
        /// <summary>
        /// 请求签到领奖
        /// </summary>
        /// <param name="day">领奖的天数</param>
        /// <param name="successCallback"></param>
        public static void RequestGetReward(int day, System.Action<RewardDatas> successCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "novice/get_reward";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("day", day);
            reqData.wwwForm = wwwForm;
            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                if (retCode == 0)
                {
                    RewardDatas rewardData = new RewardDatas(jsonData["info"]["Reward"].ToString(""));
                    successCallback?.Invoke(rewardData);
                    LobbyMgr.Instance.UpdateLobbyRedDotValue("novice",false);
                    EventCenter.Invoke("LobbyEventNames.EvtRefreshWelfareCenterTabRedDots", new WelfareTabRedDotData(WelfareType.NoviceReward,false));
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// This instance method resets the static cache, so the next GetRewardData call waits for
        /// the server before calling back.
        /// </summary>
        public void ClearData()
        {
            if (s_rewardData == null) return;
            s_rewardData.Clear();
            s_rewardData = null;
        }
    }    
}
