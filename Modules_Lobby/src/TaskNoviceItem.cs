/*
 * Drives one row in the novice task list. The constructor resolves the row's nodes and wires its
 * confirm button. BindData stores a TaskItemData and switches nodes by status. Unless the status
 * is 0, it also fills the name and progress and rebuilds the reward icons from a template child. A
 * click either requests the reward (status 2) or jumps to the task's action and closes UITask
 * (status 1). A successful reward reply updates the stored status, shows the reward popup,
 * refreshes the nodes and broadcasts an event.
 */
using DG.Tweening;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Modules_Lobby
{
    public class TaskNoviceItem
    {
        private Transform _itemTransform;
        private Transform _taskInfoNode;
        private Transform _task_underway_node;
        private Transform _taskReceivedNode;
        private Transform _taskLockNode;
        private Transform _rewardNode;
        private Button _confirmBtn;
        private Slider _taskProgress;
        private Text _taskLabel;
        private Text _taskProgressLabel;
        /// <summary>
        /// A template child that is cloned once per reward entry in BindData.
        /// </summary>
        private GameObject _rewardItemPrefab;
        /// <summary>
        /// Supplies the slider fill sprites by key in UpdateTaskStatus.
        /// </summary>
        private ObjectCache _objectCache;
        private TaskItemData _itemData;
        private Image _sliderFillImg;

        public Transform transform
        {
            get
            {
                return this._itemTransform;
            }
            set
            {
                this._itemTransform = value;
            }
        }

        public GameObject gameObject
        {
            get
            {
                return this.transform.gameObject;
            }
        }

        public TaskNoviceItem(Transform t)
        {
            this._itemTransform = t;
            this.Init();
        }

        private void Init()
        {
            this._taskInfoNode = this.transform.Find("task_info_node");
            this._objectCache = this.transform.GetComponent<ObjectCache>();
            this._task_underway_node = this.transform.Find("task_underway_node");
            this._taskReceivedNode = this.transform.Find("task_received_node");
            this._taskLockNode = this.transform.Find("task_lock_node");
            this._sliderFillImg = this._taskInfoNode.Find("Slider/Fill").GetComponent<Image>();
            this._confirmBtn = this._taskInfoNode.Find("CommonSmallBtn").GetComponent<Button>();
            this._taskProgress = this._taskInfoNode.Find("Slider").GetComponent<Slider>();
            this._taskLabel = this._taskInfoNode.Find("task_label").GetComponent<Text>();
            this._taskProgressLabel = this._taskInfoNode.Find("Slider/progress_label").GetComponent<Text>();
            this._rewardItemPrefab = this.transform.Find("TaskRewardItem").gameObject;
            this._rewardNode = this._taskInfoNode.Find("RewardNode");
            this._confirmBtn.onClick.RemoveAllListeners();
            this._confirmBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnConfirmBtnClick));
        }

        public void BindData(TaskItemData agr)
        {
            this._itemData = agr;
            this.UpdateTaskStatus();
            // For status 0 only the lock node is visible, so the name, progress and rewards are
            // not touched. They keep whatever an earlier bind left there.
            if (this._itemData.status == 0) return;
            this._taskLabel.text = this._itemData.name;
            // The int progress is cast to float, so the division is fractional: 3 of 5 gives 0.6.
            // A goal of 0 does not throw and yields Infinity, or NaN when progress is also 0.
            this._taskProgress.value = (float)this._itemData.progress / this._itemData.goal;
            // For example, progress 3 and goal 5 give "3/5".
            this._taskProgressLabel.text = string.Concat(this._itemData.progress, "/", this._itemData.goal);
            // Called on every bind before new reward objects are added under the same node.
            this._rewardNode.gameObject.RemoveAllChildren();
            RewardDatas dt = this._itemData.GetRewardDatas();
            if (dt != null)
            {
                for (int i = 0; i < dt.rewardList.Count; i++)
                {
                    GameObject rewardObject = Object.Instantiate(this._rewardItemPrefab);
                    rewardObject.SetActive(true);
                    TaskRewardItem rewardItem = new TaskRewardItem(rewardObject.transform);
                    rewardItem.BindData(dt.rewardList[i]);
                    // Passing false for worldPositionStays keeps the template's local layout under
                    // the reward node instead of preserving its world position.
                    rewardItem.transform.SetParent(this._rewardNode, false);
                }
            }
        }

        private void UpdateTaskStatus()
        {
            // Status 1 to 3 show the info node, 1 and 2 the underway node and confirm button, 3
            // the received node, and 0 the lock node. Any other value hides all four.
            this._taskInfoNode.gameObject.SetActive(this._itemData.status == 1 || this._itemData.status == 2 || this._itemData.status == 3);
            this._task_underway_node.gameObject.SetActive(this._itemData.status == 1 || this._itemData.status == 2);
            this._taskReceivedNode.gameObject.SetActive(this._itemData.status == 3);
            this._taskLockNode.gameObject.SetActive(this._itemData.status == 0);
            // Status 1 gets a violet button and every other status a red one. The button is
            // visible only for 1 and 2.
            this._confirmBtn.GetComponent<NormalButton>().ButtonType = (this._itemData.status == 1) ? NormalBtnStyle.Violet : NormalBtnStyle.Red;
            this._confirmBtn.gameObject.SetActive(this._itemData.status == 1 || this._itemData.status == 2);
            string key = "task_progress_bar";
            // Status 3 swaps the slider fill to the accomplished sprite; every other status uses
            // the plain bar.
            if (this._itemData.status == 3)
            {
                key = "task_progress_bar_accomplish";
            }
            this._sliderFillImg.sprite = this._objectCache.GetSprite(key);
        }

        private void OnConfirmBtnClick()
        {
            CDebug.Log(DebugType.Modules, "[TaskNoviceItem OnConfirmBtnClick] taskID = {0} _itemData.status = {1} _itemData.action = {2}", new object[]{
                this._itemData.id,
                this._itemData.status,
                this._itemData.action
            });
            // Status 2 requests the reward. Status 1 jumps only when an action is set. Any other
            // status does nothing.
            if (this._itemData.status == 2)
            {
                Singleton<TaskInfo>.Instance.RequestTaskReward(TaskType.NoviceTask, this._itemData.id, new System.Action<TaskRewardData>(this.RequestTaskRewardSuccess), null);
            }
            else if (this._itemData.status == 1 && this._itemData.action != null)
            {
                JumpToActionMgr.JumpTo(this._itemData.action);
                UISingletonWindow<UITask>.Instance.Close();
            }
        }

        private void RequestTaskRewardSuccess(TaskRewardData agr)
        {
            // A reply for a different task id is ignored, so it cannot change this row.
            if (this._itemData.id != agr.id) return;
            // Only the status is refreshed from the reply. The label, progress and reward icons
            // stay as BindData last set them.
            this._itemData.status = agr.status;
            UIReward.Show(this._itemData.GetRewardDatas());
            this.UpdateTaskStatus();
            // The reply is passed on as the event payload.
            EventCenter.Invoke("LobbyEventNames.EVT_UPDATE_NEXT_TASK_STATUS", agr);
        }
    }
}
