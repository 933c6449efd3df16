/*
 * Defines the string names used as event keys for lobby messages. They cover user currency and
 * profile changes, bankruptcy handling, global chat, mail, guides, tasks, lottery, broadcasts,
 * VIP, payment codes, promoter pages and lobby windows. Senders and listeners meet only through
 * the string value, so each value must stay distinct. Every value shown starts with
 * "LobbyEventNames." followed by a tag. The tag often differs from the constant name in case or
 * spelling, so code should reference the constant, not retype the text.
 */
namespace Modules_Lobby
{
    /// <summary>
    /// These are const strings, so C# copies each value into every assembly that references it at
    /// compile time; changing a value means rebuilding all those assemblies, or senders and
    /// listeners will carry different text.
    /// </summary>
    public class LobbyEventNames
    {
        /// <summary>
        /// 触发用户筹码发生改变
        /// </summary>
        public const string EVT_USER_CHIPS_CHANGE = "LobbyEventNames.EvtUserChipsChange";
        /// <summary>
        /// 触发用户钻石发生改变
        /// </summary>
        public const string EVT_USER_GEM_CHANGE = "LobbyEventNames.EvtUserGemChange";
        /// <summary>
        /// 用户福卡发生变化
        /// </summary>
        public const string EVT_USER_LUCKYCARD_CHANGE = "LobbyEventNames.EvtUserLuckyCardChange";
        /// <summary>
        /// 触发用户道具发生改变
        /// </summary>
        public const string EVT_USER_PROPS_CHANGE = "LobbyEventNames.EvtUserPropsChange";
        /// <summary>
        /// 触发用户头像发生改变
        /// </summary>
        public const string EVT_USER_AVATAR_CHANGE = "LobbyEventNames.EvtUserAvatarChange";
        /// <summary>
        /// 触发用户Vip等级发生改变
        /// </summary>
        public const string EVT_USER_VIP_LEVEL_CHANGE = "LobbyEventNames.EvtUserVipLevelChange";
        /// <summary>
        /// 触发刷新大厅中各类按钮图标状态
        /// </summary>
        public const string EVT_REFRESH_LOBBY_BTNS = "LobbyEventNames.EvtRefreshLobbyBtns";
        /// <summary>
        /// 触发刷新大厅红点
        /// </summary>
        public const string EVT_REFRESH_LOBBY_RED_DOTS = "LobbyEventNames.EvtRefreshLobbyRedDots";
        /// <summary>
        /// 触发刷新大厅各项信息（头像，筹码，金币）
        /// </summary>
        public const string EVT_REFRESH_LOBBY_INFO = "LobbyEventNames.EvtRefreshLobbyInfo";
        /// <summary>
        /// 触发刷新福利中心的红点
        /// </summary>
        public const string EVT_REFRESH_WELFARE_CENTER_TAB_RED_DOT = "LobbyEventNames.EvtRefreshWelfareCenterTabRedDots";
        /// <summary>
        /// 限时促销时间结束
        /// </summary>
        public const string EVT_FLASE_SALE_TIME_END = "LobbyEventNames.EvtFlashSaleTimeEnd";
        /// <summary>
        /// 触发登录场景下载资源结束
        /// <paramref name="bool"/>是否成功（true成功，false失败）
        /// </summary>
        public const string EVT_LOGIN_LOAD_DLL_END = "LobbyEventNames.EvtLoginLoadDllEnd";
        /// <summary>
        /// Lobby跳到目标界面去下载
        /// </summary>
        public const string EVT_LOBBY_DOWNLOAD_GAME = "LobbyEventNames.EVT_LOBBY_DOWNLOAD_GAME";
        /// <summary>
        /// 广播用户成功退出登录
        /// </summary>
        public const string EVT_LOGOUT_SUCCE = "LobbyEventNames.EVT_LogoutSucce";
        /// <summary>
        /// 大厅动画是否需要暂停
        /// <paramref name="bool"/>是否需要暂停
        /// </summary>
        public const string EVT_UPDATE_LOBBY_ANIM_FREEZE = "LobbyEventNames.EVT_UPDATE_LOBBY_ANIM_FREEZE";

        /// <summary>
        /// 充值记录中移除状态
        /// </summary>
        public const string EVT_PAYMENT_RECORE_REMOVE_STATUS = "LobbyEventNames.EvtPaymentRecoreRemoveStatus";

        //---------------------------------------
        //破产相关
        //---------------------------------------

        /// <summary>
        /// 玩家破产，广播，接收者【LobbyPanel】【NormalRoomPanel】【NormalTableListPanel】
        /// </summary>
        public const string EVT_USER_BANKRUPT = "LobbyEventNames.EvtUserBankrupt";

