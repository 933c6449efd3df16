/*
 * Keeps the lobby's activity and notice lists in static fields, both filled from one
 * "activity/list" post. Each getter hands back the cached list at once if there is one and then
 * asks the server again, so its callback can run twice: first with old data, then with new. The
 * raw reply is kept as text, and a reply equal to the last one is dropped, so callbacks fire only
 * when the content changed. The red dot methods read and change flags on the cached items in
 * place.
 */
using ValleZo;
using Engine;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules_Lobby
{
    public class ActivityCenterInfo
    {
        private const string LOGTAG = "ActivityCenterInfo";
        /// <summary>
        /// Text of the last accepted reply, compared with each new reply to skip parsing and
        /// callbacks when nothing changed.
        /// </summary>
        private static string activityCentenrCacheStr = "";

        /// <summary>
        /// Null until the first good reply; the red dot methods treat null as no data.
        /// </summary>
        private static List<ActivityItemData> _activities;
        private static List<NoticeItemData> _notices;

        public static void GetActivitiesData(Action<List<ActivityItemData>> successCallback)
        {
            // Cached data goes out first, and the request below still runs so fresh data can
            // follow.
            if (_activities != null)
            {
                successCallback?.Invoke(_activities);
            }

            RequestInfo(successCallback, null);
        }

        public static void GetNoticesData(Action<List<NoticeItemData>> successCallback)
        {
            if (_notices != null)
            {
                successCallback?.Invoke(_notices);
            }

            RequestInfo(null, successCallback);
        }

        /// <summary>
        /// Both lists are replaced together from the same reply, so either getter refreshes both.
        /// </summary>
        public static void RequestInfo(Action<List<ActivityItemData>> actSuccCallback = null, Action<List<NoticeItemData>> noticeSuccCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "activity/list";
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // An identical reply returns here with no callback, so a caller already served
                    // from the cache gets no second call. Non-zero codes are ignored.
                    if (!string.IsNullOrEmpty(activityCentenrCacheStr) && StringUtils.ToString(jsonData) == activityCentenrCacheStr) return;
                    activityCentenrCacheStr = StringUtils.ToString(jsonData);

                    _activities = JsonMapper.ToObject<List<ActivityItemData>>(StringUtils.ToString(jsonData["activities"]));
                    _notices = JsonMapper.ToObject<List<NoticeItemData>>(StringUtils.ToString(jsonData["placards"]));
                    // A missing array becomes an empty list, so after a success the lists are
                    // never null.
                    if (_activities == null) _activities = new List<ActivityItemData>();
                    if (_notices == null) _notices = new List<NoticeItemData>();

                    actSuccCallback?.Invoke(_activities);
                    noticeSuccCallback?.Invoke(_notices);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// True when any cached activity has its red dot set; false before the first load.
        /// </summary>
        public static bool CheckActivityShowRedDot()
        {
            if (_activities == null) return false;

            bool ret = false;
            foreach (var act in _activities)
            {
                if (act.hasRedDot) ret = true;
            }

            return ret;
        }

        /// <summary>
        /// type 0 picks activities, type 1 notices, and any other type does nothing. Every entry
        /// with a matching entity id has hasRedDot set to false, in the local cache only; the next
        /// changed reply replaces it.
        /// </summary>
        public static void SetActivityRedDotValue(int type, int id, bool value)
        {
            if (type == 0)
            {
                if (_activities == null) return;

                foreach (var act in _activities)
                {
                    if (act.entity.id == id) act.hasRedDot = false;
                }
            }
            else if (type == 1)
            {
                if (_notices == null) return;

                foreach (var notice in _notices)
                {
                    if (notice.entity.id == id) notice.hasRedDot = false;
                }
            }
        }

        public static bool CheckNoticeShowRedDot()
        {
            if (_notices == null) return false;

            bool ret = false;
            foreach (var notice in _notices)
            {
                if (notice.hasRedDot) ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Sends the click to the server as form fields, with periodId 0 when not given; the reply
        /// is not used.
        /// </summary>
        public static void RequestClickAct(int id, int type, int periodId = 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("id", id);
            form.AddField("type", type);
            form.AddField("periodId", periodId);

            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "activity/click";
            reqData.wwwForm = form;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // do nothing
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }
    }

}
