/*
 * Drives the daily-task panel: each time it is shown it asks TaskInfo for the day's data, then
 * fills the recycled task list, lays out the weekly reward boxes along a slider, and sets the
 * slider from the current activation. When a task reports gained activation through EventCenter,
 * three particle nodes fly from the task to the slider. The last one to land calls
 * UpdateRewardProgressStatus, which tweens the slider and marks the reward packs that were newly
 * reached. _lastActivation, the flag _isAcDegreeAnimPalying and the two parallel lists of
 * thresholds and slider positions carry state between these steps.
 */
using DG.Tweening;
using DummyWorld;
using Spine.Unity;
using SuperScrollView;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class NormalTaskPanel : UIPanel
    {
        private Slider _weeklyRewardSlider = null;
        private GameObject _weeklyRewardPrefad = null;
        private GameObject _topWeeklyNode = null;
        /// <summary>
        /// Marks where the filled part of the slider ends; gained-activation particles fly to a
        /// point just below it.
        /// </summary>
        private Transform _acDegreeProgressLight = null;  //经过进度条上的活跃星星

        private LoopListView2 _normalTaskListView = null;
        private Text _normalTaskDowncountLabel = null;
        private Text _activeDegreeExchangeLabel = null;
        private Text _acDegreeProgressLabel = null;
        private Button _helpBtn = null;

        private MiniLoading _miniLoading = null;
        private TaskDailyData _taskData = null;
        private List<WeeklyTaskReward> _weeklyTaskRewardList = new List<WeeklyTaskReward>();
        /// <summary>
        /// Kept index-parallel with _weeklyTaskRewardList: items are added and removed from both
        /// lists together.
        /// </summary>
        private List<SkeletonGraphic> _topRewardAnimList = new List<SkeletonGraphic>();
        private List<GameObject> _degreeAnims = new List<GameObject>();
        private float _weeklyRewardSlideWidth = 0f;
        private bool _isResetBoxAnim = false;   //是否重置过宝箱动画
        private long _lastActivation = 0;      //点击领取前的活跃度
        /// <summary>
        /// Slider fraction set aside for each reward box, so the boxes do not eat into the fill.
        /// With 4 packs, each segment is (1 - 0.01*3)/4 = 0.2425.
        /// </summary>
        private float _weeklyTaskRewareProgressWidth = 0.01f;    //奖励活跃度的进度条宽度
        /// <summary>
        /// Activation needed for each pack, in pack order; LoadWeeklyPackItem refills it from
        /// packList.
        /// </summary>
        private List<long> _rewardNeedValeList = new List<long>();              //需要的索引
        /// <summary>
        /// Slider value at which each pack is reached. With 4 packs this is 0.2425, 0.485, 0.7275,
        /// 0.97.
        /// </summary>
        private List<float> _rewardProgressValueList = new List<float>();       //进度值
        private bool _isAcDegreeAnimPalying = false;    //活跃度动画是否播放中
        /// <summary>
        /// Maps event names to handlers, so the same pairs are both added to and removed from
        /// EventCenter.
        /// </summary>
        private Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>>();

        public NormalTaskPanel(Transform parent) : base(parent) { }

        public NormalTaskPanel(GameObject g, Transform parent) : base(g, parent) { }

        protected override void OnStart()
        {
            base.OnStart();

            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
            _topWeeklyNode = transform.Find("top_weekly_node").gameObject;

            //活跃度动画节点
            for (int i = 1; i <= 3; i++)
            {
                _degreeAnims.Add(transform.Find($"TaskActDegreeParticle{i}").gameObject);
            }

            _normalTaskListView = transform.Find("task_list").GetComponent<LoopListView2>();
            _weeklyRewardSlider = transform.Find("top_weekly_node/Slider").GetComponent<Slider>();
            _acDegreeProgressLight = _weeklyRewardSlider.transform.Find("Fill/progress_light");
            _acDegreeProgressLabel = _weeklyRewardSlider.transform.Find("Fill/progress_label").GetComponent<Text>();
            _normalTaskDowncountLabel = transform.Find("top_weekly_node/week_task_downcount_label").GetComponent<Text>();
            _activeDegreeExchangeLabel = transform.Find("active_degree_exchange_label").GetComponent<Text>();
            //奖励子项的预设节点
            _weeklyRewardPrefad = transform.Find("PrefabNode/WeeklyTaskReward").gameObject;
            _helpBtn = transform.Find("task_help_btn").GetComponent<Button>();

            //获取滑块宽度
            _weeklyRewardSlideWidth = _weeklyRewardSlider.GetComponent<RectTransform>().rect.size.x;

            // Starts with zero items; the real count is set once the task data arrives.
            _normalTaskListView.InitListView(0, OnGetNormalTaskItemByIndex);

            _helpBtn.onClick.AddListener(OnHelpClick);
        }

        protected override void OnShow()
        {
            base.OnShow();

            // A fresh show draws the slider straight to its value, with no tween.
            _isAcDegreeAnimPalying = false;
            //显示mini加载动画
            if (_miniLoading != null) { _miniLoading.PlayLoadingAnim(); }
            Singleton<TaskInfo>.Instance.GetTaskInfo(RequestDailyTaskInfoSuccess);
        }

        private void RequestDailyTaskInfoSuccess(TaskDailyData agr, bool isCache)
        {
            //关闭mini加载动画
            if (_miniLoading != null) { _miniLoading.StopLoadingAnim(); }

            _taskData = agr;
            // Setting the baseline equal to the current value means no pack counts as newly
            // reached when the slider is drawn.
            _lastActivation = _taskData.curActivation;

            _normalTaskDowncountLabel.text = Singleton<TaskInfo>.Instance.FormatTaskDownCount(_taskData.remain);

            //加载奖励活跃度动态加载物体
            LoadWeeklyPackItem();

            //设置奖励进度条状态
            UpdateRewardProgressStatus();

            //普通任务列表
            _normalTaskListView.SetListItemCount(0, false);
            // The count is dropped to zero before the real count is set, so items built from
            // earlier data are cleared.
            _normalTaskListView.SetListItemCount(_taskData.taskList.Count, false);

            _activeDegreeExchangeLabel.text = Language.GetText("Task.activationExchangeHammer", _taskData.propActivation);

            _topWeeklyNode.SetActive(true);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            _events.Add("LobbyEventNames.EVT_TASK_GET_AC_DEGREE", OnGetTaskAcDegree);
            foreach (var item in _events) { EventCenter.AddListener(item.Key, item.Value); }
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            foreach (var item in _events) { EventCenter.RemoveListener(item.Key, item.Value); }
        }

        /// <summary>
        /// The list calls this for each visible row. Returning null for an out-of-range index tells
        /// it there is no item there. Each call wraps the pooled view in a new TaskItem and binds
        /// the row's data to it.
        /// </summary>
        private LoopListViewItem2 OnGetNormalTaskItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index >= _taskData.taskList.Count)
            {
                return null;
            }

            List<TaskItemData> dataSource = _taskData.taskList;
            LoopListViewItem2 item = null;
            if (index < 0 || index >= dataSource.Count) { return null; }
            TaskItemData itemData = dataSource[index];
            if (itemData == null) { return null; }
            item = listView.NewListViewItem("TaskItem");
            TaskItem taskItem = new TaskItem(item.transform);
            taskItem.BindData(itemData);
            return item;
        }

        //加载周常活动中的礼包
        private void LoadWeeklyPackItem()
        {
            _rewardNeedValeList.Clear();
            _rewardProgressValueList.Clear();

            for (int i = 0; i < _taskData.packList.Count; i++)
            {
                _rewardNeedValeList.Add(_taskData.packList[i].activation);
                // The value for pack i is (i+1) segments. The reward-box widths are left out here,
                // and UpdateRewardProgressStatus adds them back.
                _rewardProgressValueList.Add((i + 1) * ((1f - _weeklyTaskRewareProgressWidth * (_taskData.packList.Count - 1f)) / _taskData.packList.Count));
            }

            // Only grows the pool. Existing instances are reused, and new ones are created from
            // the prefab under the slider so they sit on its bar.
            for (int i = 0; i < _taskData.packList.Count; i++)
            {
                if (i >= _weeklyTaskRewardList.Count)
                {
                    GameObject instanceObj = UnityEngine.Object.Instantiate(_weeklyRewardPrefad);
                    WeeklyTaskReward weeklyTaskRewardItem = new WeeklyTaskReward(instanceObj.transform);
                    weeklyTaskRewardItem.transform.SetParent(_weeklyRewardSlider.transform, false);
                    _weeklyTaskRewardList.Add(weeklyTaskRewardItem);
                    _topRewardAnimList.Add(weeklyTaskRewardItem.transform.Find("reward_anim").GetComponent<SkeletonGraphic>());
                }
            }

            if (_weeklyTaskRewardList.Count > _taskData.packList.Count)
            {
                // Removes surplus items from the end, destroying each GameObject and keeping both
                // parallel lists aligned.
                for (int i = _weeklyTaskRewardList.Count - 1; i >= _taskData.packList.Count; i--)
                {
                    UnityEngine.Object.Destroy(_weeklyTaskRewardList[i].gameObject);
                    _weeklyTaskRewardList.RemoveAt(i);
                    _topRewardAnimList.RemoveAt(i);
                }
            }

            if (_weeklyTaskRewardList.Count <= 0)
                return;

            // Every box is taken to be as wide as the first one.
            float itemWidth = _weeklyTaskRewardList[0].transform.GetComponent<RectTransform>().rect.size.x;

            for (int i = 0; i < _taskData.packList.Count; i++)
            {
                if (_weeklyTaskRewardList[i] != null)
                {
                    _weeklyTaskRewardList[i].BindData(_taskData.packList[i], false);
                    // Spaces the boxes evenly across the slider width W, offset by the item width
                    // w. With W=400, w=40 and 4 packs, the x positions are -120, -20, 80 and 180.
                    _weeklyTaskRewardList[i].transform.LocalPositionX(-(_weeklyRewardSlideWidth + itemWidth) / 2f + (i + 1) * (_weeklyRewardSlideWidth / _taskData.packList.Count));
                }
            }
        }

        //获取任务活跃度, 提取活跃度动画
        private void OnGetTaskAcDegree(object agr)
        {
            TaskRewardData data = (TaskRewardData)agr;

            if (!(data != null && data.itemPos != null))
                return;

            // The value from before the gain is kept so the progress update can tell which packs
            // it reached.
            _lastActivation = _taskData.curActivation;
            _taskData.curActivation += data.activation;

            PlayGetAcDegreeAnim(data.itemPos);
            // The flag is read when the last particle lands, and that happens after a delay.
            // Setting it after starting the animation still makes the progress update animate.
            _isAcDegreeAnimPalying = true;
        }

        //播放获取活跃度动画
        private void PlayGetAcDegreeAnim(Vector3 itemPos)
        {
            // The target sits 0.2 world units below the slider's light point, and travel time
            // grows with distance at 0.2 s per unit.
            Vector3 middlePoint = _acDegreeProgressLight.position - new Vector3(0f, 0.2f, 0f);

            float distance = (middlePoint - itemPos).magnitude;
            float duration = distance * 0.2f;

            // The path is built in this panel's local space, because the particles are moved with
            // DOLocalPath.
            Vector3[] path = new Vector3[]
            {
                transform.InverseTransformPoint(itemPos),
                transform.InverseTransformPoint(itemPos / distance),
                transform.InverseTransformPoint(middlePoint),
            };

            for (int i = 0; i < _degreeAnims.Count; i++)
            {
                // A per-iteration copy, so each completion callback sees its own index.
                int index = i;
                var _taskAcDegreeAnim = _degreeAnims[i];

                _taskAcDegreeAnim.SetActive(false);
                _taskAcDegreeAnim.transform.localPosition = transform.InverseTransformPoint(itemPos);
                _taskAcDegreeAnim.SetActive(true);

                // Kills any running path tween, so a new gain restarts the flight instead of
                // stacking a second tween on it.
                _taskAcDegreeAnim.transform.DOKill();
                // The particles leave 0.2 s apart. Only the one with the last index refreshes the
                // progress bar, and it starts last.
                _taskAcDegreeAnim.transform.DOLocalPath(path, duration, PathType.CatmullRom).SetEase(Ease.InQuad).SetDelay(0.2f * i).onComplete = () =>
                {
                    _taskAcDegreeAnim.SetActive(false);
                    if (index == _degreeAnims.Count - 1)
                    {
                        UpdateRewardProgressStatus();
                    }
                };
            }
        }

        //刷新奖励进度状态
        private void UpdateRewardProgressStatus()
        {
            // Walks the packs in order, taking each threshold gap off the remaining activation.
            // Full gaps jump to that pack's position plus the reserved box widths, and a partial
            // gap adds a share of its segment. With needs 100/200/300/400 and 250 activation, pro
            // is 0.2525, then 0.505, then 0.505 + 0.5*0.2425 = 0.62625, and currIndex is 1.
            var pro = 0f;
            long activation = _taskData.curActivation;
            long lastValue = 0;
            int lastIndex = 0;
            int currIndex = -1;

            //根据给出的积分计算进度条
            //用剩余的积分从后往前计算
            for (int i = 0; i < _rewardNeedValeList.Count; i++)
            {
                // lastIndex becomes the last pack whose threshold was already met before the gain.
                // It only covers packs visited before the loop breaks.
                lastIndex = _rewardNeedValeList[i] <= _lastActivation ? i : lastIndex;   //领取上一次领取礼包前的礼包索引
                long curActivation = _rewardNeedValeList[i] - lastValue;
                float needRate = i == 0 ? _rewardProgressValueList[i] : _rewardProgressValueList[i] - _rewardProgressValueList[i - 1];

                if (activation < curActivation)
                {
                    pro += ((float)activation / curActivation) * needRate;
                }
                else
                {
                    pro = _rewardProgressValueList[i] + ((i + 1) * _weeklyTaskRewareProgressWidth);  //奖励Item本身不包含进度条
                    currIndex = i;
                }

                activation -= curActivation;
                lastValue = _rewardNeedValeList[i];

                if (activation <= 0) { break; }
            }

            CDebug.Log(DebugType.Normal, "[UITask UpdateRewardProgressStatus] pro = {0} lastIndex = {1} currIndex = {2} _taskData.curActivation = {3} _lastActivation = {4}", pro, lastIndex, currIndex, _taskData.curActivation, _lastActivation);

            if (_isAcDegreeAnimPalying)
            {
                //有动画
                float startValue = _weeklyRewardSlider.value;
                float inset = pro - startValue;
                // With inset 0.1 the tween lasts 0.625 s. The tween runs percentage from 0 to 1
                // after a 0.2 s delay.
                float duration = inset / 0.16f;  //每秒移动0.16f;
                float percentage = 0;
                HotFixAudioPlayer.Play("CommonAudios/task_act_degree_progress.ogg");
                DOTween.To(() => percentage, x =>
                {
                    percentage = x;
                    // The slider is written after percentage is updated, so each frame shows the
                    // current step's value.
                    _weeklyRewardSlider.value = startValue + inset * percentage;
                }, 1, duration).SetDelay(0.2f).OnComplete(() =>
                {
                    // Packs from lastIndex through currIndex are now shown as reached. Claimable
                    // ones (status 1) become status 2 before the boxes are rebound with animation.
                    if (currIndex >= 0 && lastIndex <= currIndex)
                    {
                        for (int i = lastIndex; i < currIndex + 1; i++)  // 在情景模式下领取礼包前的礼包索引 到 已经领取的礼包索引
                        {
                            if (_taskData.packList.Count > i && _taskData.packList[i] != null && _taskData.packList[i].status == 1)   //为可领取未领取状态时，打开时播放动画，使显示为已领取
                            {
                                _taskData.packList[i].status = 2;
                            }
                        }

                        UpdateTopRewardAnim();
                    }
                    _acDegreeProgressLabel.text = StringUtils.ToString(_taskData.curActivation, "");
                });
                _isAcDegreeAnimPalying = false;
            }
            else
            {
                _acDegreeProgressLabel.text = StringUtils.ToString(_taskData.curActivation, "");
                _weeklyRewardSlider.value = pro;
            }
            // Clamps the slider to at least 0.06. In the animated branch this applies to the value
            // before the tween starts writing to it.
            _weeklyRewardSlider.value = _weeklyRewardSlider.value < 0.06f ? 0.06f : _weeklyRewardSlider.value;
        }

        //刷新快滿箱子動畫
        private void UpdateTopRewardAnim()
        {
            // Every box skeleton returns to its setup pose only on the first call for this panel.
            // After that, each box is rebound with its animation flag set.
            if (!_isResetBoxAnim)
            {
                _isResetBoxAnim = true;
                for (int i = 0; i < _topRewardAnimList.Count; i++)
                {
                    _topRewardAnimList[i].Skeleton.SetToSetupPose();
                }
            }

            for (int i = 0; i < _taskData.packList.Count; i++)
            {
                if (_weeklyTaskRewardList[i] != null)
                {
                    _weeklyTaskRewardList[i].BindData(_taskData.packList[i], true);
                }
            }
        }

        private void OnHelpClick()
        {
            //帮助介绍
            string message = string.IsNullOrEmpty(_taskData.rule) ? Language.GetText("Task.hammerRule", _taskData.propActivation) : _taskData.rule;
            UISingletonWindow<UITaskRule>.Instance.Open(message);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            CDebug.Log(DebugType.Normal, "[NormalTaskPanel OnDestroy]");

            //关闭mini加载动画
            if (_miniLoading != null) { _miniLoading.StopLoadingAnim(); }
        }
    }
}
