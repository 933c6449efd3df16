/*
 * Keeps two client caches of gift-package data filled from server replies: package details keyed
 * by id, and the gift center list. ReqPackageInfo posts an id and a type; its callback parses info
 * into the detail class that matches the reply's type field, stores it by id and records the load
 * time under the requested type. ReqPackageInfoByType skips the request when a package of that
 * type is cached and was loaded today, and PreLoadData fills those entries in advance.
 * GiftpkgCenter replaces the center list only when the returned JSON text changes, and
 * ClearAllData empties both caches.
 */
using ValleZo;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
    public class GiftPackageInfo
    {
        /// <summary>
        /// Package details keyed by id; a reply with an existing id replaces the stored object.
        /// </summary>
        private static Dictionary<int, GiftPackageDetail> packList = new Dictionary<int, GiftPackageDetail>();
        private static List<GiftPackBaseInfo> centerList = new List<GiftPackBaseInfo>();
        /// <summary>
        /// JSON text of the last applied center list, used to skip replies that have not changed.
        /// </summary>
        private static string centerCacheStr = string.Empty;

        public static void ReqPackageInfoById(int id, Action successCallback = null, Action failCallback = null)
        {
            ReqPackageInfo(id, GiftPackageType.None, successCallback, failCallback);
        }

        /// <summary>
        /// Timestamps of the last successful detail load, keyed by the type passed to
        /// ReqPackageInfo rather than the type in the reply; ReqPackageInfoById records its time
        /// under None.
        /// </summary>
        private static Dictionary<GiftPackageType, long> loadedTimes = new Dictionary<GiftPackageType, long>();
        #region 预请求每日刷新的礼包详情
        private static long GetLoadedTime(GiftPackageType packageType)
        {
            if (loadedTimes != null && loadedTimes.ContainsKey(packageType))
            {
                return loadedTimes[packageType];
            }
            return 0;
        }

        private static void SetLoadedTime(GiftPackageType packageType, long time)
        {
            if (loadedTimes == null) loadedTimes = new Dictionary<GiftPackageType, long>();
            if (loadedTimes.ContainsKey(packageType))
            {
                loadedTimes[packageType] = time;
            }
            else
            {
                loadedTimes.Add(packageType, time);
            }
        }

        /// <summary>
        /// Requests the three typed packages with id 0 and no callbacks, so their details and load
        /// times are ready for later ReqPackageInfoByType calls.
        /// </summary>
        public static void PreLoadData()
        {
            ReqPackageInfo(0, GiftPackageType.FirstCharge);
            ReqPackageInfo(0, GiftPackageType.FlashSale);
            ReqPackageInfo(0, GiftPackageType.JoyPlay);
        }

        public static void ReqPackageInfoByType(GiftPackageType packageType, Action successCallback = null, Action failCallback = null)
        {
            // Both checks are needed: the detail must be cached, and the load time for its type
            // must fall on today; otherwise the detail is fetched again.
            if (GetPackageDetailByType(packageType) != null && DateTimeUtils.IsToday(GetLoadedTime(packageType)))
            {
                successCallback?.Invoke();
                return;
            }

            ReqPackageInfo(0, packageType, successCallback, failCallback);
        }
        #endregion

        public static void ReqPackageInfo(int id, GiftPackageType packageType = GiftPackageType.None, Action successCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "giftpkg/detail";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("id", id);
            wwwForm.AddField("type", (int)packageType);
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    AddOrUpdatePackage(jsonData["info"]);
                    // Recorded only on success, so a failed load leaves the previous time, and
                    // with it the same-day check, unchanged.
                    SetLoadedTime(packageType, DateTimeUtils.GetTimeStamp(false));
                    successCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// Calls back at once when a center list is already cached, then still sends the request; a
        /// second callback comes only if the reply is empty or differs from centerCacheStr, because
        /// an unchanged reply returns without calling back.
        /// </summary>
        public static void GetGiftpkgCenter(Action successCallback = null, Action failCallback = null)
        {
            if (centerList.Count > 0)
            {
                successCallback?.Invoke();
            }
            GiftpkgCenter(successCallback, failCallback);
        }

        public static void GiftpkgCenter(Action successCallback = null, Action failCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "giftpkg/center";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    //读取热更缓存不存在数据 - 当有再读取
                    string packListStr = StringUtils.ToString(jsonData["info"]["list"], "");
                    // An empty or null list is always applied and reported, clearing the center
                    // list and the cache string.
                    if (string.IsNullOrEmpty(packListStr) || packListStr == "[]" || packListStr == "null")
                    {
                        centerList = new List<GiftPackBaseInfo>();
                        centerCacheStr = string.Empty;
                        successCallback?.Invoke();
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(centerCacheStr) && centerCacheStr == packListStr) return;
                        centerList = JsonMapper.ToObject<List<GiftPackBaseInfo>>(packListStr);
                        centerCacheStr = packListStr;
                        successCallback?.Invoke();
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
        /// Picks the class to map into from the type field: each of the three known types gets its
        /// subclass, and any other value gets the base class. The whole JSON object is mapped, so
        /// the base and subclass fields come from the same reply.
        /// </summary>
        private static GiftPackageDetail ParsePack(JsonData jsonData)
        {
            int type = JsonUtils.GetInt(jsonData, "type");

            GiftPackageDetail packageDetail = null;
            if (type == (int)GiftPackageType.FirstCharge)
            {
                FirstChargePackageDetail firstPackage = JsonMapper.ToObject<FirstChargePackageDetail>(StringUtils.ToString(jsonData, ""));
                packageDetail = firstPackage;
            }
            else if (type == (int)GiftPackageType.FlashSale)
            {
                FlashPackageDetail flashPackage = JsonMapper.ToObject<FlashPackageDetail>(StringUtils.ToString(jsonData, ""));
                // time is read as a remaining duration and turned into an absolute end in the unit
                // GetTimeStamp(false) returns: time 3600 with a current stamp of 1000000 gives an
                // endTime of 1003600.
                flashPackage.endTime = flashPackage.time + DateTimeUtils.GetTimeStamp(false);
                packageDetail = flashPackage;
            }
            else if (type == (int)GiftPackageType.JoyPlay)
            {
                JoyPlayPackageDetail joyPlayPackage = JsonMapper.ToObject<JoyPlayPackageDetail>(StringUtils.ToString(jsonData, ""));
                packageDetail = joyPlayPackage;
            }
            else
            {
                packageDetail = JsonMapper.ToObject<GiftPackageDetail>(StringUtils.ToString(jsonData, ""));
            }
            return packageDetail;
        }

        private static void AddOrUpdatePackage(JsonData jsonData)
        {
            GiftPackageDetail packageDetail = ParsePack(jsonData);
            if (packageDetail == null) return;

            if (packList.ContainsKey(packageDetail.id))
            {
                packList[packageDetail.id] = packageDetail;
            }
            else
            {
                packList.Add(packageDetail.id, packageDetail);
            }
        }

        /// <summary>
        /// Returns the first enumerated detail with this type, or null; when several ids share a
        /// type, which one comes back depends on dictionary order.
        /// </summary>
        public static GiftPackageDetail GetPackageDetailByType(GiftPackageType packageType)
        {
            if (packList != null)
            {
                foreach (GiftPackageDetail data in packList.Values)
                {
                    if (data.type == (int)packageType)
                    {
                        return data;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the live cached list rather than a copy, so changes made by a caller alter the
        /// cache until the next reply replaces it.
        /// </summary>
        public static List<GiftPackBaseInfo> GetCenterInfoList()
        {
            if (centerList != null)
            {
                return centerList;
            }
            return centerList = new List<GiftPackBaseInfo>();
        }
        
        /// <summary>
        /// loadedTimes is kept, but ReqPackageInfoByType still fetches again afterwards because
        /// GetPackageDetailByType finds nothing in the emptied dictionary.
        /// </summary>
        public static void ClearAllData()
        {
            packList = new Dictionary<int, GiftPackageDetail>();
            centerList = new List<GiftPackBaseInfo>();
            centerCacheStr = string.Empty;
        }
    }

    public class GiftPackageDetail
    {
        public int id;
        public string name;
        public int type;
        public string img;
        public string reward;
        public List<PaymentInfoItem> paymentList;

        private RewardDatas rewards;
        /// <summary>
        /// Builds RewardDatas from the reward string on the first call and reuses it; because
        /// updates replace the whole detail object, a new reply gets a fresh cache.
        /// </summary>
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
    /// 闪购礼包
    /// </summary>
    public class FlashPackageDetail : GiftPackageDetail
    {
        public int originPrice;
        public int discountPrice;
        public long time;
        public long endTime;
        public string currency;
    }

    /// <summary>
    /// 首充礼包
    /// </summary>
    public class FirstChargePackageDetail : GiftPackageDetail
    {
        public int price;
        public int rebate;
        public long originChips;
        public long currentChips;
        public string currency;
    }

    /// <summary>
    /// 畅玩礼包
    /// </summary>
    public class JoyPlayPackageDetail : GiftPackageDetail
    {
        public int price;
        public long worth;
        public string currency;
    }

    public class GiftPackBaseInfo
    {
        public int type;
        public long time;
        public string name;
    }
}
