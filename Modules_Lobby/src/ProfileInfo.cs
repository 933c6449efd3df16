/*
 * Fetches and caches player profiles and room profiles, edits profile fields, binds a phone
 * number, uploads avatar images and sends magic items. Each request builds an HTTPReqData with a
 * form and a callback taking a return code and JSON, then hands it to EventCenter under
 * EventNames.HttpPost; code zero is treated as success. The four dictionaries on the singleton are
 * filled only from response callbacks, and each pairs a player's raw "info" JSON string with the
 * object parsed from it. The Get methods hand back any cached object at once and then always ask
 * the server again. ClearData empties all four dictionaries together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DummyWorld;
using LitJson;
using UnityEngine;
using EvlaNor;

namespace Modules_Lobby
{
    public class ProfileInfo : Singleton<ProfileInfo>
    {
        /// <summary>
        /// Only one upload callback is held at a time, so a second UploadAvatarRequest before the
        /// first reply replaces it and both replies go to the newer callback.
        /// </summary>
        private static Action<JsonData> s_uploadAvatarCallback;

        /// <summary>
        /// Parsed profiles keyed by uid, kept in step with _profileCacheStr so the same keys exist
        /// in both.
        /// </summary>
        Dictionary<long, ProfileData> _profileCacheData = new Dictionary<long,ProfileData>();
        /// <summary>
        /// Raw "info" string of the last accepted profile reply per uid, compared against new
        /// replies to detect unchanged data.
        /// </summary>
        Dictionary<long, string> _profileCacheStr = new Dictionary<long, string>();
        /// <summary>
        /// Parsed room profiles keyed by uid only, so replies for different game types or classes
        /// for the same uid overwrite one another.
        /// </summary>
        Dictionary<long, RoomProfileData> _roomProfileCacheData = new Dictionary<long, RoomProfileData>();
        /// <summary>
        /// Raw "info" string of the last accepted room-profile reply per uid, used the same way as
        /// _profileCacheStr.
        /// </summary>
        Dictionary<long, string> _roomProfileCacheStr = new Dictionary<long, string>();

        
        /// <summary>
        /// Returns a profile in up to two steps: a cached copy right away, then the server copy if
        /// it differs from what was cached.
        /// </summary>
        public void GetProfileData(long uid, Action<ProfileData, bool> successCallback = null, Action failCallback = null)
        {
            bool isCache = false;
            if (_profileCacheData.ContainsKey(uid))
            {
                // The cached delivery passes false, because isCache is set to true only after this
                // call.
                successCallback?.Invoke(_profileCacheData[uid], isCache);
                isCache = true;
            }
            // A request is always sent, and isCache is true here only when a cached entry existed,
            // so the server reply is flagged as following a cached delivery.
            RequestProfileInfo(uid, successCallback, failCallback, isCache);
        }


        /// <summary>
        /// Posts the profile request and, on success, refreshes both profile dictionaries before
        /// invoking the callback with the parsed data.
        /// </summary>
        void RequestProfileInfo(long uid, Action<ProfileData, bool> successCallback = null, Action failCallback = null,bool isCache = false)
        {
            var reqData = new HTTPReqData();
            reqData.url = "user/getProfileInfoV2";
            var form = new WWWForm();
            form.AddField("target", uid.ToString());
            reqData.wwwForm = form;

            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // When the stored string is non-empty and equals the new "info" text, the
                    // reply is dropped with no dictionary update and no callback, so a caller
                    // already served from cache is not called twice with the same data.
                    if (_profileCacheStr.ContainsKey(uid) &&
                        !string.IsNullOrEmpty(_profileCacheStr[uid]) &&
                        _profileCacheStr[uid] == StringUtils.ToString(jsonData["info"], ""))
                    {
                        return;
                    }
                    CDebug.Log(DebugType.INFO,"[ProfileInfo RequestProfileInfo] _profileCacheStr = {0}", _profileCacheStr);
                    // The "info" field is parsed into ProfileData; a missing field becomes an
                    // empty string before parsing.
                    ProfileData data = JsonMapper.ToObject<ProfileData>(StringUtils.ToString(jsonData["info"], ""));
                    
                    // Both branches write the string and the object together so the two
                    // dictionaries keep matching keys.
                    if (_profileCacheStr.ContainsKey(uid))
                    {
                        _profileCacheStr[uid] = StringUtils.ToString(jsonData["info"], "");
                        _profileCacheData[uid] = data;
                    }
                    else
                    {
                        _profileCacheStr.Add(uid, StringUtils.ToString(jsonData["info"], ""));
                        _profileCacheData.Add(uid, data);
                    }

                    successCallback?.Invoke(data, isCache);
                }
                else
                {
                    CDebug.Log(DebugType.INFO,"[ProfileInfo RequestProfileInfo] fail uid = {0}", uid);
                    // A non-zero code leaves any cached entry in place and calls only the failure
                    // callback.
                    failCallback?.Invoke();
                }
            };

            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }


        /// <summary>
        /// Delivers any cached room profile first, then always requests a fresh one for this uid,
        /// game type and class.
        /// </summary>
        public void GetRoomProfile(long uid, byte gameType, int classId, Action<RoomProfileData, bool> successCallback = null, Action failCallback = null)
        {
            bool isCache = false;
            if (_roomProfileCacheData.ContainsKey(uid))
            {
                if (successCallback != null)
                {
                    successCallback(_roomProfileCacheData[uid], isCache);
                }
                isCache = true;
            }
            RepuestRoomProfileInfo(uid, gameType, classId, successCallback, failCallback);
        }


        /// <summary>
        /// Static request for room profile data with the target fixed at 10000 and no class field.
        /// Replies are not cached, and only a zero return code reaches a callback, which gets the
        /// caller's isCache value unchanged.
        /// </summary>
        public static void GetDealerMagicData(byte gameType, Action<RoomProfileData, bool> successCallback = null,
                                                Action failCallback = null, bool isCache = false)
        {
            var reqData = new HTTPReqData();
            reqData.url = "user/room_profile";
            var form = new WWWForm();
            form.AddField("target", 10000);
            form.AddField("gameType", gameType);
            reqData.wwwForm = form;

            reqData.callback = (retCode, jsonData) =>
           {
               if (retCode == 0)
               {
                   RoomProfileData roomProfile;
                   roomProfile = JsonMapper.ToObject<RoomProfileData>(StringUtils.ToString(jsonData["info"], ""));
                    successCallback?.Invoke(roomProfile, isCache);
                   
               }
           };

            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// Same flow as RequestProfileInfo but for room profiles: an unchanged non-empty "info"
        /// string ends the callback early, otherwise both room dictionaries are updated and the
        /// callback gets the parsed data.
        /// </summary>
        void RepuestRoomProfileInfo(long uid, byte gameType, int classId, Action<RoomProfileData, bool> successCallback = null, Action failCallback = null, bool isCache = false)
        {
            var reqData = new HTTPReqData();
            reqData.url = "user/room_profile";
            var form = new WWWForm();
            form.AddField("target", uid.ToString());
            form.AddField("gameType", gameType);
            form.AddField("classId", classId);
            reqData.wwwForm = form;

            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // The comparison ignores gameType and classId, so an identical string from a
                    // different game type also counts as unchanged.
                    if (_roomProfileCacheStr.ContainsKey(uid) &&
                       !string.IsNullOrEmpty(_roomProfileCacheStr[uid]) &&
                       _roomProfileCacheStr[uid] == StringUtils.ToString(jsonData["info"], ""))
                    {
                        return;
                    }
                    RoomProfileData data;
                    data = JsonMapper.ToObject<RoomProfileData>(StringUtils.ToString(jsonData["info"], ""));
                    // Writing string and object together keeps _roomProfileCacheStr and
                    // _roomProfileCacheData on the same keys.
                    if (_roomProfileCacheStr.ContainsKey(uid))
                    {
                        _roomProfileCacheStr[uid] = StringUtils.ToString(jsonData["info"], "");
                        _roomProfileCacheData[uid] = data;
                    }
                    else
                    {
                        _roomProfileCacheStr.Add(uid, StringUtils.ToString(jsonData["info"], ""));
                        _roomProfileCacheData.Add(uid, data);
                    }

                    CDebug.Log(DebugType.INFO,"[ProfileInfo RepuestRoomProfileInfo] _roomProfileCacheStr = {0}", _roomProfileCacheStr);



                    successCallback?.Invoke(data, isCache);
                }
                else
                {
                    failCallback?.Invoke();
                }
            };

            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// 编辑信息
        /// </summary>
        public void RequestProfileInfoEdit(ProfileInfoEditData agr, Action successCallback = null, Action failCallback = null)
        {
            // The reply carries the updated profile, which is used to refresh the global user and
            // any cached copy.
            var reqData = new HTTPReqData();
            reqData.url = "user/modifyProfileInfo";
            reqData.wwwForm = CreateProfileInfoEditForm(agr);
            reqData.callback = (retCode, jsonData) =>
            {
                CDebug.Log(DebugType.INFO,"[ProfileInfo RequestProfileInfoEdit] jsonData = {0}", StringUtils.ToString(jsonData));
                if (retCode == 0)
                {
                    ProfileData data = JsonMapper.ToObject<ProfileData>(StringUtils.ToString(jsonData["info"], ""));
                    // The uid inside the returned profile picks the cache entry; an unparsable uid
                    // becomes 0.
                    long uid = StringUtils.ToLong(data.uid, 0);

                    // Avatar, gender and name on the global user are overwritten from the reply
                    // before events fire, so event listeners read the new values.
                    Global.user.sPic = data.avatar;
                    Global.user.gender = data.gender;
                    Global.user.name = data.name;
                    // An existing cache entry is replaced, but none is created, and the stored
                    // string for that uid is left as it was.
                    if (_profileCacheData.ContainsKey(uid))
                    {
                        _profileCacheData[(uid)] = data;
                    }
                    // Two events are raised with the same data, one for the profile panel and one
                    // for avatar listeners, before the caller's success callback.
                    EventCenter.Invoke(LobbyEventNames.EVT_UPDATE_PROFILE_INFO, data);
                    EventCenter.Invoke(LobbyEventNames.EVT_USER_AVATAR_CHANGE, data);
                    successCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }

                // These tips run after the failure callback; 10021 shows the verify-code text,
                // 10030 the phone-binding text, and other codes show nothing.
                if (retCode == 10021)
                {
                    UITopTip.Show(Language.GetText("Profile.verifyCodeErr"));
                }
                else if (retCode == 10030)
                {
                    UITopTip.Show(Language.GetText("Profile.phoneNumBindErr"));
                }
            };

            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// Builds the edit form from gender, name, autograph and birthday, sending every field even
        /// when unchanged.
        /// </summary>
        WWWForm CreateProfileInfoEditForm(ProfileInfoEditData agr)
        {
            var form = new WWWForm();
            form.AddField("gender", agr.gender);
            form.AddField("name", agr.name);
            form.AddField("autograph", agr.autograph);
            form.AddField("birthday", agr.birthday);
            return form;
        }

        /// <summary>
        /// Posts name and autograph only; the reply is just logged and passed to the callbacks,
        /// with no update to caches or the global user.
        /// </summary>
        public void RequestProfileNameAndAutographEdit(string name = "", string autograph = "", Action successCallback = null, Action failCallback = null)
        {
            CDebug.Log(DebugType.INFO,"[ProfileInfo RequestProfileNameAndAutographEdit] name = {0} autograph = {1}", name, autograph);
            var reqData = new HTTPReqData();
            reqData.url = "user/modify_virtual";
            reqData.wwwForm = new WWWForm();
            reqData.wwwForm.AddField("name", name);
            reqData.wwwForm.AddField("autograph", autograph);
            reqData.callback = (retCode, jsonData) =>
            {
                CDebug.Log(DebugType.INFO,"[ProfileInfo RequestProfileNameAndAutographEdit] jsonData = {0}", StringUtils.ToString(jsonData));
                if (retCode == 0)
                {
                    successCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// Asks the server to send a verification code to the phone number.
        /// </summary>
        public void RequestVerifyCode(string phone, Action successCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "user/sms";
            reqData.wwwForm = new WWWForm();
            reqData.wwwForm.AddField("phone", phone);
            reqData.callback = (retCode, jsonData) =>
            {
                CDebug.Log(DebugType.INFO,"[ProfileInfo RequestVerifyCode] jsonData = {0}", StringUtils.ToString(jsonData));
                if (retCode == 0)
                {
                    successCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                    // All three branches show the same phone-binding text, so every non-zero code
                    // produces that tip after the failure callback.
                    if (retCode == 10030)
                    {
                        UITopTip.Show(Language.GetText("Profile.phoneNumBindErr"));
                    }
                    else if (retCode == 10031)
                    {
                        UITopTip.Show(Language.GetText("Profile.phoneNumBindErr"));
                    }
                    else
                    {
                        UITopTip.Show(Language.GetText("Profile.phoneNumBindErr"));
                    }
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// Binds a phone with its verification code and, on success, updates the binding flag, the
        /// cached profile and any reward display.
        /// </summary>
        public void RequestBindPhone(string phone, string verifyCode, Action successCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "user/bindPhone";
            reqData.wwwForm = new WWWForm();
            reqData.wwwForm.AddField("phone", phone);
            reqData.wwwForm.AddField("checkCode", verifyCode);
            reqData.callback = (retCode, jsonData) =>
            {
                CDebug.Log(DebugType.INFO,"[ProfileInfo RequestBindPhone] jsonData = {0}", StringUtils.ToString(jsonData));
                if (retCode == 0)
                {
                    // The success callback runs before phoneBinding and the cache are updated, so
                    // code inside it still sees the old state.
                    successCallback?.Invoke();
                    Global.user.phoneBinding = 1;
                    // The cached profile for the current user is changed in place only when the
                    // reply carries a non-empty phone and such an entry exists; the update event
                    // then carries that same cached object.
                    if (!string.IsNullOrEmpty(StringUtils.ToString(jsonData["info"]["phone"]))
                        && _profileCacheData.ContainsKey(StringUtils.ToLong(Global.user.uid)))
                    {
                        
                        ProfileData cacheData = _profileCacheData[StringUtils.ToLong(Global.user.uid)];
                        cacheData.phone = StringUtils.ToString(jsonData["info"]["phone"]);
                        EventCenter.Invoke(LobbyEventNames.EVT_UPDATE_PROFILE_INFO, cacheData);
                    }

                    // A reply without "info" or without a reward ends here, after the phone
                    // update, with no reward window.
                    if (string.IsNullOrEmpty(StringUtils.ToString(jsonData["info"])) || 
                       string.IsNullOrEmpty(StringUtils.ToString(jsonData["info"]["reward"])))
                    {
                        return;
                    }
                    RewardDatas reward = new RewardDatas(StringUtils.ToString(jsonData["info"]["reward"]));
                    long chips = reward.Chips;
                    // A reward with no chips shows the plain reward window; otherwise a chip
                    // animation is attached.
                    if (chips <= 0)
                    {
                        UIReward.Show(reward);
                    }
                    else
                    {
                        // The animation starts at the current total minus the reward chips: with
                        // 1500 chips and a 500-chip reward it runs from 1000 to 1500, moving
                        // toward the lobby chip icon.
                        ChipsAnimData chipsAnim = new ChipsAnimData
                        {
                            openWindow = "Modules_Lobby/ProfileModule/ProfilePrefab/UIProfile",
                            moveTargetPos = UISingletonWindow<UILobby>.Instance.ChipsIconNodePos,
                            isShow = true,
                            startChips = Global.user.chips - chips,
                            endChips = Global.user.chips
                        };
                        UIReward.Show(reward, chipsAnim);
                    }
                }
                else
                {
                    failCallback?.Invoke();
                    // 10021 shows the verify-code text; every other non-zero code, 10030 included,
                    // shows the phone-binding text.
                    if (retCode == 10021)
                    {
                        UITopTip.Show(Language.GetText("Profile.verifyCodeErr"));

                    }
                    else if (retCode == 10030)
                    {
                        UITopTip.Show(Language.GetText("Profile.phoneNumBindErr"));
                    }
                    else
                    {
                        UITopTip.Show(Language.GetText("Profile.phoneNumBindErr"));
                    }
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }

        /// <summary>
        /// HTTP请求  上传用户头像
        /// </summary>
        public static void UploadAvatarRequest(string path, Action<JsonData> uploadCallback = null)
        {
            // Reads the whole file into memory and posts it as a PNG under the "upload" field to
            // the upload URL, with the reply routed through s_uploadAvatarCallback.
            CDebug.Log(DebugType.INFO,"[UploadAvatarRequest] path = {0} time = {1}", path,DateTimeUtils.GetTimeStamp());
            s_uploadAvatarCallback = uploadCallback;
            byte[] bytes = File.ReadAllBytes(path);
            // The file name is the text after the last '/', so a path using only backslashes is
            // sent whole as the name.
            string[] fileNameArr = path.Split('/');
            string fileName = fileNameArr[fileNameArr.Length - 1];

            string url = NetUtils.FormatUploadCdnUrl("upload/user");
            CDebug.Log(DebugType.INFO,"[UploadAvatarRequest] fileName = {0} time = {1} url = {2}", fileName,DateTimeUtils.GetTimeStamp(),url);
            WWWForm form = new WWWForm();
            form.AddBinaryData("upload", bytes, fileName, "image/png");

            // The upload runs as a coroutine, so this method returns before any reply and the
            // callback fires later.
            CoroutineProxy.Start(HTTP.UploadImage(url, form, UploadAvatarCallback));
        }

        /// <summary>
        /// Forwards the upload reply to whichever callback was stored last, doing nothing if none
        /// was stored.
        /// </summary>
        private static void UploadAvatarCallback(JsonData agr)
        {
            s_uploadAvatarCallback?.Invoke(agr);
        }

        /// <summary>
        /// Same upload as UploadAvatarRequest plus a "type" field of "user", but the caller's
        /// callback is passed straight to the upload, so concurrent uploads keep their own
        /// callbacks.
        /// </summary>
        public static void UploadImage(string path, HTTPCallback uploadImageCallback)
        {
            byte[] bytes = File.ReadAllBytes(path);
            string[] fileNameArr = path.Split('/');
            string fileName = fileNameArr[fileNameArr.Length - 1];
            Debug.Log("[ProfileInfo UploadImage] fileName = " + fileName);
            string url = NetUtils.FormatUploadCdnUrl("upload/user");
            WWWForm form = new WWWForm();
            form.AddField("type", "user");
            form.AddBinaryData("upload", bytes, fileName, "image/png");
            CoroutineProxy.Start(HTTP.UploadImage(url, form, uploadImageCallback));
        }

        /// <summary>
        /// Posts an image URL as the user's avatar; the reply only drives the callbacks, with no
        /// change to the caches or the global user.
        /// </summary>
        public static void UserUploadAvatar(string imageUrl, Action successCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "user/modify_avatar";
            reqData.wwwForm = new WWWForm();
            reqData.wwwForm.AddField("avatar", imageUrl);
            reqData.callback = (retCode, jsonData) =>
            {
                CDebug.Log(DebugType.INFO,"[ProfileInfo UserUploadAvatar] jsonData = {0}", StringUtils.ToString(jsonData));
                if (retCode == 0)
                {
                    successCallback?.Invoke();
                }
                else
                {
                    failCallback?.Invoke();
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }
        #region 施法


        /// <summary>
        /// Sends a magic item from the caller's seat to a target uid and seat in the given game
        /// type.
        /// </summary>
        public static void RequestUseMagic(byte gameType, int seatId, string dstUid, string dstSeatId, int magicId, Action successCallback = null, Action failCallback = null)
        {
            var reqData = new HTTPReqData();
            reqData.url = "user/useMagic";
            var form = new WWWForm();
            form.AddField("gameType", gameType);
            form.AddField("seatId", seatId);
            form.AddField("dstUid", dstUid);
            form.AddField("dstSeatId", dstSeatId);
            form.AddField("magicId", magicId);
            reqData.wwwForm = form;

            reqData.callback = (retCode, jsonData) =>
            {
                CDebug.Log(DebugType.INFO,"[ProfileInfo RequestUseMagic] jsonData = {0}", StringUtils.ToString(jsonData));
                if (retCode == 0)
                {
                    successCallback?.Invoke();
                }
                else
                {
                    // Both branches call the failure callback first; 10008 then shows the
                    // no-magic-item text and any other non-zero code the send-failed text.
                    if (retCode == 10008)
                    {
                        failCallback?.Invoke();
                        UITopTip.Show(Language.GetText("Profile.noMagicItem"));
                    }
                    else
                    {
                        failCallback?.Invoke();
                        UITopTip.Show(Language.GetText("Profile.sendMagicFail"));
                    }
                }
            };
            EventCenter.Invoke(EventNames.HttpPost, reqData);
        }
        #endregion

        /// <summary>
        /// Empties all four dictionaries; a request still in flight repopulates its entry when its
        /// reply arrives, since callbacks write to the same dictionaries.
        /// </summary>
        public void ClearData()
        {
            _profileCacheData.Clear();
            _profileCacheStr.Clear();
            _roomProfileCacheData.Clear();
            _roomProfileCacheStr.Clear();
        }
    }
}