        /// <summary>
        /// 破产换桌，此时游戏面板中，判断currTable是否是最低桌，是的话调出破产领取面板，否的话跳转到下一桌
        /// </summary>
        public const string EVT_BANKRUPT_CHANGE_TABLE = "LobbyEventNames.EvtBankruptChangeTable";

        /// <summary>
        /// 破产退出，此时游戏面板中调出破产领取面板
        /// </summary>
        public const string EVT_BANKRUPT_QUIT_GAME = "LobbyEventNames.EvtBankruptQuitGame";

        /// <summary>
        /// 玩家下注成功，检查并领取破产
        /// </summary>
        public const string EVT_CHECK_BANKRUPT = "LobbyEventNames.EvtCheckBankrupt";

        /// <summary>
        /// 玩家拉取桌子列表成功，检查并领取破产
        /// </summary>
        public const string EVT_CHECK_BANKRUPT_WITH_MIN_BET = "LobbyEventNames.EvtCheckBankruptWithMinBet";

        //---------------------------------------
        //聊天区域
        //---------------------------------------

        public const string GLOBAL_CHAT_RESPONSE_MSG = "LobbyEventNames.GlobalChatResponseMsg";

        /// <summary>
        /// Global chat new-message group: plain, trumpet and system messages each have their own
        /// value and differ only in the tag after the prefix.
        /// </summary>
        public const string GLOBAL_CHAT_NEW_MSG = "LobbyEventNames.GlobalChatNewMsg";
        /// <summary>
        /// Separate value from GLOBAL_CHAT_NEW_MSG; the tag adds "Trumpet" to keep the two events
        /// apart.
        /// </summary>
        public const string GLOBAL_CHAT_NEW_TRUMPET_MSG = "LobbyEventNames.GlobalChatNewTrumpetMsg";
        /// <summary>
        /// The tag adds "System" to the plain new-message tag; giving the two the same value would
        /// merge the events.
        /// </summary>
        public const string GLOBAL_CHAT_SYSTEM_NEW_MSG = "LobbyEventNames.GlobalChatSystemNewMsg";
        /// <summary>
        /// Listeners match the value's tag "GlobalChatSendTrumptMsg", not the constant name, so use
        /// this constant rather than typing the name.
        /// </summary>
        public const string GLOBAL_CHAT_SEND_TRUMPET_MSG = "LobbyEventNames.GlobalChatSendTrumptMsg";

        /// <summary>
        /// The value's tag begins "GLobal" with a capital L and differs in case from the constant,
        /// so only the constant reliably reaches the same listeners.
        /// </summary>
        public const string GLOBAL_CHAT_FRIEND_ITEM_Click = "LobbyEventNames.GLobalChatFriendItemClick";
        /// <summary>
        /// Paired with the click event above and shares its "GLobal" tag prefix, so the two differ
        /// only in their last word.
        /// </summary>
        public const string GLOBAL_CHAT_FRIEND_ITEM_DELETE = "LobbyEventNames.GLobalChatFriendItemDelete";
        /// <summary>
        /// The value's tag is "GlobalChatFiendNew", which differs from the constant name; reference
        /// the constant when subscribing.
        /// </summary>
        public const string GLOBAL_CHAT_FRIEND_NEW = "LobbyEventNames.GlobalChatFiendNew";
        /// <summary>
        /// Paired with GLOBAL_CHAT_FRIEND_NEW; its tag "GlobalChatFiendUpdate" likewise differs
        /// from the constant name.
        /// </summary>
        public const string GLOBAL_CHAT_FRIEND_UPDATE = "LobbyEventNames.GlobalChatFiendUpdate";

        /// <summary>
        /// Chat red-dot refresh; kept apart from EVT_REFRESH_LOBBY_RED_DOTS, which has its own
        /// value.
        /// </summary>
        public const string GLOBAL_CHAT_RED_DOT_UPDATE = "LobbyEventNames.GlobalChatRedDotUpdate";
        /// <summary>
        /// The constant ends in "AREE" while the value's tag ends in "Area"; code refers to the
        /// constant name, and listeners match the value.
        /// </summary>
        public const string GLOBAL_CHAT_CLOSE_EMOJI_BACK_AREE = "LobbyEventNames.GlobalChatCloseEmojiBackArea";
        //--------------------邮件相关---------------------------
        /// <summary>
        /// 删除单封邮件
        /// </summary>
        public const string EVT_MAIL_DELETE = "LobbyEventNames.EvtMailDelete";

