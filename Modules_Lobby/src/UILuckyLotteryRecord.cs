/*
 * Shows the server-wide lucky charge results as one list row per period, each listing that
 * period's winners. When the window is shown it requests the records. On success it jumps the list
 * to the top and sets the count; a failed request leaves the list unchanged. Rows and the winner
 * entries inside them are pooled and rebound on reuse. A winner with several rewards shows an
 * icon. Its click goes through the callback passed into each row to ShowRewardTips, which fills
 * one shared tip panel and animates it in and out.
 */
using System;
using System.Collections.Generic;
using ValleZo;
using WinType = DummyWorld.WinType;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using DG.Tweening;

namespace Modules_Lobby
{
    /// <summary>
    /// 幸运充值全服记录
    /// </summary>
    public class UILuckyLotteryRecord : UISingletonWindow<UILuckyLotteryRecord>
    {
        public override string Bundle
        {
            get { return "Modules_Lobby/LuckyChargeModule/LuckyChargePrefab/UILuckyLotteryRecord"; }
        }

        public override WinType WinType
        {
            get { return WinType.SomethingNotice; }
        }
        
        private LoopListView2 _loopListView;
        private Transform _rewardTips;
        private Transform _rewardItemPrefab;
        private Transform _content;
        
        /// <summary>
        /// The reward template under the tip panel is hidden, so only instantiated copies appear as
        /// tip entries.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            _content = transform.Find("bg/content");
            _rewardTips = _content.Find("rewardTips");
            _rewardItemPrefab = _content.Find("rewardTips/RewardItem");
            _rewardItemPrefab.gameObject.SetActive(false);
            _loopListView = _content.Find("dataList").GetComponent<LoopListView2>();
            _loopListView.InitListView(0, OnGetItemByIndex);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Records are read back from LuckyChargeInfo after the request succeeds. No failure
            // callback is passed.
            LuckyChargeInfo.ReqLuckyChargeRecord(() =>
            {
                var datas = LuckyChargeInfo.GetLuckyChargeRecord();
                _loopListView.MovePanelToItemIndex(0, 0);        
                _loopListView.SetListItemCount(datas.Count,false);
            }, null);
            
        }

