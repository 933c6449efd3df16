/*
 * Declares the lobby's shared sets of named integer codes: goods delivery sources, statuses and
 * reward kinds; gift pack and activity kinds; error codes and network state; and chat, game,
 * claim, guide, feedback, upload, hot-fix and audio kinds. It also holds two single-member enums
 * for player fields. Most members carry explicit numbers, so a stored or compared value keeps its
 * meaning when members are reordered. ENetState and ChatEmojiType number their members by position
 * from 0.
 */
using System;

namespace Modules_Lobby
{
    /// <summary>
    /// Numbering starts at 1, so default(GoodsDeliverOrderSrc), the value of an unset field, is 0
    /// and has no name.
    /// </summary>
    public enum GoodsDeliverOrderSrc
    {
        foca = 1,
        hiloPrize = 2,
        taskLottery = 3,
        vipDraw = 4,
        luckyCharge = 5,
        dragontigerPrize = 6,
        hiloRank = 7,
        dragontigerRank = 8
    }

    /// <summary>
    /// Grouped by tens per delivery kind: 1 to 6 for phone card, 11 to 13 for goods, 21 and 23 for
    /// card with 22 unused, and 30 to 32 for common.
    /// </summary>
    public enum GoodsDeliverStatus
    {
        phoneCard_waitShip = 1,
        phoneCard_fail = 2,
        phoneCard_ok = 3,
        phoneCard_waitPhone = 4,
        phoneCard_close = 5,
        phoneCard_back = 6,

        goods_waitShip = 11,
        goods_waitContact = 12,
        goods_ok = 13,

        card_waitShip = 21,
        card_ok = 23,

        common_fail = 30,
        common_ok = 31,
        common_wait = 32,
    }

    public enum GoodsRewardType
    {
        none = 0,
        chips = 1,
        gem = 2,
        card = 3,
        phoneCard = 4,
        goods = 5,
        magic = 6,
        foca = 7,
        crystal = 8,
        /// <summary>
        /// Numbering skips 9, so luckyStar is 10.
        /// </summary>
        luckyStar = 10,
    }

    public enum GiftPackageType
    {
        None = 0,
        Normal = 1,
        FirstCharge = 2,
        FlashSale = 3,
        JoyPlay = 4,
    }

    public enum ActivityCenterType
    {
        None = 0,
        Activity = 1,
        Notices = 2,
    }

    /// <summary>
    /// Normal, as 0, is the default frame item kind.
    /// </summary>
    public enum ChargeLotteryFrameItemType
    {
        Normal = 0,
        Entity = 1,
        Jackpot = 2,
        BigChips = 3,
    }

    /// <summary>
    /// Succ is 0 and the others start at 10001; values 10053 to 10055 have no member.
    /// </summary>
    public enum ErrorCode
    {
        Succ = 0,
        Inner = 10001,
        Network = 10002,
        NotLogin = 10003,
        ParamError = 10004,
        ServerStop = 10005,
        ServerUpdate = 10006,
        VerifyFail = 10007,
        NotEnough = 10008,
        TooMuch = 10009,
        TooSmall = 10010,
        NotSitDown = 10011,
        NotTurn = 10012,
        HasExisted = 10013,
        NotFound = 10014,
        Expiered = 10015,
        IsFull = 10016,
        ChipsNotEnough = 10017,
        GemNotEnough = 10018,
        NotExist = 10019,
        Invalid = 10020,
        NotSatisfy = 10021,
        RewardEnd = 10022,
        NotStart = 10023,
        NotPermission = 10024,
        Finish = 10025,
        Locked = 10026,
        OverLimit = 10027,
        WrongType = 10028,
        NoChange = 10029,
        Forbidden = 10030,
        Duplicated = 10031,
        NotSupport = 10032,
        Dismiss = 10033,
        SameIp = 10034,
        TimeLimit = 10035,
        Closed = 10036,
        NotApply = 10037,
        VipLimit = 10038,
        OutOfRoom = 10039,
        FacebookError = 10040,
        Disabled = 10041,
        PrivateRoomPassword = 10042,
        RaceFail = 10043,
        Normal = 10044,
        TimeOutAddChips = 10045,
        TotalChipsNotEnough = 10046,
        RaceNotStart = 10047,
        RaceDenyEnter = 10048,
        RaceAbstain = 10049,
        RaceLost = 10050,

        RaceEnd = 10051,
        OverLimitMaxChips = 10052,
        ErrBetMutexBanker = 10056,
        ErrBetMutexPlayer = 10057,

        ERR_TIMEOUT_MATCH = 10058,
        ERR_GROUP_MATCHING = 10059,
        ERR_GROUP_GAMING = 10060,
        ERR_TABLE_DISSOLUTION = 10061,

