/*
 * Collects the string keys used for saved preferences: login type, cached ids and access tokens
 * for the sign-in providers, daily flags, game and config caches, the last VIP level and red-dot
 * state. Each value equals its constant name, except PropConfigPath and PropConfigCache, whose
 * values start with a lower-case p. Changing any value leaves data saved under the old text
 * unreachable.
 */
namespace Modules_Lobby
{
    /// <summary>
    /// 使用Prefs存储的Key统一放这里
    /// </summary>
    public class PrefsKeys
    {
        /// <summary>
        /// 自动登录类型
        /// </summary>
        public const string AutoLoginType = "AutoLoginType";
        /// <summary>
        /// FbId缓存
        /// </summary>
        public const string FbIdCache = "FbIdCache";
        /// <summary>
        /// lineId缓存
        /// </summary>
        public const string LineIdCache = "LineIdCache";
        /// <summary>
        /// GoogleId缓存
        /// </summary>
        public const string GoogleIdCache = "GoogleIdCache";
        /// <summary>
        /// AppleId缓存
        /// </summary>
        public const string AppleIdCache = "AppleIdCache";
        /// <summary>
        /// facebookToken缓存
        /// </summary>
        public const string FbAccessTokenCache = "FbAccessTokenCache";
        /// <summary>
        /// lineToken缓存
        /// </summary>
        public const string LineAccessTokenCache = "LineAccessTokenCache";
        /// <summary>
        /// googletoken缓存
        /// </summary>
        public const string GoogleAccessTokenCache = "GoogleAccessTokenCache";
        /// <summary>
        /// appletoken缓存
        /// </summary>
        public const string AppleAccessTokenCache = "AppleAccessTokenCache";

        /// <summary>
        /// These values equal their constant names, so renaming a constant is harmless, but editing
        /// the string orphans what was stored under it.
        /// </summary>
        public const string IsOpenFirstChargeToday = "IsOpenFirstChargeToday";
        public const string IsOpenFlashSaleToday = "IsOpenFlashSaleToday";
        public const string TodayLoginTimes = "TodayLoginTimes";
        public const string DonotShowAutoPlayEndSoonTipsToday = "DonotShowAutoPlayEndSoonTipsToday";
        public const string LastPlayGame = "LastPlayGame";

        //玩法New标记相关
        public const string IsFirstOpenRoomSlot = "IsFirstOpenRoomSlot";

        //大厅玩法配置信息缓存
        public const string PropConfigPath = "propConfigPath";
        /// <summary>
        /// The stored key is "propConfigCache" with a lower-case p, unlike the constant name, so
        /// look for that text when inspecting saved data.
        /// </summary>
        public const string PropConfigCache = "propConfigCache";

        //斗地主推拉霸缓存
        public const string WildDragonSymbolList = "WildDragonSymbolList";
        public const string IsFirstPlayWildDragonSlot = "IsFirstPlayWildDragonSlot";
        /// <summary>
        /// Separate from IsFirstPlayWildDragonSlot, so the first-ever flag and the today flag are
        /// stored and cleared independently.
        /// </summary>
        public const string IsTodayFirstPlayWildDragonSlot = "IsTodayFirstPlayWildDragonSlot";

        /// <summary>
        /// 丛林推拉霸缓存---关于jackpot用到哪些图片
        /// </summary>
        public const string JungleSlotSymbolList = "JungleSlotSymbolList";
        /// <summary>
        /// 是否第一次玩丛林推拉霸
        /// </summary>
        public const string IsFirstPlayJungleSlot = "IsFirstPlayJungleSlot";
        public const string IsTodayFirstPlayJungleSlot = "IsTodayFirstPlayJungleSlot";

        public const string IsTodayShowEnterHighRoomTips = "IsTodayShowEnterHighRoomTips";

        public const string LastTimeVipLevel = "LastTimeVipLevel";

        public const string PromoterCenterRedDot = "PromoterCenterRedDot";
    }
}
