/*
 * Requests lobby table lists from table/lobby, one game type per call, and keeps the last
 * successful reply for each type in two static maps, one holding the parsed JSON and one its text.
 * Each public Request*TableList method first replays any cached JSON to the caller, then calls
 * RequestTableListByType. That method posts the type as an integer form field and, on success,
 * calls back again only if the reply text differs from what is stored. Baccarat lists skip this
 * caching and are passed straight through. CancelTableListReq raises a cancel event carrying the
 * table/lobby url.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Modules_Lobby
{
    public class TableListInfo
    {
        /// <summary>
        /// Parsed reply per type, handed to callers as the immediate cached answer and kept in step
        /// with s_tableCacheStrList.
        /// </summary>
        private static Dictionary<TableListType, JsonData> s_tableCacheList = new Dictionary<TableListType, JsonData>();
        /// <summary>
        /// Text of the last reply per type, used only to tell whether a fresh reply changed
        /// anything.
        /// </summary>
        private static Dictionary<TableListType, string> s_tableCacheStrList = new Dictionary<TableListType, string>();
        
        public static void RequestNinekeTableList(bool isNormal, System.Action<JsonData, bool> successCallback = null, System.Action<JsonData> failCallback = null)
        {
            // isNormal true selects Nineke and false selects Nineke4x100; each has its own cache
            // slot.
            TableListType type = isNormal ? TableListType.Nineke : TableListType.Nineke4x100;
            bool isCache = false;
            if (s_tableCacheList.ContainsKey(type))
            {
                // The cached replay receives isCache as false, because the flag is set only
                // afterwards; the value true goes to RequestTableListByType and reaches the
                // callback only through the network reply.
                successCallback?.Invoke(s_tableCacheList[type], isCache);
                isCache = true;
            }
            // Runs on a cache hit or a miss alike, so a fresh request is sent on every call.
            TableListInfo.RequestTableListByType(type, isCache, successCallback, failCallback);
        }

        public static void RequestDummyTableList(System.Action<JsonData, bool> successCallback = null, System.Action<JsonData> failCallback = null)
        {
            bool isCache = false;
            if (s_tableCacheList.ContainsKey(TableListType.Dummy))
            {
                successCallback?.Invoke(s_tableCacheList[TableListType.Dummy], isCache);
                isCache = true;
            }
            TableListInfo.RequestTableListByType(TableListType.Dummy, isCache, successCallback, failCallback);
        }

        /// <summary>
        /// This and the following per-game methods differ from the Dummy one only in the
        /// TableListType slot they read and request.
        /// </summary>
        public static void RequestPokdengTableList(System.Action<JsonData, bool> successCallback = null, System.Action<JsonData> failCallback = null)
        {
            bool isCache = false;
            if (s_tableCacheList.ContainsKey(TableListType.Pokdeng))
            {
                successCallback?.Invoke(s_tableCacheList[TableListType.Pokdeng], isCache);
                isCache = true;
            }
            TableListInfo.RequestTableListByType(TableListType.Pokdeng, isCache, successCallback, failCallback);
        }

        public static void RequestElephantTableList(System.Action<JsonData, bool> successCallback = null, System.Action<JsonData> failCallback = null)
        {
            bool isCache = false;
            if (s_tableCacheList.ContainsKey(TableListType.Elephant))
            {
                successCallback?.Invoke(s_tableCacheList[TableListType.Elephant], isCache);
                isCache = true;
            }
            TableListInfo.RequestTableListByType(TableListType.Elephant, isCache, successCallback, failCallback);
        }

        public static void RequestWildDragonTableList(System.Action<JsonData, bool> successCallback = null, System.Action<JsonData> failCallback = null)
        {
            bool isCache = false;
            if (s_tableCacheList.ContainsKey(TableListType.WildDragon))
            {
                successCallback?.Invoke(s_tableCacheList[TableListType.WildDragon], isCache);
                isCache = true;
            }
            TableListInfo.RequestTableListByType(TableListType.WildDragon, isCache, successCallback, failCallback);
        }

        public static void RequestJungleSlotTableList(System.Action<JsonData, bool> successCallback = null, System.Action<JsonData> failCallback = null)
        {
            bool isCache = false;
            if (s_tableCacheList.ContainsKey(TableListType.JungleSlots))
            {
                successCallback?.Invoke(s_tableCacheList[TableListType.JungleSlots], isCache);
                isCache = true;
            }
            TableListInfo.RequestTableListByType(TableListType.JungleSlots, isCache, successCallback, failCallback);
        }

        public static void RequestHiloTableList(System.Action<JsonData, bool> successCallback = null, System.Action<JsonData> failCallback = null)
        {
            bool isCache = false;
            if (s_tableCacheList.ContainsKey(TableListType.Hilo))
            {
                successCallback?.Invoke(s_tableCacheList[TableListType.Hilo], isCache);
                isCache = true;
            }
            TableListInfo.RequestTableListByType(TableListType.Hilo, isCache, successCallback, failCallback);
        }

        public static void RequestDragonTigerTableList(System.Action<JsonData, bool> successCallback = null, System.Action<JsonData> failCallback = null)
        {
            bool isCache = false;
            if (s_tableCacheList.ContainsKey(TableListType.DragonTiger))
            {
                successCallback?.Invoke(s_tableCacheList[TableListType.DragonTiger], isCache);
                isCache = true;
            }
            TableListInfo.RequestTableListByType(TableListType.DragonTiger, isCache, successCallback, failCallback);
        }

        private static void RequestTableListByType(TableListType type, bool isCache, System.Action<JsonData, bool> successCallback = null, System.Action<JsonData> failCallback = null)
        {
            HTTPReqData reqdata = new HTTPReqData();
            reqdata.url = "table/lobby";

            WWWForm wwwForm = new WWWForm();
            // The enum's integer value is the only parameter, and the same url serves every type.
            wwwForm.AddField("type", (int)type);
            reqdata.wwwForm = wwwForm;

            reqdata.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The whole reply is rendered to text and compared as an exact string, so any
                    // change in content or member order counts as new data.
                    string cacheStr = DummyWorld.StringUtils.ToString(jsonData, "");
                    // Example: if the new text equals the stored text, the method returns here and
                    // successCallback is not called a second time, so the caller keeps the
                    // replayed cache.
                    if (s_tableCacheStrList.ContainsKey(type) && s_tableCacheStrList[type] == cacheStr)
                    {
                        return;
                    }
                    
                    // Both maps are written together, so a type present in one is present in the
                    // other.
                    if (s_tableCacheStrList.ContainsKey(type))
                    {
                        s_tableCacheStrList[type] = cacheStr;
                        s_tableCacheList[type] = jsonData;
                    }
                    else
                    {
                        s_tableCacheStrList.Add(type, cacheStr);
                        s_tableCacheList.Add(type, jsonData);
                    }
                    
                    if (successCallback != null)
                    {
                        // isCache is the value captured when the request was made: true when a
                        // cached copy was replayed first, false on a first load.
                        successCallback(jsonData, isCache);
                    }
                }
                else
                {
                    if (failCallback != null)
                    {
                        // Failures pass the raw reply through and leave both caches untouched, so
                        // the previous list stays available.
                        failCallback(jsonData);
                    }
                }
            };

            DummyWorld.EventCenter.Invoke("EventNames.HttpPost", reqdata);
        }

        /// <summary>
        /// Posts to the same url with the Baccarat type but reads and writes no cache, so every
        /// success reply reaches the caller.
        /// </summary>
        public static void RequestBaccaratTableList(System.Action<JsonData> successCallback = null, System.Action<JsonData> failCallback = null)
        {
            HTTPReqData reqdata = new HTTPReqData();
            reqdata.url = "table/lobby";

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("type", (int)TableListType.Baccarat);
            reqdata.wwwForm = wwwForm;

            reqdata.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    if (successCallback != null)
                    {
                        successCallback(jsonData);
                    }
                }
                else
                {
                    if (failCallback != null)
                    {
                        failCallback(jsonData);
                    }
                }
            };

            DummyWorld.EventCenter.Invoke("EventNames.HttpPost", reqdata);
        }

        public static void CancelTableListReq()
        {
            // Passes the url that every request in this class uses, not a type, so nothing here
            // limits the cancel to a single game.
            DummyWorld.EventCenter.Invoke("EventNames.CancelHttpRequest", "table/lobby");
        }
    }
}
