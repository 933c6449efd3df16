/*
 * Drives one daily task row in the UI: it wraps an existing Transform, finds its child widgets by
 * name, and shows a bound TaskItemData's name, progress, reward icons and button state. The button
 * either claims the reward through TaskInfo.RequestTaskReward or runs the task's jump action and
 * closes UITask, depending on status. A successful claim updates the local status, shows UIReward,
 * and raises the activation event when that window closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DummyWorld;

namespace Modules_Lobby
{
    public class TaskItem
    {
        #region  变量
        private Transform _itemTransform;
        private Button _confirmBtn;
        private Slider _taskProgress;
        private Text _taskLabel;
        private Text _receivedActivationLabel;
        private Text _progressLabel;
        private GameObject _receivedNode;
        private GameObject _rewardItemPrefab;
        private Transform _rewardNode;
        /// <summary>
        /// The task being shown. The click handler and the claim response both read it, so BindData
        /// must run before the button is used.
        /// </summary>
        private TaskItemData _itemData;


        public Transform transform
        {
            get { return _itemTransform; }
            set { _itemTransform = value; }
        }

        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }
        #endregion
        /// <summary>
        /// Init runs at construction, so the Transform must already contain every named child that
        /// Init looks up.
        /// </summary>
        public TaskItem(Transform t)
        {
            _itemTransform = t;
            Init();
        }

        private void Init()
        {
            // The children are found by exact name. A renamed child makes Find return null and the
            // GetComponent call fail.
            _confirmBtn = transform.Find("CommonSmallBtn").GetComponent<Button>();
            _taskProgress = transform.Find("Slider").GetComponent<Slider>();
            _taskLabel = transform.Find("task_label").GetComponent<Text>();
            _receivedActivationLabel = transform.Find("act_degree_label").GetComponent<Text>();
            _progressLabel = _taskProgress.transform.Find("progress_label").GetComponent<Text>();
            _receivedNode = transform.Find("received_node").gameObject;
            _rewardItemPrefab = transform.Find("TaskRewardItem").gameObject;
            _rewardNode = transform.Find("RewardNode");


            // Clearing the listeners first means constructing a second TaskItem on the same
            // Transform does not leave two click handlers attached.
            _confirmBtn.onClick.RemoveAllListeners();
            _confirmBtn.onClick.AddListener(OnConfirmBtnClick);
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="agr"></param>
        public void BindData(TaskItemData agr)
        {
            _itemData = agr;
            _taskLabel.text = agr.name;
            // Float division, so 3 of 10 gives 0.3 rather than the integer result 0.
            float progress = (float)_itemData.progress / _itemData.goal;

            // A small nonzero progress is raised to 0.05 so some fill is visible. For example,
            // 1/50 = 0.02 shows as 0.05, while exactly 0 stays empty.
            _taskProgress.value = (progress < 0.05 && progress != 0) ? 0.05f : progress;  //这是美术的要求只要大于0就显示进度，但又要保留进度百分比
            _receivedActivationLabel.text = Language.GetText("Task.activation", _itemData.activation);
            _progressLabel.text = _itemData.progress + "/" + _itemData.goal;
            // Status 3 shows the received marker. Status 1 or 2 shows the button, in Middle style
            // for 1 and Gray for 2.
            _receivedNode.SetActive(_itemData.status == 3);
            _confirmBtn.gameObject.SetActive(_itemData.status == 1 || _itemData.status == 2);
            _confirmBtn.GetComponent<NormalButton>().ButtonType = _itemData.status == 1 ? NormalBtnStyle.Middle : NormalBtnStyle.Gray;

            // The old reward icons are removed before new ones are added, so rebinding a reused
            // row does not pile up icons.
            _rewardNode.gameObject.RemoveAllChildren();
            var rewarrdList = _itemData.GetRewardDatas();
            if (rewarrdList != null)
            {
                for (int i = 0; i < rewarrdList.rewardList.Count; i++)
                {
                    // Each icon is a copy of the template child. The copy is activated and
                    // parented with worldPositionStays false, so it takes the reward node's
                    // layout.
                    GameObject gameObj = GameObject.Instantiate(_rewardItemPrefab);
                    gameObj.SetActive(true);
                    TaskRewardItem item = new TaskRewardItem(gameObj.transform);
                    item.BindData(rewarrdList.rewardList[i]);
                    item.transform.SetParent(_rewardNode, false);
                }
            }
        }

        /// <summary>
        /// Refreshes only the status widgets. The reward icons and labels set by BindData stay as
        /// they are.
        /// </summary>
        void UpdateTaskStatus()
        {
            _receivedNode.SetActive(_itemData.status == 3);
            _confirmBtn.gameObject.SetActive(_itemData.status == 1 || _itemData.status == 2);
            _confirmBtn.GetComponent<NormalButton>().ButtonType = _itemData.status == 1 ? NormalBtnStyle.Middle : NormalBtnStyle.Gray;
        }

        /// <summary>
        /// 任务按钮
        /// </summary>
        void OnConfirmBtnClick()
        {
            CDebug.Log(DebugType.Zjl, "[TaskItem OnConfirmBtnClick] taskID = {0} _itemData.status = {1}", _itemData.id, _itemData.status);
            // Status 2 claims the reward. Status 1 with a jump action navigates away, and any
            // other state does nothing.
            if (_itemData.status == 2) //领取 ：请求领取任务接口，显示奖励弹窗
            {
                TaskInfo.Instance.RequestTaskReward(TaskType.NormalTask, _itemData.id, RequestTaskRewardSuccess);
            }
            else if (_itemData.status == 1 && _itemData.action != null) //去完成 ：根据跳转行为，执行跳转指令
            {
                // Runs the task's jump action, then closes the task window.
                JumpToActionMgr.JumpTo(_itemData.action);
                UISingletonWindow<UITask>.Instance.Close();
            }
        }

        void RequestTaskRewardSuccess(TaskRewardData agr)
        {
            // The ids are compared so that a late response is ignored if this row has been bound
            // to a different task since the request was sent.
            if(_itemData.id == agr.id)
            {
                _itemData.status = agr.status;
                //执行动画
                agr.itemPos = _receivedActivationLabel.transform.position;
                UIReward.Show(agr.GetRewardDatas());
                // EVT_TASK_GET_AC_DEGREE is raised only when the reward window closes, so the
                // activation animation plays after the reward popup is dismissed.
                UISingletonWindow<UIReward>.Instance.SetCloseCallback(() =>
                {
                    //活跃度增加动画
                    EventCenter.Invoke(LobbyEventNames.EVT_TASK_GET_AC_DEGREE, agr);
                });

                //留在原位
                UpdateTaskStatus();
            }
        }
    }
}
