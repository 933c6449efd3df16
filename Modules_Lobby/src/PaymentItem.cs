/*
 * Binds one shop goods row to a PaymentGoodsItemData. The constructor caches the row's child
 * widgets by fixed paths and wires the buy button, and UpdateSetDataToItem fills them from
 * whatever item the row is given. The row shows the rewarded amount, the amount before bonus with
 * a line sized to its text, the bonus, a discount badge, hot or new markers, and both the current
 * and display price. Clicking buy passes the data to PaymentInfo.Buy with the channel and goods
 * type read from UIPayment at click time.
 */
using UnityEngine;
using DummyWorld;
using UnityEngine.UI;
using System;
using LitJson;

namespace Modules_Lobby {
    public class PaymentItem {

        private GameObject _buleBg;
        private GameObject _redBg;

        private Text _goodsValueLabel;

        private Text _discardGoodsValueLabel;
        private RectTransform _discardGoodsValueLabelRect;
        private RectTransform _discardGoodsValueLine;

        private Text _sendGoodsValueLabel;
        private RectTransform _sendGoodsValueLabelRect;

        private GameObject _hotIcon;
        private GameObject _newIcon;

        private GameObject _discountNode;
        private Text _discountLabel;

        private Image _paymentIconImage;

        private Button _paymentBuyBtn;
        private Text _paymentGoodsProceLabel;
        private Text _discardPriceLabel;
        private RectTransform _discardPriceLine;

        private PaymentGoodsItemData _data;

        private Transform _itemTransform;
        /// <summary>
        /// The setter replaces only the reference; the widgets found in the constructor stay bound
        /// to the original transform.
        /// </summary>
        public Transform transform {
            get { return _itemTransform; }
            set { _itemTransform = value; }
        }
        public GameObject gameObject {
            get { return transform.gameObject; }
        }

        /// <summary>
        /// Every child path must exist, since a missing one leaves Find returning null and the
        /// following gameObject or GetComponent access throws.
        /// </summary>
        public PaymentItem( Transform t ) {
            _itemTransform = t;

            _buleBg = transform.Find("bule_bg").gameObject;
            _redBg = transform.Find("red_bg").gameObject;

            _goodsValueLabel = transform.Find("goods_value_node/goods_value_label").GetComponent<Text>();
            _discardGoodsValueLabel = transform.Find("goods_value_node/discard_goods_value_label").GetComponent<Text>();
            _discardGoodsValueLabelRect = _discardGoodsValueLabel.GetComponent<RectTransform>();
            _discardGoodsValueLine = transform.Find("goods_value_node/discard_goods_value_label/line").GetComponent<RectTransform>();

            _sendGoodsValueLabel = transform.Find("send_goods_value_label").GetComponent<Text>();
            _sendGoodsValueLabelRect = _sendGoodsValueLabel.GetComponent<RectTransform>();
            _hotIcon = transform.Find("hot_icon").gameObject;
            _newIcon = transform.Find("new_icon").gameObject;

            _discountNode = transform.Find("discount_anim").gameObject;
            _discountLabel = _discountNode.transform.Find("discount_label").GetComponent<Text>();

            _paymentIconImage = transform.Find("payment_icon").GetComponent<Image>();

            _paymentBuyBtn = transform.Find("payment_buy_btn").GetComponent<Button>();
            _paymentGoodsProceLabel = transform.transform.Find("goods_price_node/price_label").GetComponent<Text>();
            _discardPriceLabel = transform.Find("goods_price_node/discard_price_label").GetComponent<Text>();
            _discardPriceLine = transform.Find("goods_price_node/discard_price_label/line").GetComponent<RectTransform>();

            // Listeners are cleared first so a click runs exactly one OnBuyClick.
            _paymentBuyBtn.onClick.RemoveAllListeners();
            _paymentBuyBtn.onClick.AddListener(OnBuyClick);
        }

