/*
 * Drives a looping carousel of VIP gift packs with a buy button that shows the price and
 * previous/next arrows. OnShow asks VipInfo for the pack list, and its success callback
 * ShowPackList sizes or refreshes the list. The list then calls OnGetPackItemByIndex for each
 * visible slot, which maps any index, negative ones included, onto the pack list and fills a
 * cached VipPackItem. LateUpdate scales and fades the shown items by their distance from the snap
 * centre. When the snapped index changes, it picks _currentPackData and reveals the buy button
 * that OnClickBuyBtn acts on. _needForceReq is set by show failure, success and UpdateData, and
 * decides whether the next open refetches.
 */
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;
using System.Collections.Generic;
using System;

namespace Modules_Lobby
{
	public class VipGiftPanel : UIPanelExt
    {
        private Button _buyBtn;
        private Button _previousBtn;
        private Button _nextBtn;
        private Text _giftPrice;
        private LoopListView2 _packLoopList;
        /// <summary>
        /// Maps the instance ID of a pooled list item to its VipPackItem wrapper, so a recycled
        /// item reuses the wrapper instead of finding its child nodes again.
        /// </summary>
        private Dictionary<int, VipPackItem> _itemList = new Dictionary<int, VipPackItem>();
        /// <summary>
        /// Last snapped list index that LateUpdate handled; it is reset to -1000 so that it differs
        /// from the list's snap index and the current pack is picked again.
        /// </summary>
        private int _curSnapNearestItemIndex = -1000;
        private MiniLoading _miniLoading;
        private Coroutine _chipsNumCoroutine;
        /// <summary>
        /// The first successful load jumps the list to index 0; later loads only refresh the shown
        /// items and keep the scroll position.
        /// </summary>
        private bool _isFirstOpen = true;
        /// <summary>
        /// Default width, replaced in OnStart by the list's measured width; it sets both the item
        /// width and the distance at which items shrink to their minimum.
        /// </summary>
        private float _listWidth = 1056f;

        private VipLuckyPkgData _currentPackData;
        /// <summary>
        /// True until a list request succeeds, so the first open and any open after a failure or
        /// UpdateData force a fresh request.
        /// </summary>
        private bool _needForceReq = true;

        public VipGiftPanel(GameObject go, Transform parent) : base(go, parent)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            var info = transform.Find("info");

            _buyBtn = info.Find("buyBtn").GetComponent<Button>();
            _giftPrice = info.Find("buyBtn/Text").GetComponent<Text>();
            _nextBtn = info.Find("nextBtn").GetComponent<Button>();
            _previousBtn = info.Find("previousBtn").GetComponent<Button>();
            _packLoopList = transform.Find("packList").GetComponent<LoopListView2>();
            // A count of -1 gives an unbounded list, and OnGetPackItemByIndex wraps its indices,
            // so the carousel loops in both directions.
            _packLoopList.InitListView(-1, OnGetPackItemByIndex);

            _buyBtn.onClick.AddListener(OnClickBuyBtn);
            _nextBtn.onClick.AddListener(OnClickNextBtn);
            _previousBtn.onClick.AddListener(OnClickPreviousBtn);

            var miniLoadingTr = info.Find("MiniLoading");
            _miniLoading = new MiniLoading(miniLoadingTr);

