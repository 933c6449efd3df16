/*
 * Holds the sign-in status fetched from the server and issues the claim request. SignInData and
 * SignRewardData are the JSON shapes: daily progress, total login days, claimed milestone flags
 * and the reward config. The last successful status response is cached in a static field shared by
 * every caller. The cache is cleared only through ClearData. Both requests go out as events to an
 * HTTP handler and call back only when retCode is 0.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Modules_Lobby
{
    public class SignRewardData
    {
        public List<string> daySignReward;
        public List<ContinueSignReward> totalSignReward;
    }
    public class SignInData
    {
        public int daySignIndex;
        public bool isDaySign;
        public int totalLoginDays;
        public List<int> totalSignIndex;
        public SignRewardData signRewardConfig;
    }
    
    public class SignInInfo : Singleton<SignInInfo>
    {
        
        private static SignInData s_signInData;
        
        /// <summary>
        /// With cached data, the callback runs at once with the cache and then again when the fresh
        /// request succeeds. So callers must handle being called twice.
        /// </summary>
        public static void GetSignInInfo(Action<SignInData> successCallback)
        {
            if (s_signInData != null)
            {
                successCallback?.Invoke(s_signInData);
            }
            
            RequestSignInInfo(successCallback);
        }

        public static void RequestSignInInfo(Action<SignInData> successCallback = null)
        {
            var postData = new HTTPReqData();
            postData.url = "sign/get_sign_status";
            // A nonzero retCode leaves the cache unchanged and skips the callback. Callers get no
            // failure notice.
            postData.callback = delegate (int retCode, JsonData jsonData)
            {
                if (retCode == 0)
                {
                    // The info field is turned back into a JSON string and mapped onto SignInData,
                    // which replaces the cache.
                    s_signInData = JsonMapper.ToObject<SignInData>(DummyWorld.StringUtils.ToString(jsonData["info"], ""));
                    successCallback?.Invoke(s_signInData);
                }
            };
            DummyWorld.EventCenter.Invoke("EventNames.HTTP_POST_WITHOUT_CANCEL", postData);
        }

        /// <summary>
        /// signIndex is sent as given. The panel sends 1-based day or milestone numbers. The reward
        /// is parsed from info.reward, and the cached status isn't updated here.
        /// </summary>
        public static void GetSignInReward(SignInType signType, int signIndex, Action<RewardDatas> successCallback)
        {
            var post = new WWWForm();
            post.AddField("signType", (int)signType);
            post.AddField("signIndex", signIndex);
            var postData = new HTTPReqData();
            postData.url = "sign/do_sign";
            postData.wwwForm = post;
            postData.callback = delegate (int retCode, JsonData jsonData)
            {
                if (retCode == 0)
                {
                    var reward = new RewardDatas(DummyWorld.StringUtils.ToString(jsonData["info"]["reward"], ""));
                    successCallback?.Invoke(reward);
                }
            };
            DummyWorld.EventCenter.Invoke("EventNames.HttpPost", postData);
        }

        public void ClearData()
        {
            s_signInData = null;
        }
    }
}
