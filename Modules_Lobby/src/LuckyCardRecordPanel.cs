/*
 * Shows the global exchange records in a recycled list fed from LuckyCardInfo's record cache.
 * Opening the panel shows a delayed loading indicator and asks for the records without forcing a
 * reload, so a non-empty cache is shown at once. On success, ShowInfo scrolls to the top, sets the
 * item count and toggles the empty placeholder; on failure, only the loading indicator stops. The
 * list pulls rows through OnGetRecordItemByIndex, which reuses one LuckyCardRecordItem per pooled
 * row object.
 */
using System.Collections.Generic;
using DummyWorld;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 兑换记录界面
    /// </summary>
    public class LuckyCardRecordPanel : UIPanelExt
    {
        private LoopListView2           _loopListView;           //循环滚动列表
        private GameObject              _emptyNode;
        private MiniLoading             _miniLoading;

        /// <summary>
        /// Keyed by the pooled row's Unity instance ID, so each row object keeps a single view
        /// wrapper.
        /// </summary>
        private Dictionary<int, LuckyCardRecordItem> _itemList = new Dictionary<int, LuckyCardRecordItem>();

        #region 界面初始化和UI逻辑
        public LuckyCardRecordPanel(GameObject go, Transform parent) : base(go, parent)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            _loopListView =               transform.Find("recordList").GetComponent<LoopListView2>();
            // Starts empty; ShowInfo sets the count once records arrive.
            _loopListView.InitListView(0, OnGetRecordItemByIndex);

            _emptyNode =                  transform.Find("emptyNode").gameObject;

            var miniLoadingNode =         transform.Find("MiniLoading");
            _miniLoading =                new MiniLoading(miniLoadingNode);
        }

        protected override void OnShow()
        {
            base.OnShow();
            _miniLoading.DelayShowLoading();
            LuckyCardInfo.ReqLuckyCardRecordList(false, ShowInfo, StopMiniLoad);
        }

        private void StopMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }
        /// <summary>
        /// 通过获取到的网络数据展示UI
        /// </summary>
        private void ShowInfo()
        {
            StopMiniLoad();
            _loopListView.MovePanelToItemIndex(0, 0);
            var recordList =          LuckyCardInfo.GetRecordList();
            _loopListView.SetListItemCount(recordList.Count, false);
            _emptyNode.SetActive(recordList.Count <= 0);
        }

        /// <summary>
        /// ItemPool 回调
        /// </summary>
        private LoopListViewItem2 OnGetRecordItemByIndex(LoopListView2 listView, int index)
        {
            //获取兑换列表
            var recordInfos =             LuckyCardInfo.GetRecordList();
            // An index beyond the cached records produces no row.
            if (recordInfos == null || index >= recordInfos.Count)
            {
                return null;
            }
            //通过模型创建一个 ItemPool的ListViewItem 对象
            var recordData =              recordInfos[index];
            var itemObj =                 listView.NewListViewItem("RecordItem");
            LuckyCardRecordItem item =    null;
            var hash =                    itemObj.GetInstanceID();
            if (_itemList.ContainsKey(hash))
            {
                //已经存在
                item =                    _itemList[hash];
            }
            else
            {
                //新建
                item =                    new LuckyCardRecordItem(itemObj.transform);
                _itemList.Add(hash, item);
            }
            // Rebinds on every call because pooled rows are reused for different records.
            item.Show(recordData);
            return itemObj;
        }

        #endregion

        #region UI事件逻辑

        /// <summary>
        /// 面板关闭时，停止加载动画
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            // Stops the loading animation if the panel closes before the request returns.
            StopMiniLoad();
        }


        #endregion

    }
}
