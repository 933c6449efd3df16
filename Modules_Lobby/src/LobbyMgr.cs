/*
 * Keeps the lobby's per-user state: the list of enterable games built from hot-fix modules, and a
 * per-uid cache of the server's hall/info response with red dots, feature switches, pop-up
 * frequencies, jackpots, banners and timer values. GetLobbyInfoData queues callbacks and starts
 * RequestLobbyInfo, which parses the response into LobbyInfoData, stores it under the current uid
 * and hands it to every queued callback. The getters return the cached collections directly, so
 * the red-dot and switch updaters change the cache in place and raise EventCenter events for the
 * UI. Init must run before the game lookups. ClearData drops all cached state and leaves any
 * request in flight with nowhere to deliver.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;
using ValleZo;
using ValleZo.Success.Scripts;
using Modules_HotFix;

namespace Modules_Lobby
{
    /// <summary>
    /// Singleton created on first access. Every cache lookup reads Global.user.uid at call time, so
    /// results follow whichever user is currently logged in.
    /// </summary>
    public class LobbyMgr
    {
        private static LobbyMgr _instance = null;

        public static LobbyMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LobbyMgr();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Enterable games built by Init and reordered by LobbyEnterItemSort. GetEnterGameData
        /// returns this same list, not a copy.
        /// </summary>
        private List<EnterGameItemData> _gameList = new List<EnterGameItemData>();
        /// <summary>
        /// Parsed hall info per uid. The getters hand out the dictionaries inside these objects, so
        /// writes made through them change the cache itself.
        /// </summary>
        private Dictionary<int, LobbyInfoData> _lobbyCacheData = new Dictionary<int, LobbyInfoData>();
        /// <summary>
        /// Raw info JSON last stored per uid. Each new response is compared with it, so an
        /// identical payload is not parsed or dispatched again.
        /// </summary>
        private Dictionary<int, string> _lobbyCacheStrList = new Dictionary<int, string>();
        /// <summary>
        /// Callbacks waiting for the next successful hall/info response, emptied after they run.
        /// ClearData replaces this list object, and RequestLobbyInfo uses that to recognise
        /// responses sent before the clear.
        /// </summary>
        private List<Action<LobbyInfoData>> _lobbyInfoCallbackList = new List<Action<LobbyInfoData>>();
        /// <summary>
        /// True while a hall/info request is outstanding. It lets GetLobbyInfoData queue a non-null
        /// callback instead of sending a second request.
        /// </summary>
        private bool _isRequestLobbyInfoStatus = false;
        /// <summary>
        /// The LobbyInfoData object whose timeLimited was last converted, so the same object is
        /// never shifted twice.
        /// </summary>
        private LobbyInfoData _flashSaleTimeCheckedData = null;

        public void Init()
        {
            HotFixManager hotFixManager = Modules_HotFix.Main.HotFixMgr;
            List<ABMD5Module> modules = hotFixManager.GetGameModuleList(true);
            // A new list replaces the old one. Sort values bound by LobbyEnterItemSort are lost,
            // and callers holding the previous list keep the old entries.
            _gameList = new List<EnterGameItemData>();
            for (int i = 0; i < modules.Count; i++)
            {
                ABMD5Module md5Module = modules[i];
                // Disabled modules get no entry. shouldDownload is asked of the hot-fix manager
                // only when hot fix is enabled; otherwise every entry counts as already present.
                if (md5Module.IsEnable)
                {
                    // The module's GameType is cast to the GameType enum. ModuleName becomes
                    // gameName, which GetGameItemByName and LobbyEnterItemSort compare against.
                    EnterGameItemData data = new EnterGameItemData((GameType) md5Module.GameType, md5Module.ModuleName, md5Module.GameAnimeName, md5Module.FullModule, md5Module.PlayAnimeName);
                    if (ModuleSettings.Instance.HotFixEnable)
                    {
                        data.shouldDownload = hotFixManager.ShouldDownloadModule(md5Module.ModuleName);
                    }
                    else
                    {
                        data.shouldDownload = false;
                    }
                    _gameList.Add(data);
                }
            }

            Singleton<RoomBroadcastUtil>.Instance.Init();
        }

        /// <summary>
        /// 进入游戏
        /// </summary>
        public void LobbyToGame()
        {

        }


        public void GameToLobby()
        {

        }

        public List<EnterGameItemData> GetEnterGameData()
        {
            return _gameList;
        }

        /// <summary>
        /// Linear search returning the first entry of this type, or null when there is none,
        /// including before Init has run.
        /// </summary>
        public EnterGameItemData GetGameItemByType(GameType gameType)
        {
            for (int i = 0; i < _gameList.Count; i++)
            {
                if (_gameList[i].gameType == gameType)
                {
                    return _gameList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Three packaged module names are replaced by their game names, and the result is
        /// lowercased and compared exactly with gameName. For example, "dragonSlots" becomes
        /// "wilddragon" and "Hilo" becomes "hilo". A null moduleName passes the comparisons but
        /// throws at ToLower.
        /// </summary>
        public EnterGameItemData GetGameItemByName(string moduleName)
        {
            /// 打包的模块名与游戏名区别较大 需要区分开
            if (moduleName == "dragonSlots") moduleName = "wilddragon";
            if (moduleName == "hundredHilo") moduleName = "hilo";
            if (moduleName == "jungleSlots") moduleName = "jungleslots";
            moduleName = moduleName.ToLower();
            for (int i = 0; i < _gameList.Count; i++)
            {
                if (_gameList[i].gameName == moduleName)
                {
                    return _gameList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the module of the entry for this type, or an empty string when the type is not
        /// in the list.
        /// </summary>
        public string GetGameModuleName(GameType gameType)
        {
            EnterGameItemData data = GetGameItemByType(gameType);
            if (data != null)
            {
                return data.module;
            }
            return "";
        }

        /// <summary>
        /// True only when the game is listed and its module needs no download. An unknown type
        /// gives false, the same as a game still to download.
        /// </summary>
        public bool ChackGameModuleIsDownloadByType(GameType gameType)
        {
            EnterGameItemData data = GetGameItemByType(gameType);
            if (data != null)
            {
                return !data.shouldDownload;
            }
            return false;
        }

        /// <summary>
        /// When a cache exists for the current uid, the callback runs at once with the cached data.
        /// A non-null callback is then also queued and runs again when a response with changed data
        /// arrives. While a request is outstanding, a non-null callback only waits. A null callback
        /// is never queued and always starts a new request.
        /// </summary>
        public void GetLobbyInfoData(Action<LobbyInfoData> succeCallback = null, Action failCallback = null)
        {
            CDebug.Log(DebugType.Success, "[LobbyMgr GetLobbyInfoData] _lobbyCacheData.ContainsKey(Global.user.uid) = {0}  uid = {1} _isRequestLobbyInfoStatus = {2}", _lobbyCacheData.ContainsKey(Global.user.uid), Global.user.uid, _isRequestLobbyInfoStatus);
            if (_lobbyCacheData.ContainsKey(Global.user.uid))
            {
                if (succeCallback == null) { }
                else
                succeCallback(_lobbyCacheData[Global.user.uid]);
            }

            if (succeCallback != null)
            {
                _lobbyInfoCallbackList.Add(succeCallback);
            }

            if (_isRequestLobbyInfoStatus && succeCallback != null)
                return;

            RequestLobbyInfo(succeCallback);
        }

        /// <summary>
        /// The callback is always non-null, so it only queues while a request is outstanding. With
        /// cached data it also runs at once on the cache, recomputing review state, timers and red
        /// dots.
        /// </summary>
        public void RefreshLobbyInfo()
        {
            GetLobbyInfoData((agr) =>
            {
                OnRequestLobbyInfoSucceCallback(agr);
            });
        }

        /// <summary>
        /// Runs only when local pay switches from off to on, preloading gift package and payment
        /// channel data.
        /// </summary>
        public void OnLocalPayOpen()
        {
            GiftPackageInfo.PreLoadData();
            Singleton<PaymentInfo>.Instance.GetPaymentChannelData();
        }

        /// <summary>
        /// The review flag is set only when the server reports review and the installed versionCode
        /// is above the store's. With the flag set and store code 120, local 121 gives true and
        /// local 120 gives false. OnLocalPayOpen fires only on a change of enableLocalPay from 0 to
        /// 1. A null info skips these steps but still recomputes timers and red dots from the
        /// cache.
        /// </summary>
        public void OnRequestLobbyInfoSucceCallback(LobbyInfoData info)
        {
            if (info != null)
            {
                GameGlobal.isReviewEnv = info.isReviewEnv && GameSettings.Instance.versionCode > info.storeVersionCode;
                int lastEnableLocalPay = Global.user.enableLocalPay;
                Global.user.enableLocalPay = info.enableLocalPay ? 1 : 0;
                if (lastEnableLocalPay == 0 && Global.user.enableLocalPay == 1)
                {
                    OnLocalPayOpen();
                }
            }


            // Timers are turned into end times before the red dots below, because IsFlashSaleOpen
            // compares the flash sale end time with now.
            FalshSaleTimeAddCurrentTime();
            LuckyChargeTimeAddCurrentTime();
            UpdateWelfareCenterRedDot();
            UpdateTaskRedDot();
            UpdatePromoterCenterRedDot();
            // The first charge and flash sale dots show only when the function is open and its
            // stored last-open time is not today.
            UpdateFirstChargeRedDot((IsOpenFirstChargeToday() && IsFristChargeOpen()));
            UpdateFlashSaleRedDot((IsOpenFlashSaleToday() && IsFlashSaleOpen()));
            UpdateChargeLotteryRedDot();
            bool needUpdateApk = NeedUpdateApk();
            // The Setting dot is on exactly when a newer version than the installed one is
            // published.
            UpdateLobbyRedDotValue(RedDotType.Setting, needUpdateApk);
            ValleZo.EventCenter.Invoke("LobbyEventNames.EvtRefreshLobbyBtns", null);
        }

        /// <summary>
        /// latestVersion from the settings config is parsed with StringUtils.ToInt. Local 100
        /// against latest "101" gives true; against "100" it gives false.
        /// </summary>
        public bool NeedUpdateApk()
        {
            return GameSettings.Instance.versionCode < StringUtils.ToInt(Global.settingConfig.latestVersion);
        }

        /// <summary>
        /// 刷新登录福利中心红点
        /// </summary>
        public void UpdateWelfareCenterRedDot()
        {
            Dictionary<string, bool> redDotInfo = GetRedDotInfo();

            // Shows when any of sign-in, novice reward or online reward is true, and a missing key
            // counts as false. The write goes through UpdateLobbyRedDotValue, which does not call
            // back here for the WelfareCenter key.
            bool welfarecenter = false;
            if (redDotInfo.ContainsKey(RedDotType.SignIn) && redDotInfo[RedDotType.SignIn]) welfarecenter = true;
            if (redDotInfo.ContainsKey(RedDotType.NoviceReward) && redDotInfo[RedDotType.NoviceReward]) welfarecenter = true;
            if (redDotInfo.ContainsKey(RedDotType.OnlineReward) && redDotInfo[RedDotType.OnlineReward]) welfarecenter = true;
            UpdateLobbyRedDotValue(RedDotType.WelfareCenter, welfarecenter);
        }

        public void UpdateTaskRedDot()
        {
            Dictionary<string, bool> redDotInfo = GetRedDotInfo();

            // The task entry shows when any of novice task, daily task or task drawing is true.
            bool valid = false;
            if (redDotInfo.ContainsKey(RedDotType.NoviceTask) && redDotInfo[RedDotType.NoviceTask]) valid = true;
            if (redDotInfo.ContainsKey(RedDotType.DailyTask) && redDotInfo[RedDotType.DailyTask]) valid = true;
            if (redDotInfo.ContainsKey(RedDotType.TaskDrawing) && redDotInfo[RedDotType.TaskDrawing]) valid = true;
            UpdateLobbyRedDotValue(RedDotType.Task, valid);
        }

        public void UpdateGiftPackCenterRedDot()
        {
            Dictionary<string, bool> redDotInfo = GetRedDotInfo();

            // The gift pack dot is the OR of the first charge and flash sale dots. It has to be
            // recomputed after either of them changes, as UpdateFirstChargeRedDot and
            // UpdateFlashSaleRedDot do.
            bool welfarecenter = false;
            if (redDotInfo.ContainsKey(RedDotType.FirstCharge) && redDotInfo[RedDotType.FirstCharge]) welfarecenter = true;
            if (redDotInfo.ContainsKey(RedDotType.FlaseSale) && redDotInfo[RedDotType.FlaseSale]) welfarecenter = true;
            UpdateLobbyRedDotValue(RedDotType.GiftPack, welfarecenter);
        }

        public void UpdatePromoterCenterRedDot()
        {
            Dictionary<string, bool> redDotInfo = GetRedDotInfo();

            bool valid = false;
            if (redDotInfo.ContainsKey(RedDotType.PromoterProfile) && redDotInfo[RedDotType.PromoterProfile]) valid = true;
            if (redDotInfo.ContainsKey(RedDotType.PromoterInviteActive) && redDotInfo[RedDotType.PromoterInviteActive]) valid = true;
            if (redDotInfo.ContainsKey(RedDotType.PromoterProfit) && redDotInfo[RedDotType.PromoterProfit]) valid = true;

            // Per-uid PlayerPrefs key. While it is unset or empty, the promoter center dot shows
            // regardless of the three sub-dots.
            string promoter = PlayerPrefs.GetString("PromoterCenterRedDot" + Global.user.uid);
            valid = string.IsNullOrEmpty(promoter) ? true : valid;

            UpdateLobbyRedDotValue(RedDotType.PromoterCenter, valid);
            // Raised in addition to the generic red-dot event, which UpdateLobbyRedDotValue has
            // already raised for PromoterCenter.
            ValleZo.EventCenter.Invoke("LobbyEventNames.EvttRefreshPromoterRedDot", null);
        }

        public void UpdateFirstChargeRedDot(bool isShow)
        {
            UpdateLobbyRedDotValue(RedDotType.FirstCharge, isShow);
            UpdateGiftPackCenterRedDot();
        }

        public void UpdateFlashSaleRedDot(bool isShow)
        {
            UpdateLobbyRedDotValue(RedDotType.FlaseSale, isShow);
            UpdateGiftPackCenterRedDot();
        }

        public void UpdateChargeLotteryRedDot()
        {
            Dictionary<string, bool> redDotInfo = GetRedDotInfo();

            // The charge lottery entry shows when either the lottery dot or its record dot is
            // true.
            bool switchValid = false;
            if (redDotInfo.ContainsKey(RedDotType.ChargeLottery) && redDotInfo[RedDotType.ChargeLottery]) switchValid = true;
            if (redDotInfo.ContainsKey(RedDotType.ChargeLotteryRecord) && redDotInfo[RedDotType.ChargeLotteryRecord]) switchValid = true;
            UpdateLobbyRedDotValue(RedDotType.ChargeLotteryEnter, switchValid);
        }

        /// <summary>
        /// 更新红点信息
        /// {
        ///  "key1":{      //红点类型ID
        ///      "redDot":0/1,   //是否显示提醒
        ///      "switch":0/1    //是否开启功能
        ///          },
        /// }
        /// </summary>
        public void UpdateLobbyRedDotValue(JsonData jsonData)
        {
            // The "info" field holds JSON text, so it is turned into a string and parsed again.
            // Each key's "redDot" value goes through the single-key overload, which also refreshes
            // any aggregate dot; "switch" is not read here.
            LitJson.JsonData redDotData = LitJson.JsonMapper.ToObject(StringUtils.ToString(jsonData["info"]));
            foreach (string key in redDotData.Keys)
            {
                JsonData redDotJsondata = redDotData[key];
                UpdateLobbyRedDotValue(key, StringUtils.ToBool(redDotJsondata["redDot"]));
            }
        }

        public void UpdateLobbyRedDotValue(string redDotType, bool isShow)
        {
            // Writes into the cached dictionary by reference. With no cache for the current uid,
            // GetRedDotInfo returns a new empty dictionary and the value is lost, though the
            // events below still fire.
            Dictionary<string, bool> redDotInfoInfo = GetRedDotInfo();
            if (redDotInfoInfo.ContainsKey(redDotType))
                redDotInfoInfo[redDotType] = isShow;
            else
                redDotInfoInfo.Add(redDotType, isShow);

            // A sub-dot change recomputes its aggregate. The aggregate keys (WelfareCenter, Task,
            // PromoterCenter, ChargeLotteryEnter) appear in none of these lists, so the aggregate
            // writes that come back into this method stop after one level. The ChargeLottery keys
            // trigger both the welfare center and the charge lottery entry recomputes.
            if (redDotType == RedDotType.SignIn ||
                redDotType == RedDotType.OnlineReward ||
                redDotType == RedDotType.NoviceReward ||
                redDotType == RedDotType.ChargeLottery ||
                redDotType == RedDotType.ChargeLotteryRecord)
                UpdateWelfareCenterRedDot();

            if (redDotType == RedDotType.NoviceTask ||
                redDotType == RedDotType.DailyTask ||
                redDotType == RedDotType.TaskDrawing)
                UpdateTaskRedDot();

            if (redDotType == RedDotType.PromoterProfile || redDotType == RedDotType.PromoterInviteActive || redDotType == RedDotType.PromoterProfit)
                UpdatePromoterCenterRedDot();

            if (redDotType == RedDotType.ChargeLottery || redDotType == RedDotType.ChargeLotteryRecord)
                UpdateChargeLotteryRedDot();

            // Raised for every write, including each nested aggregate write, with the changed key
            // as argument.
            ValleZo.EventCenter.Invoke("LobbyEventNames.EvtRefreshLobbyRedDots", redDotType);
        }

        /// <summary>
        /// A missing key or a missing cache reads as false.
        /// </summary>
        public bool GetLobbyRedDotValue(string redDotType)
        {
            bool dotValue = false;
            Dictionary<string, bool> redDotInfoInfo = GetRedDotInfo();
            if (redDotInfoInfo.ContainsKey(redDotType))
                dotValue = redDotInfoInfo[redDotType];

            return dotValue;
        }

        /// <summary>
        /// 获取各功能是否开启
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, bool> GetSwitchInfo()
        {
            // Returns the cached dictionary itself, so UpdateSwitchInfo edits the cache. Without a
            // cache entry or switchInfo, an empty dictionary is returned and anything written to
            // it is kept nowhere.
            if (_lobbyCacheData.ContainsKey(Global.user.uid) && _lobbyCacheData[Global.user.uid].switchInfo != null)
            {
                return _lobbyCacheData[Global.user.uid].switchInfo;
            }
            return new Dictionary<string, bool>();
        }

        /// <summary>
        /// 获取弹窗时间类型
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, int> GetPopUpInfo()
        {
            if (_lobbyCacheData.ContainsKey(Global.user.uid) && _lobbyCacheData[Global.user.uid].popUp != null)
            {
                return _lobbyCacheData[Global.user.uid].popUp;
            }
            return new Dictionary<string, int>();
        }

        /// <summary>
        /// 获取轮播图数据
        /// </summary>
        /// <returns></returns>
        public List<LobbyNotificationsData> GetSlideshowData()
        {
            if (_lobbyCacheData.ContainsKey(Global.user.uid) && _lobbyCacheData[Global.user.uid].notifications != null)
            {
                return _lobbyCacheData[Global.user.uid].notifications;
            }
            return new List<LobbyNotificationsData>();

        }

        /// <summary>
        /// 获取红点信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, bool> GetRedDotInfo()
        {
            // Shared by every red-dot method. The new dictionary returned when there is no cache
            // is why red-dot writes made before the first response do not persist.
            if (_lobbyCacheData.ContainsKey(Global.user.uid) && _lobbyCacheData[Global.user.uid].redDots != null)
            {
                return _lobbyCacheData[Global.user.uid].redDots;
            }
            return new Dictionary<string, bool>();
        }

        /// <summary>
        /// 获取奖池信息
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, long> GetPotsInfo()
        {
            if (_lobbyCacheData.ContainsKey(Global.user.uid) && _lobbyCacheData[Global.user.uid].jackpot != null)
            {
                return _lobbyCacheData[Global.user.uid].jackpot;
            }
            return new Dictionary<string, long>();
        }

        /// <summary>
        /// Without a cache entry this returns a new LobbyInfoData on each call, with null
        /// collections and zero timers. Writes to it are not kept.
        /// </summary>
        public LobbyInfoData GetLobbyInfoData()
        {
            if (_lobbyCacheData.ContainsKey(Global.user.uid) && _lobbyCacheData[Global.user.uid] != null)
            {
                return _lobbyCacheData[Global.user.uid];
            }
            return new LobbyInfoData();
        }

        /// <summary>
        /// taskDrawing is numeric, and any positive value means the task lottery is on.
        /// </summary>
        public bool GetTaskLotterySwitch()
        {
            if (_lobbyCacheData.ContainsKey(Global.user.uid) && _lobbyCacheData[Global.user.uid] != null)
            {
                return _lobbyCacheData[Global.user.uid].taskDrawing > 0;
            }
            return false;
        }

        public static LobbyInfoData GetStaticLobbyInfoData()
        {
            return LobbyMgr.Instance.GetLobbyInfoData();
        }

        /// <summary>
        /// 更新各功能开启状态
        /// </summary>
        public void UpdateSwitchInfo(JsonData jsonData)
        {
            // Uses the same two-step parse as the red-dot overload: "info" is JSON text whose keys
            // map to values read by StringUtils.ToBool. Each key is written into the cached switch
            // dictionary, or lost when there is no cache. One button refresh event is raised after
            // all keys are written.
            LitJson.JsonData switchData = LitJson.JsonMapper.ToObject(StringUtils.ToString(jsonData["info"]));
            foreach (string key in switchData.Keys)
            {
                Dictionary<string, bool> switchInfo = GetSwitchInfo();
                bool switchValid = StringUtils.ToBool(switchData[key]);
                if (switchInfo.ContainsKey(key))
                {
                    switchInfo[key] = switchValid;
                }
                else
                {
                    switchInfo.Add(key, switchValid);
                }
            }
            ValleZo.EventCenter.Invoke("LobbyEventNames.EvtRefreshLobbyBtns", null);

        }

        /// <summary>
        /// 更新各功能开启状态
        /// </summary>
        public void UpdateSwitchInfo(string type, bool isSwitch)
        {
            // Same write rule as the JSON overload: it changes the cache only when one exists for
            // the current uid.
            Dictionary<string, bool> switchInfo = GetSwitchInfo();
            if (switchInfo.ContainsKey(type))
            {
                switchInfo[type] = isSwitch;
            }
            else
            {
                switchInfo.Add(type, isSwitch);
            }
            ValleZo.EventCenter.Invoke("LobbyEventNames.EvtRefreshLobbyBtns", null);
        }

        /// <summary>
        /// 根据功能key，判断功能是否开启
        /// </summary>
        /// <param name="switchType"></param>
        /// <returns></returns>
        public bool IsFuncOpen(string switchType)
        {
            // An unknown switch key or a missing cache reads as closed.
            Dictionary<string, bool> switchInfo = GetSwitchInfo();
            if (switchInfo.ContainsKey(switchType))
            {
                return switchInfo[switchType];
            }
            return false;
        }

        /// <summary>
        /// 限时活动那里时间倒退，加上一个服务器时间，表示一直倒退下去的。
        /// </summary>
        public void FalshSaleTimeAddCurrentTime()
        {
            // A positive value below the current timestamp is treated as remaining time; any other
            // value is treated as an end time. For example, with now at N and timeLimited at 3600,
            // it becomes N + 3600. The reference check skips an object already handled, so
            // refreshing the same cache adds now only once. A new object from a new response is
            // handled once.
            LobbyInfoData lobbyInfoData = GetLobbyInfoData();
            if (lobbyInfoData == _flashSaleTimeCheckedData)
                return;
            _flashSaleTimeCheckedData = lobbyInfoData;
            if (lobbyInfoData.timeLimited > 0 && lobbyInfoData.timeLimited < DateTimeUtils.GetTimeStamp())
            {
                lobbyInfoData.timeLimited = lobbyInfoData.timeLimited + DateTimeUtils.GetTimeStamp();
            }
        }

        /// <summary>
        /// 获取限时活动结束时间
        /// </summary>
        public long GetFlashSaleTime()
        {
            // Returns the stored end time, or 0 when none is set.
            LobbyInfoData lobbyInfoData = GetLobbyInfoData();
            if (lobbyInfoData.timeLimited > 0)
            {
                return lobbyInfoData.timeLimited;
            }
            return 0;
        }

        /// <summary>
        /// 是否用户处于限时活动入口
        /// </summary>
        /// <returns></returns>
        public bool IsFlashSaleOpen()
        {
            // Remaining time is the end time minus now. The entry is open only while that is
            // positive and the "timeLimited" switch is on. A raw remaining value such as 3600 that
            // has not been converted yet gives a negative result, so the entry reads as closed.
            long t = Instance.GetFlashSaleTime() - DateTimeUtils.GetTimeStamp();
            return t > 0 && IsFuncOpen("timeLimited");
        }

        /// <summary>
        /// 首充是否开启
        /// </summary>
        /// <returns></returns>
        public bool IsFristChargeOpen()
        {
            return IsFuncOpen("firstTopUp");
        }

        /// <summary>
        /// 礼包是否开启
        /// </summary>
        /// <returns></returns>
        public bool IsGiftCenterOpen()
        {
            return IsFuncOpen("pkgCenter");
        }

        /// <summary>
        /// 交易所是否开启
        /// </summary>
        /// <returns></returns>
        public bool IsTradeOpen()
        {
            // Trade needs both its switch and local pay.
            return IsFuncOpen("trade") && IsLocalPayOpen();
        }

        /// <summary>
        /// 新手奖励是否开启
        /// </summary>
        /// <returns></returns>
        public bool IsNoviceRewardOpen()
        {
            return IsFuncOpen("novice");
        }

        public bool IsHiloOpen()
        {
            return IsFuncOpen("hilo");
        }

        public bool IsWildDragonOpen()
        {
            return IsFuncOpen("wilddragon");
        }

        public bool IsLocalPayOpen()
        {
            // enableLocalPay is set to 1 or 0 from each lobby response in
            // OnRequestLobbyInfoSucceCallback.
            return Global.user.enableLocalPay == 1;
        }

        public bool IsShowLuckyCardFunc()
        {
            // The lucky card needs the "foca" switch, local pay and no review environment.
            return IsFuncOpen("foca") && IsLocalPayOpen() && !GameGlobal.isReviewEnv;
        }

        public bool IsLocalPayAndUnReview()
        {
            return IsLocalPayOpen() && !GameGlobal.isReviewEnv;
        }

        public bool IsOpenFirstChargeToday()
        {
            // The key holds the time of the last opening. The default "0" parses to 0, which is
            // not a time today, so a player who never opened it gets true.
            string key = UserPrefs.GetString("IsOpenFirstChargeToday", "0");
            bool isToday = DateTimeUtils.IsToday(StringUtils.ToLong(key));
            return !isToday;
        }

        public bool IsOpenFlashSaleToday()
        {
            string key = UserPrefs.GetString("IsOpenFlashSaleToday", "0");
            bool isToday = DateTimeUtils.IsToday(StringUtils.ToLong(key));
            return !isToday;
        }

        public void UpdateTodayLoginTimes()
        {
            // The key includes today's date string, so the counter starts again from 0 on each new
            // day.
            string key = "TodayLoginTimes" + DateTimeUtils.GetNowStrWithYMD();
            int times = UserPrefs.GetInt(key, 0);
            UserPrefs.SetInt(key, times + 1);
        }

        public bool IsTodayFirstLogin()
        {
            string key = "TodayLoginTimes" + DateTimeUtils.GetNowStrWithYMD();
            int times = UserPrefs.GetInt(key, 0);
            // The current login is counted, so UpdateTodayLoginTimes must run first. After one
            // call, times is 1 and this returns true; after a second call it is 2 and returns
            // false. Zero also returns true.
            return times <= 1;
        }

        /// <summary>
        /// 礼包倒计时加上当前时间，换算为结束时间
        /// </summary>
        public void LuckyChargeTimeAddCurrentTime()
        {
            // Values in (0, 36000000] are taken as remaining time and turned into an end time by
            // adding now, while larger values are left as end times. If now itself exceeds
            // 36000000, a converted value is above the bound, so calling this again changes
            // nothing.
            LobbyInfoData lobbyInfoData = GetLobbyInfoData();
            if (lobbyInfoData.luckyPayRestTime > 0 && lobbyInfoData.luckyPayRestTime <= 36000000)
            {
                lobbyInfoData.luckyPayRestTime = lobbyInfoData.luckyPayRestTime + DateTimeUtils.GetTimeStamp();
            }
        }

        /// <summary>
        /// Stores a new remaining time, turns it into an end time at once and refreshes the lobby
        /// buttons. Without a cache entry, the write goes to an object that is not kept.
        /// </summary>
        public void SetLuckyChargeTime(long time)
        {
            LobbyInfoData lobbyInfoData = GetLobbyInfoData();
            lobbyInfoData.luckyPayRestTime = time;
            LuckyChargeTimeAddCurrentTime();
            ValleZo.EventCenter.Invoke("LobbyEventNames.EvtRefreshLobbyBtns", null);
        }


        /// <summary>
        /// 获取礼包结束时间
        /// </summary>
        public long GetLuckyChargeTime()
        {
            LobbyInfoData lobbyInfoData = GetLobbyInfoData();
            if (lobbyInfoData.luckyPayRestTime > 0)
            {
                return lobbyInfoData.luckyPayRestTime;
            }
            return 0;
        }

        /// <summary>
        /// 是否用户处于特惠幸运卡入口
        /// </summary>
        /// <returns></returns>
        public bool IsLuckyChargeOpen()
        {
            // Checks only the switch and the pay and review state, not GetLuckyChargeTime.
            return IsFuncOpen("luckyPay") && IsLocalPayAndUnReview();
        }

        /// <summary>
        /// 获取弹窗频率
        /// </summary>
        /// <param name="popUpType"></param>
        /// <returns></returns>
        public int GetPopUpFrequency(string popUpType)
        {
            // An unknown type reads as 0, which CheckPopUp treats as no pop-up.
            Dictionary<string, int> popUpInfo = GetPopUpInfo();
            if (popUpInfo.ContainsKey(popUpType))
            {
                return popUpInfo[popUpType];
            }
            return 0;
        }

        /// <summary>
        /// 判断弹窗是否弹出
        /// </summary>
        /// <param name="popUpType"></param>
        /// <returns></returns>
        public bool CheckPopUp(string popUpType)
        {
            int popUpFrequency = GetPopUpFrequency(popUpType);
            //    popUpFrequency   0为不弹窗   1为每天第一次进入大厅   2为每次进入大厅弹窗
            if (popUpFrequency == (int)PopUpFrequencyType.FirstLogin)
            {
                return IsTodayFirstLogin();
            }
            else if (popUpFrequency == (int)PopUpFrequencyType.Login)
            {
                return true;
            }

            // Any frequency other than the two handled ones, including unknown types, means no
            // pop-up.
            return false;
        }

        /// <summary>
        /// 获取大厅数据请求
        /// </summary>
        private void RequestLobbyInfo(Action<LobbyInfoData> successCallback = null, Action failCallback = null)
        {
            // Set before sending. It is cleared only by a response that passes the check below, or
            // by ClearData.
            _isRequestLobbyInfoStatus = true;
            HTTPReqData httpReq = new HTTPReqData();
            httpReq.url = "hall/info";
            WWWForm form = new WWWForm();
            form.AddField("os", Utils.GetPlatform(Application.platform));
            httpReq.wwwForm = form;
            // The uid and the current callback list are captured. A response that arrives after a
            // user change, or after ClearData has replaced the list, is dropped without touching
            // the new state.
            var requestUid = Global.user.uid;
            var requestCallbackList = _lobbyInfoCallbackList;
            httpReq.callback =
               new Action<int, JsonData>((retCode, jsonData) =>
               {
                   if (requestUid != Global.user.uid || requestCallbackList != _lobbyInfoCallbackList)
                       return;
                   _isRequestLobbyInfoStatus = false;
                   if (retCode == 0)
                   {
                       // A payload identical to the stored one returns here. Nothing is parsed
                       // again, and queued callbacks are not run but stay queued for a later
                       // response with changed data.
                       if (_lobbyCacheStrList.ContainsKey(Global.user.uid) && (_lobbyCacheStrList[Global.user.uid] == StringUtils.ToString(jsonData["info"])))
                           return;
                       
                       // LitJson maps the info fields onto LobbyInfoData by name. The new object
                       // replaces the cached one, so dictionaries handed out earlier are no longer
                       // part of the cache.
                       LobbyInfoData lobbyInfoData = LitJson.JsonMapper.ToObject<LobbyInfoData>(StringUtils.ToString(jsonData["info"]));
                       if (_lobbyCacheStrList.ContainsKey(Global.user.uid))
                       {
                           _lobbyCacheStrList[Global.user.uid] = StringUtils.ToString(jsonData["info"]);
                           _lobbyCacheData[Global.user.uid] = lobbyInfoData;
                       }
                       else
                       {
                           _lobbyCacheStrList.Add(Global.user.uid, StringUtils.ToString(jsonData["info"]));
                           _lobbyCacheData.Add(Global.user.uid, lobbyInfoData);
                       }
                       Debug.Log("RequestLobbyInfo success");
                       //执行回调
                       foreach (var item in _lobbyInfoCallbackList)
                       {
                           if (item == null) { }
                           else
                           item(lobbyInfoData);
                       }
                       // Cleared after the loop, so each callback queued before this response runs
                       // once with this data.
                       _lobbyInfoCallbackList.Clear();

                       LogWriter.WriteDebugLog(jsonData.ToString());

                       // The server asks for a full log upload by setting uploadLog in the
                       // response.
                       if (lobbyInfoData.uploadLog)
                           LogWriter.Instance.UploadAll();
                   }
                   else
                   {
                       // A non-zero return code skips caching and callbacks, so queued callbacks
                       // stay queued.
                       if (failCallback != null)
                       {
                           failCallback();
                       }
                   }
               });
            // Sent by raising "EventNames.HttpPost" with the request; the result comes back
            // through httpReq.callback.
            EventCenter.Invoke("EventNames.HttpPost", httpReq);
        }

        /// <summary>
        /// 大厅入口数据处理
        /// </summary>
        public void LobbyEnterItemSort()
        {
            // Copies each server sort value onto the games with a matching name, then sorts in
            // descending order. For example, sorts 3, 10 and 0 give the order 10, 3, 0. Games
            // missing from the server list keep their current sort, which is 0 after Init.
            // List.Sort is not stable, so games with equal values may change order.
            LobbyInfoData data = GetStaticLobbyInfoData();
            if (data == null || data.gameList == null) return;
            for (int i = 0; i < data.gameList.Count; i++)
            {
                for (int j = 0; j < _gameList.Count; j++)
                {
                    if (_gameList[j].gameName == data.gameList[i].name)
                    {
                        _gameList[j].BindEnterGameItemSort(data.gameList[i].sort);
                    }
                }
            }

            _gameList.Sort((ca, cb) => { return ca.sort == cb.sort ? 0 : (ca.sort > cb.sort ? -1 : 1); });
        }

        public void AutoBindInviteCode(BindInviteCodeData agr)
        {
            // Only promoter-type bindings are handled. The clipboard is cleared before the state
            // check, so the code is removed even when the user is already bound.
            if(agr == null || agr.bindType != "promoter")
                return;

            CDebug.Log(DebugType.Success, "[LobbyMgr AutoBindInviteCode] promoterBinding = {0}", Global.user.promoterBinding);
            ValleZo.NativeInterface.ClearClipboardContent();
            if (Global.user.promoterBinding == (int)ePromoterBindState.ePromoterUnbind)
            {
                Singleton<PromoterCenterInfo>.Instance.RequestBindPromoter(agr.inviteCode);
            }
        }

        public void ClearData()
        {
            // New containers are created rather than cleared. The callback list captured by a
            // request in flight then no longer matches, and its response is ignored.
            _lobbyCacheData = new Dictionary<int, LobbyInfoData>();
            _lobbyCacheStrList = new Dictionary<int, string>();
            _lobbyInfoCallbackList = new List<Action<LobbyInfoData>>();
            _isRequestLobbyInfoStatus = false;
        }
    }

    public class EnterGameItemData
    {
        public GameType gameType;
        public string gameName;
        public string gameAnimName;
        public string gameAnimPlayName;
        public string module;

        public bool shouldDownload;

        public int sort = 0;

        /// <summary>
        /// One lobby entry. gameName is matched by GetGameItemByName and LobbyEnterItemSort, and
        /// module is what GetGameModuleName returns.
        /// </summary>
        public EnterGameItemData(GameType gameType, string gameName, string gameAnimName, string module, string gameAnimPlayName = "play")
        {
            this.gameType = gameType;
            this.gameName = gameName;
            this.gameAnimName = gameAnimName;
            this.module = module;
            this.gameAnimPlayName = gameAnimPlayName;
        }

        /// <summary>
        /// Sets the value that LobbyEnterItemSort orders by, highest first.
        /// </summary>
        public void BindEnterGameItemSort(int index)
        {
            sort = index;
        }
    }

    public class LobbyNotificationsData
    {
        public int Id;  //轮播id
        public string title;  //标题
        public long startTime;  //开始时间
        public long endTime;    //结束时间
        public long sort;   //显示顺序
        public long createdAt;  //创建时间
        public string icon;    //提醒图片
        public JumpActionItem action;   //跳转信息

    }

    public class LobbyEnterItemSortData
    {
        public string name;
        public int sort;
    }

    /// <summary>
    /// LitJson fills this from the "info" JSON, so field names must match its keys. timeLimited and
    /// luckyPayRestTime can arrive as remaining time and are rewritten in place to end times.
    /// </summary>
    public class LobbyInfoData
    {
        public Dictionary<string, bool> redDots;
        public Dictionary<string, bool> switchInfo;
        public Dictionary<string, long> jackpot;
        public List<LobbyNotificationsData> notifications;
        public List<LobbyEnterItemSortData> gameList;
        public long timeLimited;
        public int storeTag;
        public int rebate;
        public long taskDrawing;
        public Dictionary<string, int> popUp;
        public bool enableLocalPay;
        public bool isReviewEnv;
        public bool uploadLog;
        public int storeVersionCode;
        public long luckyPayRestTime;

    }

    public class PopUpType
    {
        public const string PkgCenter = "pkgCenter"; //礼包中心
        public const string FirstTopUp = "firstTopUp"; //首充活动
        public const string TimeLimited = "timeLimited"; //限时活动
    }

    /// <summary>
    /// Keys of the server switch map read through IsFuncOpen. Several helpers above pass the same
    /// strings as literals, for example "timeLimited", "foca" and "luckyPay".
    /// </summary>
    public class SwitchType
    {
        public const string Chat = "chat"; // 世界聊天
        public const string Trade = "trade"; // 交易
        public const string PkgCenter = "pkgCenter"; // 礼包中心
        public const string FirstTopUp = "firstTopUp"; // 首充活动
        public const string Online = "online"; // 在线奖励
        public const string Novice = "novice"; // 新手奖励
        public const string Sign = "sign"; // 签到
        public const string TimeLimited = "timeLimited"; // 限时活动
        public const string Mail = "mail"; // 邮件
        public const string Feedback = "feedback"; // 反馈页面
        public const string Setting = "setting"; // 设置页面
        public const string LuckyCard = "foca"; // 幸运卡
        public const string RedeemCode = "exchangeCode"; // 兑换码
        public const string WildDragon = "wilddragon"; // 野蛮飙龙
        public const string Hilo = "hilo";  //百人红黑
        public const string Task = "task";  //任务系统
        public const string NoviceTask = "noviceTask";  //新手任务
        public const string TaskLottery = "taskDrawing";  //任务系统抽奖开关
        public const string Vip = "vip";  //VIP系统
        public const string ChargeLottery = "chargeLottery"; //充值转盘
        public const string IntegralRank = "integralRank"; //积分排行榜
        public const string Promoter = "promoter"; //推广员系统开关
        public const string LuckyPay = "luckyPay";   //幸运卡
    }

    /// <summary>
    /// Keys of the red-dot map. Server keys are stored as they arrive, so a constant matches only
    /// when its string equals the server key exactly. Strings such as "sign" or "chargeLottery"
    /// also appear in SwitchType, but the two maps are kept apart.
    /// </summary>
    public class RedDotType
    {
        /// <summary>
        /// 特惠活动
        /// </summary>
        public const string FlaseSale = "flasesale";
        /// <summary>
        /// 首充活动
        /// </summary>
        public const string FirstCharge = "firstcharge";
        /// <summary>
        /// 每日签到
        /// </summary>
        public const string SignIn = "sign";
        /// <summary>
        /// 在线奖励 
        /// </summary>
        public const string OnlineReward = "online";
        /// <summary>
        /// 新手奖励
        /// </summary>
        public const string NoviceReward = "novice";
        /// <summary>
        /// 邮件
        /// </summary>
        public const string Mail = "mail";
        /// <summary>
        /// 活动中心 
        /// </summary>
        public const string ActivityCenter = "activity";
        /// <summary>
        /// 商城 
        /// </summary>
        public const string Shop = "shop";
        /// <summary>
        /// 世界聊天
        /// </summary>
        public const string WorldChat = "chat";
        /// <summary>
        /// 反馈
        /// </summary>
        public const string Feedback = "feedback";
        /// <summary>
        /// 交易
        /// </summary>
        public const string Trade = "trade";
        /// <summary>
        /// 排行榜
        /// </summary>
        public const string Rank = "rank";
        /// <summary>
        /// 福利中心 
        /// </summary>
        public const string WelfareCenter = "welfarecenter";
        /// <summary>
        /// 设置 
        /// </summary>
        public const string Setting = "setting";
        /// <summary>
        /// 礼包中心 
        /// </summary>
        public const string GiftPack = "giftpack";



        /// <summary>
        /// 新卡货物产生
        /// </summary>
        public const string LuckyCardGoodsNew = "focaGoodsNew";
        /// <summary>
        /// 新卡等级提升/卡槽扩充/首充活动领取
        /// </summary>
        public const string LuckyCardGoodsDeliver = "foca";

        public const string RedeemCode = "exchangeCode"; // 兑换码

        public const string Task = "task";// 任务系统总入口
        public const string NoviceTask = "noviceTask";// 新手任务红点
        public const string DailyTask = "dailyTask";// 每日任务红点
        public const string TaskDrawing = "taskDrawing";// 每日任务抽奖红点
        public const string TaskDrawingRecord = "taskDrawingRecord";// 每日任务抽奖记录红点
        
        public const string VipLevelReward = "vipLevelReward";// vip等级奖励
        public const string ChargeLotteryEnter = "chargeLotteryEnter"; //充值转盘入口
        public const string ChargeLottery = "chargeLottery"; //充值转盘
        public const string ChargeLotteryRecord = "chargeLotteryRecord"; //充值转盘领奖记录
        public const string IntegralRank = "integralRank"; //积分排行榜

        public const string PromoterCenter = "promoterCenter"; //推广员中心
        public const string PromoterProfile = "promoterProfile"; //推广员信息
        public const string PromoterInviteActive = "promoterInviteActive"; //邀请活动条件
        public const string PromoterProfit = "promoterProfit"; //推广员分成
        public const string LuckyPay = "luckyPay";   //幸运卡
    }
}
