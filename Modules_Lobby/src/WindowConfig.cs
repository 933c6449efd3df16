/*
 * Collects the resource path strings that name the lobby's windows and panels, plus one list built
 * from four of them. UIWelfareCenter's Bundle override returns its entry here, the pattern by
 * which a window names its asset path. The values are const, so C# compiles the literal into every
 * caller. A changed path reaches code in another assembly only after that assembly is rebuilt, and
 * renaming a constant breaks every reference to it.
 */
namespace Modules_Lobby
{
    using System.Collections.Generic;

    /// <summary>
    /// A non-static class holding only const and static members, so nothing in it needs an
    /// instance.
    /// </summary>
    public class WindowConfig
    {
        /// <summary>
        /// The two test paths are the only ones without the Modules_Lobby prefix, so they resolve
        /// under a different top-level folder from every other entry.
        /// </summary>
        public const string UITest1 = "Test/UITest1";
        public const string UITest2 = "Test/UITest2";

        /// <summary>
        /// Most paths follow Modules_Lobby/&lt;Name&gt;Module/&lt;Name&gt;Prefab/&lt;Window&gt;,
        /// and a new window normally copies that shape. The string has to match the asset's actual
        /// location, since nothing here checks it.
        /// </summary>
        public const string UILogin = "Modules_Lobby/LoginModule/LoginPrefab/UILogin";
        public const string UILockDialog = "Modules_Lobby/LoginModule/LoginPrefab/UILockDialog";
        public const string UILobby = "Modules_Lobby/LobbyModule/LobbyPrefab/UILobby";
        /// <summary>
        /// CommonUI windows sit directly in Modules_Lobby/CommonUI, with no Module or Prefab
        /// folder.
        /// </summary>
        public const string UISceneLoading = "Modules_Lobby/CommonUI/UISceneLoading";
        public const string UIGlobalClick = "Modules_Lobby/CommonUI/UIGlobalClick";
        public const string UINoviceGuide = "Modules_Lobby/NoviceGuideModule/NoviceGuidePrefab/UINoviceGuide";
        public const string UIActivityCenter = "Modules_Lobby/ActivityCenterModule/ActivityCenterPrefab/UIActivityCenter";
        public const string UIRoomSlot = "Modules_Lobby/RoomSlotModule/RoomSlotPrefab/UIRoomSlot";
        /// <summary>
        /// Here the constant names differ from the asset names: UIRoomSlotPot points at
        /// UIRoomSlotJackpot, and UIRoomSlotOddTable points at UIRoomSlotOddsTable. Search for the
        /// value, not the constant name, when looking for the prefab.
        /// </summary>
        public const string UIRoomSlotPot = "Modules_Lobby/RoomSlotModule/RoomSlotPrefab/UIRoomSlotJackpot";
        public const string UIRoomSlotOddTable = "Modules_Lobby/RoomSlotModule/RoomSlotPrefab/UIRoomSlotOddsTable";
        public const string UIRoomProfile = "Modules_Lobby/ProfileModule/ProfilePrefab/UIRoomProfile";
		public const string UIProfile = "Modules_Lobby/ProfileModule/ProfilePrefab/UIProfile";
        public const string UIProfileBindPhone = "Modules_Lobby/ProfileModule/ProfilePrefab/UIProfileBindPhone";

        /// <summary>
        /// The four payment windows share one folder, and only the last segment tells them apart.
        /// </summary>
        public const string UIPayment = "Modules_Lobby/PaymentModule/PaymentPrefab/UIPayment";
        public const string UIPaymentRecord = "Modules_Lobby/PaymentModule/PaymentPrefab/UIPaymentRecord";
        public const string UIPaymentCardInput = "Modules_Lobby/PaymentModule/PaymentPrefab/UIPaymentCardInput";
        public const string UIPaymentSelect = "Modules_Lobby/PaymentModule/PaymentPrefab/UIPaymentSelect";

        /// <summary>
        /// More CommonUI entries; UISceneLoading and UISceneSwitchAnim are also members of
        /// BlockBackBtnWin.
        /// </summary>
        public const string UIDialogNormal = "Modules_Lobby/CommonUI/UIDialogNormal";
        public const string UICenterTip = "Modules_Lobby/CommonUI/UICenterTip";
        public const string UITopTip = "Modules_Lobby/CommonUI/UITopTip";
        public const string UIBroadcastTip = "Modules_Lobby/CommonUI/UIBroadcastTip";
        public const string UIRoomBroadcastTip = "Modules_Lobby/CommonUI/UIRoomBroadcastTip";
        public const string UIFeedback = "Modules_Lobby/FeedbackModule/FeedbackPrefab/UIFeedback";
        public const string UIShowImage = "Modules_Lobby/CommonUI/UIShowImage";
        public const string UISceneSwitchAnim = "Modules_Lobby/CommonUI/UISceneSwitchAnim";
        public const string UILogWin = "Modules_Lobby/CommonUI/UILogWin";
        public const string UIChipsAnim = "Modules_Lobby/CommonUI/UIChipsAnim";

