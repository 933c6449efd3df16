/*
 * Sends lobby HTTP requests and keeps per-user log files on the device. URLs holds relative
 * endpoint paths. Callers post an HTTPReqData through EventCenter, and HttpManager appends uid,
 * loginKey and package name, logs the masked form, and runs a coroutine that turns the
 * HTTPOperation result into a return code and JSON for the callback. Cancellable requests are
 * tracked in a static dictionary keyed by url and flag, so a duplicate is dropped until the first
 * one finishes or is cancelled. LogWriter appends error and debug lines to size-capped files under
 * persistentDataPath, deletes files older than three days and can upload every file, renaming each
 * one before sending. HttpManager.Init must run before the request events are raised, and
 * LogWriter writes lines only when versionCode is at least 2 and a positive uid is set.
 */
using System;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using DG.Tweening;
using UnityEngine.UI;
using System.Text;
using System.Text.RegularExpressions;
using DummyWorld;
using System.Net.Sockets;
using System.IO;
using Modules_HotFix;


namespace Modules_Lobby
{
	/// <summary>
	/// Constant relative endpoint paths grouped by feature. Because they are const, each value is
	/// compiled into the code that references it. LogWriter.Upload turns UploadLog into a full
	/// address with NetUtils.FormatUploadCdnUrl.
	/// </summary>
	public class URLs
    {
        #region UserInfo
        //登录创建用户
        public const string UserLogin = "user/login";
        //拉取user的一些参数
        public const string UserProperty = "user/property";
        #endregion

        #region 引导相关
        //新手引导完成报告
        public const string NoviceGuideStepReport = "guide/step_update";
        //新手引导礼物获取状态
        public const string NoviceGuidePreview = "guide/gift_get";
        //新手引导领取礼物
        public const string NoviceGuideGift = "guide/gift_receive";
        //引导信息拉取
        public const string NoviceGuideConfig = "novice/getStepConf";
        //固定步骤引导领取
        public const string NoviceGuideFocaReward = "novice/getStepReward";
        #endregion

        #region 新手任务
        //请求新手任务
        public const string NoviceReward = "novice/get_reward_info";
        //领取新手任务奖励
        public const string GetNoviceReward = "novice/get_reward";
        #endregion

        #region Room 相关

        //进入房间拉取房间数据
        public const string RoomSlotInfo = "slotroom/info";
        //摇奖
        public const string RoomSlotStart = "slotroom/start";
        //关卡信息拉取
        public const string RoomSlotHelp = "slotroom/helpInfo";
        //当前房间Jp记录
        public const string RoomSlotJackpotHistory = "slotroom/jackpotHistory";
        #endregion


        #region 活动中心相关
        public const string ActCenterInfo = "activity/list";   //请求活动中心的页签
        public const string ActCenterClick = "activity/click"; //刷新活动中心之红点状态。
        #endregion

        #region 签到中心相关

        // 请求签到状态
        public const string SignInInfo = "sign/get_sign_status";

        // 获取签到奖励
        public const string GetSignInReward = "sign/do_sign";

        #endregion

        #region 反馈相关
        //反馈消息发送
        public const string FeedbackChatMessage = "feedback/chat_message";
        //反馈历史记录
        public const string FeedbackChatHistory = "feedback/chat_history";
        //图片上传到服务器
        public const string UploadImage = "upload";
        //日志消息上传
		public const string UploadLog = "upload/CLog";
        #endregion

        #region 大厅相关
        //拉取大厅信息
        public const string LobbyInfo = "hall/info";
        //拉取充值抢购界面相关数据
        public const string GiftpkgDetail = "giftpkg/detail";
        //拉取抢购中心礼包信息
        public const string GiftpkgCenter = "giftpkg/center";
        #endregion

        #region 支付相关
        //拉取支付商品的ID
        public const string PayGetGoogleGoodsId = "pay/goods_ids";
        //拉取大厅有效筹码兑换信息
        public const string PayChipsInfo = "pay/chips_info";
        //拉取大厅有效宝石兑换信息
        public const string PayGemInfo = "pay/gem_info";
        //拉取道具可用支付渠道
        public const string PayChannleInfo = "pay/channels";
        //拉取玩家支付记录
        public const string PayHistoryOrder = "pay/history_order";
        //通知服务器进行对支付进行处理
        public const string PayGoogleDeliver = "pay/callback_googleplay";

        //请求发送 MOL sms
        public const string PayGetMolSmsCode = "pay/recharge_mol_sms";
        //请求MOL 充值 cashcard 
        public const string PayMolCashCard = "pay/recharge_mol_cashcard";
        //请求MOL 充值 wallet 
        public const string PayMolTrueWallet = "pay/recharge_mol_wallet";
        //请求MOL 充值 bank 
        public const string PayMolBank = "pay/recharge_mol_bank";

        #endregion

        #region profile相关
        //拉取玩家个人信息
        public const string ProfileInfo = "user/getProfileInfoV2";
        //修改昵称
        public const string ProfileEdit = "user/modifyProfileInfo";
        //修改虚拟昵称
        public const string ProfileNameEdit = "user/modify_virtual";
        //上传玩家头像
        public const string ProfileUploadAvatar = "user/modify_avatar";
        //拉取房间玩家详细信息
        public const string RoomProfileInfo = "user/room_profile";
        //绑定手机获取验证码
        public const string ProfileVerifyCode = "user/sms";
        //绑定手机号
        public const string ProfileBindPhone = "user/bindPhone";
        //上传用户图片服务器
        public const string UploadUserImage = "upload/user";