        /// <summary>
        /// 使用本地数据刷新邮件列表
        /// </summary>
        public const string EVT_MAIL_REFRESH_MAIL_LIST = "LobbyEventNames.RefreshMailListWithLocalData";
        //-----个人资料界面-----
        /// <summary>
        /// 更新玩家资料信息（主要用于名称，性别，个性签名，头像的更新）
        /// </summary>
        public const string EVT_UPDATE_PROFILE_INFO = "LobbyEventNames.EvtUpdateProfileInfo";

        /// <summary>
        /// The value's tag "EvtOnPayDeliverd" has the same spelling as the constant, so a text
        /// search for either finds its uses.
        /// </summary>
        public const string EVT_ON_PAY_DELIVERD = "LobbyEventNames.EvtOnPayDeliverd";

        /// <summary>
        /// Change and stop of background music use separate values, so the two requests are told
        /// apart by name alone.
        /// </summary>
        public const string EVT_CHANGE_BACKGROUND_MUSIC = "LobbyEventNames.EvtChangeBackgroundMusic";

        /// <summary>
        /// Counterpart of EVT_CHANGE_BACKGROUND_MUSIC, with its own tag "EvtStopBackgroundMusic".
        /// </summary>
        public const string EVT_STOP_BACKGROUND_MUSIC = "LobbyEventNames.EvtStopBackgroundMusic";

        //---------------强制新手引导---------------
        /// <summary>
        /// 进入九局指南
        /// </summary>
        public const string ENTER_NINEKE_GUIDE = "LobbyEventNames.EnterNinekeGuide";

        /// <summary>
        /// Sits in the forced-guide section beside ENTER_NINEKE_GUIDE; its tag follows the same
        /// "Enter" plus game name pattern.
        /// </summary>
        public const string ENTER_WILD_DRAGON = "LobbyEventNames.EnterWildDragon";

        /// <summary>
        /// Same "Enter" pattern; its tag uses "JungleSlot" in the singular.
        /// </summary>
        public const string ENTER_JUNGLE_SLOT = "LobbyEventNames.EnterJungleSlot";

        /// <summary>
        /// Last of the Enter events; its tag is "EnterDragonTiger".
        /// </summary>
        public const string ENTER_DRAGON_TIGER = "LobbyEventNames.EnterDragonTiger";

        //----------------------小游戏-------------------------
        /// <summary>
        /// 自动连接桌子失败
        /// </summary>
        public const string EVT_AUTO_RECONNECT_TABLE_FAIL = "LobbyEventNames.EvtAutoReconnectTableFail";

        /// <summary>
        /// 自动连接桌子成功
        /// </summary>
        public const string EVT_AUTO_RECONNECT_TABLE_SUCC = "LobbyEventNames.EvtAutoReconnectTableSucc";
        //---------------福卡任务相关---------
        /// <summary>
        /// 福卡任务更新
        /// </summary>
        public const string EVT_LUCKY_CARD_TASK_UPDATE = "LobbyEventNames.EvtLuckyCardTaskUpdate";

        /// <summary>
        /// 福卡更新兑换商品列表
        /// </summary>
        public const string EVT_LUCKY_CARD_REFRESH_GOODS_LIST = "LobbyEventNames.EvtLuckyCardRefreshGoodsList";

        /// <summary>
        /// 福卡更新我的记录
        /// </summary>
        public const string EVT_LUCKY_CARD_REFRESH_MY_RECORD = "LobbyEventNames.EvtLuckyCardRefreshMyRecord";

        /// <summary>
        /// 福卡更新兑吧实物的广播
        /// </summary>
        public const string EVT_LUCKY_CARD_REFRESH_EXCHANGE_BROADCAST = "LobbyEventNames.EvtLuckyCardRefreshExchangeBroadcast";

        /// <summary>
        /// 强制福关引导：福卡兑奖 3_1
        /// </summary>
        public const string EVT_LUCKY_CARD_SHOW_EXCHANGE_GUIDE_STEP_3_1 = "LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_3_1";

        /// <summary>
        /// 强制福关引导：点击第一个兑换8万筹码
        /// </summary>
        public const string EVT_LUCKY_CARD_SHOW_EXCHANGE_GUIDE_STEP_5_1 = "LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_5_1";

        /// <summary>
        /// 强制福关引导：点击第一个兑换8万筹码弹出的二次确认界面的确认按钮
        /// </summary>
        public const string EVT_LUCKY_CARD_SHOW_EXCHANGE_GUIDE_STEP_5_2 = "LobbyEventNames.EvtLuckyCardShowExchangeGuideStep_5_2";


        //---------------每日任务------------
        /// <summary>
        /// 活跃度领取结果
        /// </summary>
        public const string EVT_TASK_GET_AC_DEGREE = "LobbyEventNames.EVT_TASK_GET_AC_DEGREE";

