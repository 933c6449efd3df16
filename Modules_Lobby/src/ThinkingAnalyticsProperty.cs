namespace Modules_Lobby
{
    /// <summary>
    /// Property keys sent with analytics events. The strings are the wire names; the constant names
    /// alone do not fix what goes into them, e.g. TrackClickProduct puts the scene under Channel.
    /// </summary>
    public class ThinkingAnalyticsProperty
    {
        /// <summary>
        /// 事件名
        /// </summary>
        public const string EventName = "event_name";

        /// <summary>
        /// 设备号
        /// </summary>
        public const string DeviceId = "device_id";

        /// <summary>
        /// Adjust Id
        /// </summary>
        public const string AdjustId = "adjust_id";

        /// <summary>
        /// 应用包名
        /// </summary>
        public const string BundleId = "bundle_id";

        /// <summary>
        /// 当前场景名称（如将界面确定layoutname，客户端弹出时上传该字段）
        /// </summary>
        public const string Scene = "scene";

        /// <summary>
        /// 弹出业务页面的名字
        /// </summary>
        public const string PageName = "page_name";

        /// <summary>
        /// 产品标识
        /// </summary>
        public const string ProductId = "product_id";

        /// <summary>
        /// 内购类型
        /// </summary>
        public const string ShopType = "shop_type";

        /// <summary>
        /// 等核弹商城触发的渠道标识
        /// </summary>
        public const string Origin = "origin";

        /// <summary>
        /// 商品购买渠道（如xxx商城）
        /// </summary>
        public const string Channel = "channel";

        /// <summary>
        /// 下单时的货币标识
        /// </summary>
        public const string Currency = "currency_code";

        /// <summary>
        /// 商品原价
        /// </summary>
        public const string Price = "price";

        /// <summary>
        /// 下单状态
        /// </summary>
        public const string InitiateOrderState = "initiate_order_status";

        /// <summary>
        /// 下单报错信息
        /// </summary>
        public const string ErrorMsg = "order_error_message";

        /// <summary>
        /// 下单时的订单id
        /// </summary>
        public const string OrderId = "order_id";

        /// <summary>
        /// 客户端商品id
        /// </summary>
        public const string ItemId = "item_id";

        /// <summary>
        /// 支付方式ID
        /// </summary>
        public const string PaymentMethod = "payment_method";

        /// <summary>
        /// 支付金额
        /// </summary>
        public const string PaymentAmount = "payment_amount";

        /// <summary>
        /// 是否为首次充值
        /// </summary>
        public const string IsFirstRecharge = "whether_to_recharge_for_the_first_time";

        /// <summary>
        /// 回调状态 (无字段：0  成功：1   失败:2）
        /// </summary>
        public const string CallbackStatusReceived = "callback_status_received";
    }
}
