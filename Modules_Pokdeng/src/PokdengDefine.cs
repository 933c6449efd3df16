/*
 * Defines the shared vocabulary of the Pokdeng module: enums for logout and stand-up reasons,
 * table and player status codes, login switches, control states, card types and bottom-panel
 * buttons, plus string keys for event traffic. The event keys are grouped as client requests,
 * server responses and failure responses, and almost every value is the class prefix plus the
 * constant's own name. Most enums give explicit numbers, so reordering their members leaves the
 * values unchanged. LogoutReason and the unnumbered members after Error are the exception.
 */
using UnityEngine;

namespace Modules_Pokdeng
{
    /// <summary>
    /// Only Error is given a number, so the rest count up from it: Normal is 1 and TimeOutOperate
    /// is 13. Inserting or moving a member shifts every value after it.
    /// </summary>
    public enum LogoutReason
    {
        Error = 0,
        Normal,       
        Duplicated,      
        OfflineTimeout,  
        SvrUpdate,       
        SvrStop,         
        KickOut,         
        Dismiss,         
        NotEnough ,      
        RaceEnd,           
        NotEnoughUser,
        NotEnoughLooker,
        Lock,
        TimeOutOperate
    }

    /// <summary>
    /// The values are even numbers with gaps, from 0 to 20. An int outside this set still casts to
    /// the enum without error but has no name, so these values are not usable as a dense index.
    /// </summary>
    public enum PokdengGameStatus
    {
        NotPlay = 0,
        IsReady = 2,
        PlayerBetting = 4,
        BankerDealPoker = 6,
        GameOver = 12,
        PlayerSpeaking = 14,
        DealerSpeaking = 16,
        NarrowFirst = 18,
        NarrowSecond = 20
    }

    /// <summary>
    /// No member is 0, so default(PokdengPlayerStatus) is an unnamed value.
    /// </summary>
    public enum PokdengPlayerStatus
    {
        SitDownButNotInGame = 1,
        InGameButNotBet = 2,
        Win = 5,
        Lose = 6,
        Draw = 7,
        //N 已经开始
        HasReady = 9,
        IsBetting = 10,
        HasBetted = 11,
        IsSpeaking = 12,
        HasSpoke = 13,
        IsAskingPoker = 14,
        StandUp = 15,
        HasRequestPoker = 16,
        /// <summary>
        /// GameOver and HasRequestPoker share the value 16. A switch cannot list both as separate
        /// case labels, and ToString on 16 can return either name.
        /// </summary>
        GameOver = 16,
    }

    /// <summary>
    /// The values run without gaps from 0 to 12, in declaration order.
    /// </summary>
    public enum StandReason 
    {
        STAND_REQ = 0,
        STAND_CHIP_NOT_ENOUGH = 1,
        STAND_OP_TIMEOUT = 2,
        STAND_OFFLINE_GAME_END = 3,
        STAND_USER_ESCAPE = 4,
        STAND_ERROR = 5,
        STAND_SYS_UPDATE = 6,
        STAND_SYS_STOP = 7,
        STAND_RACE_ADJUST = 8,
        STAND_LOCK = 9,
        STAND_BANKRUPT = 10,
        STAND_REPLACE = 11,
        STAND_MIN_PREEMPT = 12,
    }

    /// <summary>
    /// The members take the contiguous values 0 to 4.
    /// </summary>
    public enum PokdengLoginSwitch 
    {
        PreemptBanker = 0,          //N 预留为备选庄参与者
        GuessHand = 1,              //N 预猜牌型
        Jackpot = 2,                //N 开启Jackpot
        AutoPlay = 3,               //N 是否开启自动托管
        SafeBox = 4                 //Y 安全箱余额
    }

    /// <summary>
    /// The numbering starts at 1, so an unassigned field of this type holds 0, which matches no
    /// member.
    /// </summary>
    public enum PokdengControlStatus
    {
        Normal = 1,
        Pok = 2,
        Compare = 3,
        OnlyRequest= 4,
        CompareOrNot = 5
    }