        /// <summary>
        /// 通知下一个task是否可领取(如果需要指定某个task类型可领取，访问HallDailyTaskProxy.Instance.NoticeTaskCanExcute)
        /// </summary>
        public const string EVT_UPDATE_NEXT_TASK_STATUS = "LobbyEventNames.EVT_UPDATE_NEXT_TASK_STATUS";

        /// <summary>
        /// 任务抽奖蛋的位置刷新
        /// </summary>
        public const string EVT_UPDATE_TASK_LOTTERY_EGG_POS = "LobbyEventNames.EVT_UPDATE_TASK_LOTTERY_EGG_POS";

        /// <summary>
        /// 任务抽奖次数刷新
        /// </summary>
        public const string EVT_UPDATE_TASK_LOTTERY_HAMMER = "LobbyEventNames.EVT_UPDATE_TASK_LOTTERY_HAMMER";

        /// <summary>
        /// 蛋是否被点击过了，防止返回结果过快
        /// </summary>
        public const string EVT_TASK_LOTTERY_EGG_CLICK_STATUS = "LobbyEventNames.EVT_TASK_LOTTERY_EGG_CLICK_STATUS";

        /// <summary>
        /// 兑吧任务抽奖兑换记录
        /// </summary>
        public const string EVT_TASK_LOTTERY_EXCHANGE_HISTORY = "LobbyEventNames.EVT_TASK_LOTTERY_EXCHANGE_HISTORY";

        /// <summary>
        /// 重新开启抽奖
        /// </summary>
        public const string EVT_TASK_LOTTERY_RESTART = "LobbyEventNames.EVT_TASK_LOTTERY_RESTART";

        /// <summary>
        /// 显示所有抽奖蛋
        /// </summary>
        public const string EVT_TASK_LOTTERY_SHOW_ALL_EGG = "LobbyEventNames.EVT_TASK_LOTTERY_SHOW_ALL_EGG";

        //----------------------------广播-----------
        public const string EVT_BRO_WILD_DRAGON_HIT_JACKPOT = "LobbyEventNames.BroWildDragonHitJackpot";
        /// <summary>
        /// Broadcast group: tags start with "Bro", then the game name, then the kind of win.
        /// </summary>
        public const string EVT_BRO_WILD_DRAGON_BIG_WIN = "LobbyEventNames.BroWildDragonBigWin";
        /// <summary>
        /// Its tag uses "JungleSlots" in the plural, which differs from the ENTER_JUNGLE_SLOT tag;
        /// match on the constant, not on a guessed game name.
        /// </summary>
        public const string EVT_BRO_JUNGLE_SLOTS_HIT_JACKPOT = "LobbyEventNames.BroJungleSlotsHitJackpot";
        /// <summary>
        /// Big-win counterpart of the jungle jackpot broadcast above.
        /// </summary>
        public const string EVT_BRO_JUNGLE_SLOTS_BIG_WIN = "LobbyEventNames.BroJungleSlotsBigWin";

        ////---------------斗地主roomslot，观战房间jackpot相关-----------------
        /// <summary>
        /// 房间内拉霸玩家击中了jackpot
        /// </summary>
        public const string EVT_BROADCAST_WIN_JACKPOT_IN_ROOM = "LobbyEventNames.HundredInRoomJackpot";
        /// <summary>
        /// 广播新的一天开始
        /// </summary>
        public const string EVT_BROADCAST_NEW_DAY = "LobbyEventNames.BroadcastNewDay";
        /// <summary>
        /// JackpotPanel状态改变
        /// </summary>
        public const string EVT_JACKPOT_STATUS_CHANGE = "LobbyEventNames.JackpotStatusChang";
         
        //------实物兑换-----
        /// <summary>
        /// 提交地址成功
        /// </summary>
        public const string EVT_ON_SUBMIT_ADDRESS_SUCCESS = "LobbyEventNames.OnSubmitAddressSuccess";

        /// <summary>
        /// 提交手机号成功
        /// </summary>
        public const string EVT_ON_SUBMIT_PHONE_SUCCESS = "LobbyEventNames.OnSubmitPhoneSuccess";

        // ------------Vip界面-----------------
        /// <summary>
        /// vip商城礼包状态更新
        /// </summary>
        public const string EVT_CHECK_VIP_GIFT_TAB = "LobbyEventNames.EvtCheckVipGiftTab";

        /// <summary>
        /// vip商城状态刷新（购买金币增加）
        /// </summary>
        public const string EVT_REFRESH_VIP_SHOP_BASE_INFO = "LobbyEventNames.EvtRefreshVipShopBaseInfo";