        // 使用魔法卡 使用新增称号 挂称号 使用同名卡
        public const string ProfileUseMagic = "user/useMagic";

        #endregion

        #region 救济金
        // 初始信息
        public const string GrantInfo = "bankrupt/grant_info";
        // 领取
        public const string GrantReceive = "bankrupt/grant_receive";
        #endregion

        #region 桌子相关
        //拉取所有桌子信息
		public const string TableList = "table/lobby";
        #endregion

        #region   邮件相关
        //获取邮件列表
        public const string MailList = "mail/list";
        //领取附件奖励
        public const string MailReceiveReward = "mail/receive_reward";
        //单封邮件删除
        public const string MailDel = "mail/del";
        //一键删除
        public const string MailDelAll = "mail/all_del";
        //非奖励邮件无需弹窗
        public const string DelCheck = "mail/del_check";
        //邮件已读
        public const string MailRead = "mail/read";
        #endregion

        #region 聊天相关
        //最近聊天记录列表
        public const string ChatLastMsgList = "chat/session/list";
        //拉取最近消息列表详情
        public const string ChatMsgDetail = "chat/session/detail";
        //删除某个聊天记录间
        public const string ChatDeleteMsg = "chat/session/delete";
        //拉取聊天结果
        public const string ChatContext = "chat/context";
        //聊天图片上传
        public const string ChatUploadImage = "upload/chat";
        //发送喇叭
        public const string SpeakerSend = "chat/speaker";
        //聊天内容改为已读
        public const string FriendChatUpRead = "chat/session/set_read";
        #endregion

        #region 赠送相关
        //拉取好友赠送列表
        public const string DonateRecommend = "trade/recommend_user";
        //搜索赠送好友
        public const string DonateSearch = "trade/user_search";
        //拉取赠送配置
        public const string DonateGetConfig = "trade/config_get";
        //设置赠送配置
        public const string DonateSetConfig = "trade/config_update";
        //执行赠送
        public const string DonateToUser = "trade/transfer";
        //赠送记录
        public const string DonateRecord = "trade/record_list";
        //赠送累积记录
        public const string DonateRecordSum = "trade/statistic_list";
        //接收筹码
        public const string DonateReceiveChip = "trade/receive";
        //接收筹码v2
        public const string DonateGetConfigV2 = "trade/config_getV2";
        //执行赠送v2
        public const string DonateToUserV2 = "trade/transferV2";
        #endregion

        #region 领赚金相关
        //拉取在线领赚金信息
        public const string OnlineRewardInfo = "online_reward/info";
        //领赚金收取接口
        public const string OnlineRewardReceive = "online_reward/receive";
        //拉取重连信息
        public const string ReconnectInfo = "server/reconnect_info";
        #endregion

        #region 服务器stage配置
        //拉取服务器地址信息
        public const string ServerInfo = "server/info";
        //拉取广播信息
        public const string ServerBroadcastInfo = "server/broadcast";
        #endregion

        #region 游戏配置信息
        //获取服务器端配置信息
        public const string SettingOptions = "setting/options";
        #endregion

        #region 排行榜
        //我的排行
        public const string RankWinChipsRank = "rank/win_chips_rank";
        //排行榜获取筹码
	    public const string RankWinChipsRankOld = "rank/win_chips_rank_old";
        //排行榜
        public const string RankWealthRank = "rank/chips_rank";
        //领取排行榜奖励
        public const string RankGetRewardConf = "rank/get_reward_conf";
        //排行榜查看权限
        public const string RankIsHasReward = "rank/is_has_reward";
        //分享获取排行榜奖励
        public const string RankGetReward = "rank/get_reward";
        #endregion

        #region 道具系统
        //赠送道具
        public const string SendDealerChips = "prop_shop/sentChips";
		#endregion

        #region 幸运飞鱼
        //旧幸运飞鱼系统
			//请求幸运飞鱼商品
			public const string LuckyCardGoodsList = "foca/productList";
			//请求兑换榜
			public const string LuckyCardRecordList = "foca/exchangeListAllV2";
			//请求我的兑换记录
			public const string LuckyCardMyRecordList = "foca/exchangeListV2";
			//幸运飞鱼兑换商品
			public const string LuckyCardExchange = "foca/exchange";
			//兑换结果展示完毕后，向服务器发送设置已读消息
			public const string LuckyCardSetRead = "foca/setRead";
			//幸运飞鱼荣耀榜
			public const string LuckyCardHonorRank = "rank/focaHonorRank";

		//新飞鱼系统
			//幸运飞鱼排行
			public const string LuckyCardRank = "rank/focaRank";
			//飞鱼中心第一次交互
			public const string LuckyCardExchangeGuideDone = "novice/focaCenterDone";
			//新飞鱼系统任务列表
			public const string LuckyCardTaskList = "focatask/taskList";
			//新飞鱼系统任务情况
			public const string LuckyCardUserTask = "focatask/userTask";
			//飞鱼任务奖励领取
			public const string LuckyCardTaskReward = "focatask/taskReward";
		#endregion

