/*
 * Runs the window for sending chips to one user, who is passed in as a DonateUserInfo through
 * param. On show it clears the amount and shows the target's name, UID, avatar and social buttons,
 * then requests the donation config. UpdateConfig fills the limit labels from
 * DonateInfo.GetTradeConfig and stops the loading view; it runs again whenever the user's chips
 * change while the window is open. Pressing send parses the amount, runs CheckTradeValue unless
 * the config marks the sender as white-listed, asks for confirmation and then calls
 * DonateInfo.ReqDonateToUser. Every refusal, local or from the server, goes through
 * ShowDonateErrorCode, which picks a dialog, a tip or a jump to another window.
 */
using System;
using System.Collections;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    /// <summary>
    /// 监赠发送页
    /// </summary>
    class UIDonateSend : UISingletonWindow<UIDonateSend>
    {
        public override string Bundle => "Modules_Lobby/DonateModule/DonatePrefab/UIDonateSend";
        public override WinType WinType => WinType.UIWindow;

        //姓名
        private Text _nameText;
        //ID
        private Text _uidText;
        //转账筹码
        private InputField _chipInputFiled;
        private RichText _canSendChipsLb;  // 可转账筹码
        private Text _remainSendChipsLb;   // 剩余转账限额
        private Text _limitSendChipsLb;    // 转账限额
        private Text _canSendTimesLb;      // 可转账次数
        private Text _sendRateLb;          // 转账手续费
        private Text _sendChipsMinLb;      // 转账筹码下限
                                           //输入的筹码
        private Text _chipInputText;

        private Button _chatBtn;
        private Button _fbBtn;
        private Button _lineBtn;
        private Button _sendBtn;
        private Button _closeBtn;
        private Button _avatarBtn;
        private Button _helpBtn; //帮助

        private Avatar _avatar;

        /// <summary>
        /// Set to null in OnDestroy, which is why ShowMiniLoad and StopMiniLoad check it first.
        /// </summary>
        private MiniLoading _miniLoading;
        private GameObject _canSendNode;

        /// <summary>
        /// Set in OnShow from param and cleared in OnClose; the social, chat, avatar and send
        /// handlers all read it, so they rely on the window being open.
        /// </summary>
        private DonateUserInfo _userInfo; // 赠送对象

        protected override void OnStart()
        {
            Transform content = transform.Find("content");

            _nameText = content.Find("userInfo/name").GetComponent<Text>();
            _uidText = content.Find("userInfo/uid").GetComponent<Text>();
            _chipInputFiled = content.Find("chipsInput").GetComponent<InputField>();
            _chipInputText = content.Find("chipsInputText").GetComponent<Text>();
            // Hidden in OnShow until UpdateConfig has a config to compute the sendable amount
            // from.
            _canSendNode = content.Find("canSend").gameObject;
            _canSendChipsLb = content.Find("canSend/canSendChips").GetComponent<RichText>();
            _remainSendChipsLb = content.Find("remainSendChipsLb").GetComponent<Text>();
            _limitSendChipsLb = content.Find("limitSendChipsLb").GetComponent<Text>();
            _canSendTimesLb = content.Find("canSendTimesLb").GetComponent<Text>();
            _sendRateLb = content.Find("sendRateLb").GetComponent<Text>();
            _sendChipsMinLb = content.Find("sendChipsMinLb").GetComponent<Text>();

            _chatBtn = content.Find("btns/chatBtn").GetComponent<Button>();
            _fbBtn = content.Find("btns/facebookBtn").GetComponent<Button>();
            _lineBtn = content.Find("btns/lineBtn").GetComponent<Button>();
            _sendBtn = content.Find("sendBtn").GetComponent<Button>();
            _closeBtn = content.Find("closeBtn").GetComponent<Button>();
            _helpBtn = content.Find("helpBtn").GetComponent<Button>();

            var avatarTf = content.Find("userInfo/Avatar");
            _avatar = new Avatar(avatarTf);
            _avatarBtn = avatarTf.GetComponent<Button>();

            Transform loadingCompent = transform.Find("MiniLoading");
            _miniLoading = new MiniLoading(loadingCompent);


            _chatBtn.onClick.AddListener(OnChatBtnClick);
            _fbBtn.onClick.AddListener(OnFbBtnClick);
            _lineBtn.onClick.AddListener(OnLineBtnClick);
            _sendBtn.onClick.AddListener(OnSendBtnClick);
            _closeBtn.onClick.AddListener(OnClolseBtnClick);
            // Each edit copies the typed value into _chipInputText with thousands grouping;
            // OnSendBtnClick parses the raw field text, not that label.
            _chipInputFiled.onValueChanged.AddListener(ChipInputValueChange);
            _avatarBtn.onClick.AddListener(OnClickAvatar);
            _helpBtn.onClick.AddListener(OnClickHelp);

        }
        #region 事件监听
        protected override void AddEventListeners()
        {
            base.AddEventListeners();
            // Only chip changes are listened to, because the sendable amount in UpdateConfig
            // depends on Global.user.chips.
            EventCenter.AddListener("LobbyEventNames.EvtUserChipsChange", OnUserInfoChange);
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();
            EventCenter.RemoveListener("LobbyEventNames.EvtUserChipsChange", OnUserInfoChange);
        }
        #endregion

        protected override void OnShow()
        {
            base.OnShow();
            // Cleared first so an amount typed for a previous target does not carry over.
            _chipInputFiled.text = "";

            // 获取传递过来的数据
            if (param != null)
            {
                _userInfo = param as DonateUserInfo;
            }
            else
            {
                Close();
                return;
            }
            // The loading view starts before the config request. UpdateConfig, passed as the
            // success callback, stops it, and OnClose also stops it if the window is closed first.
            ShowMiniLoad();

            _canSendNode.gameObject.SetActive(false);

            DonateInfo.ReqDonateConfig(UpdateConfig, null);

            //设置用户信息
            _nameText.SetTextWithEllipsis(_userInfo.name);
            _uidText.text = "UID:" + _userInfo.uid;

            //设置头像
            _avatar.BindData(_userInfo.avatar, _userInfo.gender, true, _userInfo.vipLevel);

            // 更新社交按钮
            UpdateSocialBtns();
        }
        #region 监听数据变化
        private void OnUserInfoChange(object data)
        {
            // The guard stops chip-change events from rebuilding the labels of a closed window.
            if (!IsOpened)
                return;
            UpdateConfig();
        }
        /// <summary>
        /// 更新社交按钮是否显示
        /// </summary>
        private void UpdateSocialBtns()
        {
            // Both buttons are hidden first so a previous target's buttons do not remain. Only a
            // Normal-identity user gets them back, each one only when its contact field is
            // non-empty.
            _lineBtn.gameObject.SetActive(false);
            _fbBtn.gameObject.SetActive(false);
            //仅普通用户显示这俩个按钮
            if (_userInfo.identity == (int)UserIdentity.Normal)
            {
                _lineBtn.gameObject.SetActive(!string.IsNullOrEmpty(_userInfo.line));
                _fbBtn.gameObject.SetActive(!string.IsNullOrEmpty(_userInfo.messenger));
            }
        }
        #endregion
        private void OnClickAvatar()
        {
            UISingletonWindow<UIProfile>.Instance.Open(_userInfo.uid);
        }

        private void ChipInputValueChange(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // The label shows the parsed number with thousands grouping; an empty field blanks
                // the label.
                _chipInputText.text = StringUtils.ToLong(value).FormatThousands();
            }
            else
            {
                _chipInputText.text = "";
            }
        }

        #region 社交

        /// <summary>
        /// 社交聊天
        /// </summary>
        private void OnChatBtnClick()
        {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            // Runs as a coroutine because the chat window must finish opening before it can jump
            // to the personal chat.
            CoroutineProxy.Start(JumpToChat());
        }
        /// <summary>
        /// 社交FB
        /// </summary>
        private void OnFbBtnClick()
        {
            NativeInterface.OpenFacebookPages(_userInfo.messenger, $"fb://profile/{_userInfo.fbId}");
        }

        /// <summary>
        /// 社交Line
        /// </summary>
        private void OnLineBtnClick()
        {
            NativeInterface.OpenChatWindowWithLineId(_userInfo.line);
        }

        private IEnumerator JumpToChat()
        {
            // Builds a minimal UserData for the chat window from the donation target; the string
            // uid is converted with StringUtils.ToInt.
            UserData user = new UserData();
            user.uid = StringUtils.ToInt(_userInfo.uid);
            user.name = _userInfo.name;
            user.sPic = _userInfo.avatar;
            user.gender = _userInfo.gender;
            user.vipLevel = _userInfo.vipLevel;

            UISingletonWindow<UIGlobalChat>.Instance.Open();
            // Waits until the global chat window reports IsOpened, then yields to JumpToPersonal
            // so this coroutine ends only after it does.
            yield return new WaitUntil(() => UISingletonWindow<UIGlobalChat>.Instance.IsOpened);

            yield return UISingletonWindow<UIGlobalChat>.Instance.JumpToPersonal(user);
        }

        #endregion

        #region 条件不满足
        /// <summary>
        /// 打开帮助界面
        /// </summary>
        private void OnClickHelp()
        {
            UISingletonWindow<UIDonateRule>.Instance.Open();
        }

        // 检查发送条件，不满足条件时返回false  特殊条件处理
        private bool CheckTradeValue(long chips)
        {
            // Checks run in a fixed order and only the first failing one reports. A value of -1 in
            // receiverVIPLevel or minChips turns that check off. A remainChips of -1 skips the
            // amount-over-remaining check, and remainTimes blocks only at exactly 0.
            TradeConfig config = DonateInfo.GetTradeConfig();
            bool canSend = true;

            // Reported whenever phoneBinding is not 1; ShowDonateErrorCode then also opens phone
            // binding after a delay.
            if (Global.user.phoneBinding != 1)
            {
                ShowDonateErrorCode(10024);
                canSend = false;
            }
            else if (config.selfTopUp < config.minTopUp)
            {
                ShowDonateErrorCode(10010);
                canSend = false;
            }
            else if (_userInfo.vipLevel < config.receiverVIPLevel && config.receiverVIPLevel != -1)
            {
                ShowDonateErrorCode(10077);
                canSend = false;
            }
            else if (config.remainTimes == 0)
            {
                ShowDonateErrorCode(10078);
                canSend = false;
            }
            else if (chips < config.minChips && config.minChips != -1)
            {
                ShowDonateErrorCode(10017);
                canSend = false;
            }
            else if (chips > (long)Math.Floor(Global.user.chips * (1 - config.fee / 100.0)))
            {
                ShowDonateErrorCode(10008);
                canSend = false;
            }
            else if (config.remainChips == 0)
            {
                ShowDonateErrorCode(10016);
                canSend = false;
            }
            else if (chips > config.remainChips && config.remainChips != -1)
            {
                ShowDonateErrorCode(10027);
                canSend = false;
            }
            return canSend;
        }
        #endregion
        /// <summary>
        /// 监赠筹码
        /// </summary>
        private void OnSendBtnClick()
        {
            TradeConfig config = DonateInfo.GetTradeConfig();
            // Reads the raw field text rather than the formatted label.
            string chipsInput = _chipInputFiled.text;
            //输入为空，提示
            if (string.IsNullOrEmpty(chipsInput))
            {
                UITopTip.Show(Language.GetText("Donate.GiveChipPlacehold", true));
                return;
            }

            long chip;
            // If long.TryParse rejects the input, for example letters or a value past
            // long.MaxValue, the method returns with no tip.
            bool isNumber = long.TryParse(chipsInput, out chip);
            if (isNumber)
            {
                // 强赠名单玩家跳过该校验
                if (config.isWhiteUser != 1)
                {
                    if (!CheckTradeValue(chip)) return;
                }

                UIDialogNormalData data = new UIDialogNormalData();
                data.content = Language.GetText("Donate.GiveTips", true);
                // The confirm callback closes and destroys the dialog before sending; chip is
                // captured from this click.
                data.confirmCallback = () =>
                {
                    UISingletonWindow<UIDialogNormal>.Instance.Close();
                    UISingletonWindow<UIDialogNormal>.Instance.Destroy();

                    DonateInfo.ReqDonateToUser(_userInfo.uid, chip, OnDonateSuccess, OnDonateFail);
                };
                UIDialogNormal.Show(data);
            }
        }

        private void OnDonateSuccess()
        {
            // Chips are re-synced and the config is requested again because a donation changes
            // both the balance and the remaining limits.
            CommonFuncInfo.ReqeustSyncChips();
            UITopTip.Show(Language.GetText("Donate.GiveSuccess", true));
            DonateInfo.ReqDonateConfig(UpdateConfig, null);
            Close();
        }

        // 提示处理 retCode转账限制或失败错误码  特殊条件单独处理（互跳或提示）
        private void ShowDonateErrorCode(int retCode)
        {
            string tipsInfo = string.Empty;
            TradeConfig config = DonateInfo.GetTradeConfig();

            // CheckTradeValue raises 10078 and 10016 for zero remaining times or zero remaining
            // chips. Each opens a dialog whose confirm closes this window and the donation home
            // and then goes to charging; 10010 does the same with a different button text.
            if (retCode == 10078 || retCode == 10016)
            {
                tipsInfo = Language.GetText("Donate.transferFailTips_" + retCode, true);
                UIDialogNormalData data = new UIDialogNormalData();
                data.confirmText = Language.GetText("Donate.goVipLevelUp", true);
                data.content = tipsInfo;
                data.confirmCallback = () =>
                {
                    // 跳转充值界面
                    Close();
                    UISingletonWindow<UIDonate>.Instance.Close();
                    JumpToActionMgr.GoToCharge();
                };
                UIDialogNormal.Show(data);
            }
            else if (retCode == 10010)
            {
                tipsInfo = Language.GetText("Donate.transferFailTips_" + retCode, true);
                UIDialogNormalData data = new UIDialogNormalData();
                data.confirmText = Language.GetText("Donate.goCharge", true);
                data.content = tipsInfo;
                data.confirmCallback = () =>
                {
                    //（赠送界面-赠送按钮）跳转到充值界面（充值按钮打开内购界面）
                    Close();
                    UISingletonWindow<UIDonate>.Instance.Close();
                    JumpToActionMgr.GoToCharge();
                };
                UIDialogNormal.Show(data);
            }
            else
            {

                // Any other code becomes a top tip. 10077 fills in the receiver's required VIP
                // level. Otherwise the text comes from the donation key, falling back to the
                // common key and then to the generic failure text whenever the previous one is
                // empty.
                if (retCode == 10077)
                {
                    tipsInfo = Language.GetText("Donate.transferFailTips_" + retCode, config.receiverVIPLevel);
                }
                else
                {
                    tipsInfo = Language.GetText("Donate.transferFailTips_" + retCode, true);
                }
                if (string.IsNullOrEmpty(tipsInfo))
                {
                    tipsInfo = Language.GetText("Common.retCodeTpis_" + retCode, true);
                }
                if (string.IsNullOrEmpty(tipsInfo))
                {
                    tipsInfo = Language.GetText("Donate.GiveFail", true);
                }
                UITopTip.Show(tipsInfo);
                // 10024 also opens phone binding, through JumpToProfile, shortly after the tip.
                if (retCode == 10024)
                {
                    CoroutineProxy.Start(JumpToProfile(retCode));
                }
            }
        }

        private void OnDonateFail(int retCode)
        {
            ShowDonateErrorCode(retCode);
        }

        private IEnumerator JumpToProfile(int retCode)
        {
            // Waits one second before opening the phone-binding window.
            yield return new WaitForSeconds(1f);
            UISingletonWindow<UIProfileBindPhone>.Instance.Open();
        }

        private void OnClolseBtnClick()
        {
            Close();
        }
        #region 刷新数据
        /// <summary>
        /// 刷新配置
        /// </summary>
        public void UpdateConfig()
        {
            // Stops the loading view first, since this is the success callback of the config
            // request made in OnShow.
            StopMiniLoad();
            TradeConfig config = DonateInfo.GetTradeConfig();

            // 可转账筹码
            string canSendChips = ((long)Math.Floor(Global.user.chips * (1 - config.fee / 100.0))).FormatThousands();
            _canSendChipsLb.text = canSendChips;
            _canSendNode.gameObject.SetActive(true);

            string unlimit = Language.GetText("Donate.Unlimit", true);
            // A limitType of 0 selects the lifelong text keys and any other value selects the
            // daily ones; a -1 in any value shows the unlimited text.
            if (config.limitType == 0)
            {
                _remainSendChipsLb.text = Language.GetText("Donate.remainSendChipsLifelong", config.remainChips != -1 ? config.remainChips.FormatThousands() : unlimit);
                _limitSendChipsLb.text = Language.GetText("Donate.limitSendChipsLifelong", config.chipsLimit != -1 ? config.chipsLimit.FormatThousands() : unlimit);
            }
            else
            {
                _remainSendChipsLb.text = Language.GetText("Donate.remainSendChipsDaily", config.remainChips != -1 ? config.remainChips.FormatThousands() : unlimit);
                _limitSendChipsLb.text = Language.GetText("Donate.limitSendChipsDaily", config.chipsLimit != -1 ? config.chipsLimit.FormatThousands() : unlimit);
            }
            _canSendTimesLb.text = Language.GetText("Donate.canSendTimes", config.remainTimes != -1 ? config.remainTimes + "" : unlimit);
            _sendRateLb.text = Language.GetText("Donate.sendRate", config.fee + "%");
            // The minimum uses FormatBigInt while the limits use FormatThousands.
            _sendChipsMinLb.text = Language.GetText("Donate.sendChipsMin", config.minChips != -1 ? config.minChips.FormatBigInt() : unlimit);
        }
        #endregion
        private void ShowMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.DelayShowLoading(0.5f);
            }
        }

        private void StopMiniLoad()
        {
            if (_miniLoading != null)
            {
                _miniLoading.StopLoadingAnim();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _miniLoading = null;
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Dropping the target means a reopen needs a new param; StopMiniLoad covers a config
            // reply that has not arrived.
            _userInfo = null;
            StopMiniLoad();
        }
    }
}