        /// <summary>
        /// pos is a world position. It is converted into the content's local space, and the tip is
        /// placed 30 units to its right so it appears beside the clicked icon.
        /// </summary>
        private void ShowRewardTips(Vector2 pos, List<GoodsRewardItem> rewards)
        {
            var localPos = _content.InverseTransformPoint(pos);
            _rewardTips.localPosition = new Vector2(localPos.x + 30, localPos.y);
            // Tip entries are reused by index. New ones are created under the tip panel only when
            // a winner has more rewards than any earlier tip, and surplus entries are hidden.
            for (var i = 0; i < rewards.Count; i++)
            {
                RecordRewardItem item;
                if (i < rewardItems.Count)
                {
                    item = rewardItems[i];
                }
                else
                {
                    var tr = UnityEngine.Object.Instantiate(_rewardItemPrefab);
                    tr.SetParent(_rewardTips, false);
                    item = new RecordRewardItem(tr);
                    rewardItems.Add(item);
                }
                item.Show(rewards[i]);
            }
            for (var i = rewards.Count; i < rewardItems.Count; i++)
            {
                var item = rewardItems[i];
                item.Hide();
            }
            // Stops any running tip animation first, so a new click while a tip is showing
            // restarts it from scale zero with the new rewards.
            _rewardTips.DOKill();
            _showSeq.Kill();
            _rewardTips.gameObject.SetActive(true);
            _rewardTips.localScale = Vector3.zero;
            // The sequence takes 1.9 seconds in all: 0.2 to scale up with overshoot, 1.5 held, and
            // 0.2 to scale down. Then the tip is hidden and the stored sequence cleared.
            _showSeq = DOTween.Sequence();
            _showSeq.Append(_rewardTips.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
            _showSeq.AppendInterval(1.5f);
            _showSeq.Append(_rewardTips.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
            _showSeq.AppendCallback(() =>
            {
                _showSeq = null;
                _rewardTips.gameObject.SetActive(false);
            });
            _showSeq.PlayForward();
        }
        
        /// <summary>
        /// A tip entry that overwrites the count text set by the base Show with " x" followed by
        /// the FormatBigInt form of the count.
        /// </summary>
        class RecordRewardItem : GoodsRewardItemBase
        {
            public RecordRewardItem(Transform tr)
                : base(tr)
            {
            }

            //显示类型与数量
            public override void Show(GoodsRewardItem data)
            {
                base.Show(data);
                _count.text = " x" + data.count.FormatBigInt();
            }
                
        }


        /// <summary>
        /// One wrapper per pooled list item, keyed by its instance ID, so each recycled item keeps
        /// a single wrapper.
        /// </summary>
        private Dictionary<int, LuckyLotteryRecordItem> _itemList = new Dictionary<int, LuckyLotteryRecordItem>();
        /// <summary>
        /// The pool of tip entries for the single shared tip panel.
        /// </summary>
        private List<RecordRewardItem> rewardItems = new List<RecordRewardItem>();
        /// <summary>
        /// The running tip animation. It is null before the first tip and after a tip finishes.
        /// </summary>
        private Sequence _showSeq;
        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            var datas = LuckyChargeInfo.GetLuckyChargeRecord();
            
            // Returns null when no records are loaded or the index is past them.
            if (datas == null || index >= datas.Count)
            {
                return null;
            }
            
            var data = datas[index];
            LoopListViewItem2 lobbyNoticeItemListViewItem = listView.NewListViewItem("RecordItem");
            LuckyLotteryRecordItem item = null;
            int id = lobbyNoticeItemListViewItem.GetInstanceID();
            if (_itemList.ContainsKey(id))
            {
                item = _itemList[id];
            }
            else
            {
                item = new LuckyLotteryRecordItem(lobbyNoticeItemListViewItem.transform);
                _itemList.Add(id,item);
            }
            item.Show(data, ShowRewardTips);
            return lobbyNoticeItemListViewItem;
        }
        
        
        /// <summary>
        /// One period row. Winner entries are instantiated from its hidden template as children of
        /// the row itself and kept for later records.
        /// </summary>
        class LuckyLotteryRecordItem
        {
            public Transform transform;
            private Text _periodsLb;                //期数
            private GameObject _emptyNode;          //空记录节点
            private Transform _userItemPrefab;     //用户奖励记录预制体
            private List<LuckyLotteryWinItem> _userItems = new List<LuckyLotteryWinItem>();
            
            public LuckyLotteryRecordItem(Transform tr)
            {
                transform = tr;
                _periodsLb = transform.Find("periods").GetComponent<Text>();
                _emptyNode = transform.Find("empty").gameObject;
                _userItemPrefab = transform.Find("Item");
                // Hidden so the template never shows as a winner. Copies start inactive as well,
                // and LuckyLotteryWinItem.Show activates them.
                _userItemPrefab.gameObject.SetActive(false);
            }
            
            public void Show(LuckyChargeRecordData data, Action<Vector2, List<GoodsRewardItem>> onClickRewardCallback)
            {
                _periodsLb.text = Language.GetText("LuckyCharge.luckyPeriods",data.periods);
                // A null winner list is treated as empty, which shows the empty node and hides
                // every pooled entry.
                var items = data.item != null ? data.item : new List<LuckyChargeWinData>();
                for (var i = 0; i < items.Count; i++)
                {
                    LuckyLotteryWinItem item;
                    if (i < _userItems.Count)
                    {
                        item = _userItems[i];
                    }
                    else
                    {
                        var tr = UnityEngine.Object.Instantiate(_userItemPrefab);
                        tr.SetParent(transform, false);
                        item = new LuckyLotteryWinItem(tr);
                        _userItems.Add(item);
                    }
                    // A separator shows under every winner except the last. With three winners,
                    // the first two get one. With one winner, its index is also the last, so it
                    // gets none.
                    var isShowLine = false;
                    if (!(items.Count == 1 || i == items.Count -1))
                    {
                        isShowLine = true;
                    }
                    item.Show(items[i], onClickRewardCallback,isShowLine);
                }
                for (var i = items.Count; i < _userItems.Count; i++)
                {
                    var item = _userItems[i];
                    item.Hide();
                }

                _emptyNode.SetActive(items.Count == 0);

                // Rebuilds this row's layout at once, so its size matches the current number of
                // winners in the same frame instead of waiting for Unity's deferred layout pass.
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// One winner entry. Show stores the data and the click callback, so the button handlers
        /// use whatever was bound last.
        /// </summary>
        class LuckyLotteryWinItem
        {
            public Transform transform;
            private Avatar _avatar;                     //头像
            private Text _name;                         //姓名
            private Text _userID;                       //账号
            private Text _luckyCode;                    //中奖幸运码
            private Button _rewardBtn;                  //多个奖励时点击查看节点
            private Button _avatarBtn;                  //头像点击
            private Image _line;                        //分隔线
            private GoodsRewardItemBase _goodsRewardItem;   //奖励物品
            private LuckyChargeWinData _data;
            private Action<Vector2, List<GoodsRewardItem>> _onClickRewardCallback;
            
            public LuckyLotteryWinItem(Transform tr)
            {
                transform = tr;
                _avatar = new Avatar(transform.Find("Avatar"));
                _avatarBtn = transform.Find("Avatar").GetComponent<Button>();
                _avatarBtn.onClick.AddListener(OnClickAvatarBtn);
                _name = transform.Find("userName").GetComponent<Text>();
                _userID = transform.Find("userID").GetComponent<Text>();
                _luckyCode = transform.Find("luckyCode").GetComponent<Text>();
                _rewardBtn = transform.Find("rewardIcon").GetComponent<Button>();
                _rewardBtn.onClick.AddListener(OnClickRewardBtn);
                _goodsRewardItem = new GoodsRewardItemBase(transform.Find("RewardItem"));
                _line = transform.Find("line").GetComponent<Image>();
            }
            
            public void Show(LuckyChargeWinData data, Action<Vector2, List<GoodsRewardItem>> onClickRewardCallback, bool isShowLine )
            {
                _data = data;
                _onClickRewardCallback = onClickRewardCallback;
                _avatar.BindData(_data.pic,_data.gender,true,_data.vipLevel);
                _name.SetTextWithEllipsis(data.name);
                _userID.text = _data.uid ?? "";
                _luckyCode.text = _data.code;
                _line.gameObject.SetActive(isShowLine);
                var rewardDatas = _data.GetRewardItem();
                // More than one reward shows only the icon that opens the tip. Exactly one reward
                // is shown inline. No rewards hides both.
                if (rewardDatas.Count > 1)
                {
                    _rewardBtn.gameObject.SetActive(true);
                    _goodsRewardItem.Hide();
                }else if (rewardDatas.Count == 1)
                {
                    _rewardBtn.gameObject.SetActive(false);
                    _goodsRewardItem.Show(rewardDatas[0]);
                }
                else
                {
                    _rewardBtn.gameObject.SetActive(false);
                    _goodsRewardItem.Hide();
                }
                // Activation is needed because copies of the template start inactive, and Hide may
                // have turned off this entry for an earlier period.
                transform.gameObject.SetActive(true);
            }

            public void Hide()
            {
                transform.gameObject.SetActive(false);
            }

            private void OnClickRewardBtn()
            {
                // The click sound plays even when no data is bound.
                HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
                
                if (_data == null) return;
                // ShowRewardTips converts this world position into the tip's position.
                var pos = _rewardBtn.transform.position;
                _onClickRewardCallback?.Invoke(pos,_data.GetRewardItem());
            }

            private void OnClickAvatarBtn()
            {
                UIProfile.Instance.Open(_data.uid);
            }
        }
    }
}