        public void UpdateSetDataToItem( System.Object data, int index ) {
            // The cast throws InvalidCastException if the row is given anything other than a
            // PaymentGoodsItemData.
            _data = (PaymentGoodsItemData)data;

            _discardPriceLabel.text = Utils.FormatTHB(_data.displayPrice) + _data.currency;
            // The display price is shown only when it differs from the actual price.
            _discardPriceLabel.gameObject.SetActive( _data.displayPrice != _data.price);

            var rewardDatas = _data.GetRewardDatas();
            long infoGoodsValue = 0;
            // The value shown is the count of the last reward with a positive count, or 0 if there
            // is none.
            foreach (var item in rewardDatas.rewardList) {
                infoGoodsValue = item.count > 0 ? item.count : infoGoodsValue;
            }
            _goodsValueLabel.text = infoGoodsValue.FormatThousands();

            _discardGoodsValueLabel.gameObject.SetActive(_data.discount > 0);
            // The base amount is the value divided by one plus the discount fraction: 1250 with
            // discount 25 gives 1250 / 1.25 = 1000, leaving a bonus of 250.
            var discardGoodsValue = (long)Math.Floor(infoGoodsValue / (double)(_data.discount / 100.0 + 1));
            _discardGoodsValueLabel.text = discardGoodsValue.ToString();
            // The label is made 60 wider than its text, and its line is as wide as the text and 5
            // high.
            _discardGoodsValueLabelRect.sizeDelta = new Vector2(_discardGoodsValueLabel.preferredWidth + 60, _discardGoodsValueLabel.preferredHeight);
            _discardGoodsValueLine.sizeDelta = new Vector2(_discardGoodsValueLabel.preferredWidth, 5);

            // The bonus label shows only when there is a gain; with discount 0 the divisor is 1,
            // the base equals the value and it stays hidden.
            _sendGoodsValueLabel.gameObject.SetActive(infoGoodsValue > discardGoodsValue);
            _sendGoodsValueLabel.text = (infoGoodsValue - discardGoodsValue).ToString();
            _sendGoodsValueLabelRect.sizeDelta = new Vector2(_discardGoodsValueLabel.preferredWidth, _discardGoodsValueLabel.preferredHeight);

            _discountNode.SetActive(_data.discount > 0);
            _discountLabel.text = _data.discount + "%";
            // Tag "hot" or "new" shows its icon and the blue background; an empty tag shows the
            // red background; any other tag shows neither background.
            _hotIcon.SetActive(!string.IsNullOrEmpty(_data.tag) && _data.tag == "hot");
            _newIcon.SetActive(!string.IsNullOrEmpty(_data.tag) && _data.tag == "new");
            _buleBg.SetActive((!string.IsNullOrEmpty(_data.tag) && _data.tag == "hot") || (!string.IsNullOrEmpty(_data.tag) &&  _data.tag == "new"));
            _redBg.SetActive(string.IsNullOrEmpty(_data.tag));

            _paymentGoodsProceLabel.text = Utils.FormatTHB(_data.price) + _data.currency;
            _discardPriceLabel.text = Utils.FormatTHB(_data.displayPrice) + _data.currency;
            // The line over the display price is 20 wider than its text and 2 high.
            _discardPriceLine.sizeDelta = new Vector2(_discardPriceLabel.preferredWidth + 20, 2);

            if (!string.IsNullOrEmpty(_data.icon)) {
                // The icon loads asynchronously, so the callback checks that the image still
                // exists before assigning the sprite.
                LoadImageCache.LoadImage(_data.icon, (s, url) => {
                    if (_paymentIconImage == null)
                        return;
                    _paymentIconImage.sprite = s;
                    _paymentIconImage.SetNativeSize();
                },null);
            }
        }

        private void OnBuyClick() {

            CDebug.Log("[PaymentItem OnBuyClick] UIPayment.Instance.CurChannelType = {0}  paymentID = {1} goodsId = {2}", UIPayment.Instance.CurChannelType, _data.paymentId, _data.goodsId);
            // Channel and goods type come from UIPayment at click time, not from the data bound to
            // this row.
            Singleton<PaymentInfo>.Instance.Buy(UIPayment.Instance.CurChannelType, _data, UIPayment.Instance.CurPaymentGoodsType);
            
            // The analytics click is recorded after Buy has been dispatched, whatever flow Buy
            // took.
            ThinkingAnalyticsSDK.TrackClickProduct(UIPayment.Instance.enterType,_data.paymentId,UIPayment.Instance.CurChannelType,_data.price);
        }
    }
}
