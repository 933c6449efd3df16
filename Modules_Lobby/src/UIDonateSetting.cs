/*
 * Settings window where the player changes their own per-donation and per-day donation caps.
 * OnStart binds the widgets and fills the per-time tip with the system minimum, and OnShow clears
 * both inputs on each opening. Each button posts one cap through DonateInfo.SetDonateConfig, a
 * successful change asks DonateMgr to refresh its config, and closing pushes that config into
 * UIDonateDetail's labels.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Lobby
{
    class UIDonateSetting : UISingletonWindow<UIDonateSetting>
    {
        #region 字段
        InputField _maxOnceInputFiled;
        InputField _maxDayInputFiled;
        Text _maxOnceInputText;
        Text _maxDayInputText;
        Text _maxOnceTip;
        Button _maxOnceBtn;
        Button _maxDayBtn;
        Button _closeBtn;
        DonateUserInfo _userinfo;
        DonateConfig _config;
        #endregion

        #region 覆盖父类的方法
        public override string Bundle => "Modules_Lobby/DonateModule/DonatePrefab/UIDonateSetting";
        public override WinType WinType => WinType.Mask;
        #endregion

        #region 生命周期
        protected override void OnStart()
        {
            BindUI();
            // The tip is set only here, from the config as it is at start; the same text is the
            // message shown when a per-time value is too low.
            UpdateConfig();
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Cleared on every opening, so a blank field means nothing was typed this time.
            _maxOnceInputFiled.text = "";
            _maxDayInputFiled.text = "";
        }

        private void BindUI()
        {
            var content = transform.Find("content");
            _maxOnceInputFiled = content.Find("DetailBg/OnceDonate/InputField").GetComponent<InputField>();
            _maxOnceInputText = content.Find("DetailBg/OnceDonate/InputText").GetComponent<Text>();
            _maxDayInputFiled = content.Find("DetailBg/DayDonate/InputField").GetComponent<InputField>();
            _maxDayInputText = content.Find("DetailBg/DayDonate/InputText").GetComponent<Text>();
            _maxOnceBtn = content.Find("DetailBg/OnceDonate/Button").GetComponent<Button>();
            _maxDayBtn = content.Find("DetailBg/DayDonate/Button").GetComponent<Button>();
            _closeBtn = content.Find("CloseBtn").GetComponent<Button>();
            _maxOnceTip= content.Find("DetailBg/OnceDonate/Tip").GetComponent<Text>();

            _maxOnceBtn.onClick.AddListener(OnOnceBtnClick);
            _maxDayBtn.onClick.AddListener(OnDayBtnClick);
            _closeBtn.onClick.AddListener(OnClolseBtnClick);
            _maxOnceInputFiled.onValueChanged.AddListener(MaxOnceValueChange);
            _maxDayInputFiled.onValueChanged.AddListener(MaxDayValueChange);
        }

        /// <summary>
        /// Echoes the typed value with thousands separators and clears the label when the field is
        /// empty, as the amount field in UIDonateDetail does.
        /// </summary>
        void MaxOnceValueChange(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                _maxOnceInputText.text = StringUtils.ToLong(value).FormatThousands();
            }
            else
            {
                _maxOnceInputText.text = "";
            }
        }

        void MaxDayValueChange(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                _maxDayInputText.text = StringUtils.ToLong(value).FormatThousands();
            }
            else
            {
                _maxDayInputText.text = "";
            }
        }

        /// <summary>
        /// An empty field sends -1, which UIDonateDetail shows as unlimited. A typed value below
        /// the system minimum shows the tip and sends nothing; for example, with a minimum of 100,
        /// an input of 50 is refused. The request passes 0 for this per-time setting and no failure
        /// callback, so a failed change shows no message.
        /// </summary>
        void OnOnceBtnClick() {
            string once = _maxOnceInputFiled.text;
            if (string.IsNullOrEmpty(once)) {
                once = "-1";
            }
            else
            {
                // 校验最低额度数,若修改值低于系统最低额度数，则弹tip并且禁止发送请求
                var config = Singleton<DonateMgr>.Instance.GetConfig();
                if (long.Parse(once) < config.system.minChips)
                {
                    UITopTip.Show(_maxOnceTip.text);
                    return;
                }
            }
            DonateInfo.SetDonateConfig(0, long.Parse(once), OnModifySuccess, null);
        }

        /// <summary>
        /// Same as the per-time button, but it passes 1 for the per-day setting, has no minimum
        /// check and shows a tip on failure.
        /// </summary>
        void OnDayBtnClick() {
            string day = _maxDayInputFiled.text;
            if (string.IsNullOrEmpty(day))
            {
                day = "-1";
            }
            DonateInfo.SetDonateConfig(1, long.Parse(day), OnModifySuccess, OnModifuFalied);
        }

        void OnModifySuccess() {
            //更新数据
            Singleton<DonateMgr>.Instance.UpdateConfig();
            UITopTip.Show(Language.GetText("Donate.SettingChangeSuccess"));

        }

        void OnModifuFalied() {
            UITopTip.Show(Language.GetText("Donate.SettingChangeFalied"));
        }

        /// <summary>
        /// Refreshes UIDonateDetail from the manager's current config before closing, so caps
        /// changed here appear there.
        /// </summary>
        void OnClolseBtnClick()
        {
            CDebug.Log((object)"关闭");
            UIDonateDetail.Instance.UpdateConfig();
            Close();
        }

        void UpdateConfig()
        {
            var config = Singleton<DonateMgr>.Instance.GetConfig();
            if (config == null)
            {
                CDebug.Log(DebugType.Error, "Donate config is null!");
                return;
            }

            _maxOnceTip.text = string.Format(Language.GetText("Donate.GiveSettingTip"), config.system.minChips.FormatThousands());
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnClose()
        {
            base.OnClose();
            _userinfo = null;
            CDebug.Log(DebugType.Info, "[UIDonateDetail OnClose]");
        }
        #endregion
    }
}