        ERR_LINE = 10062,
        ERR_LOGIN_FORBIDDEN = 10063,
        ERR_BET_MUTEX = 10064,
        ERR_BIND_ACCOUNT = 10065,
        ERR_LOGIN_FORBIDDEN_DEVICE_LOGIN_GOOGLE = 10066,
        ERR_LOGIN_FORBIDDEN_DEVICE_LOGIN_GOOGLE_BIND = 10067,
        ERR_LOGIN_FORBIDDEN_DEVICE_REG_GOOGLE = 10068,
        ERR_LOGIN_FORBIDDEN_GOOGLE_HAS_BIND = 10069,
        ERR_LOGIN_GOOGLE_TOOKEN = 10070,
        ERR_LOGIN_GOOGLE_BIND_CONFIRM = 10071,
        ERR_NEED_BIND_ACCOUNT = 10072,
        ERR_FORBIDDEN_LOGIN_TYPE = 10073,
        ERR_FORBIDDEN_PACKAGE = 10074,
        ERR_SYS_BUSY = 10075,

        ERR_NOT_ENOUGH_STOCK = 10076,
        ERR_NOT_ENOUGH_THIS_BET = 10077,
        /// <summary>
        /// ERR_NOT_ENOUGH_MIN_BET and ERR_NOT_ENOUGH_THIS_CLASS both equal 10078. They compare
        /// equal, a switch cannot list both as case labels, and ToString on 10078 returns only one
        /// of the two names.
        /// </summary>
        ERR_NOT_ENOUGH_MIN_BET = 10078,
        ERR_NOT_ENOUGH_THIS_CLASS = 10078,
        // Named by Pokdeng's table login with no member of the same role above; their numbers are not known from the client.
        ServerRedisError = 10079,
        ServerSqlError = 10080,
    }

    /// <summary>
    /// Values are implicit, 0 to 3 in declaration order, so inserting a member shifts the later
    /// ones; Unable, as 0, is the default of an unset field.
    /// </summary>
    [Serializable]
    public enum ENetState
    {
        Unable,
        Normal,
        ConnectFailed,
        DisConnected,
    }

    /// <summary>
    /// Starts at 1, so the default 0 has no name.
    /// </summary>
    public enum ChatGroupType
    {
        friend = 1,
        world = 2
    }

    public enum ChatRetCode
    {
        /// <summary>
        /// Chat result codes start at 1000, well below ErrorCode's 10001 range.
        /// </summary>
        SpeakTimeNotEnough = 1000,
        SpeakTooQuick = 1001,
        SpeakTimeLowerThanFive = 1002,
        SpeakLevelNotSuitable = 1003,
        SpeakerSwitchClosed = 1004,
        SpeakerInnerServiceError = 1005,
        SpeakerChipsNotEnough = 1006,
    }

    /// <summary>
    /// Games are numbered 1 to 9, with no member for 0.
    /// </summary>
    public enum GameType
    {
        Nineke = 1,
        Dummy = 2,
        Baccarat = 3,
        Pokdeng = 4,
        Elephant = 5,
        Hilo = 6,
        WildDragon = 7,
        JungleSlot = 8,
        DragonTiger = 9
    }

    public enum ChatEmojiType
    {
        Bubble,
        Text,
    }

    public enum ClaimOp
    {
        ClaimOpPermit = 1,
        ClaimOpRefuse = 2,
        ClaimCancel = 3
    }

    /// <summary>
    /// States run from 1 to 8 without gaps, and 0 has no name.
    /// </summary>
    public enum ClaimState
    {
        ClientClaimStateCanCancelRequest = 1,
        ClientClaimStateCanChooseOperation = 2,
        ClientClaimStateReceivedFromFriend = 3,
        ClientClaimStateGiveFragmentSuccessful = 4,
        ClientClaimStateFriendRefuse = 5,
        ClientClaimStateHasRefuse = 6,
        ClientClaimStateCancel = 7,
        ClientClaimStateTimeout = 8
    }

    public enum GuideStepType
    {
        /// <summary>
        /// Lobby, as 0, is the default guide step.
        /// </summary>
        Lobby = 0,
        Promoter = 1,
        LuckyCard = 2,
    }
}

namespace Modules_Lobby
{
    /// <summary>
    /// Internal, so only code in this assembly can use it, unlike the public enums around it.
    /// </summary>
    internal enum FeedbackMsgType
    {
        FeedbackMsgType_Normal        = 0,
        FeedbackMsgType_Image         = 1,
        FeedbackMsgType_Finished      = 2,
    }

    public enum ImageUploadFuncType
    {
        feedback                      = 0,
    }
}

namespace Modules_Lobby
{
    public enum HotFixUpdateType
    {
        /// <summary>
        /// UpdateReserevd holds 0 and is therefore the default of an unset field.
        /// </summary>
        UpdateReserevd  = 0,
        CDNConfigChanged    = 1,
        HotUpdate           = 2,
    }
}

namespace Modules_Lobby
{
    public enum HotFixAudioType
    {
        Sound    = 0,
        Music    = 1,
    }

    /// <summary>
    /// UserData.promoterBinding: 0 while the player is bound to no promoter.
    /// </summary>
    public enum ePromoterBindState
    {
        ePromoterUnbind = 0,
    }

    /// <summary>
    /// DonateUserInfo.identity: 1 is an ordinary player, the only kind whose Line and Messenger
    /// contacts are shown (as UIDonateDetail also checks).
    /// </summary>
    public enum UserIdentity
    {
        Normal = 1,
    }
}
