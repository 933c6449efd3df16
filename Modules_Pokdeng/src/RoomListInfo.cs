/*
 * Caches the Pokdeng table list from the server and answers lookups from that cache.
 * RequestRoomInfos parses the info field of the reply into a new RoomInfos, replaces the static
 * cache with it and reports whether the reply came from cache; on failure the old cache is kept.
 * The getters read only the cache, so before a successful fetch they return an empty list, null or
 * 0.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using ValleZo;
using Modules_Lobby;

namespace Modules_Pokdeng
{
    public class RoomListInfo
    {

        private static RoomInfos roomInfos = new RoomInfos();

        public static void RequestRoomInfos(Action<bool> successCallback = null, Action failCallback = null)
        {
            TableListInfo.RequestPokdengTableList((jsonData, isCache) =>
            {
                roomInfos = JsonMapper.ToObject<RoomInfos>(StringUtils.ToString(jsonData["info"], ""));

                Debug.Log("roomInfos.Conut = " + roomInfos.roomList.Count);

                successCallback?.Invoke(isCache);
            }, (jsonData) =>
            {
                failCallback?.Invoke();
            });
        }

        /// <summary>
        /// Returns the cached list itself, so changes made by callers alter the cache. When nothing
        /// has been loaded, it returns a new empty list.
        /// </summary>
        public static List<RoomInfoData> GetRoomList()
        {
            if (roomInfos.roomList!= null)
            {
                return roomInfos.roomList;
            }
            return new List<RoomInfoData>();
        }

        /// <summary>
        /// A linear search that returns the first matching room, or null. Both sides widen to long
        /// for the comparison, so a negative classId never matches.
        /// </summary>
        public static RoomInfoData GetRoomDataByClassId(int classId)
        {
            var roomlist = GetRoomList();

            for (var i = 0; i < roomlist.Count; i++)
            {
                if (roomlist[i].classId == classId)
                {
                    return roomlist[i];
                }
            }
            return null;
        }

        public static uint GetSuggestClassId()
        {
            return roomInfos.suggestClassId;
        }
    }

    /// <summary>
    /// 房间信息详情
    /// </summary>
    public class RoomInfoData
    {
        public uint classId;
        public int color = 1;  // 1 capacity green, 2 capacity middle, 3 capacity high
        public long blind;
        public long minBuyin;
        public byte online;  // 人数
        public long maxBuyin;
    }

    /// <summary>
    /// 房间列表信息
    /// </summary>
    public class RoomInfos
    {
        public List<RoomInfoData> roomList;
        public uint suggestClassId;  // zero is no need
    }
}