        #region 收货地址
        //上传收货地址详细信息
        public const string DeliverSubmitReceiptInfo = "deliver/setReceiptInfo";
        //请求收货地址详细信息
        public const string DeliverReqReceiptInfo = "deliver/getReceiptInfo";
        //上传收货地址手机号码
        public const string DeliverSubmitReceiptPhone = "deliver/setPhone";
        //请求收获地址手机号码
        public const string DeliverReqReceiptPhone = "deliver/getPhone";
        #endregion

        #region 缓存系统
        //拉取缓存
        public const string CacheList = "cache/list";
        //更新缓存
        public const string CacheUpdate = "cache/update";
        //删除缓存
        public const string CacheDelete = "cache/delete";
        #endregion

        #region 日常任务
        //新手任务
        public const string TaskNovice = "task/noviceList";
        //新手任务领取
        public const string TaskNoviceReward = "task/noviceReward";
        //日常任务
        public const string TaskDaily = "task/dailyList";
        //日常任务领取
        public const string TaskDailyReward = "task/dailyReward";
        //日常任务完成度领取
        public const string TaskDailyPackReward = "task/dailyPack";
        //每日任务摇人
        public const string TaskDrawConfig = "task/drawingConfig";
        //每日任务摇人 摇人
        public const string TaskDraw = "task/draw";
        //每日任务摇人 记录
        public const string TaskWoldLotteryHistory = "task/drawingGlobalHistory";
        //每日任务摇人 记录
        public const string TaskSelfLotteryHistory = "task/drawingSelfHistory";
        #endregion

        #region 兑换工具速度系统相关
        //检查汇率
        public const string CodeChange = "code/change";
        #endregion

        #region vip系统
        //vip信息
        public const string VipInfo = "vip/info";
        //vip领取
        public const string VipReceiveLevelReward = "vip/receiveLevelReward";
        //vi礼包转盘列表
        public const string VipLuckyPkgList = "vip/luckyPkgList";
        //vip 转盘配置
        public const string VipDrawingConfig = "vip/drawingConfig";        
        //vip 转盘抽奖
        public const string VipDraw = "vip/draw";
        //vip 积分兑换
        public const string VipRedeem = "vip/redeem";
        //vip 兑换记录
        public const string VipRedeemSelfHistory = "vip/redeemSelfHistory";
        #endregion

        #region 坐下
        //坐下
        public const string GetUserSeatInfo = "user/getUserSeatInfo";
        #endregion

        #region 充值抽奖
	    //请求充值抽奖活动信息
        public const string ChargeLotteryInfo = "paycarousel/info";
	    //请求奖池信息
	    public const string ChargeLotteryJackpotInfo = "paycarousel/jackpot";
	    //奖池领取播报
	    public const string ChargeLotteryRewardBroadcast = "paycarousel/scrollLog";
	    //请求转盘抽奖
	    public const string ChargeLotteryReward = "paycarousel/lottery";
	    //获取个人奖池挂载历史
	    public const string ChargeLotteryRewardHistory = "paycarousel/records";
        #endregion

        #region 综合游戏排行榜

        //综合游戏排行榜页签
        public const string IntegralRankTabs = "integralRank/tabs";
        //综合游戏排行榜说明
        public const string IntegralRankRules = "integralRank/rules";
        //综合游戏排行榜数据展示状态
        public const string IntegralRankStatus = "integralRank/status";
        //综合游戏排行榜查看排行数据
        public const string IntegralRankRank = "integralRank/rank";
        //综合游戏排行榜排行历史
        public const string IntegralRankLogs = "integralRank/logs";
        //我的综合游戏排行( 包含玩家真实样式, 用于排行榜内部奖励入口处 )
        public const string IntegralRankByGameType = "integralRank/getUserRank";
        //综合游戏排名( 玩家虚拟值样式, 用于活动中心处 )
        public const string IntegralRankSelf = "integralRank/getGameRank";
        #endregion

        #region 充值返还
        //拉取首充配置信息
        public const string LuckyPayInfo = "luckypay/info";
        //拉取首充领取日志
        public const string LuckypayLogs = "luckypay/logs";
        //拉取首充最近领取信息
        public const string LuckypayLatest = "luckypay/latest";
        //拉取首充返点查询
        public const string LuckypayHistory = "luckypay/history";
        #endregion

        #region 个人推广员

