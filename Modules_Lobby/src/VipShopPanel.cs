/*
 * Drives the VIP shop panel: a nine-slot lucky wheel and a scrolling goods list, both filled from
 * the shop info cached by VipInfo. Each show asks VipInfo for the shop data. It forces a server
 * request on the first show, after a failed load or after UpdateData, and otherwise accepts the
 * same-day cache. A spin posts a draw, updates the cached stars and free spins, turns the wheel to
 * the drawn slot, and only then shows the prize, while isTurning blocks further spins. Closing the
 * panel stops the rotation and shows any prize still pending.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.Events;
using SuperScrollView;
using System.Collections.Generic;

namespace Modules_Lobby
{
    public class VipShopPanel : UIPanelExt
    {
        private Transform _turntable;
        private Transform _selectBackground;
        private Transform _selectFront;
        private Text _starValue;
        private Text _crystalValue;
        private Text _turntableStarCount;
        private Text _freeTimes;
        private Button _recordBtn;
        private Button _helpBtn;
        private Button _turnBtn;
        private Transform _turntableNode;
        private Transform _shopNode;
        private GameObject _turntableStarNode;
        private SkeletonGraphic _turntableAnim;
        private LoopListView2 _loopListView;
        /// <summary>
        /// Wheel slots are found by the names item0 to item8, and RunTurntable's 40-degree step
        /// assumes these nine evenly spaced slots.
        /// </summary>
        private const int TURNTABLE_ITEM_COUNT = 9;
        private MiniLoading _miniLoading;
        private List<TurnTableRewardItem> _turntableItemList = new List<TurnTableRewardItem>();
        /// <summary>
        /// Item wrappers keyed by the list item's instance id, so a recycled list item reuses its
        /// wrapper instead of getting a new one.
        /// </summary>
        private Dictionary<int, VipGoodsItem> _goodsItemList = new Dictionary<int, VipGoodsItem>();

        /// <summary>
        /// True from a spin request until the wheel's end sequence finishes or the draw fails;
        /// while it is true, turn clicks are ignored.
        /// </summary>
        private bool isTurning = false;
        /// <summary>
        /// Only on the first show are the wheel and shop nodes hidden until data arrives; later
        /// shows keep the previous content visible while reloading.
        /// </summary>
        private bool _isFistOpen = true;
        /// <summary>
        /// Forces a server request on the next show; it is cleared after a successful load, so
        /// later shows can use VipInfo's same-day cache.
        /// </summary>
        private bool _needForceReq = true;
        /// <summary>
        /// Prize of the spin in progress, shown when the spin ends or the panel closes, then
        /// cleared so it appears only once.
        /// </summary>
        private VipDarwRewardData _curVipDarwRewardData;

        public VipShopPanel(GameObject go, Transform parent) : base(go, parent)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            _starValue = transform.Find("star/value").GetComponent<Text>();
            _crystalValue = transform.Find("crystal/value").GetComponent<Text>();
            _recordBtn = transform.Find("recordBtn").GetComponent<Button>();
            _helpBtn = transform.Find("helpBtn").GetComponent<Button>();
            _turntableNode = transform.Find("turntableNode");
            _turntable = transform.Find("turntableNode/turntable");
            _selectBackground = _turntable.Find("selectBackground");
            _selectFront = _turntable.Find("selectFront");
            _turntableStarCount = transform.Find("turntableNode/star/value").GetComponent<Text>();
            _turntableStarNode = transform.Find("turntableNode/star").gameObject;
            _freeTimes = transform.Find("turntableNode/freeTimes").GetComponent<Text>();
            _turnBtn = transform.Find("turntableNode/turnBtn").GetComponent<Button>();
            _turntableAnim = transform.Find("turntableNode/turntableAnim").GetComponent<SkeletonGraphic>();
            _turntableAnim.Initialize(false);
            for(int i=0;i< TURNTABLE_ITEM_COUNT; ++i)
            {
                TurnTableRewardItem item = new TurnTableRewardItem(_turntable.Find("item"+ i));
                _turntableItemList.Add(item);
            }
            _shopNode = transform.Find("shopNode");
            _loopListView = transform.Find("shopNode/goodsList").GetComponent<LoopListView2>();
            // The list starts with zero items; ShowGoodsList sets the count once the shop data is
            // loaded.
            _loopListView.InitListView(0, OnGetGoodsItemByIndex);

            _recordBtn.onClick.AddListener(OnClickRecordBtn);
            _helpBtn.onClick.AddListener(OnClickHelpBtn);
            _turnBtn.onClick.AddListener(OnClickTurnBtn);

            Transform miniLoadingNode = transform.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoadingNode);

        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // Re-reads the star and crystal balances whenever the exchange flow raises this event.
            DummyWorld.EventCenter.AddListener(LobbyEventNames.EVT_REFRESH_VIP_SHOP_BASE_INFO, ShowBaseInfo);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            DummyWorld.EventCenter.RemoveListener(LobbyEventNames.EVT_REFRESH_VIP_SHOP_BASE_INFO, ShowBaseInfo);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Every show starts unlocked, whatever state an earlier spin left.
            isTurning = false;
            ShowMiniLoad();
            if (_isFistOpen)
            {
                _turntableNode.gameObject.SetActive(false);
                _shopNode.gameObject.SetActive(false);
            }
            // On failure the next show forces a request again; on success ShowInfo runs.
            VipInfo.ReqVipShopInfo(_needForceReq, ShowInfo, () => {
                _needForceReq = true;
                StopMiniLoad();
            });
            _isFistOpen = false;
        }

        private void ShowInfo()
        {
            _needForceReq = false;
            StopMiniLoad();
            ShowBaseInfo();
            ShowTurnTableInfo();
            ShowGoodsList();
        }

        /// <summary>
        /// The unused object parameter lets the same method serve as the event listener.
        /// </summary>
        private void ShowBaseInfo(object obj=null)
        {
            VipShopInfo data = VipInfo.GetVipShopInfo();
            _starValue.text = data.curLuckyStar.FormatThousands();
            _crystalValue.text = data.curCrystal.FormatThousands();
        }

        private void ShowTurntableBaseInfo()
        {
            VipShopInfo info = VipInfo.GetVipShopInfo();
            _turntableStarCount.text = $"x{info.needLuckyStar}";
            _freeTimes.text = $"{DummyWorld.Language.GetText("Vip.freeTimes")}x{info.freeTimes}";
            // Only one of the two shows: with free spins left the free-spin counter appears,
            // otherwise the lucky-star cost.
            _freeTimes.gameObject.SetActive(info.freeTimes>0);
            _turntableStarNode.SetActive( info.freeTimes <= 0);
        }

        private void ShowTurnTableInfo()
        {
            _turntableNode.gameObject.SetActive(true);
            ShowTurntableBaseInfo();

            List<VipLuckyDrawItem> rewards = VipInfo.GetLuckyDrawList();
            // Slots are filled in prize order and any slot past the prize count is hidden, so slot
            // i always shows prize i.
            for(int i=0;i< _turntableItemList.Count; ++i)
            {
                if (i < rewards.Count)
                    _turntableItemList[i].Show(rewards[i]);
                else
                    _turntableItemList[i].Hide();
            }
        }

        private void OnClickTurnBtn()
        {
            if (isTurning) return;
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");

            VipShopInfo info = VipInfo.GetVipShopInfo();

            // Players at VIP level 0 or below cannot spin; the tip is shown locally and no request
            // is sent.
            if (Global.user.vipLevel <= 0)
            {
                UITopTip.Show(DummyWorld.Language.GetText("Vip.turntableFailTips_10038"), null, 2, true);
                return;
            }

            // A spin needs a free spin or enough lucky stars; otherwise the tip is shown and no
            // request is sent.
            if(info.freeTimes<= 0 && info.curLuckyStar < info.needLuckyStar)
            {
                UITopTip.Show(DummyWorld.Language.GetText("Vip.turntableFailTips_10008"), null, 2, true);
                return;
            }

            isTurning = true;
            VipInfo.VipDraw((data)=> {
                // The returned balances are written into the cached shop info before the animation
                // starts.
                info.curLuckyStar = data.curLuckyStar;
                info.freeTimes = data.freeTimes;
                ShowTurntableBaseInfo();

                int index = VipInfo.GetLuckyDrawItemIndex(data.id);
                // A prize id that is not on the wheel cannot be animated, so the lock is released
                // and the prize is shown at once.
                if (index >= 0)
                {
                    _curVipDarwRewardData = data;
                    RunTurntable(index);
                }
                else
                {
                    isTurning = false;
                    VipInfo.ShowShopRward(data);
                }
                ShowBaseInfo();
                info.curCrystal = data.curCrystal;
            },()=> {
                isTurning = false;
            });
        }

        private void RunTurntable(int index)
        {
            // Each of the nine slots spans 40 degrees, so slot 2 sits at -80. The highlight, a
            // child of the wheel, is turned to that angle, and the wheel ends at -3240 + 80 =
            // -3160 degrees, nine turns back plus 80, which brings the highlight to zero world
            // rotation.
            float angle = -index*40;
            float endAngle = -9*360-angle;
            _selectBackground.localEulerAngles = new Vector3(0f,0f,angle);
            _turntableAnim.AnimationState.ClearTracks();
            _turntableAnim.Skeleton.SetSlotsToSetupPose();

            HotFixAudioPlayer.Play("CommonAudios/vip_turntable.ogg");
            _turntableAnim.AnimationState.SetAnimation(0, "zhuanpan_jiasu", false);
            // FastBeyond360 keeps the full turns instead of taking the shortest path; when the
            // 6.5-second tween completes, the end animation and delayed sound start and OnTurnEnd
            // takes over.
            _turntable.DOLocalRotate(new Vector3(0, 0, endAngle), 6.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine)
                .OnComplete(() => {
                    _turntableAnim.AnimationState.SetAnimation(1, "zhuanpan_big", false);
                    HotFixAudioPlayer.DelayPlay("CommonAudios/task_week_pack_unlock.ogg", 2.5f);
                    DummyWorld.CoroutineProxy.Start(OnTurnEnd());
                });
        }

        private System.Collections.IEnumerator OnTurnEnd()
        {
            // The highlight appears 3.2 seconds after the wheel stops, and the prize and balances
            // show one second later. After a further 1.1 seconds the highlight hides, the idle
            // animation loops and spinning is unlocked.
            yield return new WaitForSeconds(3.2f);
            _selectBackground.gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            ShowVipDarwReward();
            ShowBaseInfo();
            yield return new WaitForSeconds(1.1f);
            _selectBackground.gameObject.SetActive(false);
            _turntableAnim.AnimationState.SetAnimation(1, "zhuanpan_big_idle", true);
            isTurning = false;
        }

        private void ShowVipDarwReward()
        {
            if (_curVipDarwRewardData != null)
            {
                VipInfo.ShowShopRward(_curVipDarwRewardData);
                _curVipDarwRewardData = null;
            }
        }

        private void OnClickRecordBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UISingletonWindow<UITaskLotteryRewardRecore>.Instance.Open(LotteryType.Vip);
        }

        private void OnClickHelpBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UISingletonWindow<UIVipShopHelp>.Instance.Open();
        }

        private void ShowGoodsList()
        {
            _shopNode.gameObject.SetActive(true);
            Debug.Log("ShowGoodsList");
            List<VipShopItem> goodsList = VipInfo.GetShopGoodsList();
            Debug.Log("goodsList=="+goodsList.Count);
            _loopListView.SetListItemCount(goodsList.Count);
        }

        private LoopListViewItem2 OnGetGoodsItemByIndex(LoopListView2 listView, int index)
        {
            List<VipShopItem> goods = VipInfo.GetShopGoodsList();
            // Returns null for an index past the current goods count.
            if (goods == null || index >= goods.Count)
            {
                return null;
            }
            VipShopItem data = goods[index];
            LoopListViewItem2 item = listView.NewListViewItem("GoodsItem");

            VipGoodsItem goodsItem =null;
            int itemId = item.GetInstanceID();
            if (_goodsItemList.ContainsKey(itemId))
            {
                goodsItem = _goodsItemList[itemId];
            }
            else
            {
                goodsItem = new VipGoodsItem(item.transform);
                _goodsItemList.Add(itemId, goodsItem);
            }
            goodsItem.Show(data);
            return item;
        }

        protected override void OnClose()
        {
            base.OnClose();
            if (_turntable != null)
            {
                // Killing the tween skips its OnComplete, so the pending prize is shown below
                // instead of at the end of the spin.
                _turntable.DOKill();
            }
            isTurning = false;
            ShowVipDarwReward();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _miniLoading = null;
        }

        private void ShowMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.DelayShowLoading(0.5f);
            }
        }

        private void StopMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }

        public override void UpdateData()
        {
            // Only marks the data stale; the forced reload happens on the next OnShow.
            _needForceReq = true;
        }

        private class TurnTableRewardItem
        {
            public Transform transform;
            private UINetImage _icon;
            private Text _count;

            /// <summary>
            /// Expects child nodes named icon and count under each slot.
            /// </summary>
            public TurnTableRewardItem(Transform tr)
            {
                transform = tr;
                _icon = new UINetImage(transform.Find("icon").GetComponent<Image>());
                _count = transform.Find("count").GetComponent<Text>();
            }

            public void Hide()
            {
                transform.gameObject.SetActive(false);
            }

            public void Show(VipLuckyDrawItem data)
            {
                transform.gameObject.SetActive(true);
                _icon.ShowImage(data.img);
                _count.text = data.count.ToString();
            }
        }
    }
}
