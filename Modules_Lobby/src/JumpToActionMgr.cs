/*
 * Turns a jump request into an action: opening a lobby window, entering a game, or opening an
 * external link. Each JumpTo call with a non-null item first empties the AutoPopupController
 * queue, then switches on the item's type. Game types go to EnterGame. It checks GameIsEnable,
 * gathers the game's module name, download state and enter event, and closes room lists through
 * the event center. It then either offers a download dialog or fires the enter event. GoToCharge
 * chooses between the gift pack center and the store, and routes the choice through JumpTo.
 */
using Modules_HotFix;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Modules_Lobby
{
    public class JumpToActionMgr
    {
        /// <summary>
        /// Builds an item with no options. That is enough for every type except HttpLink, which
        /// reads options.
        /// </summary>
        public static void JumpTo(JumpToActionType actionType)
        {
            JumpActionItem jumpActionItem = new JumpActionItem { typ = actionType };
            JumpTo(jumpActionItem);
        }

        /// <summary>
        /// Casts the raw integer to the enum with no range check. A value that matches no handled
        /// member reaches the default case and is only logged.
        /// </summary>
        public static void JumpTo(int actionType)
        {
            JumpActionItem jumpActionItem = new JumpActionItem { typ = (JumpToActionType)actionType };
            JumpTo(jumpActionItem);
        }

        public static void JumpTo(JumpActionItem actionItem)
        {
            // A null item returns here, before the auto popup queue is cleared.
            if (actionItem == null)
                return;

            // The auto popup that is currently showing still finishes. When it calls Check
            // afterwards, the queue is empty, so no further auto popups appear after a jump.
            AutoPopupController.Instance.ClearAutoPopupQueue();

            switch (actionItem.typ)
            {
                // The three welfare types open the same window on the given tab. WelfareCenter
                // opens it without a tab argument.
                case JumpToActionType.SignIn: //Sign-in 签到活动
                    UIWelfareCenter.Instance.Open(WelfareType.SignIn);
                    break;
                case JumpToActionType.OnlineReward: //Online Reward 在线奖励活动
                    UIWelfareCenter.Instance.Open(WelfareType.OnlineReward);
                    break;
                case JumpToActionType.NoviceReward: //New player reward期间奖励界面
                    UIWelfareCenter.Instance.Open(WelfareType.NoviceReward);
                    break;
                case JumpToActionType.WelfareCenter: //福利中心//大厅签到按钮、福利按钮
                    UIWelfareCenter.Instance.Open();
                    break;

                case JumpToActionType.GitPkgCenter:  // 礼包中心
                    UIGiftPackCenter.Instance.Open();
                    break;

                case JumpToActionType.FirstRechargeGiftPkg: // 首充礼包
                    UIFirstCharge.Instance.Open();
                    break;

                case JumpToActionType.TimeLimitedGiftPkg:  // 限时礼包
                    UIFlashSale.Instance.Open();
                    break;

                case JumpToActionType.HappyPlayGiftPkg:
                    UIJoyPlayGiftPack.Instance.Open();
                    break;
                case JumpToActionType.ChipsSend:  // 发送转账
                    UIDonate.Instance.Open();
                    break;

                case JumpToActionType.Email: // 邮件
                    UIMail.Instance.Open();
                    break;

                case JumpToActionType.Rank: // 排行
                    UIRankList.Instance.Open();
                    break;

                case JumpToActionType.Task: // 任务
                    UITask.Instance.Open();
                    break;

                case JumpToActionType.Store:  // 商店
                    UIPayment.Instance.Open();
                    break;

                case JumpToActionType.HallChat: // 大厅聊天
                    // Hall chat opens only while the lobby window is open. Otherwise nothing
                    // happens.
                    if (!UILobby.Instance.IsOpened)
                        break;

                    UIGlobalChat.Instance.Open();
                    break;

                case JumpToActionType.ExchangeStore: // 交易市场
                    // Opens only when LobbyMgr allows the lucky card feature. Otherwise the jump
                    // does nothing apart from having cleared the popup queue.
                    if (LobbyMgr.Instance.IsShowLuckyCardFunc())
                    {
                        UILuckyCard.Instance.Open();
                    }
                    break;
                case JumpToActionType.Feedback:  //反馈
                    UIFeedback.Instance.Open();
                    break;
                case JumpToActionType.Vip:
                    UIVip.Instance.Open();
                    break;
                case JumpToActionType.RankActivity:
                    UIRankActivity.Instance.Open();
                    break;
                case JumpToActionType.LuckyCharge:
                    // Gated the same way: nothing opens when lucky charge is reported closed.
                    if (LobbyMgr.Instance.IsLuckyChargeOpen())
                    {
                        UILuckyCharge.Instance.Open();
                    }
                    break;
                case JumpToActionType.NinekeThreeCards:         // Nineke 三张
                case JumpToActionType.NinekeFourHundred:        // Nineke 四百
                case JumpToActionType.Dummy:                    // 挨淋
                case JumpToActionType.Pokdeng:                  // 博灯
                case JumpToActionType.Baccarat:                 // 百家乐
                case JumpToActionType.Elephant:                 // 像主
                case JumpToActionType.Hilo:                     // 大小
                case JumpToActionType.WildDragon:               // 野龙
                case JumpToActionType.JungleSlot:               // 森林
                case JumpToActionType.DragonTiger:              // 龙虎
                    // All ten game types share EnterGame, which returns early for the types that
                    // GameIsEnable rejects.
                    EnterGame(actionItem.typ);
                    break;
                case JumpToActionType.HttpLink:
                    // Only this case reads options, so the item must carry them. Items built by
                    // the enum or int overloads have none.
                    CDebug.Log("[JumpToActionMgr JumpTo] link = {0} fansPageId = {1}", actionItem.options.link, actionItem.options.fansPageId);
                    if (IsFacebookUrl(actionItem.options.link))
                    {
                        DummyWorld.NativeInterface.OpenFacebookPages(actionItem.options.link, $"fb://page/{actionItem.options.fansPageId}");
                    }
                    else if (IsLineUrl(actionItem.options.link))
                    {
                        DummyWorld.NativeInterface.OpenChatWindowWithLineId(actionItem.options.link);
                    }
                    else
                    {
                        // Any link that passes neither substring check is handed to the system
                        // through Application.OpenURL.
                        UnityEngine.Application.OpenURL(actionItem.options.link);
                    }
                    break;
                default:
                    // Unhandled types are only logged, so nothing opens.
                    UnityEngine.Debug.Log("ButtonActionType = " + actionItem.typ);
                    break;
            }
        }

        /// <summary>
        /// Both routes go through JumpTo, so this also clears the auto popup queue.
        /// </summary>
        public static void GoToCharge()
        {
            // 先看下礼包中心是否开启，若礼包中心开启以礼包中心打开，未开启则打开商城界面
            if (LobbyMgr.Instance.IsGiftCenterOpen())
            {
                JumpTo(JumpToActionType.GitPkgCenter);
            }
            else
            {
                JumpTo(JumpToActionType.Store);
            }
        }

        private static bool IsFacebookUrl(string url)
        {
            string str = "www.facebook.com";
            return url.Contains(str);
        }

        /// <summary>
        /// Same substring test as IsFacebookUrl, against a different host string.
        /// </summary>
        private static bool IsLineUrl(string url)
        {
            string str = "page.line.me";
            return url.Contains(str);
        }

        /// <summary>
        /// Resolves the game's module and entry event, then either asks for a download or enters
        /// the game. It returns quietly for disabled types and for types with no module name.
        /// </summary>
        static void EnterGame(JumpToActionType typ)
        {
            // Disabled types return here, before any logging, dialog or event.
            if (!GameIsEnable(typ))
                return;

            // The empty defaults matter. A type the switch below does not list keeps moduleName
            // empty and stops at the check after the log.
            string moduleName = string.Empty;
            string gameName = string.Empty;
            bool isDownload = false;
            string eventName = string.Empty;

            switch (typ)
            {
                case JumpToActionType.NinekeThreeCards: // Nineke 三张
                    moduleName = LobbyMgr.Instance.GetGameModuleName(GameType.Nineke);
                    isDownload = LobbyMgr.Instance.ChackGameModuleIsDownloadByType(GameType.Nineke);
                    gameName = DummyWorld.Language.GetText("GameName.nineke");
                    eventName = "EventNames.EnterNineke";
                    break;
                case JumpToActionType.NinekeFourHundred: // Nineke 四百
                    Global.EnterNinekeTableListType = 1; // 1-四百
                    moduleName = LobbyMgr.Instance.GetGameModuleName(GameType.Nineke);
                    isDownload = LobbyMgr.Instance.ChackGameModuleIsDownloadByType(GameType.Nineke);
                    gameName = DummyWorld.Language.GetText("GameName.nineke");
                    eventName = "EventNames.EnterNineke";
                    break;
                case JumpToActionType.Dummy: // 挨淋
                    moduleName = LobbyMgr.Instance.GetGameModuleName(GameType.Dummy);
                    isDownload = LobbyMgr.Instance.ChackGameModuleIsDownloadByType(GameType.Dummy);
                    gameName = DummyWorld.Language.GetText("GameName.dummy");
                    eventName = "EventNames.EnterDummy";
                    break;
                case JumpToActionType.Pokdeng: // 博灯
                    moduleName = LobbyMgr.Instance.GetGameModuleName(GameType.Pokdeng);
                    isDownload = LobbyMgr.Instance.ChackGameModuleIsDownloadByType(GameType.Pokdeng);
                    gameName = DummyWorld.Language.GetText("GameName.pokdeng");
                    eventName = "EventNames.EnterPokdeng";
                    break;
                case JumpToActionType.Baccarat: // 百家乐
                    moduleName = LobbyMgr.Instance.GetGameModuleName(GameType.Baccarat);
                    isDownload = LobbyMgr.Instance.ChackGameModuleIsDownloadByType(GameType.Baccarat);
                    gameName = DummyWorld.Language.GetText("GameName.baccarat");
                    eventName = "EventNames.EnterBACCARAT";
                    break;
                case JumpToActionType.Elephant: // 像主
                    moduleName = LobbyMgr.Instance.GetGameModuleName(GameType.Elephant);
                    isDownload = LobbyMgr.Instance.ChackGameModuleIsDownloadByType(GameType.Elephant);
                    gameName = DummyWorld.Language.GetText("GameName.elephant");
                    eventName = "EventNames.EnterElephant";
                    break;
                case JumpToActionType.WildDragon: // 野龙
                    moduleName = LobbyMgr.Instance.GetGameModuleName(GameType.WildDragon);
                    isDownload = LobbyMgr.Instance.ChackGameModuleIsDownloadByType(GameType.WildDragon);
                    gameName = DummyWorld.Language.GetText("GameName.wildDragon");
                    eventName = "LobbyEventNames.EnterWildDragon";
                    break;
                case JumpToActionType.Hilo: // 大小
                    moduleName = LobbyMgr.Instance.GetGameModuleName(GameType.Hilo);
                    isDownload = LobbyMgr.Instance.ChackGameModuleIsDownloadByType(GameType.Hilo);
                    gameName = DummyWorld.Language.GetText("GameName.hilo");
                    eventName = "EventNames.EnterHilo";
                    break;
                case JumpToActionType.JungleSlot: // 森林
                    moduleName = LobbyMgr.Instance.GetGameModuleName(GameType.JungleSlot);
                    isDownload = LobbyMgr.Instance.ChackGameModuleIsDownloadByType(GameType.JungleSlot);
                    gameName = DummyWorld.Language.GetText("GameName.jungleSlot");
                    eventName = "LobbyEventNames.EnterJungleSlot";
                    break;
                case JumpToActionType.DragonTiger: // 龙虎
                    moduleName = LobbyMgr.Instance.GetGameModuleName(GameType.DragonTiger);
                    isDownload = LobbyMgr.Instance.ChackGameModuleIsDownloadByType(GameType.DragonTiger);
                    gameName = DummyWorld.Language.GetText("GameName.dragonTiger");
                    eventName = "LobbyEventNames.EnterDragonTiger";
                    break;
                default:
                    break;
            }

            CDebug.Log("[JumpToActionMgr EnterGame] moduleName = {0} gameName = {1} typ = {2}", moduleName, gameName, typ);

            // Also stops when GetGameModuleName returns an empty name, before the room list is
            // closed.
            if (string.IsNullOrEmpty(moduleName))
                return;

            // Room lists are closed before either outcome, so they close even when only the
            // download dialog follows.
            DummyWorld.EventCenter.Invoke("LobbyEventNames.EvtCloseRoomListWithEnterGamme", null);

            // 判断游戏是否下载
            if (!isDownload)
            {
                //弹出游戏下载提示框
                UIDialogNormalData data = new UIDialogNormalData();
                // The localized game name is formatted into the download tip.
                data.content = DummyWorld.Language.GetText("Task.downloadGameTip", gameName);
                data.confirmText = DummyWorld.Language.GetText("Common.download");
                // moduleName is captured for later, and the download event fires only if the
                // player confirms. This method does not enter the game after a download; a new
                // jump is needed.
                data.confirmCallback = () =>
                {
                    DummyWorld.EventCenter.Invoke("LobbyEventNames.EVT_LOBBY_DOWNLOAD_GAME", moduleName);	//发送游戏下载事件
                };
                UIDialogNormal.Show(data);
                return;
            }

            // Nineke游戏是通过game参数类型区分nineke previous和new
            if (typ == JumpToActionType.NinekeThreeCards || typ == JumpToActionType.NinekeFourHundred)
            {
                byte game = typ == JumpToActionType.NinekeThreeCards ? (byte)4 : (byte)6;
                DummyWorld.EventCenter.Invoke(eventName, game);
            }
            else
            {
                // Games other than the two Nineke types send their enter event with a null
                // payload.
                DummyWorld.EventCenter.Invoke(eventName, null);
            }
        }

        /// <summary>
        /// Returns false for exactly four types: NinekeFourHundred, NinekeThreeCards, WildDragon
        /// and JungleSlot. Every other value returns true, including non-game types. For example,
        /// Dummy gives true and WildDragon gives false.
        /// </summary>
        public static bool GameIsEnable(JumpToActionType actionType)
        {
            return actionType != JumpToActionType.NinekeFourHundred &&
                actionType != JumpToActionType.NinekeThreeCards &&
                actionType != JumpToActionType.WildDragon &&
                actionType != JumpToActionType.JungleSlot;
        }
    }
}
