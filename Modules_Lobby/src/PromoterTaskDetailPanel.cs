/*
 * Shows, page by page, the invitee details of one promoter task, taking the task id from the
 * panel's open parameter. OnShow resets the shared page counter on PromoterCenterInfo to 1 and
 * requests the first page. Each response rereads the whole list PromoterCenterInfo keeps for the
 * task and sets the row count to the entry count plus one, with the extra last row holding the
 * page loading tip. Drag events pass the current entry count to PageLoadingTipsCtrl, which calls
 * TaskDetailListLoadMoreData to request the next page, and that response goes through the same
 * refresh.
 */
using System;
using DummyWorld;
using System.Collections.Generic;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class PromoterTaskDetailPanel : UIPanel
    {
        /// <summary>
        /// Height of the loading tip row, handed to PageLoadingTipsCtrl.
        /// </summary>
        private float _loadingTipItemHeight = 70f;
        private PageLoadingTipsCtrl _scrllTipsCtrl;

        private LoopListView2 _scrollList;
        private List<PromoterTaskDetailItemData> _taskDataList = new List<PromoterTaskDetailItemData>();

        private GameObject _topTitleNode;

        private MiniLoading _miniLoading;

        private int _currTaskId;

        public PromoterTaskDetailPanel(GameObject go, Transform parent) : base(go, parent)
        {

        }

        protected override void OnStart()
        {
            base.OnStart();

            _miniLoading = new MiniLoading(transform.Find("MiniLoading"));

            _topTitleNode = transform.Find("title_node").gameObject;
            _scrollList = transform.Find("task_list").GetComponent<LoopListView2>();
            _scrollList.InitListView(0, OnGetTaskInfoItemByIndex);
            _scrollList.mOnDragingAction = OnTaskDetailListDraging;
            _scrollList.mOnEndDragAction = OnTaskDetailListEndDrag;

            _scrllTipsCtrl = new PageLoadingTipsCtrl(_scrollList, _loadingTipItemHeight, TaskDetailListLoadMoreData);



        }

        protected override void OnShow()
        {
            base.OnShow();


            // The open parameter goes through StringUtils.ToInt, so callers pass the task id as
            // the panel parameter.
            _currTaskId = StringUtils.ToInt(param);
            CDebug.Log(DebugType.won, "[PromoterTaskDetailPanel OnShow] taskId = {0}", _currTaskId);

            if (_miniLoading != null)
                _miniLoading.PlayLoadingAnim();

            PromoterCenterInfo.s_taskDetailCurrentPage = 1;

            // The page argument is the reset page counter, so each opening starts at page 1.
            Singleton<PromoterCenterInfo>.Instance.RequestProfitTaskDetailData(_currTaskId, PromoterCenterInfo.s_taskDetailCurrentPage, RequestProfitTaskDetailSucce);
        }


        private void RequestProfitTaskDetailSucce(List<PromoterTaskDetailItemData> agr)
        {
            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();

            // The response argument is not read; the rows come from the list PromoterCenterInfo
            // holds for this task id.
            _taskDataList = Singleton<PromoterCenterInfo>.Instance.GetTaskDetailList(_currTaskId);
            // Marks the pending load as finished in the tips control before the rows are reset.
            _scrllTipsCtrl.OnDataSourceLoadMoreFinished();

            _topTitleNode.SetActive(_taskDataList.Count > 0);

            // With an empty list the item count is set to 0, so no rows from an earlier show
            // remain.
            if (_taskDataList.Count > 0)
            {
                // The extra row at index Count is the page loading tip; with 20 entries the list
                // has 21 rows and row 20 is the tip.
                _scrollList.SetListItemCount(_taskDataList.Count + 1, false);
                _scrollList.RefreshAllShownItem();
            }
            else
            {
                _scrollList.SetListItemCount(0, false);
            }


        }

        private void OnTaskDetailListDraging()
        {
            // The list is reread on every drag so the count handed to the tips control matches the
            // latest data.
            _taskDataList = Singleton<PromoterCenterInfo>.Instance.GetTaskDetailList(_currTaskId);
            _scrllTipsCtrl.OnDraging(_taskDataList.Count);
        }

        private void OnTaskDetailListEndDrag()
        {
            _taskDataList = Singleton<PromoterCenterInfo>.Instance.GetTaskDetailList(_currTaskId);
            _scrllTipsCtrl.OnEndDrag(_taskDataList.Count);
        }

        private void TaskDetailListLoadMoreData()
        {
            // The next page is one past the value GetTaskDetailByListCount returns for this task;
            // if it returns 2, page 3 is requested.
            PromoterCenterInfo.s_taskDetailCurrentPage = Singleton<PromoterCenterInfo>.Instance.GetTaskDetailByListCount(_currTaskId) + 1;

            Singleton<PromoterCenterInfo>.Instance.RequestProfitTaskDetailData(_currTaskId, PromoterCenterInfo.s_taskDetailCurrentPage, RequestProfitTaskDetailSucce);
        }

        private LoopListViewItem2 OnGetTaskInfoItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0)
            {
                return null;
            }

            LoopListViewItem2 item = null;

            // An index equal to the entry count is the loading tip row added by the +1 in the row
            // count.
            if (index == _taskDataList.Count)
            {
                item = listView.NewListViewItem("PageLoadingItem");

                _scrllTipsCtrl.UpdateLoadingTip(item);

                return item;
            }

            if (index < 0 || index >= _taskDataList.Count)
            {
                return null;
            }

            var itemData = _taskDataList[index];
            if (itemData == null)
            {
                return null;
            }

            item = listView.NewListViewItem("PromoterTaskDetailItem");
            var item1 = new PromoterTaskDetailItem(item.transform);
            item1.BindData(itemData);


            return item;
        }



        protected override void OnClose()
        {
            base.OnClose();

            // Stops the spinner in case a request is still pending when the panel closes.
            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_miniLoading != null)
                _miniLoading.StopLoadingAnim();
        }


    }
}
