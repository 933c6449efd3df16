/*
 * Shows the lucky card task list in a recycling LoopListView2, with the player's foca total shown
 * in thousands format in the header. When the window finishes opening, it starts a delayed loading
 * indicator and requests tasks through LuckyCardInfo. On the first callback, ShowInfo sizes the
 * list, scrolls to the top and toggles the empty placeholder. The other callback only stops the
 * indicator. Rows are built on demand by OnGetTaskItemByIndex from the cached task list, and the
 * list is refreshed only when the window finishes opening.
 */
using System;
using System.Collections.Generic;
using ValleZo;
using WinType = DummyWorld.WinType;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary> 对应功能设计文档中的 "福卡 - 任务" </summary>
    public class UILuckyCardTask : UISingletonWindow<UILuckyCardTask>
    {
        public override WinType WinType => WinType.Normal;
        public override string Bundle => "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardTask";

        private Button _closeBtn;
        private LoopListView2 _loopListView;
        private GameObject _emptyNode;
        private Text _myLuckyCard;
        private MiniLoading _miniLoading;
        /// <summary>
        /// Task row wrappers keyed by the instance ID of each pooled list item; a wrapper is
        /// created the first time an item object appears and reused when that item is recycled.
        /// </summary>
        private Dictionary<int, LuckyCardTaskItem> _itemList = new Dictionary<int, LuckyCardTaskItem>();

        protected override void OnStart()
        {
            base.OnStart();
            var content = transform.Find("content");
            _loopListView = content.Find("taskList").GetComponent<LoopListView2>();
            _emptyNode = content.Find("emptyNode").gameObject;
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            // Starts with zero rows; ShowInfo sets the real count after the task request returns.
            _loopListView.InitListView(0, OnGetTaskItemByIndex);
            _myLuckyCard = content.Find("myLuckyCard").GetComponent<Text>();
            var miniLoad = content.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoad);
            _closeBtn.onClick.AddListener(Close);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Set on each show from the current user value, so it reflects the total at the moment
            // the window opens.
            _myLuckyCard.text = Global.user.foca.FormatToThousands();
        }

        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            _miniLoading.DelayShowLoading(0.5f);
            LuckyCardInfo.ReqTaskList(false, ShowInfo, () =>
            {
                StopMiniLoad();
            });
        }

        /// <summary>
        /// Called from both request callbacks and from OnClose, so the indicator stops whether the
        /// request finishes or the window closes first.
        /// </summary>
        private void StopMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }
        
        private void ShowInfo()
        {
            StopMiniLoad();
            var taskList = LuckyCardInfo.GetTaskList();
            _loopListView.SetListItemCount(taskList.Count, false);
            _loopListView.MovePanelToItemIndex(0, 0);
            _loopListView.RefreshAllShownItem();
            // The placeholder is visible only when the task list is empty; any task hides it.
            _emptyNode.SetActive(taskList.Count <= 0);
        }

        private LoopListViewItem2 OnGetTaskItemByIndex(LoopListView2 listView, int index)
        {
            List<LuckyCardTaskData> taskList = LuckyCardInfo.GetTaskList();
            // Returns no row for a null list or an index beyond the current count.
            if (taskList == null || index >= taskList.Count)
            {
                return null;
            }
            var data = taskList[index];
            LoopListViewItem2 item = listView.NewListViewItem("TaskItem");
            LuckyCardTaskItem itemData = null;
            int id = item.GetInstanceID();
            if (_itemList.ContainsKey(id))
                itemData = _itemList[id];
            else
            {
                itemData = new LuckyCardTaskItem(item.transform);
                _itemList.Add(id, itemData);
            }

            // Rebinds the wrapper on every request, because a recycled item may still hold a
            // different task's data.
            itemData.Show(data);
            return item;
        }

        protected override void OnClose()
        {
            base.OnClose();
            StopMiniLoad();
        }
    }
}