            _listWidth = _packLoopList.GetComponent<RectTransform>().rect.width;
        }

        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            DummyWorld.EventCenter.AddListener("LobbyEventNames.EvtOnPayDeliverd", OnPayDeliverd);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            DummyWorld.EventCenter.RemoveListener("LobbyEventNames.EvtOnPayDeliverd", OnPayDeliverd);
        }

        protected override void OnShow()
        {
            base.OnShow();
            // The buy button and arrows stay hidden until data arrives; LateUpdate turns the buy
            // button back on once a pack is selected.
            _buyBtn.gameObject.SetActive(false);
            _nextBtn.gameObject.SetActive(false);
            _previousBtn.gameObject.SetActive(false);
            _curSnapNearestItemIndex = -1000;
            ShowMiniLoad();
            // On failure the flag is set again so that the next show refetches instead of using
            // what may be stale data.
            VipInfo.VipLuckyPkgList(_needForceReq, ShowPackList, () => 
            {
                _needForceReq = true;
                StopMiniLoad();
            });
        }

        private void OnPayDeliverd(object data)
        {
            // Deliveries that arrive while the panel is closed are ignored, because the next
            // OnShow loads the list anyway.
            if (IsOpened == false)
            {
                return;
            }
            // Always forces a reload so the status of a bought pack is updated, then resets the
            // sentinel so LateUpdate re-reads the current pack.
            VipInfo.VipLuckyPkgList(true, () => 
            {
                _curSnapNearestItemIndex = -1000;
                ShowPackList();
            }, null);
        }

        private void ShowPackList()
        {
            _needForceReq = false;
            StopMiniLoad();
            var list = VipInfo.GetVipPkgList();
            // With zero or one pack the list is given a finite count, so it neither loops nor
            // shows arrows, and the method returns before the arrows are enabled.
            if (list.Count <= 1)
            {
                _packLoopList.SetListItemCount(list.Count, false);
                return;
            }
            if (_isFirstOpen)
            {
                _packLoopList.MovePanelToItemIndex(0, 0);
                _isFirstOpen = false;
            }
            else
            {
                _packLoopList.RefreshAllShownItem();

            }
            _nextBtn.gameObject.SetActive(true);
            _previousBtn.gameObject.SetActive(true);
        }

        private void ShowCurrentPackInfo()
        {
            _buyBtn.gameObject.SetActive(true);
            _giftPrice.text = DummyWorld.Utils.FormatTHB(_currentPackData.price)+ _currentPackData.currency;
        }

        public void LateUpdate()
        {
            // Refreshes each shown item's distance to the snap centre before the scaling below
            // reads it.
            _packLoopList.UpdateAllShownItemSnapData();
            var count = _packLoopList.ShownItemCount;
            for (int i = 0; i < count; i++)
            {
                var item2 = _packLoopList.GetShownItemByIndex(i);
                // The same instance ID key that OnGetPackItemByIndex stored, so only items that
                // already have a wrapper are scaled.
                var index = item2.GetInstanceID();
                if (_itemList.ContainsKey(index))
                {
                    var item = _itemList[index];
                    // With width 1056, a distance of 105.6 gives 0.9 and a distance of 528 gives
                    // 0.5; anything past about 581 is clamped up to 0.45.
                    float scale = 1.0f - Mathf.Abs(item2.DistanceWithViewPortSnapCenter) / _listWidth;
                    scale = Mathf.Clamp(scale, 0.45f, 1.0f);
                    // Alpha follows the scale but never drops below 0.8, so a scale of 0.5 still
                    // draws at 0.8 alpha.
                    item.content.GetComponent<CanvasGroup>().alpha = Mathf.Clamp(scale, 0.8f, 1.0f);
                    item.content.localScale = new Vector3(scale, scale, 1.0f);
                }
            }
            // Pack info and the price label are refreshed only when the snapped item changes, not
            // on every call.
            var _curIndex = _packLoopList.CurSnapNearestItemIndex;
            if (_curIndex == _curSnapNearestItemIndex)
            {
                return;
            }
            var tempList = VipInfo.GetVipPkgList();
            var listCount = tempList.Count;
            if (listCount <= 0)
            {
                return;
            }
            // Folds the unbounded snap index onto the pack list the same way OnGetPackItemByIndex
            // does.
            if (_curIndex < 0)
            {
                _curIndex = listCount - 1 + ((_curIndex + 1) % listCount);
            }
            else
            {
                _curIndex = _curIndex % listCount;
            }
            _currentPackData = tempList[_curIndex];
            // Stores the raw, unwrapped index so the comparison above matches the list's own
            // value.
            _curSnapNearestItemIndex = _packLoopList.CurSnapNearestItemIndex;
            ShowCurrentPackInfo();
        }

        private LoopListViewItem2 OnGetPackItemByIndex(LoopListView2 listView, int index)
        {
            var tempList = VipInfo.GetVipPkgList();
            if (tempList == null || tempList.Count == 0)
            {
                return null;
            }
            // A single pack is never drawn at negative positions, which keeps the finite one-item
            // list from repeating.
            if (tempList.Count <= 1 && index < 0)
            {
                return null;
            }
            int itemCount = tempList.Count;
            if (index >= 0)
            {
                index = index % itemCount;
            }
            else
            {
                // With 3 packs, -1 maps to 2, -2 to 1, -3 to 0 and -4 to 2 again, while 4 maps to
                // 1 through the modulo above.
                index = itemCount - 1 + ((index + 1) % itemCount);
            }
            LoopListViewItem2 item = listView.NewListViewItem("Item");
            VipPackItem vipPackItem = null;
            var itemID = item.GetInstanceID();
            // Each item is made one viewport wide, so exactly one pack sits at the snap centre.
            item.GetComponent<RectTransform>().sizeDelta = new Vector2(_listWidth, 605);
            if (_itemList.ContainsKey(itemID))
            {
                vipPackItem = _itemList[itemID];
            }
            else
            {
                vipPackItem = new VipPackItem(item.transform);
                _itemList.Add(itemID, vipPackItem);
            }
            vipPackItem.Show(tempList[index]);
            return item;
        }

        /// <summary>
        /// Caches the Text and node references of one pooled list item and fills them from a
        /// VipLuckyPkgData.
        /// </summary>
        class VipPackItem
        {
            public Transform transform;
            public Transform content;
            private Text _chipsValue;
            private Text _worthText;
            private Text _starValue;

            private Text _crystalValue;
            private Text _vipLevel;
            private GameObject _crystalNode;
            private GameObject _luckStarNode;
            private GameObject _lock;

            private VipLuckyPkgData _data;

            public VipPackItem(Transform tr)
            {
                transform = tr;
                content = transform.Find("content");
                _chipsValue = content.Find("chips").GetComponent<Text>();
                _worthText = content.Find("worth").GetComponent<Text>();
                _starValue = content.Find("star/value").GetComponent<Text>();
                _crystalValue = content.Find("crystal/value").GetComponent<Text>();
                _vipLevel = content.Find("vipLevel").GetComponent<Text>();
                _lock = content.Find("isLock").gameObject;
                _crystalNode = content.Find("crystal").gameObject;
                _luckStarNode = content.Find("star").gameObject;
            }

            public void Show(VipLuckyPkgData data)
            {
                _data = data;
                _worthText.text = DummyWorld.Language.GetText("Vip.giftWorth", _data.worth.FormatBigInt());
                var rewardData = _data.GetRewardDatas();
                _starValue.text = "x"+ rewardData.LuckyStar;
                _crystalValue.text = "x"+ rewardData.Crystal;
                _vipLevel.text = DummyWorld.Language.GetText("Vip.giftUnLockLevel", _data.level);
                // Status 0 shows the lock overlay, the same status that OnClickBuyBtn treats as
                // locked.
                _lock.SetActive(_data.status == 0);
                _chipsValue.text = rewardData.Chips.FormatThousands();
                // The crystal and lucky star rows are hidden when the pack gives none of them.
                _crystalNode.SetActive(rewardData.Crystal > 0);
                _luckStarNode.SetActive(rewardData.LuckyStar > 0);

            }
        }

        private void OnClickBuyBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // A locked pack scrolls the carousel to the index that GetUnLockPackIndex returns;
            // when that is -1, it shows a dialog whose confirm opens the VIP privilege tab.
            if (_currentPackData.status == 0)
            {
                int index = VipInfo.GetUnLockPackIndex();
                if (index > -1)
                {
                    _packLoopList.MovePanelToItemIndex(index, 0);
                }
                else
                {
                    UIDialogNormal.Show(DummyWorld.Language.GetText("Vip.giftLock", true), () =>
                    {
                        UISingletonWindow<UIVip>.Instance.Open(VipFuncType.privilege);
                    });
                }
                return;
            }
            // The first payment option is reported before the selection window opens, and that
            // window receives the whole payment list.
            if (_currentPackData.paymentList != null && _currentPackData.paymentList.Count > 0)
            {
                var payItem = _currentPackData.paymentList[0];
                CommonFuncInfo.PayPreClick(0, payItem.id);
            }
            var data = new UIPaymentSelectData();
            data.payments = _currentPackData.paymentList;
            data.goodsName = _currentPackData.name;
            data.paymentType = MolCashcardPaymentType.shopGiftPkg;
            data.isNeedUpLoadCilck = true;
            UISingletonWindow<UIPaymentSelect>.Instance.Open(data);
        }

        private void OnClickNextBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // The target may be past the end or below zero; the looping list and the index
            // wrapping take care of it.
            int index = _packLoopList.CurSnapNearestItemIndex+1;
            _packLoopList.SetSnapTargetItemIndex(index);
        }
        private void OnClickPreviousBtn()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            int index = _packLoopList.CurSnapNearestItemIndex-1;
            _packLoopList.SetSnapTargetItemIndex(index);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Cleared so that a request callback arriving after destruction makes ShowMiniLoad and
            // StopMiniLoad do nothing.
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
            // Marks the data as stale, so the next OnShow forces a request rather than using the
            // cached list.
            _needForceReq = true;
        }
    }

}
