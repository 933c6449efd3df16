/// <summary>
/// 通用get post, 无返回值 or 只做弹窗提示的server 接口
/// </summary>
using System;
using LitJson;
using UnityEngine.Events;
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;


namespace Modules_Lobby
{
    /// <summary>
    /// Static request helpers that all follow one pattern: build an HTTPReqData, attach a retCode
    /// callback and dispatch it through EventCenter. Several write directly into Global
    /// (serverData, serverBroadcastData, and the user's chips and gem), so code reading Global sees
    /// a response only after its callback has run.
    /// </summary>
    public class CommonFuncInfo
    {
        #region 服务器信息
        /// <summary>
        /// Fetches server info and replaces Global.serverData with the parsed info object before
        /// successCallback runs. failCallback receives no details.
        /// </summary>
        public static void RequsetServerInfo(Action successCallback = null, Action failCallback = null)
        {
            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "server/info";

            WWWForm form = new WWWForm();
            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    Global.serverData = JsonMapper.ToObject<ServerInfoData>(StringUtils.ToString(jsonData["info"]));
                    CDebug.Log(DebugType.App, "[CommonFuncInfo RequsetServerInfo] Global.serverData = {0} dummy = {1}", Global.serverData, Global.serverData.dummy.Count);
                    if (successCallback != null)
                    {
                        successCallback.Invoke();
                    }
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }

        /// <summary>
        /// Loads the list of broadcast endpoints into Global.serverBroadcastData and passes that
        /// same list to successCallback. It is dispatched under HTTP_POST_WITHOUT_CANCEL instead of
        /// HttpPost, so it reaches whichever handler listens for that event name.
        /// </summary>
        public static void RequsetServerBroadcastInfo(Action<List<NetWorkEndPoint>> successCallback = null, Action failCallback = null)
        {
            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "server/broadcast";

            WWWForm form = new WWWForm();
            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    Global.serverBroadcastData = JsonMapper.ToObject<List<NetWorkEndPoint>>(StringUtils.ToString(jsonData["info"]));
                    successCallback?.Invoke(Global.serverBroadcastData);
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HTTP_POST_WITHOUT_CANCEL", httpData);
        }
        #endregion

        #region  ReqeustSendDealerChips
        /// <summary>
        /// Posts the seat id for a chip send. Success needs no local change. Only retCode 10008 is
        /// shown to the user, as a top tip with localized text; any other failure code is dropped
        /// silently.
        /// </summary>
        public static void ReqeustSendDealerChips(int seatId)
        {
            WWWForm form = new WWWForm();
            form.AddField("seatId", seatId);

            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "prop_shop/sentChips";
            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                }
                else if (retCode == 10008)
                {
                    UITopTip.Show(Language.GetText("Nineke.sendChipNotEnough"), null, 2, true);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }
        #endregion

        #region 主动同步筹码
        /// <summary>
        /// Pulls the user's current chips and gem from user/property and writes both into
        /// Global.user. It then raises EvtUserChipsChange so listeners can refresh from the new
        /// values. A failure leaves Global.user untouched and raises no event.
        /// </summary>
        public static void ReqeustSyncChips()
        {
            WWWForm form = new WWWForm();

            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "user/property";
            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    Global.user.chips = jsonData["info"]["chips"].ToLong();
                    Global.user.gem = jsonData["info"]["gem"].ToLong();

                    EventCenter.Invoke("LobbyEventNames.EvtUserChipsChange", null);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }
        #endregion

        #region --------------------支付相关-------------------
        /// <summary>
        /// Reports a payment click. The result is only logged and never reaches the caller.
        /// </summary>
        public static void PayPreClick(int type, string paymentId)
        {
            WWWForm form = new WWWForm();
            form.AddField("paymentId", paymentId);
            form.AddField("type", type);

            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "pay/preClick";
            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    CDebug.Log("PayPreClick send success");
                }
                else
                {
                    CDebug.Log("PayPreClick send fail");
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }
        #endregion

        #region TableListRankData
        /// <summary>
        /// Two caches keyed by the boxed RankActivityType. One holds the parsed rank data; the
        /// other holds the raw info JSON it came from, which is compared to detect unchanged
        /// responses. The request callback always writes both together.
        /// </summary>
        static Dictionary<object, object> _tableListRankCache = new Dictionary<object, object>();
        static Dictionary<object, string> _tableListRankCacheStr = new Dictionary<object, string>();
        /// <summary>
        /// Serves cached rank data first, then always refreshes. If an entry exists, succeCallback
        /// runs at once with the cached object, and runs again later only if the server's info JSON
        /// differs from the cached string. With no entry, it runs only after the request succeeds.
        /// </summary>
        public static void GetTableListRankData(RankActivityType type, Action<TableListRankData> succeCallback = null, Action failCallback = null)
        {
            if (_tableListRankCache.ContainsKey(type))
            {
                if (succeCallback != null)
                {
                    succeCallback((TableListRankData)_tableListRankCache[type]);
                }
            }
            RequestTableListRankData(type, succeCallback, failCallback);
        }

        private static void RequestTableListRankData(RankActivityType type, Action<TableListRankData> succeCallback = null, Action failCallback = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("gameType", (int)type);

            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "integralRank/getUserRank";
            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    string jsonInfo = StringUtils.ToString(jsonData["info"]);
                    // An unchanged response returns early, with no parse, no cache write and no
                    // callback, so a caller that already got the cached copy is not notified a
                    // second time.
                    if (_tableListRankCacheStr.ContainsKey(type) && _tableListRankCacheStr[type] == jsonInfo)
                    {
                        return;
                    }
                    TableListRankData RankData = JsonMapper.ToObject<TableListRankData>(StringUtils.ToString(jsonData["info"]));
                    // An existing entry is replaced through the indexer. Add is used only for a
                    // new type, because Add throws on a duplicate key.
                    if (_tableListRankCacheStr.ContainsKey(type))
                    {
                        _tableListRankCacheStr[type] = jsonInfo;
                        _tableListRankCache[type] = RankData;
                    }
                    else
                    {
                        _tableListRankCacheStr.Add(type, jsonInfo);
                        _tableListRankCache.Add(type, RankData);
                    }

                    if (succeCallback != null)
                    {
                        succeCallback(RankData);
                    }
                }
                else
                {
                    CDebug.Log("PayPreClick send fail");
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }
        #endregion

        #region RoomRankActivityData
        /// <summary>
        /// Asks for the user's rank in one game type. Success requires retCode 0 and both info and
        /// info.rank to be present. If any of these is missing, failCallback runs, so a null rank
        /// never reaches ToInt.
        /// </summary>
        public static void RequestRoomRankActivityDataByType(RankActivityType type, Action<int> succeCallback = null, Action failCallback = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("gameType", (int)type);

            HTTPReqData httpData = new HTTPReqData();
            httpData.url = "integralRank/getGameRank";
            httpData.wwwForm = form;
            httpData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0 && jsonData["info"] != null && jsonData["info"]["rank"] != null)
                {
                    int myrank = jsonData["info"]["rank"].ToInt();

                    if (succeCallback != null)
                    {
                        succeCallback(myrank);
                    }
                }
                else
                {
                    if (failCallback != null)
                    {
                        failCallback();
                    }
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", httpData);
        }
        #endregion

    }
}