        /// <summary>
        /// Each of these modules pairs a UI-prefixed window with a Panel-named prefab in the same
        /// folder. The Panel constants drop the UI prefix, as ChargeLotteryPanel and
        /// RedeemCodePanel do further down.
        /// </summary>
        public const string UIFlashSale = "Modules_Lobby/FlashSaleModule/FlashSalePrefab/UIFlashSale";
        public const string FlashSalePanel = "Modules_Lobby/FlashSaleModule/FlashSalePrefab/FlashSalePanel";
        public const string UIWebview = "Modules_Lobby/CommonUI/UIWebview";
        public const string UIFirstCharge = "Modules_Lobby/FirstChargeModule/FirstChargePrefab/UIFirstCharge";
        public const string FirstChargePanel = "Modules_Lobby/FirstChargeModule/FirstChargePrefab/FirstChargePanel";
        public const string UIJoyPlayGiftPack = "Modules_Lobby/JoyPlayGiftPackModule/JoyPlayGiftPackPrefab/UIJoyPlayGiftPack";
        public const string JoyPlayGiftPackPanel = "Modules_Lobby/JoyPlayGiftPackModule/JoyPlayGiftPackPrefab/JoyPlayGiftPackPanel";

        /// <summary>
        /// GiftPackCenter and WelfareCenter keep their window one level shallower, with no Prefab
        /// folder.
        /// </summary>
        public const string UIGiftPackCenter = "Modules_Lobby/GiftPackCenterModule/UIGiftPackCenter";

        /// <summary>
        /// UIWelfareCenter returns this from Bundle. The novice-reward, sign-in and online-reward
        /// entries below share names with panel classes it builds, each in its own module folder.
        /// </summary>
        public const string UIWelfareCenter = "Modules_Lobby/WelfareCenterModule/UIWelfareCenter";
        public const string UINoviceReward = "Modules_Lobby/NoviceRewardModule/NoviceRewardPrefab/UINoviceReward";
        public const string UISignIn = "Modules_Lobby/SignInModule/SignInPrefab/UISignIn";
        public const string UIOnlineReward = "Modules_Lobby/OnlineRewardModule/OnlineRewardPrefab/UIOnlineReward";

        public const string UIBankrupt = "Modules_Lobby/BankruptModule/BankruptPrefab/UIBankrupt";

        public const string UIMail = "Modules_Lobby/MailModule/MailPrefab/UIMail";
        public const string UIMailContent = "Modules_Lobby/MailModule/MailPrefab/UIMailContent";

        public const string UIDonate = "Modules_Lobby/DonateModule/DonatePrefab/UIDonate";
        public const string UIDonateDetail = "Modules_Lobby/DonateModule/DonatePrefab/UIDonateDetail";
        public const string UIDonateSetting = "Modules_Lobby/DonateModule/DonatePrefab/UIDonateSetting";
        public const string UIDonateSend = "Modules_Lobby/DonateModule/DonatePrefab/UIDonateSend";
        public const string UIDonateRule = "Modules_Lobby/DonateModule/DonatePrefab/UIDonateRule";

        public const string UIGlobalChat = "Modules_Lobby/ChatModule/ChatPrefab/UIGlobalChat";
        public const string UISetting = "Modules_Lobby/SettingModule/SettingPrefab/UISetting";
        /// <summary>
        /// The constant name ends in Dialig while the path ends in Dialog. Code must use the
        /// constant name, and asset searches must use the path.
        /// </summary>
        public const string UITrumpetInputDialig = "Modules_Lobby/ChatModule/ChatPrefab/UITrumpetInputDialog";
        public const string UIRoomChatPanel = "Modules_Lobby/ChatModule/ChatPrefab/UIRoomChatPanel";

        public const string UIReward = "Modules_Lobby/RewardModule/RewardPrefab/UIReward";

        public const string UIRankList = "Modules_Lobby/RankListModule/RankListPrefab/UIRankList";
        public const string UIRankListHelp = "Modules_Lobby/RankListModule/RankListPrefab/UIRankListHelp";
        public const string UIRankRewardNotif = "Modules_Lobby/RankListModule/RankListPrefab/UIRankRewardNotif";

        /// <summary>
        /// Eight LuckyCard windows share one folder, the largest group here; the guide and the
        /// exchange guide are separate prefabs.
        /// </summary>
        public const string UILuckyCard = "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCard";
        public const string UILuckyCardHelp = "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardHelp";
        public const string UILuckyCardGoodsDetail = "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardGoodsDetail";
        public const string UILuckyCardTask = "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardTask";
        public const string UILuckyCardMyRecord = "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardMyRecord";
        public const string UILuckyCardGuide = "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardGuide";
        public const string UILuckyCardExchangeGuide = "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardExchangeGuide";
        public const string UILuckyCardNotice = "Modules_Lobby/LuckyCardModule/LuckyCardPrefab/UILuckyCardNotice";

