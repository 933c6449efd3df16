/*
 * Detail window for donating chips to one user; it is opened with a DonateUserInfo as its
 * parameter. OnStart binds the prefab's widgets once, and OnShow runs on each opening. OnShow
 * clears the amount, refreshes the limits from the DonateMgr config and fills in the user's name,
 * UID, avatar and social buttons. Sending checks phone binding, the typed amount and the limits
 * locally, then asks for confirmation before DonateInfo.DonateToUser is called.
 */
using System.Collections.Generic;
using DummyWorld;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Modules_Lobby { 
    class UIDonateDetail : UISingletonWindow<UIDonateDetail> {
        #region 字段
        Text _nameText;
        Text _uidText;
        InputField _chipInputFiled;
        Text _feeText;
        Text _maxDonateText;
        Text _todayLeftText;
        Text _maxOnceText;
        Text _minOnceText;
        Text _chipInputText;
        Button _chatBtn;
        Button _fbBtn;
        Button _lineBtn;
        Button _settingBtn;
        Button _sendBtn;
        Button _closeBtn;
        Button _avatarBtn;
        Avatar _avatar;
        DonateUserInfo _userInfo;
        DonateConfig _config;
        /// <summary>
        /// Event-name-to-handler pairs, registered in AddEvents at start and removed in
        /// RemoveEvents on destroy; RemoveEvents also empties it.
        /// </summary>
        Dictionary<string, UnityAction<object>> events = new Dictionary<string, UnityAction<object>>();
        #endregion

        #region 覆盖父类的方法
        public override string Bundle => "Modules_Lobby/DonateModule/DonatePrefab/UIDonateDetail";
        public override WinType WinType => WinType.Mask;
        #endregion

        #region 生命周期
        protected override void OnStart() {
            BindUI();
            AddEvents();
        }

        private void BindUI()
        {
            // All paths are relative to the content child; a renamed node makes Find return null
            // and the GetComponent call on it throws.
            var content = transform.Find("content");
            _nameText = content.Find("DetailBg/UserInfo/Name").GetComponent<Text>();
            _uidText = content.Find("DetailBg/UserInfo/UID").GetComponent<Text>();
            _chipInputFiled = content.Find("DetailBg/InputField").GetComponent<InputField>();
            _chipInputText = content.Find("DetailBg/InputText").GetComponent<Text>();
            _feeText = content.Find("DetailBg/Params/Param1/TextRight").GetComponent<Text>();
            _maxDonateText = content.Find("DetailBg/Params/Param2/TextRight").GetComponent<Text>();
            _todayLeftText = content.Find("DetailBg/Params/Param3/TextRight").GetComponent<Text>();
            _maxOnceText = content.Find("DetailBg/Params/Param4/TextRight").GetComponent<Text>();
            _minOnceText = content.Find("DetailBg/Params/Param5/TextRight").GetComponent<Text>();
            _chatBtn = content.Find("DetailBg/Buttons/Chat").GetComponent<Button>();
            _fbBtn = content.Find("DetailBg/Buttons/Fb").GetComponent<Button>();
            _lineBtn = content.Find("DetailBg/Buttons/Line").GetComponent<Button>();
            _settingBtn = content.Find("DetailBg/Buttons/Setting").GetComponent<Button>();
            _sendBtn = content.Find("SendBtn").GetComponent<Button>();
            _closeBtn = content.Find("CloseBtn").GetComponent<Button>();
            var avatarTrans = content.Find("DetailBg/UserInfo/Avatar");
            // The same avatar transform supplies both the Avatar display wrapper and the Button
            // that opens the profile.
            _avatar = new Avatar(avatarTrans);
            _avatarBtn = avatarTrans.GetComponent<Button>();

            _chatBtn.onClick.AddListener(OnChatBtnClick);
            _fbBtn.onClick.AddListener(OnFbBtnClick);
            _lineBtn.onClick.AddListener(OnLineBtnClick);
            _settingBtn.onClick.AddListener(OnSettingBtnClick);
            _sendBtn.onClick.AddListener(OnSendBtnClick);
            _closeBtn.onClick.AddListener(OnClolseBtnClick);
            _chipInputFiled.onValueChanged.AddListener(ChipInputValueChange);
            _avatarBtn.onClick.AddListener(OnClickAvatar);
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Cleared before the parameter check, so a reopened window never shows the previous
            // amount.
            _chipInputFiled.text = "";

            // A missing parameter closes the window before any code that needs _userInfo runs.
            if (param != null)
            {
                _userInfo = param as DonateUserInfo;

            }
            else {
                Close();
                return;
            }
            
            // Limits are re-read on every show rather than only at start, so config changes in
            // DonateMgr since the last opening are reflected.
            UpdateConfig();
            _nameText.SetTextWithEllipsis(_userInfo.name);
            _uidText.text = "UID:" + _userInfo.uid;

            _avatar.BindData(_userInfo.avatar, _userInfo.gender, true,_userInfo.vipLevel);
            UpdateSocialBtns();
        }

        /// <summary>
        /// Both buttons start hidden and are shown only for identity 1, each only if its id is set.
        /// Visible buttons go leftward from x = -91 in 88-unit steps, LINE first: with both ids,
        /// LINE sits at -91 and Messenger at -179, and with only Messenger it takes -91.
        /// </summary>
        void UpdateSocialBtns()
        {
            _lineBtn.gameObject.SetActive(false);
            _fbBtn.gameObject.SetActive(false);

            if (_userInfo.identity != 1)
                return;

            float x = -91f;
            if (!string.IsNullOrEmpty(_userInfo.line))
            {
                _lineBtn.gameObject.SetActive(true);
                _lineBtn.GetComponent<RectTransform>().AnchoredPositionX(x);
                x -= 88f;
            }

            if (!string.IsNullOrEmpty(_userInfo.messenger)) {
                _fbBtn.gameObject.SetActive(true);
                _fbBtn.GetComponent<RectTransform>().AnchoredPositionX(x);
            }
        }

        void OnClickAvatar() {
            UIProfile.Instance.Open(_userInfo.uid);
        }


        /// <summary>
        /// Echoes the raw input as a thousands-formatted label; an empty field clears the label.
        /// </summary>
        void ChipInputValueChange(string value) {
          if (!string.IsNullOrEmpty(value))
            {
                _chipInputText.text = StringUtils.ToLong(value).FormatThousands();
            }
            else {
                _chipInputText.text = "";
            }
        }

        /// <summary>
        /// The chat jump is started through CoroutineProxy rather than by this window, so it does
        /// not depend on this window or UIDonate, both of which are closed right after it starts.
        /// </summary>
        void OnChatBtnClick() {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            CoroutineProxy.Start(JumpToChat());

            UIDonate.Instance.Close();
            Close();
        }

        void OnFbBtnClick() {
            NativeInterface.OpenFacebookPages(_userInfo.messenger, $"fb://profile/{_userInfo.fbId}");
        }

        void OnLineBtnClick() {
            NativeInterface.OpenChatWindowWithLineId(_userInfo.line);
        }

        /// <summary>
        /// JumpToPersonal runs only once the chat window reports IsOpened, and its enumerator is
        /// yielded so it completes inside this coroutine.
        /// </summary>
        System.Collections.IEnumerator JumpToChat() {
            UserData user = new UserData {
                uid = StringUtils.ToInt(_userInfo.uid),
                name = _userInfo.name,
                sPic = _userInfo.avatar,
                gender = _userInfo.gender,
                vipLevel = _userInfo.vipLevel
            };

            UIGlobalChat.Instance.Open();
            yield return new WaitUntil(() => UIGlobalChat.Instance.IsOpened);
            yield return UIGlobalChat.Instance.JumpToPersonal(user);
        }

        void OnSettingBtnClick() {
            HotFixAudioPlayer.Play("CommonAudios/normal_btn_click.ogg");
            UIDonateSetting.Instance.Open();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: phone binding, empty amount,
        /// missing config, then the numeric limits. Text that does not parse as a long returns
        /// without any message.
        /// </summary>
        void OnSendBtnClick() {

            if (Global.user.phoneBinding != 1)
            {
                UIDialogNormalData dialogData = new UIDialogNormalData();

                dialogData.confirmText = Language.GetText("Donate.goBindingPhone");
                dialogData.content = Language.GetText("Donate.bindingPhone");

                dialogData.confirmCallback = () =>
                {
                    UIProfileBindPhone.Instance.Open();
                };
                UIDialogNormal.Show(dialogData);
                return;
            }


            string chip = _chipInputFiled.text;
            if (string.IsNullOrEmpty(chip))
            {
                UITopTip.Show(Language.GetText("Donate.GiveChipPlacehold"));
                return;
            }
            else {
                // Without a config the limits are unknown and the send is dropped silently;
                // UpdateConfig leaves _config null when DonateMgr has none.
                if (_config == null)
                {
                    return;
                }

                long chips;

                bool isNumber = long.TryParse(chip, out chips);


                if (isNumber)
                {

                    // -1 switches off the per-time and remaining checks, while minChips and the
                    // player's balance always apply. Example with a per-time limit of 5000, remain
                    // 3000, minChips 100 and a balance of 10000: 4000 passes the first check and
                    // fails on remain, 50 fails on minChips, and 2000 passes all of them.
                    if (_config.user.maxChipsPerTime > -1 && chips > _config.user.maxChipsPerTime)
                    {
                        UITopTip.Show(Language.GetText("Donate.transferFailTips_10009"));

                        return;
                    }
                    else if (_config.user.remain >= 0 && chips > _config.user.remain)
                    {
                        UITopTip.Show(Language.GetText("Donate.transferFailTips_10027"));
                        return;
                    }
                    else if (chips < _config.system.minChips)
                    {
                        UITopTip.Show(Language.GetText("Donate.transferFailTips_10008"));
                        return;
                    }
                    else if (chips > Global.user.chips)
                    {
                        UITopTip.Show(Language.GetText("Donate.transferFailTips_10017"));

                        return; 
                    }

                    UIDialogNormalData dialogData = new UIDialogNormalData();

                    dialogData.content = Language.GetText("Donate.GiveTips");

                    // The lambda captures the parsed chips, so editing the field while the dialog
                    // is open does not change the amount sent.
                    dialogData.confirmCallback = () =>
                    {
                        DonateInfo.DonateToUser(_userInfo.uid, chips, OnDonateSuccess, OnDonateFail);
                    };
                    UIDialogNormal.Show(dialogData);

                }



                
            }

           
        }

        /// <summary>
        /// Syncs the player's chips and asks DonateMgr to reload, since the balance changes and
        /// this window's limits come from that manager.
        /// </summary>
        void OnDonateSuccess() {
            CommonFuncInfo.ReqeustSyncChips();
            UITopTip.Show(Language.GetText("Donate.GiveSuccess"));
            Singleton<DonateMgr>.Instance.UpdateConfig();
            Close();
        }

        void OnDonateFail(int retCode) {
            CoroutineProxy.Start(JumpToProfile(retCode));
        }

        /// <summary>
        /// Waits one second, then opens the phone-binding window only for retCode 10024; any other
        /// failure code gets no handling here.
        /// </summary>
        System.Collections.IEnumerator JumpToProfile(int retCode) {
            yield return new WaitForSeconds(1);
            if (retCode == 10024)
            {
                UIProfileBindPhone.Instance.Open();
            }
        }

        void OnClolseBtnClick() {
            Close();
        }
        #endregion

        #region 事件
        void AddEvents()
        {
            foreach (var info in events)
            {
                EventCenter.AddListener(info.Key, info.Value);
            }

        }

        /// <summary>
        /// Public so UIDonateSetting can refresh these labels when it closes. A null config is
        /// logged and leaves _config and the labels as they were. Non-positive per-day and per-time
        /// maxima, and a remain of exactly -1, are shown as unlimited; a remain of 0 shows as 0.
        /// </summary>
        public void UpdateConfig() {
            var config = Singleton<DonateMgr>.Instance.GetConfig();
            if (config == null)
            {
                CDebug.Log("Donate config is null!");
                return;
            }

            _config = config;
            _feeText.text = config.system.fee.ToString() + "%";
            _maxDonateText.text = config.user.maxChipsPerDay > 0 ? config.user.maxChipsPerDay.FormatThousands() : Language.GetText("Donate.Unlimit");
            _todayLeftText.text = config.user.remain != -1 ? config.user.remain.FormatThousands() : Language.GetText("Donate.Unlimit");
            _maxOnceText.text = config.user.maxChipsPerTime > 0 ? config.user.maxChipsPerTime.FormatThousands() : Language.GetText("Donate.Unlimit");
            _minOnceText.text = config.system.minChips.FormatThousands();
        }

        void RemoveEvents() {
            foreach (var info in events) {
                EventCenter.RemoveListener(info.Key, info.Value);
            }
            events.Clear();
        }
        #endregion

        #region 生命周期
        protected override void OnDestroy() {
            base.OnDestroy();
            RemoveEvents();
        }

        /// <summary>
        /// Dropping _userInfo means the next OnShow must receive a fresh parameter.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            _userInfo = null;
        }
        #endregion
    }
}
