namespace Modules_Dummy 
{
    /// <summary>
    /// Starts at 1, so the default value 0 is not a named member.
    /// </summary>
    public enum DownPanelBtnType {
        Quit = 1,
        Switch = 2,
        Stand = 3,
    }

    /// <summary>
    /// Values 0 to 12 in declaration order; the default, 0, is NotPlayerStart.
    /// </summary>
    public enum DummyPlayerStatus {
        NotPlayerStart = 0,
        Ready = 1,
        QuickStartReady = 2,
        WaitSpeak = 3,
        SpeakFirstPhrase = 4,
        SpeakFirstPhraseReqCard = 5,
        SpeakShow2Q = 6,
        SpeakCreCard = 7,
        ReqReqCard = 8,
        SpeakLastPhrase = 9,//打牌
        SpeakStoreCard = 10,
        SpeakDropCard = 11,
        GameOver = 12,
    }

    public enum DummyDownPanelClickType {
        Return = 0,
        Rule = 1,
        Setting = 2,
        Switch = 3,
    }

    /// <summary>
    /// Punish causes use the 0x1000 range and award causes the 0x2000 range; the values are
    /// explicit codes.
    /// </summary>
    public enum DummyPunishPackageCause : uint {
        DiscardHead = 0x1001,//弃大
        Discard2 = 0x1002,//弃2
        DiscardQ = 0x1003,//弃Q
        BePunish2 = 0x1004,//被罚2
        BePunishQ = 0x1005,//被罚Q
        DiscardDummy = 0x1006,//弃虎牌
        DiscardDCombo = 0x1007,//弃对
        Bomb = 0x1008,//炸弹
        Zero = 0x1009,//0牌
    }

    /// <summary>
    /// Values do not follow declaration order (Win2 is 0x2008, UniformContWIN is 0x2010, 0x2003 is
    /// not used); keep each code as it is when adding members.
    /// </summary>
    public enum DummyAwardPackageCause : uint {
        None = 0,
        GetHeadCard = 0x2001,//奖励大牌
        WinDummy = 0x2002,//获得虎牌
        Win2 = 0x2008,//获得2
        WinQ = 0x2009,//获得Q
        ContentWin = 0x2004,//把牌一样赢对方
        UniformWin = 0x2005,//花色一样赢对方
        Show2Q = 0x2006,//明牌赢2QS SA HA
        win = 0x2007,//胜利
        UniformContWIN = 0x2010,//首次20点C花色获得
    }

    /// <summary>
    /// Suit values 0 to 3 follow declaration order.
    /// </summary>
    public enum DummyPokerType {
        Diamond = 0,
        Club = 1,
        Heart = 2,
        Spade = 3,
    }

    public enum DummyControlPanelClickType {
        Discard = 0,
        ReqCard = 1,
        SaveCard = 2,
        LayCard = 3,
        CreateCard = 4,
        Show2Q = 5,
        Confirm = 6,
        Cancel = 7,
        Complete = 8,
        Ready = 9,
        CancelShow2Q = 10,
        CancelComplete = 11,
        AutoComplete = 12,
    }

    public enum DummyShowStatus {
        NotShow2Q = 0,//没有拥有2SA 2HA or 2SA 2HA have been show
        Show2QLeft2Q = 1,//拥有2SA 2HA未show但下一个阶段requestcard会导致明牌取消则为显示取消2Q按钮
        Show2QLeft2 = 2,//拥有 2SA 2HA 未明牌 下一个阶段为 confirmcreate时需显示
        Show2QLeftQ = 3,//拥有 2SA 2HA 未明牌 下一个阶段为 dropcard时需显示
    }
        
    /// <summary>
    /// Starts at 1, so an unset field of this type, 0, matches no member.
    /// </summary>
    public enum DummyGameStatus {
        Idle       = 1,   // 定时状态
        CountDown  = 2,   // 倒计时
        Playing    = 3,   // 游戏中
        GameOver   = 4,   // 游戏结束
        Ready      = 5,   // 强退后等待下一局开始
    }
    
    public enum DummyControlRecommendStatus
    {
        RecommendNormal = 0,
        RecommendCreate = 1,
        RecommendLay = 2,
        RecommendSave = 3,
    }
    
    /// <summary>
    /// Values are implicit (0, 1, 2); inserting a member shifts the ones after it.
    /// </summary>
    public enum DummyControllerState
    {
        ReadyState = 0,
        CreateState,
        LayState,
    }
    
