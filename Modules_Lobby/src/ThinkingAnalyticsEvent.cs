namespace Modules_Lobby
{
    /// <summary>
    /// Event names sent to the analytics service; the values must match the names configured there.
    /// </summary>
    public class ThinkingAnalyticsEvent
    {
        /// <summary>
        /// 新设备
        /// </summary>
        public const string NewDevice = "new_equipment";

        /// <summary>
        /// 点击商品
        /// </summary>
        public const string ClickProduct = "pull_up_the_purchase";

        /// <summary>
        /// 下单购买
        /// </summary>
        public const string OrderInit = "initiate_order";
    }
}
