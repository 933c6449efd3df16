/*
 * Holds the lobby's third-party payment types. PaymentChannelBtn wraps one channel toggle in a
 * list, and the other classes hold plain data or string constants. BindData must run before the
 * button is used: it reads the toggle, icon and discount badge from children of the wrapped
 * transform and joins the toggle to the shared ToggleGroup. Changes to the selection reach the
 * caller as the channel name. PaymentGoodsItemData parses its reward string into RewardDatas on
 * the first request and caches the result.
 */
using System.Collections.Generic;
using ValleZo;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    public class PaymentChannelBtn
    {
        Toggle          _channelToggle;
        Image           _channelIcon;
        Transform       _discountNode;
        Text            _discountLabel;
        ObjectCache     _assetCache;
        PaymentChannelData _data;
        System.Action<string>    _changedCallback;
        const string            AlastName = "Lobby_Payment_Channel";
        const string            SpriteName = "payment_channel_";

        /// <summary>
        /// Cleared by OnSelectChannel so that a selection made in code plays no click sound; the
        /// change handler sets it back to true.
        /// </summary>
        private bool _isPlayAudio = true;

        private Transform _itemTransform;
        /// <summary>
        /// Exposes the wrapped transform and its GameObject under component-style names. gameObject
        /// throws if no transform was given.
        /// </summary>
        public Transform transform
        {
            get { return _itemTransform; }
            set { _itemTransform = value; }
        }
        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }

        public PaymentChannelBtn( Transform t )
        {
            _itemTransform = t;
        }

        public void BindData( PaymentChannelData agr , System.Action<string> callback, ToggleGroup toggleGroup)
        {
            _assetCache = transform.GetComponent<ObjectCache>();
            _channelToggle = transform.GetComponent<Toggle>();
            _channelIcon = transform.Find("channel_icon").GetComponent<Image>();
            _discountNode = transform.Find("discount_bg");
            _discountLabel = _discountNode.Find("discount_label").GetComponent<Text>();
            _data = agr;
            _changedCallback = callback;
            _channelToggle.group = toggleGroup;
            // The badge shows only for a positive discount, but the label text is set anyway. For
            // example, a discount of 10 gives "+10%".
            _discountNode.gameObject.SetActive(_data.discount > 0);
            _discountLabel.text = "+" + _data.discount + "%";
            _channelToggle.onValueChanged.AddListener(OnCahannelToggleChanged);

            // The sprite name is the prefix plus the channel name. For example, channel "bay"
            // looks up "payment_channel_bay" in the Lobby_Payment_Channel atlas.
            _channelIcon.sprite = _assetCache.GetAltasSprite(AlastName,SpriteName + agr.name);
            _channelIcon.SetNativeSize();
        }

        /// <summary>
        /// Runs when the toggle turns on and when it turns off, so inside a group the caller hears
        /// from both the channel that was left and the one that was picked. The sound plays only
        /// for turning on, and only when the flag is set.
        /// </summary>
        void OnCahannelToggleChanged(bool isOn)
        {
            if(isOn && this._isPlayAudio == true)
            {
                HotFixAudioPlayer.Play("CommonAudios/tab_btn_click.ogg");
            }
            this._isPlayAudio = true;
            // The name is passed whether isOn is true or false; the receiver must read the toggle
            // state itself if it needs it.
            _changedCallback?.Invoke(_data.name);
        }

        /// <summary>
        /// Selects this channel without the click sound. If the toggle is already on, Unity raises
        /// no change event, so the flag stays false until the next change resets it.
        /// </summary>
        public void OnSelectChannel()
        {
            this._isPlayAudio = false;
            _channelToggle.isOn = true;
        }
    }

    /// <summary>
    /// 第三方支付渠道数据
    /// </summary>
    public class PaymentChannelData
    {
        public string name;
        public int sort; // 排序
        public int discount; // 折扣
    }

    /// <summary>
    /// 购买物品渠道
    /// </summary>
    public class PaymentItemOrigin
    {
        public const string ShopChips     = "shopChips";
        public const string ShopGem       = "shopGem";
        public const string ShopGiftPkg   = "shopGiftPkg";
        public const string ShopBankrupt  = "shopBankrupt";
    }

    /// <summary>
    /// 第三方支付渠道商品数据
    /// </summary>
    public class PaymentChannelGoodsInfo
    {
        public string channel;       // 支付渠道
        public List<PaymentGoodsItemData> itemList; // 物品列表
    }

    /// <summary>
    /// 第三方支付渠道商品数据
    /// </summary>
    public class PaymentGoodsItemData
    {
        public string name;          // 物品名
        public string paymentId;     // 物品支付 ID
        public string goodsId;       // 物品 ID
        public int displayPrice;     // 物品展示价格
        public int price;            // 物品真实价格
        public int discount;         // 折扣百分比
        public string currency;      // 货币符号说明 GPB TW 
        public string productId;     // 商品 ID
        public int moreAmount;       // 物品购买更多的数量
        public string tag;           // 物品标签
        public string reward;        // 物品奖励
        public int updateVersion;    // 物品更新对应的版本号
        public string icon;

        // 支付物品的奖励接口
        private RewardDatas rewards;

        /// <summary>
        /// Parses reward into RewardDatas on the first call and returns that same instance
        /// afterwards, so later changes to reward are not reflected.
        /// </summary>
        public RewardDatas GetRewardDatas()
        {
            if (rewards == null)
            {
                rewards = new RewardDatas(reward);
            }
            return rewards;
        }
    }

    /// <summary>
    /// 支付历史订单数据
    /// </summary>
    public class PaymentHistoryOrderData
    {
        public string type;                              // 支付类型
        public string name;                              // 物品名
        public string icon;
        public int amount;                               // 购买数量
        public long time;                                // 订购时间
        public int deilverStatus;                          // 订单状态 DeliverType 1.等待发货 2.发货成功 3.发货失败
    }

    public class PaymentChannelType
    {
        /// <summary>
        /// Google Play
        /// </summary>
        public const string GooglePlay = "GooglePlay";
        /// <summary>
        /// TRUEMONEY
        /// </summary>
        public const string Truemoney = "truemoney";
        /// <summary>
        /// 12call
        /// </summary>
        public const string Mol12Call = "12call";
        /// <summary>
        /// psms
        /// </summary>
        public const string Psms = "psms";
        /// <summary>
        /// truewallet
        /// </summary>
        public const string Truewallet = "truewallet";

        /// <summary>
        /// 银行充值 bank
        /// </summary>
        public const string Bay  = "bay";
        /// <summary>
        /// These follow Bay under its bank comment; Apple, at the end, sits in the same list.
        /// </summary>
        public const string Bbl  = "bbl";
        public const string Ktb  = "ktb";
        public const string Scb  = "scb";
        public const string Kbank  = "kbank";
        public const string Apple = "apple";
    }
}
