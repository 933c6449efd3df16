/*
 * Fetches seat display data, VIP level and gender, for one or more user ids from
 * user/getUserSeatInfo. The list overload joins the ids into one comma-separated form field, posts
 * it through the event center, and parses info.SeatInfo into a map keyed by uid string. The
 * single-id overload wraps it and passes on only the matching entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DummyWorld;
using LitJson;

namespace Modules_Lobby
{
    public class RoomUserInfo
    {
        public static void GetUserSeatInfo(uint uid, System.Action<uint, RoomUserInfoExt> successCallback = null, System.Action failCallback = null)
        {
            List<uint> uids = new List<uint>();
            uids.Add(uid);
            // The reply is scanned for the entry whose key parses to uid; if none matches, neither
            // callback runs.
            GetUserSeatInfo(uids, (datas) =>
            {
                foreach (var data in datas)
                {
                    if (uid == StringUtils.ToUint(data.Key))
                    {
                        successCallback?.Invoke(uid, data.Value);
                    }
                }
            }, failCallback);
        }

        public static void GetUserSeatInfo(List<uint> uids, System.Action<Dictionary<string, RoomUserInfoExt>> successCallback = null, System.Action failCallback = null)
        {
            // Null or empty input is answered at once with an empty map, and no request is sent.
            if (uids == null || uids.Count == 0)
            {
                successCallback?.Invoke(new Dictionary<string, RoomUserInfoExt>());
                return;
            }
            
            HTTPReqData reqdata = new HTTPReqData();
            reqdata.url = "user/getUserSeatInfo";

            WWWForm wwwForm = new WWWForm();
            string uidStr = "";
            // Example: the ids [12, 34, 56] give the field value "12,34,56".
            for(int i = 0; i < uids.Count; i++)
            {
                if (i == 0)
                {
                    uidStr += uids[i];
                }
                else
                {
                    uidStr += "," + uids[i];
                }
            }

            wwwForm.AddField("uids", uidStr);
            reqdata.wwwForm = wwwForm;

            reqdata.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // SeatInfo is nested under info; it is serialised back to text and mapped so
                    // each key is a uid string and each value a RoomUserInfoExt.
                    Dictionary<string, RoomUserInfoExt> datas = JsonMapper.ToObject<Dictionary<string, RoomUserInfoExt>>(StringUtils.ToString(jsonData["info"]["SeatInfo"], ""));

                    if (successCallback != null)
                    {
                        successCallback(datas);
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

            DummyWorld.EventCenter.Invoke("EventNames.HTTP_POST_WITHOUT_CANCEL", reqdata);
        }
    }

    /// <summary>
    /// Target type for each SeatInfo entry; LitJson fills the fields by matching the JSON member
    /// names vipLevel and gender.
    /// </summary>
    public class RoomUserInfoExt
    {
        public int vipLevel;
        public string gender;
    }
}
