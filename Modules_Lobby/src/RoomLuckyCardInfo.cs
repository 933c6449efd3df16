/*
 * Wraps two lucky card task HTTP calls and the data they return. Each call builds an HTTPReqData
 * with a relative url, an empty form and a callback, and hands it to the event center as an
 * HttpPost event. The callback later turns retCode and the info field into a call to the success
 * or failure callback. RoomLuckyCardTaskData is filled from the task JSON and builds its rewards
 * lazily. UIRoomLuckyCardTaskParam carries three flags: extend support, default extended state and
 * delayed reward.
 */
using LitJson;
using System;
using DummyWorld;

namespace Modules_Lobby
{
    public class RoomLuckyCardInfo
    {
        /// <summary>
        /// 请求任务
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void ReqLuckyCardTask(Action<RoomLuckyCardTaskData> succeCallback = null, Action<int> failCallback = null)
        {
            HTTPReqData data = new HTTPReqData();
            // The url is relative, and the form carries no fields.
            data.url = "focatask/userTask";
            UnityEngine.WWWForm form = new UnityEngine.WWWForm();
            data.wwwForm = form;
            data.callback = (int retCode, JsonData jsonData) =>
            {
                CDebug.Log("[RoomLuckyCardInfo ReqLuckyCardTask] retCode = {0}", retCode);
                // Only retCode 0 counts as success. Any other code goes to failCallback unchanged.
                if (retCode == 0)
                {
                    // The info field is compared as a serialized string. Only an exact "{}" counts
                    // as empty.
                    if (DummyWorld.StringUtils.ToString(jsonData["info"]) == "{}")
                    {
                        // 没有进行中任务
                        failCallback?.Invoke(10001);
                        return;
                    }
                    // JsonMapper fills the public fields by name, so the info keys must match
                    // taskId, taskName, reward, totalProcess and currentProcess.
                    RoomLuckyCardTaskData taskData = JsonMapper.ToObject<RoomLuckyCardTaskData>(DummyWorld.StringUtils.ToString(jsonData["info"]));
                    succeCallback?.Invoke(taskData);
                }
                else
                {
                    failCallback?.Invoke(retCode);
                }
            };

            // Nothing is sent directly here. The handler of the HttpPost event performs the
            // request and later invokes data.callback.
            DummyWorld.EventCenter.Invoke("EventNames.HttpPost", data);
        }

        /// <summary>
        /// 领奖
        /// </summary>
        /// <param name="succeCallback"></param>
        /// <param name="failCallback"></param>
        public static void LuckyCardTaskReward(Action<RewardDatas> succeCallback = null, Action<int> failCallback = null)
        {
            HTTPReqData data = new HTTPReqData();
            data.url = "focatask/taskReward";
            UnityEngine.WWWForm form = new UnityEngine.WWWForm();
            data.wwwForm = form;
            data.callback = (int retCode, JsonData jsonData) =>
            {
                if (retCode == 0)
                {
                    // The reward is read as a string from info.reward and parsed by RewardDatas.
                    RewardDatas datas = new RewardDatas(DummyWorld.StringUtils.ToString(jsonData["info"]["reward"]));
                    succeCallback?.Invoke(datas);
                }
                else
                {
                    failCallback?.Invoke(retCode);
                }
            };

            DummyWorld.EventCenter.Invoke("EventNames.HttpPost", data);
        }
    }

    public class RoomLuckyCardTaskData
    {
        public string taskId;
        public string taskName;
        public string reward;
        public long totalProcess;
        public long currentProcess;

        private RewardDatas rewards;

        /// <summary>
        /// Builds rewards from the reward string on the first call and returns the same object
        /// afterwards, even if reward is changed later.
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

    public class UIRoomLuckyCardTaskParam
    {
        /// <summary>
        /// 是否支持折叠展开
        /// </summary>
        public bool isSupportExtend = false;
        /// <summary>
        /// 默认打开状态
        /// </summary>
        public bool isDefalutExtend = true;
        /// <summary>
        /// 是否延迟领取
        /// </summary>
        public bool isDelayReward = false;

        public UIRoomLuckyCardTaskParam()
        {
        }

        /// <summary>
        /// isDefalutExtend keeps its default of true with this constructor.
        /// </summary>
        public UIRoomLuckyCardTaskParam(bool isSupportExtend, bool isDelayReward = false)
        {
            this.isSupportExtend = isSupportExtend;
            this.isDelayReward = isDelayReward;
        }

        public UIRoomLuckyCardTaskParam(bool isSupportExtend, bool isDelayReward, bool isDefalutExtend)
        {
            this.isSupportExtend = isSupportExtend;
            this.isDelayReward = isDelayReward;
            this.isDefalutExtend = isDefalutExtend;
        }
    }
}
