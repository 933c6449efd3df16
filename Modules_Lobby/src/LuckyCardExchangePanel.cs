/*
 * Shows the exchangeable goods as a recycled grid fed from the goods list cached in LuckyCardInfo.
 * Each time the panel opens it asks LuckyCardInfo for the list, forcing a network reload only when
 * _needForceReq is set. ShowInfo then resizes the grid and toggles the empty placeholder. The grid
 * pulls each cell through OnGetItemByRowColumn, which wraps pooled cell objects in
 * ExchangeGoodsItem views kept in _itemList. While open, the panel also listens for the
 * goods-refresh event raised after a successful exchange and reloads the list in place without
 * scrolling.
 */
using System;
using System.Collections.Generic;
using DummyWorld;
using LitJson;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class LuckyCardExchangePanel : UIPanelExt
    {
        private LoopGridView            _loopGridView;
        private MiniLoading             _miniLoading;
        private GameObject              _emptyNode;
        private GameObject _tabNode;
        
        /// <summary>
        /// Maps a pooled cell's Unity instance ID to its view wrapper, so a recycled cell reuses
        /// its ExchangeGoodsItem instead of building a new one.
        /// </summary>
        private Dictionary<int,ExchangeGoodsItem> _itemList = new Dictionary<int, ExchangeGoodsItem>();
        
        private bool                    _needForceReq = true;              //面板自身的数据请求标识

        #region 界面初始化和UI逻辑
        public LuckyCardExchangePanel(GameObject go, Transform parent) : base(go, parent)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            _loopGridView =               transform.Find("goodsList").GetComponent<LoopGridView>();
            // Starts with zero items; the real count is set once data arrives in ShowInfo or
            // RefreshData.
            _loopGridView.InitGridView(0, OnGetItemByRowColumn);
            _emptyNode =                  transform.Find("emptyNode").gameObject;
            
            var miniLoadingNode =         transform.Find("MiniLoading");
            _miniLoading =                new MiniLoading(miniLoadingNode);
        }

        #endregion

        #region 事件监听

        /// <summary>
        /// 子类重写，用于绑定逻辑事件
        /// </summary>
        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // LuckyCardInfo.LuckyCardExchange raises this event after a successful exchange.
            EventCenter.AddListener<object>("LobbyEventNames.EvtLuckyCardRefreshGoodsList", RefreshData);
        }

        /// <summary>
        /// 子类重写，用于解除绑定逻辑事件
        /// </summary>
        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener<object>("LobbyEventNames.EvtLuckyCardRefreshGoodsList", RefreshData);
        }

        #endregion

        /// <summary>
        /// 打开状态变更
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            _miniLoading.DelayShowLoading();
            // The flag is cleared right after the call, so the next open uses the cached list. The
            // failure callback sets it back to true so that a later open retries the network, and
            // UpdateData also sets it to force a reload.
            LuckyCardInfo.ReqLuckyCardGoodsList(_needForceReq, ShowInfo, () =>
            {
                StopMiniLoad();
                _needForceReq = true;
            });
            _needForceReq = false;
        }
        
        private void StopMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }

        /// <summary>
        /// 刷新全部数据
        /// </summary>
        private void RefreshData(object data)
        {
            // Events that arrive while the panel is closed are dropped; OnShow then reloads
            // according to _needForceReq.
            if (!IsOpened) return;
            LuckyCardInfo.ReqLuckyCardGoodsList(true, () =>
            {
                var list = LuckyCardInfo.GetGoodsList();
                // Unlike ShowInfo, this keeps the scroll position and redraws the visible cells so
                // they show the reloaded data.
                _loopGridView.SetListItemCount(list.Count, false);
                _loopGridView.RefreshAllShownItem();
                _emptyNode.SetActive(list.Count <= 0);
            });
        }

        /// <summary>
        /// 通过获取到的网络数据展示UI
        /// </summary>
        private void ShowInfo()
        {
            StopMiniLoad();
            // Scrolls back to the first item before the new count is applied.
            _loopGridView.MovePanelToItemByIndex(0, 0, -20);
            var list =                    LuckyCardInfo.GetGoodsList();
            _loopGridView.SetListItemCount(list.Count, false);
            _emptyNode.SetActive(list.Count <= 0);

            //引导
            if (LuckyCardInfo.CurExchangeGuideStep == LuckyCardExchangeGuideStep.guideStep_2 
                    && !string.IsNullOrEmpty(LuckyCardInfo.ExchangeGuideGoodsId))
            {
                // During guide step 2 with a guide goods ID set, the matching goods' detail window
                // opens; nothing opens if that ID is not in the loaded list.
                var goodsItemData =        LuckyCardInfo.GetGoodsById(LuckyCardInfo.ExchangeGuideGoodsId);
                if (goodsItemData != null)
                {
                    //打开详情展示界面
                    UISingletonWindow<UILuckyCardGoodsDetail>.Instance.Open(goodsItemData); 
                }
            }
        }

        /// <summary>
        /// ItemPool 回调
        /// </summary> 
        private LoopGridViewItem OnGetItemByRowColumn(LoopGridView gridView, int itemIndex, int row, int column)
        {
            //获取列表
            var goodsList =               LuckyCardInfo.GetGoodsList();
            // An index past the current list, as after a reload that shrank it, yields no cell.
            if (goodsList == null || itemIndex >= goodsList.Count)
            {
                return null;
            }
            //通过模型创建一个 ItemPool的ListViewItem 对象
            var goodsData =               goodsList[itemIndex];
            var itemObj =                 gridView.NewListViewItem("ExchangeItem");
            ExchangeGoodsItem item =      null;
            // A Unity object's instance ID stays the same for its lifetime, so each pooled
            // GameObject maps to one wrapper.
            var hash =                    itemObj.GetInstanceID();
            if (_itemList.ContainsKey(hash))
            {
                //已经存在
                item =                    _itemList[hash];
            }
            else
            {
                //新建
                item =                    new ExchangeGoodsItem(itemObj.transform);
                _itemList.Add(hash, item);
            }
            // Rebinds the view to this index's data on every call, since a recycled cell may have
            // shown other goods before.
            item.Show(goodsData);
            return itemObj;
        }
        
        #region UI事件逻辑

        /// <summary>
        /// 面板关闭时，停止加载动画
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            StopMiniLoad();
        }
        
        #endregion

        public override void UpdateData()
        {
            // Makes the next OnShow skip the cached list and request fresh data.
            this._needForceReq = true;
        }
    }
}
