/*
 * Reads the online-reward state and claims the next online reward. Each request is an HTTPReqData
 * with an empty form, posted through the "EventNames.HttpPost" event. Both handlers work the same
 * way: on return code 0, the "info" object is turned back into text and mapped onto a new
 * OnlineRewardData. That object goes to the success callback, and any other code calls the failure
 * callback instead. Nothing is cached, so every call goes to the server.
 */
using System;
using UnityEngine;

using DummyWorld;
using LitJson;

namespace Modules_Lobby
{
    public class OnlineRewardInfo : Singleton<OnlineRewardInfo>
    {
        /// <summary>
        /// 请求在线奖励信息
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public void RequestOnlineRewardInfo(Action<OnlineRewardData> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "online_reward/info";
            reqData.wwwForm = new WWWForm();
            reqData.callback = (int retCode, JsonData jsonData) => 
            {
                CDebug.Log(DebugType.Info, "[OnlineRewardInfo RequestOnlineRewardInfo] jsonData = {0}", StringUtils.ToString(jsonData, ""));
                if(retCode == 0)
                {
                    // The JSON node is written back to text so that LitJson can map it by field
                    // name onto nextTime, restCount, todayMaxCount, todayReceiveCount and reward.
                    OnlineRewardData onlineRewardData = JsonMapper.ToObject<OnlineRewardData>(StringUtils.ToString(jsonData["info"], ""));
                    succeCallback?.Invoke(onlineRewardData);
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// 领取在线奖励
        /// </summary>
        public void RequestRockerOnlineReward(Action<OnlineRewardData> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            // The receive request sends no fields; its reply has the same shape as the info reply
            // and gives the state after claiming.
            reqData.url = "online_reward/receive";
            reqData.wwwForm = new WWWForm();

            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                CDebug.Log(DebugType.Info, "[OnlineRewardInfo RequestOnlineRewardInfo] jsonData = {0}", StringUtils.ToString(jsonData, ""));
                if (retCode == 0)
                {
                    OnlineRewardData onlineRewardData = JsonMapper.ToObject<OnlineRewardData>(StringUtils.ToString(jsonData["info"], ""));
                    succeCallback?.Invoke(onlineRewardData);
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }



    }

}