    /// <summary>
    /// The values fall in steps of 10, from POK at 90 to HIGH_CARD at 40. Compared numerically, POK
    /// ranks highest and HIGH_CARD lowest. No member is 0.
    /// </summary>
    public enum PokdengCardType
    {
        POK = 90,
        THREE_OF_A_KIND = 80,
        STRAIGHT_FLUSH = 70,
        SAMLUEANG = 60,
        STRAIGHT = 50,
        HIGH_CARD = 40,
    }

    /// <summary>
    /// Because these are const fields, C# copies their values into every place that references them
    /// at compile time. Changing a string here only affects code that is recompiled.
    /// </summary>
    public static class PokdengEvent 
    {
        //TableBroadcast
        public const string SendPacket = "PokdengEvent.SendPacket";
        /// <summary>
        /// These keys carry table broadcast requests and their broadcast notifications.
        /// </summary>
        public const string ReqSysTableBroadcast = "PokdengEvent.ReqSysTableBroadcast";
        public const string ReqUserTableBroadcast = "PokdengEvent.ReqUserTableBroadcast";
        public const string SysTableBroadcast = "PokdengEvent.SysTableBroadcast";
        public const string UserTableBroadcast = "PokdengEvent.UserTableBroadcast";

        public const string ClickSwitchTable = "PokdengEvent.ClickSwitchTable";
        public const string OpenAutoPlayConfigWindow = "PokdengEvent.OpenAutoPlayConfigWindow";
        public const string OpenBankerMagicPanel = "PokdengEvent.OpenBankerMagicPanel";

        public const string EnterTableCameraAnimComplete = "PokdengEvent.EnterTableCameraAnimComplete";
        public const string OnSelfDrawCardEnd = "PokdengEvent.OnSelfDrawCardEnd";
        public const string OnStartDrawCard = "PokdengEvent.OnStartDrawCard";
        public const string DrawCardTimeEnd = "PokdengEvent.DrawCardTimeEnd";

        // Request
        public const string ReqLogin = "PokdengEvent.ReqLogin";
        public const string ReqLogout = "PokdengEvent.ReqLogout";
        public const string ReqBet = "PokdengEvent.ReqBet";
        public const string ReqRepeatBet = "PokdengEvent.ReqRepeatBet";
        public const string ReqMaxBet = "PokdengEvent.ReqMaxBet";
        public const string ReqReqCard = "PokdengEvent.ReqReqCard";
        public const string ReqDonReqCard = "PokdengEvent.ReqDonReqCard";
        public const string ReqPlayerPok = "PokdengEvent.ReqPlayerPok";
        public const string ReqPK = "PokdengEvent.ReqPK";
        public const string ReqReady = "PokdengEvent.ReqReady";
        public const string ReqSwitchTable = "PokdengEvent.ReqSwitchTable";
        public const string ReqHomeBack = "PokdengEvent.ReqHomeBack";
        public const string ReqAddToPreemptList = "PokdengEvent.ReqAddToPreemptList";
        public const string ReqRemoveFromPreemptList = "PokdengEvent.ReqRemoveFromPreemptList";
        public const string ReqStandUp = "PokdengEvent.ReqStandUp";
        public const string ReqSitDown = "PokdengEvent.ReqSitDown";
        public const string ReqCancelBanker = "PokdengEvent.ReqCancelBanker";
        public const string ReqPreemptBankerList = "PokdengEvent.ReqPreemptBankerList";
        public const string ReqPok = "PokdengEvent.ReqPok";
        public const string ReqDrawCard = "PokdengEvent.ReqDrawCard";

