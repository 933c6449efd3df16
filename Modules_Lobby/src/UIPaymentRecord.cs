/*
 * Shows the player's payment history in a full-screen window. When the show completes, it scrolls
 * to the top and requests the orders. The callback stores them, sizes the list and shows the empty
 * node when there are none, and the list view then builds each row through OnGetItemByIndex.
 */
using System.Collections.Generic;
using DummyWorld;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby {
    public class UIPaymentRecord : UISingletonWindow<UIPaymentRecord> {
        public override string Bundle {
            get { return "Modules_Lobby/PaymentModule/PaymentPrefab/UIPaymentRecord"; }
        }

        public override WinType WinType {
            get { return WinType.FullScreen; }
        }

        private Button _closeBtn;

        private LoopListView2 _recordScrollView;

        private ObjectCache _assetCache;

        private GameObject _emptyNode;

        private List<PaymentHistoryOrderData> _recordListData;

        private Sprite _removeUnselectSprite;
        private Sprite _removeSelectSprite;

        protected override void OnStart() {
            base.OnStart();

            _assetCache = transform.GetComponent<ObjectCache>();

            _closeBtn = transform.Find("close_btn").GetComponent<Button>();
            _recordScrollView = transform.Find("content/record_scroll_list").GetComponent<LoopListView2>();
            _emptyNode = transform.Find("content/emptyNode").gameObject;

            _removeUnselectSprite = _assetCache.GetSprite("payment_remove_unselect");
            _removeSelectSprite = _assetCache.GetSprite("payment_remove_select");

            _closeBtn.onClick.AddListener(() => { Close(); });
            _recordScrollView.InitListView(0, OnGetItemByIndex);
            // Hidden until a reply arrives, so the empty state is shown only after the request
            // returns.
            _emptyNode.SetActive(false);
        }

        protected override void OnShowComplete() {
            base.OnShowComplete();
            _recordScrollView.MovePanelToItemIndex(0, 0);
            // Until this reply arrives, rows from the previous opening's list stay in place.
            Singleton<PaymentInfo>.Instance.RequestPaymentHistoryOrderData(OnRequestPaymentHistoryOrderDataSucceCallback);
        }

        private void OnRequestPaymentHistoryOrderDataSucceCallback(List<PaymentHistoryOrderData> agr) {
            _recordListData = agr;
            // Passes false for the position reset and then moves to the first item explicitly.
            _recordScrollView.SetListItemCount(_recordListData.Count, false);
            _recordScrollView.MovePanelToItemIndex(0, 0);
            _emptyNode.SetActive(_recordListData.Count <= 0);
        }

        /// <summary>
        /// Returns null for an index outside the stored list and for a null entry. Otherwise it
        /// takes a PaymentRecordItem row from the view, wraps it and fills it with the order and
        /// its index. The list starts with zero items, so this runs only after a reply has stored
        /// _recordListData.
        /// </summary>
        private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index) {
            if(index < 0 || index >= _recordListData.Count) {
                return null;
            }

            PaymentHistoryOrderData itemData = _recordListData[index];
            if(itemData == null) {
                return null;
            }

            LoopListViewItem2 item = null;

            item = listView.NewListViewItem("PaymentRecordItem");
            PaymentRecordItem itemScript = new PaymentRecordItem(item.transform);
            if(item.IsInitHandlerCalled == false) {
                item.IsInitHandlerCalled = true;
            }

            itemScript.UpdateSetDataToItem(itemData, index);

            return item;
        }
    }
}