    public enum DummyControlPanelStart {
        Create = 0,
        ConfirmCreateCard = 1,
        Operate = 2,
        ConfirmLayCard = 3,
        ConfirmSaveCard = 4,
        ConfirmDiscard = 5, // 弃牌
        CompleteHand = 6,   // 完成摆牌
        Ready = 7,          // 准备
        Show2Q = 8,         // 明牌2Q
        AutoComplete = 9,   // 自动摆牌
        Nonmal = 10 // some btn is visible.
    }
    
    /// <summary>
    /// None is 4, not 0, so an unset field of this type reads as CreateCardPhrase.
    /// </summary>
    public enum DummyControlPhraseStatus {
        CreateCardPhrase = 0,//创牌阶段
        SaveCardPhrase = 1,//存储阶段
        LayCardPhrase = 2,//摆牌阶段
        Discard = 3,
        None = 4,
    }
    
    /// <summary>
    /// Values are implicit, from Error = 0 up to TimeOutOperate = 13; inserting or reordering
    /// members renumbers every later one.
    /// </summary>
    public enum LogoutReason {
            /// <summary>
            /// 运行错误
            /// </summary>
            Error = 0,
            /// <summary>
            /// 正常退出
            /// </summary>
            Normal,

            /// <summary>
            /// 重复登录
            /// </summary>
            Duplicated,

            /// <summary>
            /// 旁观超时
            /// </summary>
            OfflineTimeout,

            /// <summary>
            /// 服务器升级
            /// </summary>
            SvrUpdate,

            /// <summary>
            /// 服务器关闭
            /// </summary>
            SvrStop,

            /// <summary>
            /// 踢下线
            /// </summary>
            KickOut,

            /// <summary>
            /// 解散房间
            /// </summary>
            Dismiss,

            /// <summary>
            /// 筹码不够被清除
            /// </summary>
            NotEnough,

            /// <summary>
            /// 游戏正常结束
            /// </summary>
            RaceEnd,

            /// <summary>
            /// 人数不Vipfull被清除
            /// </summary>
            NotEnoughUser,

            /// <summary>
            /// 旁观人数不足被清除
            /// </summary>
            NotEnoughLooker,
            /// <summary>
            /// 通道锁定，魔豆不足、等级不足等
            /// </summary>
            Lock,
            /// <summary>
            /// 操作超时
            /// </summary>
            TimeOutOperate,
    }
    
    /// <summary>
    /// Explicit values 0 to 11 with no gaps.
    /// </summary>
    public enum StandReason
    {
        
            /// <summary>
            /// 玩家主动退出: 用户自己点击退出按钮
            /// </summary>
            STAND_REQ = 0,
            /// <summary>
            /// 做庄金币不足: 对于庄家从金额池扣，金额池不够扣，就会强制让用户退出
            /// </summary>
            STAND_CHIP_NOT_ENOUGH = 1,
            /// <summary>
            /// 玩家不操作: 当玩家累计N回合不操作时 系统强制退出
            /// </summary>
            STAND_OP_TIMEOUT = 2,
            /// <summary>
            /// 离线局已打完: SOP内部在游戏过程中会离线处理，这种情况只在游戏结算之后，系统强退离线用户 禁入排队
            /// </summary>
            STAND_OFFLINE_GAME_END = 3,
            /// <summary>
            /// 比赛结束正常退出: 比赛总局数打完 正常退出玩家
            /// </summary>
            STAND_USER_ESCAPE = 4,
            /// <summary>
            /// 流程异常: 服务器内部出问题
            /// </summary>
            STAND_ERROR = 5,
            /// <summary>
            /// 系统升级: 顺序服务器升级，先挤到大厅，再更新
            /// </summary>
            STAND_SYS_UPDATE = 6,
            /// <summary>
            /// 系统告警中止: 游戏服务器中断或告警中断，系统不再开局，游戏结算完之后，强制退出
            /// </summary>
            STAND_SYS_STOP = 7,
            /// <summary>
            /// 调牌被清出去
            /// </summary>
            STAND_RACE_ADJUST = 8,
            /// <summary>
            /// 通道锁定被清出
            /// </summary>
            STAND_LOCK = 9,

        /// <summary>
        /// 赢光被清出去
        /// </summary>
        STAND_BANKRUPT = 10,

        /// <summary>
        /// 单个牌桌时候被移除
        /// </summary>
        STAND_REPLACE = 11,
    }

}
