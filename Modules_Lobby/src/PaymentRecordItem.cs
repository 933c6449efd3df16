/*
 * Binds one purchase history row to a PaymentHistoryOrderData, caching its icon and three labels
 * in the constructor and filling them in UpdateSetDataToItem.
 */
using UnityEngine;
using DummyWorld;
using UnityEngine.UI;
using System;

namespace Modules_Lobby {
    public class PaymentRecordItem {

        private Image _goodsImage;
        private Text _goodsValueLabel;
        private Text _buyDateLabel;
        private Text _buyTimeLabel;

        private PaymentHistoryOrderData _data;

        private Transform _itemTransform;
        public Transform transform {
            get { return _itemTransform; }
            set { _itemTransform = value; }
        }
        public GameObject gameObject {
            get { return transform.gameObject; }
        }

        /// <summary>
        /// Scale applied to the icon after SetNativeSize, so it shows at 70% of the sprite's own
        /// size.
        /// </summary>
        private float _goodsImageScale = 0.7f;

        public PaymentRecordItem( Transform t ) {
            _itemTransform = t;

            _goodsImage = transform.Find("goods_icon").GetComponent<Image>();
            _goodsValueLabel = transform.Find("goods_value_label").GetComponent<Text>();
            _buyDateLabel = transform.Find("buy_date_label").GetComponent<Text>();
            _buyTimeLabel = transform.Find("buy_time_label").GetComponent<Text>();
        }

        public void UpdateSetDataToItem( System.Object data, int index ) {
            _data = (PaymentHistoryOrderData)data;

            // An order with a name shows that name; otherwise its amount is shown with thousands
            // separators.
            _goodsValueLabel.text = string.IsNullOrEmpty(_data.name) ? Utils.FormatThousands(_data.amount.ToString()) : _data.name;
            // Date and time labels are both formatted from the same order timestamp.
            _buyDateLabel.text = DateTimeUtils.ConvertTimestampToStrWithYMDHM(_data.time);
            _buyTimeLabel.text = DateTimeUtils.ConvertTimestampToStrWithHMS(_data.time);

            if (!string.IsNullOrEmpty(_data.icon)) {
                // The icon loads asynchronously; the null check skips the update when the image is
                // gone, and the scale is set after native size.
                LoadImageCache.LoadImage(_data.icon, (s, url) => {
                    if (_goodsImage == null)
                        return;
                    _goodsImage.sprite = s;
                    _goodsImage.SetNativeSize();
                    _goodsImage.transform.localScale = new Vector3(_goodsImageScale, _goodsImageScale, _goodsImageScale);
                },null);
            }
        }
    }
}