	    //固陌绑定
	    public const string PromoterBind = "promoter/bind";
	    //推广员个人信息
        public const string PromoterProfileInfo = "promoter/personalInfo";
	    //推广员活动奖励信息
        public const string PromoterActivityInfo = "promoter/activityInfo";
	    //领取活动信息
        public const string PromoterReceiveActivityReward = "promoter/receiveReward";
	    //推广员收益信息
        public const string PromoterProfitInfo = "promoter/profitInfo";
	    //个人任务收益列表
        public const string PromoterProfitTask = "promoter/taskProfitList";
	    //个人任务收益详情
        public const string PromoterProfitTaskDetail = "promoter/taskProfitDetailList";
	    //推广员每日收益
        public const string PromoterEveryProfit = "promoter/everyProfitList";
	    //推广员每日收益记录
        public const string PromoterDayProfit = "promoter/dayProfitList";
	    //推广员每日收益每日详情
        public const string PromoterDayProfitDetail = "promoter/dayProfitDetailList";
	    //推广员贡献榜
        public const string PromoterContributionRank = "promoter/contributionRank";
	    //推广员推广榜
        public const string PromoterInviteRank = "promoter/inviteRank";
	    //推广员邀请历史
        public const string PromoterInviteHistory = "promoter/inviteRecord";
	    //推广员邀请历史详情
        public const string PromoterInviteHistoryDetail = "promoter/inviteRecordDetail";
        
	    //获取推广员优惠链接
	    public const string PromoterShareFile = "promoter/shareFile";

        #endregion

        #region 支付配置,点击以及预点击代理记录

	    /// <summary>
	    /// Paths for the pay pre-click and click records named in the section heading.
	    /// </summary>
	    public const string PayPreClick = "pay/preClick";        
	    public const string PayClick = "pay/click";

        #endregion

        #region 官方粉丝活动
        //官方粉丝活动领取信息
        public const string OfficialFansInfo = "community/info";
        //领奖领取信息
        public const string OfficialFansReceiveReward = "community/receiveReward";
        #endregion

    }

    /// <summary>
    /// Payload for the HttpPost and HTTP_POST_WITHOUT_CANCEL events. HttpManager creates a form if
    /// none is given and appends default fields before sending.
    /// </summary>
    public class HTTPReqData
    {
        /// <summary>
        /// Passed unchanged to HTTP.Submit, and also the first part of the key used to track the
        /// request while it is in flight.
        /// </summary>
        public string url;
        /// <summary>
        /// May be null. A new WWWForm is created in that case so that uid, loginKey and packageName
        /// can still be appended.
        /// </summary>
        public WWWForm wwwForm;
        /// <summary>
        /// Receives the server's ret value with the parsed JSON, or -1 when ret can't be read as an
        /// int. It receives -2 with null JSON from the failure callback, and -3 when no JSON came
        /// back.
        /// </summary>
        public Action<int, JsonData> callback;
        /// <summary>
        /// Optional, and lets two requests to the same url run side by side. For example, url
        /// "mail/list" with flag "inbox" is tracked as "mail/list/inbox", so it does not block an
        /// unflagged "mail/list".
        /// </summary>
        public string flag;
    }
    /// <summary>
    /// Payload for the CancelHttpRequest event. Both url and flag build the lookup key, so they
    /// must match the pair the request was sent with.
    /// </summary>
    public class HTTPCancelData
    {
        public string url;
        public string flag;

        public HTTPCancelData(string _url, string _flag)
        {
            url = _url;
            flag = _flag;
        }
    }

    /// <summary>
    /// Routes EventCenter request events to coroutines and owns the table of in-flight cancellable
    /// requests.
    /// </summary>
    public class HttpManager : Singleton<HttpManager>
    {
        const string LOGTAG = "HttpManager";

        /// <summary>
        /// Registers the three event handlers. Until this runs, posted request events reach no
        /// handler here. Each call adds the listeners again.
        /// </summary>
        public void Init()
        {
            AddEventListener();
        }

        public void Dispose()
        {
        }

        void AddEventListener()
        {
            EventCenter.AddListener("EventNames.HttpPost", OnHttpPostRequest);
            EventCenter.AddListener("EventNames.HTTP_POST_WITHOUT_CANCEL", OnHttpPostRequestWithoutCancel);
            EventCenter.AddListener("EventNames.CancelHttpRequest", OnCancelHttpRequest);
        }

        /// <summary>
        /// Hides the value of every loginKey field before it is logged. A value runs up to the next
        /// &amp; or newline, so "uid=7&amp;loginKey=abc&amp;packageName=p" becomes
        /// "uid=7&amp;loginKey=***&amp;packageName=p". The newline stop matters because callers
        /// first turn &amp; into newlines. Null or empty input comes back unchanged.
        /// </summary>
        static string MaskSecrets(string param)
        {
            if (string.IsNullOrEmpty(param))
                return param;
            return Regex.Replace(param, "loginKey=[^&\n]*", "loginKey=***");
        }

        /// <summary>
        /// Sends a request that is neither checked for duplicates nor recorded in s_requestDic, so
        /// CancelHttpRequest and ClearAllRequest cannot stop it. A null payload returns quietly. A
        /// payload of another type throws at the cast.
        /// </summary>
        void OnHttpPostRequestWithoutCancel(object data)
        {
            HTTPReqData reqData = (HTTPReqData)data;
            if (reqData == null)
                return;
            if (reqData.wwwForm == null)
                reqData.wwwForm = new WWWForm();
            // Default fields go after the caller's own fields, and the form bytes logged below
            // already include them.
            AddDefaultParams(reqData.wwwForm);
            //大厅一些http请求can包是全局的，要写到日志里
            //显示请求的包

            LogWriter.WriteDebugLog(StringUtils.Format("Http withoutCancel Send request, url={0}\n{1}\n",
                reqData.url, MaskSecrets(System.Text.Encoding.UTF8.GetString(reqData.wwwForm.data).Replace("&", "\n"))));

            // Only starts the coroutine, so the callback comes later, after the operation
            // completes.
            CoroutineProxy.Start(DoHttpRequestWithoutCancel(reqData.url, reqData.wwwForm, reqData.callback));
        }

