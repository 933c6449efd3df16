/*
 * A singleton that requests and caches charge lottery data from the "paycarousel" endpoints: the
 * lottery info, the jackpot info and the win broadcast list. Each getter first returns any cached
 * data, then requests fresh data, and the reply text is kept so an unchanged reply is dropped
 * without a callback. Draw results from RequestChargeLotteryReward are not cached. Failed requests
 * show an error tip and call the fail callback.
 */
using ValleZo;
using Engine;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
    public class ChargeLotteryInfo : Singleton<ChargeLotteryInfo>
    {
        /// <summary>
        /// Created up front, so the broadcast cache is tested by its historyList being null rather
        /// than by the object.
        /// </summary>
        private ChargeLotteryRewardBroadcastData _cacheChargeLotteryRewardHistoryData = new ChargeLotteryRewardBroadcastData();
        private ChargeLotteryInfoData _cacheChargeLotteryData;
        private string _cacheChargeLotteryStr;
        private ChargeLotteryJackpotInfoData _cacheChargeLotteryJackpotData;
        private string _cacheChargeLotteryJackpotStr;
        private string _cacheChargeLotteryRewardHistoryStr;
        /// <summary>
        /// The flag passed to the callback is false on the cached call and true on the network call
        /// that follows one. A true flag therefore means cached data was already delivered before
        /// this fresh data.
        /// </summary>
        public void GetChargeLotteryInfo(Action<ChargeLotteryInfoData, bool> succeCallback = null, Action failCallback = null)
        {
            bool isCache = false;
            if (_cacheChargeLotteryData != null)
            {
                succeCallback?.Invoke(_cacheChargeLotteryData, isCache);
                isCache = true;
            }
            RequestChargeLotteryInfo(succeCallback, failCallback, isCache);
        }

        private void RequestChargeLotteryInfo(Action<ChargeLotteryInfoData, bool> succeCallback = null, Action failCallback = null, bool isCache = false)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "paycarousel/info";
            reqData.wwwForm = new WWWForm();
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // A reply whose "info" text equals the last one returns with no callback, so
                    // when cached data was already delivered the caller hears nothing more.
                    if (!string.IsNullOrEmpty(_cacheChargeLotteryStr) && _cacheChargeLotteryStr == StringUtils.ToString(jsonData["info"])) return;
                    _cacheChargeLotteryStr = StringUtils.ToString(jsonData["info"]);
                    _cacheChargeLotteryData = JsonMapper.ToObject<ChargeLotteryInfoData>(StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(_cacheChargeLotteryData, isCache);
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public void RequestChargeLotteryReward(long configId, Action<ChargeLotteryRewardData> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "paycarousel/lottery";
            reqData.wwwForm = new WWWForm();
            // The config id goes up as a string form field; each call asks for a new draw and its
            // result is passed on without being cached.
            reqData.wwwForm.AddField("configId", StringUtils.ToString(configId));
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    ChargeLotteryRewardData rewardData = JsonMapper.ToObject<ChargeLotteryRewardData>(StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(rewardData);
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Unlike the other getters, the success callback here gets no cache flag, so the caller
        /// cannot tell the cached call from the fresh one.
        /// </summary>
        public void GetChargeLotteryJackpot(Action<ChargeLotteryJackpotInfoData> succeCallback = null, Action failCallback = null)
        {
            bool isCache = false;
            if (_cacheChargeLotteryJackpotData != null)
            {
                succeCallback?.Invoke(_cacheChargeLotteryJackpotData);
                isCache = true;
            }
            RequestChargeLotteryJackpot(succeCallback, failCallback, isCache);
        }

        private void RequestChargeLotteryJackpot(Action<ChargeLotteryJackpotInfoData> succeCallback = null, Action failCallback = null, bool isCache = false)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "paycarousel/jackpot";
            reqData.wwwForm = new WWWForm();
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The same rule as the info request: an unchanged reply is dropped without a
                    // callback.
                    if (!string.IsNullOrEmpty(_cacheChargeLotteryJackpotStr) && _cacheChargeLotteryJackpotStr == StringUtils.ToString(jsonData["info"])) return;
                    _cacheChargeLotteryJackpotStr = StringUtils.ToString(jsonData["info"]);
                    _cacheChargeLotteryJackpotData = JsonMapper.ToObject<ChargeLotteryJackpotInfoData>(StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(_cacheChargeLotteryJackpotData);
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public void GetChargeLotteryRewardBroadcast(Action<ChargeLotteryRewardBroadcastData, bool> succeCallback = null, Action failCallback = null)
        {
            bool isCache = false;
            // A null historyList means no list was ever loaded; an empty list still counts as
            // cached.
            if (_cacheChargeLotteryRewardHistoryData.historyList != null)
            {
                succeCallback?.Invoke(_cacheChargeLotteryRewardHistoryData, isCache);
                isCache = true;
            }
            RequestChargeLotteryRewardBroadcast(succeCallback, failCallback, isCache);
        }

        private void RequestChargeLotteryRewardBroadcast(Action<ChargeLotteryRewardBroadcastData, bool> succeCallback = null, Action failCallback = null, bool isCache = false)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "paycarousel/scrollLog";
            reqData.wwwForm = new WWWForm();
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    if (!string.IsNullOrEmpty(_cacheChargeLotteryRewardHistoryStr) && _cacheChargeLotteryRewardHistoryStr == StringUtils.ToString(jsonData["info"])) return;
                    _cacheChargeLotteryRewardHistoryStr = StringUtils.ToString(jsonData["info"]);
                    // Only the list is replaced, so the cached object keeps its identity for
                    // callers that kept it.
                    _cacheChargeLotteryRewardHistoryData.historyList = JsonMapper.ToObject<List<string>>(StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(_cacheChargeLotteryRewardHistoryData, isCache);
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }
    }
}
