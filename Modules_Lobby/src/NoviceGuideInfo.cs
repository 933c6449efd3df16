/*
 * Tracks the player's novice-guide step and sends it to the server. The step lives in a static
 * field that is mirrored into Global.user.guideStep. Init restores the saved step and, when a
 * guide is due, fetches the step config into Config. CheckShouldShowGuide then either resumes the
 * main guide or starts a coroutine that waits for Config and opens at most one extra hand guide.
 * Which extra guides are pending is read from remote-cache flags. The other methods post HTTP
 * requests through the "EventNames.HttpPost" event and hand the JSON reply to the caller's
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using DummyWorld;
using UnityEngine;

namespace Modules_Lobby
{
    /// <summary>
    /// Filled by LitJson from the "info" object of the novice/getStepConf reply, so the public
    /// field names must match the JSON keys.
    /// </summary>
    public class NoviceGuideConfig
    {
        public string code;
        public string phoneUrl;
        public int focaCount;
        public int phoneCount;
        public string reward;

        RewardDatas rewards;
        /// <summary>
        /// Builds the RewardDatas from the reward string on the first call and caches it, so later
        /// changes to reward are not picked up.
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

    public class NoviceGuideInfo : Singleton<NoviceGuideInfo>
    {
        private const string LOGTAG = "NoviceGuideInfo";

        private static NoviceGuideStep _curStep = NoviceGuideStep.Welcome;
        /// <summary>
        /// Assigning through this property also writes the step to Global.user.guideStep. ClearData
        /// writes the field directly and leaves the user value unchanged.
        /// </summary>
        public static NoviceGuideStep CurStep
        {
            get
            {
                return _curStep;
            }
            set
            {
                _curStep = value;
                Global.user.guideStep = (int)_curStep;
            }
        }

        /// <summary>
        /// Assigned only in the GetNoviceGuideConfig callback on retCode 0. CheckAdditionalGuide
        /// does not continue until it is set.
        /// </summary>
        public static NoviceGuideConfig Config { get; set; }

        //配置是否开启引导页
        public static bool NeedShowGuide
        {
            get
            {
                if (!LobbyMgr.Instance.IsNoviceRewardOpen()) return false;
                if (GameSettings.Instance.versionCode < 2) return false;
                // && binds tighter than ||, so this is (0 < CurStep < Done) or any extra guide
                // pending. Example: CurStep == Done with an unseen lucky-card guide still returns
                // true.
                return (int)CurStep < (int)NoviceGuideStep.Done && (int)CurStep > 0 || NeedShowAdditionGuide;
            }
        }

        //翻转啦啦手机和招聘进度都是进行了新手引导的玩家，增加引导步骤
        public static bool NeedShowAdditionGuide
        {
            get
            {
                if (GameSettings.Instance.versionCode < 2) return false;
                // True when at least one of the four extra guides is pending, checked in the same
                // order that CheckAdditionalGuide shows them.
                return IsLuckyCardNeedGuide() || IsPromoterNeedGuide() || IsRedeemCodeNeedGuide() || IsSendChipsNeedGuide();
            }
        }

        //重置手机新手任务后，需要提醒弹出
        public static void CheckShouldShowGuide(int rebate)
        {
            if (GameSettings.Instance.versionCode < 2) return;
            if (Global.CurrentSceneType != SceneType.Lobby) return;
            // A step at or past Done, or at or below zero, means the main guide is not in
            // progress, so only the extra guides are checked. The rebate value reaches the window
            // only on the main-guide path.
            if ((int)CurStep >= (int)NoviceGuideStep.Done || (int)CurStep <= 0)
            {
                CoroutineProxy.Start(CheckAdditionalGuide());
            }
            else
            {
                CDebug.Log("[CheckShouldShowGuide] CurStep = " + CurStep);
                UINoviceGuide.Show(rebate);
            }
        }

        /* 翻转啦啦手机小手引导 */
        static bool IsLuckyCardNeedGuide()
        {
            // A missing cache key defaults to "0", so a guide counts as pending until its flag is
            // stored as something other than "0".
            return RemoteCacheInfo.GetCacheByKey("ADDITION_GUDIE_LUCKY_CARD", "0") == "0"  && LobbyMgr.Instance.IsShowLuckyCardFunc();
        }
        /* 推广招聘小手引导 */
        static bool IsPromoterNeedGuide()
        {
            return RemoteCacheInfo.GetCacheByKey("ADDITION_GUDIE_PROMOTER", "0") == "0" && !GameGlobal.isReviewEnv;
        }

        /* 打开兑换码小手引导 */
        static bool IsRedeemCodeNeedGuide()
        {
            return RemoteCacheInfo.GetCacheByKey("ADDITION_GUDIE_REDEEM_CODE", "0") == "0" && LobbyMgr.Instance.IsFuncOpen("exchangeCode") && LobbyMgr.Instance.IsLocalPayAndUnReview();
        }

        /* 赠送筹码小手引导 */
        static bool IsSendChipsNeedGuide()
        {
            return RemoteCacheInfo.GetCacheByKey("ADDITION_GUDIE_SEND_CHIPS", "0") == "0" && LobbyMgr.Instance.IsTradeOpen() && !GameGlobal.isReviewEnv;
        }

        /* 按顺序弹出新增引导  */
        static IEnumerator CheckAdditionalGuide()
        {
            // The extra guides are skipped entirely when the novice reward is off, even though
            // NeedShowAdditionGuide does not check that.
            if (!LobbyMgr.Instance.IsNoviceRewardOpen()) yield break;
            // Blocks until a GetNoviceGuideConfig request has succeeded. If none is ever made, the
            // coroutine keeps waiting.
            yield return new WaitUntil(() => { return Config != null; });
            yield return Yielders.GetWaitForSeconds(0.5f);
            // Only the first pending guide is shown per run. Example: if the lucky-card and
            // promoter guides are both pending, CurStep becomes LuckyCard and the promoter guide
            // waits for a later call.
            if (IsLuckyCardNeedGuide())
            {
                CurStep = NoviceGuideStep.LuckyCard;
                UINoviceGuide.Show();
                yield break;
            }
            if (IsPromoterNeedGuide())
            {
                CurStep = NoviceGuideStep.Promoter;
                UINoviceGuide.Show();
                yield break;
            }
            if (IsRedeemCodeNeedGuide())
            {
                CurStep = NoviceGuideStep.RedeemCode;
                UINoviceGuide.Show();
                yield break;
            }
            if (IsSendChipsNeedGuide())
            {
                CurStep = NoviceGuideStep.SendChips;
                UINoviceGuide.Show();
                yield break;
            }
        }

        public static void Init()
        {
            // Goes through the setter, so the loaded value is written back to
            // Global.user.guideStep unchanged.
            CurStep = (NoviceGuideStep)Global.user.guideStep;
            // Any saved step other than None or Start but below Welcome is treated as finished
            // and reported as Done.
            if (CurStep != NoviceGuideStep.None && CurStep != NoviceGuideStep.Start && CurStep < NoviceGuideStep.Welcome)
            {
                CurStep = NoviceGuideStep.Done;
                // Tells the server about the forced Done so its stored step agrees with the local
                // one.
                ReportGuideStep(NoviceGuideStep.Done);
            }

            if (NeedShowGuide)
            {
                // The config is fetched only when a guide is due, so Config can stay null for
                // players who need none.
                GetNoviceGuideConfig();
            }
        }

        public static void ReportGuideStep(NoviceGuideStep step, GuideStepType type = GuideStepType.Lobby)
        {
            UploadGuideStep((int)step, (int)type);
        }

        public static void ReportPromoterGuideStep(PromoterGuideStep step, GuideStepType type = GuideStepType.Promoter)
        {
            UploadGuideStep((int)step, (int)type);
        }

        /// <summary>
        /// Both report methods share this endpoint and are told apart by gType. The callback is
        /// empty, so the upload's result is never acted on.
        /// </summary>
        private static void UploadGuideStep(int step, int type)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "guide/step_update";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("step", step);
            wwwForm.AddField("gType", type);
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            { };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        /// <summary>
        /// 领取引导奖励
        /// </summary>
        /// <param name="successCallback">成功得到回调</param>
        public static void GetNoviceGift(Action<int, JsonData> successCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "guide/gift_receive";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                // Forwards every reply, including failures, so the caller must check retCode
                // itself.
                successCallback?.Invoke(retCode, jsonData);
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public static void GetNoviceGiftPreview(Action<JsonData> successCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "guide/gift_get";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                // Non-zero codes are dropped, so the callback never fires on failure.
                if (retCode == 0)
                {
                    successCallback?.Invoke(jsonData);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public static void GetNoviceGuideConfig(Action<JsonData> successCallback = null)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "novice/getStepConf";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                if (retCode == 0)
                {
                    // Config is replaced on every successful call, before the caller's callback
                    // runs.
                    Config = LitJson.JsonMapper.ToObject<NoviceGuideConfig>(StringUtils.ToString(jsonData["info"]));
                    successCallback?.Invoke(jsonData);
                }
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public static void GetNoviceFocaReward(Action<int, JsonData> successCallback)
        {
            HTTPReqData reqData = new HTTPReqData();
            reqData.url = "novice/getStepReward";
            WWWForm wwwForm = new WWWForm();
            reqData.wwwForm = wwwForm;
            reqData.callback = (retCode, jsonData) =>
            {
                // Like GetNoviceGift, passes every retCode through to the caller.
                successCallback?.Invoke(retCode, jsonData);
            };
            EventCenter.Invoke("EventNames.HttpPost", reqData);
        }

        public void ClearData()
        {
            // Sets the step to None without saving it to the user, since the setter is bypassed.
            _curStep = NoviceGuideStep.None;
        }
    }
}
