/*
 * Client-side store for the promoter centre: it builds form posts for promoter endpoints, parses
 * the "info" part of each reply with LitJson, and keeps the parsed results so that panels can
 * redraw before or without a new request. Every request goes out the same way: an HTTPReqData with
 * a relative url, a WWWForm and a (retCode, jsonData) callback is passed to EventCenter under
 * "EventNames.HttpPost", and the callback runs later, only if the registered listener calls it.
 * Single-object screens use a Get/Request pair: the Get method answers from the cache at once,
 * then asks the server, and a reply that matches the cached text is dropped. Paged lists are
 * merged into per-key lists by an upsert helper, sorted when read, and counted in pages of
 * pageSize. ClearData empties every cache.
 */
using DG.Tweening;
using DummyWorld;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Modules_HotFix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using BestHTTP;


namespace Modules_Lobby
{
    /// <summary>
    /// Shared through Singleton&lt;PromoterCenterInfo&gt;, so the cached replies and merged lists
    /// are kept by one instance. The guide step and the page counters are static and do not depend
    /// on that instance.
    /// </summary>
    public class PromoterCenterInfo : Singleton<PromoterCenterInfo>
    {
        /// <summary>
        /// Guide step held for the whole process. It starts at None until Init or the setter
        /// assigns it.
        /// </summary>
        private static PromoterGuideStep _curStep = PromoterGuideStep.None;

        public static PromoterGuideStep CurStep { get { return _curStep; } set { _curStep = value; } }

        /// <summary>
        /// Copies the user's stored promoter step into CurStep. Global.user must already be filled
        /// before this runs.
        /// </summary>
        public static void Init()
        {
            // A stored step of 0 is mapped to the enum value 3, and any other number is cast as
            // is. For example, 0 gives step 3, and 2 gives step 2.
            CurStep = (PromoterGuideStep)(Global.user.promoterStep == 0 ? 3 : Global.user.promoterStep);
        }