        // Response
        public const string LoginSuccess = "PokdengEvent.LoginSuccess";
        public const string ReLoginSuccess = "PokdengEvent.ReLoginSuccess";
        public const string LogoutSuccess = "PokdengEvent.LogoutSuccess";
        public const string GameStart = "PokdengEvent.GameStart";
        public const string PlayerSpeak = "PokdengEvent.PlayerSpeak";
        public const string PlayerBet = "PokdengEvent.PlayerBet";
        public const string DealCards = "PokdengEvent.DealCards";
        public const string DealOnePoker = "PokdengEvent.DealOnePoker";
        public const string PlayerDonotAskPoker = "PokdengEvent.PlayerDonotAskPoker";
        public const string PlayerPok = "PokdengEvent.PlayerPok";
        public const string BankerComparePokerResult = "PokdengEvent.BankerComparePokerResult";
        public const string GameOver = "PokdengEvent.GameOver";
        public const string ReadyToStart = "PokdengEvent.ReadyToStart";
        public const string PlayerIsReady = "PokdengEvent.PlayerIsReady";
        public const string PlayerLogin = "PokdengEvent.PlayerLogin";
        public const string PlayerPokSpeak = "PokdengEvent.PlayerPokSpeak";
        public const string PreemptBankerResult = "PokdengEvent.PreemptBankerResult";
        public const string QuickReadyToStart = "PokdengEvent.QuickReadyToStart";
        public const string RaceUserRank = "PokdengEvent.RaceUserRank";
        public const string RaceBlind = "PokdengEvent.RaceBlind";
        public const string PlayerStandUp = "PokdengEvent.PlayerStandUp";
        /// <summary>
        /// The value ends in RemoveFromPreemptListSucc rather than this constant's name, so
        /// listeners must subscribe through the constant, not a hand-written string.
        /// </summary>
        public const string CancelPreemptListSucc = "PokdengEvent.RemoveFromPreemptListSucc";
        public const string NotifyBankerAutoBuyin = "PokdengEvent.NotifyBankerAutoBuyin";
        public const string NotifyBankerNotEnough = "PokdengEvent.NotifyBankerNotEnough";
        public const string NoticePreemptResult = "PokdengEvent.NoticePreemptResult";   
        public const string RefusePreemptBankerSucc = "PokdengEvent.RefusePreemptBankerSucc";
        public const string AskForCard = "PokdengEvent.AskForCard";
        public const string BroadcastPreemptList = "PokdengEvent.BroadcastPreemptList";
        /// <summary>
        /// The value ends in BroadcastDrawCard, not BroadcastStartDrawCard. Code matching on raw
        /// strings has to use that text.
        /// </summary>
        public const string BroadcastStartDrawCard = "PokdengEvent.BroadcastDrawCard";
        public const string BroadcastDrawCardFinish = "PokdengEvent.BroadcastDrawCardFinish";

        //Response Failed
        public const string LoginFail = "PokdengEvent.LoginFail";
        public const string LogoutFail = "PokdengEvent.LogoutFail";
        public const string PlayerBetFail = "PokdengEvent.PlayerBetFail";
        public const string PlayerDonotAskPokerFail = "PokdengEvent.PlayerDonotAskPokerFail";
        public const string PlayerPokFail = "PokdengEvent.PlayerPokFail";
        public const string PokerPKFail = "PokdengEvent.PokerPKFail";
        public const string ReadyFail = "PokdengEvent.ReadyFail";
        public const string PreemptBankerFail = "PokdengEvent.PreemptBankerFail";
        public const string CancelPreemptBankerFail = "PokdengEvent.CancelPreemptBankerFail";
        public const string PlayerStandUpFail = "PokdengEvent.PlayerStandUpFail";
        public const string PlayerSitDownFail = "PokdengEvent.PlayerSitDownFail";
        public const string RemoveFromPreemptListFail = "PokdengEvent.RemoveFromPreemptListFail";
        public const string HomeBackFail = "PokdengEvent.HomeBackFail";
        public const string RefusePreemptBankerFail = "PokdengEvent.RefusePreemptBankerFail";
        public const string PreemptBankerListFail = "PokdengEvent.PreemptBankerListFail";
        public const string RepeatBetFail = "PokdengEvent.RepeatBetFail";
        public const string MaxBetFail = "PokdengEvent.MaxBetFail";
        
    }

    /// <summary>
    /// The numbering starts at 1, so a default value of 0 is none of the three buttons.
    /// </summary>
    public enum DownPanelBtnType 
    {
        Quit = 1,
        Switch = 2,
        Stand = 3,      
    }
    
}
