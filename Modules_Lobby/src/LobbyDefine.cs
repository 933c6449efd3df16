using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Modules_Lobby
{
    /// <summary>
    /// The values are fixed numbers sent between client and server, so each one must stay as it is
    /// even when the entry is no longer used. Reusing 15 to 18 for new reasons would change what a
    /// server-sent code means.
    /// </summary>
    public enum LogoutErrorCode
    {
        LOGOUT_ERROR = 0,   //通用错误$
        LOGOUT_NORMAL = 1,   //正常登出$
        LOGOUT_DUPLICATED = 2,   //重复登入$
        LOGOUT_OFFLINE_TIMEOUT = 3,   //掉线超时$
        LOGOUT_SVR_UPDATE = 4,   //服务器更新退出$
        LOGOUT_SVR_STOP = 5,   //服务器关闭停服$
        LOGOUT_KICK_OUT = 6,   //被GM踢出包厢$
        LOGOUT_DISMISS = 7,   //玩家主动退包厢$
        LOGOUT_NOT_ENOUGH = 8,   //金额不足退包厢$
        LOGOUT_RACE_END = 9,   //比赛结束退包厢$
        LOGOUT_NOT_ENOUGH_USER = 10,   //人数不足退包厢$
        LOGOUT_NOT_ENOUGH_LOOKER = 11,   //观众人数不足退包厢$
        LOGOUT_LOCK = 12,   //未知$
        LOGOUT_TIMEOUT_OP = 13,   //玩家操作超时退$
        LOGOUT_REACH_TO_TIME_CLOSE = 14,   //到达准点关服退$
        LOGOUT_TIMEOUT_NOT_BEGIN_CLOSE = 15,   //未开始比赛因超时退出$（未使用）
        LOGOUT_RACEC_CHANGE_TABLE = 16,   //比赛时因包厢已空而换桌失败退出$（已经弃用）
        LOGOUT_RACE_LOST = 17,   //淘汰赛中因为筹码不足退出$（已经弃用）
        LOGOUT_RACE_ABSTAIN = 18,   //淘汰赛中因主动放弃而退出$（已经弃用）
        LOGOUT_RACE_NOT_START = 19,   //比赛未开始因为比赛取消发起退出$
        LOGOUT_RACE_NOT_FOUND = 20,   //比赛未开始因为没有找到比赛发起退出$
        LOGOUT_CHANGE_TABLE = 21,   //换桌退包厢$
        LOGOUT_VERIFY_FAIL = 22,   //验证桌子失败退出包厢$
        LOGOUT_LEAVE_GROUP = 23,   //退出组队模式$
        LOGOUT_GROUP_MATCHING = 24,   //匹配组队模式$
        LOGOUT_TIMEOUT_MATCH = 25,   //匹配超时$
        LOGOUT_TABLE_DISSOLUTION = 26,   //主播桌解散退包厢$
        LOGOUT_CHIP_BIG_GAP = 27,   //筹码差过大$
        LOGOUT_BANKRUPT = 28,   //筹码低于破产线踢出桌子$
        LOGOUT_FORBIDDEN = 29,   //账号被禁止$
        LOGOUT_CAPTAIN_KICKOUT = 30,   //队长将玩家踢出训练营$
        // Named by Pokdeng with no member of the same role above; their numbers are not known from the client.
        DuplicatedPokdeng = 31,
        TimeOutPlay = 32,
    }

    /// <summary>
    /// The values are fixed ids for jump targets. Number 23 (HttpLink) goes to a link and not to a
    /// screen inside the lobby.
    /// </summary>
    public enum JumpToActionType
    {
        None = 0,
        OnlineReward = 1,     //在线奖励
        WelfareCenter = 2,     //福利中心
        GitPkgCenter = 3,     //礼包中心
        FirstRechargeGiftPkg = 4,     //首充
        TimeLimitedGiftPkg = 5,     //限时礼包
        HappyPlayGiftPkg = 6,     //快乐玩乐
        ChipsSend = 7,     //赠送
        Email = 8,     //邮箱
        HallChat = 9,     //聊天大厅
        Store = 10,     //商城
        Rank = 11,     //排行榜
        Task = 12,     //任务
        Friend = 13,     //好友
        ExchangeStore = 14,     //兑换商城
        TreasureStore = 15,     //金库
        Feedback = 16,     //客服  
        NinekeThreeCards = 17,
        NinekeFourHundred = 18,
        Dummy = 19,
        Pokdeng = 20,
        Baccarat = 21,
        Elephant = 22,      //大象
        HttpLink = 23,      //链接
        NoviceReward = 24,      //新手引导礼包
        SignIn = 25,    //每日签到
        Hilo = 26,
        WildDragon = 27,    //进入龙虎斗   
        JungleSlot = 28,    //进入森林舞会  
        DragonTiger = 29,
        Vip = 30,     //VIP
        RankActivity = 31,  //排行榜活动
        LuckyCharge = 32,     //幸运充值

    }

    /// <summary>
    /// There is no value 0, so default(LotteryType) does not match any named kind of lottery.
    /// </summary>
    public enum LotteryType
    {
        Task = 1,   //任务
        Vip = 2,    //Vip
        ChargeLottery = 3,    //充值摇奖
        RankActivity = 4,   //排行榜活动
    }

    public enum RewardItemType
    {
        /// <summary>
        /// vipPoints is 100, far after goods (12), which keeps room for more item kinds. The value
        /// foca is used as it is written.
        /// </summary>
        chips = 1, // 筹码
        gem = 2,    // 钻石
        exp = 3,   // 经验
        magicEmoji = 4,     //魔法表情
        speaker = 5,   // 喇叭
        foca = 6,
        hammer = 7,   // 锤子
        luckyStar = 8,  //幸运星
        crystal = 9, // 水晶
        coupon = 10, // 礼券
        phoneCard = 11, // 话费卡
        goods = 12,     //商品
        vipPoints = 100, // VIP积分
    }

    /// <summary>
    /// The values run from 0 in tab order.
    /// </summary>
    public enum RoomChaTabType
    {
        Emoji = 0,      //表情
        QuickChat = 1,  //快捷消息
        ChatRecord = 2, //聊天记录

    }

    /// <summary>
    /// 魔法类型(与服务器约定好)
    /// </summary>
    public enum MagicType
    {
        None = 0,
        Kiss = 1,
        Tomato = 3,
        Dog = 4,
        Beer = 5,
        Like = 6,
        Water = 7,
        Rose = 8,
        Shit = 11,
        Bomb = 12,
        Approve = 13,
        Applause = 14, // 鼓掌
        Slipper = 19,
        Knife = 20,
        // Dealer gifts named by Pokdeng (PokdengChatMgr); their numbers are not known from the client.
        MAGIC_TYPE_TULIP = 21,
        MAGIC_TYPE_VIRGIN = 22,
        MAGIC_TYPE_WIND = 23,
        MAGIC_TYPE_THUNDERBOLT = 24,
        MAGIC_TYPE_BEMENDPOT = 25,
        MAGIC_TYPE_EGG = 26,
    }

    public static class MagicAudioNames
    {
        /// <summary>
        /// Only some magic types have a sound here, and bomb and tomato each have an extra fly
        /// sound. These paths start with the folder name, not with the bundle path
        /// "assets/MagicAudios".
        /// </summary>
        public const string MagicKiss = "MagicAudios/magic_kiss.ogg";
        public const string MagicBeer = "MagicAudios/magic_beer.ogg";
        public const string MagicBomb = "MagicAudios/magic_bomb.ogg";
        public const string MagicBombFly = "MagicAudios/magic_bomb_fly.ogg";
        public const string MagicLike = "MagicAudios/magic_like.ogg";
        public const string MagicRose = "MagicAudios/magic_rose.ogg";
        public const string MagicTomato = "MagicAudios/magic_tomato.ogg";
        public const string MagicTomatoFly = "MagicAudios/magic_tomato_fly.ogg";
    }


    /// <summary>
    /// SendChips here is 3, and in RoomBroadcastType it is 4.
    /// </summary>
    public enum RoomChatBroadcastType
    {
        Message = 0,     //消息
        Emoji = 1,      //表情
        QuickReply = 2,  //快捷
        SendChips = 3, //转账筹码
    }

    public static class LobbyAudioNames
    {
        /// <summary>
        /// 通用音频AB包路径
        /// </summary>
        public const string CommonAudioBundlePath = "assets/CommonAudios";
        /// <summary>
        /// 魔法表情音频AB包路径
        /// </summary>
        public const string MagicAudioBundlePath = "assets/MagicAudios";

        /// <summary>
        /// This bundle holds the files whose paths begin with "GuideAudios/", such as the welcome
        /// sound and the guide end sound.
        /// </summary>
        public const string GuidecAudioBundlePath = "assets/GuideAudios";



        /// <summary>
        /// The file extensions are mixed between .mp3, .ogg and .wav, so each path must keep the
        /// exact extension of its real file.
        /// </summary>
        public const string BackgroundMusic = "CommonAudios/lobby_bgm.mp3";

        public const string GameEntranceBtnClick = "CommonAudios/game_entrance_btn_click.mp3";

        public const string OperateBtnClick = "CommonAudios/operate_btn_click.ogg";
        public const string LobbyBtnClick = "CommonAudios/lobby_btn_click.ogg";
        public const string NormalBtnClick = "CommonAudios/normal_btn_click.ogg";
        public const string GetReward = "CommonAudios/get_reward.ogg";
        public const string WondowClose = "CommonAudios/window_close.mp3";

        public const string GuideReward = "CommonAudios/guide_reward.mp3";//引导，点击奖励宝箱的声音
        public const string LobbySlideDrag = "CommonAudios/lobby_slide_drag.ogg";
        public const string TabBtnClick = "CommonAudios/tab_btn_click.ogg";
        public const string SigninOpenBox = "CommonAudios/signin_open_box.ogg";//点击签到的奖励的声音

        public const string OnlineRewardTurnRocker = "CommonAudios/online_reward_turn_rocker.ogg";

        public const string TipsShow = "CommonAudios/tips_show.wav";
        public const string RoomSlotLoop = "CommonAudios/room_slot_loop.ogg";
        public const string RoomSlotStart = "CommonAudios/room_slot_start.ogg";
        public const string RoomSlotWin = "CommonAudios/room_slot_win.ogg";
        public const string RoomSlotEnd = "CommonAudios/room_slot_end.ogg";

        public const string TaskLotteryReward = "CommonAudios/task_lottery_reward.ogg";
        public const string TaskWeekPackUnlock = "CommonAudios/task_week_pack_unlock.ogg";
        public const string TaskActDegreeProgress = "CommonAudios/task_act_degree_progress.ogg";


        public const string POT_RUN = "CommonAudios/jackpot_run.ogg";
        public const string GET_POT = "CommonAudios/jackpot_get_pot.ogg";
        public const string Turntable = "CommonAudios/vip_turntable.ogg";

        public const string FlyChipsLong = "CommonAudios/lobby_fly_coins_long.mp3";

        public const string ChargeLotteryLoop = "CommonAudios/charge_lottery_loop.ogg";
        public const string ChargeLotteryJackpot = "CommonAudios/charge_lottery_jackopt.ogg";
        public const string ChargeLotteryBG = "CommonAudios/charge_lottery_bg.ogg";
        public const string ChargeLotteryNormalWin = "CommonAudios/charge_lottery_normal_win.ogg";

        /// <summary>
        /// 欢迎来德州的声音
        /// </summary>
        public const string WelcomeGuide = "GuideAudios/lobby_guide_welcome.ogg";
        /// <summary>
        /// 马上开始你的第一局吧
        /// </summary>
        public const string PlayGameGuide = "GuideAudios/lobby_guide_play_game.ogg";
        ///<summary>
        ///迅速点击领取礼包
        ///</summary>
        public const string WelfareCenterGuide = "GuideAudios/lobby_guide_welfare_center.ogg";
        /// <summary>
        /// 玩牌就有几率赢大奖哟
        /// </summary>
        public const string ActivityCenterGuide = "GuideAudios/lobby_guide_activity_center.ogg";
        /// <summary>
        /// 限时礼包惠而不费
        /// </summary>
        public const string GiftPackGuide = "GuideAudios/lobby_guide_gift_pack.ogg";
        /// <summary>
        /// 点击底部开始游戏,选择你喜欢的玩法
        /// </summary>
        public const string GuideEnd = "GuideAudios/lobby_guide_end.ogg";

        public const string LuckyCardRewardGuide = "GuideAudios/lobby_guide_lucky_card_reward.ogg";

    }



    /// <summary>
    /// 弹窗频率类型
    /// </summary>
    public enum PopUpFrequencyType
    {
        /// <summary>
        /// None is 0 and means no frequency rule has been set.
        /// </summary>
        None = 0,

        FirstLogin = 1,   //首次登录
        Login = 2,     //每次登录


    }

    public enum WelfareType
    {
        None = 0,
        NoviceReward = 1,         //新手奖励
        SignIn = 2,               //签到
        OnlineReward = 3,         //在线奖励
        RedeemCode = 4,           //兑换码
        ChargeLottery = 5,        //幸运充值
    }

    /// <summary>
    /// 新手引导步骤
    /// </summary>
    public enum NoviceGuideStep
    {
        /// <summary>
        /// None (0) is the state outside the guide period, and Start is 1. The main guide steps run
        /// from 11 to 20, so the numbers leave gaps and are not a plain sequence.
        /// </summary>
        None = 0,// 非新手引导时期的结束状态

        Start = 1,// 开始

        Welcome = 11,// 欢迎来德州
        NoviceGift = 12,// 领取新手礼包
        PlayGame = 13, //开始游戏
        WelfareCenter = 14,//领取福利中心的奖励
        NoviceReward = 15,//领取在线等级奖励
        SigninTab = 16,//点击签到 补签
        SigninReward = 17,//领取签到奖励
        ActivityCenter = 18,// 试试活动中心
        GiftPack = 19, // 领取限时礼包
        GuideEnd = 20, // 新手引导收尾


        /// <summary>
        /// The values from 51 to 54 sit above Done, so they cannot be reached by stepping forward
        /// one at a time from GuideEnd (20).
        /// </summary>
        LuckyCard = 51, //幸运卡
        Promoter = 52, //推广员
        RedeemCode = 53, //兑换码
        SendChips = 54, //赠送


        /// <summary>
        /// Done is 50 while the optional steps LuckyCard through SendChips take 51 to 54, so the
        /// declaration order does not match the numeric order. Code that treats a step greater than
        /// or equal to Done as finished would also count those four steps as finished.
        /// </summary>
        Done = 50, // 完成新手引导
    }
    /// <summary>
    /// These numbers do not follow SceneType or JumpToActionType. For example, Pokdeng is 9 here, 3
    /// in SceneType and 20 in JumpToActionType, so one enum cannot be cast to another.
    /// </summary>
    public enum TableListType
    {
        None = 0,
        /// <summary>
        /// This enum has no 4x100 case, and both Nineke games share one Nineke entry in SceneType.
        /// </summary>
        Nineke = 2,
        Nineke4x100 = 5,
        Pokdeng = 9,
        Hilo=10,
        Dummy = 18,
        Baccarat = 51,
        Elephant = 54,       //大象
        WildDragon = 67,     //龙虎斗
        DragonTiger =68,
        JungleSlots=69,       //JungleSlots
    }
    /// <summary>
    /// There is no value 0, so default(SceneType) is not a named scene.
    /// </summary>
    public enum SceneType
    {
        Login = 1,
        Lobby = 2,
        Pokdeng = 3,
        Dummy = 4,
        Elephant = 5,//大象
        Nineke = 6,
        Baccarat = 7, //百家乐
        WildDragon = 8,//龙虎斗
        Hilo=9,
        JungleSlot = 10, // 森林舞会
        DragonTiger = 11,

    }
    /// <summary>
    /// 签到记录类型
    /// </summary>
    public enum SignInType
    {
        Day = 1,       //每日签到
        Extra = 2,     //额外奖励
    }
    /// <summary>
    /// 额外签到箱子样式
    /// </summary>
    public enum SignInExtraChestStyle
    {
        Green = 1,     //绿色
        Red = 2,       //红色
    }

    /// <summary>
    /// 新手奖励状态
    /// </summary>
    public enum NoviceRewardStatus
    {
        /// <summary>
        /// Got is 0, so default(NoviceRewardStatus) means "already received", not "cannot get".
        /// </summary>
        Got = 0,    //已领取
        CanGet = 1, //可领取
        CannotGet = 2,  //不可领取
    }

    /// <summary>
    /// 任务类型
    /// </summary>
    public enum TaskType
    {
        None = 0,          //不是任务
        NoviceTask = 1,   //新手任务
        NormalTask = 2,   //普通任务
        TaskLottery = 3,    //任务抽奖
        NormalTaskPack = 4,   //周任务包
    }

    /// <summary>
    /// 幸运卡引导步骤
    /// </summary>
    public enum LuckyCardGuideStep
    {
        None = 0,// 非新手引导时期的结束状态

        Welcome = 1,
        Exchange = 2, //兑换道具
        MyRecord = 3, //兑换记录
        MyLuckyCard = 4, //幸运卡
        Task = 5,
        Done = 6, // 完成新手引导
    }

    /// <summary>
    /// 幸运卡兑换引导
    /// </summary>
    public enum LuckyCardExchangeGuideStep
    {
        None = 0,// 非新手引导时期的结束状态
        /// <summary>
        /// Each numbered sub-step such as 3_1 or 3_2 gets the next integer in turn, so the integer
        /// value is not the same as the number in the name. For example, guideStep_4_1 is 5.
        /// </summary>
        guideStep_1 = 1,//兑换功能赠送30张欧皇卡
        guideStep_2 = 2,//欧皇100000-兑换好礼功能
        guideStep_3_1 = 3,//食品（粮油）
        guideStep_3_2 = 4,//食品（干果）
        guideStep_4_1 = 5,//用品（洗衣液1000ml）
        guideStep_4_2 = 6,//用品（洗衣液300ml）
        guideStep_4_3 = 7,//用品（洗衣液500ml）
        guideStep_5_1 = 8,//电子产品（小米mix2 6+128）
        guideStep_5_2 = 9,//电子产品（小米mix3 8+128）
        /// <summary>
        /// guideStep_done is 50 rather than the next number after guideStep_5_2 (9). A check that
        /// compares against 10 would therefore never see the exchange guide as finished.
        /// </summary>
        guideStep_done=50,//结束
    }

    /// <summary>
    /// 幸运卡——各功能
    /// </summary>
    public enum LuckyCardFuncType
    {
        rank = 1,//卡片排行
        exchange = 2,//兑换
        exchangeRecord = 3,//兑换记录
    }

    /// <summary>
    /// 商品类型
    /// </summary>
    public enum LuckyCardGoodsType
    {
        none = 0,
        prop = 1,//道具
        card = 2,//幸运卡
        dailyGoods = 3,//日用品
        food = 4,//食品
        electronicGoods = 5,//电子商品
    }

    /// <summary>
    /// 排行榜Tab
    /// </summary>
    public enum LuckyCardRankType
    {
        /// <summary>
        /// These tab ids start at 10.
        /// </summary>
        todayGetTab = 10,//今日排行榜:幸运值排行榜
        weekGetTab = 11,//本周排行榜:获得指数排行榜
        weekCostTab = 12,//本周排行榜:消费指数排行榜
    }

    /// <summary>
    /// 转账状态
    /// </summary>
    public enum TransferState
    {
        /// <summary>
        /// The values start at 1. The value 0, which is the default, matches no state.
        /// </summary>
        StateTypeCanDrawback = 1,   // 可撤回
        StateTypeCanReceive = 2,    // 可领取
        StateTypHasDrawback = 3,    // 已撤回
        StateTypeHasSendBack = 4,   // 已领回
        StateTypeHasReceive = 5,    // 已领取
    }

    /// <summary>
    /// 转账类型
    /// </summary>
    public enum TransferType
    {
        /// <summary>
        /// These values start at 0, while the values of TransferState start at 1.
        /// </summary>
        TransferTypeChips = 0,  // 筹码
        TransferTypeGem = 1,    // 钻石
    }

    /// <summary>
    /// 转账操作类型
    /// </summary>
    public enum TransferOp
    {
        OpReceive = 0,  //领取
        OpDrawback = 1, //撤回
        OpGoBack = 2,   //领回
    }

    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// TypeSystemTrumpet is 100, apart from the user message types 1 to 12. Ping and Pong are
        /// 11 and 12.
        /// </summary>
        TypeResponse = 1, //普通请求返回
        TypeAuth = 2, //认证
        TypeText = 3, //文本消息
        TypeImage = 4, //图片消息
        TypeAudio = 5, //语言消息
        TypeTransferChips = 6,//筹码转账
        TypeTransferDiamond = 7,//钻石转账
        TypeRequestFragment = 8,//索要筹码请求消息
        TypeCreateRedEnvelop = 9,//派红包
        TypeUserTrumpet = 10,//用户喇叭消息
        Ping = 11,    //Ping
        Pong = 12,    //Pong
        TypeSystemTrumpet = 100, //系统喇叭消息
    }

    public enum RedPacketState
    {
        /// <summary>
        /// CanReceive is 0, so an unset value reads as "can receive".
        /// </summary>
        CanReceive=0,   //可以接收
        AlreadReceive=1,    //已经领取
        Over=2,   //已经领完
    }

    /// <summary>
    /// VIP功能类型
    /// </summary>
    public enum VipFuncType
    {
        privilege = 1,//VIP特权
        gift = 2,//VIP中心-中心礼包
        shop = 3//VIP中心-VIP商城
    }

    public enum UIPromoterBindType
    {
       bind = 1,    //推广员绑定
       reward=2     //奖励
    }

    /// <summary>
    /// The name PromoterEarningTpye is spelled as it is in the code. Changing the name would break
    /// every place that uses it.
    /// </summary>
    public enum PromoterEarningTpye
    {
        eachEarning = 1,//单次收益
        everydayEarning = 2,//每日结算
        contributionRank=3//今日收益榜
    }

    public enum PromoterRewardType
    {
        bindReward=1,
        inviteActiveReward =2,
        profitTaskReward=3,
        moreTaskReward=4
    }

    public enum PromoterGuideStep
    {

        None = 0,
        /// <summary>
        /// The first real step is 3, because values 1 and 2 are not used.
        /// </summary>
        PromoterBind = 3,// 绑定推广员
        PromoterWelcome = 4,// 进入推广员界面
        InivetTab = 5,//邀请好友Tab
        ProfitTab = 6,//推广收益Tab
        RankTab = 7,//收益排行榜Tab

        RankInivteInfo= 8,//引导邀请好友
        GoToInivet = 9,//邀请说明–去邀请好友
        /// <summary>
        /// Done is 10, but InivetFriend through MoreProfit (11 to 14) come after it. Any "step &gt;
        /// Done" test will match those steps.
        /// </summary>
        Done = 10,

        InivetFriend = 11,//好友绑定
        InivetReward = 12,//邀请奖励

        TaskProfit= 13,//推广任务
        MoreProfit = 14,//多倍收益

    }

    public enum LuckyChargeStatus
    {
        /// <summary>
        /// Running is 0, so default(LuckyChargeStatus) means the activity is running.
        /// </summary>
        Running = 0,//活动正在进行中
        WaitingNextPeriodes = 1,//等待开启下一期
        NoNextPeriodes = 2,//最后一期,没有下一期
    }

    public enum LuckyChargeRecordStatus
    {
        /// <summary>
        /// Running (0) here means the draw is still waiting. It shares the name Running with
        /// LuckyChargeStatus but is a separate enum.
        /// </summary>
        Running = 0,//等待开奖
        NotWin = 1,//未中奖
        Win = 2,//中奖
    }

    public enum MolCashcardPaymentType
    {
        shopChips = 0,//商城购买筹码
        shopGem = 1,//商城购买钻石
        shopGiftPkg = 2,//商城购买礼包
    }

    public enum PromoterCenterType
    {
        profile = 1,
        inviteActive = 2,
        profit = 3,
        rank = 4,
    }

    public enum PromoterRankType
    {
        /// <summary>
        /// thisWeek is 0, so an unset value means this week.
        /// </summary>
        thisWeek =0,//本周排名
        lastWeek=1//上周排名
    }

    /// <summary>
    /// The values jump by 2 (0, 2 and 4), so they are not positions in a list.
    /// </summary>
    public enum RankActivityType
    {
        Pokdeng = 0,
        Dummy = 2,
        Nineke = 4,
        // Named by PowerRankInfo, which leaves it out; its number is not known from the client.
        FlyShip = 6,
    }

    public enum RankActivityTimeType
    {
        Today = 1,//今天
        Yesterday = 2,//昨天
    }
    /// <summary>
    /// 排行榜类型
    /// </summary>
    public enum RankType
    {
        None = 0,
        Today = 1,      //今日排行
        Yesterday = 2,  //昨天排行
        WealthTab = 3,  //财富排行
    }


    /// <summary>
    /// 页面加载提示状态
    /// </summary>
    public enum PageLoadingTipStatus
    {
        /// <summary>
        /// No values are given, so they count up from 0 in the order they are declared. Reordering
        /// them changes the numbers.
        /// </summary>
        None,                               //提示关闭状态
        WaitContinureDrag,                  //继续滑动
        WaitRelease,                        //等待释放
        WaitLoad,                           //等待加载中
        Loaded,                             //加载完成
    }
    /// <summary>
    /// 商品类型
    /// </summary>
    public enum PaymentGoodsType
    {
        Chips = 1,//筹码
        Gem = 2,//钻石
        GiftPkg = 3,//限时礼包
    }


    /// <summary>
    /// The numbers are separate from RoomChatBroadcastType. For example, SendChips is 3 in that
    /// enum and 4 in this one.
    /// </summary>
    public enum RoomBroadcastType
    {
        Chips = 0, //获得筹码
        Magic = 1, //购买魔法表情
        SendGift = 2, //赠送礼物
        AddFriend = 3, //加好友 （包括自己申请、同意他人申请、拒绝他人申请）
        SendChips = 4, //转账筹码
        UseGift= 5, //使用礼物
    }
}
