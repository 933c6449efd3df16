/*
 * Keeps lucky-charge state in static fields and refreshes it by posting HTTP requests through
 * EventCenter. Each request carries a callback that treats return code 0 as success and parses the
 * reply's "info" field with LitJson. The info, history and personal-log requests replace the
 * cached data. The history and log requests also keep the raw reply text, and skip both parsing
 * and the success callback when that text is unchanged. The latest-result request caches nothing
 * and opens either a dialog or the reward window. Getters return the cache, creating empty values
 * in place of null, and ClearAllData resets everything, including the raw texts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DummyWorld;

namespace Modules_Lobby
{
public class LuckyChargeInfo
{
    static List<LuckyChargeRecordData> luckyRecords = new List<LuckyChargeRecordData>();
    static List<LuckyChargeMyRecordData> myLuckyRecords = new List<LuckyChargeMyRecordData>();
    static LuckyChargeData luckyChargeData = new LuckyChargeData();
    /// <summary>
    /// Holds the raw "info" text of the last applied history reply; a new reply is compared with it
    /// to skip unchanged data.
    /// </summary>
    static string luckyRecordsStr = string.Empty;
    static string myLuckyRecordsStr = string.Empty;

    public static void ReqLuckyChargeInfo(Action succeCallback = null, Action failCallback = null)
    {
        HTTPReqData reqData = new HTTPReqData();
		reqData.url = "luckypay/info";
		reqData.wwwForm = new WWWForm();
		// Runs when the reply arrives. The cached info is replaced only on code 0, so a failed
		// request keeps the previous value.
		reqData.callback = delegate(int retCode, LitJson.JsonData jsonData) {
            if(retCode == 0){
                luckyChargeData = LitJson.JsonMapper.ToObject<LuckyChargeData>(StringUtils.ToString(jsonData["info"], ""));
                succeCallback?.Invoke();
            }else{
                failCallback?.Invoke();
            }
        };
        EventCenter.Invoke("EventNames.HttpPost", reqData);
    }

    public static void ReqLuckyChargeRecord(Action succeCallback = null, Action failCallback = null){
        // When records are already cached, the success callback fires at once. It fires a second
        // time only if the server reply differs from the cached text; an unchanged reply adds no
        // further call.
        if(luckyRecords != null && luckyRecords.Count > 0){
            succeCallback?.Invoke();
        }
        HTTPReqData reqData = new HTTPReqData();
		reqData.url = "luckypay/history";
		reqData.wwwForm = new WWWForm();
		reqData.callback = delegate(int retCode, LitJson.JsonData jsonData) {
            if(retCode == 0){
                string tmpStr = StringUtils.ToString(jsonData["info"], "");
                // An empty cached text means nothing has been applied yet, so the first successful
                // reply is always parsed and reported.
                if(!string.IsNullOrEmpty(luckyRecordsStr) && luckyRecordsStr == tmpStr) return;
                luckyRecordsStr = tmpStr;
                luckyRecords = JsonMapper.ToObject<List<LuckyChargeRecordData>>(tmpStr);
                succeCallback?.Invoke();
            }else{
                failCallback?.Invoke();
            }
        };
        EventCenter.Invoke("EventNames.HttpPost", reqData);
    }

    public static void ReqLuckyChargeMyRecord(Action succeCallback = null, Action failCallback = null){
        // Follows the same cache-first, compare-then-replace flow as the history request, using
        // myLuckyRecordsStr.
        if(myLuckyRecords != null && myLuckyRecords.Count > 0){
            succeCallback?.Invoke();
        }
        HTTPReqData reqData = new HTTPReqData();
		reqData.url = "luckypay/logs";
		reqData.wwwForm = new WWWForm();
		reqData.callback = delegate(int retCode, LitJson.JsonData jsonData) {
            if(retCode == 0){
                string tmpStr = StringUtils.ToString(jsonData["info"], "");
                if(!string.IsNullOrEmpty(myLuckyRecordsStr) && myLuckyRecordsStr == tmpStr) return;
                myLuckyRecordsStr = tmpStr;
                myLuckyRecords = JsonMapper.ToObject<List<LuckyChargeMyRecordData>>(StringUtils.ToString(jsonData["info"], ""));
                succeCallback?.Invoke();
            }else{
                failCallback?.Invoke();
            }
        };
        EventCenter.Invoke("EventNames.HttpPost", reqData);
    }

    public static void ReqLuckyChargeResult(bool isTimeEnd, Action<List<LuckyChargeMyRecordData>> succeCallback = null, Action failCallback = null){
        HTTPReqData reqData = new HTTPReqData();
		reqData.url = "luckypay/latest";
		reqData.wwwForm = new WWWForm();
		reqData.callback = delegate(int retCode, LitJson.JsonData jsonData) {
            if(retCode == 0){
                List<LuckyChargeMyRecordData> retList = JsonMapper.ToObject<List<LuckyChargeMyRecordData>>(StringUtils.ToString(jsonData["info"], ""));
                // Only the first entry decides the popup. Status 1 shows the not-won dialog, and
                // only when isTimeEnd is true. Status 2 opens the reward window with the whole
                // list. Any other status shows nothing.
                if(retList != null && retList.Count > 0){
                    LuckyChargeMyRecordData retData = retList[0];
                    if(retData != null){
                        //1-未中奖,2-中奖
                        if(retData.logStatus == 1){
                            if(isTimeEnd){
                                UIDialogNormal.Show(Language.GetText("LuckyCharge.notWin"));
                            }
                        }else if(retData.logStatus == 2){
                            UISingletonWindow<UILuckChargeReward>.Instance.Open(retList);
                        }
                    }
                }
                // Runs on every code-0 reply, including when the list is empty or null.
                succeCallback?.Invoke(retList);
            }else{
                failCallback?.Invoke();
            }
        };
        EventCenter.Invoke("EventNames.HttpPost", reqData);
    }


    public static LuckyChargeData GetLuckyChargeData()
    {
        // The getters replace a null cache with an empty value, so callers always receive a
        // non-null object.
        if(luckyChargeData != null) return luckyChargeData;
        
        return luckyChargeData = new LuckyChargeData();
    }

    public static List<LuckyChargeRecordData> GetLuckyChargeRecord()
    {
        if(luckyRecords != null) return luckyRecords;

        return luckyRecords = new List<LuckyChargeRecordData>();
    }

    public static List<LuckyChargeMyRecordData> GetMyLuckyChargeRecord()
    {
        if(myLuckyRecords != null) return myLuckyRecords;

        return myLuckyRecords = new List<LuckyChargeMyRecordData>();
    }

    /// <summary>
    /// Resetting the raw texts means the next history and log replies are parsed and reported even
    /// if they match the old ones.
    /// </summary>
    public static void ClearAllData(){
        luckyRecords = new List<LuckyChargeRecordData>();
        myLuckyRecords = new List<LuckyChargeMyRecordData>();
        luckyChargeData = new LuckyChargeData();
        luckyRecordsStr = string.Empty;
        myLuckyRecordsStr = string.Empty;
    }
}
}
