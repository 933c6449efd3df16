/*
 * Shows the player's own lucky charge records in a virtualized LoopListView2. Once the show
 * animation completes, the window starts a delayed loading indicator and asks LuckyChargeInfo for
 * the records. The response callback rebuilds the list from
 * LuckyChargeInfo.GetMyLuckyChargeRecord, toggles the empty node and recomputes the lobby
 * "luckyPay" red dot. A successful phone or address submission triggers the same request as a
 * refresh that skips the jump to the top. Each pooled row is wrapped once in a
 * LuckyLotteryMyRecordItem, which lays out the codes and rewards and picks the claim button or
 * status from the record's log and delivery status.
 */
using System;
using DG.Tweening;
using ValleZo;
using WinType = DummyWorld.WinType;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using Spine.Unity;
using System.Collections.Generic;
using Modules_Lobby;

namespace Modules_Lobby
{
    /// <summary>
    /// 幸运充值个人记录
    /// </summary>
    public class UILuckyLotteryMyRecord : UISingletonWindow<UILuckyLotteryMyRecord>
    {
        public override string Bundle
        {
            get { return "Modules_Lobby/LuckyChargeModule/LuckyChargePrefab/UILuckyLotteryMyRecord"; }
        }

        public override WinType WinType
        {
            get { return WinType.SomethingNotice; }
        }

        private GameObject _emptyNode;
        private LoopListView2 _loopListView;
        private Button _closeBtn;
        private MiniLoading _miniLoading;

        /// <summary>
        /// The list starts with zero items. OnGetItemByIndex reads records straight from
        /// LuckyChargeInfo whenever the list asks for a row.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            var content = transform.Find("content");
            _loopListView = content.Find("dataList").GetComponent<LoopListView2>();
            _loopListView.InitListView(0, OnGetItemByIndex);
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _closeBtn.onClick.AddListener(Close);
            _emptyNode = content.Find("emptyNode").gameObject;

