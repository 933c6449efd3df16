/*
 * Lucky card ranking panel with a last-week honor section and a paged scrolling rank list that
 * three tabs switch between. Selecting a tab stores the rank type, clears LuckyCardInfo's rank
 * data and requests the first page. The first-page callback sizes the list to the data count plus
 * one trailing loading row and shows the player's own rank. Dragging past the end goes through
 * PageLoadingTipsCtrl, which calls LoadMoreData to append the next page to the same shared list.
 * Row wrappers are cached by the pooled item's instance id, so a reused list item keeps the
 * components it looked up.
 */
using System;
using System.Collections.Generic;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class LuckyCardRankPanel : UIPanelExt
    {
        private const int HONOR_MAX_RANK = 3;//荣耀榜显示前3名数据
        
        private Transform _honorNode;
        private Transform _rankNode;
        private UIToggleExt _todayGetTab;
        private UIToggleExt _weekGetTab;
        private UIToggleExt _weekCostTab;
        private LoopListView2 _rankLoopList;
        
        /// <summary>
        /// Height given to the trailing page-loading row when the controller lays it out.
        /// </summary>
        private float _loadingTipItemHeight = 70;
        private PageLoadingTipsCtrl _loadingTipsCtrl;//翻页控制提示

        private LuckCardRankItem _myRankInfo;
        private Text _rankTime;

        private MiniLoading _miniLoading;
        private LuckyCardRankType _currentRankType;

        private List<LuckyCardHonorItem> _honorGetItemList = new List<LuckyCardHonorItem>();
        private List<LuckyCardHonorItem> _honorCostItemList = new List<LuckyCardHonorItem>();
        /// <summary>
        /// Keyed by the instance id of the pooled list item, so each pooled item gets one wrapper
        /// that is created once and reused on every redraw.
        /// </summary>
        private Dictionary<int, LuckCardRankItem> _itemList = new Dictionary<int, LuckCardRankItem>();
        private bool _honorNeedForceReq = true;

        public LuckyCardRankPanel(GameObject go, Transform parent) : base(go, parent)
        {
            
        }

        protected override void OnStart()
        {
            base.OnStart();

            _honorNode = transform.Find("honorNode");
            _rankNode = transform.Find("rankNode");
            _rankLoopList = _rankNode.Find("rankList").GetComponent<LoopListView2>();
            
            _todayGetTab = new UIToggleExt(_rankNode.Find("tabs/todayGetTab"));
            _weekGetTab = new UIToggleExt(_rankNode.Find("tabs/weekGetTab"));
            _weekCostTab = new UIToggleExt(_rankNode.Find("tabs/weekCostTab"));
            
            // The list starts with zero items; counts are set only once a page has arrived.
            _rankLoopList.InitListView(0, OnGetRankItemByIndex);
            _rankTime = _rankNode.Find("rankTime").GetComponent<Text>();
            
            _todayGetTab.OnValueChanged(isOn =>
            {
                OnRankTabToggle(isOn, LuckyCardRankType.todayGetTab);
            });

            _weekGetTab.OnValueChanged(isOn =>
            {
                OnRankTabToggle(isOn, LuckyCardRankType.weekGetTab);
            });

            _weekCostTab.OnValueChanged(isOn =>
            {
                OnRankTabToggle(isOn, LuckyCardRankType.weekCostTab);
            });

            _rankLoopList.mOnDragingAction = OnDraging;
            _rankLoopList.mOnEndDragAction = OnEndDrag;
            _loadingTipsCtrl = new PageLoadingTipsCtrl(_rankLoopList, _loadingTipItemHeight, LoadMoreData);

            _myRankInfo = new LuckCardRankItem(_rankNode.Find("myRankInfo"));
            // The own-rank row stays hidden until a first-page callback finds data for it.
            _myRankInfo.transform.gameObject.SetActive(false);

            var loadingTrans = transform.Find("MiniLoading");
            _miniLoading = new MiniLoading(loadingTrans);
            // Honor items come from HonorItem1 to HonorItem3 under the honor node, the same layout
            // the standalone honor panel uses.
            for (int i = 1; i <= HONOR_MAX_RANK; i++)
            {
                var itemTransGet = _honorNode.Find("lastWeekGetList/HonorItem" + i);
                var honorItemGet = new LuckyCardHonorItem(itemTransGet);
                _honorGetItemList.Add(honorItemGet);

                var itemTransCost = _honorNode.Find("lastWeekCostList/HonorItem" + i);
                var honorItemCost = new LuckyCardHonorItem(itemTransCost);
                _honorCostItemList.Add(honorItemCost);
            }
        }

        protected override void OnShow()
        {
            base.OnShow();
            _todayGetTab.IsOn = true;
            // The honor request gets ShowHonorRank as its callback, so both honor lists fill when
            // the response arrives.
            LuckyCardInfo.ReqHonorRank(false, ShowHonorRank);
        }
        
        private void ShowMyRankInfo()
        {
            var data = LuckyCardInfo.GetMyRankData();
            if (data != null)
            {
                _myRankInfo.Show(data, _currentRankType);
            }
        }

        // 请求首页数据
        private void ReqFirstPageData()
        {
            // The rank time label is hidden on the today tab and shown on both weekly tabs.
            _rankTime.transform.gameObject.SetActive(!(_currentRankType == LuckyCardRankType.todayGetTab));
            _miniLoading.DelayShowLoading(0.5f);
            // The list is emptied and scrolled to the top before the request, so rows from the
            // previous tab are not drawn against cleared data.
            _rankLoopList.SetListItemCount(0, false);
            _rankLoopList.MovePanelToItemIndex(0, 0);
            // The type is stored and old pages are cleared before requesting, so this response and
            // later page loads build on an empty list for the correct tab.
            LuckyCardInfo.SetCurrentRankType(_currentRankType);
            LuckyCardInfo.ClearAllRankData();
            LuckyCardInfo.ReqRankList(_currentRankType, GetRankListFirstPageCallback,
                () =>
                {
                    StopMiniLoad();
                });
        }

        private void GetRankListFirstPageCallback()
        {
            StopMiniLoad();
            var dataList = LuckyCardInfo.GetRankList();
            // One slot beyond the data holds the loading row: 20 entries give 21 items, and index
            // 20 becomes the PageLoadingItem.
            _rankLoopList.SetListItemCount(dataList.Count + 1, false);
            _rankLoopList.RefreshAllShownItem();
            ShowMyRankInfo();
        }

        private LoopListViewItem2 OnGetRankItemByIndex(LoopListView2 listView, int index)
        {
            // Indexes at or beyond rankTotalCount return null. With a total of 20 and 20 entries
            // loaded, index 20 returns null, so no loading row appears once everything is loaded.
            if (index < 0 || index >= LuckyCardInfo.rankTotalCount)
            {
                return null;
            }
            var dataList = LuckyCardInfo.GetRankList();
            LoopListViewItem2 item = null;
            if (index == dataList.Count)
            {
                item = listView.NewListViewItem("PageLoadingItem");
                _loadingTipsCtrl.UpdateLoadingTip(item);
                return item;
            }

            // After the loading-row case, any index between the loaded count and the total has no
            // data yet and yields no item.
            if (index < 0 || index >= dataList.Count) return null;
            var data = dataList[index];
            if (data == null) return null;
            item = listView.NewListViewItem("LuckCardRankItem");
            LuckCardRankItem rankItem = null;
            int key = item.GetInstanceID();
            if (_itemList.ContainsKey(key))
            {
                rankItem = _itemList[key];
            }
            else
            {
                rankItem = new LuckCardRankItem(item.transform);
                _itemList.Add(key, rankItem);
            }
            // Show runs on every fetch, so a cached wrapper is always refreshed with the data for
            // the current index.
            rankItem.Show(data, _currentRankType);
            return item;
        }
        
        // 拖动回调
        private void OnDraging()
        {
            var dataList = LuckyCardInfo.GetRankList();
            _loadingTipsCtrl.OnDraging(dataList.Count);
        }
        
        // 结束拖动
        private void OnEndDrag()
        {
            var dataList = LuckyCardInfo.GetRankList();
            _loadingTipsCtrl.OnEndDrag(dataList.Count);
        }
        
        // 刷新数据
        private void LoadMoreData()
        {
            // The next page number is derived from how many entries are already loaded rather than
            // from a stored counter. The same callback handles success and failure, so the loading
            // tip is reset either way.
            LuckyCardInfo.rankCurrentPage = LuckyCardInfo.GetCurrentPageByListCount() + 1;
            LuckyCardInfo.ReqRankList(_currentRankType, OnDataSourceLoadMoreFinished, OnDataSourceLoadMoreFinished);
        }

        // 请求返回
        private void OnDataSourceLoadMoreFinished()
        {
            // The shared list is read after the request, so it already includes any newly appended
            // page.
            var dataList = LuckyCardInfo.GetRankList();
            //列表没显示出来数据加载就回来了
            if (_rankLoopList.ShownItemCount == 0)
                return;
            //数据加载完成，有一些翻页控制要先做
            _loadingTipsCtrl.OnDataSourceLoadMoreFinished();
            //数据加载完成通知ScrollView刷新Item尺寸 & 渲染新增加的Item
            _rankLoopList.SetListItemCount(dataList.Count+1, false);
            _rankLoopList.RefreshAllShownItem();
        }
        
        // 切换标签
        private void OnRankTabToggle(bool isOn, LuckyCardRankType rankType)
        {
            // The handler runs for both on and off changes; acting only on the tab being turned on
            // keeps the tab being left from sending its own request.
            if (isOn)
            {
                _currentRankType = rankType;
                ReqFirstPageData();
            }
        }
        
        // 停止loading动画
        private void StopMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }

        private void ShowHonorRank()
        {
            ShowHonorGetList();
            ShowHonorCostList();
        }

        private void ShowHonorGetList()
        {
            var dataList = LuckyCardInfo.GetHonorGetRank();
            // A null list leaves the three items as they were.
            if (dataList == null) return;
            for (int i = 0; i < HONOR_MAX_RANK; i++)
            {
                var item = _honorGetItemList[i];
                if (i < dataList.Count)
                {
                    item.Show(dataList[i]);
                }
                else
                {
                    item.Hide();
                }
            }
        }

        private void ShowHonorCostList()
        {
            var dataList = LuckyCardInfo.GetHonorCostRank();
            if (dataList == null) return;
            for (int i = 0; i < HONOR_MAX_RANK; i++)
            {
                var item = _honorCostItemList[i];
                if (i < dataList.Count)
                {
                    item.Show(dataList[i]);
                }
                else
                {
                    item.Hide();
                }
            }
        }
        
        protected override void OnClose()
        {
            base.OnClose();
            // The loading animation is stopped on close so it does not keep running while the
            // panel is away.
            StopMiniLoad();
        }
    }
}
