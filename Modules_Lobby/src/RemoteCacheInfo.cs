/*
 * Keeps a process-wide string-to-string map that mirrors a server-side key/value cache, and wraps
 * the cache/list, cache/delete and cache/update HTTP calls around it. Each request builds a
 * WWWForm whose field names are the keys and passes an HTTPReqData to the event center. On return
 * code 0 the change is applied locally: ReqAllCache replaces the whole map, while deletes and
 * updates edit single entries only after the server accepts them. GetCacheByKey reads only the
 * local map, so it reflects the server only after ReqAllCache or a successful write has finished,
 * and ClearAllData empties it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DummyWorld;
using LitJson;

namespace Modules_Lobby
{
    public class RemoteCacheInfo
    {
        /// <summary>
        /// Shared local copy of the cache, replaced whole by ReqAllCache and ClearAllData and
        /// edited key by key by SetCache and DeleteCache.
        /// </summary>
        private static Dictionary<string, string> allCache = new Dictionary<string, string>();

        public static void ReqAllCache(System.Action succeCallback = null, System.Action failCallback = null)
        {
            // Passing null keys sends a form with no fields, and the map that comes back becomes
            // allCache as-is, dropping any local entry not in it; on failure nothing local
            // changes.
            RemoteCacheInfo.ReqCacheList(null, (datas) =>
            {
                allCache = datas;

                if (succeCallback != null)
                {
                    succeCallback();
                }
            }, failCallback);
        }

        public static void ReqCacheByKey(string key, System.Action<Dictionary<string, string>> succeCallback = null, System.Action failCallback = null)
        {
            List<string> keys = new List<string>();

            // A null or empty key is dropped, which leaves an empty key list, so the request goes
            // out with no fields at all.
            if (!string.IsNullOrEmpty(key))
            {
                keys.Add(key);
            }

            RemoteCacheInfo.ReqCacheList(keys, succeCallback, failCallback);
        }

        public static void ReqCacheList(List<string> keys, System.Action<Dictionary<string, string>> succeCallback = null, System.Action failCallback = null)
        {
            HTTPReqData reqdata = new HTTPReqData();
            reqdata.url = "cache/list";

            WWWForm wwwForm = new WWWForm();
            if (keys != null)
            {
                foreach (var key in keys)
                {
                    // Only the field names carry information in this request; every value is an
                    // empty string.
                    wwwForm.AddField(key, "");
                }
            }
            reqdata.wwwForm = wwwForm;

            reqdata.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The info member is turned back into JSON text and parsed as a flat string
                    // map, and the result goes only to the caller without touching allCache.
                    Dictionary<string, string> cacheDatas = JsonMapper.ToObject<Dictionary<string, string>>(StringUtils.ToString(jsonData["info"], ""));

                    if (succeCallback != null)
                    {
                        succeCallback(cacheDatas);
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

            // Raising this event only queues the request; the callback above runs later, when the
            // reply arrives.
            DummyWorld.EventCenter.Invoke("EventNames.HttpPost", reqdata);
        }

        public static void ReqCacheDeleteByKey(string key, System.Action succeCallback = null, System.Action failCallback = null)
        {
            List<string> keys = new List<string>();

            if (!string.IsNullOrEmpty(key))
            {
                keys.Add(key);
            }

            RemoteCacheInfo.ReqCacheDelete(keys, succeCallback, failCallback);
        }

        public static void ReqCacheDelete(List<string> keys, System.Action succeCallback = null, System.Action failCallback = null)
        {
            HTTPReqData reqdata = new HTTPReqData();
            reqdata.url = "cache/delete";

            WWWForm wwwForm = new WWWForm();
            if (keys != null)
            {
                foreach (var key in keys)
                {
                    wwwForm.AddField(key, "");
                }
            }
            reqdata.wwwForm = wwwForm;

            reqdata.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // Local entries are removed only after the server reports success, using the
                    // same key list that was sent.
                    DeleteCaches(keys);

                    if (succeCallback != null)
                    {
                        succeCallback();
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

            DummyWorld.EventCenter.Invoke("EventNames.HttpPost", reqdata);
        }

        public static void ReqCacheUpdate(string key, string value, System.Action succeCallback = null, System.Action failCallback = null)
        {
            Dictionary<string, string> datas = new Dictionary<string, string>();

            // A null or empty key leaves datas empty, so the update carries no fields and
            // SetCaches has nothing to write.
            if (!string.IsNullOrEmpty(key))
            {
                datas.Add(key, value);
            }

            RemoteCacheInfo.ReqCacheUpdate(datas, succeCallback, failCallback);
        }

        public static void ReqCacheUpdate(Dictionary<string, string> datas, System.Action succeCallback = null, System.Action failCallback = null)
        {
            HTTPReqData reqdata = new HTTPReqData();
            reqdata.url = "cache/update";

            WWWForm wwwForm = new WWWForm();
            if (datas != null)
            {
                foreach (var data in datas)
                {
                    wwwForm.AddField(data.Key, data.Value);
                }
            }
            reqdata.wwwForm = wwwForm;

            reqdata.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The accepted pairs are copied into allCache only after a success reply, so a
                    // failed update leaves the local values as they were.
                    SetCaches(datas);

                    if (succeCallback != null)
                    {
                        succeCallback();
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

            DummyWorld.EventCenter.Invoke("EventNames.HttpPost", reqdata);
        }

        private static void SetCaches(Dictionary<string, string> datas)
        {
            if (datas != null)
            {
                foreach (var data in datas)
                {
                    SetCache(data.Key, data.Value);
                }
            }
        }

        private static void SetCache(string key, string value)
        {
            // Guards against allCache having been set to null, which ReqAllCache does if it passes
            // along a null map.
            if (allCache == null)
            {
                allCache = new Dictionary<string, string>();
            }
            // Existing keys are overwritten and new ones added, so an update acts as an upsert.
            if (allCache.ContainsKey(key))
            {
                allCache[key] = value;
            }
            else
            {
                allCache.Add(key, value);
            }
        }

        private static void DeleteCaches(List<string> keys)
        {
            if (keys != null)
            {
                foreach (var key in keys)
                {
                    DeleteCache(key);
                }
            }
        }

        private static void DeleteCache(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            
            if (allCache != null && allCache.ContainsKey(key))
            {
                allCache.Remove(key);
            }
        }

        public static string GetCacheByKey(string key, string defaultValue = "")
        {
            // Example: with allCache {"A":"1"}, GetCacheByKey("A") returns "1", while
            // GetCacheByKey("B","0") and GetCacheByKey(null,"0") both return "0".
            if (string.IsNullOrEmpty(key))
            {
                return defaultValue;
            }
            else if (allCache != null && allCache.ContainsKey(key))
            {
                return allCache[key];
            }

            return defaultValue;
        }
        
        public static void ClearAllData()
        {
            // Assigns a fresh map instead of clearing the old one, so reads see no entries until
            // ReqAllCache or an update fills it again.
            allCache = new Dictionary<string, string>();
        }
    }
}