        public const string UITask = "Modules_Lobby/TaskModule/TaskPrefab/UITask";
        public const string UITaskLottery = "Modules_Lobby/TaskModule/TaskPrefab/UITaskLottery";
        public const string UITaskLotteryRewardRecore = "Modules_Lobby/TaskModule/TaskPrefab/UITaskLotteryRewardRecore";
        public const string UITaskRule = "Modules_Lobby/TaskModule/TaskPrefab/UITaskRule";
        public const string UITaskLotteryDialog = "Modules_Lobby/TaskModule/TaskPrefab/UITaskLotteryDialog";

        /// <summary>
        /// The goods-delivery windows also sit without a Prefab folder.
        /// </summary>
        public const string UIGoodsDeliver = "Modules_Lobby/GoodsDeliverModule/UIGoodsDeliver";
        public const string UIDeliverEditAddress = "Modules_Lobby/GoodsDeliverModule/UIDeliverEditAddress";
        public const string UIDeliverEditPhone = "Modules_Lobby/GoodsDeliverModule/UIDeliverEditPhone";

        /// <summary>
        /// RedeemCodePanel shares its name with the panel class that UIWelfareCenter adds for
        /// WelfareType.RedeemCode.
        /// </summary>
        public const string RedeemCodePanel = "Modules_Lobby/RedeemCodeModule/RedeemCodePrefab/RedeemCodePanel";

        public const string UIVip = "Modules_Lobby/VipModule/VipPrefab/UIVip";
        public const string UIVipShopHelp = "Modules_Lobby/VipModule/VipPrefab/UIVipShopHelp";
        public const string UIVipReward = "Modules_Lobby/VipModule/VipPrefab/UIVipReward";
        public const string UIVipLevelUp = "Modules_Lobby/VipModule/VipPrefab/UIVipLevelUp";

        /// <summary>
        /// UIGameRank lives in the RankInGame module folder, so its constant name and its folder
        /// share no module word.
        /// </summary>
        public const string UIGameRank = "Modules_Lobby/RankInGameModule/RankInGamePrefab/UIGameRank";
        public const string UIChargeLottery = "Modules_Lobby/ChargeLotteryModule/ChargeLotteryPrefab/UIChargeLottery";
        public const string ChargeLotteryPanel = "Modules_Lobby/ChargeLotteryModule/ChargeLotteryPrefab/ChargeLotteryPanel";
        public const string UIChargeLotteryRule = "Modules_Lobby/ChargeLotteryModule/ChargeLotteryPrefab/UIChargeLotteryRule";
        public const string UIChargeLotteryJackpot = "Modules_Lobby/ChargeLotteryModule/ChargeLotteryPrefab/UIChargeLotteryJackpot";
        public const string UIRankActivity = "Modules_Lobby/RankActivityModule/RankActivityPrefab/UIRankActivity";
        public const string UIRankActivityRule = "Modules_Lobby/RankActivityModule/RankActivityPrefab/UIRankActivityRule";
        public const string UIRankActivityRewardList = "Modules_Lobby/RankActivityModule/RankActivityPrefab/UIRankActivityRewardList";


        public const string UILuckyCharge = "Modules_Lobby/LuckyChargeModule/LuckyChargePrefab/UILuckyCharge";
        public const string UILuckyChargeRule = "Modules_Lobby/LuckyChargeModule/LuckyChargePrefab/UILuckyChargeRule";
        public const string UILuckyLotteryRecord = "Modules_Lobby/LuckyChargeModule/LuckyChargePrefab/UILuckyLotteryRecord";
        public const string UILuckyLotteryMyRecord = "Modules_Lobby/LuckyChargeModule/LuckyChargePrefab/UILuckyLotteryMyRecord";
        public const string UILuckChargeReward = "Modules_Lobby/LuckyChargeModule/LuckyChargePrefab/UILuckChargeReward";

        /// <summary>
        /// Seven promoter windows share one folder, and UIPromoterGuide is also listed in
        /// BlockBackBtnWin.
        /// </summary>
        public const string UIPromoterCenter = "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterCenter";
        public const string UIPromoterEarning = "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterEarning";
        public const string UIPromoterInivetHistory = "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterInivetHistory";
        public const string UIPromoterTask = "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterTask";
        public const string UIPromoterBindInvite = "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterBindInvite";
        public const string UIPromoterGuide = "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterGuide";
        public const string UIPromoterInivetView = "Modules_Lobby/PromoterCenterModule/PromoterCenterPrefab/UIPromoterInivetView";

        /// <summary>
        /// Like GiftPackCenter and GoodsDeliver, this window has no Prefab folder.
        /// </summary>
        public const string UIOfficialFans = "Modules_Lobby/OfficialFansModule/UIOfficialFans";

        /// <summary>
        /// Filled once, when the class is first initialized, with the values of four constants
        /// above; entries are the path strings themselves, not links to the constants. Because it
        /// is a public static List, any code can add or remove paths at run time, and every later
        /// reader sees the change.
        /// </summary>
        public static List<string> BlockBackBtnWin = new List<string>()
        {
            UISceneLoading,
            UISceneSwitchAnim,
            UINoviceGuide,
            UIPromoterGuide
        };
    }
}
