/*
 * Keeps the static client-side cache for the exchange feature: goods list, global and own exchange
 * records, tasks, honor rankings and the paged rank list. It also holds two guide-progress steps
 * that are mirrored to the remote cache. Each Req method builds an HTTPReqData with a URL, form
 * and callback and hands it to the EventCenter HttpPost event. In the callback, a retCode of 0
 * stores any parsed data and runs the success callback, and any other code runs the failure
 * callback. Overloads taking isForceReq skip the request when usable cached data exists. Get
 * methods other than GetGoodsById substitute empty objects for null, and ClearAllData resets the
 * cache.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using Games;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    public class LuckyCardInfo
    {
        #region 网络数据

        /// <summary>
        /// Goods shown by LuckyCardExchangePanel; each successful reload replaces it with a new
        /// list kept sorted by descending sort value.
        /// </summary>
        private static List<LuckyCardGoodsItemData> luckyCardExchangeGoods = new List<LuckyCardGoodsItemData>();
        /// <summary>
        /// Global exchange records; after UpdateAllRecords, oldLuckyCardRecords may hold this same
        /// list object.
        /// </summary>
        private static List<LuckyCardRecordData> luckyCardRecords = new List<LuckyCardRecordData>();

        /// <summary>
        /// Replaced only when a reload brings more records or a different newest order.
        /// </summary>
        private static List<LuckyCardRecordData> oldLuckyCardRecords = new List<LuckyCardRecordData>();//用于轮播

        private static List<LuckyCardMyRecordData> luckyCardMyRecords = new List<LuckyCardMyRecordData>();

        /// <summary>
        /// Cleared and refilled in place, so callers holding the list see updates.
        /// </summary>
        private static List<LuckyCardTaskData> taskList = new List<LuckyCardTaskData>();

        private static LuckyCardHonorData honorData = new LuckyCardHonorData();

        private static List<LuckyCardRankData> rankList = new List<LuckyCardRankData>();
        /// <summary>
        /// Replaced only when a rank response carries a non-empty info.me.
        /// </summary>
        private static LuckyCardRankData myRankData = new LuckyCardRankData();

        public static LuckyCardRankType rankCurrentType;      //当前获取排行榜类型
        /// <summary>
        /// Zero-based page index that ReqRankList uses to compute the rank range it requests.
        /// </summary>
        public static int rankCurrentPage = 0;                //当前页数（总数/单页数量）
        public static int rankPageSize = 10;                  //单页数量
        /// <summary>
        /// SetCurrentRankType resets this per tab, and it shrinks to the loaded count once a page
        /// comes back short.
        /// </summary>
        public static int rankTotalCount = 100;               //总数 50合成、50消耗、100今日获得

        public const int MAX_TODAY_GET_RANK_COUNT = 100;       //今日获得的最大排行数量
        public const int MAX_WEEK_GET_RANK_COUNT = 50;         //本周获得的最大排行数量
        public const int MAX_WEEK_COST_RANK_COUNT = 50;        //本周消耗的最大排行数量
        private const int MAX_SLIDER_RECORND_COUNT = 50;       //跑马灯最大记录数，只计算前50

        /// <summary>
        /// LuckyCardExchangePanel reads this during guide step 2 to pick the goods whose detail
        /// window opens.
        /// </summary>
        public static string ExchangeGuideGoodsId = string.Empty;
        #endregion

        #region 引导
        private static LuckyCardGuideStep   _curStep = LuckyCardGuideStep.Welcome;
        /// <summary>
        /// Each assignment also writes the step's integer value to the remote cache, so the guide
        /// state persists; Init reads it back.
        /// </summary>
        public static LuckyCardGuideStep CurGuideStep
        {
            get{ return _curStep; }
            set
            {
                _curStep = value;
                RemoteCacheInfo.ReqCacheUpdate("LUCKY_CARD_GUIDE_STEP", ((int)_curStep).ToString());
            }
        }
        private static LuckyCardExchangeGuideStep  _curExchangeStep = LuckyCardExchangeGuideStep.None;
        /// <summary>
        /// Uses the same write-through as CurGuideStep, under its own cache key.
        /// </summary>
        public static LuckyCardExchangeGuideStep CurExchangeGuideStep
        {
            get{ return _curExchangeStep; }
            set
            {
                _curExchangeStep = value;
                RemoteCacheInfo.ReqCacheUpdate("LUCKY_CARD_EXCHANGE_GUIDE_STEP", ((int)_curExchangeStep).ToString());
            }
        }
        #endregion

        /// <summary>
        /// Restores both guide steps from the remote cache.
        /// </summary>
        public static void Init()
        {
            string str =                RemoteCacheInfo.GetCacheByKey("LUCKY_CARD_GUIDE_STEP");
            // A missing or empty value leaves the guide step at its current value.
            if (!string.IsNullOrEmpty(str))
            {
                // Stored values above 6 collapse to Done; for example, 9 becomes Done while 4 is
                // cast directly to the enum. This branch writes the field, not the property, so
                // nothing is written back.
                if (str.ToInt(0)>6)
                {
                    _curStep =          LuckyCardGuideStep.Done;
                }
                else
                {
                    _curStep =          (LuckyCardGuideStep)str.ToInt();
                }
            }

            // Defaults to 0 when the key is absent, which leads to None.
            string exchangeStr =        RemoteCacheInfo.GetCacheByKey("LUCKY_CARD_EXCHANGE_GUIDE_STEP","0");
                if (exchangeStr.ToInt(0)>2)
                {
                    // Values above 2 other than 50 first report completion to the server, while 50
                    // skips that call. Either way the step becomes guideStep_done, and setting it
                    // through the property writes it back to the remote cache.
                    if (exchangeStr.ToInt(0) != 50)
                    {
                        LuckyCardExchangeGuideDone();
                    }
                    CurExchangeGuideStep =     LuckyCardExchangeGuideStep.guideStep_done;
                }
            else
            {
                // Setting it through the property also writes None back to the remote cache on
                // every start with a stored value of 2 or less.
                CurExchangeGuideStep =     LuckyCardExchangeGuideStep.None;
            }
        }

        /// <summary>
        /// 请求兑换商品界面数据   是否强制网络请求
        /// </summary>
        /// <param name="failCallback"></param>
        /// <param name="succeCallback"></param>
        public static void ReqLuckyCardGoodsList(bool isForceReq, Action succeCallback = null,
                                Action failCallback = null)
        {
            // Without force, a non-empty cached list satisfies the call at once; an empty cache
            // still goes to the network.
            if (!isForceReq)
            {
                if (luckyCardExchangeGoods.Count > 0)
                {
                    succeCallback?.Invoke();
                    return;
                }
            }
            // Otherwise falls through to the unconditional request, which replaces the cache on
            // success.
            ReqLuckyCardGoodsList(succeCallback, failCallback);
        }

        /// <summary>
        /// 请求兑换商品界面数据
        /// </summary>
        /// <param name="failCallback"></param>
        /// <param name="succeCallback"></param>
        public static void ReqLuckyCardGoodsList(Action succeCallback = null, 
            Action failCallback = null)
        {
            var data =                  new HTTPReqData();
            data.url =                  "foca/productList";
            var formData =              new WWWForm();
            data.wwwForm =              formData;
            data.callback =             (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The cache is replaced before parsing, so a response with no usable entries
                    // leaves an empty list.
                    luckyCardExchangeGoods = new List<LuckyCardGoodsItemData>();
                    // info.products is a JSON object whose keys are goods types, each mapping to a
                    // list of goods.
                    string productStr =                         jsonData["info"]["products"].ToString("");
                    JsonData jsondata =                         JsonMapper.ToObject(productStr);
                    foreach (string typeStr in jsondata.Keys)
                    {
                        if (jsondata[typeStr] != null)
                        {
                            var datas =                         JsonMapper.ToObject<List<LuckyCardGoodsItemData>>(jsondata[typeStr].ToString(""));
                            if (datas != null)
                            {
                                // When IsLocalPayAndUnReview is true, every type's goods are kept;
                                // otherwise only the list under the prop type's key is kept.
                                if (LobbyMgr.Instance.IsLocalPayAndUnReview())
                                {
                                    luckyCardExchangeGoods.AddRange(datas);
                                }
                                else
                                {
                                    if (typeStr == LuckyCardGoodsType.prop.ToString(""))
                                    {
                                        luckyCardExchangeGoods.AddRange(datas);
                                    }
                                }
                            }
                        }
                    }
                    // Orders by descending sort value; for example, sort values 1, 5 and 3 come
                    // out as 5, 3, 1.
                    if (luckyCardExchangeGoods.Count > 1)
                    {
                        luckyCardExchangeGoods.Sort((data1, data2) =>
                        {
                            return data2.sort.CompareTo(data1.sort);
                        });
                    }
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        /// 请求兑换记录界面数据 
        /// </summary>
        /// <param name="isForceReq">是否重新请求</param>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqLuckyCardRecordList(bool isForceReq, Action succeCallback = null, 
            Action failCallback = null)
        {
            // Cached records are reused only when the list is non-empty.
            if (!isForceReq)
            {
                if (luckyCardRecords.Count > 0)
                {
                    succeCallback?.Invoke();
                    return;
                }
            }
            ReqLuckyCardRecordList(succeCallback, failCallback);
        }

        /// <summary>
        /// 请求兑换记录界面数据 
        /// </summary>
        /// <param name="failCallback"></param>
        /// <param name="succeCallback"></param>
        public static void ReqLuckyCardRecordList(Action succeCallback = null,
                Action failCallback = null)
        {
            var data =                  new HTTPReqData();
            data.url =                  "foca/exchangeListAllV2";
            var formData =              new WWWForm();
            data.wwwForm =              formData;
            data.callback =             (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // Records are stored and passed to UpdateAllRecords only when
                    // IsLocalPayAndUnReview is true. The success callback runs either way, so
                    // callers may then read the old or an empty list.
                    if (LobbyMgr.Instance.IsLocalPayAndUnReview())
                    {
                        luckyCardRecords =                   JsonMapper.ToObject<List<LuckyCardRecordData>>(jsonData["info"]["products"].ToString(""));
                        UpdateAllRecords( luckyCardRecords);
                    }
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        ///  自已兑换记录
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqLuckyCardMyRecordList(Action succeCallback = null,
            Action failCallback = null)
        {
            var data =                  new HTTPReqData();
            data.url =                  "foca/exchangeListV2";
            var formData =              new WWWForm();
            data.wwwForm =              formData;
            data.callback =             (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // Follows the same rule as the global records: the player's own list comes
                    // from info.productsAll and is stored only when IsLocalPayAndUnReview is true.
                    if (LobbyMgr.Instance.IsLocalPayAndUnReview())
                    {
                        luckyCardMyRecords =                   JsonMapper.ToObject<List<LuckyCardMyRecordData>>(jsonData["info"]["productsAll"].ToString(""));
                    }
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        /// 请求兑换商品 
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="failCallback"></param>
        /// <param name="succeCallback"></param>
        public static void LuckyCardExchange(string productId, Action succeCallback = null,
                        Action failCallback = null)
        {
            var data =                  new HTTPReqData();
            data.url =                  "foca/exchange";
            var formData =              new WWWForm();
            formData.AddField("productId", productId);
            data.wwwForm =              formData;
            data.callback =             (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The success callback runs before the reward UI is shown and before the goods
                    // and record refreshes are triggered.
                    succeCallback?.Invoke();

                    GoodsRewardItem temRewardItem =                            JsonMapper.ToObject<GoodsRewardItem>(jsonData["info"]["reward"].ToString(""));
                    if (temRewardItem != null)
                    {
                        // Game props open UIReward. Anything else opens the goods-delivery window
                        // with the order ID and status from the response.
                        if (temRewardItem.IsGameProp())
                        {
                            //兑换筹码或游戏道具 
                            var comRewardData =          temRewardItem.ToCommonRewardDatas();
                            var chips  =                comRewardData.Chips;
                            // The chip animation is used only when the reward contains chips and
                            // the UILuckyCard window is open, because its target position comes
                            // from that window's chips icon.
                            if (chips > 0 && UISingletonWindow<UILuckyCard>.Instance.IsOpened  )
                            {
                                var animData =         new ChipsAnimData();
                                animData.openWindow =  "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCard";
                                animData.moveTargetPos = UISingletonWindow<UILuckyCard>.Instance.ChipsIconNode.position;
                                animData.isShow =       true;
                                // The start value is the current Global.user.chips minus the
                                // rewarded chips; for example, 1500 chips with a 500-chip reward
                                // animates from 1000 to 1500.
                                animData.startChips =   Global.user.chips - chips;
                                animData.endChips =     Global.user.chips;
                                UIReward.Show(comRewardData, animData);
                            }
                            else
                            {
                                UIReward.Show(comRewardData);
                            }
                        }
                        else
                        {
                            //兑换实物或非游戏道具
                            UIGoodsDeliverData gdData =  new UIGoodsDeliverData();
                            gdData.reward =  JsonMapper.ToObject<GoodsRewardItem>(jsonData["info"]["reward"].ToString(""));
                            // The reward is parsed again from the same JSON for the delivery data.
                            gdData.orderId =             jsonData["info"]["orderId"].ToString("");
                            gdData.status =              (GoodsDeliverStatus)jsonData["info"]["status"].ToInt();
                            gdData.newGet =              true;
                            gdData.orderSrc =            GoodsDeliverOrderSrc.foca;
                            GoodsDeliverInfo.GetGoodsRewardOpenWindow(gdData);
                        }
                    }
                    // Tells an open LuckyCardExchangePanel to reload the goods list, then forces a
                    // fresh global record list so UpdateAllRecords can fire the broadcast event
                    // for the new exchange.
                    EventCenter.Invoke("LobbyEventNames.EvtLuckyCardRefreshGoodsList", null );
                    ReqLuckyCardRecordList(true);                           //刷新兑换记录
                }
                else
                {
                    string tip = "";
                    // Looks up a message keyed by the return code; for example, retCode 3 reads
                    // LuckyCard.exchangeFail_3. It falls back to Common.fail when that text is
                    // empty.
                    tip =    Language.GetText("LuckyCard.exchangeFail_" + retCode, true);
                    if (string.IsNullOrEmpty(tip))
                    {
                        tip =   Language.GetText("Common.fail", true);
                    }
                     
                    UITopTip.Show(tip);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        /// 请求任务列表
        /// </summary>
        /// <param name="isForceReq">是否重新请求</param>
        /// <param name="failCallback">失败回调</param>
        /// <param name="succeCallback">成功回调</param>
        public static void ReqTaskList(bool isForceReq, Action succeCallback = null,
                    Action failCallback = null)
        {
            if (!isForceReq)
            {
                if (taskList != null && taskList.Count>0)
                {
                    succeCallback?.Invoke();
                    return;
                }
            }
            ReqTaskList(succeCallback, failCallback);
        }

        // focatask/taskList （获取任务列表）
        public static void ReqTaskList(Action succeCallback = null, Action failCallback = null)
        {
            var data =                  new HTTPReqData();
            data.url =                  "focatask/taskList";
            var formData =              new WWWForm();
            data.wwwForm =              formData;
            data.callback =             (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    var tList =         JsonMapper.ToObject<List<LuckyCardTaskData>>(jsonData["info"]["list"].ToString(""));
                    // The list is cleared in place rather than replaced, so lists already returned
                    // by GetTaskList stay current.
                    taskList.Clear();
                    for (int i = 0; i < tList.Count; i++)
                    {
                        // Drops tasks whose action type JumpToActionMgr.GameIsEnable rejects; for
                        // example, of 5 tasks with 2 rejected, 3 are kept.
                        if (JumpToActionMgr.GameIsEnable(tList[i].action.typ))
                        {
                            taskList.Add(tList[i]);
                        }
                    }
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        /// 确认当前为已读Rc兑换消息
        /// </summary>
        /// <param name="orderIds"></param>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void SetMyRecordRead(string orderIds, Action succeCallback = null,
                        Action failCallback = null)
        {
            var data =                  new HTTPReqData();
            data.url =                  "foca/setRead";
            var formData =              new WWWForm();
            // orderIds is the comma-joined string that UpdateMyRecordToRead builds.
            formData.AddField("orderId", orderIds);
            data.wwwForm = formData;
            data.callback =             (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        public static void ReqHonorRank(bool isForceReq, Action succeCallback = null,
            Action failCallback = null)
        {
            
            if (!isForceReq)
            {
                // Cached honor data counts as fresh only while IsToday holds for its
                // loadedDataTime; otherwise it is reloaded.
                if (honorData != null && honorData.loadedDataTime.IsToday())
                {
                    succeCallback?.Invoke();
                    return;
                }
            }
            ReqHonorRank(succeCallback, failCallback);

        }

        /// <summary>
        /// 请求今日排行
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqHonorRank(Action succeCallback = null, Action failCallback = null)
        {
            var data =                  new HTTPReqData();
            data.url =                  "rank/focaHonorRank";
            var formData =              new WWWForm();
            data.wwwForm =              formData;

            data.callback =             (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The whole info object maps to LuckyCardHonorData; a null result leaves
                    // honorData null until GetHonorRankData substitutes an empty one.
                    honorData=                              JsonMapper.ToObject<LuckyCardHonorData>(jsonData["info"].ToString(""));
                    if (honorData!=null)
                    {
                        // Stamps the load time that the forced-flag overload uses for its
                        // freshness check.
                        honorData.loadedDataTime =          DateTimeUtils.GetTimeStamp(false);
                    }
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }


        /// <summary>
        /// 请求排行总榜
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqRankList( LuckyCardRankType rankType, Action succeCallback = null,
                        Action failCallback = null)
        {
            // Raises the cancel event for the rank URL before posting, so an earlier rank request
            // that is still pending can be dropped.
            EventCenter.Invoke("EventNames.CancelHttpRequest", new HTTPCancelData("rank/focaRank", ""));

            var data =                  new HTTPReqData();
            data.url =                  "rank/focaRank";
            var formData =              new WWWForm();
            formData.AddField("rankType", (int)rankType);
            
            // Requests an inclusive range of ranks for the current page; page 2 with size 10 asks
            // for ranks 20 to 29.
            formData.AddField("startRankNo", rankCurrentPage * rankPageSize);
            formData.AddField("endRankNo", (rankCurrentPage + 1) * rankPageSize - 1);
            data.wwwForm = formData;

            data.callback =             (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    Debug.Log("rankType" + rankType);
                    // rankType is the value captured when the request was made. If rankCurrentType
                    // has changed since, the response is discarded and neither callback runs.
                    if (rankType == rankCurrentType)
                    {
                        // The player's own entry is replaced only when info.me is non-empty;
                        // otherwise the previous myRankData stays.
                        if (!string.IsNullOrEmpty(jsonData["info"].GetString("me", "")))
                        {
                            myRankData = JsonMapper.ToObject<LuckyCardRankData>(jsonData["info"]["me"].ToString(""));
                        }
                        var list = JsonMapper.ToObject<List<LuckyCardRankData>>(jsonData["info"]["list"].ToString(""));
                        AddRankInfos(list);

                        // A short or missing page marks the end, so the total drops to the number
                        // of ranks loaded so far; for example, two full pages plus 4 ranks make
                        // rankTotalCount 24.
                        if (list ==null || list.Count < rankPageSize)
                        {
                            rankTotalCount =                                        rankList.Count;
                        }
                        succeCallback?.Invoke();
                    }

                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }


        /// <summary>
        /// 完成 兑换引导
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void LuckyCardExchangeGuideDone(Action succeCallback = null, Action failCallback = null)
        {
            // Reports the finished exchange guide to the server; Init calls it without callbacks
            // for cached steps above 2 other than 50.
            var data = new HTTPReqData();
            data.url =                  "novice/focaCenterDone";
            var formData = new WWWForm();
            data.wwwForm =              formData;

            data.callback =             (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    succeCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", data);
        }

        #region 数据操作
        /// <summary>
        /// 更新跑马灯兑换记录   有新记录时通知刷新
        /// </summary>
        /// <param name="list"></param>
        private static void UpdateAllRecords(List<LuckyCardRecordData> list)
        {
            // Empty or missing results leave the carousel list untouched and fire no event.
            if (list==null|| list.Count==0)
            {
                return;
            }

            #region
            // Sorts newest first in place; because the caller passes luckyCardRecords, the global
            // record list is reordered too.
            list.Sort((data1, data2) =>
            {
                return data2.time.CompareTo(data1.time);
            });
            // The first load takes the list without firing the broadcast event. Later loads
            // replace it and fire the event only if the count grew or the newest orderId changed;
            // for example, a list of the same size whose top order differs still counts as new.
            if (oldLuckyCardRecords.Count == 0)
            {
                oldLuckyCardRecords = list;
            }
            else if (oldLuckyCardRecords.Count < list.Count)
            {
                oldLuckyCardRecords = list;
                EventCenter.Invoke("LobbyEventNames.EvtLuckyCardRefreshExchangeBroadcast", null);
            }
            else if (oldLuckyCardRecords[0].orderId != list[0].orderId)
            {
                oldLuckyCardRecords = list;
                EventCenter.Invoke("LobbyEventNames.EvtLuckyCardRefreshExchangeBroadcast", null);
            }
            #endregion
        }

        /// <summary>
        /// 获取跑马灯可用的Rc兑换信息
        /// </summary>
        /// <returns></returns>
        public static List<LuckyCardRecordData> GetSliderRecords()
        {
            // Returns a copy of at most the 50 newest records; with 80 cached, the first 50 after
            // sorting are returned.
            int count = oldLuckyCardRecords.Count > MAX_SLIDER_RECORND_COUNT ? MAX_SLIDER_RECORND_COUNT : oldLuckyCardRecords.Count;
            var sliderList = new List<LuckyCardRecordData>();
            for (int i = 0; i < count; i++)
            {
                sliderList.Add(oldLuckyCardRecords[i]);
            }
            return sliderList;
        }

        public static List<LuckyCardRecordData> GetRecordList()
        {
            // Like the other getters below, this replaces a null cache with an empty list so
            // callers never receive null.
            if (luckyCardRecords != null)
            {
                return luckyCardRecords;
            }
            else
            {
                return luckyCardRecords = new List<LuckyCardRecordData>();
            }
        }

        public static List<LuckyCardMyRecordData> GetMyRecordList()
        {
            if (luckyCardMyRecords != null)
            {
                return luckyCardMyRecords;
            }
            else
            {
                return luckyCardMyRecords = new List<LuckyCardMyRecordData>();
            }
            
        }

        public static List<LuckyCardTaskData> GetTaskList()
        {
            if (taskList != null)
            {
                return taskList;
            }
            else
            {
                return taskList = new List<LuckyCardTaskData>();
            }
        }

        public static List<LuckyCardGoodsItemData> GetGoodsList()
        {
            if (luckyCardExchangeGoods != null)
            {
                return luckyCardExchangeGoods;
            }
            else
            {
                return luckyCardExchangeGoods = new List<LuckyCardGoodsItemData>();
            }
        }

        public static LuckyCardGoodsItemData GetGoodsById(string id)
        {
            // Searches linearly by id and returns the first match, or null when the id is not
            // loaded.
            if (luckyCardExchangeGoods != null)
            {
                for (int i = 0; i < luckyCardExchangeGoods.Count; i++)
                {
                    if (luckyCardExchangeGoods[i].id == id)
                    {
                        return luckyCardExchangeGoods[i];
                    }
                }
            }
            return null;
        }

        public static void UpdateMyRecordToRead()
        {
            // Does nothing unless the lobby red dot for foca is set.
            bool hasUnRead = LobbyMgr.Instance.GetLobbyRedDotValue("foca");
            if (!hasUnRead) return;

            List<LuckyCardMyRecordData> list = GetMyRecordList();
          string   ids = "";
            // Joins every own record's orderId with commas; for example, A1, B2 and C3 give
            // A1,B2,C3. An empty list sends an empty string.
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    ids += ("," + list[i].orderId);
                } else
                {
                    ids += list[i].orderId;
                }
            }
            SetMyRecordRead(ids);
            // The red dot is cleared right away, whether or not SetMyRecordRead later succeeds.
            LobbyMgr.Instance.UpdateLobbyRedDotValue("foca", false);
        }

        private static void AddRankInfos(List<LuckyCardRankData> list)
        {
            if (list == null) return;
            for (int i = 0; i < list.Count; i++)
            {
                LuckyCardRankData data =              list[i];

                //避免出现重复
                int index =                           rankList.FindIndex(item => item.rankNo == data.rankNo);
                // Entries are matched by rankNo, so reloading a page overwrites its ranks instead
                // of adding duplicates; new ranks go at the end in arrival order.
                if (index > -1)
                {
                    rankList[index] =                 data;
                }
                else
                {
                    rankList.Add(data);
                }
            }
        }

        public static List<LuckyCardRankData> GetRankList()
        {
            if (rankList != null)
            {
                return rankList;
            }
            else
            {
                return rankList = new List<LuckyCardRankData>();
            }
        }

        public static LuckyCardRankData GetMyRankData()
        {
            if (myRankData != null)
            {
                return myRankData;
            }
            else
            {
                return myRankData = new LuckyCardRankData();
            }
        }

        public static LuckyCardHonorData GetHonorRankData()
        {
            if (honorData != null)
            {
                return honorData;
            }
            else
            {
                return honorData = new LuckyCardHonorData();
            }
        }

        public static List<LuckyCardRankData> GetHonorGetRank()
        {
            var temhonerData = GetHonorRankData();
            // A missing honor list yields a new empty list that is not stored back.
            if (temhonerData.getHonorList != null) {
                return temhonerData.getHonorList;
            } else
            {
                return new List<LuckyCardRankData>();  //民错情况防止空
            }
        }
        public static List<LuckyCardRankData> GetHonorCostRank()
        {
            var temhonerData = GetHonorRankData();
            if (temhonerData.costHonorList != null)
            {
                return temhonerData.costHonorList;
            }
            else
            {
                return new List<LuckyCardRankData>();  //民错情况防止空
            }
        }


        /// <summary>
        /// 根据数据总量的真实页数
        /// </summary>
        /// <returns></returns>
        public static int GetCurrentPageByListCount()
        {
            if (rankList != null && rankList.Count > 0)
            {
                // Gives the index of the last page that holds data: 25 ranks at size 10 give
                // ceil(2.5) - 1 = 2, and exactly 10 ranks give 0. An empty list also gives 0.
                return Mathf.CeilToInt((float)rankList.Count / rankPageSize) - 1;   //统计页数
            }
            return 0;   
        }

        /// <summary>
        /// 设置当前的分页
        /// </summary>
        /// <param name="rankType"></param>
        public static void SetCurrentRankType(LuckyCardRankType rankType)
        {
            // Sets the expected total for the chosen tab; any type other than todayGetTab and
            // weekGetTab takes the weekly cost cap. The page index and loaded ranks are left to
            // ClearAllRankData.
            if (LuckyCardRankType.todayGetTab == rankType)
            {
                rankTotalCount =                                MAX_TODAY_GET_RANK_COUNT;
            }
            else if (LuckyCardRankType.weekGetTab == rankType)
            {
                rankTotalCount =                                MAX_WEEK_GET_RANK_COUNT;
            } else
            {
                rankTotalCount =                                MAX_WEEK_COST_RANK_COUNT;
            }
            rankCurrentType =                                   rankType;
        }

        /// <summary>
        /// 清除排行榜的数据
        /// </summary>
        public static void ClearAllRankData()
        {
            // rankTotalCount is not reset here; SetCurrentRankType sets it.
            rankCurrentPage =                                   0;
            rankList =                                          new List<LuckyCardRankData>();
        }

        //清除上次登陆信息
        public static void ClearAllData()
        {
            // Each cache gets a new empty object rather than being cleared, so lists handed out
            // earlier keep their old data.
            luckyCardExchangeGoods =                            new List<LuckyCardGoodsItemData>();
            luckyCardRecords =                                  new List<LuckyCardRecordData>();
            oldLuckyCardRecords =                               new List<LuckyCardRecordData>();
            luckyCardMyRecords =                                new List<LuckyCardMyRecordData>();
            taskList =                                          new List<LuckyCardTaskData>();
            honorData =                                         new LuckyCardHonorData();
            myRankData =                                        new LuckyCardRankData();
            // Sets the field directly, so the Welcome step is not written to the remote cache.
            _curStep =                                          LuckyCardGuideStep.Welcome;

            ClearAllRankData();
        }
        #endregion
    }
}