        /// <summary>
        /// Waits for the operation, then reports through the callback. It passes the server's ret
        /// (or -1 if ret is unreadable) with the JSON, or -3 when nothing was parsed. The fail
        /// callback set up before the wait reports -2 with null JSON.
        /// </summary>
        System.Collections.IEnumerator DoHttpRequestWithoutCancel(string url, WWWForm wwwForm, Action<int,
            JsonData> callback = null)
        {
            HTTPOperation operation = HTTP.Submit(url, wwwForm, false);

            operation.SetFailCallback((HTTPOperation opt) =>
            {
                LobbyLog.Log(LOGTAG, "HttpRequestFail");
                if (callback != null)
                    callback(-2, null);
            });
                
            yield return operation;

            var json = operation.GetJsonData();
            // Unlike DoHttpRequest, this log also records the sent parameters, masked with
            // MaskSecrets.
            LogWriter.WriteDebugLog(StringUtils.Format(
                "DoHttpRequestWithoutCancel {0}:\n{1}\n\nSendParam:\n{2}",
                operation.Url, StringUtils.ToString(json), MaskSecrets(StringUtils.ToString(operation.SendParam))));

            if (json != null)
            {
                int retCode = StringUtils.ToInt(json["ret"], -1);
                if (callback != null)
                    callback(retCode, json);
            }
            else
            {
                if (callback != null)
                    callback(-3, json);
            }
        }

        /// <summary>
        /// Builds the s_requestDic key: url and flag joined by a slash, or the url alone when flag
        /// is null or empty. A cancel sent as a plain string always uses an empty flag, so it only
        /// matches requests that were sent without a flag.
        /// </summary>
        string GetKeyByReqData(string url, string flag)
        {
            string key = string.Format("{0}/{1}", url, flag);
            if (string.IsNullOrEmpty(flag))
                key = url;
            return key;
        }

        /// <summary>
        /// If the same url and flag pair is still in flight, the request is dropped with no
        /// callback at all. Otherwise the form is completed, logged with the loginKey masked, and
        /// handed to DoHttpRequest.
        /// </summary>
        void OnHttpPostRequest(object data)
        {
            HTTPReqData reqData = (HTTPReqData)data;
            if (reqData == null)
                return;
            //同一个http包，只能请求一次，响应之前不能再次请求
            if (s_requestDic.ContainsKey(GetKeyByReqData(reqData.url, reqData.flag)))
            {
                return;
            }

            if (reqData.wwwForm == null)
                reqData.wwwForm = new WWWForm();
            AddDefaultParams(reqData.wwwForm);
            //大厅一些http请求can包是全局的，要写到日志里
            //显示请求的包
            LogWriter.WriteDebugLog(StringUtils.Format("Http Send request, url={0}\n{1}\n",
                reqData.url, MaskSecrets(System.Text.Encoding.UTF8.GetString(reqData.wwwForm.data).Replace("&", "\n"))));
            CoroutineProxy.Start(DoHttpRequest(reqData));
        }

        /// <summary>
        /// Registers the operation under its key before waiting, which lets the duplicate check and
        /// the cancel handler find it. Dictionary.Add throws ArgumentException if the key is
        /// already present.
        /// </summary>
        System.Collections.IEnumerator DoHttpRequest(HTTPReqData reqData)
        {
            HTTPOperation operation = HTTP.Submit(reqData.url, reqData.wwwForm, false);
            string key = GetKeyByReqData(reqData.url, reqData.flag);
            s_requestDic.Add(key, operation);
            operation.SetFailCallback((HTTPOperation opt) =>
            {
                LobbyLog.Log(LOGTAG, "HttpRequestFail");
                if (reqData.callback != null)
                    reqData.callback(-2, null);
            });
            yield return operation;

            var json = operation.GetJsonData();
            LogWriter.WriteDebugLog(StringUtils.Format("DoHttpRequest {0}:\n{1}\n",
                operation.Url, StringUtils.ToString(json)));

            // The key is gone if CancelHttpRequest or ClearAllRequest ran during the wait. In that
            // case neither branch runs, and a cancelled request's callback gets no ret or -3
            // report.
            if (json != null && s_requestDic.ContainsKey(key))
            {
                int retCode = StringUtils.ToInt(json["ret"], -1);
                if (reqData.callback != null)
                    reqData.callback(retCode, json);
            }
            else if (s_requestDic.ContainsKey(key))
            {
                if (reqData.callback != null)
                    reqData.callback(-3, json);
            }

            // Runs on success, failure and cancel alike, so the key is always freed and the next
            // identical request can go out. It passes both url and flag, so the key removed is the
            // same key this request registered.
            OnCancelHttpRequest(new HTTPCancelData(reqData.url, reqData.flag));
        }

