/*
 * Declares two enums of named integer broadcast codes: one numbered 0 to 19 without gaps, the
 * other 0 to 28 with no member at 20. Every member has an explicit value, so reordering or
 * inserting members leaves existing codes unchanged.
 */
namespace Modules_Lobby
{
    public enum BroadcastTypeWideCompatible
    {
        NewDay = 0,
        AllStop = 1,
        Update = 2,
        GiftFile = 3,
        TestNetwork = 4,
        AllSystemSpeaker = 5,
        MaxMore = 6,
        ForceUpdate = 7,
        TurntableDraw = 8,
        WeeklyRankRefresh = 9,
        HundredHiloInRoomJackpot = 10,
        WildDragonHitJackpot = 11,
        WildDragonBigWin = 12,
        ChargeLotteryJackpot = 13,
        JungleSlotsHitJackpot = 14,
        JungleSlotsBigWin = 15,
        LuckyPayOpen = 16,
        LuckyPayNextPeriodOpen = 17,
        LuckyPayCodeSoldOut = 18,
        HotFixUpdate = 19,
    }

    public enum BroadcastTypeScopeCompatible
    {
        Chips = 0,
        Gem = 1,
        TaskFinished = 2,
        LvUp = 3,
        ExpChanged = 4,
        Reply = 5,
        Mail = 6,
        Roulette = 7,
        Like = 8,
        Delivered = 9,
        Props = 10,
        Box = 11,
        Chat = 12,
        Lock = 13,
        Activity = 14,
        Bankrupt = 15,
        RedDot = 16,
        RepoChanged = 17,
        BankruptPackDeliver = 18,
        PokdengTableUnlock = 19,
        /// <summary>
        /// Numbering jumps from 19 to 21, so casting 20 to this enum gives a value with no name,
        /// and ToString returns "20".
        /// </summary>
        Switch = 21,
        LogSwitch = 22,
        Foca = 23,
        FocaTask = 24,
        VipExtReward = 25,
        LocalPay = 26,
        UploadLog = 27,
        ExchangeGuideTrigger = 28,
    }
}
