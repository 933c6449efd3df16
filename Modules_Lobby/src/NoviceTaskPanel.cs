/*
 * Shows the novice task list. On each show it starts a loading animation, asks TaskInfo for the
 * novice data, and when the data arrives sets the countdown label and the list's item count. The
 * list then builds each row through OnGetNoviceTaskItemByIndex. A task-status event, registered
 * through the _events table, changes statuses in the cached data and redraws the visible rows
 * without a new request.
 */
using DummyWorld;
using SuperScrollView;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class NoviceTaskPanel : UIPanel
    {
        private LoopListView2 _noviceTaskListView = null;
        private Text _noviceTaskDowncountLabel = null;
        private Button _helpBtn = null;
        private MiniLoading _miniLoading = null;

        private TaskNoviceData _noviceTaskData = null;
        private float _weeklyRewardSlideWidth = 0f;
        private Dictionary<string, UnityAction<object>> _events = new Dictionary<string, UnityAction<object>>();

        public NoviceTaskPanel(Transform parent) : base(parent) { }

        public NoviceTaskPanel(GameObject g, Transform parent) : base(g, parent) { }

        protected override void OnStart()
        {
            base.OnStart();

            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));
            _noviceTaskDowncountLabel = transform.Find("left_time_label").GetComponent<Text>();
            _noviceTaskListView = transform.Find("novice_task_list").GetComponent<LoopListView2>();
            // Starts empty; the count is filled in when the novice data arrives.
            _noviceTaskListView.InitListView(0, OnGetNoviceTaskItemByIndex);
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            _events.Add("LobbyEventNames.EVT_UPDATE_NEXT_TASK_STATUS", UpdateNextUnlockTask);
            foreach (var item in _events) { EventCenter.AddListener(item.Key, item.Value); }
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            foreach (var item in _events) { EventCenter.RemoveListener(item.Key, item.Value); }
        }

        protected override void OnShow()
        {
            base.OnShow();

            //显示mini加载动画
            if (_miniLoading != null) { _miniLoading.PlayLoadingAnim(); }
            Singleton<TaskInfo>.Instance.GetNoviceTaskInfo(RequestNoviceTaskInfoSuccess);
        }

        private void RequestNoviceTaskInfoSuccess(TaskNoviceData agr, bool isCache)
        {
            //关闭mini加载动画
            if (_miniLoading != null) { _miniLoading.StopLoadingAnim(); }

            _noviceTaskData = agr;
            Debug.Log($"[NoviceTaskPanel RequestNoviceTaskInfoSuccess]");
            _noviceTaskDowncountLabel.text = Singleton<TaskInfo>.Instance.FormatTaskDownCount(_noviceTaskData.remain);
            //刷新每一条
            _noviceTaskListView.SetListItemCount(0, false);
            _noviceTaskListView.SetListItemCount(_noviceTaskData.list.Count, false);
        }

        /// <summary>
        /// Returns null for indexes outside the cached list, which tells the list there is no row
        /// there. Each call binds a new TaskNoviceItem wrapper to the pooled view.
        /// </summary>
        private LoopListViewItem2 OnGetNoviceTaskItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index >= _noviceTaskData.list.Count)
            {
                return null;
            }

            List<TaskItemData> dataSource = _noviceTaskData.list;
            LoopListViewItem2 item = null;
            if (index < 0 || index >= dataSource.Count) { return null; }
            TaskItemData itemData = dataSource[index];
            if (itemData == null) { return null; }
            item = listView.NewListViewItem("TaskNoviceItem");
            TaskNoviceItem taskItem = new TaskNoviceItem(item.transform);
            taskItem.BindData(itemData);
            return item;
        }

        /// <summary>
        /// Does nothing without event data. The task whose id matches nextTask is set to status 1,
        /// and the task named by the event takes the event's status. If both ids name the same
        /// task, the event's status wins because it is assigned second.
        /// </summary>
        private void UpdateNextUnlockTask(object agr = null)
        {
            //更新开放任务
            TaskRewardData data = (TaskRewardData)agr;
            if (data == null) { return; }
            for (int i = 0; i < _noviceTaskData.list.Count; i++)
            {
                if (_noviceTaskData.list[i].id == _noviceTaskData.nextTask)
                {
                    _noviceTaskData.list[i].status = 1;
                }

                if (_noviceTaskData.list[i].id == data.id)
                {
                    _noviceTaskData.list[i].status = data.status; ;
                }
            }
            // The count is set again and the shown rows are rebuilt, so the changed statuses
            // appear without a new request.
            _noviceTaskListView.SetListItemCount(_noviceTaskData.list.Count, false);
            _noviceTaskListView.RefreshAllShownItem();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            CDebug.Log(DebugType.Normal, "[NoviceTaskPanel OnDestroy]");

            //关闭mini加载动画
            if (_miniLoading != null) { _miniLoading.StopLoadingAnim(); }
        }
    }
}