        /// <summary>
        /// Disposes and forgets the in-flight operation for one key. It accepts an HTTPCancelData
        /// or a bare url string, which is matched with an empty flag. It ignores any other payload,
        /// an empty url, or a key that is not in the table.
        /// </summary>
        void OnCancelHttpRequest(object data)
        {
            string url = string.Empty;
            string flag = string.Empty;
            if (data is HTTPCancelData)
            {
                HTTPCancelData cancelData = (HTTPCancelData)data;
                url = cancelData.url;
                flag = cancelData.flag;
            }
            else if (data is string)
            {
                url = StringUtils.ToString(data);
            }
            if (string.IsNullOrEmpty(url))
                return;

            string key = GetKeyByReqData(url, flag);
            HTTPOperation operation;
            if (s_requestDic.TryGetValue(key, out operation))
            {
                operation.Dispose();
                s_requestDic.Remove(key);
            }
        }

        /// <summary>
        /// uid is sent only when positive and loginKey only when non-empty. A request made before
        /// login therefore carries only packageName, which every request gets.
        /// </summary>
        void AddDefaultParams(WWWForm form)
        {
            if (Global.user.uid > 0)
            {
                form.AddField("uid", Global.user.uid);
            }
            if (!string.IsNullOrEmpty(Global.user.loginKey))
            {
                form.AddField("loginKey", Global.user.loginKey);
            }
            form.AddField("packageName", NativeInterface.GetAppPackageName());
        }

        /// <summary>
        /// Disposes every tracked operation and empties the table. Coroutines still waiting then
        /// find their keys missing and skip the ret and -3 callbacks.
        /// </summary>
        public void ClearAllRequest()
        {
            foreach (var request in s_requestDic)
            {
                var value = request.Value;
                value.Dispose();
            }
            s_requestDic.Clear();
        }

        /// <summary>
        /// Static, so every caller shares one in-flight set. Entries are added in DoHttpRequest and
        /// removed only by OnCancelHttpRequest and ClearAllRequest.
        /// </summary>
        static Dictionary<string, HTTPOperation> s_requestDic = new Dictionary<string, HTTPOperation>();
    }

    /// <summary>
    /// Writes per-user error and debug logs under persistentDataPath/elog/&lt;uid&gt; and
    /// dlog/&lt;uid&gt;, and can delete or upload them.
    /// </summary>
    public class LogWriter
    {
        /// <summary>
        /// Rotation limit, checked before each write. A file of 512,001 bytes is over the limit and
        /// starts a new file, while one of exactly 512,000 bytes is still reused.
        /// </summary>
        const long MAX_LENGTH = 512000;//单个文件最大500KB
        /// <summary>
        /// Path most recently chosen for each log kind. It is reused until the file is deleted,
        /// renamed or grows past MAX_LENGTH.
        /// </summary>
        static string s_lastErrorFileName;
        static string s_lastDebugFileName;