        // ----------充值抽奖-------
        /// <summary>
        /// 充值抽奖jackpot
        /// </summary>
        public const string EVT_REFRESH_CHARGE_LOTTERY_JACKPOT = "LobbyEventNames.EvtRefreshChargeLotteryJackpot";

        //------------------支付码------------------
        /// <summary>
        /// 支付码开启
        /// </summary>
        public const string EVT_LUCKY_PAY_OPEN = "LobbyEventNames.EvtLuckyPayOpen";
        /// <summary>
        /// 下一次支付码开启
        /// </summary>
        public const string EVT_LUCKY_PAY_NEXT_PERIOD_OPEN = "LobbyEventNames.EvtLuckyPayNextPeriodOpen";
        /// <summary>
        /// 支付码被抢完
        /// </summary>
        public const string EVT_LUCKY_PAY_CODE_SOLD_OUT = "LobbyEventNames.EvtLuckyPayCodeSoldOut";

        //////////////////////////推广员界面//////////////////
        /// <summary>
        /// 查看每日邀请记录
        /// </summary>
        public const string EVT_CHECK_EVERYDAY_INIVET_HISTORY = "LobbyEventNames.EvtCheckEverydayIniverHistory";

        /// <summary>
        /// 获取推广员任务结果
        /// </summary>
        public const string EVT_CHECK_PROFIT_TASK_INFO = "LobbyEventNames.EvtCheckProfitTaskInfo";

        /// <summary>
        /// 获取推广员收益
        /// </summary>
        public const string EVT_CHECK_EARNING_INFO = "LobbyEventNames.EvtCheckEarningInfo";

        /// <summary>
        /// Its tag "EvtOpenPromoterInviteView" is camel case, while the nearby promoter click
        /// events use the upper-case constant name itself as their tag.
        /// </summary>
        public const string EVT_OPEN_PROMOTER_INVITE_VIEW = "LobbyEventNames.EvtOpenPromoterInviteView";

        /// <summary>
        /// 刷新推广员主界面数据
        /// </summary>
        public const string EVT_REFRESH_PROMOTER_PROFILE_DATA = "LobbyEventNames.EvtRefreshPromoterProfileData";

        /// <summary>
        /// 刷新推广员主界面小红点
        /// </summary>
        public const string EVT_REFRESH_PROMOTER_RED_DOT = "LobbyEventNames.EvttRefreshPromoterRedDot";

        /// <summary>
        /// 推广员每日收益详情数据更新
        /// </summary>
        public const string EVT_PROMOTER_EVERYDAY_EARNING_DETAIL_RETURN = "LobbyEventNames.EvtEverydayEarningDetailReturn";

        /// <summary>
        /// 推广员邀请分享Facebook
        /// </summary>
        public const string EVT_PROMOTER_CLICK_FB_INIVTE = "LobbyEventNames.EVT_PROMOTER_CLICK_FB_INIVTE";

        /// <summary>
        /// 推广员邀请分享Messenger
        /// </summary>
        public const string EVT_PROMOTER_CLICK_MS_INIVTE = "LobbyEventNames.EVT_PROMOTER_CLICK_MS_INIVTE";

        /// <summary>
        /// 推广员分享Line
        /// </summary>
        public const string EVT_PROMOTER_CLICK_LINE_INIVTE = "LobbyEventNames.EVT_PROMOTER_CLICK_LINE_INIVTE";

        /// <summary>
        /// 推广员复制连接
        /// </summary>
        public const string EVT_PROMOTER_CLICK_COPY_INIVTE = "LobbyEventNames.EVT_PROMOTER_CLICK_COPY_INIVTE";

        /////////////大厅界面////////////
        /// <summary>
        /// 设置新手礼包标记
        /// </summary>
        public const string EVT_SET_NOVICE_ITEM_HAS_GOT = "LobbyEventNames.EvtSetNoviceItemHasGot";

        /// <summary>
        /// 设置签到红点标记
        /// </summary>
        public const string EVT_SET_SIGNIN_ITEM_HAS_GOT = "LobbyEventNames.EvtSetSigninItemHasGot";

        /// <summary>
        /// 大厅打开的其他界面关闭
        /// </summary>
        public const string EVT_ON_LOBBY_WINDOW_CLOSE = "LobbyEventNames.EvtOnLobbyWindowClose";

        /// <summary>
        /// 随机进入玩法
        /// </summary>
        public const string EVT_CLOSE_ROOM_LIST_WITH_ENTER_GAMME = "LobbyEventNames.EvtCloseRoomListWithEnterGamme";
    }
}