        // 绑定代理人
        public void RequestBindPromoter(string code, Action<BindPromoterData> succeCallback = null, Action<int> failCallback = null)
        {
            // Sends the bind code as form field "code". On success, "info" is parsed into
            // BindPromoterData and passed on. Any other retCode goes to failCallback as a raw
            // number, with no tip shown here, so the caller must deal with it.
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/bind";
            WWWForm req = new WWWForm();
            req.AddField("code", code);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    BindPromoterData _jdata = JsonMapper.ToObject<BindPromoterData>(StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(_jdata);
                }
                else
                {
                    failCallback?.Invoke(retCode);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        #region 代理中心数据缓存
        /// <summary>
        /// Parsed results for the single-object screens. Each has a matching raw string: the text
        /// of the reply's "info" node, used to spot unchanged replies. The task-profit object has
        /// no string of its own.
        /// </summary>
        private PromoterProfileData _profileCacheData;
        private PromoterInviteActiveData _inviteActiveCacheData;
        private PromoterProfitData _profitCacheData;
        private PromoterProfitTaskData _profitTaskData;
        private string _profileCacheStr;
        private string _inviteActiveCacheStr;
        private string _profitCacheStr;
        #endregion

        #region 代理首页数据 -- PromoterCenterHome
        // 获取代理个人信息
        public PromoterProfileData GetPromoterProfileData()
        {
            return _profileCacheData;
        }

        /// <summary>
        /// Cache-first read of the personal profile. If a cached object exists, succeCallback runs
        /// right away with isCache false, and the network reply that follows is tagged isCache
        /// true. With no cache, the single network call gets false.
        /// </summary>
        public void GetPromoterProfileInfo(Action<PromoterProfileData, bool> succeCallback = null, Action failCallback = null)
        {
            bool isCache = false;
            // isCache is set only after the cached call, so the cached call gets false. The flag
            // passed on to RequestPromoterProfileInfo is true only when such a cached call already
            // happened.
            if (_profileCacheData != null)
            {
                succeCallback?.Invoke(_profileCacheData, isCache);
                isCache = true;
            }
            RequestPromoterProfileInfo(succeCallback, failCallback, isCache);
        }

        /// <summary>
        /// Public, so a caller can also force a refresh without going through the cache-first path.
        /// isCache is passed straight back to succeCallback.
        /// </summary>
        public void RequestPromoterProfileInfo(Action<PromoterProfileData, bool> succeCallback = null, Action failCallback = null, bool isCache = false)
        {
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/personalInfo";
            WWWForm req = new WWWForm();
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    // When the new "info" text equals the stored text, the callback returns at
                    // once. In that case succeCallback is not called at all, so a caller that
                    // already drew the cached data does not redraw the same content. The check
                    // needs a non-empty stored string, so after ClearData (which sets "") the
                    // first reply always goes through.
                    if (!string.IsNullOrEmpty(_profileCacheStr) && _profileCacheStr == StringUtils.ToString(jsonData["info"])) // 数据与frame比对，防止执行多次逻辑赋值
                        return;
                    _profileCacheStr = StringUtils.ToString(jsonData["info"]);
                    _profileCacheData = JsonMapper.ToObject<PromoterProfileData>(StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(_profileCacheData, isCache);
                }
                else
                {
                    // A failed reply shows the shared error tip for retCode before failCallback
                    // runs, so callers should not show their own tip for the same code.
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        // 获取代理活动
        public void GetPromoterActiveInfo(Action<PromoterInviteActiveData> succeCallback = null, Action failCallback = null)
        {
            // Same cache-first pattern as the profile: cached data first, then a request. Here
            // succeCallback has no flag, so the caller cannot tell a cached call from a fresh one.
            if (_inviteActiveCacheData != null)
                succeCallback?.Invoke(_inviteActiveCacheData);
            RequestPromoterActiveInfo(succeCallback, failCallback);
        }
        /// <summary>
        /// Fetches invite-activity info. An unchanged "info" text is dropped, as with the profile,
        /// so a repeat reply that matches the cache calls no callback.
        /// </summary>
        private void RequestPromoterActiveInfo(Action<PromoterInviteActiveData> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/activityInfo";
            WWWForm req = new WWWForm();
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    if (!string.IsNullOrEmpty(_inviteActiveCacheStr) && _inviteActiveCacheStr == StringUtils.ToString(jsonData["info"])) // 数据与frame比对，防止执行多次逻辑赋值
                        return;
                    _inviteActiveCacheStr = StringUtils.ToString(jsonData["info"]);
                    _inviteActiveCacheData = JsonMapper.ToObject<PromoterInviteActiveData>(StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(_inviteActiveCacheData);
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        // 获取奖励
        public void RequestPromoterRewardByType(PromoterRewardType type, Action<RewardDatas> succeCallback = null, Action failCallback = null)
        {
            // Claims a reward of the given type, sent as its int value in field "type". Nothing is
            // cached. The reply's info.reward text is wrapped in RewardDatas.
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/receiveReward";
            WWWForm req = new WWWForm();
            req.AddField("type", (int)type);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    // An empty reward text ends the callback quietly. In that case neither
                    // callback runs, even though the call succeeded.
                    string rewardJsonStr = StringUtils.ToString(jsonData["info"]["reward"]);
                    if (string.IsNullOrEmpty(rewardJsonStr))
                        return;
                    RewardDatas _jdata = new RewardDatas(rewardJsonStr);
                    succeCallback?.Invoke(_jdata);
                }
                else if (retCode == 10027)
                {
                    // retCode 10027 and retCode 10021 each show their own localized tip instead of
                    // the generic error tip. Neither of them calls failCallback.
                    UITopTip.Show(Language.GetText("Common.hadGet"));
                }
                else if (retCode == 10021) // 没有领取此奖励
                {
                    UITopTip.Show(Language.GetText("Promoter.notRankreward"));
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }
        #endregion

        #region 代理收益 -- PromoterCenterEarningPanel
        // 获取代理收益明细
        public void GetPromoterProfitInfo(Action<PromoterProfitData> succeCallback = null, Action failCallback = null)
        {
            // Cache-first read of the profit summary, used by the earnings panel. The cached
            // object is passed on first, then a refresh is requested.
            if (_profitCacheData != null)
                succeCallback?.Invoke(_profitCacheData);
            RequestPromoterProfitInfo(succeCallback, failCallback);
        }
        /// <summary>
        /// Keeps _profitCacheStr and _profitCacheData up to date. An "info" text equal to
        /// _profitCacheStr ends the callback with no call to succeCallback.
        /// </summary>
        private void RequestPromoterProfitInfo(Action<PromoterProfitData> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/profitInfo";
            WWWForm req = new WWWForm();
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    // _profitCacheStr is also read and written by RequestProfitTaskData, so the
                    // last reply from either endpoint is the one this comparison uses.
                    if (!string.IsNullOrEmpty(_profitCacheStr) && _profitCacheStr == StringUtils.ToString(jsonData["info"])) // 数据与frame比对，防止执行多次逻辑赋值
                        return;
                    _profitCacheStr = StringUtils.ToString(jsonData["info"]);
                    _profitCacheData = JsonMapper.ToObject<PromoterProfitData>(StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(_profitCacheData);
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        // 获取每日收益数据
        public void RuquestEachEarningData(int type, int page, Action<PromoterEachEarningData> succeCallback = null, Action failCallback = null)
        {
            // Requests one page of entries for a numeric list type. The page is merged into
            // _eachEarningList under that type, and the raw page is passed to succeCallback. This
            // callback only handles success: on any other retCode nothing runs.
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/everyProfitList";
            WWWForm req = new WWWForm();
            req.AddField("type", type);
            req.AddField("page", page);
            // pageCount is always the static pageSize. This is the same number the ...ByListCount
            // methods divide by, so the page math on both sides stays in step.
            req.AddField("pageCount", pageSize);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    PromoterEachEarningData _jdata = JsonMapper.ToObject<PromoterEachEarningData>(StringUtils.ToString(jsonData["info"]));
                    // A type's list is created on its first reply. Later pages for the same type
                    // are upserted into that same list.
                    if (!_eachEarningList.ContainsKey(type))
                    {
                        _eachEarningList.Add(type, new List<PromoterEachEarningItemData>());
                    }
                    // _jdata.list is merged into the cache. The page object itself, not the merged
                    // list, is what succeCallback receives.
                    AddEachEarning(_jdata.list, _eachEarningList[type]);
                    succeCallback?.Invoke(_jdata);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        /// <summary>
        /// Returns the live cached list for a type, sorted in place by id, highest first. A type
        /// that was never fetched gets a new empty list that is not stored.
        /// </summary>
        public List<PromoterEachEarningItemData> GetEachEarningListByType(int type)
        {
            if (!_eachEarningList.ContainsKey(type))
                return new List<PromoterEachEarningItemData>();
            // The comparer puts the larger id first. The returned list is the cached list itself,
            // so changes made by the caller change the cache.
            _eachEarningList[type].Sort(delegate (PromoterEachEarningItemData ca, PromoterEachEarningItemData cb)
            {
                if (ca.id > cb.id)
                    return -1;
                return 1;
            });
            return _eachEarningList[type];
        }

        /// <summary>
        /// Number of pages already held for a type, rounded up. For example, 23 items with pageSize
        /// 10 gives CeilToInt(2.3) = 3. No data, or an empty list, gives 1.
        /// </summary>
        public int GetEachEarningCurrentByListCount(int type)
        {
            if (_eachEarningList.ContainsKey(type) && _eachEarningList[type].Count > 0)
            {
                return Mathf.CeilToInt((float)_eachEarningList[type].Count / pageSize);
            }
            return 1;
        }

        /// <summary>
        /// Upserts by id. An item whose id is already present replaces that entry where it stands,
        /// and a new id is added at the end. A null page is ignored, so the cache keeps one entry
        /// per id however often pages are fetched again.
        /// </summary>
        private void AddEachEarning(List<PromoterEachEarningItemData> newList, List<PromoterEachEarningItemData> targetList)
        {
            if (newList == null)
                return;

            for (int i = 0; i < newList.Count; i++)
            {
                PromoterEachEarningItemData _jdata = newList[i];
                // FindIndex scans the whole target for each new item, so a merge costs about
                // target length times page length.
                int k = targetList.FindIndex(item => item.id == _jdata.id);
                if (k > -1)
                {
                    targetList[k] = _jdata;
                }
                else
                {
                    targetList.Add(_jdata);
                }
            }
        }

        // 获取每日收益数据
        public void RequestEverydayEarningData(int page, Action<PromoterEverydayEarningData> succeCallback = null, Action failCallback = null)
        {
            // Requests one page of the per-day earnings list. It is merged by date into
            // _everydayEarningList, and the retCode is logged under DebugType.Promoter before the
            // result is checked. There is no failure branch.
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/dayProfitList";
            WWWForm req = new WWWForm();
            req.AddField("page", page);
            req.AddField("pageCount", pageSize);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                CDebug.Log(DebugType.Promoter, "[RequestEverydayEarningData] retCode = {0}", retCode);
                if (retCode == (int)ErrorCode.Succ)
                {
                    // Unlike the profile request, there is no raw-text comparison here. Each
                    // successful page is merged and passed on, even if nothing changed.
                    PromoterEverydayEarningData _jdata = JsonMapper.ToObject<PromoterEverydayEarningData>(StringUtils.ToString(jsonData["info"]));
                    AddEverydayEarning(_jdata.list, _everydayEarningList);
                    succeCallback?.Invoke(_jdata);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        /// <summary>
        /// Upserts by date. A page that carries a date already held replaces that day's entry, so
        /// fetching again updates rows in place rather than adding copies.
        /// </summary>
        private void AddEverydayEarning(List<PromoterEverydayEarningItemData> newList, List<PromoterEverydayEarningItemData> targetList)
        {
            if (newList == null)
                return;

            for (int i = 0; i < newList.Count; i++)
            {
                PromoterEverydayEarningItemData _jdata = newList[i];
                // Matching uses date, while GetEverydayEarningList sorts by id, so two different
                // fields are in play.
                int k = targetList.FindIndex(item => item.date == _jdata.date);
                if (k > -1)
                {
                    targetList[k] = _jdata;
                }
                else
                {
                    targetList.Add(_jdata);
                }
            }
        }

        /// <summary>
        /// Sorts the cached daily list in place by id read as a long, highest first, and returns
        /// the list itself.
        /// </summary>
        public List<PromoterEverydayEarningItemData> GetEverydayEarningList()
        {
            _everydayEarningList.Sort(delegate (PromoterEverydayEarningItemData ca, PromoterEverydayEarningItemData cb)
            {
                // StringUtils.ToLong turns the string ids into numbers so they compare by value.
                // For example, "10" ranks above "9", which a plain string comparison would not do.
                if (StringUtils.ToLong(ca.id) > StringUtils.ToLong(cb.id))
                    return -1;
                return 1;
            });
            return _everydayEarningList;
        }

        /// <summary>
        /// Pages held for the daily list, rounded up. For example, 10 items gives 1 and 11 items
        /// gives 2. An empty list gives 1.
        /// </summary>
        public int GetEverydayEarningByListCount()
        {
            if (_everydayEarningList != null && _everydayEarningList.Count > 0)
            {
                return Mathf.CeilToInt((float)_everydayEarningList.Count / pageSize);
            }
            return 1;
        }

        // 获取贡献排行数据
        public void RequestContributionRankData(int page, Action<PromoterContributionRankData> succeCallback = null, Action failCallback = null)
        {
            // Requests one page of the contribution rank and merges it by uid into
            // _contributionRankList. Only success is handled.
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/contributionRank";
            WWWForm req = new WWWForm();
            req.AddField("page", page);
            req.AddField("pageCount", pageSize);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    PromoterContributionRankData _jdata = JsonMapper.ToObject<PromoterContributionRankData>(StringUtils.ToString(jsonData["info"]));
                    AddContributionRank(_jdata.list, _contributionRankList);
                    succeCallback?.Invoke(_jdata);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }
        /// <summary>
        /// Asks the same rank endpoint for a single target uid and sends no paging fields. A hit
        /// replaces the whole cached rank list with the result. An empty result or retCode 10008
        /// shows the search-failed tip and leaves the list as it was.
        /// </summary>
        public void RequestSearchContributionByUid(string uid, Action<PromoterContributionRankData> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/contributionRank";
            WWWForm req = new WWWForm();
            req.AddField("target", uid);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    PromoterContributionRankData _jdata = JsonMapper.ToObject<PromoterContributionRankData>(StringUtils.ToString(jsonData["info"]));
                    if (_jdata.list.Count <= 0)
                    {
                        UITopTip.Show(Language.GetText("Promoter.contributionSearchFail"));
                    }
                    else
                    {
                        // The list is cleared before merging, so after a search hit
                        // GetContributionRankList holds only the search result. Getting the full
                        // ranking back takes new paged requests.
                        _contributionRankList.Clear();
                        AddContributionRank(_jdata.list, _contributionRankList);
                        succeCallback?.Invoke(_jdata);
                    }
                }
                else if (retCode == 10008)
                {
                    UITopTip.Show(Language.GetText("Promoter.contributionSearchFail"));
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        /// <summary>
        /// Upserts rank rows by uid, so a uid appears only once however many pages or searches
        /// brought it in.
        /// </summary>
        private void AddContributionRank(List<PromoterContributionRankItemData> newList, List<PromoterContributionRankItemData> targetList)
        {
            if (newList == null)
                return;

            for (int i = 0; i < newList.Count; i++)
            {
                PromoterContributionRankItemData _jdata = newList[i];
                int k = targetList.FindIndex(item => item.uid == _jdata.uid);
                if (k > -1)
                {
                    targetList[k] = _jdata;
                }
                else
                {
                    targetList.Add(_jdata);
                }
            }
        }
        /// <summary>
        /// Sorts the cached rank list in place by each row's chips reward count, highest first, and
        /// returns it.
        /// </summary>
        public List<PromoterContributionRankItemData> GetContributionRankList()
        {
            _contributionRankList.Sort(delegate (PromoterContributionRankItemData ca, PromoterContributionRankItemData cb)
            {
                // A row whose RewardDatas has no chips entry is moved after the row it is compared
                // with. The check on ca comes first, so if both lack chips, ca goes after cb.
                if (ca.GetRewardDatas().GetRewardByType(RewardItemType.chips) == null)
                {
                    return 1;
                }
                else if (cb.GetRewardDatas().GetRewardByType(RewardItemType.chips) == null)
                {
                    return -1;
                }
                // When both rows have chips, the larger count goes first. Equal counts put ca
                // after cb.
                if (ca.GetRewardDatas().GetRewardByType(RewardItemType.chips).count > cb.GetRewardDatas().GetRewardByType(RewardItemType.chips).count)
                    return -1;
                return 1;
            });
            return _contributionRankList;
        }
        /// <summary>
        /// Pages held for the rank list, rounded up. An empty list counts as 1 page.
        /// </summary>
        public int GetContributionRankByListCount()
        {
            if (_contributionRankList != null && _contributionRankList.Count > 0)
            {
                return Mathf.CeilToInt((float)_contributionRankList.Count / pageSize);
            }
            return 1;
        }

        // 获取每日收益列表详情数据
        public void RequestEverydayEarningDetailData(string date, int page, Action<PromoterEverydayEarningDetailData> succeCallback = null, Action failCallback = null)
        {
            // Requests one page of earning details for a date string. It is merged by id into
            // _everydayEarningDetailList under that date. Unlike most paged requests here, a
            // failed retCode calls failCallback, with no tip shown.
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/dayProfitDetailList";
            WWWForm req = new WWWForm();
            req.AddField("date", date);
            req.AddField("page", page);
            req.AddField("pageCount", pageSize);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    PromoterEverydayEarningDetailData _jdata = JsonMapper.ToObject<PromoterEverydayEarningDetailData>(StringUtils.ToString(jsonData["info"]));
                    // Each date gets its own list the first time a reply for it arrives, so
                    // details of different days never mix.
                    if (!_everydayEarningDetailList.ContainsKey(date))
                    {
                        _everydayEarningDetailList.Add(date, new List<PromoterEverydayEarningDetailItemData>());
                    }
                    AddEverydayEarningDetail(_jdata.list, _everydayEarningDetailList[date]);
                    succeCallback?.Invoke(_jdata);
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        /// <summary>
        /// Upserts detail rows by id within one date's list.
        /// </summary>
        private void AddEverydayEarningDetail(List<PromoterEverydayEarningDetailItemData> newList, List<PromoterEverydayEarningDetailItemData> targetList)
        {
            if (newList == null)
                return;

            for (int i = 0; i < newList.Count; i++)
            {
                PromoterEverydayEarningDetailItemData _jdata = newList[i];
                int k = targetList.FindIndex(item => item.id == _jdata.id);
                if (k > -1)
                {
                    targetList[k] = _jdata;
                }
                else
                {
                    targetList.Add(_jdata);
                }
            }
        }

        /// <summary>
        /// Returns the date's cached list sorted in place by id, highest first. A date that was
        /// never fetched gets a new empty list that is not stored.
        /// </summary>
        public List<PromoterEverydayEarningDetailItemData> GetEverydayEarningDetailList(string date)
        {
            if (!_everydayEarningDetailList.ContainsKey(date))
                return new List<PromoterEverydayEarningDetailItemData>();
            _everydayEarningDetailList[date].Sort(delegate (PromoterEverydayEarningDetailItemData ca, PromoterEverydayEarningDetailItemData cb)
            {
                if (ca.id > cb.id)
                    return -1;
                return 1;
            });
            return _everydayEarningDetailList[date];
        }

        /// <summary>
        /// Pages held for one date's details. For example, 5 rows gives 1 page. An unknown date
        /// also gives 1.
        /// </summary>
        public int GetEverydayEarningDetailByListCount(string date)
        {
            if (_everydayEarningDetailList.ContainsKey(date) && _everydayEarningDetailList[date].Count > 0)
            {
                return Mathf.CeilToInt((float)_everydayEarningDetailList[date].Count / pageSize);
            }
            return 1;
        }

        #endregion

        #region 代理邀請 -- PromoterCenterInvitePanel
        /// <summary>
        /// Requests one page of the overall invite history. It is merged by id into
        /// _totalInivetHistorList, with no failure branch.
        /// </summary>
        public void RequestTotalInivetHistoryData(int page, Action<PromoterTotalInivetHistoryData> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/inviteRecord";
            WWWForm req = new WWWForm();
            req.AddField("page", page);
            req.AddField("pageCount", pageSize);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    PromoterTotalInivetHistoryData _jdata = JsonMapper.ToObject<PromoterTotalInivetHistoryData>(StringUtils.ToString(jsonData["info"]));
                    AddTotalInivetHistory(_jdata.list, _totalInivetHistorList);
                    succeCallback?.Invoke(_jdata);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        /// <summary>
        /// Upserts invite-history rows by id.
        /// </summary>
        private void AddTotalInivetHistory(List<PromoterTotalInivetHistoryItemData> newList, List<PromoterTotalInivetHistoryItemData> targetList)
        {
            if (newList == null)
                return;

            for (int i = 0; i < newList.Count; i++)
            {
                PromoterTotalInivetHistoryItemData _jdata = newList[i];
                int k = targetList.FindIndex(item => item.id == _jdata.id);
                if (k > -1)
                {
                    targetList[k] = _jdata;
                }
                else
                {
                    targetList.Add(_jdata);
                }
            }
        }
        /// <summary>
        /// Sorts the whole invite history in place by id read as a long, highest first, and returns
        /// the list itself.
        /// </summary>
        public List<PromoterTotalInivetHistoryItemData> GetTotalInivetHistoryList()
        {
            _totalInivetHistorList.Sort(delegate (PromoterTotalInivetHistoryItemData ca, PromoterTotalInivetHistoryItemData cb)
            {
                if (StringUtils.ToLong(ca.id) > StringUtils.ToLong(cb.id))
                    return -1;
                return 1;
            });
            return _totalInivetHistorList;
        }
        /// <summary>
        /// Pages held for the invite history, rounded up, with 1 as the smallest value.
        /// </summary>
        public int GetTotalInivetHistoryByListCount()
        {
            if (_totalInivetHistorList != null && _totalInivetHistorList.Count > 0)
            {
                return Mathf.CeilToInt((float)_totalInivetHistorList.Count / pageSize);
            }
            return 1;
        }

        /// <summary>
        /// Requests one page of the invite records for a date and stores them in
        /// _everydayInivetHistorList under that date. Only success is handled.
        /// </summary>
        public void RequestEverydayInivetHistoryData(string date, int page, Action<PromoterEverydayInivetHistoryData> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/inviteRecordDetail";
            WWWForm req = new WWWForm();
            req.AddField("date", date);
            req.AddField("page", page);
            req.AddField("pageCount", pageSize);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    PromoterEverydayInivetHistoryData _jdata = JsonMapper.ToObject<PromoterEverydayInivetHistoryData>(StringUtils.ToString(jsonData["info"]));
                    // The first reply for a date stores the deserialized list object itself, or an
                    // empty list when the reply has none. Later pages are merged into it by id.
                    if (_everydayInivetHistorList.ContainsKey(date))
                    {
                        AddEverydayInivetHistory(_jdata.list, _everydayInivetHistorList[date]);
                    }
                    else
                    {
                        _everydayInivetHistorList.Add(date, _jdata.list ?? new List<PromoterEverydayInivetHistoryItemData>());
                    }
                    succeCallback?.Invoke(_jdata);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        /// <summary>
        /// Upserts a date's invite rows by id into the list already stored for that date.
        /// </summary>
        private void AddEverydayInivetHistory(List<PromoterEverydayInivetHistoryItemData> newList, List<PromoterEverydayInivetHistoryItemData> targetList)
        {
            if (newList == null)
                return;

            for (int i = 0; i < newList.Count; i++)
            {
                PromoterEverydayInivetHistoryItemData _jdata = newList[i];
                int k = targetList.FindIndex(item => item.id == _jdata.id);
                if (k > -1)
                {
                    targetList[k] = _jdata;
                }
                else
                {
                    targetList.Add(_jdata);
                }
            }
        }

        /// <summary>
        /// Returns the stored list for a date with no sorting, so rows stay in the order they
        /// arrived and were merged. An unknown date gets a new empty list.
        /// </summary>
        public List<PromoterEverydayInivetHistoryItemData> GetEverydayInivetHistoryList(string date)
        {
            return _everydayInivetHistorList.ContainsKey(date) ? _everydayInivetHistorList[date] : new List<PromoterEverydayInivetHistoryItemData>();
        }

        /// <summary>
        /// The parameter is a date key, despite its name. The count is rounded up in the same way
        /// as the other page counts.
        /// </summary>
        public int GetEverydayInivetHistoryByListCount(string type)
        {
            if (_everydayInivetHistorList.ContainsKey(type) && _everydayInivetHistorList[type].Count > 0)
            {
                return Mathf.CeilToInt((float)_everydayInivetHistorList[type].Count / pageSize);
            }
            return 1;
        }


        #endregion

        #region 排行信息 -- PromoterCenterRankPanel
        // 获取数据
        private Dictionary<PromoterRankType, PromoterRankData> _rankCacheData = new Dictionary<PromoterRankType, PromoterRankData>();
        /// <summary>
        /// Per-rank-type cache: the parsed data and the raw "info" text. The text is used to skip
        /// replies that have not changed.
        /// </summary>
        private Dictionary<PromoterRankType, string> _rankCacheStr = new Dictionary<PromoterRankType, string>();

        /// <summary>
        /// Cache-first read for one rank type. isCache stays false on both the cached call and the
        /// network call, so callers cannot tell them apart by the flag.
        /// </summary>
        public void GetRankData(PromoterRankType type, Action<PromoterRankData, bool> succeCallback = null, Action failCallback = null)
        {
            bool isCache = false;
            if (_rankCacheData != null && _rankCacheData.ContainsKey(type))
            {
                succeCallback?.Invoke(_rankCacheData[type], isCache);
            }
            RequestRankData(type, succeCallback, failCallback, isCache);
        }

        /// <summary>
        /// Sends the type as an int, along with fixed fields start 0 and end 29. A reply whose
        /// "info" text matches the cached text for that type is dropped, with no callback.
        /// </summary>
        public void RequestRankData(PromoterRankType type, Action<PromoterRankData, bool> succeCallback = null, Action failCallback = null, bool isCache = false)
        {
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/inviteRank";
            WWWForm req = new WWWForm();
            req.AddField("type", (int)type);
            req.AddField("start", 0);
            req.AddField("end", 29);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    // The ContainsKey check must come before the indexer. Without it, a type that
                    // was never cached would throw KeyNotFoundException.
                    if (_rankCacheStr.ContainsKey(type) && !string.IsNullOrEmpty(_rankCacheStr[type]) && _rankCacheStr[type] == StringUtils.ToString(jsonData["info"])) // 数据与frame比对，防止执行多次逻辑赋值
                        return;
                    PromoterRankData _jdata = JsonMapper.ToObject<PromoterRankData>(StringUtils.ToString(jsonData["info"]));
                    // The first reply for a type is stored with Add. Later replies overwrite the
                    // entry in both dictionaries, so the two dictionaries always hold the same set
                    // of keys.
                    if (!_rankCacheStr.ContainsKey(type))
                    {
                        _rankCacheStr.Add(type, StringUtils.ToString(jsonData["info"]));
                        _rankCacheData.Add(type, _jdata);
                    }
                    else
                    {
                        _rankCacheStr[type] = StringUtils.ToString(jsonData["info"]);
                        _rankCacheData[type] = _jdata;
                    }
                    succeCallback?.Invoke(_jdata, isCache);
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        #endregion

        #region 牌桌收益 -- PromoterCenterTaskProfitPanel
        /// <summary>
        /// Cache-first read of table task profits: cached data first, then RequestProfitTaskData.
        /// </summary>
        public void GetProfitTaskData(Action<PromoterProfitTaskData> succeCallback = null, Action failCallback = null)
        {
            if (_profitTaskData != null)
                succeCallback?.Invoke(_profitTaskData);
            RequestProfitTaskData(succeCallback, failCallback);
        }
        /// <summary>
        /// Parses "info" into _profitTaskData. The reply is compared with, and then written to,
        /// _profitCacheStr, the same string the profit summary uses.
        /// </summary>
        private void RequestProfitTaskData(Action<PromoterProfitTaskData> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/taskProfitList";
            WWWForm req = new WWWForm();
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    if (!string.IsNullOrEmpty(_profitCacheStr) && _profitCacheStr == StringUtils.ToString(jsonData["info"])) // 数据与frame比对，防止执行多次逻辑赋值
                        return;
                    _profitCacheStr = StringUtils.ToString(jsonData["info"]);
                    _profitTaskData = JsonMapper.ToObject<PromoterProfitTaskData>(StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(_profitTaskData);
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        /// <summary>
        /// Task details, with one merged list per task id.
        /// </summary>
        private Dictionary<int, List<PromoterTaskDetailItemData>> _taskDetailList = new Dictionary<int, List<PromoterTaskDetailItemData>>();
        /// <summary>
        /// Requests one page of details for a task. Here "info.list" is parsed straight into a
        /// list, without a wrapper object. That page list, not the merged cache, is passed to
        /// succeCallback.
        /// </summary>
        public void RequestProfitTaskDetailData(int taskId, int page, Action<List<PromoterTaskDetailItemData>> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/taskProfitDetailList";
            WWWForm req = new WWWForm();
            req.AddField("id", taskId);
            req.AddField("page", page);
            req.AddField("pageCount", pageSize);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    // The list node is read from info.list directly. This is the only paged
                    // request here whose callback receives a plain List.
                    var _jdata = JsonMapper.ToObject<List<PromoterTaskDetailItemData>>(StringUtils.ToString(jsonData["info"]["list"]));
                    if (!_taskDetailList.ContainsKey(taskId))
                    {
                        _taskDetailList.Add(taskId, new List<PromoterTaskDetailItemData>());
                    }
                    AddTaskDetailList(_jdata, _taskDetailList[taskId]);
                    succeCallback?.Invoke(_jdata);
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        /// <summary>
        /// Upserts task detail rows by uid, so each uid appears only once in a task's list.
        /// </summary>
        private void AddTaskDetailList(List<PromoterTaskDetailItemData> newList, List<PromoterTaskDetailItemData> targetList)
        {
            if (newList == null)
                return;

            for (int i = 0; i < newList.Count; i++)
            {
                PromoterTaskDetailItemData _jdata = newList[i];
                int k = targetList.FindIndex(item => item.uid == _jdata.uid);
                if (k > -1)
                {
                    targetList[k] = _jdata;
                }
                else
                {
                    targetList.Add(_jdata);
                }
            }
        }
        /// <summary>
        /// Returns a task's cached list sorted in place by time, newest (largest) first. An unknown
        /// task id gets a new empty list that is not stored.
        /// </summary>
        public List<PromoterTaskDetailItemData> GetTaskDetailList(int taskId)
        {
            if (!_taskDetailList.ContainsKey(taskId))
                return new List<PromoterTaskDetailItemData>();
            _taskDetailList[taskId].Sort(delegate (PromoterTaskDetailItemData ca, PromoterTaskDetailItemData cb)
            {
                if (ca.time > cb.time)
                    return -1;
                return 1;
            });
            return _taskDetailList[taskId];
        }
        /// <summary>
        /// Pages held for one task's details, rounded up. For example, 20 rows gives 2 pages. An
        /// unknown or empty task gives 1.
        /// </summary>
        public int GetTaskDetailByListCount(int taskId)
        {
            if (_taskDetailList.ContainsKey(taskId) && _taskDetailList[taskId].Count > 0)
            {
                return Mathf.CeilToInt((float)_taskDetailList[taskId].Count / pageSize);
            }
            return 1;
        }

        #endregion

        // 代理注册奖励数据
        public void CreateBindReward(RewardDatas rewards, Transform tr, UnityEngine.GameObject rewardItemPrefab, bool narmalCreate = false)
        {
            // Removes the old children of tr first, so calling this again rebuilds the row and
            // does not add to it.
            tr.gameObject.RemoveAllChildren();
            for (int i = 0; i < rewards.rewardList.Count; i++)
            {
                GameObject _reward = GameObject.Instantiate(rewardItemPrefab);
                _reward.SetActive(true);
                PromoterRewardItem _item = new PromoterRewardItem(_reward.transform);
                _item.BindData(rewards.rewardList[i]);
                _reward.transform.SetParent(tr, false);
            }

            // Only when narmalCreate is true: if the rewards have no chips, a chips item with
            // count 0 is added at the end of the row. The count comes from GetRewardCountByType,
            // so a missing type and a zero count are treated alike.
            if (narmalCreate && rewards.GetRewardCountByType(RewardItemType.chips) <= 0)
            {
                CommonReward _commonreward = new CommonReward();
                _commonreward.count = 0;
                RewardData _tempRD = new RewardData(_commonreward, RewardItemType.chips.ToString());
                GameObject _reward = GameObject.Instantiate(rewardItemPrefab);
                _reward.SetActive(true);
                PromoterRewardItem _item = new PromoterRewardItem(_reward.transform);
                _item.BindData(_tempRD);
                _reward.transform.SetParent(tr, false);
            }
            // In the same way, a zero-count foca item is added. This needs narmalCreate, no foca
            // in the rewards, and LobbyMgr.Instance.IsShowLuckyCardFunc() returning true.
            if (narmalCreate && rewards.GetRewardCountByType(RewardItemType.foca) <= 0 && LobbyMgr.Instance.IsShowLuckyCardFunc())
            {
                CommonReward _commonreward = new CommonReward();
                _commonreward.count = 0;
                RewardData _tempRD = new RewardData(_commonreward, RewardItemType.foca.ToString());
                GameObject _reward = GameObject.Instantiate(rewardItemPrefab);
                _reward.SetActive(true);
                PromoterRewardItem _item = new PromoterRewardItem(_reward.transform);
                _item.BindData(_tempRD);
                _reward.transform.SetParent(tr, false);
            }
        }

        /// <summary>
        /// Splits a code into groups of four, counted from the right. Any shorter group ends up at
        /// the front. For example, "ABCDEFGHIJ" (length 10) becomes "AB CDEF GHIJ", and an empty
        /// code gives "".
        /// </summary>
        public static string FormatPromoterCode(string code)
        {
            StringBuilder sb = new StringBuilder(64);
            sb.Length = 0;
            int length = code.Length;
            for (int i = 0; i < length; i++)
            {
                // A space goes before position i when the number of characters left, length - i,
                // is a multiple of 4. For length 10 that holds at i = 2 and i = 6, and i = 0 is
                // skipped so the result never starts with a space.
                if (i != 0 && (length - i) % 4 == 0)
                {
                    sb.Append(' ');
                }
                sb.Append(code[i]);
            }
            return sb.ToString();
        }

        #region 缓存数据
        /// <summary>
        /// Static, so it applies to every request and page count in this class. It is sent as
        /// pageCount and is also the divisor in the ...ByListCount methods, so changing it changes
        /// both sides together.
        /// </summary>
        public static int pageSize = 10;    // 分页显示每条数量

        /// <summary>
        /// Posts an image url together with the user's enableLocalPay value as "type". On success
        /// it passes on the text at info.url. On failure it shows the error tip, then calls
        /// failCallback.
        /// </summary>
        public void RequestShareLink(string url, Action<string> succeCallback = null, Action failCallback = null)
        {
            HTTPReqData mHTTPReqData = new HTTPReqData();
            mHTTPReqData.url = "promoter/shareFile";
            WWWForm req = new WWWForm();
            req.AddField("img", url);
            req.AddField("type", Global.user.enableLocalPay);
            mHTTPReqData.wwwForm = req;
            mHTTPReqData.callback = (retCode, jsonData) =>
            {
                if (retCode == (int)ErrorCode.Succ)
                {
                    string _linkUrl = StringUtils.ToString(jsonData["info"]["url"]);
                    succeCallback?.Invoke(_linkUrl);
                }
                else
                {
                    ErrorCodeUtils.ShowErrorCodeTips(retCode);
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", mHTTPReqData);
        }

        // 每日收益数据
        public static int s_eachEarningCurrentPage = 1;
        /// <summary>
        /// Each-earning entries, grouped by the numeric type given to RuquestEachEarningData.
        /// </summary>
        private Dictionary<int, List<PromoterEachEarningItemData>> _eachEarningList = new Dictionary<int, List<PromoterEachEarningItemData>>();
        // 每日收益数据
        public static int s_contributionRankCurrentPage = 1;
        /// <summary>
        /// Merged per-day earning list, with one entry per date.
        /// </summary>
        private List<PromoterEverydayEarningItemData> _everydayEarningList = new List<PromoterEverydayEarningItemData>();
        // 每日收益数据
        public static int s_everydayEarningCurrentPage = 1;
        /// <summary>
        /// Merged contribution rank rows, with one entry per uid. A successful uid search replaces
        /// its contents.
        /// </summary>
        private List<PromoterContributionRankItemData> _contributionRankList = new List<PromoterContributionRankItemData>();
        // 每日收益列表详情数据
        public static int s_everydayEarningDetailCurrentPage = 1;
        /// <summary>
        /// Merged overall invite history, with one entry per id.
        /// </summary>
        private List<PromoterTotalInivetHistoryItemData> _totalInivetHistorList = new List<PromoterTotalInivetHistoryItemData>();
        public static int s_totalInivetHistorCurrentPage = 1;
        /// <summary>
        /// Keyed by date string. The first page's list is stored as is (an empty list if none), see
        /// RequestEverydayInivetHistoryData.
        /// </summary>
        private Dictionary<string, List<PromoterEverydayInivetHistoryItemData>> _everydayInivetHistorList = new Dictionary<string, List<PromoterEverydayInivetHistoryItemData>>();
        public static int s_everydayInivetHistorCurrentPage = 1;
        /// <summary>
        /// Earning details grouped by date string, with one entry per id within each date.
        /// </summary>
        private Dictionary<string, List<PromoterEverydayEarningDetailItemData>> _everydayEarningDetailList = new Dictionary<string, List<PromoterEverydayEarningDetailItemData>>();
        public static int s_taskDetailCurrentPage = 1;
        #endregion

        /// <summary>
        /// Clears every cache and merged list, so the next Get call finds no cached data and the
        /// next reply goes through the unchanged-text checks. CurStep, pageSize and the static page
        /// counters are left as they were.
        /// </summary>
        public void ClearData()
        {
            _profileCacheData = null;
            _inviteActiveCacheData = null;
            _profitCacheData = null;
            _profitTaskData = null;
            _rankCacheData.Clear();
            // The raw strings are reset to "" rather than null. The IsNullOrEmpty checks treat
            // both the same way, so the next reply is always taken.
            _profileCacheStr = "";
            _inviteActiveCacheStr = "";
            _profitCacheStr = "";
            _rankCacheStr.Clear();
            // 每日收益数据
            _eachEarningList.Clear();
            // 每日收益数据
            _everydayEarningList.Clear();
            // 每日收益数据
            _contributionRankList.Clear();
            // 每日收益列表详情数据
            _totalInivetHistorList.Clear();
            _everydayInivetHistorList.Clear();
            _everydayEarningDetailList.Clear();
            _taskDetailList.Clear();
        }
    }
}