            var miniLoading = transform.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoading);            
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();     
            // Both events mean a record's delivery info changed, so each one leads to a refresh
            // request.
            EventCenter.AddListener("LobbyEventNames.OnSubmitPhoneSuccess",OnRecordChange);
            EventCenter.AddListener("LobbyEventNames.OnSubmitAddressSuccess",OnRecordChange);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("LobbyEventNames.OnSubmitPhoneSuccess",OnRecordChange);
            EventCenter.RemoveListener("LobbyEventNames.OnSubmitAddressSuccess",OnRecordChange);    
        }

        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            ShowMiniLoad();
            ReqData(false);
        }

        /// <summary>
        /// Skips the request entirely when the window is not open.
        /// </summary>
        private void OnRecordChange(object data)
        {
            if (!IsOpened) return;
            ReqData(true);
        }
                
        /// <summary>
        /// isRefresh is false for the first load after showing, which scrolls to the first record.
        /// It is true for event-driven refreshes. On failure only the loading indicator is stopped,
        /// and the list keeps what it had.
        /// </summary>
        private void ReqData(bool isRefresh)
        {       
            LuckyChargeInfo.ReqLuckyChargeMyRecord(() =>
            {
                //界面已关闭
                if (!IsOpened) return;
                StopMiniLoad();
                var list = LuckyChargeInfo.GetMyLuckyChargeRecord();
                
                //消除大厅拆开红点
                var hasRedDot = false;
                // The red dot stays on if any record is still waiting for the player to fill in
                // delivery info. An empty list turns it off.
                for (var i = 0; i < list.Count; i++)
                {
                    if (GoodsDeliverInfo.WaitFillInfo((GoodsDeliverStatus) list[i].DeliverStatus))
                    {
                        hasRedDot = true;
                    }
                }

                LobbyMgr.Instance.UpdateLobbyRedDotValue("luckyPay", hasRedDot);

                if(!isRefresh)
                {
                    _loopListView.MovePanelToItemIndex(0, 0); 
                }
                
                // Sets the new count, then RefreshAllShownItem makes the rows already on screen
                // fetch their data again through OnGetItemByIndex, so they show the updated
                // records.
                _loopListView.SetListItemCount(list.Count,false);
                _loopListView.RefreshAllShownItem();          
                _emptyNode.SetActive(list.Count <= 0);
            }, () =>
            {
                StopMiniLoad();
            });
        }

        /// <summary>
        /// Clears rows left from the previous opening, so old records are not shown while the new
        /// request is pending.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            _loopListView.SetListItemCount(0,true);
        }
        
        /// <summary>
        /// Maps each pooled list item's instance ID to its wrapper. A recycled item therefore
        /// reuses the wrapper built for it, and its button listeners are added only once.
        /// </summary>
        private Dictionary<int, LuckyLotteryMyRecordItem> _itemList = new Dictionary<int, LuckyLotteryMyRecordItem>();
        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            var datas = LuckyChargeInfo.GetMyLuckyChargeRecord();

            // Returns null when no records are loaded or the index is beyond them.
            if (datas == null || index >= datas.Count)
            {
                return null;
            }
            
            var data = datas[index];
            LoopListViewItem2 lobbyNoticeItemListViewItem = listView.NewListViewItem("RecordItem");
            LuckyLotteryMyRecordItem item = null;
            int id = lobbyNoticeItemListViewItem.GetInstanceID();
            if (_itemList.ContainsKey(id))
            {
                item = _itemList[id];
            }
            else
            {
                item = new LuckyLotteryMyRecordItem(lobbyNoticeItemListViewItem.transform);
                _itemList.Add(id,item);
            }
            item.Show(data);
            return lobbyNoticeItemListViewItem;
        }

        /// <summary>
        /// 显示加载动画（等待超过一定时间才显示）
        /// </summary>
        private void ShowMiniLoad()
        {
            // _miniLoading is null after OnDestroy. The guard covers a failure callback that
            // arrives after the window is destroyed, since that callback has no IsOpened check.
            if (_miniLoading != null)
            {
                // With a 0.5 second delay, a response that arrives sooner shows no indicator.
                _miniLoading.DelayShowLoading(0.5f);
            }
        }

        /// <summary>
        /// 停止加载动画
        /// </summary>
        private void StopMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _miniLoading = null;
        }
        
        /// <summary>
        /// The indicator is stopped here because the success callback returns before StopMiniLoad
        /// once the window is closed.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            StopMiniLoad();
        }


        /// <summary>
        /// Wraps one pooled list row. Show runs again each time the row is bound to a different
        /// record, so Show resets every piece of state it sets.
        /// </summary>
        class LuckyLotteryMyRecordItem
        {
            public Transform transform;
            private Text _periodsLb;                        //期数
            private Text _timeLb;
            private Text _luckyCodesLb;                     //得奖码
            private Text _stateLb;                          //领奖状态
            private RectTransform _luckyCodesParent;        //得奖码父节点
            private Button _submitBtn;                      //兑换按钮
            private Button _lookUpBtn;                      //查看/填写地址信息
            private HorizontalLayoutGroup _rewardLayout;
            private ScrollRect _codesScroll;
            private ScrollRect _rewardScroll;
            private Transform _rewardParent;                //奖励父节点
            private Transform _rewardItemPrefab;            //奖励预制体
            private GameObject _closeStatusNode;            //关闭申报状态展示
            private GameObject _backStatusNode;            //退回状态
            private LuckyChargeMyRecordData _data;           
            private GoodsRewardItem _goodsReward;
            /// <summary>
            /// Reward views are created on demand for this row and reused across records. Views
            /// beyond the current reward count are hidden, not destroyed.
            /// </summary>
            private List<GoodsRewardItemBase> rewardItems = new List<GoodsRewardItemBase>();

            /// <summary>
            /// Finds child views by fixed paths and wires both buttons once. The click handlers
            /// read _data and _goodsReward from the latest Show call.
            /// </summary>
            public LuckyLotteryMyRecordItem(Transform tr)
            {
                transform = tr;
                _periodsLb = transform.Find("periods").GetComponent<Text>();
                _timeLb = transform.Find("time").GetComponent<Text>();
                _luckyCodesParent = transform.Find("codes/Viewport/Content").GetComponent<RectTransform>();
                _luckyCodesLb = transform.Find("codes/Viewport/Content/codesText").GetComponent<Text>();
                _codesScroll = transform.Find("codes").GetComponent<ScrollRect>();
                _stateLb = transform.Find("state").GetComponent<Text>();
                _submitBtn = transform.Find("submitBtn").GetComponent<Button>();
                _lookUpBtn = transform.Find("lookUpBtn").GetComponent<Button>();
                _closeStatusNode  = transform.Find("closeStatusNode").gameObject;
                _backStatusNode = transform.Find("backStatusNode").gameObject;
                _rewardParent = transform.Find("rewards/Viewport/Content");
                _rewardScroll = transform.Find("rewards").GetComponent<ScrollRect>();
                _rewardLayout = _rewardParent.GetComponent<HorizontalLayoutGroup>();
                _rewardItemPrefab = transform.Find("RewardItem");
                
                _submitBtn.onClick.AddListener(OnClickSubmitBtn);
                _lookUpBtn.onClick.AddListener(OnClickLookUpBtn);
            }
            
            public void Show(LuckyChargeMyRecordData data)
            {
                _data = data;
                // Cleared so a goods reward from the record this row showed before cannot drive
                // the buttons.
                _goodsReward = null;
                _periodsLb.text = Language.GetText("LuckyCharge.luckyPeriods",_data.periodId);        //期数
                _timeLb.text = DateTimeUtils.ConvertTimestampToStr(_data.createAt,"dd/MM/yyyy");
                // When the record has a codes list, that same list is reordered below, so the
                // winning code also stays first in the record data.
                var codes = _data.codes != null ? _data.codes : new List<string>();
                //中奖码需要高亮显示
                if (!string.IsNullOrEmpty(_data.winCode))
                {
                    // Moves the first code equal to winCode to the front. For example, codes A, B,
                    // W with winCode W become W, A, B.
                    for (var i = 0; i < codes.Count; i++)
                    {
                        if (codes[i] == _data.winCode)
                        {
                            codes.RemoveAt(i);
                            codes.Insert(0, _data.winCode);
                            break;
                        }
                    }
                }
                var codestr = "";
                // Puts each code on its own line with no trailing newline, and wraps any code
                // equal to winCode in a color tag. For example, W and A with winCode W give the
                // colored W, a newline, then A.
                for (var i = 0; i < codes.Count; i++)
                {
                    //中奖码需要高亮显示
                    var code = codes[i];
                    if (_data.winCode == codes[i])
                    {
                        code = StringUtils.Format("<color=#70ec7f>{0}</color>", codes[i]);
                    }
                    if(i < codes.Count - 1)
                    {
                        codestr = codestr + code + "\n";
                    }
                    else
                    {
                        codestr += code;
                    }                
                }
                _luckyCodesLb.text = codestr;         //得奖码
                // Code scrolling is only enabled for more than four codes. The content rect is
                // then pinned back to the top edge of its parent each time the row is rebound.
                _codesScroll.enabled = codes.Count > 4;
                _luckyCodesParent.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
                var rewardDatas = _data.GetRewardItem();
                // Reuses existing reward views by index. The prefab is instantiated under the
                // reward content only when this record has more rewards than any record this row
                // showed earlier.
                for (var i = 0; i < rewardDatas.Count; i++)
                {
                    GoodsRewardItemBase item;
                    if (i < rewardItems.Count)
                    {
                        item = rewardItems[i];
                    }
                    else
                    {
                        var tr = UnityEngine.Object.Instantiate(_rewardItemPrefab);
                        tr.SetParent(_rewardParent, false);
                        item = new GoodsRewardItemBase(tr);
                        rewardItems.Add(item);
                    }
                    item.Show(rewardDatas[i]);
                    //物品类奖励需要领取
                    if (!rewardDatas[i].IsGameProp())
                    {
                        // If several rewards are not game props, the last of them is kept as the
                        // reward the buttons act on.
                        _goodsReward = rewardDatas[i];
                    }
                }
                for (var i = rewardDatas.Count; i < rewardItems.Count; i++)
                {
                    var item = rewardItems[i];
                    item.Hide();
                }
                // Reward scrolling is only enabled for more than three rewards.
                _rewardScroll.enabled = rewardDatas.Count > 3;
                
                /**
                 * 如果奖励只有两个，显示在左侧有例外，截屏最后的效果
                */
                if (rewardDatas.Count == 2)
                {
                    // Exactly two rewards get 50 left and 40 right padding. Any other count resets
                    // both to 0, which is needed because the row and its layout are reused for
                    // other records.
                    _rewardLayout.padding.left = 50;
                    _rewardLayout.padding.right = 40;
                }
                else
                {
                    _rewardLayout.padding.left = 0;
                    _rewardLayout.padding.right = 0;
                }
                
                // All status widgets are hidden and the label cleared first, so only the branch
                // below decides what this record shows.
                _submitBtn.gameObject.SetActive(false);
                _lookUpBtn.gameObject.SetActive(false);
                _closeStatusNode.SetActive(false);
                _backStatusNode.SetActive(false);
                _stateLb.text = "";
                // logStatus 0, and any value other than 0 or 2, only set a status text. Only 2 can
                // show a button or a status node.
                if (_data.logStatus == 0)
                {
                    _stateLb.text = Language.GetText("LuckyCharge.lotteryState_0", true);
                }else if (_data.logStatus == 2)
                {
                    // The delivery checks run in order, and the first match wins. Fill-in-info
                    // shows a red submit button, waiting-to-ship a yellow one, and look-up-able a
                    // gray look-up button. Then come the closed and handed-back nodes. Anything
                    // else falls back to the lotteryState_4 text, which is also used when there is
                    // no goods reward.
                    if (_goodsReward != null)
                    {
                        if (GoodsDeliverInfo.WaitFillInfo((GoodsDeliverStatus) _data.DeliverStatus))
                        {
                            _submitBtn.gameObject.SetActive(true);
                            _submitBtn.GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Red;
                            _submitBtn.GetComponentInChildren<Text>().text = Language.GetText("LuckyCharge.lotteryState_5", true);
                        }
                        else if (GoodsDeliverInfo.WaitShip((GoodsDeliverStatus) _data.DeliverStatus))
                        {
                            _submitBtn.gameObject.SetActive(true);
                            _submitBtn.GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Yellow;
                            _submitBtn.GetComponentInChildren<Text>().text = Language.GetText("LuckyCharge.lotteryState_3", true);
                        }
                        else if (GoodsDeliverInfo.CanLookUp((GoodsDeliverStatus) _data.DeliverStatus))
                        {
                            _lookUpBtn.gameObject.SetActive(true);
                            _lookUpBtn.GetComponent<NormalButton>().ButtonType = NormalBtnStyle.Gray;
                            _lookUpBtn.GetComponentInChildren<Text>().text = Language.GetText("LuckyCard.recordLookUp", true);
                        }
                        else if (GoodsDeliverInfo.IsClose((GoodsDeliverStatus) _data.DeliverStatus))
                        {
                            _closeStatusNode.SetActive(true);
                        }
                        else if (GoodsDeliverInfo.IsHandBack((GoodsDeliverStatus) _data.DeliverStatus))
                        {
                            _backStatusNode.SetActive(true);
                        }
                        else
                        {
                            _stateLb.text = Language.GetText("LuckyCharge.lotteryState_4", true);
                        }
                    }
                    else
                    {
                        _stateLb.text = Language.GetText("LuckyCharge.lotteryState_4", true);
                    }
                }
                else
                {
                    _stateLb.text = Language.GetText("LuckyCharge.lotteryState_1", true);
                }
            }

            /// <summary>
            /// Passes the goods reward, order ID, delivery ID and current status to the editor that
            /// matches the reward type. typ 5 opens the address editor and typ 4 the phone editor;
            /// any other type does nothing.
            /// </summary>
            private void OnClickSubmitBtn()
            {
                if (_goodsReward != null)
                {
                    var deliverData = new UIGoodsDeliverData();
                    deliverData.reward = _goodsReward;
                    deliverData.orderId = _data.orderId;
                    deliverData.deliverId = _data.deliverId;
                    deliverData.orderSrc = GoodsDeliverOrderSrc.luckyCharge;
                    deliverData.status = (GoodsDeliverStatus) _data.DeliverStatus;
                    if (_goodsReward.typ == 5)
                    {
                        UIDeliverEditAddress.Instance.Open(deliverData);
                    }
                    else if (_goodsReward.typ == 4)
                    {
                        UIDeliverEditPhone.Instance.Open(deliverData);
                    }
                }
            }

            private void OnClickLookUpBtn()
            {
                // Opens the reward window with a one-element list that holds just this record.
                if (_goodsReward != null)
                {
                    var datas = new List<LuckyChargeMyRecordData>();
                    datas.Add(_data);
                    UILuckChargeReward.Instance.Open(datas);
                }
            }
        }
    }
}
