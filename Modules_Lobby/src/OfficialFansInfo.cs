/*
 * Fetches the community fan-activity list and claims its rewards over HTTP. Each call builds an
 * HTTPReqData with a relative url and form and posts it through the "EventNames.HttpPost" event.
 * The response comes back to its callback as a return code and JSON. GetOfficialFansInfo returns
 * the cached list at once if there is one, then always asks the server again. The static
 * RequestGetReward keeps no state.
 */
using System;
using System.Collections.Generic;
using LitJson;
using DummyWorld;
using UnityEngine;

namespace Modules_Lobby
{
    public class OfficialFansInfo:Singleton<OfficialFansInfo>
    {
        // 本地缓存
        List<OfficialFansItemData> _officialFansCacheData;
        /// <summary>
        /// Raw "info" text of the last accepted response; a new response counts as changed only if
        /// its text differs from this.
        /// </summary>
        string _officialFansCacheStr;

        // 最外层调用
        public void GetOfficialFansInfo(Action<List<OfficialFansItemData>, bool> successCallback = null, Action failCallback = null)
        {
            // With a cache the success callback can run twice: here with isCache false, then after
            // the request with isCache true if the data changed.
            bool isCache = false;
            // 缓存数据存在返回缓存数据
            if (_officialFansCacheData != null)
            {
                successCallback?.Invoke(_officialFansCacheData, isCache);
                isCache = true;
            }
            // 请求最新数据
            RequsetOfficialFansInfo(successCallback, failCallback, isCache);
        }

        /// <summary>
        /// 拉取粉丝活动信息
        /// </summary>
        /// <param name="successCallback"></param>
        /// <param name="failCallback"></param>
        void RequsetOfficialFansInfo(Action<List<OfficialFansItemData>, bool> successCallback = null, Action failCallback = null, bool isCache = false)
        {
            HTTPReqData reqData = new HTTPReqData();           
            reqData.url = "community/info";
            WWWForm form = new WWWForm();
            reqData.wwwForm = form;
            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                CDebug.Log(DebugType.Info, "[OfficialFansInfo RequsetOfficialFansInfo] retCode = {0} _officialFansCacheStr = {1}", retCode, _officialFansCacheStr);
                if (retCode == 0)
                {
                    // An identical response returns early, so a caller that already shows the
                    // cached list is not called again.
                    if (!string.IsNullOrEmpty(_officialFansCacheStr) && StringUtils.ToString(jsonData["info"], "") == _officialFansCacheStr)
                    {
                        return;
                    }
                    _officialFansCacheStr = StringUtils.ToString(jsonData["info"], "");
                    // The parsed list replaces the cache, and this same list object is what
                    // callers receive.
                    _officialFansCacheData = JsonMapper.ToObject<List<OfficialFansItemData>>(StringUtils.ToString(jsonData["info"]["list"], ""));
                    CDebug.Log(DebugType.Info, "[OfficialFansInfo RequsetOfficialFansInfo] successCallback");
                    successCallback?.Invoke(_officialFansCacheData, isCache);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public static void RequestGetReward(int type, Action<RewardDatas> successCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "community/receiveReward";
            WWWForm form = new WWWForm();
            form.AddField("type", type);
            reqData.wwwForm = form;
            reqData.callback = (int retCode, JsonData jsonData) =>
            {
                if (retCode == 0)
                {
                    RewardDatas agr = new RewardDatas(StringUtils.ToString(jsonData["info"]["reward"], ""));
                    successCallback?.Invoke(agr);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

    }
}