        static LogWriter _instance;
        public static LogWriter Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new LogWriter();
                return _instance;
            }
        }
        /// <summary>
        /// Read again on every access. Init, both writers, DeleteOldLog and UploadAll return early
        /// when it is false.
        /// </summary>
        public static bool Enable
        {
            get
            {
                return GameSettings.Instance.versionCode >= 2;
            }
        }

        /// <summary>
        /// Call this once, since each call adds another subscription to Unity's logMessageReceived.
        /// </summary>
        public void Init()
        {
            if (!Enable)
                return;

            Application.logMessageReceived += OnLogCallBack;
        }

        /// <summary>
        /// Keeps only Error and Exception entries. When Unity supplies no stack trace,
        /// Environment.StackTrace is used, which shows the call path at the moment of the callback.
        /// Each kept entry goes to the error file, and the LogMessageReceived event is raised only
        /// off the production host.
        /// </summary>
        void OnLogCallBack(string condition, string stackTrace, LogType type)
        {
            string logStr = string.Empty;

            if (type == LogType.Error || type == LogType.Exception)
            {
                if (string.IsNullOrEmpty(stackTrace))
                {
                    logStr = string.Format("{0}：{1}\n{2}\n", "Error", condition, Environment.StackTrace);
                }
                else
                {
                    logStr = string.Format("{0}：{1}\n{2}\n", "Error", condition, stackTrace);
                }
                WriteErrorLog(logStr);

                if (GameSettings.Instance.IsUsingProductionHost)
                    return;

                EventCenter.Invoke("EventNames.LogMessageReceived", logStr);
            }
        }

        /// <summary>
        /// Returns silently when disabled or when uid is not positive. It reuses the last error
        /// file if that file still exists and is within MAX_LENGTH. Otherwise it names a new file
        /// with error_ followed by the current time as yyyyMMddHHmm, then writes a timestamp line
        /// before the text.
        /// </summary>
        public void WriteErrorLog(string logStr)
        {
            if (!Enable)
                return;
            if (Global.user.uid <= 0)
                return;

            // UidStr keeps each user's files in a separate folder, so pruning and uploading act on
            // one user's logs at a time.
            string dataPath = "elog" + Path.DirectorySeparatorChar + Global.user.UidStr;
            dataPath = Path.Combine(Application.persistentDataPath, dataPath);

            string writeFile = string.Empty;
            if (!string.IsNullOrEmpty(s_lastErrorFileName) && File.Exists(s_lastErrorFileName) &&
                !IsFileOverLimit(s_lastErrorFileName))
            {
                writeFile = s_lastErrorFileName;
            }
            else
            {
                writeFile = Path.Combine(dataPath, string.Format("error_{0}.txt", DateTime.Now.ToString("yyyyMMddHHmm")));
                s_lastErrorFileName = writeFile;
            }
            // Runs before Write because File.Create fails when the folder is missing.
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }

            logStr = string.Format("{0}\n{1}", DateTimeUtils.GetNowStrWithMS(),logStr);
            Write(writeFile, logStr);
        }

        /// <summary>
        /// Uses the same rotation as WriteErrorLog, but on dlog files named debug_ plus
        /// yyyyMMddHHmm. The timestamp goes on the same line, and the stamped line is also echoed
        /// through CDebug.Log. HttpManager calls this for every request and response.
        /// </summary>
        public static void WriteDebugLog(string logStr)
        {
            if (!Enable)
                return;
            if (Global.user.uid <= 0)
                return;
            
            string dataPath = "dlog" + Path.DirectorySeparatorChar + Global.user.UidStr;
            string writeFile = string.Empty;

            dataPath = Path.Combine(Application.persistentDataPath, dataPath);

            if (!string.IsNullOrEmpty(s_lastDebugFileName) && File.Exists(s_lastDebugFileName) &&
                !IsFileOverLimit(s_lastDebugFileName))
            {
                writeFile = s_lastDebugFileName;
            }
            else
            {
                writeFile = Path.Combine(dataPath, string.Format("debug_{0}.txt", DateTime.Now.ToString("yyyyMMddHHmm")));
                s_lastDebugFileName = writeFile;
            }

            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }

            logStr =string.Format("{0} {1}", DateTimeUtils.GetNowStrWithMS(), logStr);
            Write(writeFile, logStr);

            CDebug.Log(logStr);

        }

        /// <summary>
        /// FileInfo.Length throws FileNotFoundException for a missing file, which is why both
        /// callers test File.Exists first.
        /// </summary>
        static bool IsFileOverLimit(string fileName)
        {
            FileInfo info = new FileInfo(fileName);
            if (info.Length > MAX_LENGTH)
                return true;
            return false;
        }

        /// <summary>
        /// Appends one line, and writes nothing when the path or text is empty. Disposing the
        /// StreamWriter flushes the text and closes the underlying stream before the explicit
        /// Close.
        /// </summary>
        static void Write(string logPath, string logStr)
        {
            if (string.IsNullOrEmpty(logPath) || string.IsNullOrEmpty(logStr))
                return;

            FileStream fileStream = GetFileStream(logPath);
            using (StreamWriter streamWriter = new StreamWriter(fileStream))
            {
                streamWriter.WriteLine(logStr);
            }
            fileStream.Close();
        }
        
        public void CheckFileCreateTime()
        {
        }

        /// <summary>
        /// Creates the file when it is absent, and otherwise opens it in Append mode, so writing
        /// always starts at the end.
        /// </summary>
        static FileStream GetFileStream(string logPath)
        {
            FileStream fs = null;
            if (!File.Exists(logPath))
            {
                fs = File.Create(logPath);
            }
            else
            {
                fs = File.Open(logPath, FileMode.Append);
            }
            return fs;
        }

        /// <summary>
        /// Logs the Unity version and device hardware through Debug.Log. Because this is an
        /// ordinary log entry, OnLogCallBack does not copy it to the error file.
        /// </summary>
        void OutputSystemInfo()
        {
            string systemStr = string.Format("日志记录开始时间: {0}, 版本: {1}.", DateTime.Now.ToString(), Application.unityVersion);
            string deviceModel = "" + SystemInfo.operatingSystem + " " + SystemInfo.processorType + " " + SystemInfo.processorCount
                + " 存储容量:" + SystemInfo.systemMemorySize + " 图形设备: " + SystemInfo.graphicsDeviceName + " 供应商: " + SystemInfo.graphicsDeviceVendor
                + " 存储容量: " + SystemInfo.graphicsMemorySize + " " + SystemInfo.graphicsDeviceVersion;
            Debug.Log(string.Format("{0}\n{1}", systemStr, deviceModel));
        }

        /// <summary>
        /// Prunes only the current user's folders, and only when logging is enabled and uid is
        /// positive.
        /// </summary>
        public void DeleteOldLog()
        {
            if (!Enable)
                return;
            if (Global.user.uid <= 0)
                return;

            DeleteOldLogBySubDir(Global.user.UidStr);
        }

        /// <summary>
        /// In both dlog and elog, deletes every file whose last write is more than three days old.
        /// For example, a file last written at 09:00 is removed by a call made after 09:00 three
        /// days later. A folder that does not exist is skipped.
        /// </summary>
        void DeleteOldLogBySubDir(string subDir)
        {
            if (!Enable)
                return;

            if (string.IsNullOrEmpty(subDir))
                return;

            string[] dirArray = { "dlog", "elog" };
            for (int i = 0; i < dirArray.Length; i++)
            {
                var dir = dirArray[i];
                var path = Path.Combine(dir, subDir);
                path = Path.Combine(Application.persistentDataPath, path);
                CDebug.Log(string.Format("DeleteOldLogBySubDir dir = {0} path = {1} subDir = {2}", dir, path, subDir));
                if (!Directory.Exists(path))
                    continue;
                DirectoryInfo direction = new DirectoryInfo(path);
                FileInfo[] files = direction.GetFiles();
                foreach (FileInfo fileInfo in files)
                {
                    if (fileInfo.LastWriteTime.AddDays(3) < DateTime.Now)
                    {
                        File.Delete(fileInfo.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Sends every file in the current user's dlog and elog folders, one upload per file.
        /// </summary>
        public void UploadAll()
        {
            if (!Enable)
                return;

            // 没有登录成功上传日志的 直接return掉 
            if (Global.user.uid < 0)
                return;

            UploadLogBySubDir(Global.user.UidStr);
        }

        /// <summary>
        /// Every file is sent, including the one currently being written. Once Upload renames it,
        /// the File.Exists check in the writers fails and the next log line starts a new file.
        /// </summary>
        void UploadLogBySubDir(string subDir)
        {
            if (string.IsNullOrEmpty(subDir))
                return;

            string[] dirArray = { "dlog", "elog" };
            for (int i = 0; i < dirArray.Length; i++)
            {
                var dir = dirArray[i];
                var path = Path.Combine(dir, subDir);
                path = Path.Combine(Application.persistentDataPath, path);

                CDebug.Log(string.Format("UploadLogBySubDir dir = {0} path = {1} subDir = {2}", dir, path, subDir));
                if (!Directory.Exists(path))
                    continue;
                DirectoryInfo direction = new DirectoryInfo(path);
                FileInfo[] files = direction.GetFiles();
                foreach (FileInfo fileInfo in files)
                {
                    CDebug.Log("UploadLogBySubDir file full name " + fileInfo.FullName);
                    Upload(fileInfo.FullName);
                }
            }
        }

        /// <summary>
        /// Reads the bytes first, then renames the file with an _upload suffix so later writes
        /// cannot append to it. For example, debug_X.txt becomes debug_X.txt_upload. The captured
        /// bytes are posted as the upload field, and the callback deletes the renamed file;
        /// UploadLog invokes that callback on both of its outcomes.
        /// </summary>
        public static void Upload(string path)
        {
            byte[] fileContents = File.ReadAllBytes(path);
            // The file name is the last segment after the platform separator, and it is also the
            // name the server receives for the part, with the suffix added.
            string[] pathNames = path.Split(Path.DirectorySeparatorChar);
            string fileName = pathNames[pathNames.Length - 1];
            Debug.Log("[LogWriter Upload] fileName = " + fileName);

            string tmpFileName = fileName + "_upload";
            string dstPath = path.Replace(fileName, tmpFileName);
            MoveFile(path, dstPath);

            string url = NetUtils.FormatUploadCdnUrl(URLs.UploadLog);
            WWWForm form = new WWWForm();
            form.AddField("type", "CLog");
            form.AddBinaryData("upload", fileContents, tmpFileName, "log/txt");
            CoroutineProxy.Start(UploadLog(url, form, (JsonData obj) =>
            {
                File.Delete(dstPath);
            }));
        }

        /// <summary>
        /// Deletes any existing destination first, because File.Move throws when the target already
        /// exists.
        /// </summary>
        static void MoveFile(string srcPath, string dstPath)
        {
            if (File.Exists(dstPath))
            {
                File.Delete(dstPath);
            }

            File.Move(srcPath, dstPath);
        }

        /// <summary>
        /// Posts with UnityWebRequest directly instead of through HTTP.Submit. loginKey, uid and
        /// platform are added only when GameGlobal has both a positive uid and a non-empty login
        /// key. On a failed request the callback receives a JsonData with ret -1, and on success it
        /// receives the parsed body.
        /// </summary>
        static System.Collections.IEnumerator UploadLog(string url, WWWForm form, HTTPCallback callback = null)
        {
            form = (form == null ? new WWWForm() : form);

            if (GameGlobal.uid > 0 && !string.IsNullOrEmpty(GameGlobal.loginKey))
            {
                form.AddField("loginKey", GameGlobal.loginKey);
                form.AddField("uid", GameGlobal.uid);
                // 给上传日志接口加平台字段
                form.AddField("platform", Utils.GetPlatform(Application.platform));
            }

            var www = UnityEngine.Networking.UnityWebRequest.Post(url, form);
            yield return www.SendWebRequest();

            if (!NetUtils.IsWebRequestSuccess(www))
            {
                JsonData retData = new JsonData();
                retData["ret"] = -1;
                if (callback != null)
                    callback(retData);
                CDebug.Log(DebugType.Log, StringUtils.Format("HTTP UploadLog: url={0},\nerror={1}", url, www.error));
            }
            else
            {
                JsonData retData = JsonMapper.ToObject(www.downloadHandler.text);
                if (callback != null)
                    callback(retData);
            }
        }
    }

    /// <summary>
    /// Pairs a socket with its own 8192-byte buffer, allocated when the instance is created.
    /// </summary>
    public class SocketRecvData
    {
        public const int BufferSize = 8192;
        public Socket workSocket = null;
        public byte[] buffer = new byte[BufferSize];
    }
}
